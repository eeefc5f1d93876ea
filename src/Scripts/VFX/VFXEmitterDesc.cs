/*
 * A serializable asset describes one emitter: its material, emit space, lifetime, rate, burst
 * count, shape and velocity arguments, colour, blend type, and two op lists held in mEmitOps and
 * mUpdateOps. Copy overwrites every serialized field from another description and gives this one
 * its own new op objects. CalculateMaxParticleCountAndFieldMask scans both op lists to derive a
 * particle capacity and a bitmask of VFXParticleContainer.ParticleFields. Those two results are
 * private and not serialized, so they read zero on a fresh or copied instance. That method must
 * run after the ops, rate and burst count are final and before MaxNumParticles or
 * ParticleFieldMask are read.
 */
using System;

using UnityEngine;

[Serializable]
public class VFXEmitterDesc : ScriptableObject
{
    public enum VFXBlendType
    {
        Blend = 0,
        Additive,
    }

    public enum VFXEmitterType
    {
        Particles = 10,
        Emitters = 20
    }

    public enum VFXEmitVelType
    {
        Zero = 10,
        Random = 20,
        RandomRange = 30,
        Normal = 40,
        InvNormal = 50,
        Tangent = 60,
        InvTangent = 70
    }

    public enum VFXEmitShape
    {
        Point = 10,
        Box = 20,
        Circle = 40,
        CircleSurface = 50,
        Sphere = 60,
        SphereSurface = 70
    }

    /// <summary>
    /// Unity stores serialized enum fields by their numeric value, so changing these explicit
    /// numbers changes how existing assets load; the gaps leave room between groups.
    /// </summary>
    public enum VFXOpType
    {
        Size = 10,
        Color = 20,
        Life = 30,
        Speed = 40,
        RandomOffset = 110,
        RandomLife = 120,
        RandomSpeed = 130,
        RandomVelocity = 140,
        RandomSize = 150,
        RandomForce = 160,
        IncreaseSize = 210,
        DecreaseSize = 220,
        Attractor = 310,
        BlackHole = 320,
        FadeIn = 560,
        FadeOut = 570
    }

    /// <summary>
    /// A generic op record where mType selects the operation and mArg0 to mArg5 hold its
    /// parameters; in this file only Life (mArg0) and RandomLife (mArg1) have an argument read,
    /// both as lifetime candidates.
    /// </summary>
    [Serializable]
    public class VFXOp
    {
        [SerializeField]
        public float mArg0;
        [SerializeField]
        public float mArg1;
        [SerializeField]
        public float mArg2;
        [SerializeField]
        public float mArg3;
        [SerializeField]
        public float mArg4;
        [SerializeField]
        public float mArg5;
        /// <summary>
        /// Newly created ops, including ones added in the inspector, start as RandomLife.
        /// </summary>
        [SerializeField]
        public VFXOpType mType = VFXOpType.RandomLife;
    }

    [SerializeField]
    string mMaterialName;
    [SerializeField]
    VFXSpace mEmitSpace = VFXSpace.World;
    [SerializeField]
    float mLifetime = -1.0f;				// -1 for infinite lifetime
    [SerializeField]
    VFXEmitterType mEmitType = VFXEmitterType.Particles;
    [SerializeField]
    float mEmitRate;
    [SerializeField]
    float mVelStretch;
    [SerializeField]
    VFXOp[] mEmitOps;
    [SerializeField]
    VFXOp[] mUpdateOps;
    [SerializeField]
    int mBurstParticleCount;
    [SerializeField]
    VFXEmitShape mEmitShape = VFXEmitShape.Point;
    [SerializeField]
    float mEmitShapeArg0;
    [SerializeField]
    float mEmitShapeArg1;
    [SerializeField]
    float mEmitShapeArg2;
    [SerializeField]
    VFXEmitVelType mEmitVelType = VFXEmitVelType.Zero;
    [SerializeField]
    float mEmitVelArg0;
    [SerializeField]
    float mEmitVelArg1;
    [SerializeField]
    float mEmitVelArg2;
    [SerializeField]
    float mEmitVelArg3;
    [SerializeField]
    float mEmitVelArg4;
    [SerializeField]
    float mEmitVelArg5;
    [SerializeField]
    Color mEmitColor = Color.white;
    [SerializeField]
    VFXBlendType mBlendType;

    /// <summary>
    /// Derived values with no SerializeField; they are written only by
    /// CalculateMaxParticleCountAndFieldMask and are exposed read-only below.
    /// </summary>
    private int mMaxNumParticles;
    private int mParticleFieldMask;

    public string MaterialName
    {
        get { return mMaterialName; }
        set { mMaterialName = value; }
    }

    public VFXSpace EmitSpace
    {
        get { return mEmitSpace; }
        set { mEmitSpace = value; }
    }

    public VFXEmitterType EmitType
    {
        get { return mEmitType; }
        set { mEmitType = value; }
    }

    public VFXEmitShape EmitShape
    {
        get { return mEmitShape; }
        set { mEmitShape = value; }
    }

    public VFXEmitVelType EmitVelocityType
    {
        get { return mEmitVelType; }
        set { mEmitVelType = value; }
    }

    public Color EmitColor
    {
        get { return mEmitColor; }
        set { mEmitColor = value; }
    }

    public float LifeTime
    {
        get { return mLifetime; }
        set { mLifetime = value; }
    }

    public float EmitRate
    {
        get { return mEmitRate; }
        set { mEmitRate = value; }
    }

    public float VelStretch
    {
        get { return mVelStretch; }
        set { mVelStretch = value; }
    }

    public VFXOp[] EmitOps
    {
        get { return mEmitOps; }
        set { mEmitOps = value; }
    }

    public VFXOp[] UpdateOps
    {
        get { return mUpdateOps; }
        set { mUpdateOps = value; }
    }

    public int BurstParticleCount
    {
        get { return mBurstParticleCount; }
        set { mBurstParticleCount = value; }
    }

    public float EmitShapeArg0
    {
        get { return mEmitShapeArg0; }
        set { mEmitShapeArg0 = value; }
    }

    public float EmitShapeArg1
    {
        get { return mEmitShapeArg1; }
        set { mEmitShapeArg1 = value; }
    }

    public float EmitShapeArg2
    {
        get { return mEmitShapeArg2; }
        set { mEmitShapeArg2 = value; }
    }

    public float EmitVelArg0
    {
        get { return mEmitVelArg0; }
        set { mEmitVelArg0 = value; }
    }

    public float EmitVelArg1
    {
        get { return mEmitVelArg1; }
        set { mEmitVelArg1 = value; }
    }

    public float EmitVelArg2
    {
        get { return mEmitVelArg2; }
        set { mEmitVelArg2 = value; }
    }

    public float EmitVelArg3
    {
        get { return mEmitVelArg3; }
        set { mEmitVelArg3 = value; }
    }

    public float EmitVelArg4
    {
        get { return mEmitVelArg4; }
        set { mEmitVelArg4 = value; }
    }

    public float EmitVelArg5
    {
        get { return mEmitVelArg5; }
        set { mEmitVelArg5 = value; }
    }

    public int MaxNumParticles
    {
        get { return mMaxNumParticles; }
    }

    public int ParticleFieldMask
    {
        get { return mParticleFieldMask; }
    }

    public VFXBlendType BlendType
    {
        get { return mBlendType; }
        set { mBlendType = value; }
    }

    /// <summary>
    /// source.mMaterialName and both source op arrays must be non-null, because Clone and CloneOps
    /// dereference them; the derived capacity and mask are not copied.
    /// </summary>
    public void Copy(VFXEmitterDesc source)
    {
        mMaterialName = source.mMaterialName.Clone() as String;
        mEmitSpace = source.mEmitSpace;
        mLifetime = source.mLifetime;
        mEmitRate = source.mEmitRate;
        mVelStretch = source.mVelStretch;
        mEmitOps = CloneOps(source.mEmitOps);
        mUpdateOps = CloneOps(source.mUpdateOps);
        mEmitType = source.mEmitType;
        mBurstParticleCount = source.mBurstParticleCount;

        mEmitShape = source.mEmitShape;
        mEmitShapeArg0 = source.EmitShapeArg0;
        mEmitShapeArg1 = source.EmitShapeArg1;
        mEmitShapeArg2 = source.EmitShapeArg2;

        mEmitVelType = source.mEmitVelType;
        mEmitVelArg0 = source.mEmitVelArg0;
        mEmitVelArg1 = source.mEmitVelArg1;
        mEmitVelArg2 = source.mEmitVelArg2;
        mEmitVelArg3 = source.mEmitVelArg3;
        mEmitVelArg4 = source.mEmitVelArg4;
        mEmitVelArg5 = source.mEmitVelArg5;

        mEmitColor = source.mEmitColor;
        mBlendType = source.mBlendType;
    }

    /// <summary>
    /// Each non-null op becomes a new VFXOp with the same type and six arguments, so editing one
    /// description's ops later leaves the other's unchanged; null entries stay null, but a null
    /// array throws.
    /// </summary>
    private static VFXOp[] CloneOps(VFXOp[] ops)
    {
        VFXOp[] result = new VFXOp[ops.Length];
        for (int i = 0; i < ops.Length; ++i)
        {
            VFXOp op = ops[i];
            result[i] = op == null ? null : new VFXOp
            {
                mArg0 = op.mArg0,
                mArg1 = op.mArg1,
                mArg2 = op.mArg2,
                mArg3 = op.mArg3,
                mArg4 = op.mArg4,
                mArg5 = op.mArg5,
                mType = op.mType
            };
        }
        return result;
    }

    /// <summary>
    /// Every op entry must be non-null here because op.mType is read directly; the mask is rebuilt
    /// from zero on each call.
    /// </summary>
    public void CalculateMaxParticleCountAndFieldMask()
    {
        // max lifetime is based on Life and RandomLife ops
        float maxLifeTime = 0.0f;
        mParticleFieldMask = 0;

        // Pass 0 walks mEmitOps and pass 1 walks mUpdateOps; Size, Color and Life set their field
        // bit only in pass 1, while the other bit-setting ops set it in either pass.
        for (int iop = 0; iop < 2; ++iop)
        {
            VFXOp[] ops = mEmitOps;
            if (iop == 1)
                ops = mUpdateOps;

            for (int i = 0; i < ops.Length; ++i)
            {
                VFXOp op = ops[i];
                switch (op.mType)
                {
                    case VFXOpType.Size:
                        if (iop == 1)
                            mParticleFieldMask |= (int)VFXParticleContainer.ParticleFields.Size;
                        break;

                    case VFXOpType.Color:
                        // no need to check emit ops, defaults are all white
                        if (iop == 1)
                            mParticleFieldMask |= (int)VFXParticleContainer.ParticleFields.Color;
                        break;

                    // Life contributes mArg0 to the longest lifetime from either list, but needs
                    // per-particle lifetime storage only as an update op.
                    case VFXOpType.Life:
                        maxLifeTime = Mathf.Max(maxLifeTime, op.mArg0);
                        if (iop == 1)
                            mParticleFieldMask |= (int)VFXParticleContainer.ParticleFields.LifeTime;

                        break;

                    // This case and the other empty cases below add no field bit and do not change
                    // the lifetime estimate.
                    case VFXOpType.Speed:
                        break;

                    case VFXOpType.RandomOffset:
                        break;

                    // RandomLife contributes mArg1 and always needs the LifeTime array, because
                    // each particle then has its own value.
                    case VFXOpType.RandomLife:
                        maxLifeTime = Mathf.Max(maxLifeTime, op.mArg1);
                        // need to update lifetime info
                        mParticleFieldMask |= (int)VFXParticleContainer.ParticleFields.LifeTime;
                        break;

                    case VFXOpType.RandomSpeed:
                        break;

                    case VFXOpType.RandomVelocity:
                        break;

                    // RandomSize, IncreaseSize and DecreaseSize need the per-particle size array
                    // whichever list they are in.
                    case VFXOpType.RandomSize:
                        mParticleFieldMask |= (int)VFXParticleContainer.ParticleFields.Size;
                        break;

                    case VFXOpType.RandomForce:
                        break;

                    case VFXOpType.IncreaseSize:
                        mParticleFieldMask |= (int)VFXParticleContainer.ParticleFields.Size;
                        break;

                    case VFXOpType.DecreaseSize:
                        mParticleFieldMask |= (int)VFXParticleContainer.ParticleFields.Size;
                        break;

                    case VFXOpType.Attractor:
                        break;

                    case VFXOpType.BlackHole:
                        break;

                    // FadeIn and FadeOut need per-particle colour from either list, unlike the
                    // plain Color op.
                    case VFXOpType.FadeIn:
                        mParticleFieldMask |= (int)VFXParticleContainer.ParticleFields.Color;
                        break;

                    case VFXOpType.FadeOut:
                        mParticleFieldMask |= (int)VFXParticleContainer.ParticleFields.Color;
                        break;

                    default:
                        break;
                }
            }
        }

        // Particles that carry their own emitters need the container's emitter array.
        if (mEmitType == VFXEmitterType.Emitters)
            mParticleFieldMask |= (int)VFXParticleContainer.ParticleFields.Emitters;

        // The count adds the burst to the particles the steady rate can keep alive; the 0.1 margin
        // and the +1 cover the truncating int cast. Example: burst 10, longest life 2, rate 5
        // gives 10 + (int)(2.1 * 5 + 1) = 10 + 11 = 21. With no Life or RandomLife op the life is
        // 0, so rate 5 gives burst + 1.
        mMaxNumParticles = mBurstParticleCount + (int)((maxLifeTime + 0.1f) * mEmitRate + 1);
    }
}
