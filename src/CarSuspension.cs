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
        foreach (Transform transform in base.GetComponentsInChildren<Transform>())
        {
            GameObject gameObject = transform.gameObject;
            string tag;
            switch ((tag = gameObject.tag))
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
        Vector3 vector = Vector3.zero;
        if (this.chassis == null)
        {
            return;
        }
        Vector3 position = this.chassis.transform.position;
        if (Time.deltaTime != 0f)
        {
            vector = (position - this.oldPosition) / Time.deltaTime;
        }
        Vector3 a = Vector3.zero;
        if (this.bodyShake)
        {
            float num = Time.time * 50f;
            float num2 = 300f;
            a.x = Mathf.Sin(num * 1.1f) * num2;
            a.y = 0f;
            a.z = Mathf.Sin(num * 1.3f) * num2;
            this.bodyShake = false;
        }
        float deltaTime = Time.deltaTime;
        Vector3 vector2 = Vector3.zero;
        if (deltaTime != 0f)
        {
            vector2 = (vector - this.oldMoveVelocity) / deltaTime;
        }
        Vector3 vector3 = Quaternion.Inverse(base.transform.rotation) * vector2;
        Vector3 a2 = -this.spring * this.virtualCenterOfMassPos - this.damping * this.virtualCenterOfMassVelocity;
        Vector3 vector4 = (a2 + a) / this.virtualMass;
        this.virtualCenterOfMassVelocity += (vector4 - vector3) * deltaTime;
        this.virtualCenterOfMassVelocity = Vector3.ClampMagnitude(this.virtualCenterOfMassVelocity, 10f);
        this.virtualCenterOfMassPos += this.virtualCenterOfMassVelocity * deltaTime;
        this.virtualCenterOfMassPos = Vector3.ClampMagnitude(this.virtualCenterOfMassPos, 10f);
        if (this.chassis != null)
        {
            Vector3 euler = new Vector3(this.virtualCenterOfMassPos.z * this.pitchRate, 0f, -this.virtualCenterOfMassPos.x * this.rollRate);
            euler.x = Mathf.Clamp(euler.x, -this.pitchClamp, this.pitchClamp);
            euler.z = Mathf.Clamp(euler.z, -this.rollClamp, this.rollClamp);
            this.chassis.transform.localRotation = Quaternion.Euler(euler);
        }
        this.oldMoveVelocity = vector;
        this.oldPosition = position;
    }
}
