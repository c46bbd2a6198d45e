/*
 * Runs the night arena kiosk quest. HitKiosk lights a kiosk and its material mask, but hitting one
 * while any lower-numbered kiosk is dark resets all of them, so the kiosks must be lit in order 0,
 * 1, 2. Lighting all three starts SpawnTron, which replaces the local player's car with a
 * networked Marussia, saves the unlock, rewrites player properties and plays the spawn effects.
 * Once set, tronSpawned blocks further hits and resets.
 */
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using ExitGames.Client.Photon;
using PlayFab;
using UnityEngine;

public class NightQuest : MonoBehaviour
{
	public static NightQuest instance;

	public bool tronSpawned;

	public bool isCarLightnings;

	/// <summary>
	/// Lit state of each kiosk, indexed like maskName; the code uses indices 0 to 2.
	/// </summary>
	public ObscuredBool[] kiosk;

	public string[] maskName;

	public GameObject shaurmaKuban;

	public GameObject shaurmaPeter;

	public Material material;

	public AudioSource kioskSound;

	private FloorVFXController floorVFXController;

	private void Awake()
	{
		instance = this;
		floorVFXController = GetComponentInChildren<FloorVFXController>();
	}

	public void HitKiosk(int k)
	{
		if (tronSpawned)
		{
			return;
		}
		// The kiosk is marked lit before the order check, so an out-of-order hit is cleared again
		// by TurnOffKiosks below.
		kiosk[k] = true;
		material.SetFloat(maskName[k], 1f);
		if (k == 1)
		{
			shaurmaKuban.SetActive(false);
			shaurmaPeter.SetActive(true);
		}
		// Example: hitting kiosk 2 after only kiosk 0 finds kiosk 1 dark, so all three reset;
		// hitting 0, 1, 2 in turn keeps them lit and spawns the car.
		bool earlierLit = true;
		for (int i = 0; i < k; i++)
		{
			if (!kiosk[i])
			{
				earlierLit = false;
			}
		}
		if (!earlierLit)
		{
			// A reset also stops the car lightning effect through LightningVFXController.
			TurnOffKiosks();
		}
		else
		{
			kioskSound.Play();
		}
		// Checked after any reset, so this is true only when the current hit completed the
		// sequence.
		if (kiosk[0] && kiosk[1] && kiosk[2])
		{
			tronSpawned = true;
			GetComponent<AudioSource>().Play();
			StartCoroutine(SpawnTron());
		}
	}

	public void TurnOnKiosks()
	{
		kiosk[0] = kiosk[1] = kiosk[2] = true;
		material.SetFloat(maskName[0], 1f);
		material.SetFloat(maskName[1], 1f);
		material.SetFloat(maskName[2], 1f);
		shaurmaKuban.SetActive(false);
		shaurmaPeter.SetActive(true);
	}

	public void TurnOffKiosks()
	{
		// After the car has spawned, the kiosks stay lit; the lightning effect is stopped in both
		// cases.
		if (!tronSpawned)
		{
			kiosk[0] = kiosk[1] = kiosk[2] = false;
			material.SetFloat(maskName[0], 0f);
			material.SetFloat(maskName[1], 0f);
			material.SetFloat(maskName[2], 0f);
			shaurmaKuban.SetActive(true);
			shaurmaPeter.SetActive(false);
		}
		LightningVFXController.instance.StopCarLightnings();
	}

	public IEnumerator SpawnTron()
	{
		// Other clients are told through PotatoManager's view before the 2-second wait.
		PotatoManager.instance.photonView.RPC("TronSpawned", PhotonTargets.Others);
		LightningVFXController.instance.StopCarLightnings();
		yield return new WaitForSeconds(2f);
		// The old car's transform is captured before the car is destroyed, to give the spawn pose.
		Transform spawnAt = CarSpawner.instance.clone.transform;
		PhotonNetwork.RemoveRPCs(CarSpawner.instance.clone.GetComponent<PhotonView>());
		PhotonNetwork.Destroy(CarSpawner.instance.clone);
		ExitGames.Client.Photon.Hashtable properties = new ExitGames.Client.Photon.Hashtable();
		// Player properties are rebuilt for the new car: skin 5, turbo and clan from
		// ObscuredPrefs, engine, brake and handle at 0, text fields empty; clanlevel is added only
		// when saved clan data exists.
		properties["ping"] = PhotonNetwork.GetPing();
		properties["skin"] = 5;
		properties["turbo"] = ObscuredPrefs.GetBool("turbo");
		properties["clan"] = ObscuredPrefs.GetString("clanId");
		if (!string.IsNullOrEmpty(ObscuredPrefs.GetString("clanData")))
		{
			ClanData clanData = PluginManager.GetPlugin<ISerializerPlugin>(PluginContract.PlayFab_Serializer).DeserializeObject<ClanData>(ObscuredPrefs.GetString("clanData"));
			properties["clanlevel"] = (byte)clanData.level;
		}
		properties["engine"] = 0;
		properties["brake"] = 0;
		properties["handle"] = 0;
		properties["plate"] = string.Empty;
		properties["region"] = string.Empty;
		properties["url"] = string.Empty;
		PhotonNetwork.player.SetCustomProperties(properties);
		// Saved so that the unlock and the selected skin persist in ObscuredPrefs.
		ObscuredPrefs.SetBool("tronunlock", true);
		ObscuredPrefs.SetInt("selectedSkin15", 5);
		GameObject clone = PhotonNetwork.Instantiate("Marussia", spawnAt.position, spawnAt.rotation, 0);
		CarCameras.instance.target = clone.transform;
		CarSpawner.instance.clone = clone;
		clone.GetComponent<CarDynamics>().skidmarks = Skidmarks.instance;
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
		Dictionary<string, object> eventParameters = new Dictionary<string, object>();
		eventParameters["NightArena"] = "SpawnTron";
		AppMetrica.Instance.ReportEvent("Quest", eventParameters);
		// After 0.1 seconds the spawn effects play; the floor ripple starts at the new car with
		// speed 20, so its radius reaches 200 after about 10 seconds.
		yield return new WaitForSeconds(0.1f);
		clone.GetComponentInChildren<MarussiaVFXController>(includeInactive: true).PlayVFX();
		floorVFXController.EnableEffect(clone.transform.position, 20f);
		yield return null;
	}
}
