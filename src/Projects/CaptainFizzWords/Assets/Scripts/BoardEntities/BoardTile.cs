using UnityEngine;

/// <summary>
/// A square of the board, under the game tile, obstacle and deep tile of its index. Its type says whether the square
/// is part of the board (Normal) or a hole in its shape (Empty). The squares are drawn as a checkerboard: the base
/// sprite in the board colour, the foreground sprite in the alternate colour on every other square, and the squares on
/// the edge of the board in the highlight colour.
/// </summary>
public class BoardTile : MonoBehaviour
{
	public SpriteRenderer BaseSprite;
	public SpriteRenderer ForegroundSprite;

	public int id;

	private int mIndex = -1;
	private BoardTileType mType = BoardTileType.Normal;
	private bool mIsEdgeFall;
	private bool mOnEdge;

	private Color mNormalColor = Color.white;
	private Color mAltColor = Color.white;
	private Color mLightColor = Color.white;

	public int Index
	{
		get { return mIndex; }
		set { mIndex = value; }
	}

	/// <summary>
	/// Normal for a square of the board, Empty for a hole in it.
	/// </summary>
	public BoardTileType Type
	{
		get { return mType; }
		set { mType = value; }
	}

	/// <summary>
	/// True when drop items leave the board at this square.
	/// </summary>
	public bool IsEdgeFall
	{
		get { return mIsEdgeFall; }
	}

	public void Initialize(GameTileData data)
	{
		mType = (data.Board == BoardTileType.Empty) ? BoardTileType.Empty : BoardTileType.Normal;
		mIsEdgeFall = data.IsEdgeFall;
	}

	/// <summary>
	/// Sets the board colours: the base colour, the alternate colour of every other square and the edge colour.
	/// </summary>
	public void SetColors(Color normal, Color alt, Color light)
	{
		mNormalColor = normal;
		mAltColor = alt;
		mLightColor = light;
		SetSprite();
	}

	/// <summary>
	/// Takes which of the nine squares around this one (this one in the middle) are drawn as board; a square with a
	/// hole next to it is on the edge of the board.
	/// </summary>
	public void SetEdges(bool[] onBoard)
	{
		mOnEdge = false;
		for (int i = 0; i < onBoard.Length; i++)
		{
			if (!onBoard[i])
			{
				mOnEdge = true;
			}
		}
		SetSprite();
	}

	public virtual void SetSprite()
	{
		bool onBoard = mType != BoardTileType.Empty;
		Direction d = Game.Instance.CurrentLevel.Board.Grid.GetDirectionAt(Index);
		bool alternate = (d.x + d.y) % 2 != 0;

		BaseSprite.gameObject.SetActive(onBoard);
		BaseSprite.sprite = ResourceManager.GetSprite("BoardBaseWhite");
		BaseSprite.color = mOnEdge ? mLightColor : mNormalColor;

		ForegroundSprite.gameObject.SetActive(onBoard && alternate);
		ForegroundSprite.sprite = ResourceManager.GetSprite("BoardBaseWhite");
		ForegroundSprite.color = mAltColor;
	}

	/// <summary>
	/// Passes a hit on the square to the reaction for its kind.
	/// </summary>
	public void Damage(DamageType type, GameTileType color, int amount, ActionSet set)
	{
		switch (type)
		{
			case DamageType.Boost:
				BoostDamage(set, amount);
				break;
			case DamageType.Direct:
				DirectDamage(set, amount);
				break;
			case DamageType.Adjacent:
				NearDamage(amount, color, set);
				break;
		}
	}

	/// <summary>
	/// A plain square does not react to hits; the special squares (generator, consumer) do.
	/// </summary>
	public virtual void BoostDamage(ActionSet set, int amount = 1)
	{
	}

	public virtual void DirectDamage(ActionSet set, int amount = 1)
	{
	}

	public virtual void NearDamage(int amount, GameTileType color, ActionSet set)
	{
	}

	/// <summary>
	/// The settings of the square as the level editor writes them; a plain square has none.
	/// </summary>
	public virtual string GetSettingsData()
	{
		return string.Empty;
	}
}
