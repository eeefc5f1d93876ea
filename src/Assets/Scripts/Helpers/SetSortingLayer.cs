/*
 * Applies a sorting layer name and an order within that layer to a Renderer, falling back to the
 * object's own Renderer when none is assigned. Because of ExecuteInEditMode, Start also runs in
 * the editor. SetLayer can be called again after the fields change.
 */
using UnityEngine;


[ExecuteInEditMode]
public class SetSortingLayer : MonoBehaviour
{
    public Renderer MyRenderer;
    public string MySortingLayer;
    public int MySortingOrderInLayer;

    //----------------------------------------------------------------
    void Start ()
    {
        if (MyRenderer == null)
        {
            MyRenderer = GetComponent<Renderer>();
        }

        SetLayer();
    }

    //----------------------------------------------------------------
    public void SetLayer()
    {
        if (MyRenderer == null)
        {
            MyRenderer = GetComponent<Renderer>();
        }

        MyRenderer.sortingLayerName = MySortingLayer;
        MyRenderer.sortingOrder = MySortingOrderInLayer;
    }
}
