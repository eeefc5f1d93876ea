// Stand-in for the Unity engine (UnityEngine): the Transform and RectTransform hierarchy, local and world positions,
// rotations and scales, Find by name or path.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform mParent;
		internal readonly List<Transform> mChildren = new List<Transform>();
		internal Vector3 mLocalPosition;
		internal Quaternion mLocalRotation = Quaternion.identity;
		internal Vector3 mLocalScale = Vector3.one;

		internal List<Transform> Children { get { return mChildren; } }

		/// <summary>Copies the local position, rotation and scale (and a rect's values).</summary>
		internal virtual void CopyValues(Transform other)
		{
			mLocalPosition = other.mLocalPosition;
			mLocalRotation = other.mLocalRotation;
			mLocalScale = other.mLocalScale;
		}

		/// <summary>Takes the other transform's place in the hierarchy, with its values.</summary>
		internal void CopyFrom(Transform other)
		{
			CopyValues(other);
			mParent = other.mParent;
			mChildren.AddRange(other.mChildren);
			foreach (Transform c in mChildren)
			{
				c.mParent = this;
			}
			if (mParent != null)
			{
				mParent.mChildren[mParent.mChildren.IndexOf(other)] = this;
			}
		}

		#region Hierarchy
		public Transform parent
		{
			get { return mParent; }
			set { SetParent(value); }
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.mParent != null)
				{
					t = t.mParent;
				}
				return t;
			}
		}

		public int childCount { get { return mChildren.Count; } }

		public void SetParent(Transform p) { SetParent(p, true); }

		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == mParent)
			{
				return;
			}
			Vector3 wp = position;
			Quaternion wr = rotation;
			Vector3 ws = lossyScale;
			bool wasActive = gameObject.activeInHierarchy;
			if (mParent != null)
			{
				mParent.mChildren.Remove(this);
			}
			else
			{
				Engine.RemoveRoot(gameObject);
			}
			mParent = p;
			if (p != null)
			{
				p.mChildren.Add(this);
			}
			else if (!gameObject.mIsAsset)
			{
				Engine.AddRoot(gameObject);
			}
			if (p != null && !p.gameObject.mIsAsset && gameObject.mIsAsset)
			{
				Engine.MarkInScene(gameObject);
			}
			if (worldPositionStays)
			{
				position = wp;
				rotation = wr;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				mLocalScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
			}
			if (wasActive != gameObject.activeInHierarchy || !wasActive)
			{
				Engine.RefreshActive(gameObject);
			}
		}

		private static float Div(float a, float b) { return b == 0f ? a : a / b; }

		public Transform GetChild(int index) { return mChildren[index]; }

		/// <summary>
		/// A root transform always gives 0 here; Unity gives its index among the scene's root
		/// objects.
		/// </summary>
		public int GetSiblingIndex() { return mParent == null ? 0 : mParent.mChildren.IndexOf(this); }

		public void SetSiblingIndex(int index)
		{
			// Root transforms are left where they are here; Unity reorders them among the scene's
			// roots.
			if (mParent == null)
			{
				return;
			}
			mParent.mChildren.Remove(this);
			mParent.mChildren.Insert(Mathf.Clamp(index, 0, mParent.mChildren.Count), this);
		}

		public void SetAsFirstSibling() { SetSiblingIndex(0); }

		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

		public void DetachChildren()
		{
			foreach (Transform c in mChildren.ToArray())
			{
				c.SetParent(null);
			}
		}

		public bool IsChildOf(Transform p)
		{
			for (Transform t = this; t != null; t = t.mParent)
			{
				if (t == p)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>Finds a child by name, or by a path of names separated by '/'. Inactive children are found too.</summary>
		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				if (part.Length == 0)
				{
					continue;
				}
				Transform next = null;
				foreach (Transform c in t.mChildren)
				{
					if (c.name == part)
					{
						next = c;
						break;
					}
				}
				if (next == null)
				{
					return null;
				}
				t = next;
			}
			return t;
		}

		public Transform FindChild(string n) { return Find(n); }

		public IEnumerator GetEnumerator() { return mChildren.ToArray().GetEnumerator(); }
		#endregion

		#region Positions
		public Vector3 localPosition { get { return mLocalPosition; } set { mLocalPosition = value; } }

		public Quaternion localRotation { get { return mLocalRotation; } set { mLocalRotation = value; } }

		public Vector3 localScale { get { return mLocalScale; } set { mLocalScale = value; } }

		public Vector3 localEulerAngles { get { return mLocalRotation.eulerAngles; } set { mLocalRotation = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return mParent == null ? mLocalPosition : mParent.TransformPoint(mLocalPosition); }
			set { mLocalPosition = mParent == null ? value : mParent.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return mParent == null ? mLocalRotation : mParent.rotation * mLocalRotation; }
			set { mLocalRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

		public Vector3 lossyScale { get { return mParent == null ? mLocalScale : Vector3.Scale(mParent.lossyScale, mLocalScale); } }

		public Vector3 right { get { return rotation * Vector3.right; } }

		public Vector3 up { get { return rotation * Vector3.up; } }

		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }

		public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 s = lossyScale;
			Vector3 local = Quaternion.Inverse(rotation) * (p - position);
			return new Vector3(Div(local.x, s.x), Div(local.y, s.y), Div(local.z, s.z));
		}

		public Vector3 TransformDirection(Vector3 d) { return rotation * d; }

		public Vector3 InverseTransformDirection(Vector3 d) { return Quaternion.Inverse(rotation) * d; }

		public void SetPositionAndRotation(Vector3 p, Quaternion r) { position = p; rotation = r; }

		public void Translate(Vector3 translation) { position += rotation * translation; }

		public void Translate(float x, float y, float z) { Translate(new Vector3(x, y, z)); }

		public void Rotate(Vector3 eulers) { mLocalRotation = mLocalRotation * Quaternion.Euler(eulers); }

		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }

		public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }

		public void LookAt(Transform target, Vector3 worldUp) { LookAt(target.position, worldUp); }

		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }

		public void LookAt(Vector3 worldPosition, Vector3 worldUp) { rotation = Quaternion.LookRotation(worldPosition - position, worldUp); }
		#endregion
	}

	/// <summary>A transform with a rectangle: the anchored position is the local position's x and y.</summary>
	public class RectTransform : Transform
	{
		public enum Axis { Horizontal = 0, Vertical = 1 }

		public enum Edge { Left = 0, Right = 1, Top = 2, Bottom = 3 }

		internal Vector2 mSizeDelta = new Vector2(100, 100);
		internal Vector2 mAnchorMin = new Vector2(0.5f, 0.5f);
		internal Vector2 mAnchorMax = new Vector2(0.5f, 0.5f);
		internal Vector2 mPivot = new Vector2(0.5f, 0.5f);

		internal override void CopyValues(Transform other)
		{
			base.CopyValues(other);
			RectTransform r = other as RectTransform;
			if (r != null)
			{
				mSizeDelta = r.mSizeDelta;
				mAnchorMin = r.mAnchorMin;
				mAnchorMax = r.mAnchorMax;
				mPivot = r.mPivot;
			}
		}

		public Vector2 anchoredPosition
		{
			get { return new Vector2(mLocalPosition.x, mLocalPosition.y); }
			set { mLocalPosition = new Vector3(value.x, value.y, mLocalPosition.z); }
		}

		public Vector3 anchoredPosition3D { get { return mLocalPosition; } set { mLocalPosition = value; } }

		public Vector2 sizeDelta { get { return mSizeDelta; } set { mSizeDelta = value; } }

		public Vector2 anchorMin { get { return mAnchorMin; } set { mAnchorMin = value; } }

		public Vector2 anchorMax { get { return mAnchorMax; } set { mAnchorMax = value; } }

		public Vector2 pivot { get { return mPivot; } set { mPivot = value; } }

		public Vector2 offsetMin
		{
			get { return anchoredPosition - Vector2.Scale(mSizeDelta, mPivot); }
			set
			{
				Vector2 max = offsetMax;
				mSizeDelta = max - value;
				anchoredPosition = value + Vector2.Scale(mSizeDelta, mPivot);
			}
		}

		public Vector2 offsetMax
		{
			get { return anchoredPosition + Vector2.Scale(mSizeDelta, Vector2.one - mPivot); }
			set
			{
				Vector2 min = offsetMin;
				mSizeDelta = value - min;
				anchoredPosition = min + Vector2.Scale(mSizeDelta, mPivot);
			}
		}

		/// <summary>The rectangle in local space: the size is the parent's size across the anchors plus sizeDelta.</summary>
		public Rect rect
		{
			get
			{
				Vector2 size = mSizeDelta;
				RectTransform p = mParent as RectTransform;
				if (p != null && (mAnchorMin.x != mAnchorMax.x || mAnchorMin.y != mAnchorMax.y))
				{
					Rect pr = p.rect;
					size += new Vector2(pr.width * (mAnchorMax.x - mAnchorMin.x), pr.height * (mAnchorMax.y - mAnchorMin.y));
				}
				return new Rect(-mPivot.x * size.x, -mPivot.y * size.y, size.x, size.y);
			}
		}

		public Matrix4x4 worldToLocalMatrix
		{
			get
			{
				// The matrix holds only the inverse scale and a translation, with no rotation;
				// Unity's worldToLocalMatrix is the full inverse of the local-to-world transform,
				// rotation included.
				Vector3 t = InverseTransformPoint(Vector3.zero);
				Vector3 s = lossyScale;
				Matrix4x4 m = new Matrix4x4();
				m.m00 = s.x == 0 ? 0 : 1 / s.x;
				m.m11 = s.y == 0 ? 0 : 1 / s.y;
				m.m22 = s.z == 0 ? 0 : 1 / s.z;
				m.m33 = 1;
				m.m03 = t.x;
				m.m13 = t.y;
				m.m23 = t.z;
				return m;
			}
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			if (axis == Axis.Horizontal)
			{
				mSizeDelta.x = size - (rect.width - mSizeDelta.x);
			}
			else
			{
				mSizeDelta.y = size - (rect.height - mSizeDelta.y);
			}
		}

		public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
		{
			// The edge only picks the axis, and the inset is ignored; Unity also moves the anchors
			// to that parent edge and places the rect the inset away from it.
			SetSizeWithCurrentAnchors(edge == Edge.Left || edge == Edge.Right ? Axis.Horizontal : Axis.Vertical, size);
		}

		public void GetWorldCorners(Vector3[] corners)
		{
			Rect r = rect;
			corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0));
			corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0));
			corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0));
			corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0));
		}
	}
}
