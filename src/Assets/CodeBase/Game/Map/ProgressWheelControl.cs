using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The pie wheel of the slice complete sequence: MainWheel is the wheel itself, ProgressWheel the part the slice
/// pieces sit in. Initialize shows the pieces the pie being filled already holds, one object per theme.
/// </summary>
public class ProgressWheelControl : MonoBehaviour
{
	public GameObject MainWheel;
	public GameObject ProgressWheel;

	public GameObject Relationships;
	public GameObject Wellness;
	public GameObject Growth;
	public GameObject Gratitude;
	public GameObject Happiness;
	public GameObject Aspirations;

	private Dictionary<LifeFocusType, GameObject> mSlices = new Dictionary<LifeFocusType, GameObject>();

	/// <summary>
	/// Shows the completed slices of the pie that the marker's slice completes (the pie of the slice before it).
	/// </summary>
	public void Initialize(ProgressPoint data)
	{
		mSlices.Clear();
		mSlices.Add(LifeFocusType.Love, Relationships);
		mSlices.Add(LifeFocusType.Wellness, Wellness);
		mSlices.Add(LifeFocusType.Nature, Growth);
		mSlices.Add(LifeFocusType.Spirituality, Gratitude);
		mSlices.Add(LifeFocusType.Creativity, Happiness);
		mSlices.Add(LifeFocusType.Knowledge, Aspirations);

		int pie;
		int slice;
		Game.Instance.Progress.GetLastPieSlice(data.Pie, data.Slice, out pie, out slice);

		List<LifeFocusType> completed = new List<LifeFocusType>();
		if( pie >= 0 && pie < Game.Instance.Progress.Pies.Count )
		{
			completed = Game.Instance.Progress.Pies[pie].Completed;
		}

		foreach( KeyValuePair<LifeFocusType, GameObject> kvp in mSlices )
		{
			kvp.Value.SetActive(completed.Contains(kvp.Key));
		}
	}
}
