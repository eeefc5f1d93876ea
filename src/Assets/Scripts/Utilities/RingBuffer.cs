/// <summary>
/// A buffer of the last values added, up to its capacity; the oldest value gives way to a new one.
/// </summary>
public class RingBuffer<T>
{
	private T[] mValues;		// The values, in a ring.
	private int mStart;			// The index of the oldest value.
	private int mSize;			// How many values are held.

	/// <summary>
	/// How many values the buffer holds.
	/// </summary>
	public int Size
	{
		get { return mSize; }
	}

	/// <summary>
	/// Makes a buffer.
	/// </summary>
	/// <param name="capacity">How many values it can hold.</param>
	public RingBuffer(int capacity)
	{
		mValues = new T[capacity];
	}

	/// <summary>
	/// Adds a value; when the buffer is full, the oldest value is dropped.
	/// </summary>
	public void Add(T value)
	{
		if (mSize < mValues.Length)
		{
			mValues[(mStart + mSize) % mValues.Length] = value;
			mSize++;
		}
		else
		{
			mValues[mStart] = value;
			mStart = (mStart + 1) % mValues.Length;
		}
	}

	/// <summary>
	/// The value at an index, 0 being the oldest.
	/// </summary>
	public T ValueAt(int index)
	{
		return mValues[(mStart + index) % mValues.Length];
	}
}
