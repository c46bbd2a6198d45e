/*
 * Runs the junkyard quest. It spawns a networked car box or RV for the local player, points the
 * car camera at it and reports the event to AppMetrica. Whether the RV has been spawned is shared
 * through RPCs: on start each client asks the master, which answers only if bbSpawned is already
 * set. Spawning the RV tells every client to set that flag and hide the trigger.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

[RequireComponent(typeof(PhotonView))]
public class JunkQuest : Photon.MonoBehaviour
{
	/// <summary>
	/// Points at the last JunkQuest to run Awake; the triggers reach SpawnBB, SpawnCarBox and
	/// bbtrigger through it.
	/// </summary>
	public static JunkQuest instance;

	public Transform carBoxSpawn;

	public GameObject bbtrigger;

	public bool bbSpawned;

	private void Awake()
	{
		instance = this;
	}

	private void Start()
	{
		photonView.RPC("AskForQuest", PhotonTargets.MasterClient);
	}

	/// <summary>
	/// Runs on the master. If no RV has been spawned it sends nothing, so the asking client keeps
	/// its default state with the trigger active.
	/// </summary>
	[PunRPC]
	public void AskForQuest(PhotonMessageInfo info)
	{
		if (bbSpawned)
		{
			photonView.RPC("CallBBSpawned", info.sender);
		}
	}

	[PunRPC]
	public void CallBBSpawned()
	{
		bbSpawned = true;
		bbtrigger.SetActive(false);
	}

	public void SpawnCarBox()
	{
		GameObject carBox = PhotonNetwork.Instantiate("CarBox", carBoxSpawn.position, carBoxSpawn.rotation, 0);
		CarCameras.instance.target = carBox.transform;
		CarCameras.instance.distanceMin = 7f;
		CarCameras.instance.distanceMin = 7f;
		CarCameras.instance.distance = 7f;
		GameObject[] btns = UIObject.instance.btns;
		for (int i = 0; i < btns.Length; i++)
		{
			btns[i].SetActive(false);
		}
		// Throws the box with a random force (X from -180000 to -100000, Y from 400000 to 600000,
		// Z from 80000 to 150000) and a random torque up to 5000 on each axis.
		carBox.GetComponent<Rigidbody>().AddForce(new Vector3(UnityEngine.Random.Range(-180000, -100000), UnityEngine.Random.Range(400000, 600000), UnityEngine.Random.Range(80000, 150000)));
		carBox.GetComponent<Rigidbody>().AddTorque(new Vector3(UnityEngine.Random.Range(-5000, 5000), UnityEngine.Random.Range(-5000, 5000), UnityEngine.Random.Range(-5000, 5000)));
		Dictionary<string, object> eventParameters = new Dictionary<string, object>();
		eventParameters["Junk"] = "SpawnCarBox";
		AppMetrica.Instance.ReportEvent("Quest", eventParameters);
	}

	public void SpawnBB()
	{
		GetComponent<AudioSource>().Play();
		// The RV appears at this object's transform and becomes CarSpawner's current car, which is
		// the car later destroyed by the triggers.
		GameObject car = PhotonNetwork.Instantiate("BreakingBadRV", transform.position, transform.rotation, 0);
		CarCameras.instance.target = car.transform;
		CarCameras.instance.distanceMin = 12f;
		CarCameras.instance.distanceMin = 12f;
		CarCameras.instance.height = 6f;
		CarCameras.instance.pitchAngle = -2.5f;
		CarSpawner.instance.clone = car;
		CarSpawner.instance._cloneMass = 1500f;
		// The new car's three controller components take their on-screen button textures, wheel
		// button and UI camera from UIObject's shared references.
		car.GetComponent<CarDynamics>().skidmarks = Skidmarks.instance;
		car.GetComponent<MobileArrowCarController>().throttleButton.texture = UIObject.instance.setTouchThrottle;
		car.GetComponent<MobileArrowCarController>().brakeButton.texture = UIObject.instance.setTouchBrake;
		car.GetComponent<MobileArrowCarController>().handbrakeButton.texture = UIObject.instance.setTouchHandbrake;
		car.GetComponent<MobileArrowCarController>().steerLeftButton.texture = UIObject.instance.setTouchLeft;
		car.GetComponent<MobileArrowCarController>().steerRightButton.texture = UIObject.instance.setTouchRight;
		car.GetComponent<MobileCarController>().throttleButton.texture = UIObject.instance.setAxThrottle;
		car.GetComponent<MobileCarController>().brakeButton.texture = UIObject.instance.setAxBrake;
		car.GetComponent<MobileCarController>().handbrakeButton.texture = UIObject.instance.setAxHandbrake;
		car.GetComponent<WheelCarController>().throttleButton.texture = UIObject.instance.setWheelThrottle;
		car.GetComponent<WheelCarController>().brakeButton.texture = UIObject.instance.setWheelBrake;
		car.GetComponent<WheelCarController>().handbrakeButton.texture = UIObject.instance.setWheelHandbrake;
		car.GetComponent<WheelCarController>().wheelButton = UIObject.instance.setWheelWheel;
		car.GetComponent<WheelCarController>().cam = UIObject.instance.uiCam;
		Dictionary<string, object> eventParameters = new Dictionary<string, object>();
		eventParameters["Junk"] = "SpawnBreakingBad";
		AppMetrica.Instance.ReportEvent("Quest", eventParameters);
		// Sent to All, this client included, so every client marks the RV as spawned and hides the
		// trigger.
		photonView.RPC("CallBBSpawned", PhotonTargets.All);
	}
}
