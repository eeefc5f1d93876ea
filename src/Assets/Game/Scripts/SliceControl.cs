/*
 * Holds scene references for a slice's pivot, rotation control, particles, place and arrive
 * effects and animator, and can show or hide its own game object.
 */
using UnityEngine;

public class SliceControl : MonoBehaviour {

    public Transform Pivot;
    public Transform RotationControl;
    public ParticleSystem Particles;

    public GameObject PlaceEffect;
    public GameObject ArriveEffect;

    public Animator PlaceAnimator;

	void Start()
    {

    }
    void Update()
    {

    }

    public void SetActive(bool active)
    {
        gameObject.SetActive(active); 
    }
}
