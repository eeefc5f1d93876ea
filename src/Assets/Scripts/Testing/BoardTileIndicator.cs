using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Adds a debug overlay to a BoardTile. Start creates a small indicator at the tile that shows its
/// grid index. Each frame, Update colors the indicator by the type of game tile at that board
/// index: black when there is no tile and grey for types without a color. It also shows a dirty
/// marker when GridEvaluator reports the index dirty. Without a BoardTile component, neither Start
/// nor Update does anything.
/// </summary>
public class BoardTileIndicator : MonoBehaviour
{
    public GameObject mSprite;
    public GameObject mNumber;
    private SpriteRenderer mSpriteRenderer;
    public BoardTile board;
    public GameObject mDirty;

    /// <summary>
    /// Because this starts true, a first frame with a clean index hides the marker, and a dirty one
    /// leaves it as created.
    /// </summary>
    public bool wasDirty = true;

		private Dictionary<GameTileType, Color> colors = new Dictionary<GameTileType, Color>();

		// Use this for initialization
        private void Start()
        {
            board = gameObject.GetComponent<BoardTile>();

            if (board == null)
            {
                return;
            }

            mSprite = ResourceManager.Create("TileColorIndicator");
            mSpriteRenderer = mSprite.gameObject.GetComponent<SpriteRenderer>();
            // The indicator is parented to the tile, and its local position and scale are then set
            // explicitly.
            mSprite.transform.SetParent(board.gameObject.transform, true);
            // Offsets the indicator toward positive x and y and shrinks it to 0.15 of the tile's
            // local scale.
            mSprite.transform.localPosition = new Vector3(0.33f, 0.33f, 0.3f);
            mSprite.transform.localScale = new Vector3(0.15f, 0.15f, 0.15f);
            mNumber = mSprite.transform.FindChild("Number").gameObject;
            TextMesh number = mNumber.GetComponent<TextMesh>();
            // The index is read once, from the tile's position at Start.
            number.text = Globals.Grid.GetIndexAt(gameObject.transform.position).ToString();
            SetColors();
            mDirty = mSprite.transform.GetChild(0).gameObject;
        }

		// Update is called once per frame
        private void Update()
        {
            if (board == null)
            {
                return;
            }

            GameTile tile = Game.Instance.CurrentLevel.Board.Grid.GetGameTileAt(board.id);

            if (tile == null)
            {
                mSpriteRenderer.color = Color.black;
                return;
            }

            GameTileType type = tile.Type;

            // Both early returns, for no tile and for an uncolored type, also skip the
            // dirty-marker update for that frame.
            if (!colors.ContainsKey(type))
            {
                mSpriteRenderer.color = Color.grey;
                return;
            }

            mSpriteRenderer.color = colors[type];

            // Dirty State
            bool isDirty = GridEvaluator.IsIndexDirty(board.id);
            if (isDirty != wasDirty)
            {
                mDirty.SetActive(isDirty);
                wasDirty = isDirty;
            }
        }

        /// <summary>
        /// Dictionary.Add throws on a repeated key, so this must run only once, which it does from
        /// Start.
        /// </summary>
        private void SetColors()
        {
            colors.Add(GameTileType.Blue, Utils.PSDColor(56, 117, 236, 255));
            colors.Add(GameTileType.Yellow, Utils.PSDColor(248, 229, 64, 255));
            colors.Add(GameTileType.Orange, Utils.PSDColor(245, 126, 44, 255));
            colors.Add(GameTileType.Pink, Utils.PSDColor(240, 80, 200, 255));
            colors.Add(GameTileType.Purple, Utils.PSDColor(160, 121, 223, 255));
            colors.Add(GameTileType.Green, Utils.PSDColor(135, 200, 40, 255));
            colors.Add(GameTileType.Red, Utils.PSDColor(240, 80, 80, 255));
        }
}
