/// <summary>
/// The tile actions a TileAction runs when it starts.
/// </summary>
public enum ActionType
{
	BoostDamageAction,
	BoostRemoveVertical,
	BoostRemoveHorizontal,
	GeneratorSplash,
	BecomeButterfly,
	BecomeButterflyQuick,
	BecomeButterflyInstant,
	StarFall,
	EndStarFall
}
