/*
 * Spawns the local player's networked car once the Photon room is joined and then runs the
 * per-frame game logic around it: speed readout, camera mode and distance, flip detection with
 * automatic respawn, drift scoring, and the spike and block charges. Update performs the one-time
 * spawn and caches the car's components in the _clone fields, which FixedUpdate, Respawn and the
 * UI handlers then share; FixedUpdate rebuilds the Rigidbody if it goes missing. The class also
 * serves UI buttons for camera switching, traction control, screenshots and posting them to VK,
 * friend, claim and ban requests through PlayFab CloudScript, and leaving the match. Leaving may
 * show an Appodeal interstitial, whose shown callback makes the next Update load the Garage scene.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using com.playGenesis.VkUnityPlugin;
using PlayFab;
using PlayFab.ClientModels;
using SimpleJSON;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Implements the Appodeal interstitial listener so ExitGame can register this component for ad
/// callbacks; only onInterstitialShown has a body.
/// </summary>
public class CarSpawner : MonoBehaviour, AppodealAds.Unity.Common.IInterstitialAdListener
{
	/// <summary>
	/// The spawned networked car; null until the first Update after the room is joined, and most
	/// handlers return early while it is unset.
	/// </summary>
	[HideInInspector]
	public GameObject clone;

	/// <summary>
	/// Set in Awake, so other scripts can reach the most recently awakened spawner through
	/// CarSpawner.instance.
	/// </summary>
	public static CarSpawner instance;

	public Collider colliderToCheck;

    /// <summary>
    /// Distance driven with all four wheels on the ground, scaled down by 2000 in FixedUpdate and
    /// multiplied by 100 in ExitGame before it is sent as a statistic.
    /// </summary>
    private ObscuredFloat totalDistance;

    Transform _cloneTransform;

    Axles _cloneAxles;

    Rigidbody _cloneRigidbody;

    LerpCar _cloneLerp;

    /// <summary>
    /// Index into carPrefabs, read from ObscuredPrefs in Start, that chooses which prefab
    /// PhotonNetwork.Instantiate spawns.
    /// </summary>
    ObscuredInt selectedCar;

    /// <summary>
    /// Last level, grounded pose of the car; Respawn returns the car here. FixedUpdate refreshes it
    /// while the car sits nearly flat on all wheels, and Restart and FinishFootball overwrite it
    /// with a start point.
    /// </summary>
    public Vector3 resetPosition;

	public Vector3 resetRotation;

	/// <summary>
	/// Accumulates "stuck or flipped" time in FixedUpdate; once it exceeds respTime the car may be
	/// respawned, and Respawn sets it back to zero.
	/// </summary>
	public float time;

	/// <summary>
	/// World Y height below which FixedUpdate respawns the car immediately.
	/// </summary>
	public float fallBelow;

	/// <summary>
	/// Start points indexed by the saved "startPlace" value, or chosen at random in modes 4 and 5.
	/// </summary>
	public GameObject[] respawnPosition;

	public GameObject[] respawnPositionArena;

	/// <summary>
	/// Prefab names handed to PhotonNetwork.Instantiate; the order matters because selectedCar is
	/// stored as an index into this array.
	/// </summary>
	public static string[] carPrefabs = new string[] { "VAZ_2106", "LADA_Priora", "GAZ_21", "Moskvich", "VAZ_2114", "Niva", "LADA_Vesta", "VAZ_2107", "GAZ_24", "VAZ_2104", "VAZ_21099", "VAZ_2101", "VAZ_1111", "VAZ_2110", "VAZ_2112", "Marussia", "GAZ_3102", "VAZ_2108", "VAZ_2109", "TAZ" };

	/// <summary>
	/// Guards the one-time spawn block in Update so the car is instantiated once per scene.
	/// </summary>
	public bool spawned;

	public bool gameStarted;

    [HideInInspector]
    public ObscuredInt speed = 0;

	public int speedLimit = 90;

    /// <summary>
    /// Seconds of accumulated time before a respawn; Start raises it to 8 when the room's map
    /// property is 6.
    /// </summary>
    ObscuredFloat respTime = 4;

    /// <summary>
    /// Drift combo multiplier from 0 to 5; 0 means no drift is in progress.
    /// </summary>
    ObscuredByte drift_coef = 0;

    ObscuredFloat drift_score = 0;

    /// <summary>
    /// Score gathered since the last change of drift direction; it must reach 50 times drift_coef
    /// before switching sides keeps the combo.
    /// </summary>
    ObscuredFloat drift_score_this_side = 0;

    /// <summary>
    /// Real-time timestamp of the last frame that added drift score, used to end a drift after 3
    /// idle seconds.
    /// </summary>
    ObscuredFloat drift_last_change = 0;

	/// <summary>
	/// Current camera mode, 0 to 3, or 0 to 4 in mode 6; mode 0 is the only one where FixedUpdate
	/// adjusts follow distance and yaw.
	/// </summary>
	int camPos;

	[HideInInspector]
	public VkApi vkapi;

	/// <summary>
	/// Last screenshot passed to NewScreenshot; the VK upload encodes this texture as JPEG, so a
	/// screenshot must exist before posting.
	/// </summary>
	Texture2D tempTexture;

	/// <summary>
	/// Set by the ad callback and consumed in Update, so the Garage scene is loaded from Update
	/// after the interstitial is shown.
	/// </summary>
	bool interstitialShown = false;

	/// <summary>
	/// Starts true so nothing is posted; PostVK clears it and Update starts the upload chain once
	/// the user is logged in, setting it back so the chain runs once per request.
	/// </summary>
	bool postedVK = true;

    [HideInInspector]
    public ObscuredBool finished = false;

    [HideInInspector]
    public ObscuredBool speeding;

    /// <summary>
    /// Side of the current drift: 0 before any drift, otherwise +1 or -1 from the sign of the cross
    /// product in Update.
    /// </summary>
    sbyte drift_side;

    /// <summary>
    /// True only when FixedUpdate found all four wheels touching the ground; Update's drift scoring
    /// reads the value left by the last physics step.
    /// </summary>
    bool allwheelsdown;

    /// <summary>
    /// Mass read from the spawned car's Rigidbody, kept so FixedUpdate can restore it if the
    /// Rigidbody has to be recreated.
    /// </summary>
    public ObscuredFloat _cloneMass;

	private string debug1;


    private void Awake()
    {
        CarSpawner.instance = this;
    }

    // Use this for initialization
    void Start()
	{
        // Pauses Photon message dispatch while the scene starts; ExitGame and Update pause it
        // again before loading the Garage scene.
        PhotonNetwork.isMessageQueueRunning = false;
        selectedCar = ObscuredPrefs.GetInt("selectedCar");
		vkapi = VkApi.VkApiInstance;
        // Map 6 doubles the time a car must be stuck before it respawns, from 4 to 8 seconds.
        if ((int)PhotonNetwork.room.customProperties["map"] == 6)
        {
            respTime = 8;
        }
        // Mode 6 starts in camera mode 4, the LookAtBall camera, which is the one extra mode
        // ChangeCamera allows there.
        if ((int)PhotonNetwork.room.customProperties["mode"] == 6)
        {
            camPos = 4;
            CarCameras.instance.mycamera = CarCameras.Cameras.LookAtBall;
        }
        // Lowers a room limit above 10 to 10, but never below the players already inside: a limit
        // of 15 with 12 present becomes 12.
        if (PhotonNetwork.room.maxPlayers > 10)
        {
            PhotonNetwork.room.maxPlayers = PhotonNetwork.room.playerCount > 10 ? PhotonNetwork.room.playerCount : 10;
        }
        // Opacity setting 0 makes the points panel almost fully transparent (alpha 0.004) and
        // hides the speed label.
        if (ObscuredPrefs.GetInt("opacity", 2) == 0)
        {
            UIObject.instance.points.color = new Color(1, 1, 1, 0.004f);
            UIObject.instance.speedLabel.gameObject.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
	{
        // The flag is raised by onInterstitialShown; it is cleared first so the scene load is
        // requested once, and message dispatch is paused before leaving.
        if (interstitialShown)
        {
            interstitialShown = !interstitialShown;
            if (PhotonNetwork.connected)
            {
                PhotonNetwork.isMessageQueueRunning = false;
            }
            SceneManager.LoadScene("Garage");
        }
        // Nothing below runs until the client has fully joined a room, since spawning and room
        // properties need it.
        if (PhotonNetwork.connectionStateDetailed != ClientState.Joined)
        {
            return;
        }
        if (!spawned)
        {
            spawned = true;
            // In mode 6 the saved start place also picks the team: places 0 to 2 join red, 3 and
            // above join blue.
            int random = ObscuredPrefs.GetInt("startPlace");
            if ((int)PhotonNetwork.room.customProperties["mode"] == 6)
            {
                if ((random < 3) && (PhotonNetwork.player.GetTeam() != PunTeams.Team.red))
                {
                    PhotonNetwork.player.SetTeam(PunTeams.Team.red);
                }
                else if ((random >= 3) && (PhotonNetwork.player.GetTeam() != PunTeams.Team.blue))
                {
                    PhotonNetwork.player.SetTeam(PunTeams.Team.blue);
                }
            }
            // Modes 4 and 5 spawn at a random point; for every other mode the saved start place is
            // the index, using arena points in modes 2, 3, 7, 8 and 9 when any are assigned.
            if ((int)PhotonNetwork.room.customProperties["mode"] == 4 || (int)PhotonNetwork.room.customProperties["mode"] == 5)
            {
                random = UnityEngine.Random.Range(0, respawnPosition.Length);
                clone = PhotonNetwork.Instantiate(carPrefabs[selectedCar], respawnPosition[random].transform.position, respawnPosition[random].transform.rotation, 0);
            }
            else
            {
                if (respawnPositionArena.Length > 0)
                {
                    if ((int)PhotonNetwork.room.customProperties["mode"] == 2 || (int)PhotonNetwork.room.customProperties["mode"] == 3 || (int)PhotonNetwork.room.customProperties["mode"] == 7 || (int)PhotonNetwork.room.customProperties["mode"] == 8 || (int)PhotonNetwork.room.customProperties["mode"] == 9)
                    {
                        clone = PhotonNetwork.Instantiate(carPrefabs[selectedCar], respawnPositionArena[random].transform.position, respawnPositionArena[random].transform.rotation, 0);
                    }
                    else
                    {
                        clone = PhotonNetwork.Instantiate(carPrefabs[selectedCar], respawnPosition[random].transform.position, respawnPosition[random].transform.rotation, 0);
                    }
                }
                else
                {
                    clone = PhotonNetwork.Instantiate(carPrefabs[selectedCar], respawnPosition[random].transform.position, respawnPosition[random].transform.rotation, 0);
                }
            }
            // Seeds the respawn pose from respawnPosition with the same index used for spawning,
            // before the car has been level on the ground.
            resetPosition = respawnPosition[random].transform.position;
            resetRotation = respawnPosition[random].transform.rotation.eulerAngles;
            // Caches the car's components for FixedUpdate, Respawn and the UI handlers; _cloneMass
            // is kept so a recreated Rigidbody gets the same mass.
            _cloneTransform = clone.GetComponent<Transform>();
            _cloneRigidbody = clone.GetComponent<Rigidbody>();
            _cloneMass = _cloneRigidbody.mass;
            _cloneAxles = clone.GetComponent<Axles>();
            _cloneLerp = clone.GetComponent<LerpCar>();
            CarCameras.instance.target = _cloneTransform;
            clone.GetComponent<CarDynamics>().skidmarks = Skidmarks.instance;
            // Gives each of the three control schemes on the car the touch textures from the
            // shared UI object.
            clone.GetComponent<MobileArrowCarController>().throttleButton.texture = UIObject.instance.setTouchThrottle;
            clone.GetComponent<MobileArrowCarController>().brakeButton.texture = UIObject.instance.setTouchBrake;
            clone.GetComponent<MobileArrowCarController>().handbrakeButton.texture = UIObject.instance.setTouchHandbrake;
            clone.GetComponent<MobileArrowCarController>().steerLeftButton.texture = UIObject.instance.setTouchLeft;
            clone.GetComponent<MobileArrowCarController>().steerRightButton.texture = UIObject.instance.setTouchRight;
            clone.GetComponent<MobileCarController>().throttleButton.texture = UIObject.instance.setAxThrottle;
            clone.GetComponent<MobileCarController>().brakeButton.texture = UIObject.instance.setAxBrake;
            clone.GetComponent<MobileCarController>().handbrakeButton.texture = UIObject.instance.setAxHandbrake;
            clone.GetComponent<WheelCarController>().throttleButton.texture = UIObject.instance.setWheelThrottle;
            clone.GetComponent<WheelCarController>().brakeButton.texture = UIObject.instance.setWheelBrake;
            clone.GetComponent<WheelCarController>().handbrakeButton.texture = UIObject.instance.setWheelHandbrake;
            clone.GetComponent<WheelCarController>().wheelButton = UIObject.instance.setWheelWheel;
            clone.GetComponent<WheelCarController>().cam = UIObject.instance.uiCam;
            // Upgrade levels are read from keys formed from the skin's prefix, the saved skin
            // index for this car and a suffix. Cooldowns shrink per level: spikes at level 5 take
            // 120 - 45 = 75 seconds, blocks at level 5 take 180 - 60 = 120.
            UIObject.instance.playerSpikesBlock.blocksMax = ObscuredPrefs.GetInt(clone.GetComponent <CarSkin>().obscuredSkinPrefix + ObscuredPrefs.GetInt("selectedSkin"+ clone.GetComponent<CarSkin>().obscuredSelectedSkin) + "blockmax");
            UIObject.instance.playerSpikesBlock.spikesCooldown = 120 - 9 * ObscuredPrefs.GetInt(clone.GetComponent<CarSkin>().obscuredSkinPrefix + ObscuredPrefs.GetInt("selectedSkin" + clone.GetComponent<CarSkin>().obscuredSelectedSkin) + "spikescd");
            UIObject.instance.playerSpikesBlock.blockCooldown = 180 - 12 * ObscuredPrefs.GetInt(clone.GetComponent<CarSkin>().obscuredSkinPrefix + ObscuredPrefs.GetInt("selectedSkin" + clone.GetComponent<CarSkin>().obscuredSelectedSkin) + "blockcd");
            UIObject.instance.playerSpikesBlock.Init();
            // In mode 1 the traction control and ESP flags on the car are flipped once at spawn
            // through SwitchTCS.
            if ((int)PhotonNetwork.room.customProperties["mode"] == 1)
            {
                this.SwitchTCS();
            }
        }

        // Runs the VK upload chain once PostVK has requested it and login has completed, which may
        // be several frames later.
        if (vkapi.isUserLoggedIn && !postedVK)
        {
            VKGetUploadURL();
            postedVK = true;
        }

        // Spike and block charges are managed only for a cop car in mode 5; the panel is refreshed
        // when the speed crosses 5, since ThrowSpikes uses spikes above 5 and blocks otherwise.
        if ((int)PhotonNetwork.room.customProperties["mode"] == 5 && _cloneLerp.isCop)
        {
            if (speed > 5 && !UIObject.instance.playerSpikesBlock.speedMore5)
            {
                UIObject.instance.playerSpikesBlock.speedMore5 = true;
                UIObject.instance.playerSpikesBlock.Show();
            }
            else if (speed < 5 && UIObject.instance.playerSpikesBlock.speedMore5)
            {
                UIObject.instance.playerSpikesBlock.speedMore5 = false;
                UIObject.instance.playerSpikesBlock.Show();
            }
            // Spikes hold one charge: when empty and the cooldown has run out, one spike is
            // restored; otherwise the cooldown counts down each frame.
            if (UIObject.instance.playerSpikesBlock.spikesCount == 0 && UIObject.instance.playerSpikesBlock.timeWaitSpikes <= 0)
            {
                UIObject.instance.playerSpikesBlock.spikesCount++;
                UIObject.instance.playerSpikesBlock.Show();
            }
            else if (UIObject.instance.playerSpikesBlock.timeWaitSpikes > 0)
            {
                UIObject.instance.playerSpikesBlock.timeWaitSpikes -= Time.deltaTime;
                UIObject.instance.playerSpikesBlock.UpdateFill();
            }

            // Each thrown block adds blockCooldown to timeWaitBlock, so the timer measures how far
            // each missing block is from returning. With 3 max and 2 thrown (timer 2c), one block
            // returns once the timer falls to c, and all return at 0.
            if (UIObject.instance.playerSpikesBlock.blocksMax > 0 && UIObject.instance.playerSpikesBlock.timeWaitBlock <= 0)
            {
                UIObject.instance.playerSpikesBlock.blocksCount = UIObject.instance.playerSpikesBlock.blocksMax;
                UIObject.instance.playerSpikesBlock.Show();
            }
            else if (UIObject.instance.playerSpikesBlock.blocksMax - UIObject.instance.playerSpikesBlock.blocksCount == 2 && UIObject.instance.playerSpikesBlock.timeWaitBlock <= UIObject.instance.playerSpikesBlock.blockCooldown)
            {
                UIObject.instance.playerSpikesBlock.blocksCount++;
                UIObject.instance.playerSpikesBlock.Show();
            }
            else if (UIObject.instance.playerSpikesBlock.blocksMax - UIObject.instance.playerSpikesBlock.blocksCount == 3 && UIObject.instance.playerSpikesBlock.timeWaitBlock <= UIObject.instance.playerSpikesBlock.blockCooldown * 2)
            {
                UIObject.instance.playerSpikesBlock.blocksCount++;
                UIObject.instance.playerSpikesBlock.Show();
            }
            else if (UIObject.instance.playerSpikesBlock.blocksMax - UIObject.instance.playerSpikesBlock.blocksCount == 4 && UIObject.instance.playerSpikesBlock.timeWaitBlock <= UIObject.instance.playerSpikesBlock.blockCooldown * 3)
            {
                UIObject.instance.playerSpikesBlock.blocksCount++;
                UIObject.instance.playerSpikesBlock.Show();
            }
            else if (UIObject.instance.playerSpikesBlock.blocksMax - UIObject.instance.playerSpikesBlock.blocksCount == 5 && UIObject.instance.playerSpikesBlock.timeWaitBlock <= UIObject.instance.playerSpikesBlock.blockCooldown * 4)
            {
                UIObject.instance.playerSpikesBlock.blocksCount++;
                UIObject.instance.playerSpikesBlock.Show();
            }
            else if (UIObject.instance.playerSpikesBlock.timeWaitBlock > 0)
            {
                UIObject.instance.playerSpikesBlock.timeWaitBlock -= Time.deltaTime;
                UIObject.instance.playerSpikesBlock.UpdateFill();
            }
        }

        // Drift scoring in mode 1 runs until the finished flag is set, and only while the car
        // moves faster than 10 with all wheels on the ground.
        if ((int)PhotonNetwork.room.customProperties["mode"] == 1 && !finished)
        {
            bool checker = false;
            if (_cloneRigidbody.velocity.magnitude > 10 && allwheelsdown)
            {
                // Slip angle in degrees between the direction of travel and the car's nose; below
                // 10 counts as straight and 100 or more ends the drift.
                float angle = Vector3.Angle(clone.GetComponent<Rigidbody>().velocity.normalized, clone.transform.forward);
                if (angle > 10)
                {
                    if (angle >= 100)
                    {
                        DriftFail();
                    }
                    else
                    {
                        sbyte this_side = 1;
                        // The sign of the cross product's Y tells whether the car slides to the
                        // left or the right, so alternating signs mean a change of drift
                        // direction.
                        if (Vector3.Cross(clone.GetComponent<Rigidbody>().velocity.normalized, clone.transform.forward).y < 0)
                        {
                            this_side = -1;
                        }
                        if (drift_side != this_side)
                        {
                            // Changing direction keeps and grows the combo, up to 5x, only if this
                            // is the first drift or the previous side earned at least 50 times the
                            // multiplier; an early switch ends the drift.
                            if (drift_side == 0 || drift_score_this_side >= 50 * drift_coef)
                            {
                                drift_side = this_side;
                                if (drift_coef < 5)
                                {
                                    drift_coef++;
                                }
                                drift_score_this_side = 0;
                                if (drift_coef > 1)
                                {
                                    UIObject.instance.driftUI.ShowCoef(drift_coef);
                                }
                            }
                            else
                            {
                                DriftFail();
                            }
                        }
                        else if (drift_score_this_side >= 50 * drift_coef)
                        {
                            UIObject.instance.driftUI.ReadyForCombo();
                        }
                        // Per-frame gain is frame time times multiplier times speed times angle
                        // over 50: 0.02 s at 2x, 20 speed and 30 degrees gives 0.02 × 2 × 20 × 30
                        // / 50 = 0.48.
                        drift_score += Time.deltaTime * drift_coef * _cloneRigidbody.velocity.magnitude * angle / 50f;
                        drift_score_this_side += Time.deltaTime * drift_coef * _cloneRigidbody.velocity.magnitude * angle / 50f;
                        drift_last_change = Time.realtimeSinceStartup;
                        checker = true;
                        UIObject.instance.driftUI.ShowScore((int)Mathf.Round(drift_score));
                    }
                }
            }
            // A drift with score ends after more than 3 real seconds without a scoring frame,
            // which banks its points.
            if (!checker && drift_coef > 0 && drift_score > 0 && (Time.realtimeSinceStartup - drift_last_change) > 3)
            {
                DriftFail();
            }
        }
        UIObject.instance.speedLabel.text = speed.ToString() + " " + Localization.Get("GameSpeed");
	}

    /// <summary>
    /// Runs the car's physics-rate checks: speed, camera, ground contact, flip and fall respawn,
    /// distance tracking and NaN recovery.
    /// </summary>
    void FixedUpdate()
	{
		// Unity treats a destroyed component as null, so this rebuilds the Rigidbody after
		// CheckBug destroys it, restoring the saved mass and the settings the car dynamics need.
		if (clone && !_cloneRigidbody)
		{
			_cloneRigidbody = clone.GetComponent<Rigidbody>();
			if (!_cloneRigidbody)
			{
				_cloneRigidbody = clone.AddComponent<Rigidbody>();
			}
			_cloneRigidbody.mass = _cloneMass;
			_cloneRigidbody.angularDrag = 0f;
            _cloneRigidbody.interpolation = RigidbodyInterpolation.Interpolate;
            _cloneRigidbody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
            clone.GetComponent<CarDynamics>().SetCenterOfMass();
		}

        if (clone && PhotonNetwork.connected && PhotonNetwork.inRoom)
        {
            // Speed in game units is rigidbody speed times 2.5, so 20 reads as 50.
            speed = (int)Mathf.Round(_cloneRigidbody.velocity.magnitude * 2.5f);
            if (camPos == 0)
            {
                // Follow distance grows with speed, 6 plus speed over 14 clamped to the camera's
                // limits: 28 gives 8.
                CarCameras.instance.distance = Mathf.Clamp(6f + _cloneRigidbody.velocity.magnitude / 14f, CarCameras.instance.distanceMin, CarCameras.instance.distanceMax);
                // When any control scheme reports reverse at speeds above 5, the follow camera
                // turns 180 degrees to face backwards.
                if (((clone.GetComponent<MobileCarController>().reverse || clone.GetComponent<MobileArrowCarController>().reverse) || clone.GetComponent<WheelCarController>().reverse) && _cloneRigidbody.velocity.magnitude > 5)
                {
                    CarCameras.instance.yawAngle = 180;
                }
                else
                {
                    CarCameras.instance.yawAngle = 0;
                }
            }
            if (!_cloneLerp)
            {
                _cloneLerp = clone.GetComponent<LerpCar>();
            }
            if (!_cloneTransform)
            {
                _cloneTransform = clone.GetComponent<Transform>();
            }
            // Euler angles come in 0 to 360; values above 180 are shifted down so tilt is signed,
            // turning 350 into -10 before taking its absolute value.
            float carRoll = _cloneTransform.rotation.eulerAngles.x;
            if (carRoll > 180f)
            {
                carRoll -= 360f;
            }
            float carTilt = _cloneTransform.rotation.eulerAngles.z;
            if (carTilt > 180f)
            {
                carTilt -= 360f;
            }
            allwheelsdown = false;
            if (!_cloneAxles)
            {
                _cloneAxles = clone.GetComponent<Axles>();
            }
            if (_cloneAxles.frontAxle.leftWheel.onGroundDown && _cloneAxles.frontAxle.rightWheel.onGroundDown && _cloneAxles.rearAxle.leftWheel.onGroundDown && _cloneAxles.rearAxle.rightWheel.onGroundDown)
            {
                allwheelsdown = true;
            }
            // Speeding is flagged only in mode 5, at or above speedLimit with all wheels down.
            if (PhotonNetwork.inRoom && (int)PhotonNetwork.room.customProperties["mode"] == 5 && speed >= speedLimit && allwheelsdown)
            {
                speeding = true;
            }
            else
            {
                speeding = false;
            }
            float carRotation = Mathf.Abs(carRoll) + Mathf.Abs(carTilt);
            // Saves the current pose as the respawn point whenever the car is nearly level, under
            // 5 degrees of combined tilt, on all four wheels.
            if (carRotation < 5f && allwheelsdown)
            {
                resetPosition = _cloneTransform.position;
                resetRotation = _cloneTransform.rotation.eulerAngles;
            }
            // Flip time grows faster the further the car leans: full rate above 60 degrees when
            // nearly stopped, then half, a third and a sixth. At a 50 degree lean it takes 8
            // seconds to pass the default 4.
            if ((carRotation > 60f && _cloneRigidbody.velocity.magnitude < 4f))
            {
                time += Time.fixedDeltaTime;
            }
            else if (carRotation > 45f)
            {
                time += Time.fixedDeltaTime / 2;
            }
            else if (carRotation > 30f)
            {
                time += Time.fixedDeltaTime / 3;
            }
            else if (carRotation > 25f)
            {
                time += Time.fixedDeltaTime / 6;
            }
            else if (carRotation < 10f && allwheelsdown)
            {
                time = 0;
            }
            // A car almost still, not spinning and not on all four wheels, such as one resting on
            // its side or hung up, gathers extra time on top of the tilt rate.
            if (_cloneRigidbody.velocity.magnitude < 2f)
            {
                if (_cloneRigidbody.angularVelocity.magnitude < 0.3f && !allwheelsdown)
                {
                    time += Time.fixedDeltaTime / 1.5f;
                }
            }
            if (time > respTime)
            {
                bool respawn = true;
                // In modes 2 and 8 a car showing its crown is never respawned by this timer.
                if ((int)PhotonNetwork.room.customProperties["mode"] == 2 || (int)PhotonNetwork.room.customProperties["mode"] == 8)
                {
                    if (_cloneLerp.myCrown.activeSelf)
                    {
                        respawn = false;
                    }
                }
                // In modes 3 and 9 a car without the bomb, near the bomb carrier (within 50),
                // keeps its place until the timer reaches twice respTime.
                if ((int)PhotonNetwork.room.customProperties["mode"] == 3 || (int)PhotonNetwork.room.customProperties["mode"] == 9)
                {
                    if (_cloneLerp.myBomb.activeSelf == false && BombView.instance.ownerCar)
                    {
                        if ((BombView.instance.ownerCar.transform.position - _cloneTransform.position).magnitude < 50f && (time < respTime * 2))
                        {
                            respawn = false;
                        }
                    }
                }
                if (respawn)
                {
                    Respawn();
                }
            }
            // Falling below fallBelow respawns at once, whatever the timer shows.
            if (_cloneRigidbody.position.y < fallBelow)
            {
                Respawn();
            }
            if (allwheelsdown)
            {
                // Divided by 2000 here and multiplied by 100 in ExitGame, so 10000 units of
                // grounded travel send 500.
                totalDistance += (_cloneRigidbody.velocity.magnitude * Time.fixedDeltaTime / 2000f);
            }
            CheckBug();
        }
        else
        {
            speed = 0;
        }
    }

    /// <summary>
    /// Ends the current drift, adds its rounded score to the car owner's Photon score and clears
    /// all drift state; does nothing when no drift is in progress.
    /// </summary>
    public void DriftFail()
    {
        if (drift_coef == 0 && drift_score == 0)
        {
            return;
        }
        UIObject.instance.driftUI.AnimateScore();
        clone.GetComponent<PhotonView>().owner.SetScore(clone.GetComponent<PhotonView>().owner.GetScore() + (int)Mathf.Round(drift_score));
        drift_side = 0;
        drift_coef = 0;
        drift_score = 0;
        drift_score_this_side = 0;
        drift_last_change = 0;
    }

    /// <summary>
    /// Puts the car back at its start place with the controllers' gameStarted flags cleared, engine
    /// speed 1000 and gear 0; mode 7 uses the arena points when there are any.
    /// </summary>
    public void Restart()
	{
		int random = ObscuredPrefs.GetInt("startPlace");
        if (respawnPositionArena.Length > 0 && (int)PhotonNetwork.room.customProperties["mode"] == 7)
        {
            resetPosition = respawnPositionArena[random].transform.position;
            resetRotation = respawnPositionArena[random].transform.rotation.eulerAngles;
        }
        else
        {
            resetPosition = respawnPosition[random].transform.position;
            resetRotation = respawnPosition[random].transform.rotation.eulerAngles;
        }
        clone.GetComponent<MobileArrowCarController>().gameStarted = false;
        clone.GetComponent<MobileCarController>().gameStarted = false;
        clone.GetComponent<WheelCarController>().gameStarted = false;
        clone.GetComponent<Drivetrain>().rpm = 1000;
        clone.GetComponent<Drivetrain>().gear = 0;
        Respawn();
	}

	/// <summary>
	/// Teleports the car to the saved pose, lifted 0.1 so the wheels do not start inside the
	/// ground, and stops all motion and the flip timer.
	/// </summary>
	void Respawn()
	{
        Quaternion rotation = new Quaternion();
		rotation.eulerAngles = resetRotation;
		_cloneTransform.position = resetPosition + new Vector3(0f, 0.1f, 0f);
        _cloneTransform.rotation = rotation;
		_cloneRigidbody.velocity = Vector3.zero;
		_cloneRigidbody.angularVelocity = Vector3.zero;
		time = 0f;
	}

	/// <summary>
	/// Moves the car to its arena start point and hands the camera to the given transform, turning
	/// off the CarCameras script so it no longer moves the camera.
	/// </summary>
	public void FinishFootball(Transform cam)
	{
		int random = ObscuredPrefs.GetInt("startPlace");
		resetPosition = respawnPositionArena[random].transform.position;
		resetRotation = respawnPositionArena[random].transform.rotation.eulerAngles;
		Respawn();
		CarCameras.instance.enabled = false;
		CarCameras.instance.GetComponent<Transform>().SetParent(cam);
		CarCameras.instance.GetComponent<Transform>().localPosition = Vector3.zero;
		CarCameras.instance.GetComponent<Transform>().rotation = cam.rotation;
	}

	/// <summary>
	/// Jumps to a chosen camera mode: camPos is set one below cc so the increment in ChangeCamera
	/// lands on cc (cc 2 sets 1, then 2). A negative cc simply advances to the next mode.
	/// </summary>
	public void ChangeCamera2(int cc)
	{
		if (!clone)
		{
			return;
		}
		if (cc >= 0)
		{
            camPos = cc -= 1;
		}
		ChangeCamera();
	}

	/// <summary>
	/// Advances to the next camera mode, wrapping after 3, or after 4 in mode 6. Modes 1 and 2
	/// mount the camera on the car's camera points with the CarCameras script disabled; 0, 3 and 4
	/// parent it to this object with the script running.
	/// </summary>
	public void ChangeCamera()
	{
		if (!clone)
		{
			return;
		}
		camPos++;
        if ((int)PhotonNetwork.room.customProperties["mode"] == 6)
        {
            if (camPos > 4)
            {
                camPos = 0;
            }
        }
        else
        {
            if (camPos > 3)
            {
                camPos = 0;
            }
        }
        if (camPos == 0)
		{
            UIObject.instance.pointsMenu.shotBtm.SetActive(false);
            CarCameras.instance.enabled = true;
			CarCameras.instance.GetComponent<Transform>().SetParent(transform);
            CarCameras.instance.mycamera = CarCameras.Cameras.SmoothLookAt;
		}
		else if (camPos == 1)
		{
			CarCameras.instance.enabled = false;
			CarCameras.instance.GetComponent<Transform>().SetParent(_cloneLerp.camera[0]);
			CarCameras.instance.GetComponent<Transform>().localPosition = Vector3.zero;
			CarCameras.instance.GetComponent<Transform>().rotation = _cloneLerp.camera[0].rotation;
		}
		else if (camPos == 2)
		{
			CarCameras.instance.enabled = false;
			CarCameras.instance.GetComponent<Transform>().SetParent(_cloneLerp.camera[1]);
			CarCameras.instance.GetComponent<Transform>().localPosition = Vector3.zero;
			CarCameras.instance.GetComponent<Transform>().rotation = _cloneLerp.camera[1].rotation;
		}
		// The screenshot button is shown only in camera mode 3, the touch-pinch camera.
		if (camPos == 3)
		{
            UIObject.instance.pointsMenu.shotBtm.SetActive(true);
            CarCameras.instance.enabled = true;
				CarCameras.instance.GetComponent<Transform>().SetParent(transform);
                CarCameras.instance.mycamera = CarCameras.Cameras.TouchPinch;
		}
		if (camPos == 4)
		{
            UIObject.instance.pointsMenu.shotBtm.SetActive(false);
            CarCameras.instance.enabled = true;
				CarCameras.instance.GetComponent<Transform>().SetParent(transform);
				CarCameras.instance.mycamera = CarCameras.Cameras.LookAtBall;
		}
    }

	/// <summary>
	/// Keeps the texture for a later VK post and shows it in a preview 540 wide with the screen's
	/// aspect ratio; a 1920×1080 screen gives 540 × 1080 / 1920 = 303 with integer division.
	/// </summary>
	public void NewScreenshot(Texture2D texture)
	{
		Dictionary<string, object> eventParameters = new Dictionary<string, object>();
		eventParameters["Take"] = true;
		AppMetrica.Instance.ReportEvent("Screenshot", eventParameters);
		tempTexture = texture;
        UIObject.instance.screenshotTexture.width = 540;
        UIObject.instance.screenshotTexture.height = 540 * Screen.height / Screen.width;
        UIObject.instance.screenshotTexture.mainTexture = tempTexture;
        UIObject.instance.newScreenshot.SetActive(true);
    }

	/// <summary>
	/// Toggles the points menu with its open or close animation, then checks opacity one second
	/// later, after the animation.
	/// </summary>
	public void SwitchPointsMenu()
	{
		if (!UIObject.instance.pointsMenu.isOn)
		{
            UIObject.instance.pointsMenu.menuAnimation.Play("menuOpen");
		}
		else
		{
            UIObject.instance.pointsMenu.menuAnimation.Play("menuClose");
		}
        UIObject.instance.pointsMenu.isOn = !UIObject.instance.pointsMenu.isOn;
        Invoke("CheckOpacity", 1);
    }

    /// <summary>
    /// Restores the near-transparent points panel only if the opacity setting is 0 and the menu
    /// ended up closed.
    /// </summary>
    void CheckOpacity()
    {
        if (ObscuredPrefs.GetInt("opacity", 2) == 0 && !UIObject.instance.pointsMenu.isOn)
        {
            UIObject.instance.points.color = new Color(1, 1, 1, 0.004f);
        }
    }

    public void SwitchPoliceSiren()
	{
		if (!clone)
		{
			return;
		}
		_cloneLerp.PoliceSiren();
    }

    /// <summary>
    /// Flips traction control and ESP together on all three control schemes, taking the new state
    /// from the arrow controller's TCS flag.
    /// </summary>
    public void SwitchTCS()
	{
		if (!clone)
		{
			return;
		}
		bool tcsB = !clone.GetComponent<MobileArrowCarController>().TCS;
		clone.GetComponent<MobileArrowCarController>().TCS = tcsB;
		clone.GetComponent<MobileCarController>().TCS = tcsB;
		clone.GetComponent<WheelCarController>().TCS = tcsB;
        clone.GetComponent<MobileArrowCarController>().ESP = tcsB;
        clone.GetComponent<MobileCarController>().ESP = tcsB;
        clone.GetComponent<WheelCarController>().ESP = tcsB;
        // When the player has a "handle" property, enabled TCS raises side grip by 1% per point
        // (20 gives 1.2) and disabled TCS returns it to 1; SetWheelsParams then applies the change
        // to the wheels.
        if (PhotonNetwork.player.customProperties.ContainsKey("handle"))
        {
            if (tcsB)
            {
                clone.GetComponent<Axles>().frontAxle.sidewaysGripFactor = 1f + ((int)PhotonNetwork.player.customProperties["handle"] * 0.01f);
                clone.GetComponent<Axles>().rearAxle.sidewaysGripFactor = 1f + ((int)PhotonNetwork.player.customProperties["handle"] * 0.01f);
            }
            else
            {
                clone.GetComponent<Axles>().frontAxle.sidewaysGripFactor = 1f;
                clone.GetComponent<Axles>().rearAxle.sidewaysGripFactor = 1f;
            }
            clone.GetComponent<CarDynamics>().SetWheelsParams();
        }

        UIObject.instance.pointsMenu.tcsBtn.GetComponent<UIButton>().normalSprite = tcsB ? "TCSOn" : "TCSOff";
        UIObject.instance.pointsMenu.tcsBtn.GetComponent<UISprite>().spriteName = tcsB ? "TCSOn" : "TCSOff";
    }

    /// <summary>
    /// Above speed 5 it drops spikes; at 5 or below it places a block. Each use spends a charge and
    /// adds one cooldown to the matching timer that Update counts down.
    /// </summary>
    public void ThrowSpikes()
    {
        if (!clone)
        {
            return;
        }
        if (speed > 5)
        {
            if (UIObject.instance.playerSpikesBlock.spikesCount == 0)
            {
                return;
            }
            _cloneLerp.ThrowSpikes();
            UIObject.instance.playerSpikesBlock.timeWaitSpikes += UIObject.instance.playerSpikesBlock.spikesCooldown;
            UIObject.instance.playerSpikesBlock.spikesCount--;
            UIObject.instance.playerSpikesBlock.Show();
        }
        else
        {
            if (UIObject.instance.playerSpikesBlock.blocksCount == 0)
            {
                return;
            }
            // Refuses to place a block if the box 3.5 units behind the car overlaps a collider on
            // the layers in the mask.
            if (Physics.CheckBox(clone.transform.localPosition - clone.transform.forward * 3.5f, new Vector3(1.62f, 0.4875f, 0.3375f), clone.transform.rotation, 266240))
            {
                return;
            }
            _cloneLerp.ThrowBlock();
            UIObject.instance.playerSpikesBlock.timeWaitBlock += UIObject.instance.playerSpikesBlock.blockCooldown;
            UIObject.instance.playerSpikesBlock.blocksCount--;
            UIObject.instance.playerSpikesBlock.Show();
        }
    }

    /// <summary>
    /// Opens the friend dialog for another player, not for the local PlayFab ID, storing that
    /// player's name and ID on the dialog's PlayerName component.
    /// </summary>
    public void OpenFriendAdd(PlayerName player)
    {
        if (player.playerID != ObscuredPrefs.GetString("PlayFabId"))
        {
            UIObject.instance.friendAdd.GetComponent<PlayerName>().playerName = player.playerName;
            UIObject.instance.friendAdd.GetComponent<PlayerName>().playerID = player.playerID;
            UIObject.instance.chatPanel.SetActive(false);
            UIObject.instance.friendAdd.SetActive(true);
            UIObject.instance.friendAddName.text = Localization.Get("FriendAddName") + player.playerName + "?";
            // NGUI EventDelegate finds FriendAdd by its method name and passes the dialog's
            // PlayerName as its argument, so renaming FriendAdd, BanPlayer or ClaimPlayer breaks
            // these buttons.
            EventDelegate eventDelegateFriend = new EventDelegate(this, "FriendAdd");
            EventDelegate.Parameter param = new EventDelegate.Parameter(UIObject.instance.friendAdd.GetComponent<PlayerName>(), "player");
            eventDelegateFriend.parameters.SetValue((object)param, 0);
            UIObject.instance.friendAddButton.onClick.Clear();
            UIObject.instance.friendAddButton.onClick.Add(eventDelegateFriend);
            // Claims can be made only by players with at least 100 saved total wins.
            if (ObscuredPrefs.GetInt("totalwins") >= 100)
            {
                UIObject.instance.openClaimButton.isEnabled = true;
            }
            else
            {
                UIObject.instance.openClaimButton.isEnabled = false;
            }
            // Moderators also get a ban button, plus a close-room button in modes 4 and 5.
            if (ObscuredPrefs.GetBool("isModerator"))
            {
                if ((int)PhotonNetwork.room.customProperties["mode"] == 4 || (int)PhotonNetwork.room.customProperties["mode"] == 5)
                {
                    UIObject.instance.closeRoomButton.gameObject.SetActive(true);
                }
                UIObject.instance.banUserButton.gameObject.SetActive(true);
                EventDelegate eventDelegateBan = new EventDelegate(this, "BanPlayer");
                param = new EventDelegate.Parameter(UIObject.instance.friendAdd.GetComponent<PlayerName>(), "player");
                eventDelegateBan.parameters.SetValue((object)param, 0);
                UIObject.instance.banUserButton.onClick.Clear();
                UIObject.instance.banUserButton.onClick.Add(eventDelegateBan);
            }
            else
            {
                UIObject.instance.banUserButton.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Swaps the friend dialog for the claim dialog and points its button at ClaimPlayer, using the
    /// same PlayerName stored by OpenFriendAdd.
    /// </summary>
    public void OpenClaimMenu()
    {
        UIObject.instance.friendAdd.SetActive(false);
        UIObject.instance.claimAdd.SetActive(true);
        EventDelegate eventDelegateFriend = new EventDelegate(this, "ClaimPlayer");
        EventDelegate.Parameter param = new EventDelegate.Parameter(UIObject.instance.friendAdd.GetComponent<PlayerName>(), "player");
        eventDelegateFriend.parameters.SetValue((object)param, 0);
        UIObject.instance.claimAddButton.onClick.Clear();
        UIObject.instance.claimAddButton.onClick.Add(eventDelegateFriend);
    }

    /// <summary>
    /// Sends a claim against the player's ID to the "Claim" CloudScript function and reports the
    /// result in the friend dialog.
    /// </summary>
    public void ClaimPlayer(PlayerName player)
    {
        ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest
        {
            FunctionName = "Claim",
            FunctionParameter = new
            {
                Hashes = player.playerID
            }
        };
        PlayFabClientAPI.ExecuteCloudScript(request,
            result =>
            {
                print(result.FunctionResult.ToString());
                UIObject.instance.friendAdd.SetActive(true);
                UIObject.instance.claimAdd.SetActive(false);
                JSONNode json = JSON.Parse(result.FunctionResult.ToString());
                // A "ban" result kicks the target through the KickBan RPC on the mode's view
                // object, sent only to the Photon player whose user ID matches.
                if (json["ban"] != null)
                {
                    if (json["ban"].AsBool)
                    {
                        UIObject.instance.friendAddName.text = Localization.Get("ClaimBan");
                        foreach (PhotonPlayer photonPlayer in PhotonNetwork.playerList)
                        {
                            if (photonPlayer.userId == player.playerID)
                            {
                                if ((int)PhotonNetwork.room.customProperties["mode"] == 0 || (int)PhotonNetwork.room.customProperties["mode"] == 1)
                                {
                                    GameArcadeManager.instance.photonView.RPC("KickBan", photonPlayer);
                                }
                                if ((int)PhotonNetwork.room.customProperties["mode"] == 2 || (int)PhotonNetwork.room.customProperties["mode"] == 8)
                                {
                                    CrownView.instance.photonView.RPC("KickBan", photonPlayer);
                                }
                                if ((int)PhotonNetwork.room.customProperties["mode"] == 3 || (int)PhotonNetwork.room.customProperties["mode"] == 9)
                                {
                                    BombView.instance.photonView.RPC("KickBan", photonPlayer);
                                }
                                if ((int)PhotonNetwork.room.customProperties["mode"] == 4 || (int)PhotonNetwork.room.customProperties["mode"] == 5)
                                {
                                    FreeplayView.instance.photonView.RPC("KickBan", photonPlayer);
                                }
                                if ((int)PhotonNetwork.room.customProperties["mode"] == 6)
                                {
                                    BallView.instance.photonView.RPC("KickBan", photonPlayer);
                                }
                                if ((int)PhotonNetwork.room.customProperties["mode"] == 7)
                                {
                                    CarnageView.instance.photonView.RPC("KickBan", photonPlayer);
                                }
                            }
                        }
                    }
                }
                // The "claim" field, when present, picks the sent or not-sent message.
                if (json["claim"] != null && json["claim"].AsBool)
                {
                    UIObject.instance.friendAddName.text = Localization.Get("ClaimSent");
                }
                if (json["claim"] != null && !json["claim"].AsBool)
                {
                    UIObject.instance.friendAddName.text = Localization.Get("ClaimNotSent");
                }
            }, OnPlayfabError);
    }

    /// <summary>
    /// Asks the "BanPlayer" CloudScript function to ban the player by ID; on a ban it announces it
    /// in chat in modes 4 and 5 and kicks the player through the mode's view object.
    /// </summary>
    public void BanPlayer(PlayerName player)
    {
        ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest
        {
            FunctionName = "BanPlayer",
            FunctionParameter = new
            {
                Hashes = player.playerID
            }
        };
        PlayFabClientAPI.ExecuteCloudScript(request,
            result =>
            {
                UIObject.instance.OpenChat();
                JSONNode json = JSON.Parse(result.FunctionResult.ToString());
                if (json["ban"].AsBool)
                {
                    if ((int)PhotonNetwork.room.customProperties["mode"] == 4 || (int)PhotonNetwork.room.customProperties["mode"] == 5)
                    {
                        PhotonChat.Instance.SendBan(player.playerName);
                    }
                    foreach (PhotonPlayer photonPlayer in PhotonNetwork.playerList)
                    {
                        if (photonPlayer.userId == player.playerID)
                        {
                            if ((int)PhotonNetwork.room.customProperties["mode"] == 0 || (int)PhotonNetwork.room.customProperties["mode"] == 1)
                            {
                                GameArcadeManager.instance.photonView.RPC("KickBan", photonPlayer);
                            }
                            if ((int)PhotonNetwork.room.customProperties["mode"] == 2 || (int)PhotonNetwork.room.customProperties["mode"] == 8)
                            {
                                CrownView.instance.photonView.RPC("KickBan", photonPlayer);
                            }
                            if ((int)PhotonNetwork.room.customProperties["mode"] == 3 || (int)PhotonNetwork.room.customProperties["mode"] == 9)
                            {
                                BombView.instance.photonView.RPC("KickBan", photonPlayer);
                            }
                            if ((int)PhotonNetwork.room.customProperties["mode"] == 4 || (int)PhotonNetwork.room.customProperties["mode"] == 5)
                            {
                                FreeplayView.instance.photonView.RPC("KickBan", photonPlayer);
                            }
                            if ((int)PhotonNetwork.room.customProperties["mode"] == 6)
                            {
                                BallView.instance.photonView.RPC("KickBan", photonPlayer);
                            }
                            if ((int)PhotonNetwork.room.customProperties["mode"] == 7)
                            {
                                CarnageView.instance.photonView.RPC("KickBan", photonPlayer);
                            }
                        }
                    }
                }
            }, OnPlayfabError);
    }

    /// <summary>
    /// Sends a PlayFab friend request; when a friendship is created it opens chat and, in modes 4
    /// and 5, posts a friend-added chat message.
    /// </summary>
    public void FriendAdd(PlayerName player)
    {
        AddFriendRequest request = new AddFriendRequest
        {
            FriendPlayFabId = player.playerID
        };
        PlayFabClientAPI.AddFriend(request,
            result =>
            {
                if (result.Created)
                {
                    UIObject.instance.OpenChat();
                    if ((int)PhotonNetwork.room.customProperties["mode"] == 4 || (int)PhotonNetwork.room.customProperties["mode"] == 5)
                    {
                        PhotonChat.Instance.SendFriendAdd(player.playerName);
                    }
                }
            }, OnPlayfabError);
    }

    /// <summary>
    /// Shared error handler for the PlayFab calls above: banned, name-unavailable and
    /// invalid-signature errors disconnect both Photon and chat, and an already-friends error is
    /// shown in the dialog.
    /// </summary>
    private void OnPlayfabError(PlayFabError error)
    {
        Debug.Log(error.Error + " : " + error.ErrorMessage);
        if (error.Error == PlayFabErrorCode.AccountBanned || error.Error == PlayFabErrorCode.NameNotAvailable || error.Error == PlayFabErrorCode.InvalidSignature)
        {
            PhotonNetwork.Disconnect();
            GetComponent<PhotonChat>().Disconnect();
        }
        if (error.Error == PlayFabErrorCode.UsersAlreadyFriends)
        {
            UIObject.instance.friendAddName.text = Localization.Get("FriendUsersAlreadyFriends");
        }
    }

    /// <summary>
    /// Reports the start of a post, marks a post as pending and starts VK login if needed; Update
    /// begins the upload once the user is logged in.
    /// </summary>
    public void PostVK()
    {
        var DictAppMetrika = new Dictionary<string, object>();
        DictAppMetrika["PostVK"] = "Start";
        AppMetrica.Instance.ReportEvent("Screenshot", DictAppMetrika);
        postedVK = false;
        if (!vkapi.isUserLoggedIn)
        {
            vkapi.Login();
        }
    }

    /**  Get Upload URL for photos.  */
    private void VKGetUploadURL()
    {

        // First of four chained VK calls: fetch a wall upload URL, upload the JPEG, save it as a
        // wall photo, then post it; each step's callback starts the next one.
        string request = "photos.getWallUploadServer?user_id=" + VkApi.currentToken.user_id;
        vkapi.Call(request, OnVKGetUploadURL);
    }

    /// <summary>
    /// Any VK error is printed and ends the chain at that step.
    /// </summary>
    private void OnVKGetUploadURL(VkResponseRaw e, object[] s)
    {
        if (e.ei != null)
        {
            print(e.ei.error_msg);
            return;
        }

        JSONNode json = JSON.Parse(e.text);
        string url = json["response"]["upload_url"];
        // Uploads tempTexture as JPEG to the URL from the response, so NewScreenshot must have run
        // beforehand.
        vkapi.UploadToserverCall(url, OnUpload, tempTexture.EncodeToJPG(), "newPhoto.jpg", "image/jpg");

    }

    private void OnUpload(VkResponseRaw e, object[] s)
    {
        if (e.ei != null)
        {
            print(e.ei.error_msg);
            return;
        }

        JSONNode json = JSON.Parse(e.text);
        // Passes the upload's photo, server and hash fields back to VK to save the picture as a
        // wall photo.
        string request = "photos.saveWallPhoto?user_id=" + VkApi.currentToken.user_id + "&photo=" + json["photo"] + "&server=" + json["server"] + "&hash=" + json["hash"];
        vkapi.Call(request, OnSavePhoto);
    }

    private void OnSavePhoto(VkResponseRaw e, object[] s)
    {
        if (e.ei != null)
        {
            print(e.ei.error_msg);
            return;
        }

        JSONNode json = JSON.Parse(e.text);
        // Attaches the saved photo by the owner's user ID and the photo ID returned by the
        // previous step, with a fixed message.
        string request = "wall.post?owner_id=" + VkApi.currentToken.user_id + "&friends_only=0&attachments=photo" + VkApi.currentToken.user_id + "_" + json["response"][0]["id"] + "&message=Играю в Russian Rider Online.\nСкачать можно на Android: https://app.example/android\nНа iOS: https://app.example/ios";
        vkapi.Call(request, OnWallPost);
    }

    /// <summary>
    /// Reports the post as done and closes the screenshot menu.
    /// </summary>
    private void OnWallPost(VkResponseRaw e, object[] s)
    {
        var DictAppMetrika = new Dictionary<string, object>();
        DictAppMetrika["PostVK"] = "Done";
        AppMetrica.Instance.ReportEvent("Screenshot", DictAppMetrika);
        UIObject.instance.CloseShotMenu();
    }

    /// <summary>
    /// Parses a VK response and returns true, logging the error node, when it has an "error" field.
    /// </summary>
    private bool doesResponseContainsError(String resp)
    {
        JSONNode jsonResp = JSON.Parse(resp);


        if (jsonResp["error"] != null)
        {
            Debug.Log(jsonResp["error"]);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Hides the controls and shows the exit dialog; in modes 0, 1, 2, 3 and 6 the exit dialog also
    /// shows the no-money label.
    /// </summary>
    public void AskForExit()
    {
        UIObject.instance.controller.SetActive(false);
        UIObject.instance.exitMenu.SetActive(true);
        if (PhotonNetwork.inRoom)
        {
            if ((int)PhotonNetwork.room.customProperties["mode"] == 0 || (int)PhotonNetwork.room.customProperties["mode"] == 1 || (int)PhotonNetwork.room.customProperties["mode"] == 2 || (int)PhotonNetwork.room.customProperties["mode"] == 3 || (int)PhotonNetwork.room.customProperties["mode"] == 6)
            {
                UIObject.instance.noMoneyLabel.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Closes the exit dialog and restores the controls, checking each UI object first since either
    /// may already be gone.
    /// </summary>
    public void DontExit()
    {
        if (UIObject.instance.controller)
        {
            UIObject.instance.controller.SetActive(true);
        }
        if (UIObject.instance.exitMenu)
        {
            UIObject.instance.exitMenu.SetActive(false);
        }
    }

    /// <summary>
    /// Sends the driven distance to the "StatUpdate" CloudScript function and adds it to the local
    /// totals only when the call succeeds.
    /// </summary>
    public void ExitGame()
    {
        if (PlayFabClientAPI.IsClientLoggedIn())
        {
            int dist = (int)(totalDistance * 100);
            ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest
            {
                FunctionName = "StatUpdate",
                FunctionParameter = new
                {
                    CloudStatistic = "distance",
                    DataStat = "distance",
                    NewValue = dist
                }
            };
            PlayFabClientAPI.ExecuteCloudScript(request,
                distresult =>
                {
                    ObscuredPrefs.SetInt("totaldistance", ObscuredPrefs.GetInt("totaldistance") + dist);
                    ObscuredPrefs.SetInt("monthdistance", ObscuredPrefs.GetInt("monthdistance") + dist);
                }, error => { Debug.Log(error.ErrorMessage); }); //post distance to leaderboard
            if (PhotonNetwork.inRoom)
            {
                // Leaving mode 3 while holding the bomb before the round ends counts as an exit
                // penalty: each one lengthens the saved cooldown by 30 seconds (a third gives 90),
                // sets a reset time one day ahead and logs a "bomb_exit" event.
                if ((int)PhotonNetwork.room.customProperties["mode"] == 3)
                {
                    if (BombView.instance.bombOwner == PhotonNetwork.player && !BombView.instance.ended)
                    {
                        ObscuredPrefs.SetInt("exitmode3", ObscuredPrefs.GetInt("exitmode3") + 1);
                        ObscuredPrefs.SetLong("cooldownmode3", DateTime.Now.AddSeconds(30 * ObscuredPrefs.GetInt("exitmode3")).ToBinary());
                        ObscuredPrefs.SetLong("resetmode3", DateTime.Now.AddDays(1).ToBinary());
                        WriteClientPlayerEventRequest pveRequest = new WriteClientPlayerEventRequest()
                        {
                            EventName = "bomb_exit"
                        };
                        PlayFabClientAPI.WritePlayerEvent(pveRequest,
                            result => { }, error => { Debug.Log(error.ErrorMessage); });
                    }
                }
            }
        }
        if (PhotonNetwork.inRoom)
        {
            PhotonNetwork.LeaveRoom(true);
        }
        // With chance interstitialChance (default 0.4), a loaded ad and ads not disabled, an
        // interstitial is shown and the Garage scene loads in Update after it is shown; otherwise
        // the scene loads now.
        if (UnityEngine.Random.value < ObscuredPrefs.GetFloat("interstitialChance", 0.4f) && AppodealAds.Unity.Api.Appodeal.isLoaded(AppodealAds.Unity.Api.Appodeal.INTERSTITIAL) && !ObscuredPrefs.GetBool("donateadsoff"))
        {
            AppodealAds.Unity.Api.Appodeal.setInterstitialCallbacks(this);
            AppodealAds.Unity.Api.Appodeal.show(AppodealAds.Unity.Api.Appodeal.INTERSTITIAL);
        }
        else
        {
            if (PhotonNetwork.connected)
            {
                PhotonNetwork.isMessageQueueRunning = false;
            }
            SceneManager.LoadScene("Garage");
        }
    }

	/// <summary>
	/// NaN in position, rotation or velocity means the physics state is unusable: the Rigidbody is
	/// destroyed, which FixedUpdate notices once the destroy has taken effect and rebuilds, and the
	/// car is moved back to the saved pose.
	/// </summary>
	void CheckBug()
	{
		if (float.IsNaN(_cloneTransform.position.x) || float.IsNaN(_cloneTransform.rotation.eulerAngles.x) || float.IsNaN(_cloneRigidbody.velocity.x))
		{
			Destroy(_cloneRigidbody);
			Respawn();
		}
	}

    public void onInterstitialLoaded(bool isPrecache)
    {
    }

    public void onInterstitialFailedToLoad()
    {
    }

    /// <summary>
    /// Only this ad callback does anything; it raises the flag that Update uses to load the Garage
    /// scene.
    /// </summary>
    public void onInterstitialShown()
    {
        interstitialShown = true;
    }

    public void onInterstitialClosed()
    {
    }

    public void onInterstitialClicked()
    {
    }

    public void onInterstitialExpired()
    {
    }
}
