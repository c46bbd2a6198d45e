// Stand-in for the vehicle physics package (CarDynamics, Skidmarks): centre of mass and handing axle settings to the wheels.
using UnityEngine;

/// <summary>
/// Copies centerOfMass onto the Rigidbody and each axle's steering, grip, camber and brake settings
/// onto its non-null wheels.
/// </summary>
public class CarDynamics : MonoBehaviour
{
    public Skidmarks skidmarks;
    // Local position of the centre of mass.
    public Vector3 centerOfMass;

    public void SetCenterOfMass()
    {
        Rigidbody body = GetComponent<Rigidbody>();
        if (body) body.centerOfMass = centerOfMass;
    }

    public void SetWheelsParams()
    {
        foreach (Axle axle in GetComponent<Axles>().all)
            foreach (Wheel w in axle.wheels)
            {
                if (w == null) continue;
                w.maxSteeringAngle = axle.maxSteeringAngle;
                w.sidewaysGripFactor = axle.sidewaysGripFactor;
                w.camber = axle.camber;
            }
    }

    public void SetBrakes()
    {
        foreach (Axle axle in GetComponent<Axles>().all)
            foreach (Wheel w in axle.wheels)
            {
                if (w == null) continue;
                w.brakeFrictionTorque = axle.brakeFrictionTorque;
                w.handbrakeFrictionTorque = axle.handbrakeFrictionTorque;
            }
    }
}

public class Skidmarks : MonoBehaviour
{
    public static Skidmarks instance;
    public bool canDrift;

    void Awake() { instance = this; }

    void OnDestroy() { if (instance == this) instance = null; }
}
