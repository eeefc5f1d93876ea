/*
 * Static helpers that map the game's enums to each other and to sprite, sound and resource names,
 * plus small routines for board outlines, tile filtering, the version string and level progress.
 * The two objective dictionaries start empty and are filled by Initialize, so the two
 * GetObjectiveType lookups return None until it has run once. Most switch mappings log an assert
 * for an unlisted value and return None, an empty string or a default value instead of throwing.
 * The geometry and filtering helpers read board state through Globals.Grid. The theme, level and
 * version helpers read the Game, SaveUtils and ServerManager singletons, so those must exist
 * before these helpers are called.
 */
using UnityEngine;
using System.Collections.Generic;

public static class GameUtils
{
	static Dictionary<string, int> tz;
	
	/// <summary>
	/// Filled only by Initialize; until then both lookups below find nothing and return
	/// ObjectiveType.None.
	/// </summary>
	static Dictionary<GameTileType, ObjectiveType> GameTileToObjective = new Dictionary<GameTileType, ObjectiveType>();
	static Dictionary<BoardTileType, ObjectiveType> BoardTileToObjective = new Dictionary<BoardTileType, ObjectiveType>();

	/// <summary>
	/// Dictionary.Add throws ArgumentException on a duplicate key, so a second call to this method
	/// throws on its first line. Call it exactly once at startup.
	/// </summary>
	public static void Initialize()
	{
		GameTileToObjective.Add(GameTileType.Blue, ObjectiveType.CollectBlue);
		GameTileToObjective.Add(GameTileType.Green, ObjectiveType.CollectGreen);
		GameTileToObjective.Add(GameTileType.Pink, ObjectiveType.CollectPink);
		GameTileToObjective.Add(GameTileType.Purple, ObjectiveType.CollectPurple);
		GameTileToObjective.Add(GameTileType.Red, ObjectiveType.CollectRed);
		GameTileToObjective.Add(GameTileType.Yellow, ObjectiveType.CollectYellow);
		GameTileToObjective.Add(GameTileType.Item, ObjectiveType.DropLetter);
		GameTileToObjective.Add(GameTileType.ItemStrong, ObjectiveType.StrongDropLetter);
		GameTileToObjective.Add(GameTileType.SeedDrop, ObjectiveType.DropSeeds);
	
		BoardTileToObjective.Add(BoardTileType.Consumer, ObjectiveType.GrowFlowers);
		BoardTileToObjective.Add(BoardTileType.Generator, ObjectiveType.OpenEggs);
		BoardTileToObjective.Add(BoardTileType.Block, ObjectiveType.ClearRocks);
		BoardTileToObjective.Add(BoardTileType.Virus, ObjectiveType.ClearThorns);
		BoardTileToObjective.Add(BoardTileType.Net, ObjectiveType.BreakVines);
	}
	
	/// <summary>
	/// Only tiles added in Initialize map to an objective. Any other tile type, or any type before
	/// Initialize has run, gives ObjectiveType.None.
	/// </summary>
	public static ObjectiveType GetObjectiveTypeFromGameTile(GameTileType type)
	{
		if(!GameTileToObjective.ContainsKey(type))
		{
			return ObjectiveType.None;
		}
		return GameTileToObjective[type];
	}
	
	/// <summary>
	/// Works like the game-tile lookup: board tiles without an entry give ObjectiveType.None.
	/// </summary>
	public static ObjectiveType GetObjectiveTypeFromBoardTile(BoardTileType type)
	{
		if(!BoardTileToObjective.ContainsKey(type))
		{
			return ObjectiveType.None;
		}
		return BoardTileToObjective[type];
	}

	/// <summary>
	/// This is a utility method for darkening the entire play area
	/// for use in both the Board's AnimateWrongGuess, and for the final
	/// presentation of the word at the end of each level.
	/// </summary>
	/// <returns> A gameobject darkened sprite </returns>
	public static GameObject CreateDarkenAt750()
	{
		//Create Darken
		GameObject darken = ResourceManager.Create("BoardDarken");
		// Alpha is 0, so the overlay starts invisible and the caller must raise the alpha to
		// darken the screen.
		SpriteRenderer sr = darken.GetComponent<SpriteRenderer>();
		sr.color = new Color(0,0,0,0);

		// Moves the overlay to the Game camera's x and y with z fixed at 0, then scales it by the
		// world width and height between that camera's bottom-left and top-right corners.
		Vector3 cameraPos = CameraManager.Instance.GetCameraObject("Game").transform.position;
	    darken.transform.position = new Vector3(cameraPos.x, cameraPos.y, 0f);
		Vector3 topRight = Utils.WorldTopRight("Game");
		Vector3 botLeft = Utils.WorldBottomLeft("Game");
		Vector3 result = topRight - botLeft;
		darken.transform.localScale = new Vector3(result.x, result.y, 1);

		return darken;
	}


	//CreateDarkenAt750 but with white.
	public static GameObject CreateWhiteFadeAt750()
	{
		//Create White Fade
		GameObject darken = ResourceManager.Create("WhiteFade");
		// Same setup as the darken overlay but with white at zero alpha. The x and y scale factors
		// below differ from the darken version.
		SpriteRenderer sr = darken.GetComponent<SpriteRenderer>();
		sr.color = new Color(1,1,1,0);

		Vector3 cameraPos = CameraManager.Instance.GetCameraObject("Game").transform.position;
		darken.transform.position = new Vector3(cameraPos.x, cameraPos.y, 0f);
		Vector3 topRight = Utils.WorldTopRight("Game");
		Vector3 botLeft = Utils.WorldBottomLeft("Game");
		Vector3 result = topRight - botLeft;
		darken.transform.localScale = new Vector3(result.x * 150, result.y * 5.0f / 16.0f, 1);

		return darken;
	}

	/// <summary>
	/// This is a utility method for returning the name of the buildup sfx for the first retention present for every prize. 
	/// </summary>
	/// <param name="presentName">Present name.</param>
	public static string FirstRetSFXName(string presentName)
	{
		// Returns the same name whatever presentName is passed.
		return "RetentionReward_Build";
	}

	/// <summary>
	/// This is a utility method for returning the name of the open sfx for the first retention present for every prize. 
	/// </summary>
	/// <param name="presentName">Present name.</param>
	public static string SecondRetSFXName(string presentName)
	{
		// Returns the same name whatever presentName is passed.
		return "RetentionReward_Open";
	}
	
	public static string AccountString()
	{
		// Uses FBID when it is non-empty and falls back to DeviceID otherwise. The result
		// therefore changes once an FBID is set.
		if(!string.IsNullOrEmpty(ServerManager.Instance.FBID))
		{
			return ServerManager.Instance.FBID;
		}
		else
		{
			return ServerManager.Instance.DeviceID;
		}
	}
	
	
	/// <summary>
	/// This is a utility method for returning the product version, the data version, the levels version and the p4 version, the latter read from a text in resources, which means we do not need to hardcode and change the build in two spots.
	/// </summary>
	/// <returns>The product.data.levels.p4version string.</returns>
	public static string VersionString()
	{
		System.Text.StringBuilder str = new System.Text.StringBuilder();
		str.Append(1.ToString() + "." + 14.ToString() + "." + Game.Instance.FullLevelsData.Version.ToString() + ".");

		//This is the special resources load in order to load the p4 version String!
		TextAsset ta = Resources.Load("Data/p4version") as TextAsset;
		// If the resource is missing, the error is logged and that segment is left empty, which
		// gives "1.14.7..OW.c". Otherwise the file text is appended exactly as it is, including
		// any whitespace.
		if(ta == null)
		{
			Logger.Log("Could not load version number file from Resources", LogType.Error,LogTag.Dialogs);
		}
		else if(ta.text != null)
		{
			str.Append(ta.text);
		}

		str.Append(".OW");
		str.Append(".c");

		// Check if we have a local test name!
		if(SaveUtils.HasLocalTestName())
		{
			str.Append("." + SaveUtils.GetFullLocalTestName());
		}

		return str.ToString();
	}

	public static List<PowerUpType> GetPreGamePowerUpList()
	{
		List<PowerUpType> result = new List<PowerUpType>();

		// Keeps each enum value whose name starts with "PG", in the order GetEnumArray returns
		// them. StartsWith is case-sensitive here, so a name beginning "Pg" would be left out.
		PowerUpType[] yourEnums = Utils.GetEnumArray<PowerUpType>();
		for(int i = 0 ; i < yourEnums.Length; i++)
		{
			if(yourEnums[i].ToString().StartsWith("PG"))
			{
				result.Add(yourEnums[i]);
			}
		}

		return result;
	}

	public static bool IsShareTypeEnabled(ShareButtonType type)
	{
		// Android is the only share type that reports disabled; every other value, including any
		// added later, reports enabled.
		if(type == ShareButtonType.Android)
		{
			return false;
		}
		else
		{
			return true;
		}
	}

	public static bool IsRCRIDBooster(RCRID r)
	{
		// Only these five ids count as boosters. SolvePowerUpHint and the four PG ids return false
		// even though RCRIDToBooster maps them to power-ups.
		switch (r)
		{
		case RCRID.PowerUpBreak:
		case RCRID.PowerUpDrag:
		case RCRID.PowerUpGuess:
		case RCRID.PowerUpStar:
		case RCRID.PowerUpSwap:
			return true;
		default:
			return false;
		}
	}

	//Check if the given letter type has an "an" character in front before its name
	/*
	 * The list of letter types that use "an" before the letter name:
	 * A
	 * E
	 * F
	 * H
	 * I
	 * L
	 * M
	 * N
	 * O
	 * R
	 * S
	 * X
	 */
	public static bool IsLetterAn_An_Letter(LetterType type)
	{
		// Every letter type not listed here, including punctuation types, returns false.
		switch (type)
		{
		case LetterType.A:
		case LetterType.E:
		case LetterType.F:
		case LetterType.H:
		case LetterType.I:
		case LetterType.L:
		case LetterType.M:
		case LetterType.N:
		case LetterType.O:
		case LetterType.R:
		case LetterType.S:
		case LetterType.X:
			return true;
		default:
			return false;
		}
	}

	public static float BoardGapPercent(int which)
	{
		// Returns one gap's share of the four tuned gaps. With gaps 1, 2, 3 and 4 the total is 10,
		// so which = 2 gives 0.3. which must be 0 to 3, or the array index throws. If all four
		// gaps are 0, the float division gives NaN.
		float[] numbers = new float[4];
		
		numbers[0] = Game.Instance.Tuning.Board.GapBetweenQuoteAndTop;
		numbers[1] = Game.Instance.Tuning.Board.GapBetweenButtonAndQuote;
		numbers[2] = Game.Instance.Tuning.Board.GapBetweenBoardAndButton;
		numbers[3] = Game.Instance.Tuning.Board.GapBetweenBoardAndBottom;

		float total = numbers[0] + numbers[1] + numbers[2] + numbers[3];
	
		return numbers[which] / total;
	}
	
	public static List<LetterType> GetUniqueLetters(PhraseData data)
	{
		// Walks the phrase one character at a time and upper-cases each one before parsing. Spaces
		// are skipped before parsing is attempted.
		string str = data.Phrase;
		
		List<LetterType> letterTypeList = new List<LetterType>();
		for(int i = 0; i < str.Length; i++)
		{
			string letterString = str.Substring(i, 1).ToUpper();
			if(letterString == " ")
			{
				continue;
			}

			// The parse is case-insensitive. Whatever it returns is then filtered, so punctuation
			// types and None never reach the list.
			LetterType result = Utils.ParseEnum<LetterType>(letterString, true);

			if(result == LetterType.Comma || result == LetterType.Apostrophe || result == LetterType.Dash || result == LetterType.Period || result == LetterType.None)
			{
				continue;
			}

			// Duplicates are dropped and the list keeps first-occurrence order: for example, "Go
			// go" yields G then O. Contains makes this quadratic in the phrase length.
			if(letterTypeList.Contains(result))
			{
				continue;
			}
			
			letterTypeList.Add(result);
		}
		
		return letterTypeList;
	}

	public static List<Line> GetOutlineOfOrthogonalGroup(List<int> group)
	{
		List<Line> lineRegions = new List<Line>();
		// Checks each cell's four neighbours. Each side whose neighbour index is not in the group
		// becomes one outline segment, so shared inner edges are never drawn. One cell gives 4
		// segments, and two side-by-side cells give 6. A side is added once per cell and
		// direction, so no segment appears twice.
		for(int i = 0; i < group.Count; i++)
		{
			for(int j = 0; j < 4; j++)
			{
				Direction dir = new Direction(j);
				int newIndex = Globals.Grid.GetIndexRelativeTo(group[i], dir);
				if(!group.Contains(newIndex))
				{
					Line result = GetLineBetweenIndices(group[i], newIndex, dir);
					lineRegions.Add(result);
				}
			}
		}
		return lineRegions;
	}

	public static Line GetLineBetweenIndices(int A, int B, Direction d)
	{
		// Only A's position and d are used: the edge sits half a square from A's centre in
		// direction d.
		Vector3 firstPos = Globals.Grid.GetPositionOf(A);
		
		// For horizontal directions the segment is vertical at x = centre + width*d.x/2 and spans
		// the square's height. With centre (0,0), a 1x1 square and d.x = 1, it runs from
		// (0.5,-0.5) to (0.5,0.5).
		if(d.x != 0)
		{
			//we are left/right
			float x = firstPos.x + Globals.Grid.SquareDimensions.x * d.x * .5f;
			float y1 = firstPos.y - Globals.Grid.SquareDimensions.y * .5f;
			float y2 = firstPos.y + Globals.Grid.SquareDimensions.y * .5f;
			Line result = new Line(new Vector3(x,y1,firstPos.z), new Vector3(x, y2, firstPos.z));
			return result;
		}
		else
		{
			//we are up/down
			float y = firstPos.y + Globals.Grid.SquareDimensions.y * -d.y * .5f;
			float x1 = firstPos.x - Globals.Grid.SquareDimensions.x * .5f;
			float x2 = firstPos.x + Globals.Grid.SquareDimensions.x * .5f;
			Line result = new Line(new Vector3(x1,y,firstPos.z), new Vector3(x2, y, firstPos.z));
			return result;
		}
	}

	public static void FilterTrappedTiles(List<int> tiles)
	{
		// Iterates backwards so that RemoveAt does not shift the entries still to be checked. The
		// list is changed in place, and indices with no tile (null) are kept.
		for(int i = tiles.Count - 1; i >= 0; i--)
		{
			GameTile tile = Globals.Grid.GetGameTileAt(tiles[i]);
			if(tile != null && tile.Trapped)
			{
				tiles.RemoveAt(i);
			}
		}
	}

	public static void FilterLockedTiles(List<int> tiles)
	{
		// Same backward in-place removal as FilterTrappedTiles, testing Locked instead of Trapped.
		// Null tiles are kept.
		for(int i = tiles.Count - 1; i >= 0; i--)
		{
			GameTile tile = Globals.Grid.GetGameTileAt(tiles[i]);
			if(tile != null && tile.Locked)
			{
				tiles.RemoveAt(i);
			}
		}
	}

	public static SpawnData GetLevelEditorSpawnData(GameTileType type)
	{
		// Returns the first spawn entry of the given type in the level being edited, or null if
		// none matches. This needs LevelEditor.Instance to be set.
		List<SpawnData> spawnData = LevelEditor.Instance.mThisLevel.SpawnTiles;
		for(int i = 0; i < spawnData.Count; i ++)
		{
			if(spawnData[i].Type == type)
			{
				return spawnData[i];
			}
		}
		
		return null;
	}

    public static float GetPresentOffset(string name)
    {
        // The match is exact and case-sensitive. Any unlisted name gets 175, the same value as
        // Medium1 and Gigantic1.
        switch(name)
        {
            case "Tiny1":
                return 125;
            case "Small1":
                return 150;
            case "Medium1":
                return 175;
			case "Large1":
                return 130;
            case "Huge1":
                return 150;
            case "Gigantic1":
                return 175;
			case "Gigantic2":
                return 160;
			case "Gigantic3":
                return 160;
            default:
                return 175;
        }
    }

	public static GameTileType GetGameTileTypeFromDispenseType(DispenseType type)
	{
		// The Normal, Horizontal and Vertical variants of a colour all collapse to the plain
		// colour tile. SnowBall and SnowMan both give Snowball. Unlisted values log an assert and
		// give None.
		switch(type)
		{
			case DispenseType.None:
				return GameTileType.None;
			
			case DispenseType.RedNormal:
				return GameTileType.Red;
		
			case DispenseType.RedHorizontal:
				return GameTileType.Red;
		
			case DispenseType.RedVertical:
				return GameTileType.Red;
		
			case DispenseType.BlueNormal:
				return GameTileType.Blue;
		
			case DispenseType.BlueHorizontal:
				return GameTileType.Blue;
		
			case DispenseType.BlueVertical:
				return GameTileType.Blue;
		
			case DispenseType.GreenNormal:
				return GameTileType.Green;
		
			case DispenseType.GreenHorizontal:
				return GameTileType.Green;
		
			case DispenseType.GreenVertical:
				return GameTileType.Green;
		
			case DispenseType.PinkNormal:
				return GameTileType.Pink;

			case DispenseType.PinkHorizontal:
				return GameTileType.Pink;

			case DispenseType.PinkVertical:
				return GameTileType.Pink;

			case DispenseType.PurpleNormal:
				return GameTileType.Purple;

			case DispenseType.PurpleHorizontal:
				return GameTileType.Purple;

			case DispenseType.PurpleVertical:
				return GameTileType.Purple;

			case DispenseType.YellowNormal:
				return GameTileType.Yellow;

			case DispenseType.YellowHorizontal:
				return GameTileType.Yellow;
			
			case DispenseType.YellowVertical:
				return GameTileType.Yellow;

			case DispenseType.Butterfly:
				return GameTileType.ColorPurge;

			case DispenseType.Lilly:
				return GameTileType.LineClear;

			case DispenseType.Sunflower:
				return GameTileType.Box;

			case DispenseType.Acorn:
				return GameTileType.ItemStrong;

			case DispenseType.SeaShell:
				return GameTileType.Item;

			case DispenseType.Cactus:
				return GameTileType.Cactus;

			case DispenseType.SnowBall:
				return GameTileType.Snowball;

			case DispenseType.SnowMan:
				return GameTileType.Snowball;

			case DispenseType.Water:
				return GameTileType.Water;

			case DispenseType.Blossom:
				return GameTileType.Blossom;

			default:
				Logger.Log("Error! " + type.ToString() + " is not set up with an RCRID!", LogType.Assert, LogTag.Dialogs);
				return GameTileType.None;
		}
	}

	public static string GetIconNameForDispenseType(DispenseType type)
	{
		// The flag is set locally, so the DI_ names in the first table are the ones returned. Both
		// tables return an empty string for None and for unlisted values, the latter after logging
		// an assert.
		bool discoDispens = true;

		if(discoDispens)
		{
			switch(type)
			{
			case DispenseType.None:
				return string.Empty;
				
			case DispenseType.RedNormal:
				return "DI_RedN";
				
			case DispenseType.RedHorizontal:
				return "DI_RedH";
				
			case DispenseType.RedVertical:
				return "DI_RedV";
				
			case DispenseType.BlueNormal:
				return "DI_BlueN";
				
			case DispenseType.BlueHorizontal:
				return "DI_BlueH";
				
			case DispenseType.BlueVertical:
				return "DI_BlueV";
				
			case DispenseType.GreenNormal:
				return "DI_GreenN";
				
			case DispenseType.GreenHorizontal:
				return "DI_GreenH";
				
			case DispenseType.GreenVertical:
				return "DI_GreenV";
				
			case DispenseType.PinkNormal:
				return "DI_PinkN";
				
			case DispenseType.PinkHorizontal:
				return "DI_PinkH";
				
			case DispenseType.PinkVertical:
				return "DI_PinkV";
				
			case DispenseType.PurpleNormal:
				return "DI_PurpleN";
				
			case DispenseType.PurpleHorizontal:
				return "DI_PurpleH";
				
			case DispenseType.PurpleVertical:
				return "DI_PurpleV";
				
			case DispenseType.YellowNormal:
				return "DI_YellowN";
				
			case DispenseType.YellowHorizontal:
				return "DI_YellowH";
				
			case DispenseType.YellowVertical:
				return "DI_YellowV";
				
			case DispenseType.Butterfly:
				return "DI_Butterfly";
				
			case DispenseType.Lilly:
				return "DI_Lilly";
				
			case DispenseType.Sunflower:
				return "DI_Sunflower";
				
			case DispenseType.Acorn:
				return "DI_Acorn";

			case DispenseType.SeaShell:
				return "DI_Shell";

			case DispenseType.Cactus:
				return "DI_Cactus";

			case DispenseType.SnowBall:
				return "DI_Snowball";

			case DispenseType.SnowMan:
				return "DI_Snowman";

			case DispenseType.Water:
				return "DI_Water";

			case DispenseType.Blossom:
				return "DI_Blossom";

			default:
				Logger.Log("Error! " + type.ToString() + " is not set up with an RCRID!", LogType.Assert, LogTag.Dialogs);
				return string.Empty;
			}
		}
		else
		{
			switch(type)
			{
			case DispenseType.None:
				return string.Empty;
				
			case DispenseType.RedNormal:
				return "Red_Normal";
				
			case DispenseType.RedHorizontal:
				return "Red_Horz";
				
			case DispenseType.RedVertical:
				return "Red_Vert";
				
			case DispenseType.BlueNormal:
				return "Blue_Normal";
				
			case DispenseType.BlueHorizontal:
				return "Blue_Horz";
				
			case DispenseType.BlueVertical:
				return "Blue_Vert";
				
			case DispenseType.GreenNormal:
				return "Green_Normal";
				
			case DispenseType.GreenHorizontal:
				return "Green_Horz";
				
			case DispenseType.GreenVertical:
				return "Green_Vert";
				
			case DispenseType.PinkNormal:
				return "Pink_Normal";
				
			case DispenseType.PinkHorizontal:
				return "Pink_Horz";
				
			case DispenseType.PinkVertical:
				return "Pink_Vert";
				
			case DispenseType.PurpleNormal:
				return "Purple_Normal";
				
			case DispenseType.PurpleHorizontal:
				return "Purple_Horz";
				
			case DispenseType.PurpleVertical:
				return "Purple_Vert";
				
			case DispenseType.YellowNormal:
				return "Yellow_Normal";
				
			case DispenseType.YellowHorizontal:
				return "Yellow_Horz";
				
			case DispenseType.YellowVertical:
				return "Yellow_Vert";
				
			case DispenseType.Butterfly:
				return "Butterfly_Rest";
				
			case DispenseType.Lilly:
				return "LineClear_Normal";
				
			case DispenseType.Sunflower:
				return "Sunflower_Normal";
				
			case DispenseType.Acorn:
				return "AcornDrop";
				
			case DispenseType.SeaShell:
				return "Item_Normal";
				
			case DispenseType.Cactus:
				return "CactusTemp";

			case DispenseType.SnowBall:
				return "Editor_SnowballSmall";

			case DispenseType.SnowMan:
				return "Editor_Snowball";

			case DispenseType.Water:
				return "Consumable";

			default:
				Logger.Log("Error! " + type.ToString() + " is not set up with an RCRID!", LogType.Assert, LogTag.Dialogs);
				return string.Empty;
			}

		}


	}

	/// <summary>
	/// Maps the nine listed power-ups one-to-one onto RCRIDs. No power-up maps to PowerUpGuess, and
	/// any other value logs an assert and returns RCRID.None.
	/// </summary>
	public static RCRID GetRCRIDForPowerUpType(PowerUpType type)
	{
		switch(type)
		{
		case PowerUpType.PGBomb:
			return RCRID.PGBomb;
		case PowerUpType.PGLineClear:
			return RCRID.PGLineClear;
		case PowerUpType.PGPurge:
			return RCRID.PGPurge;
		case PowerUpType.PGStar:
			return RCRID.PGStar;
		case PowerUpType.PowerBreak:
			return RCRID.PowerUpBreak;
		case PowerUpType.PowerDrag:
			return RCRID.PowerUpDrag;
		case PowerUpType.PowerStar:
			return RCRID.PowerUpStar;
		case PowerUpType.PowerSwap:
			return RCRID.PowerUpSwap;
		case PowerUpType.SolvePowerHint:
			return RCRID.SolvePowerUpHint;

		default:
			Logger.Log("Error! " + type.ToString() + " is not set up with an RCRID!", LogType.Assert, LogTag.Dialogs);
			return RCRID.None;
		}
	}

	/// <summary>
	/// Each call builds a new Material copied from the loaded asset. Changes made to the returned
	/// material do not affect the asset or other callers' copies.
	/// </summary>
	public static Material GetPolaroidMat()
	{
	
		return new Material(Resources.Load<Material>("Game/Materials/PolaroidMat"));
	}

	public static System.TimeSpan StringToTimeSpan(string s)
	{
		// Expects exactly four comma-separated parts, "d,h,m,s". For example, "1,2,30,0" gives 1
		// day, 2 hours and 30 minutes. Any other part count logs an assert and returns
		// TimeSpan.Zero. s must not be null.
		string[] items = s.Split(',');
		if(items.Length != 4)
		{
			Logger.Log("Error! StringToTimeSpan expects \"d,h,m,s\" format!", LogType.Assert, LogTag.Default);
			return System.TimeSpan.Zero;
		}
		else
		{
			// Each part goes through Utils.StringToInt with 0 as its second argument. The TimeSpan
			// constructor carries overflowing parts over, so "0,25,0,0" becomes 1 day and 1 hour.
			return new System.TimeSpan(Utils.StringToInt(items[0],0),Utils.StringToInt(items[1],0),Utils.StringToInt(items[2],0),Utils.StringToInt(items[3],0));
		}
	}

	public static string RCRIDReadableName(RCRID id)
	{
		// Covers the five booster ids plus SolvePowerUpHint and the four PG ids. Any other id logs
		// an assert and returns an empty string.
		switch(id)
		{
		case RCRID.PowerUpBreak:
			return "Break Tile Booster";
		case RCRID.PowerUpDrag:
			return "Power Drag Booster";
		case RCRID.PowerUpGuess:
			return "Free Guess Booster";
		case RCRID.PowerUpStar:
			return "Color Star Booster";
		case RCRID.PowerUpSwap:
			return "Swap Tile Booster";
		case RCRID.SolvePowerUpHint:
			return "Solve Hint Booster";
		case RCRID.PGBomb:
			return "Pre-game bomb Booster";
		case RCRID.PGLineClear:
			return "Pre-game line clear Booster";
		case RCRID.PGPurge:
			return "Pre-game color purge Booster";
		case RCRID.PGStar:
			return "Pre-game starfall Booster";
		default:
			Logger.Log("No readable name for " + id.ToString() + " RCRID!", LogType.Assert, LogTag.Default);
			return string.Empty;
		}
	}

	public static PowerUpType RCRIDToBooster(RCRID id)
	{
		// PowerUpGuess has a readable name above but no power-up here, so it takes the default
		// path: it logs and returns PowerUpType.None.
		switch(id)
		{
		case RCRID.PowerUpBreak:
			return PowerUpType.PowerBreak;
		case RCRID.PowerUpDrag:
			return PowerUpType.PowerDrag;
		case RCRID.PowerUpStar:
			return PowerUpType.PowerStar;
		case RCRID.PowerUpSwap:
			return PowerUpType.PowerSwap;
		case RCRID.PGBomb:
			return PowerUpType.PGBomb;
		case RCRID.PGLineClear:
			return PowerUpType.PGLineClear;
		case RCRID.PGPurge:
			return PowerUpType.PGPurge;
		case RCRID.PGStar:
			return PowerUpType.PGStar;
		case RCRID.SolvePowerUpHint:
			return PowerUpType.SolvePowerHint;
		default:
			Logger.Log("No Booster associated with the " + id.ToString() + " RCRID!", LogType.Assert, LogTag.Default);
			return PowerUpType.None;
		}
	}

	public static string RCRIDToImageName(RCRID id)
	{
		// Covers Gem, Life and InfiniteLifeHours as well as the boosters. PowerUpGuess has no
		// image and falls to the default, which logs and returns an empty string.
		switch (id)
		{
		case RCRID.Gem:
			return "Gems_Icon";
		case RCRID.PowerUpBreak:
			return "Booster_Break";
		case RCRID.PowerUpStar:
			return "Booster_StarFall";
		case RCRID.PowerUpSwap:
			return "Booster_Swap";
		case RCRID.PowerUpDrag:
			return "Booster_Drag";
		case RCRID.Life:
			return "UI_Map_Lives";
		case RCRID.InfiniteLifeHours:
			return "ShopInfLivesImg";
		case RCRID.SolvePowerUpHint:
			return "Booster_Hint";
		case RCRID.PGBomb:
			return "Booster_SunFlower";
		case RCRID.PGLineClear:
			return "Booster_Lilly";
		case RCRID.PGPurge:
			return "Booster_Butterfly";
		case RCRID.PGStar:
			return "Booster_ColorStars";
		default:
			Logger.Log("No Image associated with " + id.ToString() + " TORREMEX type!", LogType.Assert, LogTag.Default);
			return string.Empty;
		}
	}

	public static BoostType MatchToBoost(MatchType m)
	{
		// The four-in-a-row mapping is crossed: a horizontal four gives a Vert boost and a
		// vertical four gives a Horz boost. Unlisted match types log an assert and return Normal.
		switch(m)
		{
		case MatchType.HFour:
			return BoostType.Vert;

		case MatchType.VFour:
			return BoostType.Horz;

		case MatchType.VFive:
		case MatchType.HFive:
			return BoostType.ColorPurge;
	
		case MatchType.VertT:
		case MatchType.HorzT:
			return BoostType.Cross;
			
		case MatchType.ShapeL:
			return BoostType.Bomb;

		default:
			Logger.Log("This match type is not configured to convert to a boost!", LogType.Assert, LogTag.Default);
			return BoostType.Normal;
		}

	}
	
	public static string GetThemeColorName(LifeFocusType theme)
	{
		// Gives the same colours as GetSliceColorName for all six themes, but falls back to "Blue"
		// where that method falls back to "Yellow".
		switch(theme)
		{
		case LifeFocusType.Love:
			return "Red";
		case LifeFocusType.Knowledge:
			return "Purple";
		case LifeFocusType.Wellness:
			return "Pink";
		case LifeFocusType.Nature:
			return "Green";
		case LifeFocusType.Spirituality:
			return "Blue";
		case LifeFocusType.Creativity:
			return "Yellow";

		default: 
			return "Blue";
		}
	}
	
	
	public static string GetNaturalThemeName(LifeFocusType theme)
	{
		// The display name differs from the enum name for most themes, for example Nature gives
		// "Growth". Any unlisted theme gives "Unknown".
		switch(theme)
		{
		case LifeFocusType.Love:
			return "Relationships";
		case LifeFocusType.Creativity:
			return "Happiness";
		case LifeFocusType.Wellness:
			return "Wellness";
		case LifeFocusType.Nature:
			return "Growth";
		case LifeFocusType.Knowledge:
			return "Aspirations";
		case LifeFocusType.Spirituality:
			return "Gratitude";
		default:
			return "Unknown";
		}
	}

	public static Sprite GetIconSpriteFromTheme(LifeFocusType theme)
	{
		// Loads the sprite through Resources on every call. An unlisted theme gets the
		// Relationships icon, the same as Love.
		switch(theme)
		{
		case LifeFocusType.Love:
			return Resources.Load<Sprite>("Game/Sprites/Icon_Relationships");
		case LifeFocusType.Creativity:
			return Resources.Load<Sprite>("Game/Sprites/Icon_Happiness");
		case LifeFocusType.Wellness:
			return Resources.Load<Sprite>("Game/Sprites/Icon_Wellness");
		case LifeFocusType.Nature:
			return Resources.Load<Sprite>("Game/Sprites/Icon_Growth");
		case LifeFocusType.Knowledge:
			return Resources.Load<Sprite>("Game/Sprites/Icon_Aspirations");
		case LifeFocusType.Spirituality:
			return Resources.Load<Sprite>("Game/Sprites/Icon_Gratitude");
		default:
			return Resources.Load<Sprite>("Game/Sprites/Icon_Relationships");
		}
	}

	public static GameTileType GetGameTileTypeFromObjectiveType(ObjectiveType obj)
	{
		// This is not the inverse of GameTileToObjective. DropSeeds gives Stackable1 rather than
		// SeedDrop, and GrowFlowers gives Water. Objectives tied to board tiles or to no tile give
		// None.
		switch(obj)
		{
			case ObjectiveType.BreakVines:
				return GameTileType.None;

			case ObjectiveType.ClearRocks:
				return GameTileType.None;

			case ObjectiveType.ClearThorns:
				return GameTileType.None;

			case ObjectiveType.CollectBlue:
				return GameTileType.Blue;

			case ObjectiveType.CollectGreen:
				return GameTileType.Green;

			case ObjectiveType.CollectPink:
				return GameTileType.Pink;

			case ObjectiveType.CollectPurple:
				return GameTileType.Purple;

			case ObjectiveType.CollectRed:
				return GameTileType.Red;

			case ObjectiveType.CollectYellow:
				return GameTileType.Yellow;

			case ObjectiveType.CompletePhrase:
				return GameTileType.None;

			case ObjectiveType.DropLetter:
				return GameTileType.Item;

			case ObjectiveType.DropSeeds:
				return GameTileType.Stackable1;

			case ObjectiveType.GrowFlowers:
				return GameTileType.Water;

			case ObjectiveType.Moves:
				return GameTileType.None;

			case ObjectiveType.None:
				return GameTileType.None;

			case ObjectiveType.OpenEggs:
				return GameTileType.None;

			case ObjectiveType.SpreadJam:
				return GameTileType.None;

			case ObjectiveType.StrongDropLetter:
				return GameTileType.ItemStrong;

			case ObjectiveType.Cactus:
				return GameTileType.Cactus;

			case ObjectiveType.FireFly:
				return GameTileType.None;

			case ObjectiveType.Blossom:
				return GameTileType.Blossom;
				
			default:
				return GameTileType.None;
		}
	}

	public static string GetSpriteNameForObjectiveType(ObjectiveType type)
	{
		// DropSeeds and every unlisted objective give an empty string. StrongDropLetter shares
		// "SeedDrop_Normal" with the ItemStrong tile sprite below.
		switch(type)
		{
		case ObjectiveType.CollectBlue:
			return "Blue_Normal";

		case ObjectiveType.CollectRed:
			return "Red_Normal";
			
		case ObjectiveType.CollectGreen:
			return "Green_Normal";
			
		case ObjectiveType.CollectPurple:
			return "Purple_Normal";

		case ObjectiveType.CollectYellow:
			return "Yellow_Normal";
			
		case ObjectiveType.CollectPink:
			return "Pink_Normal";
			
		case ObjectiveType.BreakVines:
			return "Net";

		case ObjectiveType.ClearRocks:
			return "grassRock1Health_5";
			
		case ObjectiveType.ClearThorns:
			return "thorns";

		case ObjectiveType.EarnStars:
			return "UI_StarFilled";
			
		case ObjectiveType.OpenEggs:
			return "BlueEgg";
			
		case ObjectiveType.Moves:
			return "PowerUp_SwapIcon";

		case ObjectiveType.GrowFlowers:
			return "WildFlower";
			
		case ObjectiveType.DropSeeds:
			return string.Empty;
			
		case ObjectiveType.DropLetter:
			return "Item_Normal";

		case ObjectiveType.StrongDropLetter:
			return "SeedDrop_Normal";

		case ObjectiveType.Frozen :
			return "Frozen_3";

		case ObjectiveType.Snowball :
			return "Snowman_Objective";

		case ObjectiveType.Cactus :
			return "Editor_Cactus";

		case ObjectiveType.Clay:
			return "Clay_1";

		case ObjectiveType.FireFly:
			return "Editor_FireFly_2";

		case ObjectiveType.Blossom:
			return "Blossom_1";
			
		default:
			return string.Empty;
		}
	}

	public static string GetSpriteNameForTileType(GameTileType type)
	{
		// Tile types without an entry give an empty string.
		switch(type)
		{
		case GameTileType.Blue:
			return "Blue_Normal";
			
		case GameTileType.Red:
			return "Red_Normal";
			
		case GameTileType.Green:
			return "Green_Normal";
			
		case GameTileType.Purple:
			return "Purple_Normal";
			
		case GameTileType.Yellow:
			return "Yellow_Normal";
			
		case GameTileType.Pink:
			return "Pink_Normal";
			
		case GameTileType.ColorPurge:
			return "Butterfly_Rest";
			
		case GameTileType.Box:
			return "Sunflower_Normal";
			
		case GameTileType.LineClear:
			return "LineClear_Normal";
			
		case GameTileType.Item:
			return "Item_Normal";
			
		case GameTileType.ItemStrong:
			return "SeedDrop_Normal";
	
		case GameTileType.Water:
			return "Water_Normal";

		case GameTileType.Stackable1:
			return "Stackable1_Normal";
		
		case GameTileType.Snowball:
			return "Editor_Snowball";

		case GameTileType.Cactus:
			return "Editor_Cactus";

		case GameTileType.Blossom :
			return "Blossom_1";

		default:
			return string.Empty;
		}
	}

	public static bool BeatLevelOne()
	{
		// Reads the saved score for the first entry of LevelSequence, and any non-zero score
		// counts as beaten. An empty LevelSequence makes the list index throw.
		int atLevel = SaveUtils.GetLevelSaveData(Game.Instance.LevelSequence[0]).Score;
		if(atLevel == 0)
		{
			return false;
		}
		return true;
	}

	public static void UnlockAllLevels()
	{
		// make them all the best scores
        Dictionary<string, int> localScores = new Dictionary<string, int>();
        Dictionary<string, int> localStars = new Dictionary<string, int>();

        int lastStarSlice = 0;
        int lastStarPie = 0;
        // Starts at index 1, so the first level in the sequence gets no score. The score keys are
        // sequence indices as strings ("1", "2", ...), each paired with a random score from 100000
        // to 299999.
        for (int i = 1; i < Game.Instance.LevelSequence.Count; i++)
        {
            localScores.Add(i.ToString(), Random.Range(100000, 300000));
                        
            int pie;
            int slice;
            if (Game.Instance.Progress.GetPieAndSliceOfLevel(Game.Instance.LevelSequence[i], out pie, out slice))
            {
                // A star entry is written only when pie or slice differs from the previous
                // level's. ContainsKey guards against a slice that comes back after another one.
                // For pie 2 and slice 3, the key is "2:3" and the value is 4 (slice + 1).
                if (pie != lastStarPie || slice != lastStarSlice)
                {
                    lastStarSlice = slice;
                    lastStarPie = pie;

                    string sliceKey = lastStarPie.ToString() + ":" + lastStarSlice.ToString();
                    if (!localStars.ContainsKey(sliceKey))
                    {
                        localStars.Add(sliceKey, lastStarSlice+1);
                    }
                }
            }
        }

        Dictionary<string, int> aKindOfEmptyDictionary = new Dictionary<string, int>();
        // The built score and star dictionaries go through the same sync path as normal progress.
        // The last two arguments are passed by reference and start empty.
        Game.SyncLocalAndServer(localScores, localStars, ref aKindOfEmptyDictionary, ref aKindOfEmptyDictionary );
	}

    //Name = Unity scene name.
	public static string GetBackgroundSceneNameForChapter(int i)
	{
        // Autoplay always gets the editor environment, whatever the chapter. A chapter index
        // outside the Areas list gets the grass environment instead of throwing.
        if (Game.Instance.AutoPlayEngaged)
        {
            return "EditorEnvironment";
        }

        if (i < 0 || i >= Game.Instance.Areas.Count)
        {
            return "GrassEnvironment";
        }

        return Game.Instance.Areas[i].Environment;
	}
	
	public static int GetSliceNumber(LifeFocusType theme)
	{
		// Gives each of the six themes a slice from 1 to 6. An unlisted theme gets 1, the same
		// slice as Creativity.
		switch(theme)
		{
		case LifeFocusType.Love:
			return 6;
		case LifeFocusType.Creativity:
			return 1;
		case LifeFocusType.Wellness:
			return 4;
		case LifeFocusType.Nature:
			return 2;
		case LifeFocusType.Knowledge:
			return 5;
		case LifeFocusType.Spirituality:
			return 3;
		default:
			return 1;
		}
	}
	
	public static string GetSliceColorName(LifeFocusType theme)
	{
		switch(theme)
		{
		case LifeFocusType.Love:
			return "Red";
		case LifeFocusType.Creativity:
			return "Yellow";
		case LifeFocusType.Wellness:
			return "Pink";
		case LifeFocusType.Nature:
			return "Green";
		case LifeFocusType.Knowledge:
			return "Purple";
		case LifeFocusType.Spirituality:
			return "Blue";
		default:
			return "Yellow";
		}
	}
	
	//This is saved to the server, so changing this in anyway will break saves!
	public static long CalculateSliceId(int pie, int slice)
	{
		// For example, pie 3 and slice 4 give 34. Ids stay distinct across pies only while slice
		// is between 0 and 9. pie * 10 is computed as an int before it is widened to long.
		return (pie * 10) + slice;
	}

	public static long CalculatePortalID(int area, bool start)
	{
		// For example, area 2 gives 10020 for its start portal and 10021 for its end portal. The
		// 10000 offset keeps these values above the slice ids produced by CalculateSliceId while
		// pie and slice stay small.
		return 10000 + (area * 10) + (start ? 0 : 1);
	}
}
