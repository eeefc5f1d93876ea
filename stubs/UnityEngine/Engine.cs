// Stand-in for the Unity engine (UnityEngine): the player loop. It keeps the scene's objects, calls the MonoBehaviour
// messages as Unity does (Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy,
// OnApplicationPause, OnApplicationQuit), runs coroutines and Invoke timers, and destroys objects at the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal static class Engine
	{
		private static readonly object sLock = new object();
		private static readonly List<GameObject> sRoots = new List<GameObject>();
		private static readonly List<MonoBehaviour> sBehaviours = new List<MonoBehaviour>();
		private static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
		private static readonly List<KeyValuePair<Object, float>> sPendingDestroy = new List<KeyValuePair<Object, float>>();
		private static readonly List<InvokeTimer> sInvokes = new List<InvokeTimer>();
		private static readonly List<AsyncOperation> sOperations = new List<AsyncOperation>();
		private static readonly Dictionary<string, MethodInfo> sMethods = new Dictionary<string, MethodInfo>();

		[ThreadStatic] private static int sBuildingAsset;

		/// <summary>True while a prefab or scene is being built from its view: its objects stay out of the scene.</summary>
		internal static bool BuildingAsset { get { return sBuildingAsset > 0; } }

		internal static void BeginAsset() { sBuildingAsset++; }

		internal static void EndAsset() { sBuildingAsset--; }

		#region Scene objects
		internal static List<GameObject> Roots { get { lock (sLock) { return sRoots.ToList(); } } }

		internal static void AddRoot(GameObject go) { lock (sLock) { if (!sRoots.Contains(go)) sRoots.Add(go); } }

		internal static void RemoveRoot(GameObject go) { lock (sLock) { sRoots.Remove(go); } }

		internal static IEnumerable<GameObject> AllSceneObjects()
		{
			List<GameObject> all = new List<GameObject>();
			foreach (GameObject root in Roots)
			{
				Collect(root.transform, all);
			}
			return all;
		}

		private static void Collect(Transform t, List<GameObject> all)
		{
			all.Add(t.gameObject);
			foreach (Transform c in t.Children.ToArray())
			{
				Collect(c, all);
			}
		}

		/// <summary>An asset object moved into the scene (or a clone made ready): it and its children join the scene.</summary>
		internal static void MarkInScene(GameObject go)
		{
			List<GameObject> all = new List<GameObject>();
			Collect(go.transform, all);
			foreach (GameObject o in all)
			{
				o.mIsAsset = false;
				o.mActiveInHierarchyCache = false;
				foreach (Component c in o.mComponents)
				{
					if (c is MonoBehaviour)
					{
						lock (sLock) { sBehaviours.Add((MonoBehaviour)c); }
					}
				}
			}
			if (go.transform.parent == null)
			{
				AddRoot(go);
			}
		}

		internal static void ComponentAdded(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || c.gameObject.mIsAsset)
			{
				return;
			}
			lock (sLock) { sBehaviours.Add(mb); }
			if (c.gameObject.activeInHierarchy)
			{
				Awake(mb);
				if (mb.mEnabled && !mb.mDestroyed)
				{
					Enable(mb);
				}
			}
		}

		/// <summary>Calls Awake/OnEnable or OnDisable on the objects whose active state changed under go.</summary>
		internal static void RefreshActive(GameObject go)
		{
			if (go.mIsAsset)
			{
				return;
			}
			List<GameObject> all = new List<GameObject>();
			Collect(go.transform, all);
			foreach (GameObject o in all)
			{
				bool now = o.activeInHierarchy;
				if (now == o.mActiveInHierarchyCache || o.mDestroyed)
				{
					continue;
				}
				o.mActiveInHierarchyCache = now;
				foreach (Component c in o.mComponents.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb == null || mb.mDestroyed)
					{
						continue;
					}
					if (now)
					{
						Awake(mb);
						if (mb.mEnabled && o.activeInHierarchy)
						{
							Enable(mb);
						}
					}
					else
					{
						Disable(mb);
						StopAllCoroutines(mb);
					}
				}
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || b.gameObject == null || !b.gameObject.activeInHierarchy)
			{
				return;
			}
			if (b.mEnabled)
			{
				Awake(mb);
				Enable(mb);
			}
			else
			{
				Disable(mb);
			}
		}

		private static void Awake(MonoBehaviour mb)
		{
			if (mb.mAwoken)
			{
				return;
			}
			mb.mAwoken = true;
			CallMessage(mb, "Awake", null);
		}

		private static void Enable(MonoBehaviour mb)
		{
			if (mb.mOnEnableCalled || mb.mDestroyed)
			{
				return;
			}
			mb.mOnEnableCalled = true;
			CallMessage(mb, "OnEnable", null);
		}

		private static void Disable(MonoBehaviour mb)
		{
			if (!mb.mOnEnableCalled)
			{
				return;
			}
			mb.mOnEnableCalled = false;
			CallMessage(mb, "OnDisable", null);
		}
		#endregion

		#region Destroy
		internal static void ScheduleDestroy(Object obj, float t)
		{
			lock (sLock) { sPendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.mDestroyed)
			{
				return;
			}
			GameObject go = obj as GameObject;
			if (go != null)
			{
				foreach (Transform child in go.transform.Children.ToArray())
				{
					DestroyNow(child.gameObject);
				}
				foreach (Component c in go.mComponents.ToArray())
				{
					DestroyComponent(c);
				}
				if (go.transform.parent != null)
				{
					go.transform.parent.Children.Remove(go.transform);
				}
				RemoveRoot(go);
				go.transform.mDestroyed = true;
				go.mDestroyed = true;
				return;
			}
			Component comp = obj as Component;
			if (comp is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted; destroy the GameObject instead.");
				return;
			}
			if (comp != null)
			{
				DestroyComponent(comp);
				comp.gameObject.mComponents.Remove(comp);
				return;
			}
			obj.mDestroyed = true;
		}

		private static void DestroyComponent(Component c)
		{
			if (c is Transform)
			{
				return;
			}
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				if (!c.gameObject.mIsAsset)
				{
					Disable(mb);
					StopAllCoroutines(mb);
					CancelInvoke(mb, null);
					if (mb.mAwoken)
					{
						CallMessage(mb, "OnDestroy", null);
					}
				}
				lock (sLock) { sBehaviours.Remove(mb); }
			}
			c.mDestroyed = true;
		}
		#endregion

		#region Messages
		private static MethodInfo FindMethod(Type type, string name, int argCount)
		{
			string key = type.FullName + "." + name + "/" + argCount;
			lock (sMethods)
			{
				MethodInfo found;
				if (sMethods.TryGetValue(key, out found))
				{
					return found;
				}
				for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(m => m.Name == name && (argCount < 0 || m.GetParameters().Length == argCount));
					if (found != null)
					{
						break;
					}
				}
				sMethods[key] = found;
				return found;
			}
		}

		/// <summary>Calls a message method by name, with no argument or one. An exception is logged, as Unity does, and
		/// the loop goes on.</summary>
		internal static object CallMessage(MonoBehaviour mb, string name, object arg)
		{
			MethodInfo m = FindMethod(mb.GetType(), name, arg == null ? 0 : 1) ?? FindMethod(mb.GetType(), name, -1);
			if (m == null)
			{
				return null;
			}
			ParameterInfo[] ps = m.GetParameters();
			object[] args = ps.Length == 0 ? null : new object[] { arg };
			try
			{
				return m.Invoke(mb, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
		}

		internal static bool HasMessage(MonoBehaviour mb, string name) { return FindMethod(mb.GetType(), name, 0) != null; }
		#endregion

		#region Coroutines and invokes
		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
		{
			if (routine == null)
			{
				return null;
			}
			if (!mb.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine(mb, routine);
			lock (sLock) { sCoroutines.Add(co); }
			co.Advance();
			return co;
		}

		internal static void StopCoroutine(MonoBehaviour mb, object which)
		{
			lock (sLock)
			{
				foreach (Coroutine co in sCoroutines)
				{
					if (co.Owner == mb && (co == which || co.Root == which || (which is string && co.MethodName == (string)which)))
					{
						co.Stop();
					}
				}
			}
		}

		internal static void StopAllCoroutines(MonoBehaviour mb)
		{
			lock (sLock)
			{
				foreach (Coroutine co in sCoroutines)
				{
					if (co.Owner == mb)
					{
						co.Stop();
					}
				}
			}
		}

		private class InvokeTimer
		{
			public MonoBehaviour Owner;
			public string Method;
			public float At;
			public float Repeat;
		}

		internal static void AddInvoke(MonoBehaviour mb, string method, float time, float repeat)
		{
			lock (sLock) { sInvokes.Add(new InvokeTimer { Owner = mb, Method = method, At = Time.time + time, Repeat = repeat }); }
		}

		internal static void CancelInvoke(MonoBehaviour mb, string method)
		{
			lock (sLock) { sInvokes.RemoveAll(i => i.Owner == mb && (method == null || i.Method == method)); }
		}

		internal static bool IsInvoking(MonoBehaviour mb, string method)
		{
			lock (sLock) { return sInvokes.Any(i => i.Owner == mb && i.Method == method); }
		}
		#endregion

		#region The frame
		/// <summary>Runs one frame of the player loop.</summary>
		internal static void Frame()
		{
			Time.Advance();
			Input.BeginFrame();
			Canvas.RefreshAll();

			List<MonoBehaviour> live;
			lock (sLock) { live = sBehaviours.ToList(); }

			foreach (MonoBehaviour mb in live)
			{
				if (!mb.mStarted && Runs(mb))
				{
					mb.mStarted = true;
					CallMessage(mb, "Start", null);
				}
			}
			// FixedUpdate runs exactly once per frame here, just before Update. Unity runs it on
			// its fixed timestep instead, so in Unity it may run zero, one or several times in a
			// frame.
			foreach (MonoBehaviour mb in live)
			{
				if (mb.mStarted && Runs(mb))
				{
					CallMessage(mb, "FixedUpdate", null);
				}
			}
			foreach (MonoBehaviour mb in live)
			{
				if (mb.mStarted && Runs(mb))
				{
					CallMessage(mb, "Update", null);
				}
			}

			RunInvokes();
			RunCoroutines();
			Animator.UpdateAll();

			foreach (MonoBehaviour mb in live)
			{
				if (mb.mStarted && Runs(mb))
				{
					CallMessage(mb, "LateUpdate", null);
				}
			}

			RunDestroys();
			Input.EndFrame();
		}

		private static bool Runs(MonoBehaviour mb) { return !mb.mDestroyed && mb.mEnabled && mb.gameObject.activeInHierarchy; }

		private static void RunInvokes()
		{
			List<InvokeTimer> due;
			lock (sLock) { due = sInvokes.Where(i => i.At <= Time.time).ToList(); }
			foreach (InvokeTimer i in due)
			{
				lock (sLock)
				{
					if (i.Repeat > 0f)
					{
						i.At += i.Repeat;
					}
					else
					{
						sInvokes.Remove(i);
					}
				}
				if (!i.Owner.mDestroyed && i.Owner.isActiveAndEnabled)
				{
					CallMessage(i.Owner, i.Method, null);
				}
			}
		}

		internal static void AddOperation(AsyncOperation op) { lock (sLock) { sOperations.Add(op); } }

		private static void RunCoroutines()
		{
			List<AsyncOperation> ops;
			lock (sLock) { ops = sOperations.ToList(); }
			foreach (AsyncOperation op in ops)
			{
				if (op.Complete())
				{
					lock (sLock) { sOperations.Remove(op); }
				}
			}
			List<Coroutine> running;
			lock (sLock) { running = sCoroutines.ToList(); }
			foreach (Coroutine co in running)
			{
				// A coroutine started during this frame's Start or Update has already run to its
				// first yield, and it is already in this copied list. So one that yielded null, or
				// a WaitForSeconds of zero, resumes again in this same frame. In Unity, a
				// coroutine that yields null resumes only after the next frame's Update.
				if (!co.IsDone && co.Ready())
				{
					co.Advance();
				}
			}
			lock (sLock) { sCoroutines.RemoveAll(c => c.IsDone); }
		}

		private static void RunDestroys()
		{
			List<Object> due;
			lock (sLock)
			{
				due = sPendingDestroy.Where(p => p.Value <= Time.time).Select(p => p.Key).ToList();
				sPendingDestroy.RemoveAll(p => p.Value <= Time.time);
			}
			foreach (Object o in due)
			{
				DestroyNow(o);
			}
		}

		/// <summary>Sends OnApplicationPause or OnApplicationQuit to every live MonoBehaviour.</summary>
		internal static void Broadcast(string message, object arg)
		{
			List<MonoBehaviour> live;
			lock (sLock) { live = sBehaviours.ToList(); }
			foreach (MonoBehaviour mb in live)
			{
				if (!mb.mDestroyed && mb.gameObject.activeInHierarchy)
				{
					CallMessage(mb, message, arg);
				}
			}
		}

		/// <summary>Destroys every object in the scene, so that a new run starts from nothing.</summary>
		internal static void Reset()
		{
			foreach (GameObject root in Roots)
			{
				DestroyNow(root);
			}
			lock (sLock)
			{
				sBehaviours.Clear();
				sCoroutines.Clear();
				sPendingDestroy.Clear();
				sInvokes.Clear();
				sOperations.Clear();
			}
		}
		#endregion
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float Seconds;
		public WaitForSeconds(float seconds) { Seconds = seconds; }
	}

	/// <summary>A running coroutine: a stack of enumerators, the top one waiting on what it yielded last.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly MonoBehaviour Owner;
		internal readonly IEnumerator Root;
		internal readonly string MethodName;
		private readonly Stack<IEnumerator> mStack = new Stack<IEnumerator>();
		private object mWaitingOn;
		private float mResumeAt;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Owner = owner;
			Root = routine;
			string n = routine.GetType().Name;
			MethodName = n.StartsWith("<") && n.Contains(">") ? n.Substring(1, n.IndexOf('>') - 1) : n;
			mStack.Push(routine);
		}

		internal bool IsDone { get; private set; }

		internal void Stop() { IsDone = true; mStack.Clear(); }

		internal bool Ready()
		{
			if (mWaitingOn == null)
			{
				return true;
			}
			if (mWaitingOn is WaitForSeconds)
			{
				return Time.time >= mResumeAt;
			}
			if (mWaitingOn is Coroutine)
			{
				return ((Coroutine)mWaitingOn).IsDone;
			}
			if (mWaitingOn is AsyncOperation)
			{
				return ((AsyncOperation)mWaitingOn).isDone;
			}
			if (mWaitingOn is WWW)
			{
				return ((WWW)mWaitingOn).isDone;
			}
			return true;
		}

		/// <summary>Runs the coroutine to its next yield. A nested enumerator runs at once, as Unity runs it.</summary>
		internal void Advance()
		{
			mWaitingOn = null;
			while (!IsDone)
			{
				if (mStack.Count == 0 || Owner.mDestroyed)
				{
					IsDone = true;
					return;
				}
				IEnumerator top = mStack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Stop();
					return;
				}
				if (IsDone)
				{
					return;
				}
				if (!moved)
				{
					mStack.Pop();
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator)
				{
					mStack.Push((IEnumerator)current);
					continue;
				}
				if (current is Coroutine && ((Coroutine)current).IsDone)
				{
					continue;
				}
				mWaitingOn = current;
				if (current is WaitForSeconds)
				{
					mResumeAt = Time.time + ((WaitForSeconds)current).Seconds;
				}
				return;
			}
		}
	}
}
