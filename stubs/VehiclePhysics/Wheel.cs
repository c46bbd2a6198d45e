// Stand-in for the vehicle physics package (Wheel): ground contact by a ray down, and the settings CarDynamics gives it; no tire model.
using UnityEngine;

public class Wheel : MonoBehaviour
{
    public float radius = 0.34f;
    public float suspensionTravel = 0.2f;
    // The wheel's local height as built; clearance tuning offsets from it.
    public float defaultClearance;
    public bool onGroundDown;
    public bool tirePuncture;
    // While set the wheel keeps its last state.
    public bool disablePhysics;

    public float maxSteeringAngle;
    public float sidewaysGripFactor = 1f;
    public float camber;
    public float brakeFrictionTorque;
    public float handbrakeFrictionTorque;

    void Awake()
    {
        defaultClearance = transform.localPosition.y;
    }

    void FixedUpdate()
    {
        if (disablePhysics) return;
        // The car's own colliders are moved out of the ray's layers while it is cast.
        Collider[] own = transform.root.GetComponentsInChildren<Collider>();
        int[] layers = new int[own.Length];
        for (int i = 0; i < own.Length; i++) { layers[i] = own[i].gameObject.layer; own[i].gameObject.layer = 2; }
        float reach = tirePuncture ? radius * 0.5f + suspensionTravel : radius + suspensionTravel;
        onGroundDown = Physics.Raycast(transform.position, -transform.up, reach);
        for (int i = 0; i < own.Length; i++) own[i].gameObject.layer = layers[i];
    }
}
