/*
 * Runs a crown mode. Its trigger collider passes the crown to a car that enters it through a
 * SetNewOwner RPC stamped with PhotonNetwork.time, and later stamps win. Update adds frame time to
 * the crown holder's timeWithCrown and sorts listCars by it, longest first. Every second frame it
 * writes the standings to the labels. The match starts through the same ready-count handshake as
 * CarnageView. EndCrownGame shows the results and posts PlayFab statistics and a place-based
 * currency reward.
 */
using UnityEngine;
using System;
using System.Collections.Generic; 


[RequireComponent(typeof(PhotonView))]
public class KingView : Photon.MonoBehaviour{
	
	public GameObject menu;
	
	public PhotonPlayer crownOwner;
	public LerpCar ownerCar;
	
	public List<LerpCar> listCars;
	public UILabel[] playerLabels;
	public UILabel[] myLabels;
	
	public GameObject waypoint;
	public GameObject controller;
	
	public GameObject waitingLabel;
	
	public GameObject disconnected;
	
	public GameObject[] uiComp;
	
	/// <summary>
	/// Timestamp of the last ownership change applied; SetNewOwner drops any call carrying an older
	/// one.
	/// </summary>
	CodeStage.AntiCheat.ObscuredTypes.ObscuredDouble lasttime = 0;
    CodeStage.AntiCheat.ObscuredTypes.ObscuredBool started = false;
    CodeStage.AntiCheat.ObscuredTypes.ObscuredBool ended = false;
    CodeStage.AntiCheat.ObscuredTypes.ObscuredInt hostPlayersReady = 0;

    void Start(){
        // Fades the screen in from black over one second.
        EasyFader.FadeOut(Color.black,1);
        waitingLabel.SetActive(!started);
		Invoke ("CheckPlayersForce", 10f);
	}
	public void CallPlayerReady(){
		photonView.RPC("PlayerReady",PhotonTargets.All);
	}
	
	[PunRPC]
	public void PlayerReady(){
		print("I'm ready");
		hostPlayersReady++;
		CheckPlayers();
	}
	
	void CheckPlayers(){
		if(hostPlayersReady >= PhotonNetwork.room.playerCount && PhotonNetwork.isMasterClient && !started){
			photonView.RPC("StartGame",PhotonTargets.AllBuffered);	
		}
	}
	
	void CheckPlayersForce(){
		if(PhotonNetwork.isMasterClient && !started){
			photonView.RPC("StartGame",PhotonTargets.AllBuffered);	
		}
	}
	
	[PunRPC]
	public void StartGame(){
		
		try{
			print("Game Started");
			// Set before the car loop, so a car that throws leaves started true and the cars after
			// it without gameStarted.
			started = true;
			waitingLabel.SetActive(!started);
			UpdateListCars();
			for(int n = 0; n < listCars.Count; n++){
				listCars[n].GetComponent<MobileArrowCarController>().gameStarted = true;
				listCars[n].GetComponent<MobileCarController>().gameStarted = true;
				listCars[n].GetComponent<WheelCarController>().gameStarted = true;
				listCars[n].GetComponent<PhotonCarConroller>().gameStarted = true;
			}
		}catch(Exception e){
			// A failure is sent to PlayFab as a player event holding the exception message, only
			// while logged in; otherwise it is dropped.
			if(PlayFab.PlayFabClientAPI.IsClientLoggedIn()){
				Dictionary<string, object> eventData = new Dictionary<string, object>();
				eventData["exception"] = e.Message;
				PlayFab.ClientModels.WriteClientPlayerEventRequest request = new PlayFab.ClientModels.WriteClientPlayerEventRequest();
				request.EventName = "exception_king_startgame";
				request.Body = eventData;
				PlayFab.PlayFabClientAPI.WritePlayerEvent(request,result => { },error => { Debug.Log(error.ErrorMessage); });
			}
			return;
		}
	}
	
	public void CallEnd(){
		// Only clears started; results come from EndCrownGame.
		if (started) {
			started = false;
			return;
		}
	}
	
	[PunRPC]
	public void EndCrownGame(){
		ShowResults();
	}
	
	#region StartEnd Game
	void OnMasterClientSwitched(PhotonPlayer newMaster){
		if(newMaster.ID == PhotonNetwork.player.ID){
			// A client that becomes master re-runs the check, so a start that was pending on the
			// old master still happens.
			CheckPlayers();	
		}
	}
	void OnPhotonPlayerDisconnected(PhotonPlayer player){
		try{
			if(crownOwner == player){
				crownOwner = null;
			}
			// Also removes cars destroyed since the last refresh.
			listCars.RemoveAll(lc => lc == null || lc.photonView.owner == player);
			if(PhotonNetwork.isMasterClient){
				Debug.Log("Clean up after player "+player.name + " mode: "+ PhotonNetwork.room.customProperties["mode"]);
				
					// The master clears the leaving player's buffered RPCs and networked objects
					// for the whole room.
					PhotonNetwork.RemoveRPCs(player);
					PhotonNetwork.DestroyPlayerObjects(player);
			}
			// Checked a second later against the smaller room: with 4 players and 3 ready, one
			// leaving makes 3 of 3 and starts the game.
			Invoke("CheckPlayers",1);
		}catch{}	
	}
	#endregion
	
	void OnTriggerEnter(Collider col){
		if(col.tag =="carBody"){
			// Only the car's owning client sends the RPC, so one entry gives one message.
			// PhotonNetwork.time is room-wide, so all clients order competing claims alike.
			if(col.GetComponentInParent<PhotonView>().isMine){
				photonView.RPC("SetNewOwner",PhotonTargets.All,col.GetComponentInParent<PhotonView>().owner,PhotonNetwork.time);	
			}
		}
	}
	void OnTriggerExit(Collider col){
		if(col.tag =="carBody"){
			// Leaving drops the crown only for the current holder, by sending a null owner.
			if(col.GetComponentInParent<PhotonView>().isMine && col.GetComponentInParent<PhotonView>().owner == crownOwner){
				photonView.RPC("SetNewOwner",PhotonTargets.All,null,PhotonNetwork.time);	
			}
		}
	}
	
	void Update () {
		try{
			if(PhotonNetwork.connected && PhotonNetwork.inRoom){
				// A count mismatch, such as a joiner's car spawning, rebuilds the list from the
				// scene.
				if(PhotonNetwork.room.playerCount != listCars.Count){
					UpdateListCars();
				}
				if(crownOwner != null){
                    // Each client adds its own frame time, so crown times are kept locally and not
                    // sent over the network.
                    ownerCar.timeWithCrown += Time.deltaTime;
					
					listCars.Sort(delegate(LerpCar x, LerpCar y) {
						// Longest time first; equal times put the higher owner ID first, so at 12
						// s each, ID 5 ranks above ID 2.
						return y.timeWithCrown.CompareTo(x.timeWithCrown) == 0 ? y.photonView.owner.ID.CompareTo(x.photonView.owner.ID) : y.timeWithCrown.CompareTo(x.timeWithCrown);  
					});
				}
			}else{
				disconnected.SetActive(true);
			}
			if(Time.frameCount % 2 ==0){
				for(int i = 0; i < listCars.Count; i++){
					if(listCars[i] != null && listCars[i].GetComponent<PhotonView>() != null && listCars[i].GetComponent<PhotonView>().owner != null){
						// Cars past the last label get no row, but the local player's place still
						// counts them.
						if(i < playerLabels.Length)
							playerLabels[i].text = listCars[i].GetComponent<PhotonView>().owner.name +" - "+NiceTime(Mathf.Round((float)listCars[i].timeWithCrown));
						if(listCars[i].GetComponent<PhotonView>().isMine){
							// Place is 1-based, so the second of four cars reads 2/4.
							myLabels[0].text = Localization.Get("GamePlace") + " "+ (i+1) + "/"+listCars.Count;
							myLabels[1].text = Localization.Get("GameTime") + " "+ NiceTime(Mathf.Round((float)listCars[i].timeWithCrown));
						}
					}
				}
			}
		}catch{
		}
	}
	
	[PunRPC]
	public void SetNewOwner(PhotonPlayer newOwner,double timestamp){
		// Equal timestamps are still applied; only strictly older ones are dropped.
		if(timestamp < lasttime)
			return;
		lasttime = timestamp;
		
		if(ownerCar != null){
			ownerCar.myCrown.SetActive(false);	
		}
		
		if(newOwner == null){
			crownOwner = null;
			ownerCar = null;	
		}else{
			LerpCar newOwnerCar = listCars.Find(x => x.photonView.owner == newOwner);
			if(newOwnerCar == null){
				// An owner with no car in the list triggers a scene refresh. If the car is still
				// missing, ownerCar stays null and activating its crown throws after crownOwner is
				// already set.
				UpdateListCars();
				newOwnerCar = listCars.Find(x => x.photonView.owner == newOwner);
			}
			crownOwner = newOwner;
			ownerCar = newOwnerCar;
			ownerCar.myCrown.SetActive(true);
			// Only the player who takes the crown hears the sound.
			if(newOwner == PhotonNetwork.player)
				GetComponent<AudioSource>().Play();
		}
	}
	public void RemoveOwner(){
		
		if(ownerCar != null){
			ownerCar.myCrown.SetActive(false);	
		}
		// Sends this object back to the world origin.
		transform.position = Vector3.zero;
		crownOwner = null;	
		ownerCar = null;
	}
	public void UpdateListCars(){
		try{
			// The list is replaced with every active LerpCar in the scene, in no set order, until
			// Update sorts it again.
			LerpCar[] player_array = FindObjectsOfType(typeof(LerpCar)) as LerpCar[];
			listCars = new List<LerpCar>();
			foreach(LerpCar car in player_array){
				listCars.Add(car);	
			}
			for(int i = listCars.Count;i<playerLabels.Length;i++){
				// Empties rows left over from a longer list.
				playerLabels[i].text = string.Empty;	
			}
		}catch{}
	}
	
	public void ShowResults(){
		CodeStage.AntiCheat.ObscuredTypes.ObscuredInt reward = 0;
		RemoveOwner();
		if(controller != null){
			Destroy(controller);	
		}
		waitingLabel.SetActive(false);
		menu.SetActive(true);
		try{
			for(int i = 0; i < listCars.Count; i++){
				// ended is set only after the loop, so the statistics and the reward are given
				// once, by the first ShowResults.
				if(listCars[i] != null && listCars[i].photonView.owner == PhotonNetwork.player && !ended){
					
					uiComp[0].GetComponent<UILabel>().text = (i+1).ToString();
					uiComp[1].GetComponent<UILabel>().text = NiceTime((float)listCars[i].timeWithCrown);
					// The statistic counts whole seconds, truncated: 45.9 s counts as 45.
					int stat_time = (int)(float)listCars[i].timeWithCrown;
						// Sends the stored total plus this match, so 300 stored and 45 played
						// sends 345. The local copy is raised only when the update succeeds.
						List<PlayFab.ClientModels.StatisticUpdate> data = new List<PlayFab.ClientModels.StatisticUpdate>(){
							new PlayFab.ClientModels.StatisticUpdate {StatisticName = "totaltime", Value =  (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("totaltime") + stat_time)}
						};
						var pstatRequest = new PlayFab.ClientModels.UpdatePlayerStatisticsRequest {Statistics = data};
						PlayFab.PlayFabClientAPI.UpdatePlayerStatistics(pstatRequest, pstatResult => {
					    CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("totaltime", (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("totaltime") + stat_time));
					}, error => {Debug.Log(error.ErrorMessage);});
					// The winner gets a win added and a reward by room size: 4, 5 and 6 players
					// give 5000, 6000 and 7000. Other sizes give 0.
					if(i == 0){
							List<PlayFab.ClientModels.StatisticUpdate> data2 = new List<PlayFab.ClientModels.StatisticUpdate>(){
							new PlayFab.ClientModels.StatisticUpdate {StatisticName = "totalwins", Value =  (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("totalwins") + 1) }
							};
							var pstatRequest2 = new PlayFab.ClientModels.UpdatePlayerStatisticsRequest {Statistics = data2};
							PlayFab.PlayFabClientAPI.UpdatePlayerStatistics(pstatRequest2, pstat2Result => {
						    CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("totalwins", (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt("totalwins") + 1));
						}, error => {Debug.Log(error.ErrorMessage);});
						if(PhotonNetwork.room.maxPlayers == 4)
							reward = 5000;
						if(PhotonNetwork.room.maxPlayers == 5)
							reward = 6000;
						if(PhotonNetwork.room.maxPlayers == 6)
							reward = 7000;
					}
					// Lower places earn only with some crown time. In a 6-player room, fifth place
					// with 3 s gets 700, and with 0 s gets nothing.
					if(i == 1 && (float)listCars[i].timeWithCrown != 0){
						if(PhotonNetwork.room.maxPlayers == 4)
							reward = 3000;
						if(PhotonNetwork.room.maxPlayers == 5)
							reward = 3500;
						if(PhotonNetwork.room.maxPlayers == 6)
							reward = 3500;
					}
					if(i == 2 && (float)listCars[i].timeWithCrown != 0){
						if(PhotonNetwork.room.maxPlayers == 4)
							reward = 2000;
						if(PhotonNetwork.room.maxPlayers == 5)
							reward = 2000;
						if(PhotonNetwork.room.maxPlayers == 6)
							reward = 2000;
					}
					if(i == 3 && (float)listCars[i].timeWithCrown != 0){
						if(PhotonNetwork.room.maxPlayers == 4)
							reward = 1000;
						if(PhotonNetwork.room.maxPlayers == 5)
							reward = 1000;
						if(PhotonNetwork.room.maxPlayers == 6)
							reward = 1000;
					}
					if(i == 4 && (float)listCars[i].timeWithCrown != 0){
						if(PhotonNetwork.room.maxPlayers == 5)
							reward = 500;
						if(PhotonNetwork.room.maxPlayers == 6)
							reward = 700;
					}
					if(i == 5 && (float)listCars[i].timeWithCrown != 0 && PhotonNetwork.room.maxPlayers == 6){
						reward = 500;
					}
					uiComp[3].GetComponent<UILabel>().text = reward.ToString();
					
					// With no ModeController in the scene this throws, and the outer catch then
					// skips the currency grant.
					FindObjectOfType<ModeController>().money = reward;

					if(PlayFab.PlayFabClientAPI.IsClientLoggedIn()){
						var vcRequest = new PlayFab.ClientModels.AddUserVirtualCurrencyRequest(){ VirtualCurrency = "RU", Amount = reward};
        				// Adds the reward as virtual currency "RU" and stores the returned balance
        				// as "rcount", the key Menu.moneyUpdate displays.
        				PlayFab.PlayFabClientAPI.AddUserVirtualCurrency(vcRequest, vcResult => {CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt("rcount", vcResult.Balance);}, error => {Debug.Log(error.ErrorMessage);});
					}
				}
			}
		}catch{}
		// Always shows 2:00.
		uiComp[2].GetComponent<UILabel>().text = NiceTime(120);
		ended = true;
	}
	
	void OnApplicationPause(bool pauseStatus){
		// Pausing the app drops the connection, and Update then shows the disconnected panel.
		if(pauseStatus)
			PhotonNetwork.Disconnect();
	}
	
	#region Format
	/// <summary>
	/// Whole minutes, then the floored remaining seconds: 125.7 gives 2:05. Unlike Menu.NiceTime,
	/// negative values are not clamped, so -5 gives -1:55.
	/// </summary>
	string NiceTime(float t){
		int minutes = Mathf.FloorToInt(t / 60F);
		int seconds = Mathf.FloorToInt(t - minutes * 60);
		string niceTime = string.Format("{0:0}:{1:00}", minutes, seconds);
		return niceTime;
	}
	#endregion
}
