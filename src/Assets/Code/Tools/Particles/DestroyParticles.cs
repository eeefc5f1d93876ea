/*
 * Destroys the target object, or this object when none is set, 0.02 seconds before the particle
 * system's duration ends.
 */
using UnityEngine;

public class DestroyParticles : MonoBehaviour
{
    public GameObject Obj;
    // Use this for initialization
    void Start()
    {
        if (Obj == null)
        {
            Obj = this.gameObject;
        }
        Destroy(Obj, this.GetComponent<ParticleSystem>().duration - 0.02f);

    }

}
