using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

[RequireComponent(typeof(PhotonView))]
public class JunkQuest : Photon.MonoBehaviour
{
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
		// A late joiner asks the master whether the special car was already spawned, so its
		// trigger can be hidden.
		photonView.RPC("AskForQuest", PhotonTargets.MasterClient);
	}

	[PunRPC]
	public void AskForQuest(PhotonMessageInfo info)
	{
		// The master answers only the asking player, and only when the car exists.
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

	/// <summary>
	/// Replaces the destroyed car with a networked box launched by a random push, points the camera
	/// at it and hides the control buttons.
	/// </summary>
	public void SpawnCarBox()
	{
		GameObject gameObject = PhotonNetwork.Instantiate("CarBox", carBoxSpawn.position, carBoxSpawn.rotation, 0);
		CarCameras.instance.target = gameObject.transform;
		CarCameras.instance.distanceMin = 7f;
		CarCameras.instance.distanceMin = 7f;
		CarCameras.instance.distance = 7f;
		GameObject[] btns = UIObject.instance.btns;
		for (int i = 0; i < btns.Length; i++)
		{
			btns[i].SetActive(value: false);
		}
		// Force ranges are fixed: X from -180000 to -100000, Y from 400000 to 600000, Z from 80000
		// to 150000, and each torque axis from -5000 to 5000.
		int num = UnityEngine.Random.Range(-180000, -100000);
		int num2 = UnityEngine.Random.Range(400000, 600000);
		int num3 = UnityEngine.Random.Range(80000, 150000);
		int num4 = UnityEngine.Random.Range(-5000, 5000);
		int num5 = UnityEngine.Random.Range(-5000, 5000);
		int num6 = UnityEngine.Random.Range(-5000, 5000);
		gameObject.GetComponent<Rigidbody>().AddForce(new Vector3(num, num2, num3));
		gameObject.GetComponent<Rigidbody>().AddTorque(new Vector3(num4, num5, num6));
		Dictionary<string, object> eventParameters = new Dictionary<string, object>();
		eventParameters["Junk"] = "SpawnCarBox";
		AppMetrica.Instance.ReportEvent("Quest", eventParameters);
	}

	/// <summary>
	/// Spawns the special car as the local player's car, wires every control scheme to the shared
	/// UI, and tells all clients, including this one, to mark it spawned.
	/// </summary>
	public void SpawnBB()
	{
		GetComponent<AudioSource>().Play();
		GameObject gameObject = PhotonNetwork.Instantiate("BreakingBadRV", transform.position, transform.rotation, 0);
		CarCameras.instance.target = gameObject.transform;
		CarCameras.instance.distanceMin = 12f;
		CarCameras.instance.distanceMin = 12f;
		CarCameras.instance.height = 6f;
		CarCameras.instance.pitchAngle = -2.5f;
		// Later swaps find the current car through CarSpawner.instance.clone, so it has to point
		// at the new car.
		CarSpawner.instance.clone = gameObject;
		CarSpawner.instance._cloneMass = 1500f;
		gameObject.GetComponent<CarDynamics>().skidmarks = Skidmarks.instance;
		gameObject.GetComponent<MobileArrowCarController>().throttleButton.texture = UIObject.instance.setTouchThrottle;
		gameObject.GetComponent<MobileArrowCarController>().brakeButton.texture = UIObject.instance.setTouchBrake;
		gameObject.GetComponent<MobileArrowCarController>().handbrakeButton.texture = UIObject.instance.setTouchHandbrake;
		gameObject.GetComponent<MobileArrowCarController>().steerLeftButton.texture = UIObject.instance.setTouchLeft;
		gameObject.GetComponent<MobileArrowCarController>().steerRightButton.texture = UIObject.instance.setTouchRight;
		gameObject.GetComponent<MobileCarController>().throttleButton.texture = UIObject.instance.setAxThrottle;
		gameObject.GetComponent<MobileCarController>().brakeButton.texture = UIObject.instance.setAxBrake;
		gameObject.GetComponent<MobileCarController>().handbrakeButton.texture = UIObject.instance.setAxHandbrake;
		gameObject.GetComponent<WheelCarController>().throttleButton.texture = UIObject.instance.setWheelThrottle;
		gameObject.GetComponent<WheelCarController>().brakeButton.texture = UIObject.instance.setWheelBrake;
		gameObject.GetComponent<WheelCarController>().handbrakeButton.texture = UIObject.instance.setWheelHandbrake;
		gameObject.GetComponent<WheelCarController>().wheelButton = UIObject.instance.setWheelWheel;
		gameObject.GetComponent<WheelCarController>().cam = UIObject.instance.uiCam;
		Dictionary<string, object> eventParameters = new Dictionary<string, object>();
		eventParameters["Junk"] = "SpawnBreakingBad";
		AppMetrica.Instance.ReportEvent("Quest", eventParameters);
		// PhotonTargets.All also runs CallBBSpawned locally, which hides the trigger on this
		// client.
		photonView.RPC("CallBBSpawned", PhotonTargets.All);
	}
}
