/*
 * Outlines tutorial lines with particle edges. Initialize spawns one "EdgeEffect" child per Line,
 * turned to the line's angle and placed at its centre. If a duration is given, End runs after it:
 * End zeroes every emitter's rate, then destroys the object 1.5 seconds later so existing
 * particles can fade.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialOutlineEffect : MonoBehaviour
{
    private List<GameObject> particles = new List<GameObject>();

    // Use this for initialization
    private void Start() {
        // Children are placed by localPosition, so with the parent at the origin their line
        // centres act as world positions.
        gameObject.transform.position = Vector3.zero;
    }

    // Update is called once per frame
    private void Update() {
    }

    public void Initialize(List<Line> lines, float duration) {
        for (int i = 0; i < lines.Count; ++i) {
            GameObject go = ResourceManager.Create("EdgeEffect");
            go.transform.SetParent(gameObject.transform);
            go.transform.localEulerAngles = new Vector3(0.0f, 0.0f, lines[i].Angle);
            go.transform.localPosition = lines[i].Center;

            ParticleSystem ps = go.GetComponent<ParticleSystem>();

            particles.Add(go);

            // startRotation3D takes radians while localEulerAngles takes degrees, so a 90 degree
            // line gives about 1.571 here.
            ps.startRotation3D = new Vector3(0.0f, 0.0f, lines[i].Angle * Mathf.Deg2Rad);
        }

        // A duration of 0.01 or less schedules nothing, so the caller must call End itself.
        if (duration > 0.01f) {
            Wait.For(duration, End);
        }
    }

    public void End() {
        for (int i = 0; i < particles.Count; ++i) {
            ParticleSystem ps = particles[i].GetComponent<ParticleSystem>();

            ParticleSystem.EmissionModule em = ps.emission;
            em.rate = new ParticleSystem.MinMaxCurve(0.0f);
        }

        Wait.For(1.5f, Terminate);
    }

    public void Terminate() {
        Destroy(gameObject);
    }
}
