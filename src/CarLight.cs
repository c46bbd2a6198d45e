/*
 * Drives a car's light and its lens flares. Start uses the scene build index to choose whether the
 * light is on and whether front flares are used, builds a culling mask from the saved quality
 * setting, and picks the car controller by view ownership and the saved control scheme. Update
 * hides a lit light when the camera is more than 50 units away, runs the blink timer, then calls
 * LensFlare. About fifteen times a second, LensFlare sets each flare's brightness from its
 * distance and angle to the main camera and blocking geometry. Rear flares are coloured for
 * reverse or braking.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using CodeStage.AntiCheat.ObscuredTypes;

public class CarLight : MonoBehaviour
{
    Light _light;
    Projector projector;
    public LensFlare[] frontLensFlare;
    public LensFlare[] rearLensFlare;
    Camera mainCamera;
    int layerMask;
    public float finalFlareBrightness;
    public float flareBrightness = 1.5f;

    Vector3 camPos;
    float refreshTimer = 0f;
    int refreshRate = 15;
    float distanceTocam;
    float angle;

    CarController carController;

    public Color brakeColor;
    bool lightOn = false;
    public float inertia = 1f;
    public ObscuredFloat blinkTime = 0f;
    bool lensFlare = true;

    bool flareOn = true;

    void Awake()
    {
        // Registers with the parent LerpCar so it can reach this light, for instance to set
        // blinkTime.
        GetComponentInParent<LerpCar>().carLight = this;
    }
    // Use this for initialization
    void Start ()
    {
        // Scene 13 starts with the light on. Every other scene except 1 also has the front flares
        // switched off for good.
        if(SceneManager.GetActiveScene().buildIndex == 13)
        {
            lightOn = true;
        }
        else if (SceneManager.GetActiveScene().buildIndex != 1)
        {
            flareOn = false;
            for (int i = 0; i < frontLensFlare.Length; i++)
            {
                frontLensFlare[i].brightness = 0;
            }
        }
        _light = GetComponent<Light>();

        _light.enabled = lightOn;
        _light.renderMode = LightRenderMode.ForcePixel;
        // Quality 2 leaves out only layer 8; any other value also leaves out layers 17 and 18. The
        // same mask is used for flare occlusion raycasts.
        if (ObscuredPrefs.GetInt("quality", 1) == 2)
        {
            layerMask = ~(1 << 8);
        }
        else
        {
            layerMask = ~((1 << 8) | (1 << 17) | (1 << 18));
        }
        _light.cullingMask = layerMask;
        // The local player's car uses the controller for the saved control scheme; remote cars use
        // the network controller. LensFlare reads reverse and brake from it.
        if (GetComponentInParent<PhotonView>().isMine)
        {
            int p = ObscuredPrefs.GetInt("upravlenie", 1);
            if (p == 1)
            {
                carController = GetComponentInParent<MobileArrowCarController>();
            }
            else if (p == 0)
            {
                carController = GetComponentInParent<MobileCarController>();
            }
            else
            {
                carController = GetComponentInParent<WheelCarController>();
            }
        }
        else
        {
            carController = GetComponentInParent<PhotonCarConroller>();
        }
    }
	
	// Update is called once per frame
	void Update ()
    {
        if (lightOn)
        {
            // distanceTocam holds the distance from the last flare LensFlare measured.
            if (distanceTocam > 50f)
            {
                _light.enabled = false;
            }
            else
            {
                _light.enabled = true;
            }
        }
        if (blinkTime > 0f)
        {
            // Blinks on a 0.6 s cycle. For example, blinkTime 0.45 gives 4 % 6 = 4, so the light
            // is off; 0.25 gives 2, so it is on. The light is off for 0.2 s of each cycle.
            if ((int)((float)blinkTime * 10) % 6 >= 4)
            {
                _light.enabled = false;
                lensFlare = false;
            }
            else
            {
                if (SceneManager.GetActiveScene().buildIndex == 13)
                {
                    _light.enabled = true;
                } 
                lensFlare = true;
            }
            blinkTime -= Time.deltaTime;
        }
        LensFlare();
    }
    void LensFlare()
    {
        // While blinking off, every flare is dimmed to zero each frame.
        if (!lensFlare)
        {
            for (int i = 0; i < rearLensFlare.Length; i++)
            {
                rearLensFlare[i].brightness = 0;
            }
            for (int i = 0; i < frontLensFlare.Length; i++)
            {
                frontLensFlare[i].brightness = 0;
            }
            return;
        }
        // With refreshRate 15, the update runs once more than about 0.067 s has built up.
        if (refreshTimer > 1f / refreshRate)
        {
            refreshTimer = 0f;
            if (!mainCamera)
            {
                mainCamera = CarCameras.instance.GetComponent<Camera>();
            }
            if (!mainCamera)
            {
                return;
            }
            camPos = mainCamera.transform.position;
            for (int i = 0; i < rearLensFlare.Length; i++)
            {
                distanceTocam = Vector3.Distance(rearLensFlare[i].transform.position, camPos);
                angle = Vector3.Angle(rearLensFlare[i].transform.forward, camPos - rearLensFlare[i].transform.position);
                if (angle != 0)
                {
                    // Dims with distance and angle. For example, brightness 1.5 at distance 4 and
                    // 30 degrees gives 1.5 × 1 × 210/300 / 3 = 0.35.
                    finalFlareBrightness = flareBrightness * (4f / (distanceTocam)) * ((300 - (3 * angle)) / 300) / 3;
                }
                // Flares facing away from the camera are hidden. Otherwise a ray cast 95% of the
                // way to the camera hides the flare if it hits anything on the mask.
                if (angle > 90f)
                {
                    finalFlareBrightness = 0f;
                }
                else if (Physics.Raycast(rearLensFlare[i].transform.position, camPos - rearLensFlare[i].transform.position, distanceTocam * 0.95f, layerMask, QueryTriggerInteraction.Ignore))
                {
                    finalFlareBrightness = 0f;
                }
                // Reversing without braking shows the light's colour at ×10. Otherwise brakeColor
                // is used at ×(brake·10+5), so ×5 with no brake and ×15 at brake 1.
                if (carController.reverse && carController.brake == 0)
                {
                    rearLensFlare[i].color = _light.color;
                    rearLensFlare[i].brightness = finalFlareBrightness * 10;
                }
                else
                {
                    rearLensFlare[i].color = brakeColor;
                    rearLensFlare[i].brightness = finalFlareBrightness * (carController.brake * 10 + 5);
                }
            }
            if (flareOn)
            {
                for (int i = 0; i < frontLensFlare.Length; i++)
                {
                    distanceTocam = Vector3.Distance(frontLensFlare[i].transform.position, camPos);
                    angle = Vector3.Angle(frontLensFlare[i].transform.forward, camPos - frontLensFlare[i].transform.position);
                    if (angle != 0)
                    {
                        finalFlareBrightness = flareBrightness * (4f / (distanceTocam)) * ((300 - (3 * angle)) / 300) / 3;
                    }
                    if (angle > 90f)
                    {
                        finalFlareBrightness = 0f;
                    }
                    else if (Physics.Raycast(frontLensFlare[i].transform.position, camPos - frontLensFlare[i].transform.position, distanceTocam * 0.95f, layerMask, QueryTriggerInteraction.Ignore))
                    {
                        finalFlareBrightness = 0f;
                    }
                    frontLensFlare[i].brightness = finalFlareBrightness * 15;
                    frontLensFlare[i].color = _light.color;
                }
            }
        }
        // The timer keeps growing on frames without an update, so the next call after the
        // threshold does the refresh.
        refreshTimer += Time.deltaTime;

    }
}
