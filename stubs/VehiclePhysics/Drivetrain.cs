// Stand-in for the vehicle physics package (Drivetrain): gears and engine speed from the car's speed, with an automatic gearbox.
using UnityEngine;

/// <summary>
/// Each physics step derives rpm from forward speed, wheel radius and gear ratio (throttle alone
/// when the ratio is zero); automatic mode shifts forward gears at shiftUpRPM/shiftDownRPM, spaced
/// by shiftTime.
/// </summary>
public class Drivetrain : MonoBehaviour
{
    // Index 0 is reverse, 1 neutral, 2 and up the forward gears.
    public float[] gearRatios = { -2.9f, 0f, 2.66f, 1.78f, 1.3f, 1f, 0.74f };
    public int gear = 1;
    public int maxGear = 6;
    public float finalDriveRatio = 3.4f;
    public float minRPM = 1000f;
    public float maxRPM = 7000f;
    public float shiftUpRPM = 6000f;
    public float shiftDownRPM = 3000f;
    public float maxTorque = 200f;
    public float maxPower = 150f;
    // Seconds after a shift before the gearbox shifts again.
    public float shiftTime = 0.5f;
    public bool automatic = true;
    public float rpm = 1000f;
    public float throttle;

    float lastShift = -1000f;

    public void Shift(int target)
    {
        target = Mathf.Clamp(target, 0, Mathf.Min(maxGear, gearRatios.Length - 1));
        if (target == gear) return;
        gear = target;
        lastShift = Time.time;
    }

    protected virtual void FixedUpdate()
    {
        if (gear > Mathf.Min(maxGear, gearRatios.Length - 1)) gear = Mathf.Min(maxGear, gearRatios.Length - 1);
        Rigidbody body = GetComponent<Rigidbody>();
        Axles axles = GetComponent<Axles>();
        float radius = axles != null && axles.rearAxle != null && axles.rearAxle.leftWheel != null ? axles.rearAxle.leftWheel.radius : 0.34f;
        float speed = body ? Vector3.Dot(body.velocity, transform.forward) : 0f;
        float ratio = gear >= 0 && gear < gearRatios.Length ? gearRatios[gear] * finalDriveRatio : 0f;
        float free = minRPM + throttle * (maxRPM - minRPM);
        float wheelRpm = speed / radius * 60f / (2f * Mathf.PI);
        rpm = ratio == 0f ? free : Mathf.Clamp(Mathf.Abs(wheelRpm * ratio), minRPM, maxRPM);

        if (!automatic || gear < 2 || Time.time - lastShift < shiftTime) return;
        if (rpm > shiftUpRPM && gear < Mathf.Min(maxGear, gearRatios.Length - 1)) Shift(gear + 1);
        else if (rpm < shiftDownRPM && gear > 2) Shift(gear - 1);
    }
}
