/*
 * Runs delayed callbacks: For adds a Timer to a static list, and Update, called once per frame,
 * advances each timer by Time.deltaTime. A timer calls its action once when its elapsed time
 * reaches WaitTime and is then dropped from the list. Paused timers stay listed without counting,
 * and Reset or Initialize clears every pending timer.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Wait
{
    public static List<Timer> mTimers = new List<Timer>();
    public static void Initialize()
    {
        mTimers = new List<Timer>();
    }

    public static void Update()
    {
        float time = Time.deltaTime;
        for (int i = 0; i < mTimers.Count; ++i)
        {
            // Null entries are dropped along with finished timers.
            if (mTimers[i] == null || mTimers[i].Evaluate(time))
            {
                mTimers.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// The returned Timer can be passed to Pause, Resume or Remove.
    /// </summary>
    public static Timer For(float time, System.Action action)
    {
        Timer t = new Timer(time, action);
        mTimers.Add(t);
        return t;
    }

    public static void Reset()
    {
        mTimers.Clear();
    }

    /// <summary>
    /// Compares references and removes only the first match.
    /// </summary>
    public static void Remove(Timer t)
    {
        for (int i = 0; i < mTimers.Count; ++i)
        {
            if (t == mTimers[i])
            {
                mTimers.RemoveAt(i);
                return;
            }
        }
    }
}


public class Timer
{
    public Timer(float time, System.Action end)
    {
        WaitTime = time;
        OnComplete = end;
        Elapsed = 0;
        Active = true;
    }

    /// <summary>
    /// Returns true only on the call that fires OnComplete, which tells Wait.Update to remove it.
    /// Time added in Pause is lost.
    /// </summary>
    public bool Evaluate(float deltaTime)
    {
        if (!Active)
            return false;

        Elapsed += deltaTime;

        if (Elapsed >= WaitTime)
        {
            OnComplete();
            return true;
        }
        return false;
    }
    public void Pause()
    {
        Active = false;
    }
    public void Resume()
    {
        Active = true;
    }

    public float WaitTime;
    public Action OnComplete;
    public float Elapsed;
    public bool Active;

}
