/*
 * Keeps one car in step across a Photon room and fits it to the room's game mode. Start reads the
 * room's "mode" property, registers the car with that mode's manager, and spawns the mode's extras
 * (crown, bomb, weapons, overhead line). It then scales drivetrain, axle and controller values
 * from the owner's upgrade properties. The owner streams pose, velocity, gear and inputs in
 * OnPhotonSerializeView; other clients read them there, and FixedUpdate eases the rigidbody toward
 * the extrapolated pose unless a box check at the target overlaps something. currentPathObj and
 * currentLap are counters whose meaning depends on the mode; the owner changes them and RPCs copy
 * them to everyone else.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// photonView, from Photon.MonoBehaviour, is used all through this class, so the car cannot work
/// without a PhotonView.
/// </summary>
[RequireComponent(typeof(PhotonView))]
public class LerpCar : Photon.MonoBehaviour
{
	/// <summary>
	/// Prefab instantiated in Start as the floating name label above cars owned by other players.
	/// </summary>
	public Object playerNameLabel;
	/// <summary>
	/// Prefab instantiated in Start as a PlayerLine in modes 5 and 7 only.
	/// </summary>
	public Object playerLine;

	/// <summary>
	/// Prefab that AddSpikes spawns three units behind the car on every client.
	/// </summary>
	public Object spikes;
	
	/// <summary>
	/// Default mount for the first turbo flame, used when the current skin has no customFlame.
	/// </summary>
	public Transform flame;
	/// <summary>
	/// Optional default mount for the second turbo flame; nothing is spawned there if it is unset
	/// and the skin has no customFlame2.
	/// </summary>
	public Transform flame2;
	[HideInInspector]
	public ParticleSystem flamePS;
	[HideInInspector]
	public ParticleSystem flamePS2;
	[HideInInspector]
	public ParticleSystem flamePS3;
	[HideInInspector]
	public ParticleSystem flamePS4;
	[HideInInspector]
	public GameObject cloneLabel;
	[HideInInspector]
	public GameObject cloneLine;

	/// <summary>
	/// Fetched lazily the first time a packet is read.
	/// </summary>
	private PhotonCarConroller photonCarController;
	private CarSkin carSkin;
	/// <summary>
	/// Control scheme from prefs: 1 selects MobileArrowCarController, 0 selects
	/// MobileCarController, anything else WheelCarController. It decides whose inputs the owner
	/// streams.
	/// </summary>
	private int upravlenie;

	/// <summary>
	/// Update ends a mode 2 or 3 round once this reaches 120 s on the owner or 130 s on other
	/// clients; SyncTime sets it.
	/// </summary>
	public ObscuredFloat timeWithCrown = 0;
	/// <summary>
	/// Countdown in seconds that Update lowers each frame. ThrowSpikes sets it to 60 and
	/// SetTirePuncture sets it to the puncture length; a puncture clears once it reaches zero.
	/// </summary>
	public ObscuredFloat timeWaitCrown = 0;
		
	/// <summary>
	/// Mode-dependent counter: the next waypoint index in modes 0/1, coins in modes 4/5, and hit
	/// points in mode 7 (starts at 100).
	/// </summary>
	public int currentPathObj = 0;
    /// <summary>
    /// Lap count in modes 0/1; in mode 5 UpdateBusted raises it, and Update compares it with
    /// currentPathObj to show the wanted marker.
    /// </summary>
    public int currentLap = 0;
    /// <summary>
    /// Pairs a waypoint index with a time value.
    /// </summary>
    public class PointTime
    {
    	public int pathObj;
    	public float time;

    	public PointTime(int p, float t)
    	{
    		pathObj = p;
    		time = t;
    	}
    }
    public List<PointTime> pointTimes;
	/// <summary>
	/// Distance, in the car's local space, at which the owner counts the current waypoint as
	/// reached.
	/// </summary>
	private float distFromPath = 50.0f;
	/// <summary>
	/// In modes 0/1 Start fills this from the arcade path group's children.
	/// </summary>
	public Transform[] path;
    public Transform[] camera;
	public GameObject waypoint;
	public GameObject waypointBomb;
	/// <summary>
	/// Box whose size and offset are the shape for the overlap checks before a remote car is moved;
	/// SetGhost switches its layer.
	/// </summary>
	public Collider trigger;
	public Collider triggerChase;
	/// <summary>
	/// Extra colliders that always take the same layer as trigger.
	/// </summary>
	public Collider[] colliders;

	public GameObject myCrown;
	public GameObject myBomb;
	public Transform minigunPos;
	[HideInInspector]
	public GameObject minigun;
	[HideInInspector]
	public GameObject rocket;
	[HideInInspector]
	public GameObject carOnFire;
	/// <summary>
	/// Seconds a puncture lasts; this car's value is sent with SetTirePuncture so every client uses
	/// the same length.
	/// </summary>
	private float puncturecd = 20.0f;
	[HideInInspector]
	public ObscuredFloat blockpower = 0.5f;
	[HideInInspector]
	public GameObject bulletSparks;

	private Rigidbody _rigidbody;
	public bool isCop = false;
	public bool isGhost = false;
	public bool policeSirenOn = false;
	public bool tireRuncture = false;
	public bool tireRunctureSoundPlayed = false;
	public Animation policeFlash;
	[HideInInspector]
	public Vector3 lastVelocity;
	/// <summary>
	/// Photon timestamp of the last packet read, used to work out timeDif.
	/// </summary>
	private double tt = 0;

	[Header("Photon")]
	public Vector3 pos;
	public Vector3 vel;
	public Vector3 angVel;
	public Vector3 rot;
	private int gear;
	private float rpm;
	private float throttleInput;
	private float brakeInput;
	private float steerInput;
	private float handbrakeInput;

	/// <summary>
	/// Seconds between the last two received packets; FixedUpdate extrapolates pos by vel times
	/// this value.
	/// </summary>
	private float timeDif;

	[HideInInspector]
	public string clan;
	/// <summary>
	/// Whether the wheels of this distant remote car currently have physics off, so the wheel flags
	/// only change when the 200-unit boundary is crossed.
	/// </summary>
	private bool disablePhysics;
	[HideInInspector]
	public byte clanLevel = 1;
	[HideInInspector]
	public float lastFlameContact;

	/// <summary>
	/// Trigger position relative to the car root, so overlap checks are centred on the trigger and
	/// not on the pivot.
	/// </summary>
	public Vector3 triggerOffset;

	void Awake()
	{
		_rigidbody = GetComponent<Rigidbody>();
		carSkin = GetComponent<CarSkin>();

		// In the scene with build index 1 the car is switched off. Start, Update and FixedUpdate
		// do not run while the component is disabled, so none of the room lookups below happen
		// there.
		if (SceneManager.GetActiveScene().buildIndex == 1)
		{
			photonView.enabled = false;
			enabled = false;
		}
	}

	/// <summary>
	/// Set when a remote car is too far from its network position to be eased; the next packet read
	/// then snaps it there.
	/// </summary>
	private bool far = false;

	void Start()
	{
		// Puts every collider and visual on its normal, non-ghost layer before the mode setup
		// runs.
		UnsetGhost();

		if (photonView.isMine)
		{
			// Lets the owner's client resume handling incoming Photon messages.
			PhotonNetwork.isMessageQueueRunning = true;
		}

		// The room's "mode" property picks the setup. In each branch the car joins the mode
		// manager's list, and only the owner calls CallPlayerReady, so each player reports ready
		// once.
		if ((int)PhotonNetwork.room.customProperties["mode"] == 2 || (int)PhotonNetwork.room.customProperties["mode"] == 8)
		{
			CrownView.instance.AddToListCars(this);

			if (photonView.isMine)
			{
				CrownView.instance.CallPlayerReady();
			}

			// Crown model parented under myCrown, placed one unit down along the car's up axis.
			GameObject crownClone = Instantiate(Resources.Load("Game/Crown") as GameObject, myCrown.transform.position - transform.up, myCrown.transform.rotation, myCrown.transform);
		}
        else if ((int)PhotonNetwork.room.customProperties["mode"] == 3 || (int)PhotonNetwork.room.customProperties["mode"] == 9)
        {
            BombView.instance.AddToListCars(this);

            if (photonView.isMine)
            {
                BombView.instance.CallPlayerReady();
            }

            GameObject BombClone = Instantiate(Resources.Load("Game/Bomb") as GameObject, myBomb.transform.position, myBomb.transform.rotation, myBomb.transform);
        }
        else if ((int)PhotonNetwork.room.customProperties["mode"] == 6)
        {
            BallView.instance.AddToListCars(this);

            if (photonView.isMine)
            {
                BallView.instance.CallPlayerReady();
            }
        }
        else if ((int)PhotonNetwork.room.customProperties["mode"] == 7)
        {
        	CarnageView.instance.AddToListCars(this);
        	// Mode 7 uses currentPathObj as hit points; UpdateHP and MakeMinigunDamage keep it
        	// within 0..100.
        	currentPathObj = 100;

            if (photonView.isMine)
            {
                CarnageView.instance.CallPlayerReady();
            }

            // Update points the line at the camera and fills it from currentPathObj as hp.
            cloneLine = (GameObject)Instantiate(playerLine);
            cloneLine.transform.parent = transform;
            cloneLine.GetComponent<PlayerLine>().pivot.transform.localScale = new Vector3(1, 0.5f, 1);
            cloneLine.GetComponent<PlayerLine>().line.localScale = Vector3.zero;
            cloneLine.transform.localPosition = new Vector3(0, 1.55f, 0);

            minigun = Instantiate(Resources.Load("Minigun") as GameObject, minigunPos.position, minigunPos.rotation, transform);
            rocket = Instantiate(Resources.Load("Rocketlauncher") as GameObject, transform.position, minigunPos.rotation, transform);

            // The weapons belong to the car's Photon owner, not to the client that spawned them.
            minigun.GetComponent<Weapon>().owner = photonView.owner;
            rocket.GetComponent<Weapon>().owner = photonView.owner;

            if (!photonView.isMine)
            {
            	// On remote cars the launcher's moving part goes on layer 18, the layer SetGhost
            	// gives remote colliders.
            	rocket.GetComponent<Weapon>().movingPart.layer = 18;
            }

            print("isMessageQueueRunning true");
        }
		else if ((int)PhotonNetwork.room.customProperties["mode"] == 4)
		{
			FreeplayView.instance.AddToListCars(this);

			// Free roam has no ready phase, so all four controllers are started at once.
			GetComponent<MobileArrowCarController>().gameStarted = true;
			GetComponent<MobileCarController>().gameStarted = true;
			GetComponent<WheelCarController>().gameStarted = true;
			GetComponent<PhotonCarConroller>().gameStarted = true;

            if (!photonView.isMine)
            {
                // A non-owner asks the owner for the current coin count; AskForCoins answers with
                // SetCoins to this player only.
                photonView.RPC("AskForCoins", photonView.owner, PhotonNetwork.player);

                // In scene 13 with skin category "0", a non-owner also asks for the potato bag
                // count, which AskForPotatos sends back as TakePotato(255, bags).
                if (SceneManager.GetActiveScene().buildIndex == 13 && 
                    (int)PhotonNetwork.room.customProperties["mode"] == 4 && 
                    carSkin.obscuredSelectedSkin == "0")
                {
                    photonView.RPC("AskForPotatos", photonView.owner);
                }
            }
		}
		else if ((int)PhotonNetwork.room.customProperties["mode"] == 5)
		{
			FreeplayView.instance.AddToListCars(this);

			GetComponent<MobileArrowCarController>().gameStarted = true;
			GetComponent<MobileCarController>().gameStarted = true;
			GetComponent<WheelCarController>().gameStarted = true;
			GetComponent<PhotonCarConroller>().gameStarted = true;

			cloneLine = (GameObject)Instantiate(playerLine);
            cloneLine.transform.parent = transform;
            cloneLine.GetComponent<PlayerLine>().line.localScale = Vector3.zero;
            cloneLine.transform.localPosition = new Vector3(0, 1.55f, 0);

            // int.Parse throws if the skin category string is not numeric. The owner reads the
            // chosen car from prefs; others read the owner's "skin" property.
            int sChoice = int.Parse(carSkin.obscuredSelectedSkin);
            int selectedCar = photonView.isMine ? ObscuredPrefs.GetInt("selectedSkin" + sChoice) : (int)photonView.owner.customProperties["skin"];
            // Cops get the flashing lights and keep the default fuel, puncture and block values;
            // only non-cop owners load their upgrades.
            if (Menu.IsCop(sChoice, selectedCar))
            {
                isCop = true;
                if (policeFlash)
				{
					policeFlash.Play();
				}
            }
            else
            {
            	if (photonView.isMine)
            	{
                    // Upgrade levels are read from prefs under the skin prefix, the chosen car and
                    // the stat name. Fuel is 50 + 10 per level (level 3 gives 80), and puncture
                    // time is 20 − 2 per level (level 3 gives 14).
                    FreeplayView.instance.maxfuel = 50 + 10 * ObscuredPrefs.GetInt(GetComponent<CarSkin>().obscuredSkinPrefix + ObscuredPrefs.GetInt("selectedSkin" + GetComponent<CarSkin>().obscuredSelectedSkin) + "fuel");
                    puncturecd = 20 - 2 * ObscuredPrefs.GetInt(GetComponent<CarSkin>().obscuredSkinPrefix + ObscuredPrefs.GetInt("selectedSkin" + GetComponent<CarSkin>().obscuredSelectedSkin) + "puncturecd");
                    blockpower = 0.5f + 0.1f * ObscuredPrefs.GetInt(GetComponent<CarSkin>().obscuredSkinPrefix + ObscuredPrefs.GetInt("selectedSkin" + GetComponent<CarSkin>().obscuredSelectedSkin) + "blockpower");
                }
                  
                isCop = false;
            }

            if (!photonView.isMine)
            {
                // A non-owner asks for both currentLap and currentPathObj; AskForCoinsBusted
                // replies with SetPath.
                photonView.RPC("AskForCoinsBusted", photonView.owner, PhotonNetwork.player);
            }
		}
		else if ((int)PhotonNetwork.room.customProperties["mode"] == 0 || (int)PhotonNetwork.room.customProperties["mode"] == 1)
		{
			GameArcadeManager.instance.AddToListCars(this);

			if (photonView.isMine)
			{
				GameArcadeManager.instance.CallPlayerReady();
			}
			
			// GetComponentsInChildren puts pathGroup's own transform first, and RemoveAt(0) drops
			// it, so path holds only the waypoints, in hierarchy order.
			List<Transform> mlist = new List<Transform>(GameArcadeManager.instance.pathGroup.GetComponentsInChildren<Transform>());

			mlist.RemoveAt(0); 

			path = mlist.ToArray(); 
		}

		// Cars owned by other players take their look from the owner's custom properties; the
		// local player's car takes it from local prefs.
		if (!photonView.isMine && !photonView.isSceneView)
		{
			if (photonView.owner.customProperties.ContainsKey("clan"))
			{
				clan = photonView.owner.customProperties["clan"].ToString();
			}
			if (photonView.owner.customProperties.ContainsKey("clanlevel"))
			{
				// Unboxing needs the exact stored type, so "clanlevel" has to be stored as a byte
				// and "skin" and "clearance" as int and float, or the cast throws.
				clanLevel = (byte)photonView.owner.customProperties["clanlevel"];
			}
            if (photonView.owner.customProperties.ContainsKey("skin"))
            {
                carSkin.selectedSkin = (int)photonView.owner.customProperties["skin"];
            }
			carSkin.SetSkin();
			if (photonView.owner.customProperties.ContainsKey("clearance"))
			{
				carSkin.ViewClearance((float)photonView.owner.customProperties["clearance"], 1, 1);
			}
			else
			{
				carSkin.ViewDefaultClearance();
			}
			cloneLabel = (GameObject)Instantiate(playerNameLabel);
			cloneLabel.transform.parent = transform;
			// The label is "[clan]" followed by the player name, with [b], [u] and [i] tags and
			// their closing forms removed, e.g. "[b]Max[/b]" becomes "Max".
			cloneLabel.GetComponent<TextMesh>().text = (!string.IsNullOrEmpty(clan) ? "[" + clan + "]" : string.Empty) + System.Text.RegularExpressions.Regex.Replace(photonView.owner.name, @"(\[\/?[bui]{1}\])", string.Empty);
			cloneLabel.transform.localPosition = new Vector3(0, 2.2f, 0);
			// In team modes 6, 8 and 9 the label is coloured red or blue by team; in other modes
			// it keeps the prefab's colour.
			if ((int)PhotonNetwork.room.customProperties["mode"] == 6 || (int)PhotonNetwork.room.customProperties["mode"] == 8 || (int)PhotonNetwork.room.customProperties["mode"] == 9)
			{
				if (photonView.owner.GetTeam() == PunTeams.Team.red)
				{
					cloneLabel.GetComponent<TextMesh>().color = new Color(0.847058823529412f, 0.192156862745098f, 0.192156862745098f);
				}
				else if (photonView.owner.GetTeam() == PunTeams.Team.blue)
				{
					cloneLabel.GetComponent<TextMesh>().color = new Color(0.192156862745098f, 0.470588235294118f, 0.847058823529412f);
				}
			}

			if (photonView.owner.customProperties.ContainsKey("plate") && photonView.owner.customProperties.ContainsKey("region"))
			{
				carSkin.SetPlates(photonView.owner.customProperties["plate"].ToString(), photonView.owner.customProperties["region"].ToString());
			}
		}
		else
		{
			// The local car reads its clan id from prefs and its clan level from the clanData JSON
			// stored there.
			if (ObscuredPrefs.HasKey("clanId"))
			{
				clan = ObscuredPrefs.GetString("clanId");
			}
			if (!string.IsNullOrEmpty(ObscuredPrefs.GetString("clanData")))
			{
				ClanData data = PlayFab.PluginManager.GetPlugin<PlayFab.ISerializerPlugin>(PlayFab.PluginContract.PlayFab_Serializer).DeserializeObject<ClanData>(ObscuredPrefs.GetString("clanData"));
				clanLevel = (byte)data.level;
			}

			// The player's own car hides its waypoint markers.
			if (waypoint)
			{
				waypoint.SetActive(false);
			}
			if (waypointBomb)
			{
				waypointBomb.SetActive(false);
			}
			// The local car's trigger and colliders go on layer 17; SetGhost puts remote ones on
			// 18.
			trigger.gameObject.layer = 17;
            foreach (var o in colliders)
            {
                o.gameObject.layer = 17;
            }
        }

		// Defaults to 1, the arrow controller, when no scheme is saved.
		upravlenie = ObscuredPrefs.GetInt("upravlenie", 1);
		GetComponent<CarDynamics>().skidmarks = Skidmarks.instance;

		// "turbo" is unboxed without a ContainsKey check, so every owner must have it set as a
		// bool.
		if ((bool)photonView.owner.customProperties["turbo"])
		{
			// Each flame uses the skin's own mount when it has one and otherwise the default
			// mount; flames 3 and 4 exist only on skins that define them.
			if (carSkin.skins[carSkin.realSelected].customFlame != null)
			{
				flamePS = Instantiate(Resources.Load("Game/Flame") as GameObject, carSkin.skins[carSkin.realSelected].customFlame.transform.position, carSkin.skins[carSkin.realSelected].customFlame.transform.rotation, carSkin.skins[carSkin.realSelected].customFlame.transform).GetComponent<ParticleSystem>();
			}
			else
			{
			    flamePS = Instantiate(Resources.Load("Game/Flame") as GameObject, flame.transform.position, flame.transform.rotation, flame.transform).GetComponent<ParticleSystem>();
			}
			if (carSkin.skins[carSkin.realSelected].customFlame2 != null)
			{
				flamePS2 = Instantiate(Resources.Load("Game/Flame") as GameObject, carSkin.skins[carSkin.realSelected].customFlame2.transform.position, carSkin.skins[carSkin.realSelected].customFlame2.transform.rotation, carSkin.skins[carSkin.realSelected].customFlame2.transform).GetComponent<ParticleSystem>();
			}
			else if (flame2)
			{
				flamePS2 = Instantiate(Resources.Load("Game/Flame") as GameObject, flame2.transform.position, flame2.transform.rotation, flame2.transform).GetComponent<ParticleSystem>();
			}
			if (carSkin.skins[carSkin.realSelected].customFlame3 != null)
			{
				flamePS3 = Instantiate(Resources.Load("Game/Flame") as GameObject, carSkin.skins[carSkin.realSelected].customFlame3.transform.position, carSkin.skins[carSkin.realSelected].customFlame3.transform.rotation, carSkin.skins[carSkin.realSelected].customFlame3.transform).GetComponent<ParticleSystem>();
			}
			if (carSkin.skins[carSkin.realSelected].customFlame4 != null)
			{
				flamePS4 = Instantiate(Resources.Load("Game/Flame") as GameObject, carSkin.skins[carSkin.realSelected].customFlame4.transform.position, carSkin.skins[carSkin.realSelected].customFlame4.transform.rotation, carSkin.skins[carSkin.realSelected].customFlame4.transform).GetComponent<ParticleSystem>();
			}
			
			GetComponent<MobileArrowCarController>().turbo = true;
			GetComponent<MobileCarController>().turbo = true;
			GetComponent<WheelCarController>().turbo = true;
			GetComponent<PhotonCarConroller>().turbo = true;

			// Turbo sets maxPower before the engine multiplier below, so engine upgrades scale the
			// turbo value.
			GetComponent<Drivetrain>().maxPower = 210;
		}

		if (photonView.owner.customProperties.ContainsKey("engine"))
		{
			// Engine level n scales torque and power by 1 + n/100 and cuts shift time by 2.5% per
			// level, capped at 50%. Throttle time drops 2% per level, capped at 40%. For n = 10:
			// power ×1.1, shiftTime ×0.75, throttleTime ×0.8.
			GetComponent<Drivetrain>().maxTorque *= 1 + (int)photonView.owner.customProperties["engine"] * 0.01f;
			GetComponent<Drivetrain>().maxPower *= 1 + (int)photonView.owner.customProperties["engine"] * 0.01f;
			GetComponent<Drivetrain>().shiftTime *= 1 - Mathf.Clamp((int)photonView.owner.customProperties["engine"] * 0.025f, 0, 0.5f);

			GetComponent<MobileArrowCarController>().throttleTime *= 1 - Mathf.Clamp((int)photonView.owner.customProperties["engine"] * 0.02f, 0, 0.4f);
			GetComponent<MobileCarController>().throttleTime *= 1 - Mathf.Clamp((int)photonView.owner.customProperties["engine"] * 0.02f, 0, 0.4f);
			GetComponent<WheelCarController>().throttleTime *= 1 - Mathf.Clamp((int)photonView.owner.customProperties["engine"] * 0.02f, 0, 0.4f);
		}

		if (photonView.owner.customProperties.ContainsKey("brake"))
		{
			// Brake torques are set from fixed bases, 1500 front and 750 rear, times 1 + n/100 (n
			// = 20 gives 1800 and 900); the handbrake value is scaled instead. SetBrakes then
			// applies them.
			GetComponent<Axles>().frontAxle.brakeFrictionTorque = 1500 * (1 + (int)photonView.owner.customProperties["brake"] * 0.01f);
			GetComponent<Axles>().rearAxle.brakeFrictionTorque = 750 * (1 + (int)photonView.owner.customProperties["brake"] * 0.01f);
			GetComponent<Axles>().rearAxle.handbrakeFrictionTorque *= 1 + (int)photonView.owner.customProperties["brake"] * 0.01f;

			GetComponent<MobileArrowCarController>().brakesTime *= 1 - Mathf.Clamp((int)photonView.owner.customProperties["brake"] * 0.02f, 0, 0.4f);
			GetComponent<MobileCarController>().brakesTime *= 1 - Mathf.Clamp((int)photonView.owner.customProperties["brake"] * 0.02f, 0, 0.4f);
			GetComponent<WheelCarController>().brakesTime *= 1 - Mathf.Clamp((int)photonView.owner.customProperties["brake"] * 0.02f, 0, 0.4f);	
			GetComponent<CarDynamics>().SetBrakes();
		}

		if (photonView.owner.customProperties.ContainsKey("handle"))
		{
			// Steering is 23° × (1 + n/100), e.g. n = 10 gives 25.3°. Grip is left untouched in
			// mode 1, and SetWheelsParams pushes the new values to the wheels.
			GetComponent<Axles>().frontAxle.maxSteeringAngle = 23 * (1 + (int)photonView.owner.customProperties["handle"] * 0.01f);

			if ((int)PhotonNetwork.room.customProperties["mode"] != 1)
			{
				GetComponent<Axles>().frontAxle.sidewaysGripFactor = 1 + (int)photonView.owner.customProperties["handle"] * 0.01f;
				GetComponent<Axles>().rearAxle.sidewaysGripFactor = 1 + (int)photonView.owner.customProperties["handle"] * 0.01f;
			}

			GetComponent<CarDynamics>().SetWheelsParams();
		}
	}

	void Update()
	{
		if (timeWaitCrown > 0)
		{
			timeWaitCrown -= Time.deltaTime;
		}

		if (tireRuncture)
		{
			// A puncture lasts until the shared countdown runs out, then both rear wheels are
			// cleared.
			if (timeWaitCrown <= 0)
			{
				tireRuncture = false;
				GetComponent<Axles>().rearAxle.leftWheel.tirePuncture = false;
				GetComponent<Axles>().rearAxle.rightWheel.tirePuncture = false;
			}
		}

		// The remote threshold is 10 s higher than the owner's. CallEnd is called every frame
		// while the time stays over it, and only in modes 2 and 3.
		if ((timeWithCrown >= 120f && photonView.isMine) || (timeWithCrown >= 130f && !photonView.isMine))
		{
			if ((int)PhotonNetwork.room.customProperties["mode"] == 2)
			{
				CrownView.instance.CallEnd();
			}
			else if ((int)PhotonNetwork.room.customProperties["mode"] == 3)
			{
				BombView.instance.CallEnd();
			}
		}

		if (cloneLabel != null)
		{
			// Looking at the point mirrored away from the camera turns the mesh's forward away
			// from the viewer, so its text reads the right way round.
			cloneLabel.transform.LookAt(2*cloneLabel.transform.position-Camera.main.transform.position);
		}

		if (cloneLine != null)
		{
			cloneLine.transform.LookAt(2*cloneLine.transform.position-Camera.main.transform.position);
            if ((int)PhotonNetwork.room.customProperties["mode"] == 5)
            {
                // In mode 5 the wanted marker shows on remote non-cop cars whose coins exceed
                // their busted count.
                if (currentPathObj > currentLap && !isCop && !photonView.isMine)
                {
                	cloneLine.GetComponent<PlayerLine>().wanted.SetActive(true);
                }
                else
                {
                	cloneLine.GetComponent<PlayerLine>().wanted.SetActive(false);
                }
            }
            if ((int)PhotonNetwork.room.customProperties["mode"] == 7)
            {
               	cloneLine.GetComponent<PlayerLine>().hp = currentPathObj;
               	cloneLine.GetComponent<PlayerLine>().Show();
            }
        }

        if (PhotonNetwork.inRoom)
        {
			// Only the race modes 0 and 1 track waypoints.
			if ((int)PhotonNetwork.room.customProperties["mode"] == 0 || (int)PhotonNetwork.room.customProperties["mode"] == 1)
			{
				UpdatePath();
			}
         }

		// The fire effect is created once and kept; it plays for three seconds after the last
		// FlameCar and is stopped otherwise.
		if ((int)PhotonNetwork.room.customProperties["mode"] == 7 && lastFlameContact + 3.0f > Time.time) //CarnageView
		{
			if (carOnFire == null)
			{
				carOnFire = Instantiate(CarnageView.instance.carOnFireParticle, transform.position + transform.up * 0.8f, Quaternion.identity, transform);
			}

			carOnFire.GetComponent<ParticleSystem>().Play();
		}
		else
		{
			if (carOnFire)
			{
				carOnFire.GetComponent<ParticleSystem>().Stop();
			}
		}
	}

	void FixedUpdate()
	{
		if (!_rigidbody)
		{
			_rigidbody = GetComponent<Rigidbody>();
		}

		lastVelocity = _rigidbody.velocity;
		// Only remote copies are corrected; the owner's car is driven by its own physics.
		if (!photonView.isMine)
		{
			triggerOffset = trigger.transform.position - transform.position;

			var rot = Quaternion.Euler(this.rot);
			// Extrapolated target: last received position plus velocity times the packet interval,
			// e.g. pos (0,0,0), vel (10,0,0) and timeDif 0.1 give (1,0,0).
			var delta = pos + vel * timeDif;

			// The car is eased only when it is within half a second of travel of pos. A stationary
			// remote car (vel zero) never passes this test, so it takes the far path and snaps on
			// the next packet.
			if (Vector3.Distance(transform.position, pos) < vel.magnitude * 0.5f)
			{
				// If a box at 90% of the trigger size at the target overlaps the fixed layer mask,
				// the car is not moved this step. The return also skips the distance-based wheel
				// toggle below.
				if (Physics.CheckBox(delta + triggerOffset, trigger.GetComponent<BoxCollider>().size * 0.9f / 2, rot, 1073873921))
				{
					return;
				}
				else
				{
					// Each step covers 1.5 × fixedDeltaTime of the gap in position and 4 ×
					// fixedDeltaTime in rotation; at 0.02 s that is 3% and 8%.
					_rigidbody.MovePosition(Vector3.Lerp(transform.position, delta, Time.fixedDeltaTime * 1.5f));
                	_rigidbody.MoveRotation(Quaternion.Lerp(transform.rotation, rot, Time.fixedDeltaTime * 4.0f));
				}
			}
			else
			{
				far = true;
			}

			Vector3 posCam = transform.position - CarCameras.instance.transform.position;
			float sign = Mathf.Abs(posCam.magnitude);
			// Beyond 200 units from the car camera, wheel physics is switched off and turned back
			// on when the car comes closer.
			if (sign > 200)
			{
				if (!disablePhysics)
				{
					GetComponent<Axles>().frontAxle.leftWheel.disablePhysics = true;
					GetComponent<Axles>().frontAxle.rightWheel.disablePhysics = true;

					GetComponent<Axles>().rearAxle.leftWheel.disablePhysics = true;
					GetComponent<Axles>().rearAxle.rightWheel.disablePhysics = true;

					disablePhysics = true;
				}
			}
			else
			{
				if (disablePhysics)
				{
					GetComponent<Axles>().frontAxle.leftWheel.disablePhysics = false;
					GetComponent<Axles>().frontAxle.rightWheel.disablePhysics = false;

					GetComponent<Axles>().rearAxle.leftWheel.disablePhysics = false;
					GetComponent<Axles>().rearAxle.rightWheel.disablePhysics = false;

					disablePhysics = false;
				}
			}
		}
	}

	public void UpdatePath()
	{
		// The waypoint is moved to the car's height before it is put into local space, so a
		// waypoint above or below the car does not count toward the distance.
		Vector3 realDif = transform.InverseTransformPoint(new Vector3(path[currentPathObj].position.x, transform.position.y, path[currentPathObj].position.z));
		// Only the owner moves on. After the last waypoint the index wraps to 0 and a lap is
		// added, e.g. with 12 waypoints, reaching index 11 gives index 0 and lap + 1. The pair is
		// then sent to others.
		if (realDif.magnitude < distFromPath && photonView.isMine)
		{
			currentPathObj += 1;
			if (currentPathObj >= path.Length)
			{
				currentPathObj = 0;
				currentLap += 1;
			}

            photonView.RPC("SetPath", PhotonTargets.Others, currentLap, currentPathObj);
        }
    }

    /// <summary>
    /// Adds one coin and copies the total to the other clients.
    /// </summary>
    public void UpdateCoins()
    {
        currentPathObj += 1;
        photonView.RPC("SetCoins", PhotonTargets.Others, currentPathObj);
    }

    public void UpdateCoins(int c)
    {
        currentPathObj = c;
        photonView.RPC("SetCoins", PhotonTargets.Others, currentPathObj);
    }

    /// <summary>
    /// Adds one to the busted count held in currentLap and sends it to others.
    /// </summary>
    public void UpdateBusted()
    {
        currentLap += 1;
        photonView.RPC("SetBusted", PhotonTargets.Others, currentLap);
    }

    public void ThrowSpikes()
    {
    	// Starts a 60 s countdown in timeWaitCrown. The spikes are spawned locally by each client
    	// through AddSpikes and are not network objects.
    	timeWaitCrown = 60f;
        photonView.RPC("AddSpikes", PhotonTargets.All);
    }

    public void ThrowBlock()
    {
        // PhotonNetwork.Instantiate makes the block a networked object, placed 3.5 units behind
        // the car.
        GameObject block = PhotonNetwork.Instantiate("Block", transform.localPosition - transform.forward * 3.5f, transform.rotation, 0);
    }

    public void TirePuncture()
    {
        // Ignored while a puncture is active.
        if (!tireRuncture)
        {
            photonView.RPC("SetTirePuncture", PhotonTargets.All, puncturecd);
        }
    }

    public void UpdateHP(int damage)
    {
        // Ghost cars take no damage. A negative value counts as damage and stamps lastDamageTime;
        // the result is clamped to 0..100, e.g. 30 − 40 gives 0.
        if (!isGhost)
        {
            if (damage < 0)
            {
                CarnageView.instance.lastDamageTime = Time.time;
            }
            currentPathObj = Mathf.Clamp(currentPathObj + damage, 0, 100);
            photonView.RPC("SetCoins", PhotonTargets.Others, currentPathObj);
        }
    }

    [PunRPC]
    public void FlameCar()
    {
    	lastFlameContact = Time.time;
    }

    public void MakeMinigunDamage(Vector3 dif)
    {
    	// Sent to all clients, this one included, so every copy applies the hit and info.sender
    	// names the shooter.
    	photonView.RPC("MakeMinigunDamage", PhotonTargets.All, dif);
    }

	[PunRPC]
	public void MakeMinigunDamage(Vector3 dif, PhotonMessageInfo info)
	{
		if (!isGhost)
		{
			// Only the owner records who hit it last.
			if (photonView.isMine)
			{
				CarnageView.instance.lastDamage = info.sender;
				CarnageView.instance.lastDamageTime = Time.time;
			}

			// Each hit removes 5 hp, never going below 0. The shooter gets points equal to the hp
			// actually lost, so a car with 3 hp left gives 3 points.
			int c = Mathf.Clamp(currentPathObj - 5, 0, 100);
			if (photonView.isMine)
			{
				CarnageView.instance.photonView.RPC("AddPoints", info.sender, currentPathObj - c);

				// The hit sound is 2D and panned left or right by the hit offset's x; AutoDestroy
				// removes the temporary object.
				GameObject hit = new GameObject("minigunHit");
				AudioSource audioSourceHit = hit.AddComponent<AudioSource>();
				hit.AddComponent<AutoDestroy>();

				audioSourceHit.panStereo = dif.x;
				audioSourceHit.spatialBlend = 0;
				audioSourceHit.clip = CarnageView.instance.minigunHitSound;
				audioSourceHit.Play();

				// The spark effect is made once and reused: it is moved to the hit offset and
				// aimed at the shooter's car before emitting.
				if (bulletSparks == null)
				{
                    bulletSparks = Instantiate(CarnageView.instance.bulletSparks, transform.position + dif, Quaternion.identity, transform);
				}

				bulletSparks.transform.localPosition = dif;

				foreach (LerpCar lc in CarnageView.instance.listCars)
				{
					if (lc.photonView.owner == info.sender)
					{
						bulletSparks.transform.LookAt(lc.transform);
					}
				}
                bulletSparks.GetComponent<ParticleSystem>().Emit(6);
                // The camera shakes sideways in the direction opposite to the sign of the hit
                // offset's x.
                CameraEffect.Shake(new Vector3(0, 0, -Mathf.Sign(dif.x) / 25));

			}
		    currentPathObj = c;
		}
	}

	[PunRPC]
	public void SetPath(int lap, int obj)
	{
		currentPathObj = obj;
		currentLap = lap;
	}

    [PunRPC]
    public void SetCoins(int obj)
    {
        currentPathObj = obj;
    }

    [PunRPC]
    public void SetBusted(int obj)
    {
        currentLap = obj;
    }

    [PunRPC]
    public void AskForCoins(PhotonPlayer player)
    {
        // Answers only the player who asked.
        photonView.RPC("SetCoins", player, currentPathObj);
    }

    [PunRPC]
    public void AskForCoinsBusted(PhotonPlayer player)
    {
        photonView.RPC("SetPath", player, currentLap, currentPathObj);
    }

    [PunRPC]
    private void PoliceSiren(bool sOn)
    {
        policeSirenOn = sOn;
    }
	
	[PunRPC]
	private void AddSpikes()
	{
	    Object.Instantiate(spikes, transform.localPosition - transform.forward * 3, transform.rotation);
	}

	[PunRPC]
	private void SetTirePuncture(float pcd)
	{
		tireRuncture = true;
		tireRunctureSoundPlayed = false;
		// The sender's puncture length starts the countdown, and the sound flag is reset so the
		// puncture sound can play again.
		timeWaitCrown = pcd;
		GetComponent<Axles>().rearAxle.leftWheel.tirePuncture = true;
        GetComponent<Axles>().rearAxle.rightWheel.tirePuncture = true;
	}

    [PunRPC]
    public void SyncTime(float ttt)
    {
    	timeWithCrown = ttt;
    }

    public bool PoliceSiren()
    {
    	// AllBuffered replays the latest toggle to players who join later; the return value is
    	// policeSirenOn read right after sending.
    	photonView.RPC("PoliceSiren", PhotonTargets.AllBuffered, !policeSirenOn);
    	return policeSirenOn;
    }

    /// <summary>
    /// Layer 19 marks a ghost. Otherwise the trigger, colliders and weapons go on 17 for the local
    /// or scene car and 18 for remote cars, while skin parts, plates and flames always go on 18.
    /// Clearing timeWaitCrown also ends any puncture or spike countdown.
    /// </summary>
    public void SetGhost(bool ig)
    {
    	isGhost = ig;
    	timeWaitCrown = 0;

    	int layerV = 17;
        if (!photonView.isMine && !photonView.isSceneView)
    	{
    		layerV = 18;
    	}

    	trigger.gameObject.layer = isGhost ? 19 : layerV;

        if (triggerChase)
        {
            triggerChase.gameObject.layer = isGhost ? 19 : 0; //Default
        }

        foreach (var o in colliders)
        {
            o.gameObject.layer = isGhost ? 19 : layerV;
        }

        if (carSkin.spawnObjects)
		{
			foreach (var o in carSkin.tempGO)
			{
				o.layer = isGhost ? 19 : 18;
			}
		}
		// A negative selectedSkin falls back to skin 0.
		foreach (var o in carSkin.skins[carSkin.selectedSkin < 0 ? 0 : carSkin.selectedSkin].objectsToEnable)
		{
			if (isGhost)
			{
				o.layer = 19;
			}
			else
			{
				o.gameObject.layer = 18;
			}
		}
		if (carSkin.skins[carSkin.selectedSkin < 0 ? 0 : carSkin.selectedSkin].plates != null)
		{
			if (carSkin.skins[carSkin.selectedSkin < 0 ? 0 : carSkin.selectedSkin].plates.plateF != null)
			{
				carSkin.skins[carSkin.selectedSkin < 0 ? 0 : carSkin.selectedSkin].plates.plateF.layer = isGhost ? 19 : 18;
				// The region plate's layer follows the plate's, so a skin that has a plate also
				// needs its region object.
				carSkin.skins[carSkin.selectedSkin < 0 ? 0 : carSkin.selectedSkin].plates.plateFReg.layer = isGhost ? 19 : 18;
			}
			if (carSkin.skins[carSkin.selectedSkin < 0 ? 0 : carSkin.selectedSkin].plates.plateR != null)
			{
				carSkin.skins[carSkin.selectedSkin < 0 ? 0 : carSkin.selectedSkin].plates.plateR.layer = isGhost ? 19 : 18;
				carSkin.skins[carSkin.selectedSkin < 0 ? 0 : carSkin.selectedSkin].plates.plateRReg.layer = isGhost ? 19 : 18;
			}
		}
		if (flamePS)
		{
			flamePS.gameObject.layer = isGhost ? 19 : 18;
		}
		if (flamePS2)
		{
			flamePS2.gameObject.layer = isGhost ? 19 : 18;
		}
		if (flamePS3)
		{
			flamePS3.gameObject.layer = isGhost ? 19 : 18;
		}
		if (flamePS4)
		{
			flamePS4.gameObject.layer = isGhost ? 19 : 18;
		}
		
		// Weapon layers change only when both weapons exist, as in mode 7.
		if (minigun != null && rocket != null)
		{
			foreach (Transform t in minigun.GetComponentsInChildren<Transform>(true))
            {
            	t.gameObject.layer = isGhost ? 19 : layerV;
            }
            foreach (Transform t in rocket.GetComponentsInChildren<Transform>(true))
            {
            	t.gameObject.layer = isGhost ? 19 : layerV;
            }
		}

    	if (isGhost)
    	{
    		// Ghost mode ends by itself after 10 s; each call queues another UnsetGhost.
    		Invoke("UnsetGhost", 10);
    	}
    }

	[PunRPC]
	private void SetNewSkinRPC(int s)
	{
		// The old skin is removed before the new one is applied, and the plates are set again from
		// the owner's properties.
		carSkin.RemoveSkin();

		carSkin.selectedSkin = s;
		carSkin.SetSkin();

		if (photonView.owner.customProperties.ContainsKey("plate") && photonView.owner.customProperties.ContainsKey("region"))
		{
			carSkin.SetPlates(photonView.owner.customProperties["plate"].ToString(), photonView.owner.customProperties["region"].ToString());
		}
	}

    public void SetNewSkin(int s)
    {
		// Buffered so players who join later also switch to the new skin.
		photonView.RPC("SetNewSkinRPC", PhotonTargets.AllBuffered, s);
    }

    private void UnsetGhost()
    {
    	SetGhost(false);
    }

    public ObscuredInt potatoBags = 0;
    public Transform potatoBagTransform;
    /// <summary>
    /// Bag visuals: index 0 is the first bag model, and index i holds "Potato_Bag_i".
    /// </summary>
    private List<GameObject> potatoBagGO = new List<GameObject>();

    public void TakePotato(Potato potato)
    {
    	// Every list entry that matches adds one bag and sends its index to all clients, which
    	// start that potato's respawn and show the bags.
    	for (byte b = 0; b < PotatoManager.instance.potatos.Count; b++)
    	{
    		if (PotatoManager.instance.potatos[b] == potato)
    		{
    			potatoBags += 1;
                photonView.RPC("TakePotato", PhotonTargets.All, b, (byte)potatoBags);
    		}
    	}

    	if (potatoBags > 0)
    	{
    		PotatoManager.instance.marker.SetActive(true);
    	}
    }

    public void PutPotato()
    {
    	// All bags are handed to FreeplayView, then everyone is told the count is zero; 255 is
    	// sent as the potato index so no potato respawns.
    	FreeplayView.instance.AddPotato(potatoBags);
    	potatoBags = 0;

    	photonView.RPC("TakePotato", PhotonTargets.All, (byte)255, (byte)potatoBags);
    	PotatoManager.instance.marker.SetActive(false);

    	Dictionary<string, object> eventAttributes = new Dictionary<string, object>();
		eventAttributes["NightArena"] = "PutPotato";
		AppMetrica.Instance.ReportEvent("Quest", eventAttributes);
    }

    public CarLight carLight;

    [PunRPC]
    public void TakePotato(byte potato, byte pBags)
    {
    	// The count is clamped to 0..14. At zero, bags from index 1 up are hidden and nothing else
    	// changes.
    	potatoBags = Mathf.Clamp(pBags, 0, 14);

    	if (potatoBags == 0)
    	{
    		for (int i = 1; i < potatoBagGO.Count; i++)
    		{
    			if (potatoBagGO[i])
    			{
                    potatoBagGO[i].SetActive(false);
    			}
    		} 
    		return;
    	}
    	if (potatoBagGO.Count == 0) //First time BAG
		{
            GameObject go = Instantiate(Resources.Load<GameObject>("PotatoBag/Potato_Bag"), potatoBagTransform);
            potatoBagGO.Add(go);
		}
    	// Existing bags are switched on and missing ones are loaded, e.g. 3 bags from scratch
    	// gives Potato_Bag, then Potato_Bag_1, _2 and _3.
    	for (byte i = 1; i <= potatoBags; i++)
    	{
    		if (potatoBagGO.Count > i)
    		{
    			potatoBagGO[i].SetActive(true);
    		}
    		else
    		{
                GameObject go = Instantiate(Resources.Load<GameObject>("PotatoBag/Potato_Bag_" + i), potatoBagTransform);
                potatoBagGO.Add(go);
    		}            
    	}

    	// An index outside the list, such as 255 with a shorter list, respawns nothing.
    	if (potato >= 0 && potato < PotatoManager.instance.potatos.Count)
        {
            PotatoManager.instance.potatos[potato].StartResp();
        }
    }

    [PunRPC]
    public void AskForPotatos(PhotonMessageInfo info)
    {
    	// Sends the current bag count back only to the player who asked.
    	photonView.RPC("TakePotato", info.sender, (byte)255, (byte)potatoBags);
    }

	public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		// The owner sends local position, euler rotation, velocity, gear, the four inputs of the
		// controller chosen by upravlenie, and angular velocity, in that order.
		if (stream.isWriting)
		{
			pos = transform.localPosition;
			rot = transform.localRotation.eulerAngles;
			vel = _rigidbody.velocity;
			gear = GetComponent<Drivetrain> ().gear;

			throttleInput = 0;
			brakeInput = 0;
			steerInput = 0;
			handbrakeInput = 0;
			angVel = _rigidbody.angularVelocity;
			if (upravlenie == 1)
			{
				throttleInput = GetComponent<MobileArrowCarController>().throttleInput;
				brakeInput = GetComponent<MobileArrowCarController>().brakeInput;
				steerInput = GetComponent<MobileArrowCarController>().steerInput;
				handbrakeInput = GetComponent<MobileArrowCarController>().handbrakeInput;
			}
			else if (upravlenie == 0)
			{
				throttleInput = GetComponent<MobileCarController>().throttleInput;
            	brakeInput = GetComponent<MobileCarController>().brakeInput;
            	steerInput = GetComponent<MobileCarController>().steerInput;
            	handbrakeInput = GetComponent<MobileCarController>().handbrakeInput;
			}
			else
			{
				throttleInput = GetComponent<WheelCarController>().throttleInput;
            	brakeInput = GetComponent<WheelCarController>().brakeInput;
            	steerInput = GetComponent<WheelCarController>().steerInput;
            	handbrakeInput = GetComponent<WheelCarController>().handbrakeInput;
			}

			stream.Serialize(ref pos);
			stream.Serialize(ref rot);
			stream.Serialize(ref vel);
			
			stream.Serialize(ref gear);
			stream.Serialize(ref throttleInput);
			stream.Serialize(ref brakeInput);
			stream.Serialize(ref steerInput);
			stream.Serialize(ref handbrakeInput);
			stream.Serialize(ref angVel);
		}
		else
		{
			try
			{
				// Time since the previous packet. An out-of-order packet gives a negative value,
				// which is logged but still used.
				timeDif = (float)(info.timestamp - tt); 
				if (timeDif < 0)
				{
					print("GETTING OLD PACKET");
				}
				tt = info.timestamp;
                
				// Fields are zeroed before reading so a short stream leaves zeros rather than old
				// values.
				pos = Vector3.zero;
				rot = Vector3.zero;
				vel = Vector3.zero;

                gear = 0;
				throttleInput = 0;
				brakeInput = 0;
				steerInput = 0;
				handbrakeInput = 0;
				angVel = Vector3.zero;

				stream.Serialize(ref pos);
				stream.Serialize(ref rot);
				stream.Serialize(ref vel);
				
				stream.Serialize(ref gear);
				stream.Serialize(ref throttleInput);
				stream.Serialize(ref brakeInput);
				stream.Serialize(ref steerInput);
				stream.Serialize(ref handbrakeInput);
				stream.Serialize(ref angVel);

				if (!photonCarController)
				{
					photonCarController = GetComponent<PhotonCarConroller>();
				}
				// The received inputs drive PhotonCarConroller, so the remote car's wheels and
				// effects follow the owner's inputs.
				photonCarController.nowThrottle = throttleInput;
				photonCarController.nowBrake = brakeInput;
				photonCarController.nowSteer = steerInput;
				photonCarController.nowHandbrake = handbrakeInput;

				// x == x is false only for NaN, so a velocity with any NaN component is not
				// applied.
				if (vel.x == vel.x && vel.y == vel.y && vel.z == vel.z)
				{
	                _rigidbody.velocity = vel;
				}
	            if (angVel.x == angVel.x && angVel.y == angVel.y && angVel.z == angVel.z)
				{
	                _rigidbody.angularVelocity = angVel;
				}
	            // Only gears 0..9 are accepted.
	            if (gear >= 0 && gear < 10)
	            {
	                GetComponent<Drivetrain> ().gear = gear;
	            }
	            if (far) 
	            {
	            	var rot = Quaternion.Euler(this.rot);
	            	// A car marked far snaps to the received pose unless a box at 95% of the
	            	// trigger size there overlaps the second mask; in that case it stays far and
	            	// tries again on the next packet.
	            	if (Physics.CheckBox(pos + triggerOffset, trigger.GetComponent<BoxCollider>().size * 0.95f / 2, rot, 131072))
					{
						return;
					}
					else
					{
			            _rigidbody.MovePosition(pos);
						_rigidbody.MoveRotation(rot);
						far = false;
					}
				}
			}
			catch (System.Exception) //malformed stream
			{
				print ("LerpCar Exception");
			}
		}
	}

	/// <summary>
	/// Approximates a box with two spheres of radius bounds.x, placed along the car's forward at
	/// ±(bounds.z − bounds.x). It returns false when bounds.z ≤ bounds.x; e.g. bounds (1, y, 3)
	/// gives centres at ±2, covering −3..3.
	/// </summary>
	private bool OverlapBox2(Vector3 pos, Vector3 bounds, Quaternion rot, int layerMask)
    {
        float width = bounds.x;

        bool collided = false;

        if (bounds.z <= width)
        {
        	return collided;
        }

        collided |= Physics.CheckSphere(pos + transform.forward * (bounds.z - width), width, layerMask);

        collided |= Physics.CheckSphere(pos + transform.forward * (-bounds.z + width), width, layerMask);

		return collided;
    }

    /// <summary>
    /// Tests a centre sphere of radius bounds.x, then four half-size spheres near the corners,
    /// returning at the first overlap. For width 1 and z 3 the corner centres are at forward ±2.5
    /// and right ±0.5 with radius 0.5, and it returns false when z ≤ x.
    /// </summary>
    private bool OverlapBox4(Vector3 pos, Vector3 bounds, Quaternion rot, int layerMask)
    {
        float width = bounds.x;

        bool collided = false;

        if (bounds.z <= width)
        {
        	return collided;
        }

        collided |= Physics.CheckSphere(pos, width, layerMask);
        if (collided)
        {
        	return collided;
        }

        collided |= Physics.CheckSphere(pos + transform.forward * (bounds.z - width/2) + transform.right * (width/2), width / 2, layerMask);
        if (collided)
        {
        	return collided;
        }

        collided |= Physics.CheckSphere(pos + transform.forward * (bounds.z - width/2) - transform.right * (width/2), width / 2, layerMask);
        if (collided)
        {
        	return collided;
        }

        collided |= Physics.CheckSphere(pos + transform.forward * (-bounds.z + width/2) + transform.right * (width/2), width / 2, layerMask);
        if (collided)
        {
        	return collided;
        }

        collided |= Physics.CheckSphere(pos + transform.forward * (-bounds.z + width/2) - transform.right * (width/2), width / 2, layerMask);

		return collided;
    }
}
