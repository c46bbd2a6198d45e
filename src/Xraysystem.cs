/*
 * Holds the networked state of a quest with three steps: destroying telejka, revealing a hidden
 * track and spawning a Belaz. Each step runs through a Photon RPC that sets a flag and toggles
 * scene objects. A client calls AskForQuest on the master client in Start, and the master replays
 * to it only the steps whose flags are set. The master client counts the xraypoints that are on
 * and reveals the track when exactly three are on.
 */
using UnityEngine;

public class Xraysystem : Photon.MonoBehaviour {
	public static Xraysystem instance;
	public Xraybox[] xrayboxes;
	public Xraypoint[] xraypoints;
	public GameObject telejka;
	public GameObject gates;
	public GameObject arenaLid;
	public GameObject invisibleTrack;
	public GameObject artefact;
	public GameObject artefactLid;
	public Transform belazSpawn;
	public bool telejkaDestroyed;
	public bool trackVisible;
	public bool belazSpawned;

	void Awake () {
		instance = this;
	}

	// Use this for initialization
	void Start () {
		photonView.RPC("AskForQuest", PhotonTargets.MasterClient);
	}
	
	// Update is called once per frame
	void Update () {
		if (!trackVisible) {
			int count = 0;
			foreach (Xraypoint point in xraypoints) {
				if (point.isOn) count++;
			}
			// Only the master client broadcasts the reveal. The check stops once CallShowTrack
			// sets trackVisible.
			if (count == 3 && PhotonNetwork.isMasterClient) {
				photonView.RPC("CallShowTrack", PhotonTargets.All);
				AppMetrica.Instance.ReportEvent("Quest",
				                                new System.Collections.Generic.Dictionary<string, object>
				                                {{ "Pit", "ShowTrack" }});
			}
		}
	}

	[PunRPC]
	public void AskForQuest (PhotonMessageInfo info) {
		// Replies go only to the client that asked, re-running each completed step there.
		if (telejkaDestroyed) photonView.RPC("CallDestroyTelejka", info.sender);
		if (trackVisible) photonView.RPC("CallShowTrack", info.sender);
		if (belazSpawned) photonView.RPC("CallBelazSpawned", info.sender);
	}

	[PunRPC]
	public void CallDestroyTelejka () {
		instance.gates.SetActive(false);
		telejkaDestroyed = true;
		Destroy(telejka);
		foreach(Xraybox box in xrayboxes) {
			box.StartInvoke();
		}
	}

	[PunRPC]
	public void CallShowTrack () {
		RenderSettings.fogDensity = 0.006f;
		trackVisible = true;
		arenaLid.SetActive(false);
		invisibleTrack.SetActive(true);
		artefact.SetActive(true);
		artefactLid.SetActive(false);
	}

	[PunRPC]
	public void CallBelazSpawned () {
		belazSpawned = true;
		artefact.SetActive(false);
	}

	/// <summary>
	/// Spawns the Belaz over the network, points CarCameras at it, and broadcasts the spawn so
	/// every client hides the artefact.
	/// </summary>
	public void SpawnBelaz () {
		GameObject belaz = PhotonNetwork.Instantiate(
			"Belaz",
			belazSpawn.position,
			belazSpawn.rotation,
			0
		);
		CarCameras.instance.target = belaz.transform;
		CarCameras.instance.distance = 15f;
		CarCameras.instance.height = 7f;
		CarCameras.instance.pitchAngle = -6f;
		photonView.RPC("CallBelazSpawned", PhotonTargets.All);
		AppMetrica.Instance.ReportEvent("Quest",
		                                new System.Collections.Generic.Dictionary<string, object>
		                                {{ "Pit", "SpawnBelaz" }});
	}
}
