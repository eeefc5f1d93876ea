using UnityEngine;

public class VictoryReveal : MonoBehaviour
{
	public SpriteRenderer			Image;			

	public bool 								Active;
	
	public float 								Opacity;


	// Use this for initialization
	void Start ()
	{
		// Starts fully transparent until Active is set.
		Image.color = new Color(1f, 1f, 1f, 0f);
	}

	// Called when animation is destroyed
	void OnDestroy()
	{

	}

	// Update is called once per frame
	void Update ()
	{
		if (Active) 
		{
			// Fades in at 0.5 opacity per second, so a reveal from zero takes two seconds.
			Opacity += Time.deltaTime * 0.5f;

			if (Opacity >= 1f)
			{
				Image.color = new Color(1f, 1f, 1f, 1f);
				Active = false;
			}

			Image.color = new Color(1f, 1f, 1f, Opacity);
		}
	}

	public void HandleWinCondition()
	{
	}
}
