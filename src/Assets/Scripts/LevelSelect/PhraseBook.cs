using UnityEngine;

// useful for holding quotes from other lanaguages down the road
public class PhraseBook
{
	/// <summary>
	/// Holds no data; constructing it has no effect.
	/// </summary>
	public PhraseBook ()
	{
	}
}
