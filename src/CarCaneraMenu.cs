/*
 * Puts the attached CarCameras into a smooth look-at view, then swings its yaw between -220 and
 * -140 degrees, one sweep per 15 seconds.
 */
using UnityEngine;

public class CarCaneraMenu : MonoBehaviour {
    CarCameras cam;

    bool asceding;

    float maxYaw = -140f;
    float minYaw = -220f;

    float timeToRotate = 15f;
    float timer = 14f;

    private void OnEnable()
    {
        cam = GetComponent<CarCameras>();
        if(cam)
        {
            cam.mycamera = CarCameras.Cameras.SmoothLookAt;
            cam.height = .5f;
            cam.pitchAngle = -1;
            cam.distance = 5.1f;
            cam.maxDistance = 9.5f;
            cam.minDistanceOnWall = 4f;
            cam.minDistance = 4;
        }
    }

    void Update () {
        cam.distance = 5.1f;


        timer -= Time.deltaTime;

        if(timer<=0)
        {
            asceding = !asceding;
            timer = timeToRotate;
        }

        // Lerp yields the second bound at timer 15 and the first at 0, so each flip resumes from
        // the same angle, e.g. -220.
        if (asceding)
            cam.yawAngle = Mathf.Lerp(maxYaw, minYaw, timer / timeToRotate);
        else
            cam.yawAngle = Mathf.Lerp(minYaw, maxYaw, timer / timeToRotate);
    }
}
