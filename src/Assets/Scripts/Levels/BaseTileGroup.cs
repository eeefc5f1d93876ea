using System.Collections.Generic;

/// <summary>
/// A group of board tiles that act as one (a koi pond, a volcano), built from the level's TileGroupData and kept by the
/// level under its source index.
/// </summary>
public class BaseTileGroup
{
	protected TileGroupType mType;
	protected int mIndex;
	protected List<int> mIndices = new List<int>();
	protected string mOptions;
	protected int mRepeat;
	protected int mFillLimit;

	/// <summary>
	/// The board index the group starts from.
	/// </summary>
	public int Index
	{
		get { return mIndex; }
	}

	public TileGroupType Type
	{
		get { return mType; }
	}

	public virtual void Initialize(TileGroupData data)
	{
		mType = data.Type;
		mIndex = data.SourceIndex;
		mIndices = data.Indices != null ? new List<int>(data.Indices) : new List<int>();
		mOptions = data.Options;
		mRepeat = data.Repeat;
		mFillLimit = data.FillLimit;
	}

	/// <summary>
	/// Builds what the group shows over its tiles once the board is built. A group shows nothing more than its tiles
	/// unless its kind adds to it.
	/// </summary>
	public virtual void BuildVisuals()
	{
	}

	/// <summary>
	/// The group as level data, to save it.
	/// </summary>
	public TileGroupData GetData()
	{
		TileGroupData data = new TileGroupData(mIndex, mType, new List<int>(mIndices), mRepeat, mFillLimit);
		data.Options = mOptions;
		return data;
	}
}
