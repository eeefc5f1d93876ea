/*
 * A lazily created singleton simulates occasional wind gusts that sweep across the x range of
 * every registered position. Update, called once per frame, raises a percent chance until a gust
 * starts, then moves the gust front from 0 to 1 at a random speed. GetWindValue turns an x
 * position into a force that is full near the front and falls off with squared distance from it.
 * Initialize scales the strength and how quickly the chance grows.
 */
using System;

using UnityEngine;

public class VFXWind
{
    const float kMinWindSpeed = 0.5f;
    const float kMaxWindSpeed = 2.0f;
    const float kMinWindStrength = 0.1f;
    const float kMaxWindStrength = 1.0f;
    const float kWindFalloff = 0.01f;

    static VFXWind s_Instance;
    float mWindMinPos = 999999.0f;
    float mWindMaxPos = -999999.0f;
    float mWindInvRange = 1.0f;
    float mWindProbability = 0.0f;
    float mWindProbabilityIncrease = 10.0f;
    float mWindPos;
    float mWindSpeed = 0.1f;
    float mWindStrengthModifier = 1.0f;
    float mWindStrength = 1.0f;
    bool mWindActive = false;

    public static VFXWind Instance
    {
        get
        {
            if (s_Instance == null)
                s_Instance = new VFXWind();
            return s_Instance;
        }
    }

    public bool Initialize(float frequency, float strength)
    {

        mWindStrengthModifier = strength;
        // With frequency 1, the chance rises by 10 percentage points per second while no gust is
        // active.
        mWindProbabilityIncrease = 10.0f * frequency;
        return true;
    }

   public void RegisterWindBehavior(Vector3 pos)
    {
        if (pos.x < mWindMinPos)
            mWindMinPos = pos.x;
        if (pos.x > mWindMaxPos)
            mWindMaxPos = pos.x;

        // The range only widens; while it is 1 or less, mWindInvRange keeps its previous value,
        // starting at 1.
        float range = mWindMaxPos - mWindMinPos;
        if (range > 1.0f)
            mWindInvRange = 1.0f / range;
    }

    public void Shutdown()
    {
    }

    public void Update()
    {
        float dt = Time.deltaTime;

        if (!mWindActive)
        {
            mWindProbability += dt * mWindProbabilityIncrease;

            if (UnityEngine.Random.value * 100.0f < mWindProbability)
            {
                mWindPos = 0.0f;
                mWindSpeed = UnityEngine.Random.Range(kMinWindSpeed, kMaxWindSpeed);
                mWindStrength = UnityEngine.Random.Range(kMinWindStrength, kMaxWindStrength);
                // After a gust starts, the chance restarts at 1 percent rather than 0.
                mWindProbability = 1.0f;
                mWindActive = true;
            }
        }
        else
        {
            mWindPos += mWindSpeed * dt;
            if (mWindPos > 1.0f)
                mWindActive = false;
        }
    }

    public float GetWindValue(float xPos)
    {
        // x is mapped into the 0 to 1 range of registered positions, and its squared distance from
        // the front sets the falloff. Example: a distance of 0.2 squares to 0.04, which is over
        // 0.01, giving a factor of 0.25; within 0.1 of the front the full strength applies.
        if (mWindActive)
        {
            // determin pos in terms of wind max and min range
            xPos = (xPos - mWindMinPos) * mWindInvRange;

            // find distnace from wind in 0..1 range
            float dist = xPos - mWindPos;
            dist *= dist;

            // different equations depending if we are before or after the wind gust front
            if (dist > kWindFalloff)
                return mWindStrength * (Mathf.Min(1.0f, kWindFalloff / dist)) * mWindStrengthModifier;
            else
                return mWindStrength * mWindStrengthModifier;
        }
        else
            return 0.0f;
    }
}
