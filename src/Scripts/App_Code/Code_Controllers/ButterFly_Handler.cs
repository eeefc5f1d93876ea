/*
 * Destroys its own game object 33.3 seconds after its first Update.
 */
using UnityEngine;
using System.Collections;

public class ButterFly_Handler : MonoBehaviour 
{
 
    IEnumerator KillOnAnimationEnd()
    {
        yield return new WaitForSeconds(33.3f);
        Destroy(gameObject);
    }

    void Update()
    {
        // A new coroutine starts on every frame, and the earliest one to finish destroys the
        // object.
        StartCoroutine(KillOnAnimationEnd());
    }
}
