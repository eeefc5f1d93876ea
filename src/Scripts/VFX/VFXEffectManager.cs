using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The VFX system: it plays emitters by the name of their description (Resources "VFX/Emitters/&lt;name&gt;"), each
/// under an id the caller chooses, keeps the attractors that pull particles (by id too), and runs every emitter each
/// frame (VFXEditorUpdate calls Update). An emitter that has finished is removed; KillEmitter removes one at once.
/// </summary>
public class VFXEffectManager
{
	private const string kEmitterPath = "VFX/Emitters/";

	private static VFXEffectManager sInstance;

	private Dictionary<string, VFXEmitterDesc> mDescs = new Dictionary<string, VFXEmitterDesc>();
	private List<VFXEmitter> mEmitters = new List<VFXEmitter>();
	private VFXAttractor mAttractors;				// The active attractors, linked by mNext.

	public static VFXEffectManager Instance
	{
		get
		{
			if (sInstance == null)
			{
				sInstance = new VFXEffectManager();
			}
			return sInstance;
		}
	}

	/// <summary>
	/// Starts an emitter.
	/// </summary>
	/// <param name="name">The name of its description.</param>
	/// <param name="id">The id to know it by; an emitter already playing under it is removed.</param>
	/// <param name="layer">The layer its particles are drawn in.</param>
	/// <param name="pos">The world position it starts at.</param>
	/// <param name="delay">The seconds before it starts to emit.</param>
	public VFXEmitter PlayEmitterEffect(string name, int id, string layer, Vector3 pos, float delay)
	{
		VFXEmitterDesc desc = GetDesc(name);
		if (desc == null)
		{
			Logger.Log("No VFX emitter named " + name, Logger.Level.Error, LogTag.Default);
			return null;
		}
		KillEmitter(id);

		VFXEmitter emitter = new VFXEmitter();
		emitter.Initialize(desc, id, layer, pos, delay);
		mEmitters.Add(emitter);
		return emitter;
	}

	/// <summary>
	/// Removes the emitter of an id, and its particles, at once.
	/// </summary>
	public void KillEmitter(int id)
	{
		for (int i = mEmitters.Count - 1; i >= 0; i--)
		{
			if (mEmitters[i].Id == id)
			{
				mEmitters[i].Terminate();
				mEmitters.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// Puts an attractor at a position (or moves the one of that id there).
	/// </summary>
	public void ActivateAttractor(int id, Vector3 pos, float strength, float damping)
	{
		for (VFXAttractor a = mAttractors; a != null; a = a.mNext)
		{
			if (a.mId == id)
			{
				a.mPos = pos;
				a.mStrength = strength;
				a.mDamping = damping;
				return;
			}
		}
		VFXAttractor attractor = new VFXAttractor(pos, strength, damping, id);
		attractor.mNext = mAttractors;
		mAttractors = attractor;
	}

	public void DeactivateAttractor(int id)
	{
		VFXAttractor previous = null;
		for (VFXAttractor a = mAttractors; a != null; a = a.mNext)
		{
			if (a.mId == id)
			{
				if (previous == null)
				{
					mAttractors = a.mNext;
				}
				else
				{
					previous.mNext = a.mNext;
				}
				return;
			}
			previous = a;
		}
	}

	/// <summary>
	/// Runs every emitter for a frame, and removes those that have finished.
	/// </summary>
	public void Update()
	{
		float dt = Time.deltaTime;
		for (int i = mEmitters.Count - 1; i >= 0; i--)
		{
			VFXEmitter emitter = mEmitters[i];
			emitter.Update(dt, mAttractors);
			if (emitter.Finished)
			{
				emitter.Terminate();
				mEmitters.Remove(emitter);
			}
		}
	}

	private VFXEmitterDesc GetDesc(string name)
	{
		VFXEmitterDesc desc;
		if (mDescs.TryGetValue(name, out desc))
		{
			return desc;
		}
		desc = Resources.Load<VFXEmitterDesc>(kEmitterPath + name);
		if (desc == null)
		{
			return null;
		}
		// a description saved with no operations has empty lists of them
		if (desc.EmitOps == null)
		{
			desc.EmitOps = new VFXEmitterDesc.VFXOp[0];
		}
		if (desc.UpdateOps == null)
		{
			desc.UpdateOps = new VFXEmitterDesc.VFXOp[0];
		}
		mDescs.Add(name, desc);
		return desc;
	}
}
