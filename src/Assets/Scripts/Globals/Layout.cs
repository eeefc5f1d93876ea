/*
 * Builds a match-three board from level data and runs everything that happens on it afterwards. It
 * creates board, obstacle, deep and game tiles under four scene parent objects. It fills random
 * cells with types that avoid starting matches while still leaving a possible move. It also drives
 * swaps, match processing, boost combos, end-of-level rewards and teardown. Most work is queued as
 * ActionGroups whose final callbacks hand control back to CascadeUtil.CascadeTiles. Match groups
 * collect in mMatches until ProcessMatches consumes them, and ActiveChains and
 * CascadeUtil.SwapsInProgress count work still in flight. Initialize must precede play, BuildGrid
 * must precede any tile creation, and Terminate undoes both.
 */
using JsonFx.Json;
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class Layout
{
    /// <summary>
    /// Match groups handed in through AddMatchGroup between evaluations. HandleNormalSwap scans
    /// them to see whether a swap caused a match, and ProcessMatches consumes and clears them.
    /// BuildGrid also clears them so a new board starts without stale groups.
    /// </summary>
    private List<MatchGroup> mMatches = new List<MatchGroup>();
    /// <summary>
    /// Replaced with a fresh Grid on every BuildGrid. The constructor installs an empty 0 by 0 grid
    /// so Grid and IsBoardSet can be read before any level is built.
    /// </summary>
    private Grid mGrid;
    /// <summary>
    /// The four parent objects are found by name or created in InitializeParentObjects and reused
    /// across builds. DestroyBoardPieces destroys their children but keeps the parents, and
    /// HideBoard tweens all four together.
    /// </summary>
    private GameObject mGridParent;
    private GameObject mBoardParent;
    private GameObject mObstacleParent;
    private GameObject mDeepParent;
    /// <summary>
    /// Source of GameTile.id for every tile CreateTile makes. It only counts upward and is reset to
    /// zero by Terminate. HandleActivateGenerator derives per-tile emitter ids from it.
    /// </summary>
    private int mTileIdCounter = 0;
    /// <summary>
    /// Incremented once per ProcessMatches call. It is reset to zero together with
    /// LastMatchRunCountUsed when a player swap is sent back for producing no match.
    /// </summary>
    private int mMatchRunCount = 0;
    private int mLastMatchRunCountUsed = 0;
    /// <summary>
    /// Holds the pending Wait timer of the recursive reward loops and is set back to null when that
    /// timer fires.
    /// </summary>
    private Timer mMoveResolveTimer = null;
    /// <summary>
    /// Index chosen by the previous reward step, -1 before any. FilterCloseToIfPossible uses its
    /// column to steer the next pick towards a different part of the board.
    /// </summary>
    private int mLastMoveResolveTarget = -1;
    public bool Active = false;
    public Color BoardBaseColor;
    public Color BoardAltColor;
    public Color BoardHighlightColor;
    /// <summary>
    /// Most recent hint group, kept so HandleCancelHint can interrupt it. It is not reset after
    /// interruption, so a later cancel interrupts the same group again.
    /// </summary>
    public ActionGroup HintAction = null;
    /// <summary>
    /// Number of chain-reaction groups registered through RegisterActiveChainActionCallback that
    /// have not yet finished. Only the callback that brings it back to zero runs the cleanup and
    /// cascade.
    /// </summary>
    public int ActiveChains = 0;

    public Grid Grid
    {
        get { return mGrid; }
    }

    public bool IsBoardSet
    {
        // True only once BuildGrid has finished, since Active is set last, and only while the grid
        // has at least one row and column.
        get { return Active && Grid.Height > 0 && Grid.Width > 0; }
    }

    public int MatchRunCount
    {
        get { return mMatchRunCount; }
        set { mMatchRunCount = value; }
    }

    public int LastMatchRunCountUsed
    {
        get { return mLastMatchRunCountUsed; }
        set { mLastMatchRunCountUsed = value; }
    }

    public GameObject GridParent
    {
        get { return mGridParent; }
    }

    public Layout() { mGrid = new Grid(0, 0, Vector2.zero, Vector2.zero); }

    /// <summary>
    /// Subscribes to the evaluation and no-move signals and picks board colors. Terminate removes
    /// the same two listeners, so the two calls are meant to be paired.
    /// </summary>
    public void Initialize()
    {
        Signal.AddListener(SigType.EvaluationComplete, EndEvaluationHandler);
        Signal.AddListener(SigType.NoMoves, HandleNoMatchPossibilities);
        SceneController sc = SceneManager.Instance.GetSceneController(Game.Instance.Scene);
        if (sc != null)
        {
            BoardBaseColor = sc.BoardBaseColor;
            BoardAltColor = sc.BoardAltColor;
            BoardHighlightColor = sc.BoardHighlightColor;
        }
        else
        {
            // Fallback board colors used when the current scene has no SceneController.
            BoardBaseColor = Utils.PSDColor(42, 44, 49);
            BoardAltColor = Utils.PSDColor(53, 54, 58);
            BoardHighlightColor = Utils.PSDColor(100, 105, 125);
        }
    }

    /// <summary>
    /// DestroyBoardPieces runs before Active is cleared because it returns immediately when Active
    /// is false. Reversing these steps would leave every tile object alive.
    /// </summary>
    public void Terminate()
    {
        DestroyBoardPieces();
        Game.Instance.TileActions.Clear();
        mTileIdCounter = 0;
        Active = false;
        Signal.RemoveListener(SigType.EvaluationComplete, EndEvaluationHandler);
        Signal.RemoveListener(SigType.NoMoves, HandleNoMatchPossibilities);
    }

    public void DestroyBoardPieces()
    {
        // Active is set only at the end of BuildGrid, after InitializeParentObjects. The guard
        // therefore also keeps the parent fields from being dereferenced before they exist.
        if (!Active)
        {
            return;
        }
        // Game tiles are terminated one by one through DestroyTileOnTerminate before the parent
        // sweeps. This lets each tile run its own Terminate, which plain GameObject.Destroy would
        // skip.
        for (int i = 0; i < Grid.Size; ++i)
        {
            GameTile tile = Grid.GetGameTileAt(i);
            if (tile != null)
            {
                DestroyTileOnTerminate(tile);
            }
        }
        // Sweeps whatever is left under each parent, including board tiles, obstacles, deep tiles
        // and tiles created above the grid that were never added to it.
        foreach (Transform child in mGridParent.transform)
        {
            GameObject.Destroy(child.gameObject);
        }
        foreach (Transform child in mBoardParent.transform)
        {
            GameObject.Destroy(child.gameObject);
        }
        foreach (Transform child in mObstacleParent.transform)
        {
            GameObject.Destroy(child.gameObject);
        }
        foreach (Transform child in mDeepParent.transform)
        {
            GameObject.Destroy(child.gameObject);
        }
        // Clears the grid's references last, after the objects they point to have been destroyed.
        Grid.ClearAll();
    }

    public void SetColors(Color normal, Color alt, Color light)
    {
        BoardBaseColor = normal;
        BoardAltColor = alt;
        BoardHighlightColor = light;
        // Repaints every cell. CreateBoard makes a board tile for every index, including off-board
        // ones, so GetBoardTileAt is expected to return a tile here.
        for (int i = 0; i < Grid.Size; ++i)
        {
            Grid.GetBoardTileAt(i).SetColors(normal, alt, light);
        }
    }

    public void AddMatchGroup(MatchGroup mg)
    {
        mMatches.Add(mg);
    }

    /// <summary>
    /// Handler for the NoMoves signal. While the level state is "Playing" it shuffles and then
    /// resumes the level. Otherwise it only calls FindAShape for its side effect, which reports
    /// NoMatchesLeft to the goals when no shape exists, and the returned shape is discarded.
    /// </summary>
    public void HandleNoMatchPossibilities()
    {
        Logger.Log("Handle No Moves", 0, LogTag.Default);
        if (Globals.Level.LevelState == "Playing")
        {
            ShuffleTiles(() => { Game.Instance.CurrentLevel.Resume(true); });
        }
        else
        {
            // Colored cells plus the subset whose tiles are trapped. FindMatchShape will not use
            // trapped cells as the cell to swap.
            List<int> available = Globals.Grid.GetAllColoredIndices(true);
            List<int> trapped = new List<int>();
            for (int i = 0; i < available.Count; i++)
            {
                if (Globals.Grid.GetGameTileAt(available[i]).Trapped)
                {
                    trapped.Add(available[i]);
                }
            }
            FindAShape(available, trapped);
        }
    }

    private void EndEvaluationHandler()
    {
        Logger.Log("Grid Evaluation Complete.", 0, LogTag.Default);
    }

    /// <summary>
    /// Builds a whole level in a fixed order. Parents come first because every create method
    /// parents to them. Board tiles precede game tiles because CreateTile copies the board tile
    /// type. Obstacles precede random tiles because InitializeRandomTiles reads trap obstacles and
    /// CreateTile lets traps capture color tiles. Active is set last.
    /// </summary>
    public void BuildGrid(LevelData level, bool editor)
    {
        Logger.Log("Building Game Grid: " + level.Width + " X " + level.Height, 0, LogTag.Default);
        // A new Grid replaces the old one, with its origin at zero and square size from
        // Game.Instance.GridDimensions.
        mGrid = new Grid(level.Width, level.Height, Vector2.zero, Game.Instance.GridDimensions);
        InitializeParentObjects();
        CreateBoard(level, editor);
        PlaceFixedTiles(level);
        // Initial drop-item counts are set after fixed tiles exist but before obstacles and random
        // tiles are placed.
        if(Game.Instance.CurrentLevel.DropItemManager != null)
        {
            Game.Instance.CurrentLevel.DropItemManager.SetInitialCounts();
        }
        PlaceObstacles(level);
        PlaceDeepTiles(level);
        InitializeRandomTiles(level, editor);
        mMatches.Clear();
        Active = true;
    }

    /// <summary>
    /// Places the tiles the level fixes explicitly. Off-board cells, cells flagged random (left for
    /// InitializeRandomTiles) and cells with no tile type are skipped. Each placed tile gets the
    /// level's boost, a resting state and its sprite.
    /// </summary>
    private void PlaceFixedTiles(LevelData level)
    {
        for (int i = 0; i < mGrid.Size; i++)
        {
            if (!Grid.IsOnBoard(i))
            {
                continue;
            }
            if (level.Grid[i].Rand)
            {
                continue;
            }
            if (level.Grid[i].Tile == GameTileType.None)
            {
                continue;
            }
            GameTileType type = level.Grid[i].Tile;
            // Cactus tiles get only an extra log line and are created like any other type.
            if (type == GameTileType.Cactus)
            {
                Logger.Log("Making Cacti", 0, LogTag.Default);
            }
            GameTile tile = CreateTileOnGrid(type, i, level.Grid[i].Boost, false);
            tile.SetState(TileState.Rest);
            tile.SetSprite();
        }
    }

    /// <summary>
    /// Creates an obstacle for every cell whose board type is neither Normal nor Empty.
    /// CreateObstacleOnGrid places the tile in the grid itself, and the result is then also
    /// registered through AddObstacleTile. A null result skips registration.
    /// </summary>
    private void PlaceObstacles(LevelData level)
    {
        for (int i = 0; i < level.Grid.Count; i++)
        {
            if (level.Grid[i].Board == BoardTileType.Normal || level.Grid[i].Board == BoardTileType.Empty)
            {
                continue;
            }
            ObstacleTile tile = CreateObstacleOnGrid(level.Grid[i], i);
            if (tile != null)
            {
                Grid.AddObstacleTile(tile, i);
            }
        }
    }

    /// <summary>
    /// Same pattern as PlaceObstacles, keyed on the Deep field. CreateDeepTileOnGrid returns null
    /// for deep types other than Sand and Clay.
    /// </summary>
    private void PlaceDeepTiles(LevelData level)
    {
        for (int i = 0; i < level.Grid.Count; i++)
        {
            if (level.Grid[i].Deep == BoardTileType.Normal || level.Grid[i].Deep == BoardTileType.Empty)
            {
                continue;
            }
            ObstacleTile tile = CreateDeepTileOnGrid(level.Grid[i], i);
            if (tile != null)
            {
                Grid.AddDeepTile(tile, i);
            }
        }
    }

    /// <summary>
    /// Collects the on-board cells flagged random and notes which of them sit under a trap
    /// obstacle. In the editor each gets a placeholder None tile. In play they get generated types.
    /// </summary>
    private void InitializeRandomTiles(LevelData level, bool editor)
    {
        List<int> indices = new List<int>();
        List<int> trapped = new List<int>();
        for (int i = 0; i < level.Grid.Count; i++)
        {
            if (!Grid.IsOnBoard(i))
            {
                continue;
            }
            if (!level.Grid[i].Rand)
            {
                continue;
            }
            indices.Add(i);
            ObstacleTile rock = Grid.GetObstacleTileAt(i);
            if (rock != null && rock.Trap)
            {
                trapped.Add(i);
            }
        }
        // The editor path skips type generation entirely, so an editor board never runs
        // GetShuffledTilesList or its move check.
        if (editor)
        {
            for (int i = 0; i < indices.Count; i++)
            {
                GameTile tile = CreateTileOnGrid(GameTileType.None, indices[i], BoostType.Normal, true);
                tile.SetSprite();
            }
        }
        else
        {
            // The returned list is index-aligned with indices: types[i] belongs to cell
            // indices[i].
            List<GameTileType> types = GetShuffledTilesList(indices, trapped);
            if (types == null)
            {
                // Null means no playable shape could be formed. FindAShape has already reported
                // this to the goals, and every random cell is left without a tile.
                return;
            }
            for (int i = 0; i < indices.Count; i++)
            {
                if (types[i] != GameTileType.None)
                {
                    CreateTileOnGrid(types[i], indices[i], Game.Instance.Tiles.GetDefaultBoost(types[i]), true);
                }
                else
                {
                    // A None entry is the last-resort option GetShuffledTilesList appends. That
                    // cell gets a one-setting Block obstacle instead of a game tile.
                    CreateObstacleOnGrid(indices[i], BoardTileType.Block, 1);
                }
            }
        }
    }

    /// <summary>
    /// Creates a blank editor level: width times height cells, all Normal boards, no tile, random
    /// flag set, no objectives. It then builds it in editor mode, so edges are not drawn and each
    /// cell gets a placeholder tile.
    /// </summary>
    public void BuildNewGrid(long id, int width, int height)
    {
        List<GameTileData> data = new List<GameTileData>();
        for (int i = 0; i < width * height; i++)
        {
            GameTileData newData = new GameTileData(BoardTileType.Normal, GameTileType.None, BoardTileType.Normal, BoostType.Normal, true);
            data.Add(newData);
        }
        LevelData level = new LevelData(id, string.Empty, 0, width, height, data, new List<ObjectiveData>(), new List<int>());
        BuildGrid(level, true);
    }

    /// <summary>
    /// Vertical slack is the visible height minus the board height, halved, then reduced by the
    /// scaled footer and any board gaps. For example, OrthographicViewSize 5 gives 10 units of
    /// view; a board 8 units tall gives an offset of 1 before the footer and gap subtractions.
    /// </summary>
    public void CenterCamera()
    {
        float verticalSpace = CameraManager.Instance.OrthographicViewSize * 2f;
        float boardHeight = GetBoardHeight();
        float verticalOffset = (verticalSpace - boardHeight) / 2f;
        float footerOffset = Game.Instance.Tuning.Board.Footer * DialogManager.Instance.UIScale;
        float gapOffset = GameUtils.BoardGapPercent(3) * Globals.Level.BoardGaps;
        verticalOffset = verticalOffset - footerOffset - gapOffset;
        Logger.Log("Center Camera - Screen Height: " + verticalSpace + "   Board Height: " + boardHeight + "   VerticalOffset: " + verticalOffset, 1, LogTag.Default);
        // The camera is moved to the board center shifted by the computed vertical offset.
        CameraManager.Instance.MoveCameraTo("Game", GetBoardCenter() + new Vector2(0f, verticalOffset));
    }

    /// <summary>
    /// Each parent is taken from the cached field, else found by name, else created. The grid,
    /// board and obstacle parents are moved into the "Game" scene and the deep parent into the
    /// "Deep" scene.
    /// </summary>
    private void InitializeParentObjects()
    {
        if (mGridParent == null)
        {
            mGridParent = GameObject.Find("Grid");
            if (mGridParent == null)
            {
                mGridParent = new GameObject("Grid");
            }
        }
        if (mBoardParent == null)
        {
            mBoardParent = GameObject.Find("Board");
            if (mBoardParent == null)
            {
                mBoardParent = new GameObject("Board");
            }
        }
        if (mObstacleParent == null)
        {
            mObstacleParent = GameObject.Find("Obstacles");
            if (mObstacleParent == null)
            {
                mObstacleParent = new GameObject("Obstacles");
            }
        }
        if (mDeepParent == null)
        {
            mDeepParent = GameObject.Find("Deep");
            if (mDeepParent == null)
            {
                mDeepParent = new GameObject("Deep");
            }
        }
        SceneManager.Instance.MoveToScene(mGridParent, "Game");
        SceneManager.Instance.MoveToScene(mBoardParent, "Game");
        SceneManager.Instance.MoveToScene(mObstacleParent, "Game");
        SceneManager.Instance.MoveToScene(mDeepParent, "Deep");
    }

    /// <summary>
    /// Creates a board tile for every grid index, off-board ones included, so later code can
    /// address any cell's board tile. Edge shading is only computed outside the editor, and only
    /// for visible cells.
    /// </summary>
    public void CreateBoard(LevelData level, bool editor)
    {
        for (int i = 0; i < Grid.Size; i++)
        {
            CreateBoardTile(level.Grid[i], i);
        }
        if (editor)
        {
            return;
        }
        for (int i = 0; i < Grid.Size; ++i)
        {
            if (Grid.IsOnVisibleBoard(i))
            {
                SetEdges(i);
            }
        }
    }

    /// <summary>
    /// Skips a null list. For each entry it looks up the level's group by SourceIndex and asks it
    /// to build its visuals.
    /// </summary>
    private void InitializeGroupVisuals(List<TileGroupData> groups)
    {
        if (groups == null)
        {
            return;
        }
        Logger.Log("Initializing Groups --- Count = " + groups.Count, 1, LogTag.Default);
        for (int i = 0; i < groups.Count; i++)
        {
            Logger.Log("Initialize Group " + groups[i].Type, 1, LogTag.Default);
            Game.Instance.CurrentLevel.GetGroup(groups[i].SourceIndex).BuildVisuals();
        }
    }

    /// <summary>
    /// Fills a nine-slot array with whether each neighbour is on the visible board. The slot is
    /// (x+1)*3+(y+1), so x=-1,y=-1 maps to 0, the center maps to 4 and x=1,y=1 maps to 8. That
    /// makes the layout x-major, which BoardTile.SetEdges receives as is.
    /// </summary>
    private void SetEdges(int index)
    {
        BoardTile center = Grid.GetBoardTileAt(index);
        bool[] darker = new bool[9];
        for (int x = -1; x < 2; ++x)
        {
            for (int y = -1; y < 2; ++y)
            {
                int newindex = Grid.GetIndexRelativeTo(index, new Direction(x, y));
                darker[(x + 1) * 3 + (y + 1)] = Grid.IsOnVisibleBoard(newindex);
            }
        }
        center.SetEdges(darker);
    }

    /// <summary>
    /// Chooses a type for each random cell using the scratch spirit layer of Globals.Grid, so no
    /// real tile is created here. Types are drawn from a pool sized to the cell count and replaced
    /// when they would form a match. If no move then exists, a swappable shape is forced. The
    /// spirit layer is cleared before returning.
    /// </summary>
    public List<GameTileType> GetShuffledTilesList(List<int> randomIndices, List<int> trappedIndices)
    {
        List<GameTileType> shuffledTypes = new List<GameTileType>();
        // allOptions is the fallback list: the level's tile types without the two item types, plus
        // None appended at the end as the last resort.
        List<GameTileType> allOptions = CascadeUtil.GetAvailableTileTypesForCurrentLevel();
        if (allOptions.Contains(GameTileType.Item))
        {
            allOptions.Remove(GameTileType.Item);
        }
        if (allOptions.Contains(GameTileType.ItemStrong))
        {
            allOptions.Remove(GameTileType.ItemStrong);
        }
        allOptions.Add(GameTileType.None);
        // The primary pool holds one type per random cell. Each draw removes its entry below, so
        // pool proportions shape the board's color mix.
        List<GameTileType> allOptionsClone = CascadeUtil.SelectNewTileTypes(randomIndices.Count, false);
        int refreshCapper;
        int index;
        bool canBeTrapped;
        for (int i = 0; i < randomIndices.Count; ++i)
        {
            canBeTrapped = trappedIndices.Contains(randomIndices[i]);
            index = UnityEngine.Random.Range(0, allOptionsClone.Count);
            shuffledTypes.Add(allOptionsClone[index]);

            // Each pick is written to the spirit layer before evaluation, so later cells are
            // checked against the types already chosen for earlier ones.
            Globals.Grid.PlaceSpiritType(shuffledTypes[i], randomIndices[i]);
            refreshCapper = 0;
            // Only trapped cells holding a non-color type that makes a match are redrawn here, at
            // most 15 times. Other matches fall through to the ordered fallback below.
            while (canBeTrapped && Game.Instance.Tiles.IsColor(shuffledTypes[i]) == false && GridEvaluator.Evaluate(randomIndices[i], true) > 0 && refreshCapper < 15)
            {
                refreshCapper++;
                Logger.Log("Found Match placing index " + randomIndices[i] + " as " + shuffledTypes[i].ToString() + " on try " + refreshCapper, 0, LogTag.Default);
                index = UnityEngine.Random.Range(0, allOptionsClone.Count);
                shuffledTypes[i] = allOptionsClone[index];
                Globals.Grid.PlaceSpiritType(shuffledTypes[i], randomIndices[i]);
            }

            // Fallback walk over allOptions. Passing Count-2 as end leaves the last real type and
            // None unshuffled; for example, [Red, Blue, Green, Yellow, None] only shuffles
            // positions 0 to 2. The walk advances until Evaluate reports no match.
            if (GridEvaluator.Evaluate(randomIndices[i], true) > 0 || (canBeTrapped && Game.Instance.Tiles.IsColor(shuffledTypes[i]) == false))
            {
                RandomizeTypeList(ref allOptions, 0, allOptions.Count - 2);
                index = 0;
                shuffledTypes[i] = allOptions[index];
                Globals.Grid.PlaceSpiritType(shuffledTypes[i], randomIndices[i]);
                while (GridEvaluator.Evaluate(randomIndices[i], true) > 0)
                {
                    ++index;
                    shuffledTypes[i] = allOptions[index];
                    // For trapped cells the walk skips other non-color types without writing them,
                    // so the spirit layer keeps the previous placement while index advances.
                    if (canBeTrapped && !Game.Instance.Tiles.IsColor(allOptions[index]) && allOptions[index] != GameTileType.None)
                    {
                        //WOULD NOT BE RELEASED IN TIME TO REMOVE MATCH
                        continue;
                    }
                    Globals.Grid.PlaceSpiritType(shuffledTypes[i], randomIndices[i]);
                }
            }
            // Removes the drawn entry so each pool entry is used at most once. index may come from
            // the allOptions walk instead, which is why the bound is checked.
            if (allOptionsClone.Count > index)
            {
                allOptionsClone.RemoveAt(index);
            }
        }
        // If the finished layout offers no possible move, one is forced. FindAShape returns four
        // cells, where the first three share a line-forming arrangement and the fourth is the swap
        // cell.
        if (GridEvaluator.EvaluateAllPossibleMoves(true) == false)
        {
            //RESHUFFLE
            List<int> shape = FindAShape(randomIndices, trappedIndices);
            if (shape.Count == 0)
            {
                return null;
            }
            RandomizeTypeList(ref allOptions, 0, allOptions.Count - 2);
            bool madeMatch = false;
            // Tries options in shuffled order on the first three shape cells and stops at the
            // first option that fills all three without Evaluate reporting a match. shuffledTypes
            // is updated for those cells.
            for (int i = 0; i < allOptions.Count - 1; i++)
            {
                madeMatch = false;
                for (int j = 0; j < 3; j++)
                {
                    Globals.Grid.PlaceSpiritType(allOptions[i], shape[j]);
                    for (int k = 0; k < randomIndices.Count; k++)
                    {
                        if (randomIndices[k] == shape[j])
                        {
                            shuffledTypes[k] = allOptions[i];
                        }
                    }
                    if (GridEvaluator.Evaluate(shape[j], true) > 0)
                    {
                        madeMatch = true;
                    }
                    if (madeMatch)
                    {
                        break;
                    }
                }
                if (madeMatch == false)
                {
                    break;
                }
            }
            // Tries options on the fourth shape cell of the spirit layer until Evaluate reports a
            // match there, or the options run out.
            for (int i = 0; i < allOptions.Count - 1; i++)
            {
                Globals.Grid.PlaceSpiritType(allOptions[i], shape[3]);
                if (GridEvaluator.Evaluate(shape[3], true) > 0)
                {
                    break;
                }
            }
        }
        Globals.Grid.ClearSpiritGrid();
        return shuffledTypes;
    }

    /// <summary>
    /// Scans the given cells in order, trying Direction(2) and then Direction(3) from each, and
    /// returns the first non-empty shape. When none is found it clears the spirit layer and tells
    /// the goals no matches are left, then returns an empty list.
    /// </summary>
    public List<int> FindAShape(List<int> randomIndices, List<int> trapped)
    {
        List<int> shape = new List<int>();
        for (int i = 0; i < randomIndices.Count; i++)
        {
            for (int j = 2; j < 4; j++)
            {
                shape = FindMatchShape(randomIndices[i], new Direction(j), trapped);
                if (shape.Count > 0)
                {
                    break;
                }
            }
            if (shape.Count > 0)
            {
                break;
            }
        }
        if (shape.Count == 0)
        {
            Globals.Grid.ClearSpiritGrid();
            Game.Instance.CurrentLevel.Goals.NoMatchesLeft();
        }
        return shape;
    }

    /// <summary>
    /// Returns true as soon as some bonus tile has at least one adjacent index that survives
    /// NullOrLockedFilter. That filter can quick-release the active tile as a side effect.
    /// </summary>
    public bool CheckForSwappableBonusTiles()
    {
        for (int i = 0; i < Globals.Grid.Size; i++)
        {
            if (Game.Instance.Tiles.IsBonusTile(Globals.Grid.GetGameTileTypeAt(i)))
            {
                List<int> open = NullOrLockedFilter(Globals.Grid.GetIndicesAdjacent(i));
                if (open.Count > 0)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Requires three color cells in a row along dir: i1, i2 = i1+dir and i3 = i2+dir. It then
    /// looks for a non-trapped color neighbour of one of them that is not already in the line. The
    /// result lists the neighbour in place of that line cell among the first three entries and puts
    /// the line cell last. A zero direction or any non-color cell in the line returns an empty
    /// list.
    /// </summary>
    public List<int> FindMatchShape(int i1, Direction dir, List<int> trapped)
    {
        List<int> shape = new List<int>();
        GameTileType type1 = Globals.Grid.GetTypeForGridEvaluator(i1);
        if (!Game.Instance.Tiles.IsColor(Globals.Grid.GetTypeForGridEvaluator(i1)) || (dir.x == 0 && dir.y == 0))
        {
            return shape;
        }
        int i2 = Globals.Grid.GetIndexRelativeTo(i1, dir);
        GameTileType type2 = Globals.Grid.GetTypeForGridEvaluator(i2);
        if (!Game.Instance.Tiles.IsColor(type2))
        {
            return shape;
        }
        int i3 = Globals.Grid.GetIndexRelativeTo(i2, dir);
        GameTileType type3 = Globals.Grid.GetTypeForGridEvaluator(i3);
        if (!Game.Instance.Tiles.IsColor(type3))
        {
            return shape;
        }
        if (!trapped.Contains(i3))
        {
            List<int> indices4 = Globals.Grid.GetIndicesAdjacent(i3);
            for (int i = 0; i < indices4.Count; ++i)
            {
                if (trapped.Contains(indices4[i]))
                {
                    continue;
                }
                if (indices4[i] != i2 && Game.Instance.Tiles.IsColor(Globals.Grid.GetTypeForGridEvaluator(indices4[i])))
                {
                    shape.Add(i1);
                    shape.Add(i2);
                    shape.Add(indices4[i]);
                    shape.Add(i3);
                    return shape;
                }
            }
        }
        // Next tries a neighbour of the middle cell, excluding both ends, giving [i1, neighbour,
        // i3, i2].
        if (!trapped.Contains(i2))
        {
            List<int> indices1 = Globals.Grid.GetIndicesAdjacent(i2);
            for (int i = 0; i < indices1.Count; ++i)
            {
                if (trapped.Contains(indices1[i]))
                {
                    continue;
                }
                if (indices1[i] != i1 && indices1[i] != i3 && Game.Instance.Tiles.IsColor(Globals.Grid.GetTypeForGridEvaluator(indices1[i])))
                {
                    shape.Add(i1);
                    shape.Add(indices1[i]);
                    shape.Add(i3);
                    shape.Add(i2);
                    return shape;
                }
            }
        }
        // Finally tries a neighbour of i1, excluding i2, giving [neighbour, i2, i3, i1]. Trapped
        // line cells and trapped neighbours are never used.
        if (!trapped.Contains(i1))
        {
            List<int> indices0 = Globals.Grid.GetIndicesAdjacent(i1);
            for (int i = 0; i < indices0.Count; ++i)
            {
                if (trapped.Contains(indices0[i]))
                {
                    continue;
                }
                if (indices0[i] != i2 && Game.Instance.Tiles.IsColor(Globals.Grid.GetTypeForGridEvaluator(indices0[i])))
                {
                    shape.Add(indices0[i]);
                    shape.Add(i2);
                    shape.Add(i3);
                    shape.Add(i1);
                    return shape;
                }
            }
        }
        return shape;
    }

    /// <summary>
    /// In-place shuffle of positions start to end-1. UnityEngine.Random.Range with int arguments
    /// excludes its maximum, so the element at end is never moved. For example, start 0 and end 3
    /// shuffles only the first three entries.
    /// </summary>
    private void RandomizeTypeList(ref List<GameTileType> types, int start, int end)
    {
        for (int i = start; i < end; i++)
        {
            int j = UnityEngine.Random.Range(i, end);
            GameTileType gt = types[i];
            types[i] = types[j];
            types[j] = gt;
        }
    }

    /// <summary>
    /// Board tiles are parented without keeping world position and then positioned explicitly. Both
    /// Index and id are the cell index, and each tile gets the layout's current colors.
    /// </summary>
    public void CreateBoardTile(GameTileData data, int index)
    {
        GameObject board = ResourceManager.Create("BoardTile");
        board.transform.SetParent(mBoardParent.transform, false);
        board.transform.position = Grid.GetPositionOf(index);
        board.transform.localScale = Game.Instance.GridDimensions;
        BoardTile boardscript = board.GetComponent<BoardTile>();
        boardscript.Initialize(data);
        boardscript.Index = index;
        boardscript.id = index;
        boardscript.SetColors(BoardBaseColor, BoardAltColor, BoardHighlightColor);
        Grid.AddBoardTile(boardscript, index);
    }

    /// <summary>
    /// Convenience overload that wraps a deep type and its settings in a GameTileData with a Normal
    /// board and no game tile.
    /// </summary>
    public ObstacleTile CreateDeepTileOnGrid(int index, BoardTileType type, int settings)
    {
        GameTileData data = new GameTileData(BoardTileType.Normal, GameTileType.None, type, BoostType.Normal, false, 0, settings);
        return CreateDeepTileOnGrid(data, index);
    }

    /// <summary>
    /// Only Sand and Clay have prefabs. Any other deep type returns null before positioning, so
    /// callers must handle null.
    /// </summary>
    public ObstacleTile CreateDeepTileOnGrid(GameTileData data, int index)
    {
        ObstacleTile tile = null;
        GameObject go = null;
        switch (data.Deep)
        {
            case BoardTileType.Sand:
                go = ResourceManager.Create("SandDeepTile");
                tile = go.GetComponent<SandDeepTile>();
                break;
            case BoardTileType.Clay:
                go = ResourceManager.Create("ClayDeepTile");
                tile = go.GetComponent<ClayDeepTile>();
                break;
        }
        if (tile == null)
        {
            return null;
        }
        go.transform.position = Grid.GetPositionOf(index);
        // The world position is set before parenting with worldPositionStays true, so the tile
        // keeps its cell position whatever the parent's transform is.
        go.transform.SetParent(mDeepParent.transform, true);
        go.transform.localScale = new Vector3(Game.Instance.InnerGridDimensions.x, Game.Instance.InnerGridDimensions.y, 1f);
        go.transform.eulerAngles = Vector3.zero;
        tile.Index = index;
        tile.id = index;
        tile.Initialize(data);
        Grid.PlaceDeepTile(tile, index);
        return tile;
    }

    /// <summary>
    /// Convenience overload building obstacle data from a board type and settings with no game
    /// tile. InitializeRandomTiles uses it for Block obstacles.
    /// </summary>
    public ObstacleTile CreateObstacleOnGrid(int index, BoardTileType type, int settings = 0)
    {
        GameTileData data = new GameTileData(type, GameTileType.None, BoardTileType.Normal, BoostType.Normal, false, settings);
        return CreateObstacleOnGrid(data, index);
    }

    public ObstacleTile CreateObstacleOnGrid(GameTileData data, int index)
    {
        ObstacleTile tile = null;
        GameObject go = null;
        // Maps a board type to its prefab and component. LetterLock reuses the rock prefab and
        // component. Types without a case leave tile null and the method returns null.
        switch (data.Board)
        {
            case BoardTileType.Block:
                go = ResourceManager.Create("RockTile");
                tile = go.GetComponent<RockTile>();
                break;
            case BoardTileType.Consumer:
                go = ResourceManager.Create("ConsumerObstacle");
                tile = go.GetComponent<ConsumerObstacle>();
                break;
            case BoardTileType.Enemy:
                go = ResourceManager.Create("EnemyObstacle");
                break;
            case BoardTileType.Generator:
                go = ResourceManager.Create("GeneratorObstacle");
                tile = go.GetComponent<GeneratorObstacle>();
                break;
            case BoardTileType.Groupee:
                go = ResourceManager.Create("GroupeeTile");
                break;
            case BoardTileType.LetterLock:
                go = ResourceManager.Create("RockTile");
                tile = go.GetComponent<RockTile>();
                break;
            case BoardTileType.Frozen:
                go = ResourceManager.Create("FrozenObstacle");
                tile = go.GetComponent<FrozenObstacle>();
                break;
            case BoardTileType.Net:
                go = ResourceManager.Create("NetObstacle");
                tile = go.GetComponent<NetObstacle>();
                break;
            case BoardTileType.Virus:
                go = ResourceManager.Create("ThornsObstacle");
                tile = go.GetComponent<ThornsObstacle>();
                break;
            case BoardTileType.Slick:
                go = ResourceManager.Create("SlickObstacle");
                tile = go.GetComponent<SlickObstacle>();
                break;
            case BoardTileType.FireFly:
                go = ResourceManager.Create("FireFlyObstacle");
                tile = go.GetComponent<FireFlyObstacle>();
                break;
            case BoardTileType.Dispenser:
                go = ResourceManager.Create("DispenserObstacle");
                tile = go.GetComponent<DispenserObstacle>();
                break;
        }
        if (tile == null)
        {
            return null;
        }
        go.transform.position = Grid.GetPositionOf(index);
        go.transform.SetParent(mObstacleParent.transform, true);
        go.transform.localScale = new Vector3(Game.Instance.InnerGridDimensions.x, Game.Instance.InnerGridDimensions.y, 1f);
        go.transform.eulerAngles = Vector3.zero;
        tile.Index = index;
        tile.id = index;
        tile.Initialize(data);
        Grid.PlaceObstacleTile(tile, index);
        return tile;
    }

    /// <summary>
    /// Creates the tile at the cell's grid position and arms it. Fixed, random and replaced tiles
    /// all go through here.
    /// </summary>
    public GameTile CreateTileOnGrid(GameTileType t, int i, BoostType boost, bool rand = false)
    {
        GameTile tile = CreateTile(t, mGrid.GetPositionOf(i), i, boost, rand);
        tile.Arm();
        return tile;
    }

    /// <summary>
    /// Creates a tile at an arbitrary position with index -1 and the type's default boost. It joins
    /// the grid only if Grid.IsOnBoard accepts -1.
    /// </summary>
    public GameTile CreateTileAbove(GameTileType t, Vector3 pos)
    {
        return CreateTile(t, pos, -1, Game.Instance.Tiles.GetDefaultBoost(t), false);
    }

    /// <summary>
    /// Common tile construction. It copies the board tile type, or Normal when none exists, into
    /// the tile data, assigns the next id and lets a living trap obstacle capture color tiles. It
    /// also assigns a letter, raises the clear-all target and adds on-board tiles to the grid. Type
    /// is set again at the end, after Initialize.
    /// </summary>
    private GameTile CreateTile(GameTileType type, Vector3 pos, int index, BoostType boost, bool rand)
    {
        GameObject go = ResourceManager.Create("GameTile");
        go.transform.position = pos;
        go.transform.SetParent(mGridParent.transform, true);
        go.transform.localScale = new Vector3(Game.Instance.InnerGridDimensions.x, Game.Instance.InnerGridDimensions.y, 1f);
        go.transform.eulerAngles = Vector3.zero;
        GameTile gt = go.GetComponent<GameTile>();
        BoardTile bt = Grid.GetBoardTileAt(index);
        GameTileData data = new GameTileData((bt == null) ? BoardTileType.Normal : bt.Type, type, BoardTileType.Normal, boost, rand, string.Empty);
        gt.Initialize(data);
        gt.id = mTileIdCounter;
        gt.DefaultColor();
        ObstacleTile rk = Grid.GetObstacleTileAt(index);
        // Only color tiles can be captured, and only by a trap obstacle with health left.
        if (rk != null && rk.Trap && rk.Health > 0 && gt.IsColorTile)
        {
            rk.SetTrap(gt);
        }
        gt.Boost = boost;
        if (boost == BoostType.Letter)
        {
            // Without a LetterManager, letter-boosted tiles default to letter A.
            if (Globals.Level.LetterManager == null)
            {
                gt.SetLetter(LetterType.A, false);
            }
            else
            {
                Globals.Level.LetterManager.AssignLetterToTile(gt, DistributionListType.Color);
            }
        }
        else
        {
            gt.SetLetter(LetterType.None, false);
        }
        // Every created tile raises the clear-all target for its objective type by one, including
        // tiles made above the grid.
        Globals.Level.Goals.ChangeClearAllTarget(GameUtils.GetObjectiveTypeFromGameTile(gt.Type), 1);
        mTileIdCounter++;
        if (Grid.IsOnBoard(index))
        {
            Grid.AddTile(gt, index);
        }
        gt.Type = type;
        return gt;
    }

    /// <summary>
    /// Removes a tile from play. When collect is true it counts the tile's letter, the tile, its
    /// color and consumption before removal. Tiles with a non-negative Index are lifted from the
    /// grid, then the tile is terminated and its object destroyed. A null tile or object is
    /// ignored.
    /// </summary>
    public void DestroyTileObject(GameTile gt, int indexClear, bool collect = true)
    {
        if (gt == null || gt.gameObject == null)
        {
            return;
        }
        if (Game.Instance.CurrentLevel.DropItemManager != null)
        {
            Game.Instance.CurrentLevel.DropItemManager.RemoveTile(gt);
        }
        // Index is read before the collection calls so the grid lift below uses the tile's cell at
        // the moment of destruction.
        int index = gt.Index;
        if (collect)
        {
            if (gt.Letter != LetterType.None)
            {
                Game.Instance.CurrentLevel.CollectLetter(gt);
            }
            Game.Instance.CollectTile(gt, 1);
            Game.Instance.CurrentLevel.CollectColor(gt.Type, 1);
            Game.Instance.CurrentLevel.ConsumeTile(gt);
        }
        if (index > -1)
        {
            Grid.LiftTile(gt.Index);
        }
        gt.Terminate();
        ResourceManager.Destroy(gt.gameObject);
    }

    /// <summary>
    /// Teardown variant: no drop-manager update, no collection and no grid lift, because
    /// DestroyBoardPieces clears the grid afterwards.
    /// </summary>
    public void DestroyTileOnTerminate(GameTile gt)
    {
        if (gt != null && gt.gameObject != null)
        {
            gt.Terminate();
            ResourceManager.Destroy(gt.gameObject);
        }
    }

    /// <summary>
    /// Clears the obstacle's grid slot before terminating and destroying it. Null input, or an
    /// already destroyed object, is ignored.
    /// </summary>
    public void DestroyObstacle(ObstacleTile obstacle)
    {
        if (obstacle == null || obstacle.gameObject == null)
        {
            return;
        }
        Grid.ClearObstacleTile(obstacle.Index);
        obstacle.Terminate();
        ResourceManager.Destroy(obstacle.gameObject);
    }

    /// <summary>
    /// Deep-tile counterpart of DestroyObstacle, clearing the deep slot instead.
    /// </summary>
    public void DestroyDeepTile(ObstacleTile deep)
    {
        if (deep == null || deep.gameObject == null)
        {
            return;
        }
        Grid.ClearDeepTile(deep.Index);
        deep.Terminate();
        ResourceManager.Destroy(deep.gameObject);
    }

    /// <summary>
    /// Runs after a boost-combo swap animation. It commits the swap in the grid and, on a forced
    /// swap, resolves the board immediately. It then dispatches by priority: a LineClear tile
    /// first, then ColorPurge, then Bomb, then two row or column boosts. The final branch animates
    /// the swap back and sends no Move signal.
    /// </summary>
    private void HandleComboSwap(GameTile t1, int index1, GameTile t2, int index2, bool force)
    {
        Signal.Send<int, int>(SigType.Swap, index1, index2);
        t1.Unlock();
        t2.Unlock();
        Grid.Swap(index1, index2);

        if (force)
        {
            bool match = GridEvaluator.EvaluateGrid();
            if (match)
            {
                ProcessMatches();
            }
            else
            {
                CascadeUtil.CascadeTiles();
            }
        }

        t1.CountSwap();
        t2.CountSwap();

        // Both tiles are marked as spent before dispatch. The fallback branch below restores them
        // because no combo fires there.
        t1.BoostUsed = true;
        t2.BoostUsed = true;

        if (t1.Type == GameTileType.LineClear || t2.Type == GameTileType.LineClear)
        {
            //LINE CLEAR W/
            HandleNeutralLineClearCombos(t1, t2, index2);
        }
        else if (t1.Boost == BoostType.ColorPurge || t2.Boost == BoostType.ColorPurge)
        {
            //COLOR PURGE COMBO
            HandleColorPurgeCombos(t1, t2, index2);
        }
        else if (t1.Boost == BoostType.Bomb || t2.Boost == BoostType.Bomb)
        {
            //BOMB COMBOS
            HandleBombCombos(t1, t2, index2);
        }
        else if ((t1.Boost == BoostType.Horz || t1.Boost == BoostType.Vert) && (t2.Boost == BoostType.Horz || t2.Boost == BoostType.Vert))
        {
            HandleColorRowClearCombo(t1, t2, index2);
        }
        else
        {
            ActionGroup group = Game.Instance.TileActions.CreateGroup("Return Swap" + index1 + "_" + index2);
            ActionSet set = group.AddActionSet();

            Logger.Log("Error: HandleComboSwap was called on two tiles that were not combos!", 2, LogTag.Default);
            t1.BoostUsed = false;
            t2.BoostUsed = false;

            ActionGetters.GetReturnSwapActions(t1, t2, set);
            // EndReturnSwap swaps the grid back and decrements SwapsInProgress for this swap.
            group.AddCallback(() => { EndReturnSwap(t1, index1, t2, index2); });

            group.Play();
            return;
        }

        Signal.Send<Move>(SigType.Move, new Move(t1.Type, t2.Type, index1, index2, true));
    }

    /// <summary>
    /// line is whichever tile has type LineClear and other is its partner. Each branch fills one
    /// group and registers the chain callback so the cascade waits for every overlapping chain.
    /// </summary>
    private void HandleNeutralLineClearCombos(GameTile t1, GameTile t2, int center)
    {
        GameTile line = (t1.Type == GameTileType.LineClear) ? t1 : t2;
        GameTile other = (t1.Type == GameTileType.LineClear) ? t2 : t1;

        ActionGroup group = Game.Instance.TileActions.CreateGroup("NeutralLineClearCombos");
        if (other.Type == GameTileType.LineClear)
        {
            //DOUBLE LIGHTNING
            List<int> boosted = ActionGetters.GetDoubleLineClearActions(line.Index, other.Index, group);
            ActionGetters.GetChainReactionActions(1, boosted);
            RegisterActiveChainActionCallback(group);
        }
        else if (other.Boost == BoostType.ColorPurge)
        {
            //LIGHTNING W/ COLOR PURGE
            Game.Instance.CurrentLevel.Lock();
            List<int> boosted = ActionGetters.GetPurgeLineClearActions(other, line, center, group);
            group.AddCallback(() =>
            {
                if (Game.Instance.CurrentLevel != null && Game.Instance.CurrentLevel.LevelState == "Stopped")
                {
                    return;
                }
                Game.Instance.CurrentLevel.Resume(true);
                ActionGroup innerGroup = Game.Instance.TileActions.CreateGroup("Chain group");
                ActionGetters.GetChainReactionActions(1, boosted);
                RegisterActiveChainActionCallback(innerGroup);
                innerGroup.Play();
            });
        }
        else if (other.Boost == BoostType.Bomb || other.Boost == BoostType.Bomb)
        {
            //LIGHTNING W/ COLOR BOMB
            List<int> boosted = ActionGetters.GetBombLineClearActions(line.Index, other.Index, group);
            ActionGetters.GetChainReactionActions(1, boosted);
            RegisterActiveChainActionCallback(group);
        }
        else if (other.Boost == BoostType.Horz || other.Boost == BoostType.Vert)
        {
            //LIGHTNING W/ COLOR ROW CLEAR
            List<int> boosted = ActionGetters.GetLineClearColorLineClearActions(line.Index, other.Index, t1.Index, group);
            ActionGetters.GetChainReactionActions(1, boosted);
            RegisterActiveChainActionCallback(group);
        }

        group.Play();
    }

    /// <summary>
    /// purge is the ColorPurge tile, taking t1 when both are purges. Double purge locks the level
    /// and registers no chain callback here. Purge with bomb defers its chain group until the first
    /// group ends, as in the line-clear case.
    /// </summary>
    private void HandleColorPurgeCombos(GameTile t1, GameTile t2, int center)
    {
        //AT LEAST ONE TILE IS A COLOR PURGE
        GameTile purge = (t1.Boost == BoostType.ColorPurge) ? t1 : t2;
        GameTile other = (t1.Boost == BoostType.ColorPurge) ? t2 : t1;

        ActionGroup group = Game.Instance.TileActions.CreateGroup("PurgeCombos");
        if (other.Boost == BoostType.ColorPurge)
        {
            //DOUBLE PURGE
            Game.Instance.CurrentLevel.Lock();
            ActionGetters.StartDoublePurgeActions(purge, other, center, group);
        }
        else if (other.Boost == BoostType.Bomb)
        {
            //PURGE W/ BOMB
            Game.Instance.CurrentLevel.Lock();
            List<int> boosted = ActionGetters.GetPurgeBombActions(purge, other, center, group);
            group.AddCallback(() =>
            {
                if (Game.Instance.CurrentLevel != null && Game.Instance.CurrentLevel.LevelState == "Stopped")
                {
                    return;
                }
                Game.Instance.CurrentLevel.Resume(true);
                ActionGroup innerGroup = Game.Instance.TileActions.CreateGroup("Chain group");
                ActionGetters.GetChainReactionActions(1, boosted);
                RegisterActiveChainActionCallback(innerGroup);
                innerGroup.Play();
            });
        }
        else if (other.Boost == BoostType.Horz || other.Boost == BoostType.Vert)
        {
            //PURGE W/ COLOR ROW CLEAR
            List<int> boosted = ActionGetters.GetPurgeColorLineClearActions(purge, other, center, group);
            ActionGetters.GetChainReactionActions(2, boosted);
            RegisterActiveChainActionCallback(group);
        }

        group.Play();
    }

    /// <summary>
    /// Both tiles carry Horz or Vert boosts. Their combined clear feeds one chain reaction with a
    /// single registered callback.
    /// </summary>
    private void HandleColorRowClearCombo(GameTile t1, GameTile t2, int center)
    {
        //TWO COLOR ROW CLEARS
        ActionGroup group = Game.Instance.TileActions.CreateGroup("DoubleColorLineClearCombo");
        List<int> boosted = ActionGetters.GetDoubleColorLineClearActions(t1.Index, t2.Index, group);
        ActionGetters.GetChainReactionActions(1, boosted);
        RegisterActiveChainActionCallback(group);

        group.Play();
    }

    /// <summary>
    /// other is t2 when t1 is the bomb, otherwise t1. Two bombs therefore take the double-bomb
    /// branch, and a bomb with a Horz or Vert partner passes that partner's boost along.
    /// </summary>
    private void HandleBombCombos(GameTile t1, GameTile t2, int center)
    {
        GameTile other = (t1.Boost == BoostType.Bomb) ? t2 : t1;

        if (other.Boost == BoostType.Bomb)
        {
            //DOUBLE COLOR BOMB COMBO
            ActionGroup group = Game.Instance.TileActions.CreateGroup("DoubleBombCombo");
            List<int> boosted = ActionGetters.GetDoubleBombComboActions(t1.Index, t2.Index, group, 3);
            ActionGetters.GetChainReactionActions(1, boosted);
            RegisterActiveChainActionCallback(group);
            group.Play();
        }
        else if (other.Boost == BoostType.Horz || other.Boost == BoostType.Vert)
        {
            //COLOR BOMB W/ COLOR ROW CLEAR
            ActionGroup group = Game.Instance.TileActions.CreateGroup("BombColorLineClearCombo");
            List<int> boosted = ActionGetters.GetBombColorLineClearComboActions(t1.Index, t2.Index, other.Boost, group);
            ActionGetters.GetChainReactionActions(1, boosted);
            RegisterActiveChainActionCallback(group);
            group.Play();
        }
    }

    /// <summary>
    /// Validates a player swap before any animation. A locked or blocked source, a locked or
    /// blocked target, or an empty target releases the touch and returns without touching
    /// SwapsInProgress.
    /// </summary>
    public void StartSwap(GameTile t1, Direction d)
    {
        int index1 = t1.Index;
        if (Grid.IsLockedOrBlocked(index1))
        {
            Game.Instance.CurrentLevel.Release(Vector2.zero);
            return;
        }
        int index2 = Grid.GetIndexRelativeTo(t1.Index, d);
        if (Grid.IsLockedOrBlocked(index2))
        {
            Logger.Log("One of the Swap Tiles is already locked or blocked", 0, LogTag.Default);
            Game.Instance.CurrentLevel.Release(Vector2.zero);
            return;
        }
        Logger.Log("StartSwap " + t1.Index + " with " + index2, 0, LogTag.Default);
        GameTile t2 = Grid.GetGameTileAt(Grid.GetIndexRelativeTo(t1.Index, d));
        if (t2 == null)
        {
            Logger.Log("There is no tile to swap with at " + index2, 0, LogTag.Default);
            Game.Instance.CurrentLevel.Release(Vector2.zero);
            return;
        }
        SwapTiles(t1, index1, t2, index2, false);
    }

    /// <summary>
    /// Counts the swap as in progress and records both indices for GridEvaluator, then picks the
    /// swap animation by priority: boost combo, single color purge, bomb, LineClear type, normal.
    /// Each callback forces t1 back to Rest and hands off to the matching handler. Paths ending in
    /// HandleNormalSwap leave the decrement to that handler.
    /// </summary>
    private void SwapTiles(GameTile t1, int index1, GameTile t2, int index2, bool force)
    {
        CascadeUtil.SwapsInProgress++;
        ActionGroup group = Game.Instance.TileActions.CreateGroup("StartSwap" + index1 + "_" + index2);
        ActionSet set = group.AddActionSet();
        GridEvaluator.PlayerInitiatedIndex1 = index1;
        GridEvaluator.PlayerInitiatedIndex2 = index2;

        if (Game.Instance.Tiles.IsBoostCombo(t1.Boost, t2.Boost))
        {
            // Unforced special swaps call AngerTheVirus at once. Normal swaps do so only once they
            // prove to be real matches.
            if (!force)
            {
                Globals.Level.AngerTheVirus();
            }

            if (t1.Boost == BoostType.ColorPurge)
            {
                ActionGetters.GetColorPurgeSwapActions(t1, t2, set);
            }
            else if (t1.Boost == BoostType.Bomb)
            {
                ActionGetters.GetBombSwapActions(t1, t2, set);
            }
            else if (t1.Boost == BoostType.Cross || t2.Boost == BoostType.Cross)
            {
                ActionGetters.GetLineClearSwapActions(t1, t2, set, true);
            }
            else
            {
                ActionGetters.GetNormalSwapActions(t1, t2, set);
            }

            group.AddCallback(() =>
            {
                CascadeUtil.SwapsInProgress--;
                t1.mStates.ForceSetState("Rest");
                HandleComboSwap(t1, index1, t2, index2, force);
            });
        }
        else if (t1.Boost == BoostType.ColorPurge || t2.Boost == BoostType.ColorPurge)
        {
            if (!force)
            {
                Globals.Level.AngerTheVirus();
            }

            // A purge swapped with a tile whose type is not matchable falls back to a normal swap,
            // which then succeeds or returns like any other.
            if (Game.Instance.Tiles.IsMatchable(t1.Type) || Game.Instance.Tiles.IsMatchable(t2.Type))
            {
                ActionGetters.GetColorPurgeSwapActions(t1, t2, set);
                group.AddCallback(() =>
                {
                    CascadeUtil.SwapsInProgress--;
                    t1.mStates.ForceSetState("Rest");
                    HandleColorPurgeSwap(t1, index1, t2, index2);
                });
            }
            else
            {
                ActionGetters.GetNormalSwapActions(t1, t2, set);
                group.AddCallback(() =>
                {
                    t1.mStates.ForceSetState("Rest");
                    HandleNormalSwap(t1, index1, t2, index2, force);
                });
            }

          
        }
        else if (t1.Boost == BoostType.Bomb || t2.Boost == BoostType.Bomb)
        {
            if (!force)
            {
                Globals.Level.AngerTheVirus();
            }

            ActionGetters.GetBombSwapActions(t1, t2, set);
            group.AddCallback(() =>
            {
                CascadeUtil.SwapsInProgress--;
                t1.mStates.ForceSetState("Rest");
                HandleBombSwap(t1, index1, t2, index2);
            });
        }
        else if (t1.Type == GameTileType.LineClear || t2.Type == GameTileType.LineClear)
        {
            if (!force)
            {
                Globals.Level.AngerTheVirus();
            }

            ActionGetters.GetLineClearSwapActions(t1, t2, set, false);
            group.AddCallback(() =>
            {
                CascadeUtil.SwapsInProgress--;
                t1.mStates.ForceSetState("Rest");
                HandleLineClearSwap(t1, index1, t2, index2);
            });
        }
        else
        {
            ActionGetters.GetNormalSwapActions(t1, t2, set);
            group.AddCallback(() =>
            {
                t1.mStates.ForceSetState("Rest");
                HandleNormalSwap(t1, index1, t2, index2, force);
            });
        }

        group.Play();
    }

    /// <summary>
    /// Runs after the return animation. It undoes the grid swap made by HandleNormalSwap or
    /// HandleComboSwap, ends the in-progress swap, then evaluates the board and resolves any match,
    /// or cascades.
    /// </summary>
    private void EndReturnSwap(GameTile t1, int index1, GameTile t2, int index2)
    {
        CascadeUtil.SwapsInProgress--;
        t1.Unlock();
        t2.Unlock();
        Grid.Swap(index1, index2);
        bool match = GridEvaluator.EvaluateGrid();
        if (match)
        {
            ProcessMatches();
        }
        else
        {
            CascadeUtil.CascadeTiles();
        }
    }

    /// <summary>
    /// Resolves every collected match group in one action set. Each group deals direct damage to
    /// its cells and adjacent damage to neighbours of its untrapped cells, and it is scored. Its
    /// cells are then split into plain removals, award cells and boosted tiles that fire instead of
    /// vanishing. Boost activations start chain reactions; otherwise a cascade follows the group.
    /// </summary>
    public void ProcessMatches()
    {
        MatchRunCount++;
        ActionGroup group = Game.Instance.TileActions.CreateGroup("ProcessMatchesActionGroup");
        ActionSet set = group.AddActionSet();

        List<int> tilesToRemove = new List<int>();

        List<MatchAward> awards = new List<MatchAward>();
        List<int> boosted = new List<int>();
        for (int i = 0; i < mMatches.Count; ++i)
        {
            ApplyBulkDamage(mMatches[i].Indices, DamageType.Direct, mMatches[i].Type, set);
            //TRAPPED CHECK
            List<int> untrapped = new List<int>();
            for (int j = 0; j < mMatches[i].Indices.Count; j++)
            {
                // Adjacent damage is spread only from cells Grid.IsUnTrapped accepts.
                if (Globals.Grid.IsUnTrapped(mMatches[i].Indices[j]))
                {
                    untrapped.Add(mMatches[i].Indices[j]);
                }
            }
            // Neighbours that are themselves part of the match are dropped so those cells are not
            // damaged twice.
            List<int> adjacents = Grid.GetIndicesAdjacentToGroup(untrapped);
            //CHECK For Overlap
            for (int j = 0; j < mMatches[i].Indices.Count; j++)
            {
                if (adjacents.Contains(mMatches[i].Indices[j]))
                {
                    adjacents.Remove(mMatches[i].Indices[j]);
                }
            }
            ApplyBulkDamage(adjacents, DamageType.Adjacent, mMatches[i].Type, set);
            //SCORE
            Globals.Level.LevelScore.ScoreMatch(mMatches[i]);
            tilesToRemove.AddRange(mMatches[i].Indices);
            // Award cells become new tiles rather than being removed. For example, a match 5, 6, 7
            // with an award at 6 and a Horz tile at 7 leaves only 5 to remove, 6 as an award and 7
            // as boosted.
            for (int j = 0; j < mMatches[i].Awards.Count; j++)
            {
                tilesToRemove.Remove(mMatches[i].Awards[j].Index);
                awards.Add(mMatches[i].Awards[j]);
            }
            for (int j = 0; j < mMatches[i].Indices.Count; j++)
            {
                GameTile gt = Grid.GetGameTileAt(mMatches[i].Indices[j]);
                if (gt == null || gt.Boost == BoostType.None || gt.Boost == BoostType.Letter)
                {
                    continue;
                }
                tilesToRemove.Remove(mMatches[i].Indices[j]);
                boosted.Add(mMatches[i].Indices[j]);
            }
        }
        ActionGetters.GetRemovalActionsForMatchTiles(tilesToRemove, set);
        List<int> additionalGroups = ActionGetters.GetAwardActionsForMatchTiles(awards, boosted, set);

        if (additionalGroups.Count > 0)
        {
            ActionGetters.GetChainReactionActions(1, additionalGroups);
        }
        else
        {
            group.AddCallback(() =>
            {
                Logger.Log("Cascade From Match Action", 1, LogTag.Default);
                CascadeUtil.CascadeTiles();
            });
        }
        // mMatches is cleared before playback so evaluations triggered by the animations collect
        // fresh groups.
        mMatches.Clear();
        group.Play();
    }

    /// <summary>
    /// The snowball stays locked for the growth animation, then is unlocked and the board cascades.
    /// </summary>
    public void GrowSnowball(GameTile snowball)
    {
        snowball.Lock();
        ActionGroup group = Game.Instance.TileActions.CreateGroup("GrowSnowballActionGroup");
        ActionSet set = group.AddActionSet();
        SnowballAction grow = new SnowballAction(snowball);
        set.AddAction(grow);

        group.AddCallback(() =>
        {
            snowball.Unlock();
            CascadeUtil.CascadeTiles();
        });
        group.Play();
    }

    /// <summary>
    /// Plays a single tile replacement for an award. It adds no cascade callback of its own.
    /// </summary>
    public void HandleAwardAction(MatchAward award)
    {
        ActionGroup group = Game.Instance.TileActions.CreateGroup("AwardTile" + award.Index + "ForMatch" + award.MatchType);
        ActionSet set = group.AddActionSet();
        ReplaceTileAction replace = new ReplaceTileAction(award.Index, award.MatchType, award.Color);
        set.AddAction(replace);
        group.Play();
    }

    /// <summary>
    /// Animates the suggested pair: the source tile and the tile one step away in the swap
    /// direction. The group is stored so HandleCancelHint can interrupt it. A null suggestion is
    /// only logged.
    /// </summary>
    public void HandleHint(PotentialMatch pm)
    {
        if (pm == null)
        {
            Logger.Log("ERROR! There are no available moves, but hint has been called!!", 3, LogTag.Default);
            return;
        }
        GameTile from = Grid.GetGameTileAt(pm.Source);
        GameTile to = Grid.GetGameTileAt(Grid.GetIndexRelativeTo(pm.Source, pm.Swap));
        if (from == null || to == null)
        {
            return;
        }
        ActionGroup group = Game.Instance.TileActions.CreateGroup("HintAction");
        ActionSet set = group.AddActionSet();
        ActionGetters.GetHintActions(from, to, set);
        HintAction = group;
        group.Play();
    }

    public void HandleCancelHint()
    {
        if (HintAction != null)
        {
            HintAction.Interrupt();
        }
    }

    /// <summary>
    /// Plays selection on the newly touched tile, except snowballs, and unselection on the previous
    /// one in the same set.
    /// </summary>
    public void ActivateTileAction(GameTile oldTile, GameTile newTile)
    {
        if (newTile == null)
        {
            return;
        }
        ActionGroup group = Game.Instance.TileActions.CreateGroup("Activate Touched Tile");
        ActionSet set = group.AddActionSet();
        if (newTile.Type == GameTileType.Snowball)
        {
        }
        else
        {
            set.AddAction(new TileSelectionAction(newTile));
        }
        if (oldTile != null)
        {
            set.AddAction(new TileUnselectAction(oldTile));
        }
        group.Play();
    }

    /// <summary>
    /// Ends any running selection group early so select and unselect animations don't overlap.
    /// After unselecting, the tile returns to Rest at normal depth and the board cascades.
    /// </summary>
    public void ReleaseActiveTile(GameTile tile)
    {
        ActionGroup ag = Game.Instance.TileActions.GetGroup("Activate Touched Tile");
        if (ag != null)
        {
            Logger.Log("Releaseing Active Early", 0, LogTag.Default);
            ag.EndActionsInGroup();
        }
        Game.Instance.ResetMoveTime();
        ActionGroup group = Game.Instance.TileActions.CreateGroup("Release Touched Tile");
        ActionSet set = group.AddActionSet();
        set.AddAction(new TileUnselectAction(tile, () =>
        {
            tile.mStates.ForceSetState("Rest");
            tile.SetDepth(false);
            CascadeUtil.CascadeTiles();
        }));
        group.Play();
    }

    /// <summary>
    /// Either letters tiles or recolors them. With AddLetter it picks tiles regardless of color and
    /// gives each letter A; otherwise it picks tiles not already the target color and recolors
    /// them. Each picked tile stays locked until its splash ends. After all, the board is evaluated
    /// and resolves matches or cascades.
    /// </summary>
    public void HandleActivateGenerator(GeneratorBoardTile generator, GameTileType color)
    {
        ActionGroup group = Game.Instance.TileActions.CreateGroup("GenerateColorsFrom" + generator.Index);
        ActionSet set = group.AddActionSet();
        List<GameTile> nclist = new List<GameTile>();
        if (generator.AddLetter)
        {
            nclist = Grid.GetRandomGameTilesNotThisColor(GameTileType.None, generator.GenerateQuantity);
        }
        else
        {
            nclist = Grid.GetRandomGameTilesNotThisColor(color, generator.GenerateQuantity);
        }
        if (nclist.Count > 0)
        {
            for (int i = 0; i < nclist.Count; i++)
            {
                nclist[i].Lock();
                // A fresh local per iteration, so each callback acts on its own tile rather than
                // the shared loop variable.
                GameTile tileToChange = nclist[i];
                TileAction ta = null;
                if (generator.AddLetter)
                {
                    // The emitter id is built from a fixed offset plus the tile's id, so the
                    // callback can kill exactly the emitter it started.
                    ta = new TileAction(tileToChange, generator.Index, ActionType.GeneratorSplash, 987345 + tileToChange.id, "GenerateColor", 0f,
                        () =>
                        {
                            tileToChange.Unlock();
                            tileToChange.SetLetter(LetterType.A, false);
                            VFXEffectManager.Instance.KillEmitter(987345 + tileToChange.id);
                            generator.ResetGenerator();
                        });
                }
                else
                {
                    ta = new TileAction(tileToChange, generator.Index, ActionType.GeneratorSplash, 987345 + tileToChange.id, "GenerateColor", 0f,
                        () =>
                        {
                            tileToChange.Unlock();
                            tileToChange.Type = color;
                            tileToChange.SetSprite();
                            VFXEffectManager.Instance.KillEmitter(987345 + tileToChange.id);
                            generator.ResetGenerator();
                        });
                }
                set.AddAction(ta);
            }
        }

        group.AddCallback(() =>
        {
            if (GridEvaluator.EvaluateGrid())
            {
                ProcessMatches();
            }
            else
            {
                CascadeUtil.CascadeTiles();
            }
        });
        group.Play();
    }

    /// <summary>
    /// Collects the blossom when the level has a blossom objective, otherwise just breaks it. A
    /// cascade follows either way.
    /// </summary>
    public void BreakBlossom(GameTile tile)
    {
        ActionGroup ag = Game.Instance.TileActions.CreateGroup("BreakBlossom");
        if (Globals.Level.Goals.HasObjective(ObjectiveType.Blossom))
        {
            ActionGetters.GetBlossomCollectActions(tile, ag);
        }
        else
        {
            ActionGetters.GetBlossomBreakActions(tile, ag);
        }
        ag.AddCallback(() => { CascadeUtil.CascadeTiles(); });
        ag.Play();
    }

    /// <summary>
    /// Commits the swap and evaluates. A swap counts only if some matched group contains one of the
    /// two swapped cells. A real match ends the swap, counts both tiles and processes the matches.
    /// Otherwise incidental matches are still processed; a forced swap just ends, while a player
    /// swap is reported as failed and animated back.
    /// </summary>
    private void HandleNormalSwap(GameTile t1, int index1, GameTile t2, int index2, bool force)
    {
        Signal.Send<int, int>(SigType.Swap, index1, index2);
        t1.Unlock();
        t2.Unlock();
        Grid.Swap(index1, index2);
        bool match = GridEvaluator.EvaluateGrid();
        bool realMatch = false;
        if (match)
        {
            for (int i = 0; i < mMatches.Count; ++i)
            {
                for (int j = 0; j < mMatches[i].Indices.Count; j++)
                {
                    if (mMatches[i].Indices[j] == index1 || mMatches[i].Indices[j] == index2)
                    {
                        realMatch = true;
                        break;
                    }
                }
                if (realMatch)
                {
                    break;
                }
            }
        }
        if (realMatch)
        {
            // Decremented here because the normal-swap callbacks in SwapTiles do not decrement
            // themselves.
            --CascadeUtil.SwapsInProgress;
            if (!force)
            {
                Globals.Level.AngerTheVirus();
            }
            t1.CountSwap();
            t2.CountSwap();
            ProcessMatches();
            if (!force)
            {
                Signal.Send<Move>(SigType.Move, new Move(t1.Type, t2.Type, index1, index2, true));
            }
        }
        else
        {
            if (match)
            {
                ProcessMatches();
            }
            // Forced swaps never animate back, so SwapsInProgress is ended here instead of in
            // EndReturnSwap.
            if (force)
            {
                --CascadeUtil.SwapsInProgress;
                return;
            }
            Logger.Log("No Match!! RETURN " + t1 + " and " + t2, 0, LogTag.Default);
            Signal.Send<Move>(SigType.Move, new Move(t1.Type, t2.Type, index1, index2, false));
            ActionGroup group = Game.Instance.TileActions.CreateGroup("ReturnSwap" + index1 + "_" + index2);
            ActionSet set = group.AddActionSet();
            ActionGetters.GetReturnSwapActions(t1, t2, set);
            group.AddCallback(() => { EndReturnSwap(t1, index1, t2, index2); });
            group.Play();
            // A failed player swap resets the match-run counters.
            MatchRunCount = 0;
            LastMatchRunCountUsed = 0;
        }
    }

    /// <summary>
    /// Only the non-bomb tile is unlocked here. box.Index is read after the grid swap, so the blast
    /// centers on the bomb's new cell.
    /// </summary>
    private void HandleBombSwap(GameTile t1, int index1, GameTile t2, int index2)
    {
        Logger.Log("COLOR BOX SWAP", 0, LogTag.Default);
        Signal.Send<int, int>(SigType.Swap, index1, index2);
        GameTile box = (t1.Boost == BoostType.Bomb) ? t1 : t2;
        GameTile other = (t1.Boost == BoostType.Bomb) ? t2 : t1;
        other.Unlock();
        Grid.Swap(index1, index2);

        t1.CountSwap();
        t2.CountSwap();

        ActionGroup group = Game.Instance.TileActions.CreateGroup("BombSwap_" + box.Index);
        List<int> additionalGroups = ActionGetters.GetBombActions(box.Index, group);
        ActionGetters.GetChainReactionActions(1, additionalGroups);
        RegisterActiveChainActionCallback(group);

        Signal.Send<Move>(SigType.Move, new Move(t1.Type, t2.Type, index1, index2, true));
        group.Play();
    }

    /// <summary>
    /// The chain callback is registered before the chain reactions are queued. The Move signal
    /// reports success once the clear is built.
    /// </summary>
    private void HandleLineClearSwap(GameTile t1, int index1, GameTile t2, int index2)
    {
        Logger.Log("LINE CLEAR SWAP", 0, LogTag.Default);
        Signal.Send<int, int>(SigType.Swap, index1, index2);
        GameTile line = (t1.Type == GameTileType.LineClear) ? t1 : t2;
        GameTile other = (t1.Type == GameTileType.LineClear) ? t2 : t1;
        other.Unlock();
        Grid.Swap(index1, index2);

        t1.CountSwap();
        t2.CountSwap();

        ActionGroup group = Game.Instance.TileActions.CreateGroup("LineClear_" + line.Index);
        //BLAST ALL
        List<int> additionalGroups = ActionGetters.GetNeutralLineClearActions(line.Index, group);
        RegisterActiveChainActionCallback(group);
        ActionGetters.GetChainReactionActions(1, additionalGroups);
        Signal.Send<Move>(SigType.Move, new Move(t1.Type, t2.Type, index1, index2, true));
        group.Play();
    }

    /// <summary>
    /// The purge removes the color of the tile it was swapped with, centered on the purge tile's
    /// cell after the swap.
    /// </summary>
    private void HandleColorPurgeSwap(GameTile t1, int index1, GameTile t2, int index2)
    {
        Signal.Send<int, int>(SigType.Swap, index1, index2);
        GameTile chosen = (t1.Boost == BoostType.ColorPurge) ? t1 : t2;
        GameTile other = (t1.Boost == BoostType.ColorPurge) ? t2 : t1;
        Logger.Log("COLOR PURGE SWAP WITH: " + other.Type, 0, LogTag.Default);
        other.Unlock();
        t1.CountSwap();
        t2.CountSwap();

        Grid.Swap(index1, index2);
        ActionGroup group = Game.Instance.TileActions.CreateGroup("ColorPurge_" + chosen.Index + "_" + other.Type);
        List<int> additionalGroups = ActionGetters.GetColorPurgeActions(chosen, other.Type, group);
        ActionGetters.GetChainReactionActions(1, additionalGroups);
        RegisterActiveChainActionCallback(group);
        Signal.Send<Move>(SigType.Move, new Move(t1.Type, t2.Type, index1, index2, true));
        group.Play();
    }

    /// <summary>
    /// Scans cells where items can fall off the board for unlocked drop items. Ordinary items are
    /// sunk first; cacti are handled only in a call where no ordinary item qualified. Returns true
    /// when a group was started, which cascades when it ends.
    /// </summary>
    public bool HandleItemSinks()
    {
        List<int> indices = new List<int>();
        List<int> cacti = new List<int>();
        for (int i = 0; i < Grid.Size; i++)
        {
            if (Grid.IsEdgeFall(i))
            {
                GameTile tile = Grid.GetGameTileAt(i);
                if (tile != null)
                {
                    if (tile.IsDropItem && !tile.Locked)
                    {
                        if (tile.Type == GameTileType.Cactus)
                        {
                            cacti.Add(i);
                        }
                        else
                        {
                            indices.Add(i);
                        }
                    }
                }
            }
        }
        if (indices.Count > 0)
        {
            ActionGroup group = Game.Instance.TileActions.CreateGroup("SinkTile");
            ActionSet set = group.AddActionSet();
            ActionGetters.GetSinkableActions(indices, set);
            group.AddCallback(() => { CascadeUtil.CascadeTiles(); });
            group.Play();
            return true;
        }
        else if (cacti.Count > 0)
        {
            ActionGroup group = Game.Instance.TileActions.CreateGroup("Cactus Sink");
            ActionSet set = group.AddActionSet();
            ActionGetters.GetCactusBloomAcitons(cacti, set);
            group.AddCallback(() => { CascadeUtil.CascadeTiles(); });
            group.Play();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Blooms a single cactus at once and cascades afterwards.
    /// </summary>
    public void QuickSinkCactus(GameTile cactus)
    {
        ActionGroup group = Game.Instance.TileActions.CreateGroup("Cactus Sink");
        ActionGetters.GetSingleCactusBloomAction(cactus.Index, group);
        group.AddCallback(() => { CascadeUtil.CascadeTiles(); });
        group.Play();
    }

    /// <summary>
    /// Snaps each valid cell's tile back to its exact grid position. The tile returned for a valid
    /// cell is dereferenced, so IsValid is relied on to mean a tile is present.
    /// </summary>
    public void HandleSettle()
    {
        for (int i = 0; i < Grid.Size; i++)
        {
            if (Grid.IsValid(i))
            {
                Grid.GetGameTileAt(i).gameObject.transform.position = Grid.GetPositionOf(i);
            }
        }
    }

    /// <summary>
    /// When ShuffleBoardTiles reports failure, nothing is queued and endAction never runs. The
    /// group plays only if no lose condition is met; after it, endAction runs and the settled board
    /// is handled.
    /// </summary>
    private void ShuffleTiles(System.Action endAction)
    {
        Logger.Log("NO MOVES. SHUFFLE TILES!", 0, LogTag.Default);
        //GRAB ALL INDICES TO ADJUST
        ActionGroup group = Game.Instance.TileActions.CreateGroup("ShuffleTiles");
        if (ActionGetters.ShuffleBoardTiles(group) == false)
        {
            return;
        }
        group.AddCallback(() => {
            if (endAction != null)
            {
                endAction();
            }
            Game.Instance.PriorityHandleBoardSettled();
        });
        if (Globals.Level.Goals.LoseConditionMet() == false)
        {
            group.Play();
        }
    }

    /// <summary>
    /// Locks the cactus and plays its falling break, then cascades. The returned pieces list is not
    /// used here.
    /// </summary>
    public void BreakCactus(GameTile cactus)
    {
        ActionGroup group = Game.Instance.TileActions.CreateGroup("Cactus Break");
        cactus.Lock();
        List<GameTile> pieces = ActionGetters.GetFallingCactusBreakActions(cactus.Index, group);
        group.AddCallback(() => { CascadeUtil.CascadeTiles(); });
        group.Play();
    }

    /// <summary>
    /// Same as BreakCactus but passes true to the break actions, for a cactus broken by another
    /// cactus.
    /// </summary>
    public void CactusBreakCactus(GameTile cactus)
    {
        ActionGroup group = Game.Instance.TileActions.CreateGroup("Cactus Break");
        cactus.Lock();
        List<GameTile> pieces = ActionGetters.GetFallingCactusBreakActions(cactus.Index, group, true);
        group.AddCallback(() =>
        {
            CascadeUtil.CascadeTiles();
        });
        group.Play();
    }

    /// <summary>
    /// Locks each fire-fly obstacle found at the given cells and collects them in one set added at
    /// the back of the group, then cascades. The audio cue uses the requested count: 3 or fewer
    /// plays the small cue.
    /// </summary>
    public void CollectFireFlies(List<int> flies)
    {
        ActionGroup group = Game.Instance.TileActions.CreateGroup("Collect Fire Flies");
        ActionSet set = group.AddActionSetToBack();
        for (int i = 0; i < flies.Count; i++)
        {
            FireFlyObstacle ffo = (FireFlyObstacle)Globals.Grid.GetObstacleTileAt(flies[i]);
            if(ffo == null)
            {
                continue;
            }
            ffo.Lock();
            set.AddAction(new FireFlyCollectAction(ffo));
        }
        group.AddCallback(() => { CascadeUtil.CascadeTiles(); });
        if(flies.Count <= 3)
        {
            AudioManager.Instance.PlayCue("Audio/Cues/FireFly_3_Few");
        }
        else
        {
            AudioManager.Instance.PlayCue("Audio/Cues/FireFly_3_Many");
        }
        group.Play();
    }

    /// <summary>
    /// End-of-level move reward, one step at a time. Each step spends a move, drops a reward on a
    /// random colored unlocked tile away from the last column used, bursts its surroundings and
    /// recurses once the group finishes. When no move is left it signals completion and cascades.
    /// </summary>
    public void ProcessRemainingMoves()
    {
        if (Game.Instance.CurrentLevel.Goals.MovesRemaining == 0)
        {
            Signal.Send(SigType.RemainingMovesCompleted);
            CascadeUtil.CascadeTiles();
            return;
        }
        List<int> moveables = Grid.GetAllColoredIndices(true);
        moveables = NullOrLockedFilter(moveables);
        //REMOVE LAST MOVE FROM SELECTABLES IF POSSIBLE
        moveables = FilterCloseToIfPossible(moveables, mLastMoveResolveTarget);
        if (moveables.Count == 0)
        {
            // With no pickable tile it retries after half a second without spending a move.
            Wait.For(0.5f, ProcessRemainingMoves);
            return;
        }
        Game.Instance.CurrentLevel.Goals.ProcessMove(false);
        ActionGroup group = Game.Instance.TileActions.CreateGroup("RemainingMoveReward");
        int r = UnityEngine.Random.Range(0, moveables.Count);
        int targetIndex = moveables[r];
        mLastMoveResolveTarget = targetIndex;
        GameTile tile = Globals.Grid.GetGameTileAt(targetIndex);
        ActionGetters.GetMoveRewardFallActions(tile, group);
        group.AddCallback(() => {
            BurstStarFall(targetIndex);
            ProcessRemainingMoves();
        });
        group.Play();
    }

    /// <summary>
    /// Time-based counterpart of ProcessRemainingMoves. Each step removes 2 from the time left, and
    /// the small threshold treats tiny floating remainders as zero.
    /// </summary>
    public void ProcessRemainingTime()
    {
        if (Game.Instance.CurrentLevel.Goals.TimeRemaining <= .0001f)
        {
            Signal.Send(SigType.RemainingMovesCompleted);
            CascadeUtil.CascadeTiles();
            return;
        }
        List<int> moveables = Grid.GetAllColoredIndices(true);
        moveables = NullOrLockedFilter(moveables);
        //REMOVE LAST MOVE FROM SELECTABLES IF POSSIBLE
        moveables = FilterCloseToIfPossible(moveables, mLastMoveResolveTarget);
        if (moveables.Count == 0)
        {
            Wait.For(0.5f, ProcessRemainingTime);
            return;
        }
        Game.Instance.CurrentLevel.Goals.AdjustTimeLeft(-2);
        ActionGroup group = Game.Instance.TileActions.CreateGroup("RemainingMoveReward");
        int r = UnityEngine.Random.Range(0, moveables.Count);
        int targetIndex = moveables[r];
        mLastMoveResolveTarget = targetIndex;
        GameTile tile = Globals.Grid.GetGameTileAt(targetIndex);
        ActionGetters.GetMoveRewardFallActions(tile, group);
        group.AddCallback(() => {
            BurstStarFall(targetIndex);
            ProcessRemainingTime();
        });
        group.Play();
    }

    /// <summary>
    /// If the target no longer holds a tile, the burst is skipped and the board just cascades.
    /// </summary>
    public void BurstStarFall(int target)
    {
        ActionGroup group = Game.Instance.TileActions.CreateGroup("burst surrounding Tiles");
        GameTile tile = Grid.GetGameTileAt(target);
        if (tile == null)
        {
            CascadeUtil.CascadeTiles();
            return;
        }
        ActionGetters.BurstSurroundingTiles(target, group);
        group.AddCallback(() => { CascadeUtil.CascadeTiles(); });
        group.Play();
    }

    /// <summary>
    /// Timer-driven reward loop. A new step starts every half second whether or not the previous
    /// group has finished, so steps can overlap. When moves reach zero the level is locked and end
    /// runs. Moves are adjusted by 1 before the pick and adjusted back when no target is available.
    /// </summary>
    public void HandleRemainingMovesRecursive(System.Action end)
    {
        if (Game.Instance.CurrentLevel.Goals.MovesRemaining == 0)
        {
            Game.Instance.CurrentLevel.Lock();
            if (end != null)
            {
                end();
            }
            return;
        }
        Game.Instance.CurrentLevel.Goals.AdjustMoves(1);
        ActionGroup group = Game.Instance.TileActions.CreateGroup("RemainingMoveReward");
        List<int> moveables = Grid.GetAllColoredIndices(true);
        moveables = NullOrLockedFilter(moveables);
        //REMOVE LAST MOVE FROM SELECTABLES IF POSSIBLE
        moveables = FilterCloseToIfPossible(moveables, mLastMoveResolveTarget);
        int targetIndex = -1;
        if (moveables.Count == 0)
        {
            Game.Instance.CurrentLevel.Goals.AdjustMoves(-1);
        }
        else
        {
            int r = UnityEngine.Random.Range(0, moveables.Count);
            targetIndex = moveables[r];
            mLastMoveResolveTarget = targetIndex;
            GameTile tile = Globals.Grid.GetGameTileAt(targetIndex);
            ActionGetters.GetMoveRewardFallActions(tile, group);
        }
        // BurstStarFall receives -1 when no target was picked.
        group.AddCallback(() => { BurstStarFall(targetIndex); });
        group.Play();
        mMoveResolveTimer = Wait.For(0.5f, () => {
            mMoveResolveTimer = null;
            HandleRemainingMovesRecursive(end);
        });
    }

    /// <summary>
    /// Time-based counterpart of HandleRemainingMovesRecursive. It removes 2 from the time left per
    /// step, whether or not a target was found.
    /// </summary>
    public void HandleRemainingTimeRecursive(System.Action end)
    {
        if (Game.Instance.CurrentLevel.Goals.TimeRemaining <= .0001f)
        {
            Game.Instance.CurrentLevel.Lock();
            if (end != null)
            {
                end();
            }
            return;
        }

        Game.Instance.CurrentLevel.Goals.AdjustTimeLeft(-2);
        ActionGroup group = Game.Instance.TileActions.CreateGroup("RemainingMoveReward");
        List<int> moveables = Grid.GetAllColoredIndices(true);
        moveables = FilterCloseToIfPossible(moveables, mLastMoveResolveTarget);
        moveables = NullOrLockedFilter(moveables);
        int targetIndex = -1;
        if (moveables.Count == 0)
        {
        }
        else
        {
            int r = UnityEngine.Random.Range(0, moveables.Count);
            targetIndex = moveables[r];
            mLastMoveResolveTarget = targetIndex;
            GameTile tile = Globals.Grid.GetGameTileAt(targetIndex);
            ActionGetters.GetMoveRewardFallActions(tile, group);
        }
        group.AddCallback(() => { BurstStarFall(targetIndex); });
        group.Play();
        mMoveResolveTimer = Wait.For(0.5f, () =>
        {
            mMoveResolveTimer = null;
            HandleRemainingTimeRecursive(end);
        });
    }

    /// <summary>
    /// Sorts candidates by column distance from the last pick. A distance above 2 goes to strong,
    /// exactly 2 to mild, exactly 1 to blank, and the same column to none. For example, with the
    /// last pick in column 4, columns 0, 2 and 5 land in strong, mild and blank. The first
    /// non-empty bucket wins, else the unfiltered list.
    /// </summary>
    public List<int> FilterCloseToIfPossible(List<int> possible, int last)
    {
        List<int> blank = new List<int>();
        List<int> mild = new List<int>();
        List<int> strong = new List<int>();
        int lastCol = Grid.GetDirectionAt(last).x;
        for (int i = 0; i < possible.Count; i++)
        {
            int newCol = Grid.GetDirectionAt(possible[i]).x;
            int adjust = lastCol - newCol;
            if (adjust > 2 || adjust < -2)
            {
                strong.Add(possible[i]);
            }
            else if (adjust > 1 || adjust < -1)
            {
                mild.Add(possible[i]);
            }
            else if (adjust != 0)
            {
                blank.Add(possible[i]);
            }
        }
        //PREFER STRONG OVER MILD
        if(strong.Count > 0)
        {
            return strong;
        }

        if (mild.Count > 0)
        {
            return mild;
        }

        if (blank.Count > 0)
        {
            return blank;
        }
        return possible;
    }

    /// <summary>
    /// Returns the line perpendicular to the tile's boost: a Vert tile yields its row and a Horz
    /// tile its column, passed through NullOrLockedFilter. Other boosts give an empty list.
    /// </summary>
    public List<int> FlipBoostDirection(GameTile tile)
    {
        List<int> boosted = new List<int>();
        Logger.Log("Flipping Boost Direction", 0, LogTag.Default);
        if (tile.Boost == BoostType.Vert)
        {
            boosted = Grid.GetIndicesAtRow(Grid.GetRowOfIndex(tile.Index), tile.Index, false);
        }
        else if (tile.Boost == BoostType.Horz)
        {
            boosted = Grid.GetIndicesAtCol(Grid.GetColOfIndex(tile.Index), tile.Index, false);
        }
        return NullOrLockedFilter(boosted);
    }

    /// <summary>
    /// Locks the level while star-fall actions play on the tiles, in random order when there are
    /// more than two. Afterwards the level resumes and processes any matches; no cascade is queued
    /// when none exist.
    /// </summary>
    public void HandleStarFall(List<GameTile> tiles)
    {
        Globals.Level.Lock();
        ActionGroup group = Game.Instance.TileActions.CreateGroup("StarFall");
        if (tiles.Count > 2)
        {
            Utils.RandomizeList<GameTile>(ref tiles, 0, tiles.Count - 1);
        }
        float offset = 0f;
        for (int i = 0; i < tiles.Count; i++)
        {
            GameTile tile = tiles[i];
            ActionGetters.GetStarFallActions(tile, offset, group);
        }
        group.AddCallback(() => {
            Globals.Level.Resume(true);
            if (GridEvaluator.EvaluateGrid())
            {
                Game.Instance.CurrentLevel.Board.ProcessMatches();
            }
        });
        group.Play();
    }


    /// <summary>
    /// Queues removal of the dragged cells, starts chain reactions from them and registers the
    /// chain callback so the cascade follows the last chain.
    /// </summary>
    public void HandleDragRemoval(List<int> toRemove, BaseGamePowerup power)
    {
        ActionGroup group = Game.Instance.TileActions.CreateGroup("drag Remove");
        ActionGetters.GetDragRemovalActions(toRemove, group, power);
        ActionGetters.GetChainReactionActions(0, toRemove);
        Game.Instance.CurrentLevel.Board.RegisterActiveChainActionCallback(group);
        group.Play();
    }

    /// <summary>
    /// Places letters after objectives are met. ColorLetterLifeSpan is the target number of
    /// lettered color tiles, so existing ones are subtracted: a span of 5 with 2 already lettered
    /// places 3. Candidates are colored tiles without boost or letter, picked at random without
    /// repeats. Every exit ends through EndPlacObjectiveCompleteLetters.
    /// </summary>
    public void PlaceObjectiveCompleteLetters()
    {
        Game.Instance.CurrentLevel.DropItemManager.HandleActivateSolve();
        if(Game.Instance.CurrentLevel.Data.GamePlay.ColorLetterLifeSpan <= 0)
        {
            EndPlacObjectiveCompleteLetters();
            return;
        }
        ActionGroup group = Game.Instance.TileActions.CreateGroup("AddLetters");
        int count = Game.Instance.CurrentLevel.Data.GamePlay.ColorLetterLifeSpan;
        int ignored = 0;
        for (int i = 0; i < Globals.Grid.Size; i++)
        {
            if(Globals.Grid.IsValid(i) && Globals.Grid.GetGameTileAt(i).IsColorTile && Globals.Grid.GetGameTileAt(i).Letter != LetterType.None)
            {
                ignored++;
            }
        }
        count -= ignored;
        if(count <= 0)
        {
            EndPlacObjectiveCompleteLetters();
            return;
        }
        List<int> toLetter = new List<int>();
        List<int> indices = Grid.GetAllColoredIndices(false);
        // Walks backwards so RemoveAt does not shift entries not yet visited.
        for (int i = indices.Count - 1; i >= 0; i--)
        {
            GameTile tile = Grid.GetGameTileAt(indices[i]);
            if (tile.Boost != BoostType.None || tile.Letter != LetterType.None)
            {
                indices.RemoveAt(i);
            }
        }
        // When candidates run out, fewer letters than count are placed.
        for (int i = 0; i < count; i++)
        {
            if (indices.Count == 0)
            {
                continue;
            }
            int r = UnityEngine.Random.Range(0, indices.Count);
            toLetter.Add(indices[r]);
            indices.RemoveAt(r);
        }
        ActionGetters.GetLetterPlaceActions(toLetter, group);
        group.AddCallback(() => {
            EndPlacObjectiveCompleteLetters();
        });
        group.Play();
    }

    /// <summary>
    /// Shared exit: resumes the level and cascades, whether or not letters were placed.
    /// </summary>
    private void EndPlacObjectiveCompleteLetters()
    {
        Globals.Level.Resume(true);
        CascadeUtil.CascadeTiles();
    }

    /// <summary>
    /// Counts a chain group as active and adds a callback that uncounts it. Only the callback that
    /// brings the count to zero unlocks chain-evaluated tiles and then runs the custom action or a
    /// cascade. For example, two registered groups give 2; the first to finish leaves 1 and does
    /// nothing, and the second triggers the cascade.
    /// </summary>
    public void RegisterActiveChainActionCallback(ActionGroup group, System.Action customEndAction = null)
    {
        ActiveChains++;
        group.AddCallback(() => {
            ActiveChains--;
            if (ActiveChains <= 0)
            {
                ActiveChains = 0;
                Logger.Log("Cascade From Match Boost Action", 2, LogTag.Default);
                ClearAllTilesFromChainReactionEvaluated();
                if (customEndAction != null)
                {
                    customEndAction();
                }
                else
                {
                    CascadeUtil.CascadeTiles();
                }
            }
        });
    }

    /// <summary>
    /// Unlocks every tile still flagged by chain evaluation and clears the flag, so the following
    /// cascade can move them. The tile for a valid cell is dereferenced directly.
    /// </summary>
    public void ClearAllTilesFromChainReactionEvaluated()
    {
        for (int i = 0; i < Grid.Size; i++)
        {
            if (Grid.IsValid(i))
            {
                GameTile tile = Grid.GetGameTileAt(i);
                if (tile.ChainEvaluate)
                {
                    tile.ChainEvaluate = false;
                    tile.Unlock();
                }
            }
        }
    }

    /// <summary>
    /// Forced swap of two existing tiles. It skips AngerTheVirus, never animates back, and resolves
    /// combo swaps immediately. Null tiles are ignored.
    /// </summary>
    public void ForceSwap(GameTile t1, GameTile t2)
    {
        if (t1 == null || t2 == null)
        {
            return;
        }
        SwapTiles(t1, t1.Index, t2, t2.Index, true);
    }

    /// <summary>
    /// Keeps a cell when it has a Block, Virus, Net or FireFly obstacle, or a Clay deep tile,
    /// whatever its game tile. Otherwise it keeps the cell only if it holds an unlocked tile. Empty
    /// and locked cells are dropped. Keeping the active tile's cell quick-releases that tile.
    /// </summary>
    public List<int> NullOrLockedFilter(List<int> list)
    {
        List<int> filtered = new List<int>();
        for (int i = 0; i < list.Count; i++)
        {
            ObstacleTile tileObstacle = Grid.GetObstacleTileAt(list[i]);
            ObstacleTile tileDeep = Grid.GetDeepTileAt(list[i]);
            if(tileObstacle != null)
            {
                if(tileObstacle.Type == BoardTileType.Block || tileObstacle.Type == BoardTileType.Virus || tileObstacle.Type == BoardTileType.Net || tileObstacle.Type == BoardTileType.FireFly)
                {
                    filtered.Add(list[i]);
                    continue;
                }
            }
            if (tileDeep != null && tileDeep.Type == BoardTileType.Clay)
            {
                filtered.Add(list[i]);
                continue;
            }
            if (Grid.GetGameTileAt(list[i]) != null && Grid.GetGameTileAt(list[i]).Locked == false)
            {
                if (Game.Instance.CurrentLevel.ActiveTileIndex == list[i])
                {
                    Game.Instance.CurrentLevel.QuickReleaseActiveTile();
                }
                filtered.Add(list[i]);
            }
        }
        return filtered;
    }

    /// <summary>
    /// Deals one point of damage per listed on-board cell; off-board cells are skipped. An index
    /// listed twice is damaged twice.
    /// </summary>
    public void ApplyBulkDamage(List<int> list, DamageType damageType, GameTileType sourceType, ActionSet set)
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (!Grid.IsOnBoard(list[i]))
            {
                continue;
            }
            Grid.ApplyDamage(list[i], damageType, sourceType, 1, set);
        }
    }

    /// <summary>
    /// Replaces whatever tile is at index. An Item tile first returns its letter to the quote. The
    /// old tile is destroyed with collection, so it counts as collected, before the new tile is
    /// created and its boost, random flag and sprite are set.
    /// </summary>
    public GameTile SetGameTile(int index, BoardTileType boardType, GameTileType type, BoostType boost, bool rand)
    {
        if (index > Grid.Size)
        {
            return null;
        }
        GameTile gameTile = Grid.GetGameTileAt(index);
        if (gameTile != null)
        {
            if (gameTile.Type == GameTileType.Item)
            {
                LetterType let = gameTile.Letter;
                Game.Instance.CurrentLevel.Quote.ReturnLetter(let);
            }
            DestroyTileObject(gameTile, index, true);
        }
        GameTile tile = CreateTileOnGrid(type, index, boost, rand);
        tile.Boost = boost;
        tile.Random = rand;
        tile.SetSprite();
        return tile;
    }

    /// <summary>
    /// Stops tiles' cascade animations, then tweens all four parents by the gap between the world's
    /// bottom edge and the bottom of cell 0. For example, a world bottom at -10 with cell 0 at y 0
    /// and squares 1 unit high gives an offset of -11. Each tween lasts 0.6 seconds after the given
    /// delay.
    /// </summary>
    public void HideBoard(float delay = 0)
    {
        for (int i = 0; i < Globals.Grid.Size; i++)
        {
            GameTile tile = Globals.Grid.GetGameTileAt(i);
            if(tile != null)
            {
                tile.StopCurrentCascadeAnimationOnly();
            }
        }
        float worldBottom = Utils.WorldBottomLeft("Game").y;
        float tileBottom = Globals.Grid.GetPositionOf(0).y + Globals.Grid.SquareDimensions.y;
        float offset = worldBottom - tileBottom;
        TweenComp group = Tween.CreateComp("HideBoard");
        group.AddSequence(mGridParent, null, delay).AddClip(Tween.MoveTo(new Vector3(0f, offset, 0f), 0.6f, EaseType.EaseInBack));
        group.AddSequence(mBoardParent, null, delay).AddClip(Tween.MoveTo(new Vector3(0f, offset, 0f), 0.6f, EaseType.EaseInBack));
        group.AddSequence(mObstacleParent, null, delay).AddClip(Tween.MoveTo(new Vector3(0f, offset, 0f), 0.6f, EaseType.EaseInBack));
        group.AddSequence(mDeepParent, null, delay).AddClip(Tween.MoveTo(new Vector3(0f, offset, 0f), 0.6f, EaseType.EaseInBack));
        group.Play();
    }

    /// <summary>
    /// Playable cells are expected to hold a tile, since the result of GetGameTileAt is
    /// dereferenced.
    /// </summary>
    public void UnhighlightAllTiles()
    {
        for (int i = 0; i < Grid.Size; ++i)
        {
            if (Grid.IsPlayable(i))
            {
                Grid.GetGameTileAt(i).Highlight(false);
            }
        }
    }

    /// <summary>
    /// Center of the on-board bounding box. Rows grow downward as negative y. For example, columns
    /// 1 to 6 and rows 0 to 7 with unit squares give width 6, height 8, top-left (1, 0) and center
    /// (4, -4).
    /// </summary>
    public Vector2 GetBoardCenter()
    {
        if (mGrid == null)
        {
            return Vector2.zero;
        }
        return new Vector2(GetBoardWidth() / 2f, -GetBoardHeight() / 2f) + GetBoardTopLeft();
    }

    public float GetBoardHeight()
    {
        // Inclusive row span times square height, so rows 0 to 7 give 8 rows.
        return (1 + GetBoardBotRow() - GetBoardTopRow()) * mGrid.SquareDimensions.y;
    }

    public float GetBoardWidth()
    {
        return (1 + GetBoardRightCol() - GetBoardLeftCol()) * mGrid.SquareDimensions.x;
    }

    public Vector2 GetBoardTopLeft()
    {
        return new Vector2(GetBoardLeftCol() * mGrid.SquareDimensions.x, -(GetBoardTopRow() * mGrid.SquareDimensions.y));
    }

    /// <summary>
    /// Scans rows from index 0 downward and returns the first containing an on-board cell. It logs
    /// an error and returns -1 when none exists.
    /// </summary>
    public int GetBoardTopRow()
    {
        int row = -1;
        for (int i = 0; i < mGrid.Height; ++i)
        {
            List<int> indices = mGrid.GetIndicesAtRow(i);
            for (int j = 0; j < indices.Count; ++j)
            {
                if (mGrid.IsOnBoard(indices[j]))
                {
                    row = i;
                    break;
                }
            }
            if (row >= 0)
            {
                break;
            }
        }
        if (row < 0)
        {
            Logger.Log("Error! Could not find the first row of the grid!", 3, LogTag.Default);
        }
        return row;
    }

    /// <summary>
    /// Same scan from the last row upward, giving the bottom-most row with an on-board cell, or -1.
    /// </summary>
    public int GetBoardBotRow()
    {
        int row = -1;
        for (int i = mGrid.Height - 1; i >= 0; --i)
        {
            List<int> indices = mGrid.GetIndicesAtRow(i);
            for (int j = 0; j < indices.Count; ++j)
            {
                if (mGrid.IsOnBoard(indices[j]))
                {
                    row = i;
                    break;
                }
            }
            if (row >= 0)
            {
                break;
            }
        }
        if (row < 0)
        {
            Logger.Log("Error! Could not find the last row of the grid!", 3, LogTag.Default);
        }
        return row;
    }

    /// <summary>
    /// Column counterpart of GetBoardTopRow: the first column from the left containing an on-board
    /// cell, or -1.
    /// </summary>
    public int GetBoardLeftCol()
    {
        int col = -1;
        for (int i = 0; i < mGrid.Width; ++i)
        {
            List<int> indices = mGrid.GetIndicesAtCol(i);
            for (int j = 0; j < indices.Count; ++j)
            {
                if (mGrid.IsOnBoard(indices[j]))
                {
                    col = i;
                    break;
                }
            }
            if (col >= 0)
            {
                break;
            }
        }
        if (col < 0)
        {
            Logger.Log("Error! Could not find the first col of the grid!", 3, LogTag.Default);
        }
        return col;
    }

    /// <summary>
    /// Right-most column with an on-board cell, scanning from the last column leftward, or -1.
    /// </summary>
    public int GetBoardRightCol()
    {
        int col = -1;
        for (int i = mGrid.Width - 1; i >= 0; --i)
        {
            List<int> indices = mGrid.GetIndicesAtCol(i);
            for (int j = 0; j < indices.Count; ++j)
            {
                if (mGrid.IsOnBoard(indices[j]))
                {
                    col = i;
                    break;
                }
            }
            if (col >= 0)
            {
                break;
            }
        }
        if (col < 0)
        {
            Logger.Log("Error! Could not find the last col of the grid!", 3, LogTag.Default);
        }
        return col;
    }

    /// <summary>
    /// Snaps a vector to the axis of its larger component. A tie with y not negative goes
    /// horizontal, so (0.5, 0.5) gives (1, 0). When x is not positive the horizontal result is -1,
    /// so the zero vector yields (-1, 0). (0.3, 0.5) gives (0, 1) and (0, -1) gives (0, -1).
    /// </summary>
    public static Direction GetNormalizedDirectionFromVector(Vector2 v)
    {
        Direction dir;
        if (v.y >= 0f)
        {
            if (v.y > Mathf.Abs(v.x))
            {
                dir = new Direction(0, 1);
            }
            else
            {
                dir = new Direction((v.x > 0f) ? 1 : -1, 0);
            }
        }
        else if (v.y < -Mathf.Abs(v.x))
        {
            dir = new Direction(0, -1);
        }
        else
        {
            dir = new Direction((v.x > 0f) ? 1 : -1, 0);
        }
        return dir;
    }

    public void PrintLayoutData()
    {
    }
}
