/*
 * Draws one cell of the chapter editor's grid, either a level thumbnail or a non-level map marker,
 * placed by column and row. BuildLevel stores the level and positions the cell. A level with a
 * non-negative ID also gets a mode icon, move count, objectives and a small mesh preview of its
 * board built from an atlas, while a negative ID shows only the placeholder. BuildOtherMarker
 * shows the progress-marker panel instead. Select toggles the level in the AutoPlayerManager batch
 * when editor add mode is on, and otherwise works with ChapterEditorDialog.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class LevelThumbnailController : DialogController {
    public GameObject Grid;

    public GameObject NormalButton;
    public GameObject PlaceHolderButton;
    public GameObject ProgressMarker;

	public Text NameText;

	public Image Background;
	public Image OtherIcon;

    public GameObject AutoPlaySelected;

	public Text OtherText;

    public MapMarkerType MarkerType;

	public long Id;

	public GameObject BoardThumbPrefab;

	public NumberScrollUI AutoPlayCountScroll;

	public Image ModeImage;
	public Image DifficultyImage;

	public Image Objective1Image;
	public Image Objective2Image;
	public Image Objective3Image;

    public Text MovesRemainingAverage;
    public Text Moves;
	public Text Objective1Amount;
	public Text Objective2Amount;
	public Text Objective3Amount;

    private int width;
    private int height;
    private List<GameTileType> colors = new List<GameTileType>();

    Dictionary<string, Color> TileColors = new Dictionary<string, Color>();

    private int mAutoPlayCount = 0;

	public LevelData Data;
	private AutoPlayLevelData mDifficultyData;

	public ProgressPoint MarkerData;

    public int Col {
        get { return mCol; }
    }
    public int Row {
        get { return mRow; }
    }

    private int mAreaIndex;
    private int mCol;
    private int mRow;

    private float mLevelWidth = 106f;
    private float mLevelHeight = 125f;
    private float mHorzPad = 10f;
    private float mVertPad = 12f;

    Vector3 mMinPosition;

	/// <summary>
	/// The setter also pushes the count to AutoPlayerManager under Data.ID, so Data must already be
	/// set by BuildLevel before this is assigned.
	/// </summary>
	public int AutoPlayCount {
		get { return mAutoPlayCount; }
		set { 
            mAutoPlayCount = value; 
            AutoPlayerManager.Instance.SetCountOnLevel(Data.ID, mAutoPlayCount);
        }
	}

	public override bool Initialize(string name) {
		base.Initialize (name);

		AutoPlaySelected.SetActive(false);

		return true;
	}

	public override void Terminate() {
		base.Terminate ();
	}
	
	/// <summary>
	/// There is no transition here: Entered runs at once, just as Exited does in Exit.
	/// </summary>
	public override void Enter() {
		base.Enter ();

		Entered();
	}
	
	public override void Exit(bool terminate) {
		base.Exit (terminate);
		
		Exited();
	}

    public void BuildLevel(LevelData level, int col, int row, int areaIndex) {
		// Wraps the level in a Level-type progress point, so that both overloads leave MarkerData
		// filled.
		ProgressPoint progPoint = new ProgressPoint(level.ID, MapMarkerType.Level);

		BuildLevel(level, col, row, areaIndex, progPoint);
    }

	public void BuildLevel(LevelData level, int col, int row, int areaIndex, ProgressPoint marker) {
		MarkerData = marker;
		mAreaIndex = areaIndex;
        MarkerType = MapMarkerType.Level;
		
		width = level.Width;
        height = level.Height;
		
        Data = level;
        Id = level.ID;
        mCol = col;
        mRow = row;

        NameText.text = Data.Name;

        SetPosition();

        ProgressMarker.SetActive(false);

        // A negative ID marks an empty slot: only the placeholder button shows, and no colors,
        // objectives or preview mesh are built.
        if(level.ID < 0) {
            PlaceHolderButton.SetActive(true);
            NormalButton.SetActive(false);
        }
        else {
            SetColors();

            PlaceHolderButton.SetActive(false);

            FindDifficultyData();

            Moves.text = GetMoves(level).ToString();

            // Mode Icon
            if(level.Mode == LevelModeType.Moves) {
                ModeImage.sprite = ResourceManager.GetSprite("Mode_Moves");
            }
            else if(level.Mode == LevelModeType.Difficult) {
                ModeImage.sprite = ResourceManager.GetSprite("Mode_Hard");
            }
            else if(level.Mode == LevelModeType.Speed) {
                ModeImage.sprite = ResourceManager.GetSprite("Mode_Timed");
            }
            else if(level.Mode == LevelModeType.FillPhrase) {
                ModeImage.sprite = ResourceManager.GetSprite("Mode_Phrase");
            }

            SetObjectives(level.Objectives);

            CreateBaseMesh();
        }
	}

    public void BuildOtherMarker(int col, int row, int areaIndex, ProgressPoint marker) {
		MarkerData = marker;
		mAreaIndex = areaIndex;
		MarkerType = marker.Type;
		
        mCol = col;
        mRow = row;
		
		SetPosition();

        ProgressMarker.SetActive(true);
		PlaceHolderButton.SetActive(false);
        NormalButton.SetActive(false);

		if((marker.Type == MapMarkerType.Progress) || (marker.Type == MapMarkerType.Intro)) {
			NameText.text = "ProgressMarker";
			OtherIcon.sprite = ResourceManager.GetSprite("ProgressMarkerFull");
			OtherText.text = "Progress Marker";
		}
		else if(marker.Type == MapMarkerType.Portal) {
			NameText.text = "ChapterPortal";
			OtherIcon.sprite = ResourceManager.GetSprite("Icon_Portal");
			OtherText.text = "Chapter Portal";
		}
	}

    /// <summary>
    /// Centers the cell in a grid of 106 by 125 cells with gaps of 10 and 12, growing rightward and
    /// downward from the anchor. For column 2, row 1: x = 2*116 + 53 + 10 = 295 and y = -(1*137 +
    /// 62.5 + 12) = -211.5.
    /// </summary>
    private void SetPosition() {
		// measure out the position            
		RectTransform rect = gameObject.GetComponent<RectTransform>();
		float x = (mCol * (mLevelWidth + mHorzPad) + (mLevelWidth * 0.5f) + mHorzPad);
		float y = -(mRow * (mLevelHeight + mVertPad) + (mLevelHeight * 0.5f) + mVertPad);

		rect.anchoredPosition = new Vector2(x, y);
	}
	
    /// <summary>
    /// Marks the cell as an intro marker and places it with the same formula as SetPosition,
    /// without storing col and row.
    /// </summary>
    public void BuildLite(int col, int row) {
		MarkerType = MapMarkerType.Intro;

		// measure out the position            
		RectTransform rect = gameObject.GetComponent<RectTransform>();
		float x = (col * (mLevelWidth + mHorzPad) + (mLevelWidth * 0.5f) + mHorzPad);
		float y = -(row * (mLevelHeight + mVertPad) + (mLevelHeight * 0.5f) + mVertPad);
		
		rect.anchoredPosition = new Vector2(x, y);
    }

    /// <summary>
    /// Moves the cell using the SetPosition formula; Col and Row keep their earlier values.
    /// </summary>
    public void MoveLevel(int col, int row) {
        // measure out the position            
        RectTransform rect = gameObject.GetComponent<RectTransform>();
        float x = (col * (mLevelWidth + mHorzPad) + (mLevelWidth * 0.5f) + mHorzPad);
        float y = -(row * (mLevelHeight + mVertPad) + (mLevelHeight * 0.5f) + mVertPad);
        
        rect.anchoredPosition = new Vector2(x, y);
    }

    /// <summary>
    /// Collects the active spawn tile types that count as colors. GetColor draws from this list for
    /// random grid tiles.
    /// </summary>
    void SetColors() {
        colors.Clear();
        for(int i = 0; i < Data.SpawnTiles.Count; i++) {
			if(Data.SpawnTiles[i].Active && Game.Instance.Tiles.IsColor(Data.SpawnTiles[i].Type)) {
                colors.Add(Data.SpawnTiles[i].Type);
            }
        }
    }

    void FindDifficultyData() {
    }

    GameTileType GetColor() {
        // Random.Range with integers excludes the upper bound, so every entry can be picked. The
        // list must hold at least one color whenever a random tile is drawn.
        return colors[Random.Range(0, colors.Count)];
    }

	public void Select() {
        Logger.Log("Select level: " + Data.Name, 1, LogTag.Default);

		// In add mode a click toggles membership: a queued level is removed and its count reset to
		// 0, and any other level is queued with the manager's default count.
		if(AutoPlayerManager.Initialized && AutoPlayerManager.Instance.EditorAddMode) {
			if(AutoPlayerManager.Instance.BatchContains(Id)) {
				AutoPlayerManager.Instance.RemoveLevelFromQueue(Id);
				AutoPlaySelected.SetActive(false);
				AutoPlayCount = 0;
			}
			else {
				// Set Default
				AutoPlayCount = AutoPlayerManager.Instance.DefaultPlayCount;
				
				AutoPlayerManager.Instance.AddLevelToQueue(Id, AutoPlayCount);
				AutoPlaySelected.SetActive(true);
				AutoPlayCountScroll.UpdateAmountToValue(AutoPlayCount);
			}
        }
        else {
	        ChapterEditorController dialog = (ChapterEditorController)DialogManager.Instance.GetDialog("ChapterEditorDialog");
            // When a level is already selected, clicking a different level swaps the two and
            // clicking the same one deselects it. When none is selected, the options dialog opens
            // at the input position.
            if(dialog.LevelSelected == true) {
                if(dialog.CurrentSelectedLevel.Id != Data.ID) {
                    dialog.SwapWithSelected(this);
                }
                else {
                    // deselect
                    dialog.HandleLevelThumbnailDeselect();
                }
            }
            else {
                LevelThumbnailOptionsController options = ((LevelThumbnailOptionsController)DialogManager.Instance.Show("LevelThumbnailOptionsDialog"));
                options.SetButtons(this);
                options.SetPanelPosition(InputManager.Instance.InputPosition);
            }

        }
	}

	public void UpdateShowLabel() {
		if(AutoPlayerManager.Initialized && AutoPlayerManager.Instance.EditorAddMode && AutoPlayerManager.Instance.BatchContains(Data.ID)) {
			AutoPlaySelected.SetActive(true);
			UpdatePlayCount();
		}
        else {
            AutoPlaySelected.SetActive(false);
        }
	}

	public void UpdatePlayCount() {
		// Assigning through the setter writes the same count back to the manager before the scroll
		// display is updated.
		AutoPlayCount = AutoPlayerManager.Instance.GetPlayCountForLevel(Data.ID);
		AutoPlayCountScroll.UpdateAmountToValue(AutoPlayCount);

        Logger.Log("New Count for Level : " + Data.ID + " is " + AutoPlayCount, 2, LogTag.AutoPlayer);
	}

    public void SelectPlaceHolder() {
        Logger.Log("Selected Placeholder", 1, LogTag.Default);
        ChapterEditorController dialog = (ChapterEditorController)DialogManager.Instance.GetDialog("ChapterEditorDialog");
        dialog.SetPlaceHolder(mAreaIndex);
    }

    public void SelectProgressMarker() {
        Logger.Log("Selected ProgressMarker", 1, LogTag.Default);
        ChapterEditorController dialog = (ChapterEditorController)DialogManager.Instance.GetDialog("ChapterEditorDialog");
        dialog.HandleLevelThumbnailDeselect();
    }
	
	// Set Moves
	int GetMoves(LevelData level) {
        return level.GamePlay.Moves;
	}

	void HideObjectives() {
		Objective1Image.gameObject.SetActive(false);
        Objective2Image.gameObject.SetActive(false);
        Objective3Image.gameObject.SetActive(false);
	}

	void SetObjectives(List<ObjectiveData> objectives) {
        // Objectives are shown in order and stop at the first one that is missing, None or
        // CompletePhrase. So a list whose second entry is None shows only the first, even if a
        // valid third exists.
        if((objectives.Count == 0) || (objectives[0].Type == ObjectiveType.None) || (objectives[0].Type == ObjectiveType.CompletePhrase)) {
            return;
        }

		Objective1Image.gameObject.SetActive(true);
		string objSprite1 = GameUtils.GetSpriteNameForObjectiveType(objectives[0].Type);
		Objective1Image.sprite = ResourceManager.GetSprite(objSprite1);
		Objective1Amount.text = objectives[0].Amount.ToString();

        if((objectives.Count < 2) || (objectives[1].Type == ObjectiveType.None) || (objectives[1].Type == ObjectiveType.CompletePhrase)) {
            return;
        }
        
        Objective2Image.gameObject.SetActive(true);
        string objSprite2 = GameUtils.GetSpriteNameForObjectiveType(objectives[1].Type);
        Objective2Image.sprite = ResourceManager.GetSprite(objSprite2);
        Objective2Amount.text = objectives[1].Amount.ToString();

        if((objectives.Count < 3) || (objectives[2].Type == ObjectiveType.None) || (objectives[2].Type == ObjectiveType.CompletePhrase)) {
            return;
        }
        
        Objective3Image.gameObject.SetActive(true);
        string objSprite3 = GameUtils.GetSpriteNameForObjectiveType(objectives[2].Type);
        Objective3Image.sprite = ResourceManager.GetSprite(objSprite3);
        Objective3Amount.text = objectives[2].Amount.ToString();
	}

    /// <summary>
    /// Returns the atlas cell for a tile. On a Normal board tile the piece decides, and a random
    /// tile takes a color from the spawn list: colors use cells 2-7, items 12-13 and special pieces
    /// 16-18. Anything unmatched falls through to the board type: Block 8, Virus 9, Net 10, Frozen
    /// 11, otherwise 0. A Normal board tile holding None therefore gets cell 0.
    /// </summary>
    int GetTypeIndex(GameTileData tile) {
        // First check if it is a normal tile or a board tile
        if(tile.Board == BoardTileType.Normal) {
            GameTileType colorTile = GameTileType.None;
            if(tile.Rand) {
                colorTile = GetColor();
            }
            else {
                colorTile = tile.Tile;
            }

            switch(colorTile) {
                case GameTileType.Red:          return 2;
                case GameTileType.Yellow:       return 3;
                case GameTileType.Green:        return 4;
                case GameTileType.Blue:         return 5;
                case GameTileType.Purple:       return 6;
                case GameTileType.Pink:         return 7;       
                
                case GameTileType.ColorPurge:   return 16;     // Special Tiles
                case GameTileType.Box:          return 17;       
                case GameTileType.LineClear:    return 18;       
                
                case GameTileType.Item:         return 12;       // Item
                case GameTileType.ItemStrong:   return 13;       // Item Strong

                default: break;
            }
        }

        switch(tile.Board) {
            case BoardTileType.Block:        return 8;      // Block
            case BoardTileType.Virus:        return 9;      // Virus
            case BoardTileType.Net:          return 10;     // Net
            case BoardTileType.Frozen:    	 return 11;     // Frozen
            default: break;
        }

        return 0;
    }

     // Creates a mesh from the grid data
    void CreateBaseMesh() {
        // create the base object to add the mesh to
        GameObject baseObj = CreateBaseObject();

        List<Vector3> verts = new List<Vector3>();
        List<Vector2> uvs = new List<Vector2>();
        List<int> indices = new List<int>();

        for(int i = 0; i < Data.Grid.Count; i++) {                       
            // Empty board cells get no quad, which leaves a gap in the preview.
            if(Data.Grid[i].Board == BoardTileType.Empty) {
                continue;
            }

            // get col and row based on index
            CreateTileQuads(i, Data.Grid[i], verts, uvs, indices);
        }

        MeshFilter meshFilter = baseObj.GetComponent<MeshFilter>();
        // Without a MeshFilter, the created object is left with no preview mesh.
        if(meshFilter == null) {
            // FAIL
            return;
        }

        meshFilter.mesh.SetVertices(verts);
        meshFilter.mesh.SetUVs(0, uvs);
        // The index list is copied into an array for Mesh.SetIndices.
        int[] ids = new int[indices.Count];
        for(int i = 0; i < indices.Count; i++) {
            ids[i] = indices[i];
        }
        meshFilter.mesh.SetIndices(ids, MeshTopology.Triangles, 0);
    }

    GameObject CreateBaseObject() {
        mMinPosition = GetGroupPosition();
        
        GameObject go = ResourceManager.Create("Quad");
        // Layer 5 is Unity's built-in UI layer.
        go.layer = 5;
        go.transform.position = mMinPosition;
        // With worldPositionStays false, the object keeps its local transform values instead of
        // its world placement, so the mesh lines up with Grid's own space.
        go.transform.SetParent(Grid.transform, false);

        MeshRenderer mr = go.GetComponent<MeshRenderer>();
        // This draws above renderers at sorting order 0 in the same sorting layer.
        mr.sortingOrder = 1;
        // Load Material
        string mat = "LevelThumbnailMaterial";
        mr.material = Resources.Load("Materials/" + mat) as Material;
        
        return go;
    }
    
    Vector3 GetGroupPosition() {
        return Vector3.zero;
    }
    
    void CreateTileQuads(int index, GameTileData tile, List<Vector3> verts, List<Vector2> uvs, List<int> indices) {
        // Turns the grid index into a cell. With width 9, index 20 is row 2, column 2, with origin
        // (16, -16, 0); tiles are 8 units wide and laid out rightward and downward.
        int row = index / width;
        int col = index % width;
        
        // Set Origin
        Vector3 origin = new Vector3(col * 8, -row * 8, 0);
        Vector3 original = origin - mMinPosition;
        Vector3 adjustedOrigin = original;
        
        int i = GetTypeIndex(tile);
        
        CreateQuad(adjustedOrigin, i, verts, uvs, indices);
    }
    
    /// <summary>
    /// Adds four vertices, four UVs and six indices for each tile. The UVs come from GetUVs in the
    /// same corner order as the vertices.
    /// </summary>
    void CreateQuad(Vector3 origin, int uvIndex, List<Vector3> verts, List<Vector2> uvs, List<int> indices) {
        float tileDim = 8f; // assuming it is a square
        
        // 0-----2
        // |-----|
        // |-----|
        // 3-----1
        
        // build vertices
        verts.Add(origin);
        verts.Add(origin + new Vector3(tileDim, -tileDim, 0));
        verts.Add(origin + new Vector3(tileDim, 0, 0));
        verts.Add(origin + new Vector3(0, -tileDim, 0));
        
        // build uvs
        uvs.AddRange(GetUVs(uvIndex));
        
        // build indices
        int i = verts.Count - 4;
        // verts.Count - 4 is the first vertex just added, so both triangles, (0,1,3) and (1,0,2),
        // index only this quad. Both wind the same way, clockwise in the xy plane.
        indices.Add(i + 0);
        indices.Add(i + 1);
        indices.Add(i + 3);
        indices.Add(i + 1);
        indices.Add(i + 0);
        indices.Add(i + 2);
    }
    
    /// <summary>
    /// The atlas is an 8 by 8 grid of 0.125 UV cells, indexed row by row from (0,0). Index 18 is
    /// row 2, column 2, spanning 0.25 to 0.375 in both u and v; vertex 0 gets the cell's minimum
    /// corner and vertex 1 its maximum.
    /// </summary>
    List<Vector2> GetUVs(int uvIndex) {
        List<Vector2> uvs = new List<Vector2>();

        int row = uvIndex / 8;
        int col = uvIndex % 8;
        float uvTile = 0.125f;
        // 0-----2
        // |-----|
        // |-----|
        // 3-----1
        uvs.Add(new Vector2(col * uvTile, row * uvTile));
        uvs.Add(new Vector2(col * uvTile + uvTile, row * uvTile + uvTile));
        uvs.Add(new Vector2(col * uvTile + uvTile, row * uvTile));
        uvs.Add(new Vector2(col * uvTile, row * uvTile + uvTile));
        
        return uvs;
    }    
}
