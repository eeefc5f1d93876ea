using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Lazily created singleton. Initialize must run before any pool lookup, because it creates the
/// pool dictionary and the parent object.
/// </summary>
public class ParticleSystemManager
{
    public const int NO_ID = 9999;
    private const float k_MinParticleSystemAliveTime = 1f;

    private static ParticleSystemManager s_Instance;
    private Dictionary<string, List<ParticleSystem>> mParticleSystems;

    // the manager keeps track of all of the active particle systems using the concept of linked lists, so we don't
    // have to deal with all of the memory overhead and garbage collection that comes with using a more sophisticated
    // data structure like a C# List
    private ParticlePlayer mActivePlayers;
    private ParticlePlayer mInActivePlayers;

    private ParticleAttractor mActiveAttractors;
    private ParticleAttractor mInActiveAttractors;

    private Transform mParentObject;
    public bool ReadyToGuess = true;

    public static ParticleSystemManager Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new ParticleSystemManager();
            }

            return s_Instance;
        }
    }

    public void Initialize()
    {
        GameObject parentObject = new GameObject("Particles");
        mParentObject = parentObject.transform;

        mParticleSystems = new Dictionary<string, List<ParticleSystem>>();
    }

    /// <summary>
    /// Walks the active list once per frame. Finished players are unlinked and pushed onto the free
    /// list during the same pass.
    /// </summary>
    public void Update()
    {
        ParticlePlayer prev;
        prev = mActivePlayers;

        ParticlePlayer ptr = mActivePlayers;
        while (ptr != null)
        {
            ptr.mETime += Time.deltaTime;

            // start playing particle systems that have a delay
            if (ptr.mETime >= ptr.mDelay && ptr.mStarted == false)
            {
                ptr.mStarted = true;
                ptr.mParticleSystem.Play();
            }

            // check for dying particle systems
            // the logic in this if statement assumes that all particle systems will loop forever, thereby having a constant
            // particle count until they are stopped by the manager.
            if (ptr.mETime - ptr.mDelay >= k_MinParticleSystemAliveTime && ptr.mParticleSystem.particleCount == 0)
            {
                // stop and return the particle system back to the shared pool
                ptr.mParticleSystem.Stop();
                // The one-second grace after the delay gives a looping system time to emit before
                // a zero particle count counts as finished. With mDelay 0.5, nothing is removed
                // before mETime reaches 1.5.
                ReturnParticleSystem(ptr.mParticleSystem);
                // Cleared because the pooled system can now be handed to another player.
                ptr.mParticleSystem = null;

                // notify any waiting systems that the particle system completed its effect
                // this is how the 'wait for completion' feature is implemented
                if (ptr.mDelegate != null)
                {
                    // The callback runs before the player is unlinked, and is cleared so it fires
                    // only once.
                    ptr.mDelegate(ptr.mDelegateArg);
                    ptr.mDelegate = null;
                }

                // prev equals ptr only at the head, since prev starts at the head and otherwise
                // trails ptr by one node.
                if (prev == ptr)
                {
                    // mNext must be read before ReturnPlayer, which overwrites it with the
                    // free-list head.
                    mActivePlayers = ptr.mNext;
                    ReturnPlayer(ptr);

                    ptr = prev = mActivePlayers;
                }
                else
                {
                    // prev stays in place after a middle removal, so it still precedes the next
                    // node examined.
                    prev.mNext = ptr.mNext;
                    ReturnPlayer(ptr);

                    ptr = prev.mNext;
                }
            }
            else
            {
                // update delayed gravity wells
                if (ptr.mStarted)
                {
                    // Attractors are matched to players by mId with a linear search.
                    ParticleAttractor attractor = GetAttractor(ptr.mId);
                    if (attractor != null)
                    {
                        ApplyAttractor(ptr.mParticleSystem, attractor);

                        // we need to also check all child particle systems for the tail particle systems
                        ParticleSystem[] children = ptr.mParticleSystem.gameObject.GetComponentsInChildren<ParticleSystem>();
                        for (int j = 0; j < children.Length; j++)
                        {
                            ApplyAttractor(children[j], attractor);
                        }
                    }
                }

                prev = ptr;
                ptr = ptr.mNext;
            }
        }
    }

    private void ApplyAttractor(ParticleSystem emitter, ParticleAttractor attractor)
    {
        // Converts the attractor's position into the emitter's local space.
        Vector3 attractorToWorld = emitter.transform.InverseTransformPoint(attractor.mPos);
        int numParticles = emitter.particleCount;
        ParticleSystem.Particle[] p = new ParticleSystem.Particle[numParticles];
        emitter.GetParticles(p);

        for (int i = 0; i < numParticles; ++i) 
        {
            // calculate the normalized age of the particle
            float normalizedAge = (p[i].startLifetime - p[i].lifetime) / p[i].startLifetime;
            if(normalizedAge >= attractor.mDelay)
            {
                Vector3 direction = attractorToWorld - p[i].position;
                // With the defaults (delay 0.5, inverse 2, strength 1), a particle at age 0.5
                // moves all the way to the attractor, at age 0.75 it moves half the gap, and at
                // age 1 it does not move.
                p[i].position = p[i].position + direction * attractor.mStrength * (1f - (normalizedAge - attractor.mDelay) * attractor.mInvDelay);
            }
        }

        emitter.SetParticles(p, numParticles);
    }

    /// <summary>
    /// The pool is keyed by resource name. Returns null for a null or empty name, or when the
    /// resource is missing.
    /// </summary>
    private ParticleSystem GetParticleSystem(string name)
    {
        if(string.IsNullOrEmpty(name))
        {
            return null;
        }

        if (mParticleSystems.ContainsKey(name) == false)
        {
            mParticleSystems.Add(name, new List<ParticleSystem>());
        }

        // search the dictionary to see if a particle system already exists in the pool, return it if it's there
        List<ParticleSystem> ps = mParticleSystems[name];
        if (ps.Count > 0)
        {
            ParticleSystem toReturn = ps[0];
            ps.Remove(toReturn);

            return toReturn;
        }

        // To save on building a new string each time, we'll cache the string builder and grab it from there.
        System.Text.StringBuilder builder = StringUtils.GetStringBuilder();
        builder.Append("Game/FX/");
        builder.Append(name);

        // attempt to load the resource from the file system
        GameObject resource = Resources.Load<GameObject>(builder.ToString());
        if (resource != null)
        {
            GameObject newGo = GameObject.Instantiate(resource) as GameObject;
            newGo.transform.parent = mParentObject;
            // Resets the name to drop Instantiate's "(Clone)" suffix. ReturnParticleSystem uses
            // this name as the pool key.
            newGo.name = resource.name;

            // this is just a quick and dirty fix to get the particle system to layer correctly. 
            ParticleSystem rootParticleSystem = newGo.GetComponent<ParticleSystem>();
            // The root must have a ParticleSystem and a Renderer. The loop below includes the root
            // again, because GetComponentsInChildren also returns components on the object itself.
            rootParticleSystem.GetComponent<Renderer>().sortingLayerName = "TransparentUIFX";

            // check to see if there are any children particle systems too
            ParticleSystem[] childrenParticleSystem = newGo.GetComponentsInChildren<ParticleSystem>();
            for (int j = 0; j < childrenParticleSystem.Length; j++)
            {
                if(childrenParticleSystem[j].GetComponent<Renderer>() != null)
                {
                    childrenParticleSystem[j].GetComponent<Renderer>().sortingLayerName = "TransparentUIFX";
                }
            }

            return rootParticleSystem;
        }

        // in this case, the resource for the particle is not valid, or missing.
        return null;
    }

    /// <summary>
    /// The key exists only if this system came from GetParticleSystem and was not renamed.
    /// Otherwise the indexer throws KeyNotFoundException.
    /// </summary>
    private void ReturnParticleSystem(ParticleSystem particleSystem)
    {
        List<ParticleSystem> ps = mParticleSystems[particleSystem.name];
        ps.Add(particleSystem);
    }

    /// <summary>
    /// Allocates only when the free list is empty. A reused node keeps its previous field values.
    /// </summary>
    private ParticlePlayer GetInactivePlayer()
    {
        if (mInActivePlayers == null)
        {
            mInActivePlayers = new ParticlePlayer();
            mInActivePlayers.mNext = null;
        }

        ParticlePlayer pt = mInActivePlayers;
        mInActivePlayers = mInActivePlayers.mNext;

        return pt;
    }

    private void ReturnPlayer(ParticlePlayer player)
    {
        player.mNext = mInActivePlayers;
        mInActivePlayers = player;
    }

    private ParticleAttractor GetInactiveAttractor()
    {
        if (mInActiveAttractors == null)
        {
            mInActiveAttractors = new ParticleAttractor();
            mInActiveAttractors.mNext = null;
        }

        ParticleAttractor ptr = mInActiveAttractors;
        mInActiveAttractors = mInActiveAttractors.mNext;

        return ptr;
    }

    private void ReturnAttractor(ParticleAttractor attractor)
    {
        attractor.mNext = mInActiveAttractors;
        mInActiveAttractors = attractor;
    }

    private ParticleAttractor GetAttractor(int id)
    {
        ParticleAttractor ptr = mActiveAttractors;
        while (ptr != null)
        {
            if (ptr.mId == id)
            {
                return ptr;
            }

            ptr = ptr.mNext;
        }

        return null;
    }

    private class ParticlePlayer
    {
        public ParticleSystem mParticleSystem;
        public ParticleFinishedDelegate mDelegate;
        public float mETime;
        public float mDelay;
        public ParticlePlayer mNext;
        public int mId;
        public TileAction mDelegateArg;
        public bool mStarted;
    }

    private class ParticleAttractor
    {
        public int mId;
        public Vector3 mPos;
        public float mStrength = 1f;
        public float mDelay = 0.5f;
        /// <summary>
        /// Defaults to the reciprocal of mDelay (1 / 0.5). Nothing here recomputes it when mDelay
        /// changes.
        /// </summary>
        public float mInvDelay = 2f;
        public ParticleAttractor mNext;
    }
}
