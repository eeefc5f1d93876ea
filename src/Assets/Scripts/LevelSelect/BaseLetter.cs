using UnityEngine;

/// <summary>
/// One character of a typeset quote: its object (GO) and, under it, the letter object with its text mesh. The one who
/// sets the type (TypeSetter) gives the character, and the object when it has made one, then calls Initialize; the
/// kinds of letter (SimpleLetter, LetterTile) add their own parts.
/// </summary>
public class BaseLetter
{
	public char Character;
	public GameObject GO;
	public GameObject LetterObj;
	public TextMesh LetterMesh;
	public string ResourceTag;
	public bool Visible;

	/// <summary>
	/// Makes the letter's object if it has none and finds (or makes) the letter object under it, showing the character.
	/// </summary>
	public virtual void Initialize()
	{
		if (GO == null)
		{
			GO = new GameObject("Letter_" + Character);
		}

		Transform letter = GO.transform.Find("Letter");
		if (letter != null)
		{
			LetterObj = letter.gameObject;
		}
		else
		{
			LetterObj = new GameObject("Letter");
			LetterObj.transform.SetParent(GO.transform, false);
		}

		LetterMesh = LetterObj.GetComponent<TextMesh>();
		if (LetterMesh == null)
		{
			LetterMesh = LetterObj.AddComponent<TextMesh>();
		}
		LetterMesh.text = Character.ToString();
		Visible = true;
	}

	/// <summary>
	/// Shows the character again after it changed.
	/// </summary>
	public virtual void UpdateLetter()
	{
		LetterMesh.text = Character.ToString();
	}

	public virtual void SetColor(Color c)
	{
		LetterMesh.color = c;
	}

	public virtual void SetActive(bool active)
	{
		GO.SetActive(active);
	}
}
