/*
 * GGDetector sums the public vars array into an obscured baseline at Start, then re-sums it every
 * frame and calls OnCheatDetection on SpeedHackDetector's instance if the total differs from that
 * baseline or from fixSum beyond a small relative tolerance. HackDetector starts speed and wall
 * hack detection and quits the application when either callback fires.
 */
using UnityEngine;
using CodeStage.AntiCheat.Detectors;
using CodeStage.AntiCheat.ObscuredTypes;
public class GGDetector : MonoBehaviour
{
    public float[] vars;
    ObscuredFloat sum;
    public float fixSum;

    void Start()
    {
        for (int i = 0; i < vars.Length; i++)
        {
            sum += vars[i];
        }
    }

    void Update()
    {
        ObscuredFloat total = 0;
        for (int i = 0; i < vars.Length; i++)
        {
            total += vars[i];
        }
        // Exact equality holds for unchanged values because both loops add the same elements in
        // the same order, so rounding comes out identical.
        if ((float)total != (float)sum)
        {
            SpeedHackDetector.instance.OnCheatDetection();
            return;
        }

        // Also catches vars already changed before Start ran. The tolerance grows with the sum, as
        // float rounding does.
        if (Mathf.Abs((float) total - fixSum) > 0.000002f * Mathf.Max(1f, Mathf.Abs(fixSum)))
        {
            SpeedHackDetector.instance.OnCheatDetection();
            return;
        }
    }
}
public class HackDetector : MonoBehaviour
{

    void Start()
    {
        SpeedHackDetector.StartDetection(onSpeedHackDetected);
        WallHackDetector.StartDetection(onWallHackDetected);
    }

    void onSpeedHackDetected()
    {
        print("SpeedHack");
        Application.Quit();
    }

    void onWallHackDetected()
    {
        print("WallHack");
        Application.Quit();
    }

    void onInjectionHackDetected()
    {
        print("InjectionHack");
        Application.Quit();
    }
}
