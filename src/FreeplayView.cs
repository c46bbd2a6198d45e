/*
 * Runs a networked free-play session in two room modes, read each time from the Photon room
 * property "mode". In mode 4 the master client places a coin at a random spawn point and whoever
 * touches it earns score and money. In mode 5 it places a jerrycan that refuels bandits, while
 * cops earn by staying close to bandits until a Busted RPC fires. Start, Update and the trigger
 * handler share the timer, spawn and counter fields, and RPCs keep the pickup's position and
 * active state the same on every client. Rewards are shown at once, but ObscuredPrefs is updated
 * only when the matching PlayFab CloudScript call succeeds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppMetricaSdk;
using CodeStage.AntiCheat.ObscuredTypes;
using ExitGames.Client.Photon;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

[RequireComponent(typeof(PhotonView))]
public class FreeplayView : Photon.MonoBehaviour {

	/// <summary>
	/// Index into spawns of the last placed pickup; Spawn avoids repeating it and AskIfSpawned
	/// sends it to late joiners.
	/// </summary>
	ObscuredInt old = 0;

	/// <summary>
	/// Per-map setup: GetSpawns uses the entry whose mapID and modeID both match the room
	/// properties.
	/// </summary>
	[System.Serializable]
	public class MapConfig
	{
		public int mapID;
		public int modeID = 4;
		public Transform spawnGroup;
		public GameObject[] GO;
	}

	public static FreeplayView instance;
	public GameObject coin;
	public GameObject jerrycan;

	[HideInInspector]
	public List<LerpCar> listCars;
	public MapConfig[] maps;
	public Transform[] spawns;
	public GameObject originalGridFragCell, originalGridNameCell;
	/// <summary>
	/// pcount is the score shown in the label and rcount the money earned in this session.
	/// </summary>
	ObscuredInt pcount = 0, rcount = 0;
	/// <summary>
	/// In mode 4 this counts up toward the next coin spawn. In mode 5 it is reset to 0 and counts
	/// bandit speeding time toward a reward.
	/// </summary>
	ObscuredFloat myTimer = 30;

	/// <summary>
	/// Recounted from listCars every mode 5 frame and used by both reward formulas.
	/// </summary>
	ObscuredInt playersCop, playersBandit;

	public GameObject coinWaypoint, jerrycanWaypoint;
	public float maxfuel = 50f;
	/// <summary>
	/// Bandit fuel in mode 5; once it drops below zero the car is held to three gears.
	/// </summary>
	ObscuredFloat fuel = 50;
	/// <summary>
	/// Seconds left of the blink effect started by Busted.
	/// </summary>
	ObscuredFloat blinkTime = 0;

	/// <summary>
	/// Seconds a mode 5 cop has stayed below speed 1; after 300 the client disconnects.
	/// </summary>
	ObscuredFloat noActionTime = 0;

	void Awake()
	{		
		instance = this;
	}

	public void CloseRoom()
	{
		UIObject.instance.friendAdd.SetActive(false);
		UIObject.instance.chatPanel.SetActive(true);
		PhotonNetwork.room.IsOpen = false;
		PhotonNetwork.room.IsVisible = false;
	}

	/// <summary>
	/// True while a pickup is placed. The master will not spawn another until DisableCoin clears
	/// it.
	/// </summary>
	ObscuredBool spawned = false;

	void Start()
	{
		// Layers 17 and 18 stop colliding for the first 3 seconds; SpawnEnd turns collision back
		// on.
		EasyFader.FadeOut(Color.black, 1);
		Physics.IgnoreLayerCollision(17, 18);
		Invoke("SpawnEnd", 3);

		UIObject.instance.pointsMenu.chatBtn.SetActive(true);
		if(ObscuredPrefs.GetInt("opacity", 2) != 0)
			UIObject.instance.freeplayLable.GO.SetActive(true);

		// The label, the sound clip and the cop flag depend on the mode, so this must run before
		// Update reads isCop.
		if ((int)PhotonNetwork.room.customProperties["mode"] == 4)
		{
			UIObject.instance.freeplayLable.coinsIco.SetActive(true);
			UIObject.instance.freeplayLable.score.text = pcount.ToString();
			UIObject.instance.freeplayLable.money.text = rcount.ToString();

			GetComponent<AudioSource>().clip = coinDrop;
		}
		else if ((int)PhotonNetwork.room.customProperties["mode"] == 5)
		{
			myTimer = 0;
			int selectedCar = ObscuredPrefs.GetInt("selectedCar");
			int skinID = ObscuredPrefs.GetInt("selectedSkin" + selectedCar);

			GetComponent<AudioSource>().clip = policeSiren;

			// Whether the local player is a cop depends on the selected car and its skin, both
			// read from ObscuredPrefs.
			if (Menu.IsCop(selectedCar, skinID))
				isCop = true;
			else
				isCop = false;

			if (isCop)
			{
				UIObject.instance.pointsMenu.sirenBtn.SetActive(true);
				UIObject.instance.playerSpikesBlock.button.SetActive(true);
			}				

			UIObject.instance.freeplayLable.criminalIco.SetActive(true);
			UIObject.instance.freeplayLable.score.text = "0";
			UIObject.instance.freeplayLable.money.text = rcount.ToString();
		}

		// Spawn points must be loaded before the master's first Spawn in Update, which indexes
		// into spawns.
		GetSpawns();

		Invoke("StartGame", 2);
	}

	void SpawnEnd()
	{
		Physics.IgnoreLayerCollision(17, 18, false);

	}


	/// <summary>
	/// Activates the objects of the matching map entry and takes every child transform of its
	/// spawnGroup as a spawn point. GetComponentsInChildren also returns the group's own transform
	/// first, so RemoveAt(0) drops it. If several entries match, the last one wins. If none match,
	/// spawns keeps its Inspector value.
	/// </summary>
	void GetSpawns()
	{
		foreach (var c in maps)
		{
			if (c.mapID == (int)PhotonNetwork.room.customProperties["map"]
				&& c.modeID == (int)PhotonNetwork.room.customProperties["mode"])
			{
				foreach (var go in c.GO)
					if (go)
						go.SetActive(true);
				
                Transform[] tempSpawns = c.spawnGroup.GetComponentsInChildren<Transform>();
                List<Transform> transforms = new List<Transform>(tempSpawns);
                transforms.RemoveAt(0);
                spawns = transforms.ToArray();
            }

		}
	}

	/// <summary>
	/// Only non-master clients ask. The master replies to this one player, and only if a pickup is
	/// already placed.
	/// </summary>
	public void StartGame()
	{
		if (!PhotonNetwork.isMasterClient)
			photonView.RPC("AskIfSpawned", PhotonTargets.MasterClient, PhotonNetwork.player );
			
	}

	void Update()
	{
		if (PhotonNetwork.connected && PhotonNetwork.inRoom)
		{


			if(GetComponent<PhotonChat>().newMsgsCount > 0)
			{
				UIObject.instance.pointsMenu.newMsgs.SetActive(true);
				UIObject.instance.pointsMenu.newMsgsCount.text = GetComponent<PhotonChat>().newMsgsCount.ToString();

			}
			else
				UIObject.instance.pointsMenu.newMsgs.SetActive(false);

			// Coin rooms with a "pass" property and fewer than 4 players stop the timer, so no
			// coin ever spawns.
			if ((int)PhotonNetwork.room.customProperties["mode"] == 4)
			{
				if ((PhotonNetwork.room.customProperties.ContainsKey("pass") &&	PhotonNetwork.room.playerCount < 4))
					return;

				// The timer runs faster with more players. With 4 players each frame adds
				// deltaTime × (1 + 3/6) = 1.5 × deltaTime, so the 60 threshold is reached after 40
				// real seconds.
				myTimer += Time.deltaTime + Time.deltaTime * (PhotonNetwork.room.playerCount-1) / 6;

				if (PhotonNetwork.isMasterClient && myTimer >= 60 && !spawned)
					Spawn();
			}
			else if ((int)PhotonNetwork.room.customProperties["mode"] == 5)
			{


				// In mode 5 the master respawns a jerrycan as soon as none is active.
				if (PhotonNetwork.isMasterClient && !spawned)
					Spawn();
				
				if(!isCop)
				{
					// Reward tier for the bandit: the local car's currentPathObj plus one, so it
					// is never below 1.
					int points = CarSpawner.instance.clone.GetComponent<LerpCar>().currentPathObj+1;


					// Reward time builds up only while speeding and while fuel is not negative.
					// The line label shows time per point.
					if(CarSpawner.instance.speeding && fuel >= 0)
					{
						myTimer += Time.deltaTime;
						CarSpawner.instance.clone.GetComponent<LerpCar>().cloneLine.GetComponent<PlayerLine>().timeBandit = myTimer/points;
						CarSpawner.instance.clone.GetComponent<LerpCar>().cloneLine.GetComponent<PlayerLine>().Show();

						UIObject.instance.speedLabel.color = Color.red;
					} else
						UIObject.instance.speedLabel.color = Color.white;

					ObscuredInt temp = (int)CarSpawner.instance.speed;


					// Fuel burn per second is clamp(speed, 10, 50) divided by 100, 85 or 70 by
					// speed band. At speed 30 it burns 0.3/s; at 60 it burns 50/85 ≈ 0.59/s, so a
					// full tank of 50 lasts about 85 seconds.
					if (fuel >= 0)
					{
						CarSpawner.instance.clone.GetComponent<Drivetrain>().maxGear = 10;

						if (temp < 50)
							fuel -= Time.deltaTime*Mathf.Clamp(temp, 10, 50)/100;
						else if(temp < 90)
							fuel -= Time.deltaTime*Mathf.Clamp(temp, 10, 50)/85;
						else
							fuel -= Time.deltaTime*Mathf.Clamp(temp, 10, 50)/70;
						
						UIObject.instance.playerFuel.Show(fuel, maxfuel);
					} else {
						UIObject.instance.playerFuel.Show(fuel, maxfuel);
						CarSpawner.instance.clone.GetComponent<Drivetrain>().maxGear = 3;

						if (CarSpawner.instance.clone.GetComponent<Drivetrain>().gear > 3)
							CarSpawner.instance.clone.GetComponent<Drivetrain>().gear = 3;
					}



					// The payout comes after 10 seconds of speeding per point, so higher tiers
					// wait longer. The timer resets whether or not money is granted.
					if (myTimer >= 10 * points)
					{
						myTimer = 0;
						pursuitScoreSound.Play();

                        CarSpawner.instance.clone.GetComponent<LerpCar>().UpdateCoins();

						UIObject.instance.freeplayLable.score.text = points.ToString();

						// Bandit multiplier: more cops than bandits gives ×1.2, or ×1.44 when cops
						// lead by 2 or more. Otherwise 1 cop gives ×0.5 and 2 cops give ×0.75. No
						// cops gives 0.
						ObscuredFloat multiplierCop = 1f;
						if (playersCop > playersBandit)
						{
							multiplierCop *= 1.2f;
							if(playersCop - playersBandit >=2)
							{
								multiplierCop *= 1.2f;
							}

						}
						else
						{
							if (playersCop == 1)
								multiplierCop *= 0.5f;
							if(playersCop == 2)
								multiplierCop *= 0.75f;

						}

						if(playersCop == 0)
							multiplierCop = 0;

						// Example: points 3, 3 cops, 1 bandit, lap 2 gives 3×500×1.44 + 3×50×3 −
						// 2×50 = 2160 + 450 − 100 = 2510. Points are capped at 12 in the first
						// term and laps at 10 in the penalty.
						ObscuredInt moneyadd = (int)(Mathf.Clamp(points, 1, 12)*500 * multiplierCop+points * 50 * playersCop - Mathf.Clamp(CarSpawner.instance.clone.GetComponent<LerpCar>().currentLap, 0, 10) * 50);

						if (PhotonNetwork.room.customProperties.ContainsKey("pass") &&
							PhotonNetwork.room.playerCount < 4)
						{               
							moneyadd  = 0;
						}
						
						if(moneyadd > 0 && PlayFabClientAPI.IsClientLoggedIn())
						{
							ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest()
							{
								FunctionName = "Bandit",
								FunctionParameter = new {
									points,
									multiplier = (float)multiplierCop,
									cops = (int)playersCop,
									lap = CarSpawner.instance.clone.GetComponent<LerpCar>().currentLap
								}
							};
							PlayFabClientAPI.ExecuteCloudScript(request,
								(result) => 
								{
									// The money total and the bandit counters are saved locally
									// only after CloudScript succeeds; a failure goes to
									// OnPlayfabError.
									ObscuredPrefs.SetInt("rcount", ObscuredPrefs.GetInt("rcount") + moneyadd);
									ObscuredPrefs.SetInt("totalbandit", ObscuredPrefs.GetInt("totalbandit")+1);
									ObscuredPrefs.SetInt("monthbandit", ObscuredPrefs.GetInt("monthbandit")+1);
									rcount = (int)rcount + moneyadd;
									UIObject.instance.freeplayLable.money.text = rcount.ToString();
									},
								OnPlayfabError);
						}
					}
				} 
				else 
				{

					// An idle cop is disconnected after 300 seconds below speed 1. Any movement
					// resets the count.
					if ((int)CarSpawner.instance.speed < 1)
						noActionTime += Time.deltaTime;
					else
						noActionTime = 0;

					if (noActionTime > 300)
					{
						UIObject.instance.disconnected.SetActive(true);
						PhotonNetwork.Disconnect();
					}
				}

				// Iterates over a copy so entries can be removed. Entries with collided above zero
				// are left as they are. The others lose timeMy and timeAll at a quarter of real
				// time and are removed once timeAll reaches zero.
				var temp1 = new List<CollidedCar>(collidedCars);
				foreach (var c in temp1)
				{
					if (c.collided > 0)
						continue;					

					if(c.timeAll > 0)
					{
						if(c.timeMy > 0)
							c.timeMy -= Time.deltaTime / 4;

						c.timeAll -= Time.deltaTime / 4;
					}
					else
						collidedCars.Remove(c);
				}

				// Team counts are rebuilt from scratch every frame before the reward formulas read
				// them.
				playersCop = playersBandit = 0;
				foreach (var lerpCar in listCars)
				{
					if (lerpCar.isCop)
						playersCop++;
					else
						playersBandit++;

					float timeAll = 0;

					foreach (var c in collidedCars.ToArray())
						if (lerpCar != null && lerpCar.photonView.owner == c.player)
						{
							timeAll = c.timeAll;

							// Only a cop client sends Busted, and punSent makes sure it is sent
							// once per contact entry even though timeAll stays above 10 for
							// several frames.
							if (c.timeAll >= 10 && isCop && !c.punSent)
							{
								c.punSent = true;
								photonView.RPC("Busted", PhotonTargets.All, c.player);
							}
						}
					
					if(lerpCar.cloneLine != null)
					{
						lerpCar.cloneLine.GetComponent<PlayerLine>().timeCop = timeAll;
						lerpCar.cloneLine.GetComponent<PlayerLine>().Show();
					}

				}

				// While blinkTime is above zero, layer 19 is hidden when (int)(blinkTime×10) mod 6
				// is 4 or 5. That gives 0.4 s shown and 0.2 s hidden in each 0.6 s cycle.
				if (blinkTime > 0)
				{
					if ((int)(blinkTime*10) % 6 >= 4)
						Camera.main.cullingMask &= ~(1 << 19);
					else
						Camera.main.cullingMask |= 1 << 19;
					
					blinkTime -= Time.deltaTime;
				}
			}

		}
		else
		{
			// When not connected, chat is marked banned and disconnected. The flag makes this
			// happen only on the first frame.
			UIObject.instance.disconnected.SetActive(true);

			if(!GetComponent<PhotonChat>().banned)
			{
				GetComponent<PhotonChat>().banned = true;
				GetComponent<PhotonChat>().Disconnect();
			}

			

		}
	}

	/// <summary>
	/// Drops contact entries for the player who left. The master also clears that player's buffered
	/// RPCs and network objects. The car list is rebuilt after a second so the destroyed objects
	/// are gone by then.
	/// </summary>
	public void OnPhotonPlayerDisconnected(PhotonPlayer player)
	{
		if ((int)PhotonNetwork.room.customProperties["mode"] == 5)
		{
			var temp = new List<CollidedCar>(collidedCars);
			foreach (var c in temp)
				if (player == c.player)
					collidedCars.Remove(c);
		}

		if (PhotonNetwork.isMasterClient)
		{
			PhotonNetwork.RemoveRPCs(player);
			PhotonNetwork.DestroyPlayerObjects(player);
		}

		Invoke("UpdateListCars", 1);

	}

	void UnloadAssets()
	{
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// Picks a random spawn index that differs from old. With a single spawn point the loop is
	/// skipped and index 0 is reused. The RPC then places the pickup on every client.
	/// </summary>
	void Spawn()
	{
		ObscuredInt num = old;
		ObscuredInt length = spawns.Length;

		if (length > 0)
		{
			while (num == old && length > 1)
			{
				num = UnityEngine.Random.Range(0, length);
			}
			old = num;
			spawned = true;
			photonView.RPC("SpawnNewCoin", PhotonTargets.All, (int)num);
		}
		else
			print("spawn error");
	}

	[PunRPC]
	void Busted(PhotonPlayer player)
	{
		if (PhotonNetwork.connected && PhotonNetwork.inRoom)
		{			
			bool hasSound = false;
			int lap = 0, path = 0;
			foreach (var lerp in listCars)
				if (lerp != null && lerp.photonView.owner == player)
				{
					if (lerp.isGhost)
						return;

					lerp.SetGhost(true);
					blinkTime = 10;
					lerp.carLight.blinkTime = 10;
					lap = lerp.currentLap;
					path = lerp.currentPathObj;
				}

			var temp = new List<CollidedCar>(collidedCars);
			foreach (var c in temp)
				if (c.player == player)
				{
					if (isCop)
					{
						// The cop's share is its own timeMy, limited to 0–10 seconds, and it is
						// added straight to the score.
						ObscuredInt time = (int)Mathf.Clamp((float)c.timeMy, 0, 10);
						pcount = (int)pcount + (int)time;

						if ((int)time > 0)
							hasSound = true;
									
						// Cop multiplier: ×2 when bandits are at least as many as cops, and ×3
						// when bandits also lead by 2 or more and there is more than one cop.
						ObscuredFloat multiplierBandit = 1;
						if (playersBandit >= playersCop)
						{
							multiplierBandit *= 2;
							if(playersBandit - playersCop >=2 && playersCop > 1)
							{
								multiplierBandit *= 1.5f;
							}
						}
						// Example: lap 1, path 4, multiplier 2, time 10 gives (clamp(5, 2, 6) + 4)
						// × 100 × 2 × 10/10 = 1800. Later laps lower the base, down to a floor of
						// 2.
						ObscuredInt moneyadd = (int)((Mathf.Clamp(6-lap, 2, 6) + path)*100 * multiplierBandit * time/10);


						if (PhotonNetwork.room.customProperties.ContainsKey("pass") &&
							PhotonNetwork.room.playerCount < 4)
						{               
							moneyadd  = 0;
						}
						
						if(moneyadd > 0 && PlayFabClientAPI.IsClientLoggedIn())
						{
							ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest()
							{
								FunctionName = "Cop",
								FunctionParameter = new {
									lap = path,
									multiplier = (float)multiplierBandit,
									bandits = (int)playersBandit,
									time = (int)time,
									maraudingLap = lap
								}
							};
							PlayFabClientAPI.ExecuteCloudScript(request,
								(result) => 
								{
									ObscuredPrefs.SetInt("rcount", ObscuredPrefs.GetInt("rcount") + moneyadd);
									ObscuredPrefs.SetInt("totalcop", ObscuredPrefs.GetInt("totalcop")+1);
									ObscuredPrefs.SetInt("monthcop", ObscuredPrefs.GetInt("monthcop")+1);

									rcount = (int)rcount + moneyadd;
									UIObject.instance.freeplayLable.money.text = rcount.ToString();
								},
								OnPlayfabError);
						}

						UIObject.instance.freeplayLable.score.text = pcount.ToString();

						CarSpawner.instance.clone.GetComponent<LerpCar>().UpdateCoins((int)pcount);
					}

					collidedCars.Remove(c);
				}
				
			// The busted bandit's own client records the bust and plays the sound whatever its
			// contact entries hold.
			if (player == (PhotonNetwork.player) && !isCop)
			{
				CarSpawner.instance.clone.GetComponent<LerpCar>().UpdateBusted();
				hasSound = true;
			}

			if (hasSound)
				GetComponent<AudioSource>().Play();
		}
	}

	[PunRPC]
	public void SpawnNewCoin(int num)
	{
		try
		{
			if ((int)PhotonNetwork.room.customProperties["mode"] == 4)
			{
				coin.SetActive(true);
				coinWaypoint.SetActive(true);
				myTimer = 0;
			}
			else if ((int)PhotonNetwork.room.customProperties["mode"] == 5)
			{
				jerrycan.SetActive(true);
				jerrycanWaypoint.SetActive(true);
			}

			old = num;
			spawned = true;
			transform.position = spawns[num].transform.position;
		}
		catch (Exception ex) 
		{
			print(ex.Message);
		}
	}

	/// <summary>
	/// Money for potato bags is added to the session total right away, but saved locally only after
	/// the "Potato" CloudScript call succeeds.
	/// </summary>
	public void AddPotato(int potatoBags)
	{
		ObscuredInt addMoney = potatoBags * 50;
		rcount = (int)rcount + addMoney;

		UIObject.instance.freeplayLable.money.text = rcount.ToString();
		var request = new ExecuteCloudScriptRequest{FunctionName = "Potato", FunctionParameter = new {potatoBags}};
		PlayFabClientAPI.ExecuteCloudScript(request,
            (result) =>
            {
            	ObscuredPrefs.SetInt("rcount", ObscuredPrefs.GetInt("rcount") + addMoney);
            },
            	OnPlayfabError);
	}


	/// <summary>
	/// Each client reacts only when its own car body enters the trigger. The DisableCoin RPC then
	/// hides the pickup everywhere, so one pickup counts once per client.
	/// </summary>
	void OnTriggerEnter(Collider other)
	{
		try
		{

			if (PhotonNetwork.connected && PhotonNetwork.inRoom)
			{

				if ((int)PhotonNetwork.room.customProperties["mode"] == 4)
				{
					if (spawned && other.tag == "carBody" && other.GetComponentInParent<PhotonView>().isMine)
					{
						
						pcount++;

						// The coin reward grows by 200 per extra player, between 500 and 2000.
						// With 4 players it is 500 + 3×200 = 1100.
						ObscuredInt addMoney = Mathf.Clamp(500 + (PhotonNetwork.room.playerCount - 1) * 200, 500, 2000);
						rcount = (int)rcount + addMoney;


						UIObject.instance.freeplayLable.score.text = pcount.ToString();
						UIObject.instance.freeplayLable.money.text = rcount.ToString();

						GetComponent<AudioSource>().Play();

                        other.GetComponentInParent<LerpCar>().UpdateCoins();
						photonView.RPC("DisableCoin", PhotonTargets.All);
						if(PlayFabClientAPI.IsClientLoggedIn())
						{
							var request = new ExecuteCloudScriptRequest{FunctionName = "PickUpCoin", FunctionParameter = new {PlayerCount = PhotonNetwork.room.playerCount}};
							PlayFabClientAPI.ExecuteCloudScript(request,
								(result) =>
								{
									ObscuredPrefs.SetInt("rcount", ObscuredPrefs.GetInt("rcount") + addMoney);
									ObscuredPrefs.SetInt("totalcoins", ObscuredPrefs.GetInt("totalcoins")+1);
									ObscuredPrefs.SetInt("monthcoins", ObscuredPrefs.GetInt("monthcoins")+1);

									var Data = new Dictionary<string, object>{
										{ "NightArena", "PutPotato" }
									};
									AppMetrica.Instance.ReportEvent("Quest", Data);
								},
								OnPlayfabError);

						}
                    }
				} 
				else if ((int)PhotonNetwork.room.customProperties["mode"] == 5)
				{
					//bandit
					if (other.tag == "carBody" && other.GetComponentInParent<PhotonView>().isMine && !isCop)
					{
						jerrycanSound.Play();
						fuel = Mathf.Clamp(fuel+50, 0, maxfuel);
						photonView.RPC("DisableCoin", PhotonTargets.All);							
					}
				}
			}

		}
		catch (Exception ex)
		{
			print(ex.Message);
		}
	}

	[PunRPC]
	public void DisableCoin()
	{
		transform.position = Vector3.zero;
		coinWaypoint.SetActive(false);
		jerrycanWaypoint.SetActive(false);
		spawned = false;
		jerrycan.SetActive(false);
		coin.SetActive(false);
	}

	[PunRPC]
	public void AskIfSpawned(PhotonPlayer player)
	{
		if (PhotonNetwork.isMasterClient && spawned)
			photonView.RPC("SpawnNewCoin", player, (int)old);
	}

	/// <summary>
	/// Rebuilds the list from every LerpCar in the scene, replacing entries added by AddToListCars.
	/// </summary>
	public void UpdateListCars()
	{
		var temp = (FindObjectsOfType(typeof(LerpCar)) as LerpCar[]);
		listCars = new List<LerpCar>();
		foreach (var c in temp)
			listCars.Add(c);
	}

	public void AddToListCars(LerpCar lerp)
	{
		listCars.Add(lerp);
		if (UIObject.instance.chatPanel.activeSelf)
			UpdatePlayerList();
	}


	/// <summary>
	/// Mode 4 sorts by currentPathObj, highest first. Mode 5 puts bandits before cops (false sorts
	/// before true) and sorts by currentPathObj within each team. Sort errors are ignored and the
	/// list stays unsorted. Earlier rows tagged "Temp" are destroyed before the new rows are added.
	/// </summary>
	void UpdatePlayerList()
	{

		try
		{
			if (listCars.Count > 1)
			{
				if ((int)PhotonNetwork.room.customProperties["mode"] == 4)
				{
					listCars.Sort(delegate(LerpCar x, LerpCar y)
						{
							return y.currentPathObj.CompareTo(x.currentPathObj);
						});
				} else if ((int)PhotonNetwork.room.customProperties["mode"] == 5)
				{
					listCars.Sort(delegate(LerpCar x, LerpCar y)
						{
							return x.isCop.CompareTo(y.isCop) == 0
								? y.currentPathObj.CompareTo(x.currentPathObj)
								: x.isCop.CompareTo(y.isCop);
						});
				}
			}
		}
		catch
		{
		}

		GameObject[] objects = GameObject.FindGameObjectsWithTag("Temp");
		for (int i = 0; i < objects.Length; i++)
			NGUITools.Destroy(objects[i]);

		int count = 0;

		foreach (var lerp in listCars)
		{

			// Cars without an owner are skipped, so they get no row.
			if(lerp.photonView.owner == null) continue;

			GameObject item;
			item = NGUITools.AddChild(UIObject.instance.gridFrags, originalGridFragCell);
			item.name = "item" + (count++);
			item.tag = "Temp";

            item.GetComponent<UILabel>().text = lerp.currentPathObj.ToString();

			if ((int)PhotonNetwork.room.customProperties["mode"] == 5)
			{
				if (lerp.isCop)
					item.GetComponent<UILabel>().color = Color.blue;
				else
					item.GetComponent<UILabel>().color = Color.red;
				
				// In mode 5 a bandit's score cell also shows the current lap.
				if(!lerp.isCop)
					item.GetComponent<UILabel>().text += " / " + lerp.currentLap;
			}

			item = NGUITools.AddChild(UIObject.instance.gridFrags, originalGridNameCell);
			item.name = "item" + (count++);
			item.tag = "Temp";

			// The clan tag is shown in bold with a colour from Clan.LevelToColor, then white is
			// restored before the player name.
			item.GetComponent<UILabel>().text = (!string.IsNullOrEmpty(lerp.clan)? "[b][["+Clan.LevelToColor(lerp.clanLevel)+"]"+lerp.clan+"[ffffff]][/b]" : string.Empty) + lerp.photonView.owner.name;

			item.GetComponent<PlayerName>().playerID = lerp.photonView.owner.userId;
			item.GetComponent<PlayerName>().playerName = lerp.photonView.owner.name;

			// Clicking a name cell calls OpenFriendAdd on CarSpawner with that cell's PlayerName
			// as the argument.
			EventDelegate temp = new EventDelegate(CarSpawner.instance, "OpenFriendAdd");
			EventDelegate.Parameter param0 = new EventDelegate.Parameter(item.GetComponent<PlayerName>(), "player");
			temp.parameters.SetValue(param0, 0);
			item.GetComponent<UIButton>().onClick.Add(temp);
		}
		UIObject.instance.gridFrags.GetComponent<UIGrid>().Reposition();
		
	}


	/// <summary>
	/// Opening chat clears the unread count and, when connected, rebuilds the car list and the
	/// player list.
	/// </summary>
	public void OpenChat()
	{
		UIObject.instance.friendAdd.SetActive(false);
		UIObject.instance.chatPanel.SetActive(true);
		UIObject.instance.controller.SetActive(false);
		UIObject.instance.chatGrid.GetComponent<UIGrid>().Reposition();
		UIObject.instance.chatBox.ResetPosition();
		GetComponent<PhotonChat>().newMsgsCount = 0;

		if(PhotonNetwork.connected)
		{
			if ((int)PhotonNetwork.room.customProperties["mode"] == 4
				|| (int)PhotonNetwork.room.customProperties["mode"] == 5)
			{
				UpdateListCars();
				UpdatePlayerList();
			}

		}

	}

	/// <summary>
	/// Contact entries, one per player, used for the cop timers and the Busted trigger in Update.
	/// </summary>
	[HideInInspector]
	public List<CollidedCar> collidedCars;
	[System.Serializable]
	public class CollidedCar
	{
		public PhotonPlayer player;
		public float timeMy, timeAll;
		public int collided;
		public bool punSent;

		/// <summary>
		/// A new entry starts with collided at 1, so the decay loop in Update skips it until
		/// collided drops to zero.
		/// </summary>
		public CollidedCar(PhotonPlayer p)
		{
			player = p;
			timeMy = 0;
			timeAll = 0;
			collided = 1;
			punSent = false;
		}
	}

    public AudioClip coinDrop, policeSiren;
    public AudioSource jerrycanSound, pursuitScoreSound;

    /// <summary>
    /// Set in Start from the selected car and skin, and read by Update, Busted and the trigger
    /// handler.
    /// </summary>
    public ObscuredBool isCop = false;

    public void CloseChat()
    {
        UIObject.instance.chatPanel.SetActive(false);
        UIObject.instance.controller.SetActive(true);

        GetComponent<PhotonChat>().newMsgsCount = 0;
    }

    /// <summary>
    /// A banned account, an unavailable service or an inactive title disconnects both Photon and
    /// chat. Other errors are only logged, apart from the already-friends message.
    /// </summary>
    private void OnPlayfabError(PlayFabError error)
    {
        Debug.Log(error.Error + " : " + error.ErrorMessage);

        if(error.Error == PlayFabErrorCode.AccountBanned ||
           error.Error == PlayFabErrorCode.ServiceUnavailable ||
            error.Error == PlayFabErrorCode.TitleNotActivated)
        {
            PhotonNetwork.Disconnect();
            GetComponent<PhotonChat>().Disconnect();
        }
		
        if(error.Error == PlayFabErrorCode.UsersAlreadyFriends)
        {
            UIObject.instance.friendAddName.text = Localization.Get("FriendUsersAlreadyFriends");
        }
    }



    [PunRPC]
	void KickBan(PhotonMessageInfo info)
	{
			PhotonNetwork.Disconnect();
			GetComponent<PhotonChat>().banned = true;
			GetComponent<PhotonChat>().Disconnect();
	}

	void OnApplicationPause(bool pauseStatus)
	{
		// Pausing the app in a mode 5 room drops the Photon connection.
		if (pauseStatus && (int)PhotonNetwork.room.customProperties["mode"] == 5)
		{
			PhotonNetwork.Disconnect();
		}
	}
}
