using UnityEngine;

 
/// <summary>
/// Both methods are empty, so this component has no effect at runtime.
/// </summary>
public class WheelLights : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
