/*
 * Runs the crown game mode over Photon, where cars compete for time spent holding one shared
 * crown. Clients report readiness by RPC, and the master client starts the round, either once
 * everyone is ready or after a timeout. The master also picks the spawn point for each crown drop.
 * Touching the crown sends a timestamped ownership RPC to everyone, and Update then accumulates
 * the holder's time, re-sorts the car list and redraws the scoreboard. When a team total reaches
 * the limit, CallEnd broadcasts EndCrownGame and ShowResults computes this client's place and
 * reward, reports statistics through PlayFab and sets ended so the reporting runs once.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Text.RegularExpressions;
using CodeStage.AntiCheat.ObscuredTypes;

[RequireComponent(typeof(PhotonView))]
public class CrownView : Photon.MonoBehaviour
{
	/// <summary>
	/// Timestamp of the last accepted ownership change; SetNewOwner drops claims older than this so
	/// late RPCs cannot undo a newer pickup.
	/// </summary>
	private ObscuredDouble lasttime = 0L;

	/// <summary>
	/// Set in Awake and used as the scene's single access point to this component.
	/// </summary>
	public static CrownView instance;

	public Transform[] spawns;

	public PhotonPlayer crownOwner;

	public LerpCar ownerCar;

	/// <summary>
	/// Cars in the scene, kept in scoreboard order by Update; index i drives label i and, in
	/// ShowResults, the local player's place.
	/// </summary>
	public List<LerpCar> listCars;

	public GameObject waypoint;

	private ObscuredBool started = false;

	private ObscuredBool spawned = false;

	private ObscuredBool ended = false;

	/// <summary>
	/// Counts PlayerReady RPCs received by this client; only the master's count leads to a start.
	/// </summary>
	private ObscuredInt hostPlayersReady = 0;

	private void Awake()
	{
		instance = this;
	}

	private void Start()
	{
		// Calls SpawnCrown, which clears ownership on every client but places the crown only on
		// the master, through a buffered RPC.
		EasyFader.FadeOut(Color.black, 1);
		SpawnCrown();
		UIObject.instance.waitingLabel.SetActive(!started);
		// After 10 seconds the master starts the round even if not every player has reported
		// ready.
		Invoke("CheckPlayersForce", 10);
		for (int i = 0; i < UIObject.instance.playerList.playerLables.Length; i++)
		{
			// Each scoreboard label gets a click handler that calls OpenFriendAdd with that
			// label's PlayerName component as the "player" argument.
			EventDelegate ev = new EventDelegate(CarSpawner.instance, "OpenFriendAdd");
			EventDelegate.Parameter p = new EventDelegate.Parameter(UIObject.instance.playerList.playerLables[i].GetComponent<PlayerName>(), "player");
			ev.parameters.SetValue(p, 0);
			// The list is cleared before adding so repeated scene starts do not stack handlers.
			UIObject.instance.playerList.playerLables[i].name.GetComponent<UIButton>().onClick.Clear();
			UIObject.instance.playerList.playerLables[i].name.GetComponent<UIButton>().onClick.Add(ev);
		}
	}

	public void CallPlayerReady()
	{
		// Sent to all clients, so every client counts it, including the sender.
		photonView.RPC("PlayerReady", PhotonTargets.All);
	}

	[PunRPC]
	public void PlayerReady()
	{
		hostPlayersReady++;
		// CheckPlayers acts only on the master, while StartEngine acts only after started is set,
		// so late arrivals still get their cars enabled.
		CheckPlayers();
		StartEngine();
	}

	private void CheckPlayers()
	{
		// Example: in a 3-player room the third PlayerReady on the master sends StartGame; the
		// started and ended guards keep it from being sent twice.
		if (hostPlayersReady >= PhotonNetwork.room.playerCount && PhotonNetwork.isMasterClient && !started && !ended)
		{
			// Buffered so players who join later also run StartGame.
			photonView.RPC("StartGame", PhotonTargets.AllBuffered);
		}
	}

	private void CheckPlayersForce()
	{
		if (PhotonNetwork.isMasterClient && !started && !ended)
		{
			photonView.RPC("StartGame", PhotonTargets.AllBuffered);
		}
	}

	[PunRPC]
	public void StartGame()
	{
		// Covers clients whose Start has not placed the crown yet.
		if (!spawned)
		{
			SpawnCrown();
		}
		started = true;
		UIObject.instance.waitingLabel.SetActive(!started);
		StartEngine();
	}

	private void StartEngine()
	{
		// Sets gameStarted on all four controller components of every listed car; null entries for
		// destroyed cars are skipped.
		if (started)
		{
			for (int i = 0; i < listCars.Count; i++)
			{
				if (listCars[i] != null)
				{
					listCars[i].GetComponent<MobileArrowCarController>().gameStarted = true;
					listCars[i].GetComponent<MobileCarController>().gameStarted = true;
					listCars[i].GetComponent<WheelCarController>().gameStarted = true;
					listCars[i].GetComponent<PhotonCarConroller>().gameStarted = true;
				}
			}
		}
	}

	public void CallEnd()
	{
		// Clearing started first means the repeated calls from Update while the limit holds send
		// the RPC once per client.
		if (started)
		{
			started = false;
			photonView.RPC("EndCrownGame", PhotonTargets.All);
		}
	}

	[PunRPC]
	public void EndCrownGame()
	{
		ShowResults();
	}

	private void OnMasterClientSwitched(PhotonPlayer newMaster)
	{
		// Only the client that became master reruns the start check and respawns an unowned crown,
		// since both need master authority.
		if (newMaster.ID == PhotonNetwork.player.ID)
		{
			CheckPlayers();
			if (crownOwner == null)
			{
				SpawnCrown();
			}
		}
	}

	private void OnPhotonPlayerDisconnected(PhotonPlayer player)
	{
		try
		{
			// If the crown holder left, or nobody held it, the crown is dropped at a new spawn
			// point.
			if (crownOwner == player || crownOwner == null)
			{
				SpawnCrown();
			}
			// The master removes the leaver's buffered RPCs and network objects so new joiners do
			// not receive them.
			if (PhotonNetwork.isMasterClient)
			{
				PhotonNetwork.RemoveRPCs(player);
				PhotonNetwork.DestroyPlayerObjects(player);
			}
			// Delayed by a second so the room's player count reflects the departure before
			// readiness is compared.
			Invoke("CheckPlayers", 1);
		}
		catch
		{
		}
		// Outside the try so the car list is rebuilt even if the steps above throw.
		Invoke("UpdateListCars", 1);
	}

	private void OnTriggerEnter(Collider col)
	{
		if (col.tag == "carBody")
		{
			// Every client that sees a car body enter sends the claim, stamped with the shared
			// network time, for SetNewOwner to order.
			photonView.RPC("SetNewOwner", PhotonTargets.All, col.GetComponentInParent<PhotonView>().owner, PhotonNetwork.time);
		}
	}

	private void Update()
	{
		try
		{
			// Losing the room connection shows the disconnected panel instead of updating scores.
			if (PhotonNetwork.connected && PhotonNetwork.inRoom)
			{
				float blueTime = 0f;
				float redTime = 0f;
				if (crownOwner != null)
				{
					// Destroyed cars are pruned before sorting, since the comparers read
					// properties of both cars.
					listCars.RemoveAll((LerpCar x) => x == null);
					// Only the holder's car gains time, by the frame's duration in seconds.
					ownerCar.timeWithCrown += Time.deltaTime;
					if ((int)PhotonNetwork.room.customProperties["mode"] == 2)
					{
						// Mode 2 ranks cars by crown time, highest first; equal times are ordered
						// by owner ID descending, and a pair with a missing owner stays tied.
						listCars.Sort((LerpCar x, LerpCar y) =>
						{
							if (y.timeWithCrown.CompareTo(x.timeWithCrown) == 0)
							{
								if (y.photonView.owner == null || x.photonView.owner == null)
								{
									return (y.timeWithCrown.CompareTo(x.timeWithCrown));
								}
								else
								{
									return (y.photonView.owner.ID.CompareTo(x.photonView.owner.ID));
								}
							}
							else
							{
								return y.timeWithCrown.CompareTo(x.timeWithCrown);
							}
						});
					}
					else
					{
						// In the other modes, per-team totals are summed each frame; any team that
						// is not blue counts as red.
						for (int i = 0; i < listCars.Count; i++)
						{
							if (listCars[i].photonView.owner.GetTeam() == PunTeams.Team.blue)
							{
								blueTime += listCars[i].timeWithCrown;
							}
							else
							{
								redTime += listCars[i].timeWithCrown;
							}
						}
						// A team reaching 240 summed seconds ends the round.
						if (blueTime >= 240f || redTime >= 240f)
						{
							CallEnd();
						}
						// Both comparers group cars by team and order them by descending time
						// within a team. The two branches order the teams in opposite directions,
						// depending on which total is higher.
						if (blueTime >= redTime)
						{
							listCars.Sort((LerpCar x, LerpCar y) =>
							{
								if (y.photonView.owner.GetTeam().CompareTo(x.photonView.owner.GetTeam()) == 0)
								{
									if (y.timeWithCrown.CompareTo(x.timeWithCrown) == 0)
									{
										if (y.photonView.owner == null || x.photonView.owner == null)
										{
											return (y.timeWithCrown.CompareTo(x.timeWithCrown));
										}
										else
										{
											return (y.photonView.owner.ID.CompareTo(x.photonView.owner.ID));
										}
									}
									else
									{
										return y.timeWithCrown.CompareTo(x.timeWithCrown);
									}
								}
								else
								{
									return y.photonView.owner.GetTeam().CompareTo(x.photonView.owner.GetTeam());
								}
							});
						}
						else
						{
							listCars.Sort((LerpCar x, LerpCar y) =>
							{
								if (x.photonView.owner.GetTeam().CompareTo(y.photonView.owner.GetTeam()) == 0)
								{
									if (y.timeWithCrown.CompareTo(x.timeWithCrown) == 0)
									{
										if (y.photonView.owner == null || x.photonView.owner == null)
										{
											return (y.timeWithCrown.CompareTo(x.timeWithCrown));
										}
										else
										{
											return (y.photonView.owner.ID.CompareTo(x.photonView.owner.ID));
										}
									}
									else
									{
										return y.timeWithCrown.CompareTo(x.timeWithCrown);
									}
								}
								else
								{
									return x.photonView.owner.GetTeam().CompareTo(y.photonView.owner.GetTeam());
								}
							});
						}
					}
				}
				// Labels are refreshed on every second frame; the loop stops at whichever runs out
				// first, cars or labels.
				if (Time.frameCount % 2 == 0)
				{
					for (int i = 0; i < listCars.Count && i < UIObject.instance.playerList.playerLables.Length; i++)
					{
						if (listCars[i] != null)
						{
							if (listCars[i].GetComponent<PhotonView>() != null)
							{
								if (listCars[i].GetComponent<PhotonView>().owner != null)
								{
									UIObject.instance.playerList.playerLables[i].gameObject.SetActive(true);
									if ((int)PhotonNetwork.room.customProperties["mode"] == 2)
									{
										UIObject.instance.playerList.playerLables[i].name.text = (!string.IsNullOrEmpty(listCars[i].clan) ? "[b][[" + Clan.LevelToColor(listCars[i].clanLevel) + "]" + listCars[i].clan + "[ffffff]][/b]" : string.Empty) + listCars[i].GetComponent<PhotonView>().owner.name;
									}
									else
									{
										// Non-mode-2 labels show the clan tag, then a colour tag
										// chosen by team, then the owner name with bracketed word
										// tags and single-letter closing tags removed.
										UIObject.instance.playerList.playerLables[i].place.text = (!string.IsNullOrEmpty(listCars[i].clan) ? "[b][[" + Clan.LevelToColor(listCars[i].clanLevel) + "]" + listCars[i].clan + "[ffffff]][/b]" : string.Empty) + (listCars[i].photonView.owner.GetTeam() == PunTeams.Team.blue ? "[3178D8]" : "[D83131]") + Regex.Replace(listCars[i].photonView.owner.name, "(\\[\\w{1,}\\])|(\\[\\/\\w{1}\\])", string.Empty);
									}
									UIObject.instance.playerList.playerLables[i].scoreGO.SetActive(true);
									// The crown holder's row gets a different text colour and
									// background sprite from the others.
									if (crownOwner == listCars[i].GetComponent<PhotonView>().owner)
									{
										// Time is floored to whole seconds before formatting; 75.9
										// becomes "1:15".
										UIObject.instance.playerList.playerLables[i].score.text = "[000000]" + NiceTime(Mathf.Floor(listCars[i].timeWithCrown));
										UIObject.instance.playerList.playerLables[i].scoreGO.GetComponent<UISprite>().spriteName = "WhitePixel";
									}
									else
									{
										UIObject.instance.playerList.playerLables[i].score.text = NiceTime(Mathf.Floor(listCars[i].timeWithCrown));
										UIObject.instance.playerList.playerLables[i].scoreGO.GetComponent<UISprite>().spriteName = "grayButton";
									}
									UIObject.instance.playerList.playerLables[i].GetComponent<PlayerName>().playerName = listCars[i].photonView.owner.NickName;
									UIObject.instance.playerList.playerLables[i].GetComponent<PlayerName>().playerID = listCars[i].photonView.owner.UserId;
									if ((int)PhotonNetwork.room.customProperties["mode"] == 8)
									{
										// The team total is shown on the first listed car of each
										// team; zeroing the total afterwards keeps it off the
										// teammates' rows.
										if (listCars[i].GetComponent<PhotonView>().owner.GetTeam() == PunTeams.Team.blue && blueTime > 0)
										{
											UIObject.instance.playerList.playerLables[i].timeGO.SetActive(true);
											UIObject.instance.playerList.playerLables[i].time.text = NiceTime(Mathf.Floor(blueTime));
											blueTime = 0;
										}
										else if (listCars[i].GetComponent<PhotonView>().owner.GetTeam() == PunTeams.Team.red && redTime > 0)
										{
											UIObject.instance.playerList.playerLables[i].timeGO.SetActive(true);
											UIObject.instance.playerList.playerLables[i].time.text = NiceTime(Mathf.Floor(redTime));
											redTime = 0;
										}
										else
										{
											UIObject.instance.playerList.playerLables[i].timeGO.SetActive(false);
										}
									}
								}
							}
						}
					}
				}
			}
			else
			{
				UIObject.instance.disconnected.SetActive(true);
			}
		}
		catch
		{
		}
	}

	[PunRPC]
	public void SetStartPosition(int pos)
	{
		// Moves the pickup to the chosen spawn and shows the waypoint marker; pos must be a valid
		// index into spawns.
		this.transform.position = spawns[pos].position;
		waypoint.SetActive(true);
	}

	[PunRPC]
	public void SetNewOwner(PhotonPlayer newOwner, double timestamp)
	{
		// Looks up the claimant's car among the listed cars by matching the PhotonView owner.
		LerpCar newOwnerCar = listCars.Find((LerpCar x) => x.photonView.owner == newOwner);
		// A claim stamped earlier than the last accepted one arrived out of order and is ignored.
		if (timestamp < lasttime)
		{
			return;
		}
		if (ownerCar != null)
		{
			ownerCar.myCrown.SetActive(false);
			// The previous holder's car gets timeWaitCrown set to 5.
			ownerCar.timeWaitCrown = 5f;
		}
		lasttime = timestamp;
		crownOwner = newOwner;
		ownerCar = newOwnerCar;
		ownerCar.myCrown.SetActive(true);
		// The pickup is moved to the origin and the waypoint is hidden while someone holds the
		// crown.
		this.transform.position = Vector3.zero;
		waypoint.SetActive(false);
		// Only the new holder's client plays the pickup sound and pushes its accumulated time to
		// the other clients.
		if (newOwner == PhotonNetwork.player)
		{
			this.GetComponent<AudioSource>().Play();
			ownerCar.photonView.RPC("SyncTime", PhotonTargets.Others, (float)ownerCar.timeWithCrown);
		}
	}

	public void RemoveOwner()
	{
		// With no holder, this hides the pickup; with a holder, it takes the crown off that car
		// and clears ownership but leaves the pickup where it is.
		if (ownerCar == null)
		{
			this.transform.position = Vector3.zero;
			waypoint.SetActive(false);
		}
		else
		{
			ownerCar.myCrown.SetActive(false);
			crownOwner = null;
			ownerCar = null;
		}
	}

	public void UpdateListCars()
	{
		try
		{
			// Rebuilds the list from every LerpCar in the scene, which drops departed players and
			// picks up new ones.
			LerpCar[] cars = FindObjectsOfType(typeof(LerpCar)) as LerpCar[];
			listCars = new List<LerpCar>();
			foreach (LerpCar car in cars)
			{
				listCars.Add(car);
			}
		}
		catch
		{
			print("Crown UpdateListCars Exception");
		}
		if (!ended)
		{
			// Labels beyond the number of cars are hidden, unless the results are already showing.
			for (int i = listCars.Count; i < UIObject.instance.playerList.playerLables.Length; i++)
			{
				UIObject.instance.playerList.playerLables[i].gameObject.SetActive(false);
			}
		}
	}

	public void AddToListCars(LerpCar lerp)
	{
		// Adds the car only if it is not already listed, so repeated registration does not create
		// duplicate rows.
		if (!listCars.Exists((LerpCar x) => x == lerp))
		{
			listCars.Add(lerp);
		}
	}

	public void SpawnCrown()
	{
		spawned = true;
		crownOwner = null;
		ownerCar = null;
		if (PhotonNetwork.isMasterClient)
		{
			// The integer Random.Range excludes its upper bound, so the index always falls in [0,
			// spawns.Length).
			int spawn = UnityEngine.Random.Range(0, spawns.Length);
			photonView.RPC("SetStartPosition", PhotonTargets.AllBuffered, spawn);
		}
	}

	public void ShowResults()
	{
		if (PhotonNetwork.connected && PhotonNetwork.inRoom)
		{
			ObscuredInt money = 0;
			ObscuredInt score = 0;
			// Ending removes the crown on this client, and destroying the controller stops local
			// driving input.
			RemoveOwner();
			if (UIObject.instance.controller != null)
			{
				Destroy(UIObject.instance.controller);
			}
			UIObject.instance.waitingLabel.SetActive(false);
			UIObject.instance.finishMenu.SetActive(true);
			// The reward and statistics block runs on the first call only; later calls just show
			// the finish menu again.
			if (!ended)
			{
				try
				{
					float blueTime = 0;
					float redTime = 0;
					bool meWin = false;
					if ((int)PhotonNetwork.room.customProperties["mode"] == 8)
					{
						for (int i = 0; i < listCars.Count; i++)
						{
							if (listCars[i] == null)
							{
								continue;
							}
							if (listCars[i].photonView.owner.GetTeam() == PunTeams.Team.blue)
							{
								blueTime += listCars[i].timeWithCrown;
							}
							else
							{
								redTime += listCars[i].timeWithCrown;
							}
						}
						// The winner is the team with the larger total; on a tie neither team's
						// players get meWin.
						if (blueTime > redTime && PhotonNetwork.player.GetTeam() == PunTeams.Team.blue)
						{
							meWin = true;
						}
						if (redTime > blueTime && PhotonNetwork.player.GetTeam() == PunTeams.Team.red)
						{
							meWin = true;
						}
					}
					for (int i = 0; i < listCars.Count; i++)
					{
						// Only the local player's own car is scored, and its index in the sorted
						// list is its place.
						if (listCars[i] != null && listCars[i].photonView.owner == PhotonNetwork.player)
						{
							if ((int)PhotonNetwork.room.customProperties["mode"] == 2)
							{
								// The displayed place is one-based, so index 0 shows "1".
								UIObject.instance.uiComp[0].GetComponent<UILabel>().text = (i + 1).ToString();
								UIObject.instance.uiComp[1].GetComponent<UILabel>().text = NiceTime(listCars[i].timeWithCrown);
								UIObject.instance.uiComp[2].GetComponent<UILabel>().text = NiceTime(120);
							}
							else
							{
								UIObject.instance.uiComp[0].GetComponent<UILabel>().text = meWin ? "1" : "2";
								if (PhotonNetwork.player.GetTeam() == PunTeams.Team.blue)
								{
									UIObject.instance.uiComp[1].GetComponent<UILabel>().text = NiceTime(blueTime);
								}
								else
								{
									UIObject.instance.uiComp[1].GetComponent<UILabel>().text = NiceTime(redTime);
								}
								UIObject.instance.uiComp[2].GetComponent<UILabel>().text = NiceTime(redTime > blueTime ? redTime : blueTime);
							}
							int stat_time = (int)listCars[i].timeWithCrown;
							PlayFab.ClientModels.ExecuteCloudScriptRequest request = new PlayFab.ClientModels.ExecuteCloudScriptRequest()
							{
								FunctionName = "StatUpdate",
								FunctionParameter = new { statistic = "time", leaderboard = "time", value = stat_time }
							};
							// Local totaltime and monthtime counters increase only after the cloud
							// script call succeeds.
							PlayFab.PlayFabClientAPI.ExecuteCloudScript(request, (PlayFab.ClientModels.ExecuteCloudScriptResult distresult) =>
							{
								ObscuredPrefs.SetInt("totaltime", ObscuredPrefs.GetInt("totaltime") + stat_time);
								ObscuredPrefs.SetInt("monthtime", ObscuredPrefs.GetInt("monthtime") + stat_time);
							}, (PlayFab.PlayFabError error) =>
							{
								Debug.Log(error.ErrorMessage);
							});
							if ((int)PhotonNetwork.room.customProperties["mode"] == 2)
							{
								// Reward depends on place and room size, for example second place
								// (i == 1) in a 5-player room with nonzero time gets 3500. Places
								// after the first need nonzero crown time, so cars that never held
								// the crown earn 0.
								if (i == 0)
								{
									if (PhotonNetwork.room.maxPlayers == 4)
									{
										money = 5000;
									}
									if (PhotonNetwork.room.maxPlayers == 5)
									{
										money = 6000;
									}
									if (PhotonNetwork.room.maxPlayers >= 6)
									{
										money = 7000;
									}
									ObscuredPrefs.SetInt("totalwins", ObscuredPrefs.GetInt("totalwins") + 1);
									ObscuredPrefs.SetInt("monthwins", ObscuredPrefs.GetInt("monthwins") + 1);
								}
								if (i == 1 && (float)listCars[i].timeWithCrown != 0)
								{
									if (PhotonNetwork.room.maxPlayers == 4)
									{
										money = 3000;
									}
									if (PhotonNetwork.room.maxPlayers == 5)
									{
										money = 3500;
									}
									if (PhotonNetwork.room.maxPlayers >= 6)
									{
										money = 3500;
									}
								}
								if (i == 2 && (float)listCars[i].timeWithCrown != 0)
								{
									if (PhotonNetwork.room.maxPlayers == 4)
									{
										money = 2000;
									}
									if (PhotonNetwork.room.maxPlayers == 5)
									{
										money = 2000;
									}
									if (PhotonNetwork.room.maxPlayers >= 6)
									{
										money = 2000;
									}
								}
								if (i == 3 && (float)listCars[i].timeWithCrown != 0)
								{
									if (PhotonNetwork.room.maxPlayers == 4)
									{
										money = 1000;
									}
									if (PhotonNetwork.room.maxPlayers == 5)
									{
										money = 1000;
									}
									if (PhotonNetwork.room.maxPlayers >= 6)
									{
										money = 1000;
									}
								}
								if (i == 4 && (float)listCars[i].timeWithCrown != 0)
								{
									if (PhotonNetwork.room.maxPlayers == 5)
									{
										money = 500;
									}
									if (PhotonNetwork.room.maxPlayers >= 6)
									{
										money = 700;
									}
								}
								if (i == 5 && (float)listCars[i].timeWithCrown != 0 && PhotonNetwork.room.maxPlayers >= 6)
								{
									money = 500;
								}
								if (PlayFab.PlayFabClientAPI.IsClientLoggedIn())
								{
									request = new PlayFab.ClientModels.ExecuteCloudScriptRequest()
									{
										FunctionName = "EndRace",
										FunctionParameter = new { status = PhotonNetwork.room.maxPlayers, place = i }
									};
									PlayFab.PlayFabClientAPI.ExecuteCloudScript(request, (PlayFab.ClientModels.ExecuteCloudScriptResult result) =>
									{
										// money is captured by the callback and has its final
										// value before the request is made, so the credited amount
										// matches the label.
										ObscuredPrefs.SetInt("rcount", ObscuredPrefs.GetInt("rcount") + money);
									}, (PlayFab.PlayFabError error) =>
									{
									});
								}
							}
							else
							{
								if (meWin)
								{
									// For room sizes other than 4 or 6 and above, money stays 0 in
									// the team modes.
									if (PhotonNetwork.room.maxPlayers == 4)
									{
										money = 5000;
									}
									if (PhotonNetwork.room.maxPlayers >= 6)
									{
										money = 7000;
									}
									ObscuredPrefs.SetInt("totalwins", ObscuredPrefs.GetInt("totalwins") + 1);
									ObscuredPrefs.SetInt("monthwins", ObscuredPrefs.GetInt("monthwins") + 1);
								}
								else
								{
									if (PhotonNetwork.room.maxPlayers == 4)
									{
										money = 3000;
									}
									if (PhotonNetwork.room.maxPlayers >= 6)
									{
										money = 3500;
									}
								}
								if (PlayFab.PlayFabClientAPI.IsClientLoggedIn())
								{
									request = new PlayFab.ClientModels.ExecuteCloudScriptRequest()
									{
										FunctionName = "EndRace",
										FunctionParameter = new { status = PhotonNetwork.room.maxPlayers, place = meWin ? 0 : 1 }
									};
									PlayFab.PlayFabClientAPI.ExecuteCloudScript(request, (PlayFab.ClientModels.ExecuteCloudScriptResult result) =>
									{
										ObscuredPrefs.SetInt("rcount", ObscuredPrefs.GetInt("rcount") + money);
									}, (PlayFab.PlayFabError error) =>
									{
									});
								}
							}
							UIObject.instance.uiComp[3].GetComponent<UILabel>().text = money.ToString();
							ModeController.instance.money = money;
						}
					}
					if (PlayFab.PlayFabClientAPI.IsClientLoggedIn())
					{
						Dictionary<string, object> body = new Dictionary<string, object>();
						// The event body holds the scene name plus one "player{i}" entry per car,
						// combining the owner name with the crown time rounded to seconds.
						body["map"] = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
						for (int i = 0; i < listCars.Count; i++)
						{
							if (listCars[i] == null)
							{
								continue;
							}
							body.Add("player" + i, listCars[i].GetComponent<PhotonView>().owner.name + NiceTime(Mathf.Round(listCars[i].timeWithCrown)));
						}
						var request = new PlayFab.ClientModels.WriteClientPlayerEventRequest
						{
							EventName = "finish_crown_new",
							Body = body
						};
						PlayFab.PlayFabClientAPI.WritePlayerEvent(request, (PlayFab.ClientModels.WriteEventResponse result) =>
						{
						}, (PlayFab.PlayFabError error) =>
						{
							Debug.Log(error.ErrorMessage);
						});
					}
				}
				catch
				{
				}
			}
			// Set even when the reporting block throws, which blocks reporting twice and keeps the
			// scoreboard labels from being hidden.
			ended = true;
		}
	}

	private void OnApplicationPause(bool pauseStatus)
	{
		if (pauseStatus)
		{
			// Pausing the app disconnects from Photon rather than leaving a stale player in the
			// room.
			PhotonNetwork.Disconnect();
		}
	}

	private string NiceTime(float t)
	{
		// Splits seconds into minutes and zero-padded seconds; 125 becomes "2:05", and fractions
		// are dropped.
		int minutes = Mathf.FloorToInt(t / 60f);
		int seconds = Mathf.FloorToInt(t - (minutes * 60));
		string niceTime = string.Format("{0:0}:{1:00}", minutes, seconds);
		return niceTime;
	}

	[PunRPC]
    private void KickBan(PhotonMessageInfo info)
    {
		// A client receiving this RPC disconnects itself from Photon.
		PhotonNetwork.Disconnect();
    }
}
