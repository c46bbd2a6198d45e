/*
 * Starts a networked match once every player is ready. Each client calls CallPlayerReady, and the
 * RPC counts readiness on all clients, but only the master client sends StartGame. It sends it
 * when the count reaches the room's player count, or after ten seconds in any case. StartGame sets
 * started, hides the waiting label and flags gameStarted on every car in listCars. Other scripts
 * register cars through AddToListCars.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(PhotonView))]
public class CarnageView : Photon.MonoBehaviour
{
	public static CarnageView instance;

	public List<LerpCar> listCars = new List<LerpCar>();

	public AudioClip minigunHitSound;

	public GameObject bulletSparks;

	public GameObject carOnFireParticle;

	[HideInInspector]
	public PhotonPlayer lastDamage;

	[HideInInspector]
	public float lastDamageTime;

	bool started;

	int hostPlayersReady;

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		UIObject.instance.waitingLabel.SetActive(!started);
		// The forced start keeps a match from waiting forever on a ready message that never comes;
		// only the master client acts on it.
		Invoke("CheckPlayersForce", 10);
	}

	public void AddToListCars(LerpCar lerp)
	{
		// Duplicate registrations are ignored, so a car appears once however often it is added.
		if (!listCars.Contains(lerp))
		{
			listCars.Add(lerp);
		}
	}

	public void CallPlayerReady()
	{
		photonView.RPC("PlayerReady", PhotonTargets.All);
	}

	[PunRPC]
	public void PlayerReady()
	{
		// Every client counts, but only the master client's count leads to StartGame.
		hostPlayersReady++;
		CheckPlayers();
		// Once started is true, each later ready message flags cars registered after StartGame,
		// such as a late joiner's.
		StartEngine();
	}

	void CheckPlayers()
	{
		if (hostPlayersReady >= PhotonNetwork.room.playerCount && PhotonNetwork.isMasterClient && !started)
		{
			// AllBuffered keeps StartGame in the room buffer, so clients that join later run it on
			// arrival.
			photonView.RPC("StartGame", PhotonTargets.AllBuffered);
		}
	}

	void CheckPlayersForce()
	{
		if (PhotonNetwork.isMasterClient && !started)
		{
			photonView.RPC("StartGame", PhotonTargets.AllBuffered);
		}
	}

	[PunRPC]
	public void StartGame()
	{
		started = true;
		UIObject.instance.waitingLabel.SetActive(false);
		StartEngine();
	}

	void StartEngine()
	{
		if (started)
		{
			foreach (LerpCar car in listCars)
			{
				if (car != null)
				{
					// Each car needs all four controller components; a missing one makes
					// GetComponent return null and this line throw.
					car.GetComponent<MobileArrowCarController>().gameStarted = true;
					car.GetComponent<MobileCarController>().gameStarted = true;
					car.GetComponent<WheelCarController>().gameStarted = true;
					car.GetComponent<PhotonCarConroller>().gameStarted = true;
				}
			}
		}
	}

	[PunRPC]
	public void AddPoints(int points)
	{
		// Sent by the damaged car's owner to the shooter: the hp taken becomes the shooter's score.
		PhotonNetwork.player.SetScore(PhotonNetwork.player.GetScore() + points);
	}

	[PunRPC]
	void KickBan(PhotonMessageInfo info)
	{
		// Receiving this RPC disconnects the local client from Photon.
		PhotonNetwork.Disconnect();
	}
}
