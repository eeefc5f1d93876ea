/*
 * Sways an object about its z axis as a damped spring driven by VFXWind. Start records the rest
 * angle, registers the position with the wind, and sets a random initial spin in the range -1 to
 * 1.
 */
using System;

using UnityEngine;

public class WindBehavior : MonoBehaviour
{
    float mOriginalRotation;
    float mRotation;
    float mAngularVelocity;
    float mForce;
    public bool mReverseDirection;
    public float mSpringK = 2.0f;
    public float mSpringDamp = 0.1f;

    void Start()
    {
        mOriginalRotation = transform.localRotation.eulerAngles.z;
        VFXWind.Instance.RegisterWindBehavior(transform.position);
        mAngularVelocity = UnityEngine.Random.Range(-0.5f, 0.5f) * 2.0f;
    }

    void Update()
    {
        float windForce = VFXWind.Instance.GetWindValue(transform.position.x);
        if (mReverseDirection)
            windForce *= -1.0f;

        // Wind pushes the angular velocity, with mReverseDirection flipping its sign. The spring
        // then pulls mRotation back toward 0 with stiffness mSpringK and damping mSpringDamp, and
        // the result is added to the rest z angle in degrees.
        mAngularVelocity += -windForce * Time.deltaTime;
        mRotation = mRotation + mAngularVelocity * Time.deltaTime;

        mForce = mSpringK * -mRotation - mSpringDamp * mAngularVelocity;
        mAngularVelocity += mForce * Time.deltaTime;

        Vector3 angles = transform.localRotation.eulerAngles;
        angles.z = mOriginalRotation + mRotation;

        Quaternion rot = new Quaternion();
        rot.eulerAngles = angles;
        transform.localRotation = rot;
    }
}
