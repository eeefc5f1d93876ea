/*
 * Holds one attractor's position, strength, damping and id, and mNext lets attractors be chained
 * into a singly linked list.
 */
using UnityEngine;

public class VFXAttractor
{
    public Vector3 mPos = Vector3.zero;
	public float mStrength = 1.0f;
    public float mDamping = 0.5f;
    public int mId;
    public VFXAttractor mNext;

    public VFXAttractor()
    {
    }

    public VFXAttractor(Vector3 pos, float strength, float damping, int id)
    {
        mPos = pos;
        mStrength = strength;
        mId = id;
        mDamping = damping;
    }
}
