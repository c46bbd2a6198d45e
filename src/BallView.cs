/*
 * Runs a ball round. Cars register through AddToListCars, which also passes each one to the
 * ChangeOwner ball and enables it. Each PlayerReady RPC raises the ready count. Once the count
 * reaches the room's player count, or ten seconds after Start, the master sends a buffered
 * StartGame. StartEngine then sets gameStarted on the four controllers of every listed car,
 * including cars registered later that reach PlayerReady. KickBan disconnects whoever receives it.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(PhotonView))]
public class BallView : Photon.MonoBehaviour
{
	public static BallView instance;

	public ChangeOwner ball;

	public List<LerpCar> listCars = new List<LerpCar>();

	bool started;

	int hostPlayersReady;

	void Awake()
	{
		instance = this;
	}

	void Start()
	{
		UIObject.instance.waitingLabel.SetActive(!started);
		Invoke("CheckPlayersForce", 10);
	}

	public void AddToListCars(LerpCar lerp)
	{
		// The ball goes to whichever registered car is nearest; it waits, disabled, for the first car.
		if (!listCars.Contains(lerp))
		{
			listCars.Add(lerp);
			ball.AddToListCars(lerp);
			ball.enabled = true;
		}
	}

	public void CallPlayerReady()
	{
		photonView.RPC("PlayerReady", PhotonTargets.All);
	}

	[PunRPC]
	public void PlayerReady()
	{
		hostPlayersReady++;
		CheckPlayers();
		StartEngine();
	}

	void CheckPlayers()
	{
		// Every PlayerReady received counts, so a client that calls twice counts twice.
		if (hostPlayersReady >= PhotonNetwork.room.playerCount && PhotonNetwork.isMasterClient && !started)
		{
			// AllBuffered also delivers StartGame to players who join later.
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
					car.GetComponent<MobileArrowCarController>().gameStarted = true;
					car.GetComponent<MobileCarController>().gameStarted = true;
					car.GetComponent<WheelCarController>().gameStarted = true;
					car.GetComponent<PhotonCarConroller>().gameStarted = true;
				}
			}
		}
	}

	[PunRPC]
	void KickBan(PhotonMessageInfo info)
	{
		PhotonNetwork.Disconnect();
	}
}
