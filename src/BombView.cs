/*
 * Runs a bomb round. Cars register through AddToListCars, and PlayerReady RPCs count readiness
 * until the master, once everyone is ready or ten seconds after Start, sends a buffered StartGame.
 * StartGame unlocks every listed car's controllers, and on the master hands the bomb to a random
 * car through SetNewOwner, which moves the bomb model and the holder. Update adds the holder's
 * time to timeWithCrown. CallEnd sends EndBombGame once; it shows the finish menu and sets ended,
 * so no later check can start the game again.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(PhotonView))]
public class BombView : Photon.MonoBehaviour
{
	public static BombView instance;

	public List<LerpCar> listCars = new List<LerpCar>();

	public PhotonPlayer bombOwner;

	public LerpCar ownerCar;

	public bool ended;

	bool started;

	int hostPlayersReady;

	double lasttime;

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
		hostPlayersReady++;
		CheckPlayers();
		StartEngine();
	}

	void CheckPlayers()
	{
		if (hostPlayersReady >= PhotonNetwork.room.playerCount && PhotonNetwork.isMasterClient && !started && !ended)
		{
			photonView.RPC("StartGame", PhotonTargets.AllBuffered);
		}
	}

	void CheckPlayersForce()
	{
		if (PhotonNetwork.isMasterClient && !started && !ended)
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
		GiveBomb();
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

	void GiveBomb()
	{
		// ColliderDetector passes the bomb only from a holder, so the master hands it to a random car to begin with.
		if (PhotonNetwork.isMasterClient && started && bombOwner == null && listCars.Count > 0)
		{
			// PhotonNetwork.time is the stamp that SetNewOwner compares.
			photonView.RPC("SetNewOwner", PhotonTargets.All, listCars[Random.Range(0, listCars.Count)].photonView.owner, PhotonNetwork.time);
		}
	}

	void Update()
	{
		// The holder's clock runs; LerpCar ends the game when it reaches 120 s.
		if (started && ownerCar != null)
		{
			ownerCar.timeWithCrown += Time.deltaTime;
		}
	}

	[PunRPC]
	public void SetNewOwner(PhotonPlayer newOwner, double timestamp)
	{
		// Calls stamped earlier than the last accepted one are dropped, so a late pass can't undo
		// a newer one; an equal stamp is still accepted.
		if (timestamp < lasttime)
		{
			return;
		}
		lasttime = timestamp;
		if (ownerCar != null)
		{
			// The last holder cannot get the bomb straight back.
			ownerCar.myBomb.SetActive(false);
			ownerCar.timeWaitCrown = 5f;
		}
		bombOwner = newOwner;
		// If the new owner has no listed car, ownerCar is null: bombOwner is set, but no bomb
		// model is shown.
		ownerCar = listCars.Find(x => x != null && x.photonView.owner == newOwner);
		if (ownerCar != null)
		{
			ownerCar.myBomb.SetActive(true);
		}
	}

	public void CallEnd()
	{
		if (started)
		{
			// started is cleared locally before the RPC, so a second CallEnd sends nothing.
			started = false;
			photonView.RPC("EndBombGame", PhotonTargets.All);
		}
	}

	[PunRPC]
	public void EndBombGame()
	{
		started = false;
		if (ownerCar != null)
		{
			ownerCar.myBomb.SetActive(false);
		}
		if (UIObject.instance.controller != null)
		{
			Destroy(UIObject.instance.controller);
		}
		UIObject.instance.waitingLabel.SetActive(false);
		UIObject.instance.finishMenu.SetActive(true);
		ended = true;
	}

	// A holder who leaves would leave nobody able to take the bomb: it goes to another car.
	void OnPhotonPlayerDisconnected(PhotonPlayer player)
	{
		// Also drops destroyed cars, whose entries compare equal to null.
		listCars.RemoveAll(x => x == null || x.photonView.owner == player);
		if (player == bombOwner)
		{
			bombOwner = null;
			ownerCar = null;
			GiveBomb();
		}
	}

	[PunRPC]
	void KickBan(PhotonMessageInfo info)
	{
		PhotonNetwork.Disconnect();
	}
}
