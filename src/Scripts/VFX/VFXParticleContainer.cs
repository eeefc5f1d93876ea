/*
 * Stores particles as parallel arrays sized once by Initialize. Position, velocity, force and life
 * arrays are always allocated, while the colour, lifetime, size and emitter arrays exist only when
 * their ParticleFields bit is in the mask. Live particles occupy indices 0 to mNumParticles-1, and
 * mLastParticle stays equal to mNumParticles-1. AddParticle appends at the end, and RemoveParticle
 * fills the gap by moving the last particle into it, so order is not kept.
 */
using UnityEngine;

public class VFXParticleContainer
{
    /// <summary>
    /// Distinct bits combined with OR; each bit switches one optional array on.
    /// </summary>
    public enum ParticleFields
    {
        Color = 0x1,
        LifeTime = 0x2,
        Size = 0x4,
        Emitters = 0x8
    }

    public Vector3[] mPos;
    public Vector3[] mVel;
    public Vector3[] mForce;
    public Color[] mColor;
    public float[] mLife;
    public float[] mLifetime;
    public float[] mSize;
    public VFXEmitter[] mEmitters;
    public int mNumParticles;
    public int mLastParticle;			// index into the last particle
    public int mFieldMask;

    public void Initialize(int maxNumParticles, int fieldMask)
    {
        mFieldMask = fieldMask;
        mNumParticles = 0;
        mLastParticle = -1;

        mPos = new Vector3[maxNumParticles];
        mLife = new float[maxNumParticles];
        mVel = new Vector3[maxNumParticles];
        mForce = new Vector3[maxNumParticles];
        if ((fieldMask & (int)ParticleFields.Color) != 0)
            mColor = new Color[maxNumParticles];
        else
            mColor = null;

        if ((fieldMask & (int)ParticleFields.LifeTime) != 0)
            mLifetime = new float[maxNumParticles];
        else
            mLifetime = null;

        if ((fieldMask & (int)ParticleFields.Size) != 0)
            mSize = new float[maxNumParticles];
        else
            mSize = null;

        if ((fieldMask & (int)ParticleFields.Emitters) != 0)
            mEmitters = new VFXEmitter[maxNumParticles];
        else
            mEmitters = null;
    }

    /// <summary>
    /// There is no bounds check. Example: with 5 particles (last index 4), removing index 1 moves
    /// particle 4 into slot 1 and leaves count 4 and last index 3; removing the last index only
    /// shrinks the range.
    /// </summary>
    public void RemoveParticle(int index)
    {
        if (index < mLastParticle)
        {
            // replace ith particle with the last one
            mPos[index] = mPos[mLastParticle];
            mLife[index] = mLife[mLastParticle];
            mVel[index] = mVel[mLastParticle];
            mForce[index] = mForce[mLastParticle];

            if ((mFieldMask & (int)ParticleFields.Color) != 0)
                mColor[index] = mColor[mLastParticle];

            if ((mFieldMask & (int)ParticleFields.LifeTime) != 0)
                mLifetime[index] = mLifetime[mLastParticle];

            if ((mFieldMask & (int)ParticleFields.Size) != 0)
                mSize[index] = mSize[mLastParticle];

            if ((mFieldMask & (int)ParticleFields.Emitters) != 0)
                mEmitters[index] = mEmitters[mLastParticle];
        }
        --mLastParticle;
        --mNumParticles;
    }

    /// <summary>
    /// A full container drops the particle silently. Only position and life are reset, so velocity,
    /// force and optional fields in a reused slot keep stale values until the caller sets them.
    /// </summary>
    public void AddParticle(Vector3 pos)
    {
        if (mPos.Length <= mNumParticles ||
            mLife.Length <= mNumParticles)
            return;

        mPos[mNumParticles] = pos;
        mLife[mNumParticles] = 0.0f;

        ++mNumParticles;
        ++mLastParticle;
    }
}
