/// <summary>
/// How a square is hit: by a boost, directly (its own tile matched), or by a match next to it.
/// </summary>
public enum DamageType
{
	Boost,
	Direct,
	Adjacent
}
