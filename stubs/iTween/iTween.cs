// Stand-in for iTween (the tweening plug-in by Bob Berkebile, pixelplacement): MoveTo (to a position, or along a path
// of points as a Catmull-Rom spline), ScaleTo and ValueTo run as real tweens over time. Each call adds an iTween
// component to the target object that advances each Update by Time.deltaTime, with the easing the hash names, its
// "time" (or "speed"), "delay" and "islocal", and calls "onupdate" / "oncomplete" by name on their targets (the
// "onupdatetarget" / "oncompletetarget" object, else the tweened one) through the engine's message call, passing
// "onupdateparams" / "oncompleteparams" (a ValueTo passes its current value). A new tween of the same kind on an
// object replaces a running one that differs from it, as iTween does. PointOnPath and PathLength are iTween's
// Catmull-Rom path math.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	/// <summary>The easing curves (the ones that the game names, and easeOutExpo, iTween's default).</summary>
	public enum EaseType
	{
		easeInQuad,
		easeOutQuad,
		easeInCubic,
		easeOutCubic,
		easeInOutCubic,
		easeOutQuart,
		easeOutQuint,
		easeOutExpo,
		linear
	}

	private const float DefaultTime = 1f;
	private const EaseType DefaultEaseType = EaseType.easeOutExpo;
	private const float DefaultLookAhead = 0.05f;

	/// <summary>The tweens that are running or waiting for their delay.</summary>
	private static readonly List<iTween> sTweens = new List<iTween>();

	[NonSerialized] private Hashtable mArgs;
	[NonSerialized] private string mType;
	[NonSerialized] private string mMethod;
	[NonSerialized] private float mTime;
	[NonSerialized] private float mDelay;
	[NonSerialized] private EaseType mEaseType;
	[NonSerialized] private bool mIsLocal;
	[NonSerialized] private bool mIsRunning;
	[NonSerialized] private bool mWaiting;
	[NonSerialized] private float mDelayStarted;
	[NonSerialized] private float mRunningTime;
	[NonSerialized] private float mPercentage;
	[NonSerialized] private Vector3[] mVector3s;
	[NonSerialized] private float[] mFloats;
	[NonSerialized] private Vector3[] mPath;

	#region Static API
	/// <summary>A Hashtable of the name/value pairs given one after the other.</summary>
	public static Hashtable Hash(params object[] args)
	{
		Hashtable hashTable = new Hashtable(args.Length / 2);
		int i = 0;
		while (i < args.Length - 1)
		{
			hashTable.Add(args[i], args[i + 1]);
			i += 2;
		}
		return hashTable;
	}

	/// <summary>Moves the object to "position", or along "path" (a Vector3[]), in world space or ("islocal") local.</summary>
	public static void MoveTo(GameObject target, Hashtable args)
	{
		args = CleanArgs(args);
		args["type"] = "move";
		args["method"] = "to";
		Launch(target, args);
	}

	/// <summary>Scales the object (its local scale) to "scale".</summary>
	public static void ScaleTo(GameObject target, Hashtable args)
	{
		args = CleanArgs(args);
		args["type"] = "scale";
		args["method"] = "to";
		Launch(target, args);
	}

	/// <summary>Runs a float from "from" to "to" (linear unless eased), passing it to "onupdate" each frame.</summary>
	public static void ValueTo(GameObject target, Hashtable args)
	{
		args = CleanArgs(args);
		args["type"] = "value";
		args["method"] = "float";
		if (!args.Contains("easetype"))
		{
			args.Add("easetype", EaseType.linear);
		}
		Launch(target, args);
	}

	/// <summary>The point at a fraction (0 to 1) of the way along the Catmull-Rom path through the points.</summary>
	public static Vector3 PointOnPath(Vector3[] path, float percent)
	{
		return Interp(PathControlPointGenerator(path), percent);
	}

	/// <summary>The length of the Catmull-Rom path through the points, summed over path.Length * 20 steps.</summary>
	public static float PathLength(Vector3[] path)
	{
		float pathLength = 0;
		Vector3[] vector3s = PathControlPointGenerator(path);
		Vector3 prevPt = Interp(vector3s, 0);
		int smoothAmount = path.Length * 20;
		for (int i = 1; i <= smoothAmount; i++)
		{
			float pm = (float)i / smoothAmount;
			Vector3 currPt = Interp(vector3s, pm);
			pathLength += Vector3.Distance(prevPt, currPt);
			prevPt = currPt;
		}
		return pathLength;
	}

	/// <summary>Stops every tween (without their oncomplete) and forgets them.</summary>
	public static void Destructor()
	{
		foreach (iTween tween in sTweens.ToArray())
		{
			Destroy(tween);
		}
		sTweens.Clear();
	}
	#endregion

	#region Launch and arguments
	private static void Launch(GameObject target, Hashtable args)
	{
		iTween tween = target.AddComponent<iTween>();
		tween.RetrieveArgs(args);
		sTweens.Add(tween);
	}

	/// <summary>Makes whole and double numbers floats and every key lower case, as iTween reads them.</summary>
	private static Hashtable CleanArgs(Hashtable args)
	{
		Hashtable argsCaseUnified = new Hashtable(args.Count);
		foreach (DictionaryEntry item in args)
		{
			object value = item.Value;
			if (value is int)
			{
				value = (float)(int)value;
			}
			else if (value is double)
			{
				value = (float)(double)value;
			}
			argsCaseUnified[item.Key.ToString().ToLower()] = value;
		}
		return argsCaseUnified;
	}

	private void RetrieveArgs(Hashtable args)
	{
		mArgs = args;
		mType = (string)args["type"];
		mMethod = (string)args["method"];
		mTime = args.Contains("time") ? (float)args["time"] : DefaultTime;
		mDelay = args.Contains("delay") ? (float)args["delay"] : 0f;
		mIsLocal = args.Contains("islocal") && (bool)args["islocal"];
		mEaseType = DefaultEaseType;
		if (args.Contains("easetype"))
		{
			object ease = args["easetype"];
			mEaseType = ease is EaseType ? (EaseType)ease : (EaseType)Enum.Parse(typeof(EaseType), (string)ease, true);
		}
	}
	#endregion

	#region Lifecycle
	private void Start()
	{
		if (mDelay > 0)
		{
			mWaiting = true;
			mDelayStarted = Time.time;
			return;
		}
		TweenStart();
	}

	private void Update()
	{
		if (mWaiting)
		{
			if (Time.time >= mDelayStarted + mDelay)
			{
				mWaiting = false;
				TweenStart();
			}
			return;
		}
		if (!mIsRunning)
		{
			return;
		}
		if (mPercentage < 1f)
		{
			TweenUpdate();
		}
		else
		{
			TweenComplete();
		}
	}

	/// <summary>Turns an object moved with "orienttopath" to face the point a little ahead of it on its way.</summary>
	private void LateUpdate()
	{
		if (mIsRunning && mType == "move" && mArgs.Contains("looktarget"))
		{
			transform.LookAt((Vector3)mArgs["looktarget"]);
		}
	}

	private void OnDestroy()
	{
		sTweens.Remove(this);
	}

	private void TweenStart()
	{
		ConflictCheck();
		GenerateTargets();
		mIsRunning = true;
	}

	private void TweenUpdate()
	{
		Apply();
		CallBack("onupdate");
		mRunningTime += Time.deltaTime;
		mPercentage = mRunningTime / mTime;
	}

	private void TweenComplete()
	{
		mIsRunning = false;
		mPercentage = mPercentage > 0.5f ? 1f : 0f;
		Apply();
		if (mType == "value")
		{
			CallBack("onupdate");
		}
		Dispose();
		CallBack("oncomplete");
	}

	private void Dispose()
	{
		sTweens.Remove(this);
		Destroy(this);
	}

	/// <summary>A running tween of the same kind on this object is replaced if it differs from this one in any
	/// argument; if it is the same tween, this one gives way.</summary>
	private void ConflictCheck()
	{
		foreach (iTween item in GetComponents<iTween>())
		{
			if (item.mType == "value")
			{
				return;
			}
			if (item.mIsRunning && item.mType == mType)
			{
				if (item.mMethod != mMethod)
				{
					return;
				}
				if (item.mArgs.Count != mArgs.Count)
				{
					item.Dispose();
					return;
				}
				foreach (DictionaryEntry currentProp in mArgs)
				{
					if (!item.mArgs.Contains(currentProp.Key) || !Equals(item.mArgs[currentProp.Key], currentProp.Value))
					{
						item.Dispose();
						return;
					}
				}
				Dispose();
			}
		}
	}

	/// <summary>Calls the named method (onupdate or oncomplete) on its target with its parameter.</summary>
	private void CallBack(string callbackType)
	{
		if (!mArgs.Contains(callbackType))
		{
			return;
		}
		GameObject target = mArgs.Contains(callbackType + "target") ? (GameObject)mArgs[callbackType + "target"] : gameObject;
		target.SendMessage((string)mArgs[callbackType], mArgs[callbackType + "params"]);
	}
	#endregion

	#region Targets
	private void GenerateTargets()
	{
		switch (mType)
		{
			case "value":
				GenerateFloatTargets();
				break;
			case "move":
				if (mArgs.Contains("path"))
				{
					GenerateMoveToPathTargets();
				}
				else
				{
					GenerateMoveToTargets();
				}
				break;
			case "scale":
				GenerateScaleToTargets();
				break;
		}
	}

	private void Apply()
	{
		switch (mType)
		{
			case "value":
				ApplyFloatTargets();
				break;
			case "move":
				if (mArgs.Contains("path"))
				{
					ApplyMoveToPathTargets();
				}
				else
				{
					ApplyMoveToTargets();
				}
				break;
			case "scale":
				ApplyScaleToTargets();
				break;
		}
	}

	private Vector3 CurrentPosition
	{
		get { return mIsLocal ? transform.localPosition : transform.position; }
		set
		{
			if (mIsLocal)
			{
				transform.localPosition = value;
			}
			else
			{
				transform.position = value;
			}
		}
	}

	private void GenerateFloatTargets()
	{
		mFloats = new float[3];
		mFloats[0] = (float)mArgs["from"];
		mFloats[1] = (float)mArgs["to"];
		if (mArgs.Contains("speed"))
		{
			mTime = Math.Abs(mFloats[0] - mFloats[1]) / (float)mArgs["speed"];
		}
	}

	private void ApplyFloatTargets()
	{
		mFloats[2] = Ease(mFloats[0], mFloats[1], mPercentage);
		mArgs["onupdateparams"] = mPercentage == 1f ? mFloats[1] : mFloats[2];
	}

	private void GenerateMoveToTargets()
	{
		mVector3s = new Vector3[3];
		mVector3s[0] = mVector3s[1] = CurrentPosition;
		mVector3s[1] = (Vector3)mArgs["position"];
		if (mArgs.Contains("orienttopath") && (bool)mArgs["orienttopath"])
		{
			mArgs["looktarget"] = mVector3s[1];
		}
		if (mArgs.Contains("speed"))
		{
			mTime = Vector3.Distance(mVector3s[0], mVector3s[1]) / (float)mArgs["speed"];
		}
	}

	private void ApplyMoveToTargets()
	{
		mVector3s[2] = new Vector3(
			Ease(mVector3s[0].x, mVector3s[1].x, mPercentage),
			Ease(mVector3s[0].y, mVector3s[1].y, mPercentage),
			Ease(mVector3s[0].z, mVector3s[1].z, mPercentage));
		CurrentPosition = mPercentage == 1f ? mVector3s[1] : mVector3s[2];
	}

	/// <summary>The spline runs from the object's position (unless "movetopath" is false) through the path's points;
	/// its two outer control points extend the first and last legs, or close the loop when the path ends where it
	/// starts.</summary>
	private void GenerateMoveToPathTargets()
	{
		Vector3[] suppliedPath = (Vector3[])((Vector3[])mArgs["path"]).Clone();
		bool plotStart = CurrentPosition != suppliedPath[0] && (!mArgs.Contains("movetopath") || (bool)mArgs["movetopath"]);

		Vector3[] vector3s = new Vector3[suppliedPath.Length + (plotStart ? 3 : 2)];
		int offset = 1;
		if (plotStart)
		{
			vector3s[1] = CurrentPosition;
			offset = 2;
		}
		Array.Copy(suppliedPath, 0, vector3s, offset, suppliedPath.Length);
		mPath = CloseControlPoints(vector3s);

		if (mArgs.Contains("speed"))
		{
			mTime = PathLength(mPath) / (float)mArgs["speed"];
		}
	}

	private void ApplyMoveToPathTargets()
	{
		float t = Ease(0, 1, mPercentage);
		CurrentPosition = Interp(mPath, Mathf.Clamp(t, 0, 1));
		if (mArgs.Contains("orienttopath") && (bool)mArgs["orienttopath"])
		{
			float lookAhead = mArgs.Contains("lookahead") ? (float)mArgs["lookahead"] : DefaultLookAhead;
			float tLook = Ease(0, 1, Math.Min(1f, mPercentage + lookAhead));
			mArgs["looktarget"] = Interp(mPath, Mathf.Clamp(tLook, 0, 1));
		}
	}

	private void GenerateScaleToTargets()
	{
		mVector3s = new Vector3[3];
		mVector3s[0] = mVector3s[1] = transform.localScale;
		mVector3s[1] = (Vector3)mArgs["scale"];
		if (mArgs.Contains("speed"))
		{
			mTime = Vector3.Distance(mVector3s[0], mVector3s[1]) / (float)mArgs["speed"];
		}
	}

	private void ApplyScaleToTargets()
	{
		mVector3s[2] = new Vector3(
			Ease(mVector3s[0].x, mVector3s[1].x, mPercentage),
			Ease(mVector3s[0].y, mVector3s[1].y, mPercentage),
			Ease(mVector3s[0].z, mVector3s[1].z, mPercentage));
		transform.localScale = mPercentage == 1f ? mVector3s[1] : mVector3s[2];
	}
	#endregion

	#region Path math
	/// <summary>The path with a control point added before its first point and after its last.</summary>
	private static Vector3[] PathControlPointGenerator(Vector3[] path)
	{
		Vector3[] vector3s = new Vector3[path.Length + 2];
		Array.Copy(path, 0, vector3s, 1, path.Length);
		return CloseControlPoints(vector3s);
	}

	/// <summary>Fills the outer control points (index 0 and the last): each extends the leg next to it, or, when the
	/// path ends where it starts, they wrap round so that the spline is one continuous loop.</summary>
	private static Vector3[] CloseControlPoints(Vector3[] vector3s)
	{
		int n = vector3s.Length;
		vector3s[0] = vector3s[1] + (vector3s[1] - vector3s[2]);
		vector3s[n - 1] = vector3s[n - 2] + (vector3s[n - 2] - vector3s[n - 3]);
		if (vector3s[1] == vector3s[n - 2])
		{
			vector3s[0] = vector3s[n - 3];
			vector3s[n - 1] = vector3s[2];
		}
		return vector3s;
	}

	/// <summary>The point at t (0 to 1) on the Catmull-Rom spline through pts[1..n-2], pts[0] and pts[n-1] being the
	/// outer control points.</summary>
	private static Vector3 Interp(Vector3[] pts, float t)
	{
		int numSections = pts.Length - 3;
		int currPt = Math.Min((int)Math.Floor(t * numSections), numSections - 1);
		float u = t * numSections - currPt;
		Vector3 a = pts[currPt];
		Vector3 b = pts[currPt + 1];
		Vector3 c = pts[currPt + 2];
		Vector3 d = pts[currPt + 3];
		return 0.5f * (
			(-a + 3f * b - 3f * c + d) * (u * u * u)
			+ (2f * a - 5f * b + 4f * c - d) * (u * u)
			+ (-a + c) * u
			+ 2f * b);
	}
	#endregion

	#region Easing
	private float Ease(float start, float end, float value)
	{
		switch (mEaseType)
		{
			case EaseType.easeInQuad:
				end -= start;
				return end * value * value + start;
			case EaseType.easeOutQuad:
				end -= start;
				return -end * value * (value - 2) + start;
			case EaseType.easeInCubic:
				end -= start;
				return end * value * value * value + start;
			case EaseType.easeOutCubic:
				value--;
				end -= start;
				return end * (value * value * value + 1) + start;
			case EaseType.easeInOutCubic:
				value /= 0.5f;
				end -= start;
				if (value < 1)
				{
					return end / 2 * value * value * value + start;
				}
				value -= 2;
				return end / 2 * (value * value * value + 2) + start;
			case EaseType.easeOutQuart:
				value--;
				end -= start;
				return -end * (value * value * value * value - 1) + start;
			case EaseType.easeOutQuint:
				value--;
				end -= start;
				return end * (value * value * value * value * value + 1) + start;
			case EaseType.easeOutExpo:
				end -= start;
				return end * (-(float)Math.Pow(2, -10 * value) + 1) + start;
			default:
				return Mathf.Lerp(start, end, value);
		}
	}
	#endregion
}
