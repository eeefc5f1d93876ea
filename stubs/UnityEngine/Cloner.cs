// Stand-in for the Unity engine (UnityEngine): Instantiate. It copies an object, its children and its components, and
// each component's serialized fields as Unity serializes them (public or [SerializeField], of serializable types);
// references inside the copied hierarchy are pointed at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	/// <summary>
	/// Copies a GameObject hierarchy in two passes. CloneTree first creates every object, Transform
	/// and empty component, and records each original-to-copy pair in one map. Only then does
	/// CopyFields fill each non-Transform component's fields, so CloneValue can point a reference
	/// to any part of the tree, even one cloned later, at its copy. CloneValue deep-copies arrays,
	/// lists and serializable classes down to depth 7, and returns engine objects outside the map
	/// as they are. An object with no GameObject goes to CloneAsset, which copies each non-readonly
	/// field one level deep. Clone then places the Transform and attaches it to the parent. Unless
	/// an asset is being built or the parent belongs to one, it also puts the clone in the scene.
	/// </summary>
	internal static class Cloner
	{
		private static readonly Assembly sEngine = typeof(Object).Assembly;
		private static readonly Dictionary<Type, FieldInfo[]> sFields = new Dictionary<Type, FieldInfo[]>();

		internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
		{
			if (Object.IsNull(original))
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject srcGo = original is GameObject ? (GameObject)original : original is Component ? ((Component)original).gameObject : null;
			if (srcGo == null)
			{
				return CloneAsset(original);
			}

			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject clone;
			Engine.BeginAsset();
			try
			{
				clone = CloneTree(srcGo, map);
			}
			finally
			{
				Engine.EndAsset();
			}
			foreach (KeyValuePair<Object, Object> pair in map.ToList())
			{
				if (pair.Key is Component && !(pair.Key is Transform))
				{
					CopyFields(pair.Key, pair.Value, map);
				}
			}
			clone.name = srcGo.name + "(Clone)";

			Transform t = clone.transform;
			if (!srcGo.mIsAsset)
			{
				t.mLocalPosition = srcGo.transform.position;
				t.mLocalRotation = srcGo.transform.rotation;
				t.mLocalScale = srcGo.transform.lossyScale;
			}
			if (parent != null)
			{
				Vector3 wp = t.mLocalPosition;
				Quaternion wr = t.mLocalRotation;
				t.mParent = parent;
				parent.mChildren.Add(t);
				if (worldSpace)
				{
					t.position = wp;
					t.rotation = wr;
				}
			}
			if (position.HasValue)
			{
				t.position = position.Value;
			}
			if (rotation.HasValue)
			{
				t.rotation = rotation.Value;
			}
			if (!Engine.BuildingAsset && (parent == null || !parent.gameObject.mIsAsset))
			{
				Engine.MarkInScene(clone);
				Engine.RefreshActive(clone);
			}
			return map[original];
		}

		private static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			GameObject dst = new GameObject(src.name);
			dst.tag = src.tag;
			dst.layer = src.layer;
			dst.mActiveSelf = src.mActiveSelf;
			if (src.transform.GetType() != dst.transform.GetType())
			{
				dst.AddTransform(src.transform.GetType());
			}
			dst.transform.CopyValues(src.transform);
			map[src] = dst;
			map[src.transform] = dst.transform;
			foreach (Component c in src.mComponents)
			{
				if (c is Transform || c.mDestroyed)
				{
					continue;
				}
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.mGameObject = dst;
				dst.mComponents.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in src.transform.Children)
			{
				GameObject childCopy = CloneTree(child.gameObject, map);
				childCopy.transform.mParent = dst.transform;
				dst.transform.mChildren.Add(childCopy.transform);
			}
			return dst;
		}

		private static Object CloneAsset(Object original)
		{
			Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
			for (Type t = original.GetType(); t != typeof(Object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!f.IsInitOnly)
					{
						f.SetValue(copy, f.GetValue(original));
					}
				}
			}
			copy.name = original.name + "(Clone)";
			return copy;
		}

		#region Serialized fields
		/// <summary>The fields that Unity would serialize on this type: for the engine's own components every field of
		/// the component (its state), for the game's types the public or [SerializeField] fields of serializable types.</summary>
		internal static FieldInfo[] SerializedFields(Type type)
		{
			lock (sFields)
			{
				FieldInfo[] found;
				if (sFields.TryGetValue(type, out found))
				{
					return found;
				}
				List<FieldInfo> list = new List<FieldInfo>();
				for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component)
					&& t != typeof(Object) && t != typeof(object); t = t.BaseType)
				{
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)
							|| f.IsDefined(typeof(CompilerGeneratedAttribute), false))
						{
							continue;
						}
						if (t.Assembly == sEngine || ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && IsSerializable(f.FieldType)))
						{
							list.Add(f);
						}
					}
				}
				found = list.ToArray();
				sFields[type] = found;
				return found;
			}
		}

		internal static bool IsSerializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
			{
				return true;
			}
			if (t.IsArray)
			{
				return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSerializable(t.GetElementType());
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				return IsSerializable(t.GetGenericArguments()[0]);
			}
			if (t.Assembly == sEngine)
			{
				return t.IsValueType || typeof(Events.UnityEventBase).IsAssignableFrom(t);
			}
			return !t.IsAbstract && !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t) && t.IsSerializable
				&& !(t.IsGenericType && t.Namespace == "System.Collections.Generic");
		}

		internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			if (src is Behaviour)
			{
				((Behaviour)dst).mEnabled = ((Behaviour)src).mEnabled;
			}
			foreach (FieldInfo f in SerializedFields(src.GetType()))
			{
				f.SetValue(dst, CloneValue(f.GetValue(src), map, 0));
			}
		}

		private static object CloneValue(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null)
			{
				return null;
			}
			Object o = v as Object;
			if (!ReferenceEquals(o, null))
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType)
			{
				return v;
			}
			if (v is Events.UnityEventBase)
			{
				return ((Events.UnityEventBase)v).CloneWith(map);
			}
			if (t.IsArray)
			{
				Array a = (Array)v;
				Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
				{
					copy.SetValue(CloneValue(a.GetValue(i), map, depth + 1), i);
				}
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)v)
				{
					copy.Add(CloneValue(item, map, depth + 1));
				}
				return copy;
			}
			if (depth > 7 || !IsSerializable(t) || t.Assembly == sEngine)
			{
				return v;
			}
			object obj = t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t) : RuntimeHelpers.GetUninitializedObject(t);
			foreach (FieldInfo f in SerializedFields(t))
			{
				f.SetValue(obj, CloneValue(f.GetValue(v), map, depth + 1));
			}
			return obj;
		}

		/// <summary>Unity never leaves a serialized string, array, list or serializable class null: it makes it empty.</summary>
		internal static void FillSerializedDefaults(object target)
		{
			if (target.GetType().Assembly == sEngine)
			{
				return;
			}
			foreach (FieldInfo f in SerializedFields(target.GetType()))
			{
				if (f.GetValue(target) != null)
				{
					continue;
				}
				Type t = f.FieldType;
				if (t == typeof(string))
				{
					f.SetValue(target, "");
				}
				else if (t.IsArray)
				{
					f.SetValue(target, Array.CreateInstance(t.GetElementType(), 0));
				}
				else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				{
					f.SetValue(target, Activator.CreateInstance(t));
				}
				else if (!typeof(Object).IsAssignableFrom(t) && t.IsClass && t.GetConstructor(Type.EmptyTypes) != null)
				{
					f.SetValue(target, Activator.CreateInstance(t));
				}
			}
		}
		#endregion
	}
}
