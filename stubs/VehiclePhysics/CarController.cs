// Stand-in for the vehicle physics package (CarController): reads the driver's input each frame into throttle, brake, steering and gear; no tire physics.
using UnityEngine;

public abstract class CarController : MonoBehaviour
{
    protected Drivetrain drivetrain;
    protected Rigidbody body;

    public bool gameStarted;
    public bool TCS;
    public bool ESP;
    public bool turbo;
    public float opacity = 1f;
    // Seconds for the smoothed throttle and brake to go from 0 to full.
    public float throttleTime = 0.1f;
    public float brakesTime = 0.1f;
    public float steerTime = 0.1f;

    public float throttleInput;
    public float brakeInput;
    public float steerInput;
    public float handbrakeInput;
    public float clutchInput;
    public bool startEngineInput;

    public float throttle;
    public float brake;
    public float steering;
    public float handbrake;
    // The automatic gearbox goes into reverse when braking at a standstill; the pedals then swap.
    public bool reverse;

    protected abstract void GetInput(out float throttleInput, out float brakeInput, out float steerInput, out float handbrakeInput, out float clutchInput, out bool startEngineInput, out int targetGear);

    protected virtual void Update()
    {
        if (!drivetrain) drivetrain = GetComponent<Drivetrain>();
        if (!body) body = GetComponent<Rigidbody>();
        int targetGear;
        GetInput(out throttleInput, out brakeInput, out steerInput, out handbrakeInput, out clutchInput, out startEngineInput, out targetGear);

        float speed = body ? Vector3.Dot(body.velocity, transform.forward) : 0f;
        if (targetGear != drivetrain.gear) drivetrain.Shift(targetGear);
        if (drivetrain.automatic)
        {
            if (brakeInput > 0f && throttleInput <= 0f && speed < 0.5f) reverse = true;
            else if (throttleInput > 0f && speed > -0.5f) reverse = false;
            if (reverse) drivetrain.Shift(0);
            else if (drivetrain.gear < 2 && throttleInput > 0f) drivetrain.Shift(2);
        }

        float dt = Time.deltaTime;
        throttle = Mathf.MoveTowards(throttle, reverse ? brakeInput : throttleInput, dt / Mathf.Max(throttleTime, 0.0001f));
        brake = Mathf.MoveTowards(brake, reverse ? throttleInput : brakeInput, dt / Mathf.Max(brakesTime, 0.0001f));
        steering = Mathf.MoveTowards(steering, steerInput, dt / Mathf.Max(steerTime, 0.0001f));
        handbrake = handbrakeInput;
        drivetrain.throttle = throttle;
    }
}
