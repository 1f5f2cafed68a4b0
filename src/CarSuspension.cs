/*
 * Tilts the chassis child to imitate suspension: a virtual mass on a damped spring is driven
 * opposite to the chassis's acceleration, measured in car-local space, and its displacement
 * becomes clamped pitch and roll. Velocity and acceleration come from finite differences of the
 * chassis position between LateUpdate calls. CarScript sets bodyShake on each nitro frame, and one
 * frame of sinusoidal force is added per request.
 */
using UnityEngine;

public class CarSuspension : MonoBehaviour
{
    public float spring = 20f;

    public float damping = 5f;

    public float pitchClamp = 0.8f;

    public float rollClamp = 2.5f;

    public float pitchRate = 1f;

    public float rollRate = 3f;

    public float virtualMass = 1f;

    private Vector3 virtualCenterOfMassPos = Vector3.zero;

    private Vector3 virtualCenterOfMassVelocity = Vector3.zero;

    /// <summary>
    /// Cleared after one LateUpdate, so a caller must set it every frame for continuous shaking.
    /// </summary>
    private bool bodyShake;

    public void EnableBodyShake()
    {
        this.bodyShake = true;
    }

    private GameObject chassis;

    private Vector3 oldMoveVelocity;

    private Vector3 oldPosition;

    private void Start()
    {
        this.virtualCenterOfMassPos = Vector3.zero;
        this.virtualCenterOfMassVelocity = Vector3.zero;
        this.oldMoveVelocity = Vector3.zero;
        this.oldPosition = Vector3.zero;
        // Only the last child tagged CarParts_Chassis found is kept; without one, LateUpdate does
        // nothing.
        foreach (Transform transform in base.GetComponentsInChildren<Transform>())
        {
            GameObject gameObject = transform.gameObject;
            switch (gameObject.tag)
            {
                case "CarParts_Chassis":
                    {
                        this.chassis = gameObject;
                        break;
                    }
            }
        }
    }

    private void LateUpdate()
    {
        Vector3 chassisVelocity = Vector3.zero;
        if (this.chassis == null)
        {
            return;
        }
        Vector3 position = this.chassis.transform.position;
        if (Time.deltaTime != 0f)
        {
            chassisVelocity = (position - this.oldPosition) / Time.deltaTime;
        }
        Vector3 shakeForce = Vector3.zero;
        if (this.bodyShake)
        {
            // The x and z axes use different frequencies (1.1 and 1.3 times the phase), so the
            // shake doesn't move along a fixed diagonal.
            float shakePhase = Time.time * 50f;
            float shakeAmplitude = 300f;
            shakeForce.x = Mathf.Sin(shakePhase * 1.1f) * shakeAmplitude;
            shakeForce.y = 0f;
            shakeForce.z = Mathf.Sin(shakePhase * 1.3f) * shakeAmplitude;
            this.bodyShake = false;
        }
        float deltaTime = Time.deltaTime;
        Vector3 chassisAcceleration = Vector3.zero;
        if (deltaTime != 0f)
        {
            chassisAcceleration = (chassisVelocity - this.oldMoveVelocity) / deltaTime;
        }
        Vector3 localAcceleration = Quaternion.Inverse(base.transform.rotation) * chassisAcceleration;
        Vector3 springForce = -this.spring * this.virtualCenterOfMassPos - this.damping * this.virtualCenterOfMassVelocity;
        Vector3 virtualAcceleration = (springForce + shakeForce) / this.virtualMass;
        // Subtracting the local acceleration makes the mass lag behind the car: braking moves it
        // forward, which pitches the chassis forward.
        this.virtualCenterOfMassVelocity += (virtualAcceleration - localAcceleration) * deltaTime;
        // Velocity and displacement are each capped at magnitude 10, so a single large
        // acceleration spike cannot grow the state without bound.
        this.virtualCenterOfMassVelocity = Vector3.ClampMagnitude(this.virtualCenterOfMassVelocity, 10f);
        this.virtualCenterOfMassPos += this.virtualCenterOfMassVelocity * deltaTime;
        this.virtualCenterOfMassPos = Vector3.ClampMagnitude(this.virtualCenterOfMassPos, 10f);
        if (this.chassis != null)
        {
            // Forward displacement becomes pitch and sideways displacement becomes negative roll,
            // in degrees, then clamped. For example, z 0.5 with pitchRate 1 gives 0.5 degrees,
            // under the 0.8 limit.
            Vector3 euler = new Vector3(this.virtualCenterOfMassPos.z * this.pitchRate, 0f, -this.virtualCenterOfMassPos.x * this.rollRate);
            euler.x = Mathf.Clamp(euler.x, -this.pitchClamp, this.pitchClamp);
            euler.z = Mathf.Clamp(euler.z, -this.rollClamp, this.rollClamp);
            this.chassis.transform.localRotation = Quaternion.Euler(euler);
        }
        this.oldMoveVelocity = chassisVelocity;
        this.oldPosition = position;
    }
}
