/// <summary>
/// What a dispenser drops once it is full (SpawnData.PayloadType, stored as a number in 8 bits of the level data).
/// Each maps to a tile type in GameUtils.GetGameTileTypeFromDispenseType and to an icon in
/// GameUtils.GetIconNameForDispenseType.
/// </summary>
public enum DispenseType
{
	None,
	RedNormal,
	RedHorizontal,
	RedVertical,
	BlueNormal,
	BlueHorizontal,
	BlueVertical,
	GreenNormal,
	GreenHorizontal,
	GreenVertical,
	PinkNormal,
	PinkHorizontal,
	PinkVertical,
	PurpleNormal,
	PurpleHorizontal,
	PurpleVertical,
	YellowNormal,
	YellowHorizontal,
	YellowVertical,
	Butterfly,
	Lilly,
	Sunflower,
	Acorn,
	SeaShell,
	Cactus,
	SnowBall,
	SnowMan,
	Water,
	Blossom
}
