using UnityEngine;

/// <summary>
/// A running emitter of the VFX system, made from a VFXEmitterDesc. After its delay it emits particles from its
/// transform's position (a burst, then its rate for as long as its lifetime lasts), moves them by their velocity, their
/// force and the active attractors, applies the description's emit and update operations, and draws them as
/// billboards into its mesh. It is finished when it has stopped emitting and its last particle has died.
/// </summary>
public class VFXEmitter
{
	public int Id;
	public VFXEmitterDesc Desc;
	public VFXTransform EmitterTransform;
	public VFXParticleContainer Particles;

	private VFXMesh mMesh;
	private float mDelay;
	private float mAge;
	private float mEmitDebt;
	private bool mStarted;
	private bool mStopped;
	private float mDefaultLife;
	private float mDefaultSize = 1f;

	/// <summary>
	/// True once the emitter has stopped emitting and has no particle left.
	/// </summary>
	public bool Finished
	{
		get { return mStopped && Particles.mNumParticles == 0; }
	}

	public void Initialize(VFXEmitterDesc desc, int id, string layer, Vector3 pos, float delay)
	{
		Desc = desc;
		Id = id;
		mDelay = delay;

		// the default life and size of a particle, from the emit operations that set them to one value
		for (int i = 0; i < desc.EmitOps.Length; i++)
		{
			if (desc.EmitOps[i].mType == VFXEmitterDesc.VFXOpType.Life)
			{
				mDefaultLife = desc.EmitOps[i].mArg0;
			}
			else if (desc.EmitOps[i].mType == VFXEmitterDesc.VFXOpType.Size)
			{
				mDefaultSize = desc.EmitOps[i].mArg0;
			}
		}

		desc.CalculateMaxParticleCountAndFieldMask();
		Particles = new VFXParticleContainer();
		Particles.Initialize(desc.MaxNumParticles, desc.ParticleFieldMask);

		EmitterTransform = new VFXTransform();
		EmitterTransform.mGameObject = new GameObject("VFXEmitter_" + id);
		EmitterTransform.mGameObject.transform.position = pos;

		mMesh = new VFXMesh();
		mMesh.Initialize();
		mMesh.SetLayer(layer);
		if (!string.IsNullOrEmpty(desc.MaterialName))
		{
			Material mat = Resources.Load<Material>("VFX/Materials/" + desc.MaterialName);
			if (mat != null)
			{
				mMesh.mGameObject.GetComponent<Renderer>().material = mat;
			}
		}
	}

	/// <summary>
	/// Stops emitting; the particles left live out their lives.
	/// </summary>
	public void Stop()
	{
		mStopped = true;
	}

	/// <summary>
	/// Runs the emitter for a frame.
	/// </summary>
	public void Update(float dt, VFXAttractor attractors)
	{
		if (mDelay > 0f)
		{
			mDelay -= dt;
			return;
		}

		if (!mStopped)
		{
			if (!mStarted)
			{
				mStarted = true;
				for (int i = 0; i < Desc.BurstParticleCount; i++)
				{
					Emit();
				}
			}
			mEmitDebt += Desc.EmitRate * dt;
			while (mEmitDebt >= 1f)
			{
				mEmitDebt -= 1f;
				Emit();
			}
			mAge += dt;
			if (Desc.LifeTime >= 0f && mAge >= Desc.LifeTime)
			{
				mStopped = true;
			}
		}

		for (int i = Particles.mNumParticles - 1; i >= 0; i--)
		{
			if (!UpdateParticle(i, dt, attractors))
			{
				Particles.RemoveParticle(i);
			}
		}

		Draw();
	}

	private void Emit()
	{
		int count = Particles.mNumParticles;
		Vector3 normal;
		Vector3 offset = ShapePoint(out normal);
		Particles.AddParticle(EmitterTransform.mGameObject.transform.position + offset);
		if (Particles.mNumParticles == count)
		{
			return;
		}

		int i = count;
		Particles.mVel[i] = EmitVelocity(normal);
		Particles.mForce[i] = Vector3.zero;
		if (Particles.mColor != null)
		{
			Particles.mColor[i] = Desc.EmitColor;
		}
		if (Particles.mLifetime != null)
		{
			Particles.mLifetime[i] = mDefaultLife;
		}
		if (Particles.mSize != null)
		{
			Particles.mSize[i] = mDefaultSize;
		}

		VFXEmitterDesc.VFXOp[] ops = Desc.EmitOps;
		for (int o = 0; o < ops.Length; o++)
		{
			VFXEmitterDesc.VFXOp op = ops[o];
			switch (op.mType)
			{
				case VFXEmitterDesc.VFXOpType.Size:
					SetSize(i, op.mArg0);
					break;
				case VFXEmitterDesc.VFXOpType.Color:
					if (Particles.mColor != null)
					{
						Particles.mColor[i] = new Color(op.mArg0, op.mArg1, op.mArg2, op.mArg3);
					}
					break;
				case VFXEmitterDesc.VFXOpType.Life:
					SetLife(i, op.mArg0);
					break;
				case VFXEmitterDesc.VFXOpType.Speed:
					Particles.mVel[i] = Particles.mVel[i].normalized * op.mArg0;
					break;
				case VFXEmitterDesc.VFXOpType.RandomOffset:
					Particles.mPos[i] += RandomVector(op.mArg0, op.mArg1, op.mArg2);
					break;
				case VFXEmitterDesc.VFXOpType.RandomLife:
					SetLife(i, Random.Range(op.mArg0, op.mArg1));
					break;
				case VFXEmitterDesc.VFXOpType.RandomSpeed:
					Particles.mVel[i] = Particles.mVel[i].normalized * Random.Range(op.mArg0, op.mArg1);
					break;
				case VFXEmitterDesc.VFXOpType.RandomVelocity:
					Particles.mVel[i] += RandomVector(op.mArg0, op.mArg1, op.mArg2);
					break;
				case VFXEmitterDesc.VFXOpType.RandomSize:
					SetSize(i, Random.Range(op.mArg0, op.mArg1));
					break;
				case VFXEmitterDesc.VFXOpType.RandomForce:
					Particles.mForce[i] = RandomVector(op.mArg0, op.mArg1, op.mArg2);
					break;
				default:
					break;
			}
		}
	}

	/// <summary>
	/// Moves a particle on by a frame; false when it has died.
	/// </summary>
	private bool UpdateParticle(int i, float dt, VFXAttractor attractors)
	{
		float lifetime = Lifetime(i);
		float t = lifetime > 0f ? Mathf.Clamp01(Particles.mLife[i] / lifetime) : 1f;

		VFXEmitterDesc.VFXOp[] ops = Desc.UpdateOps;
		for (int o = 0; o < ops.Length; o++)
		{
			VFXEmitterDesc.VFXOp op = ops[o];
			switch (op.mType)
			{
				case VFXEmitterDesc.VFXOpType.Size:
					SetSize(i, Mathf.Lerp(op.mArg0, op.mArg1, t));
					break;
				case VFXEmitterDesc.VFXOpType.Color:
					if (Particles.mColor != null)
					{
						Particles.mColor[i] = Color.Lerp(Desc.EmitColor, new Color(op.mArg0, op.mArg1, op.mArg2, op.mArg3), t);
					}
					break;
				case VFXEmitterDesc.VFXOpType.Life:
					SetLife(i, op.mArg0);
					break;
				case VFXEmitterDesc.VFXOpType.Speed:
					Particles.mVel[i] = Particles.mVel[i].normalized * op.mArg0;
					break;
				case VFXEmitterDesc.VFXOpType.RandomForce:
					Particles.mVel[i] += RandomVector(op.mArg0, op.mArg1, op.mArg2) * dt;
					break;
				case VFXEmitterDesc.VFXOpType.IncreaseSize:
					SetSize(i, Size(i) + op.mArg0 * dt);
					break;
				case VFXEmitterDesc.VFXOpType.DecreaseSize:
					SetSize(i, Mathf.Max(0f, Size(i) - op.mArg0 * dt));
					break;
				case VFXEmitterDesc.VFXOpType.Attractor:
					for (VFXAttractor a = attractors; a != null; a = a.mNext)
					{
						Vector3 pull = a.mPos - Particles.mPos[i];
						Particles.mVel[i] += pull * a.mStrength * dt;
						Particles.mVel[i] -= Particles.mVel[i] * Mathf.Clamp01(a.mDamping * dt);
					}
					break;
				case VFXEmitterDesc.VFXOpType.BlackHole:
					for (VFXAttractor a = attractors; a != null; a = a.mNext)
					{
						if ((a.mPos - Particles.mPos[i]).magnitude <= op.mArg0)
						{
							return false;
						}
					}
					break;
				default:
					break;
			}
		}

		Particles.mVel[i] += Particles.mForce[i] * dt;
		Particles.mPos[i] += Particles.mVel[i] * dt;
		Particles.mLife[i] += dt;
		return Particles.mLife[i] < Lifetime(i);
	}

	private void Draw()
	{
		bool stretched = Desc.VelStretch > 0f;
		mMesh.PrepareMesh(Particles.mNumParticles, stretched);
		for (int i = 0; i < Particles.mNumParticles; i++)
		{
			Color color = Particles.mColor != null ? Particles.mColor[i] : Desc.EmitColor;
			color.a *= Fade(i);
			if (stretched)
			{
				mMesh.AddStrechedBillBoardPolygon(Particles.mPos[i], Particles.mVel[i], Size(i), Desc.VelStretch, color);
			}
			else
			{
				mMesh.AddBillBoardPolygon(Particles.mPos[i], Size(i), color);
			}
		}
		mMesh.FinalizeMesh();
	}

	/// <summary>
	/// How visible a particle is by the fade operations: it fades in over its first seconds and out over its last.
	/// </summary>
	private float Fade(int i)
	{
		float fade = 1f;
		VFXEmitterDesc.VFXOp[] ops = Desc.UpdateOps;
		for (int o = 0; o < ops.Length; o++)
		{
			VFXEmitterDesc.VFXOp op = ops[o];
			if (op.mType == VFXEmitterDesc.VFXOpType.FadeIn && op.mArg0 > 0f)
			{
				fade *= Mathf.Clamp01(Particles.mLife[i] / op.mArg0);
			}
			else if (op.mType == VFXEmitterDesc.VFXOpType.FadeOut && op.mArg0 > 0f)
			{
				fade *= Mathf.Clamp01((Lifetime(i) - Particles.mLife[i]) / op.mArg0);
			}
		}
		return fade;
	}

	private float Lifetime(int i)
	{
		return Particles.mLifetime != null ? Particles.mLifetime[i] : mDefaultLife;
	}

	private void SetLife(int i, float life)
	{
		if (Particles.mLifetime != null)
		{
			Particles.mLifetime[i] = life;
		}
	}

	private float Size(int i)
	{
		return Particles.mSize != null ? Particles.mSize[i] : mDefaultSize;
	}

	private void SetSize(int i, float size)
	{
		if (Particles.mSize != null)
		{
			Particles.mSize[i] = size;
		}
	}

	/// <summary>
	/// A point of the emit shape, relative to the emitter, and the shape's outward direction there.
	/// </summary>
	private Vector3 ShapePoint(out Vector3 normal)
	{
		normal = RandomDirection(true);
		switch (Desc.EmitShape)
		{
			case VFXEmitterDesc.VFXEmitShape.Box:
				return RandomVector(Desc.EmitShapeArg0, Desc.EmitShapeArg1, Desc.EmitShapeArg2);
			case VFXEmitterDesc.VFXEmitShape.Circle:
				normal = RandomDirection(false);
				return normal * Random.Range(0f, Desc.EmitShapeArg0);
			case VFXEmitterDesc.VFXEmitShape.CircleSurface:
				normal = RandomDirection(false);
				return normal * Desc.EmitShapeArg0;
			case VFXEmitterDesc.VFXEmitShape.Sphere:
				return normal * Random.Range(0f, Desc.EmitShapeArg0);
			case VFXEmitterDesc.VFXEmitShape.SphereSurface:
				return normal * Desc.EmitShapeArg0;
			default:
				return Vector3.zero;
		}
	}

	/// <summary>
	/// The starting velocity of a particle emitted where the shape's outward direction is the given one.
	/// </summary>
	private Vector3 EmitVelocity(Vector3 normal)
	{
		Vector3 tangent = new Vector3(-normal.y, normal.x, 0f);
		switch (Desc.EmitVelocityType)
		{
			case VFXEmitterDesc.VFXEmitVelType.Random:
				return RandomDirection(true) * Desc.EmitVelArg0;
			case VFXEmitterDesc.VFXEmitVelType.RandomRange:
				return new Vector3(Random.Range(Desc.EmitVelArg0, Desc.EmitVelArg1), Random.Range(Desc.EmitVelArg2, Desc.EmitVelArg3),
					Random.Range(Desc.EmitVelArg4, Desc.EmitVelArg5));
			case VFXEmitterDesc.VFXEmitVelType.Normal:
				return normal * Desc.EmitVelArg0;
			case VFXEmitterDesc.VFXEmitVelType.InvNormal:
				return -normal * Desc.EmitVelArg0;
			case VFXEmitterDesc.VFXEmitVelType.Tangent:
				return tangent * Desc.EmitVelArg0;
			case VFXEmitterDesc.VFXEmitVelType.InvTangent:
				return -tangent * Desc.EmitVelArg0;
			default:
				return Vector3.zero;
		}
	}

	private static Vector3 RandomVector(float x, float y, float z)
	{
		return new Vector3(Random.Range(-x, x), Random.Range(-y, y), Random.Range(-z, z));
	}

	/// <summary>
	/// A random unit direction, in space or in the plane of the screen.
	/// </summary>
	private static Vector3 RandomDirection(bool space)
	{
		float angle = Random.Range(0f, Mathf.PI * 2f);
		if (!space)
		{
			return new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0f);
		}
		float z = Random.Range(-1f, 1f);
		float r = Mathf.Sqrt(1f - z * z);
		return new Vector3(r * Mathf.Cos(angle), r * Mathf.Sin(angle), z);
	}

	/// <summary>
	/// Removes the emitter's objects.
	/// </summary>
	public void Terminate()
	{
		Object.Destroy(EmitterTransform.mGameObject);
		Object.Destroy(mMesh.mGameObject);
	}
}
