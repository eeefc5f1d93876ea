/*
 * Wraps a GameObject reference with an mNext link for chaining.
 */
using UnityEngine;

public class VFXTransform
{
    public GameObject mGameObject;
    public VFXTransform mNext;
}
