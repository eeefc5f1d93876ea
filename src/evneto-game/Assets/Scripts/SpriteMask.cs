using UnityEngine;

/// <summary>
/// A mask made of a sprite: the sprites drawn under it show only inside its shape, or, when inverted, only outside it
/// (the tutorial cuts the quote out of a dark cover with it). The mask's shape is drawn by the SpriteRenderer on its
/// object.
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
public class SpriteMask : MonoBehaviour
{
	/// <summary>
	/// Where the mask takes its shape from.
	/// </summary>
	public enum Type
	{
		Sprite
	}

	public Type type = Type.Sprite;
	public bool inverted;

	[SerializeField]
	private Sprite mSprite;
	[SerializeField]
	private Vector2 mSize = Vector2.one;

	/// <summary>
	/// The sprite whose shape the mask takes.
	/// </summary>
	public Sprite sprite
	{
		get { return mSprite; }
		set
		{
			mSprite = value;
			GetComponent<SpriteRenderer>().sprite = value;
		}
	}

	/// <summary>
	/// The size of the mask's shape, in the object's units.
	/// </summary>
	public Vector2 size
	{
		get { return mSize; }
		set { mSize = value; }
	}
}
