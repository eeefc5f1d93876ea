/*
 * Drives VFXEffectManager's update every frame, including in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class VFXEditorUpdate : MonoBehaviour {

	// Use this for initialization
	void Start ()
    {
	
	}

    void Update()
    {
        VFXEffectManager.Instance.Update();
    }
}
