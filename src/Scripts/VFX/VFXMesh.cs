/*
 * Builds a dynamic quad mesh on its own GameObject. Initialize creates the object, a renderer, a
 * filter and an empty mesh. PrepareMesh allocates vertex and index arrays for a given quad count
 * and resets the write cursors. Each Add call appends one quad, and FinalizeMesh uploads the
 * arrays into the mesh. Calls must follow that order, no more quads may be added than were
 * prepared, and mNext chains instances into a list.
 */
using UnityEngine;

public class VFXMesh
{
	public GameObject mGameObject;
	public MeshFilter mMeshFilter;
    public Vector3[] mPositions;
    public Vector3[] mNormals;
    public Vector2[] mUVs;
    public Vector2[] mUV2s;
    public Color32[] mColors;
    public int[] mIndicies;
    public VFXMesh mNext;

	// properties for the next mesh created
    public string mLayer;

    /// <summary>
    /// Write cursors into the vertex and index arrays; each added quad advances them by 4 and 6.
    /// </summary>
    int mCurrentVert;
    int mCurrentIndex;

    public void Initialize()
    {
		mGameObject = new GameObject("VFXMesh");

        mGameObject.AddComponent<MeshRenderer>();

		mMeshFilter = mGameObject.AddComponent<MeshFilter>();
		mMeshFilter.sharedMesh = new Mesh();

		// The sorting layer is fixed at creation, while SetLayer changes only the GameObject's
		// layer.
		mGameObject.GetComponent<Renderer>().sortingLayerName = "TransparentUIFX";
        mLayer = "Default";
    }

    /// <summary>
    /// A null or empty name leaves both mLayer and the GameObject's layer unchanged.
    /// </summary>
    public void SetLayer(string layer)
    {
        if (!string.IsNullOrEmpty(layer))
        {
            mLayer = layer;
            mGameObject.layer = LayerMask.NameToLayer(layer);
        }
    }

    /// <summary>
    /// Reallocates every array on each call, so quads from the previous frame are discarded;
    /// hasNormals must be true if stretched quads will be added, since only they write normals.
    /// </summary>
    public void PrepareMesh(int numQuads, bool hasNormals)
    {
		mGameObject.SetActive(true);

		// For example, 3 quads need 12 vertices and 18 indices.
		int num2Verts = numQuads * 4;
        mPositions = new Vector3[num2Verts];
        mUVs = new Vector2[num2Verts];
        mUV2s = new Vector2[num2Verts];
        mColors = new Color32[num2Verts];
        mIndicies = new int[numQuads * 6];

        if (hasNormals)
            mNormals = new Vector3[num2Verts];
        else
            mNormals = null;

        mCurrentVert = 0;
        mCurrentIndex = 0;
    }

    /// <summary>
    /// All four corners share pos, and each corner's offset of plus or minus size/2 goes into uv2,
    /// so the visible extent of the quad comes from whatever reads uv2 at render time.
    /// </summary>
    public void AddBillBoardPolygon(Vector3 pos, float size, Color color)
    {
        // Corners are laid out as v0 (uv 0,0), v1 (1,0), v2 (0,1) and v3 (1,1), giving the two
        // triangles v0-v2-v3 and v0-v3-v1.
        mIndicies[mCurrentIndex++] = mCurrentVert;
        mIndicies[mCurrentIndex++] = mCurrentVert + 2;
        mIndicies[mCurrentIndex++] = mCurrentVert + 3;

        mIndicies[mCurrentIndex++] = mCurrentVert;
        mIndicies[mCurrentIndex++] = mCurrentVert + 3;
        mIndicies[mCurrentIndex++] = mCurrentVert + 1;

        float h = 0.5f * size;

        mPositions[mCurrentVert] = pos;
        mUVs[mCurrentVert].x = 0.0f;
        mUVs[mCurrentVert].y = 0.0f;
        mUV2s[mCurrentVert].x = -h;
        mUV2s[mCurrentVert].y = -h;
        mColors[mCurrentVert] = color;
        ++mCurrentVert;

        mPositions[mCurrentVert] = pos;
        mUVs[mCurrentVert].x = 1.0f;
        mUVs[mCurrentVert].y = 0.0f;
        mUV2s[mCurrentVert].x = h;
        mUV2s[mCurrentVert].y = -h;
        mColors[mCurrentVert] = color;
        ++mCurrentVert;

        mPositions[mCurrentVert] = pos;
        mUVs[mCurrentVert].x = 0.0f;
        mUVs[mCurrentVert].y = 1.0f;
        mUV2s[mCurrentVert].x = -h;
        mUV2s[mCurrentVert].y = h;
        mColors[mCurrentVert] = color;
        ++mCurrentVert;

        mPositions[mCurrentVert] = pos;
        mUVs[mCurrentVert].x = 1.0f;
        mUVs[mCurrentVert].y = 1.0f;
        mUV2s[mCurrentVert].x = h;
        mUV2s[mCurrentVert].y = h;
        mColors[mCurrentVert] = color;
        ++mCurrentVert;
    }

    /// <summary>
    /// Same layout as the plain billboard, plus a normal holding the unit direction (zero when dir
    /// is zero). The two uv 1 corners are pushed out by stretch * |dir|. Example: size 1, stretch
    /// 0.5 and |dir| = 4 give h = 0.5, so the right corners get uv2.x = 0.5 + 2 = 2.5.
    /// </summary>
    public void AddStrechedBillBoardPolygon(Vector3 pos, Vector3 dir, float size, float stretch, Color color)
    {
        float dirLen = dir.magnitude;
        Vector3 normDir = dir.normalized;

        mIndicies[mCurrentIndex++] = mCurrentVert;
        mIndicies[mCurrentIndex++] = mCurrentVert + 2;
        mIndicies[mCurrentIndex++] = mCurrentVert + 3;

        mIndicies[mCurrentIndex++] = mCurrentVert;
        mIndicies[mCurrentIndex++] = mCurrentVert + 3;
        mIndicies[mCurrentIndex++] = mCurrentVert + 1;

        float h = 0.5f * size;

        mPositions[mCurrentVert] = pos;
        mNormals[mCurrentVert] = normDir;
        mUVs[mCurrentVert].x = 0.0f;
        mUVs[mCurrentVert].y = 0.0f;
        mUV2s[mCurrentVert].x = -h;
        mUV2s[mCurrentVert].y = -h;
        mColors[mCurrentVert] = color;
        ++mCurrentVert;

        mPositions[mCurrentVert] = pos;
        mNormals[mCurrentVert] = normDir;
        mUVs[mCurrentVert].x = 1.0f;
        mUVs[mCurrentVert].y = 0.0f;
        mUV2s[mCurrentVert].x = h + stretch * dirLen;
        mUV2s[mCurrentVert].y = -h;
        mColors[mCurrentVert] = color;
        ++mCurrentVert;

        mPositions[mCurrentVert] = pos;
        mNormals[mCurrentVert] = normDir;
        mUVs[mCurrentVert].x = 0.0f;
        mUVs[mCurrentVert].y = 1.0f;
        mUV2s[mCurrentVert].x = -h;
        mUV2s[mCurrentVert].y = h;
        mColors[mCurrentVert] = color;
        ++mCurrentVert;

        mPositions[mCurrentVert] = pos;
        mNormals[mCurrentVert] = normDir;
        mUVs[mCurrentVert].x = 1.0f;
        mUVs[mCurrentVert].y = 1.0f;
        mUV2s[mCurrentVert].x = h + stretch * dirLen;
        mUV2s[mCurrentVert].y = h;
        mColors[mCurrentVert] = color;
        ++mCurrentVert;
    }

    /// <summary>
    /// Clear runs first so that assigning a vertex array of a new length does not clash with the
    /// old triangle list; unused slots stay zeroed and form degenerate triangles.
    /// </summary>
    public void FinalizeMesh()
    {
		mMeshFilter.sharedMesh.Clear ();
		mMeshFilter.sharedMesh.vertices = mPositions;
		mMeshFilter.sharedMesh.uv = mUVs;
		mMeshFilter.sharedMesh.uv2 = mUV2s;	
		mMeshFilter.sharedMesh.colors32 = mColors;
		mMeshFilter.sharedMesh.normals = mNormals;
		mMeshFilter.sharedMesh.SetTriangles(mIndicies, 0);
    }

    /// <summary>
    /// Zeroes the object's local position and rotation, then sets the given transform as its
    /// parent.
    /// </summary>
    public void ParentMeshToTransfrom(Transform transform)
    {
        mGameObject.transform.localPosition = Vector3.zero;
        mGameObject.transform.localRotation = Quaternion.identity;
        mGameObject.transform.parent = transform;
    }
}
