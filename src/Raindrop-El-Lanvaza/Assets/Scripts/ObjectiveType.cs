/// <summary>
/// The goals of a level (ObjectiveData.Type): collect a colour, drop letters or seeds, clear obstacles, earn stars, solve the phrase.
/// </summary>
public enum ObjectiveType
{
	BreakVines,
	ClearRocks,
	ClearThorns,
	CollectBlue,
	CollectGreen,
	CollectPink,
	CollectPurple,
	CollectRed,
	CollectYellow,
	CompletePhrase,
	DropLetter,
	DropSeeds,
	EarnStars,
	GrowFlowers,
	Moves,
	None,
	OpenEggs,
	SpreadJam,
	StrongDropLetter,
	Frozen,
	Snowball,
	Cactus,
	Clay,
	FireFly,
	Blossom
}
