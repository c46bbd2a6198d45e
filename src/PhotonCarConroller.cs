/*
 * Feeds a CarController from four public fields set elsewhere rather than from local input; each
 * call reports zero clutch, no engine start and the current gear.
 */
using UnityEngine;

public class PhotonCarConroller : CarController {
    public float nowThrottle;
    public float nowBrake;
    public float nowHandbrake;
    public float nowSteer;

    override protected void GetInput(out float throttleInput, out float brakeInput, out float steerInput, out float handbrakeInput, out float clutchInput, out bool startEngineInput, out int targetGear) {
        clutchInput = 0; startEngineInput = false;

        throttleInput = nowThrottle;
        brakeInput = nowBrake;
        handbrakeInput = nowHandbrake;
        steerInput = nowSteer;
        targetGear = drivetrain.gear;

    }

}
