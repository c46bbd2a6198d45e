/*
 * Drives every child MoveAlongPath car from one clock kept in step across Photon clients. The
 * master advances currTime and broadcasts it each second. Other clients request the master's time
 * on start, then advance both currTime and masterTime each physics step, pulling currTime toward
 * masterTime. Every step passes currTime to each car through SetTimeForsed.
 */
using UnityEngine;
using System.Collections;		// Required for access to collection classes

[RequireComponent(typeof(PhotonView))]
public class TrafficCarsManager : Photon.MonoBehaviour {

    private MoveAlongPath[] carsList;

	private float currTime  = 0.0f;
	private float masterTime  = 0.0f;

	[SerializeField]
	private float lerpSpeed  = 1.0f;


#region MEthods

	// Use this for initialization
	void Start () {
		Init();
	}
	
	// Update is called once per frame
	void FixedUpdate () {
		CarMovement();

	}

	private void Init() 
	{
		if(!PhotonNetwork.isMasterClient)
			photonView.RPC("SendMasterTimeToClient", PhotonTargets.MasterClient);

		this.carsList = this.GetComponentsInChildren<MoveAlongPath>();

		// Starts at once and repeats every second. SendTimeToClients only sends while this client
		// is master, so a client that becomes master starts broadcasting without further setup.
		InvokeRepeating("SendTimeToClients", 0, 1);
	}


	private void CarMovement()
	{
		if(PhotonNetwork.isMasterClient)
		{
			this.currTime += Time.fixedDeltaTime;
		}
        else
        {
            this.currTime += Time.fixedDeltaTime;
            this.masterTime += Time.fixedDeltaTime;
            // Blends in gradually instead of jumping, so cars don't snap to a new position. With
            // fixedDeltaTime 0.02 and lerpSpeed 1, each step closes 2% of the gap.
            this.currTime = Mathf.Lerp(this.currTime, this.masterTime, Time.fixedDeltaTime * this.lerpSpeed);
		}

		SetTimeForAllCars(this.currTime);
	}

	private void SetTimeForAllCars(float time)
	{
		for (int i = 0; i < carsList.Length; i++)
		{
			carsList[i].SetTimeForsed(currTime);
		}
	}

	private void SendTimeToClients()
	{
		if(PhotonNetwork.isMasterClient)
		{
			photonView.RPC("SynqTimeWithMaster", PhotonTargets.Others, this.currTime);
		}		
	}

#endregion


#region RPC

	[PunRPC]
	private void SynqTimeWithMaster(float time, PhotonMessageInfo messageInfo)
	{
		// Adds the time the RPC spent in transit, so masterTime estimates the master's clock now
		// rather than when the message was sent.
		float timeOffset = (float)(PhotonNetwork.time - messageInfo.timestamp);
		this.masterTime = time + timeOffset;
	}

	[PunRPC]
	private void SetClientTime(float time)
	{
		this.currTime = time;
		this.masterTime = time;
	}

	// ask for master time while connecting to game or master change
	[PunRPC]
	private void SendMasterTimeToClient(PhotonMessageInfo messageInfo)
	{
		photonView.RPC("SetClientTime", messageInfo.sender, this.currTime);
	}

	private void OnMasterClientSwitched(PhotonPlayer newMasterClient)
	{
		if(PhotonNetwork.isMasterClient)
		{
			// The new master overwrites both currTime and masterTime on every other client with
			// its own time.
			photonView.RPC("SetClientTime", PhotonTargets.Others, this.currTime);
		}
	}

#endregion

}
