/*
 * Runs one networked arcade session in one of two modes, read from the room's "mode" property:
 * mode 0 is a checkpoint race timed by the clock, and mode 1 is a drift run where each checkpoint
 * adds time and finishing adds score. Each client sends PlayerReady to everyone. The master client
 * then broadcasts StartGame once all players are ready, or after a ten-second fallback, and
 * StartGame unlocks every car's controllers. While a run is live, Update keeps listCars ranked and
 * draws the player list from it, FixedUpdate advances the local timer, and the trigger moves the
 * checkpoint along the spawns each time the local car passes. Finishing broadcasts an end RPC that
 * every client stores in endPlayers; a delayed results step then ranks those entries, pays money
 * by place and room size, and reports to PlayFab cloud scripts.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using ExitGames.Client.Photon;
using PlayFab;
using PlayFab.ClientModels;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Every ready, start and end signal travels as an RPC through photonView, so the PhotonView is
/// required; other scripts reach the manager through the static instance.
/// </summary>
[RequireComponent(typeof(PhotonView))]
public class GameArcadeManager : Photon.MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it points to whichever manager woke last.
    /// </summary>
    public static GameArcadeManager instance;
    /// <summary>
    /// The checkpoint marker: Spawn moves it onto the next spawn transform, and End and EndDrift
    /// park it at the world origin.
    /// </summary>
    public GameObject point;
    public GameObject waypoint;
    /// <summary>
    /// Checkpoint placements, visited in array order and wrapping back to index 0; an empty array
    /// makes Spawn throw on its index.
    /// </summary>
    public GameObject[] spawns;
    private ObscuredInt bestscore;
    private ObscuredInt totalscore;
    /// <summary>
    /// The cars in the scene. After each sort in Update, index i here is drawn into
    /// playerLables[i], so list order is the on-screen ranking.
    /// </summary>
    public List<LerpCar> listCars;
    /// <summary>
    /// One entry per finish RPC received; results wait for and rank these entries.
    /// </summary>
    private List<EndPlayer> endPlayers;
    private int cameraFollow;
    [HideInInspector]
    public GameObject pathGroup;

    /// <summary>
    /// Checkpoints the local car must pass before its run counts as finished.
    /// </summary>
    public int pointsToGo = 5;
    /// <summary>
    /// Drift-mode time limit in seconds; each checkpoint short of the last raises it by
    /// driftTimePerPoint.
    /// </summary>
    public ObscuredInt driftTimeToGo = 300;
    public ObscuredInt driftTimePerPoint = 10;
    /// <summary>
    /// Checkpoints passed by the local car only; other clients keep their own counts.
    /// </summary>
    public ObscuredInt pcount = 0;
    /// <summary>
    /// Seconds since StartGame, added in FixedUpdate while started is true; End clears started,
    /// which freezes this as the race time.
    /// </summary>
    public ObscuredFloat myTimer = 0;
    public ObscuredBool viplacheno = false;
    /// <summary>
    /// Index of the spawn the checkpoint sits on. Spawn advances it before use, so with three
    /// spawns the first call picks 1, then 2, then 0.
    /// </summary>
    public ObscuredInt old = 0;
    ObscuredBool started = false;
    ObscuredBool ended = false;
    /// <summary>
    /// Counts PlayerReady RPCs this client has received, its own included; only the master client
    /// acts on it.
    /// </summary>
    ObscuredInt hostPlayersReady = 0;

    private void Awake()
    {
        // Assigned in Awake so that other objects' Start methods can already use instance.
        instance = this;
        pathGroup = GameObject.Find("Path");
    }

    private void Start()
    {
        EasyFader.FadeOut(Color.black, 1f);
        endPlayers = new List<EndPlayer>();

        // Places the first checkpoint, at spawns[1] when there is more than one spawn.
        Spawn();
        UIObject.instance.waitingLabel.SetActive(!started);

        // Fallback: if some player never reports ready, the master client starts the game anyway
        // after ten seconds.
        Invoke("CheckPlayersForce", 10);

        // A room whose "contact" flag is false turns off collisions between layers 17 and 18 for
        // this client; ShowResults also treats such a room as unranked and halves the prize.
        if (PhotonNetwork.room.customProperties.ContainsKey("contact") && !(bool)PhotonNetwork.room.customProperties["contact"])
        {
            Physics.IgnoreLayerCollision(17, 18);
        }

        // Rebinds each row's name button to CarSpawner.OpenFriendAdd, passing that row's
        // PlayerName as the "player" argument. Clearing onClick first keeps handlers from piling
        // up across scene loads.
        for (int i = 0; i < UIObject.instance.playerList.playerLables.Length; i++)
        {
            EventDelegate ev = new EventDelegate(CarSpawner.instance, "OpenFriendAdd");
            EventDelegate.Parameter par = new EventDelegate.Parameter(UIObject.instance.playerList.playerLables[i].GetComponent<PlayerName>(), "player");
            ev.parameters[0] = par;
            UIObject.instance.playerList.playerLables[i].name.GetComponent<UIButton>().onClick.Clear();
            UIObject.instance.playerList.playerLables[i].name.GetComponent<UIButton>().onClick.Add(ev);
        }
    }

    public void CallPlayerReady()
    {
        // Sent to All, so the sender counts itself as well as everyone else.
        photonView.RPC("PlayerReady", PhotonTargets.All);
    }

    [PunRPC]
    public void PlayerReady()
    {
        print("I'm ready");
        hostPlayersReady++;
        CheckPlayers();
        // Does nothing until started is set; once the game is running, it flags the cars now in
        // listCars, including cars that turned up late.
        StartEngine();
    }

    private void CheckPlayers()
    {
        // Compared with the room's current player count, so a departure can make this true;
        // OnPhotonPlayerDisconnected reruns the check for that reason. started and ended make sure
        // StartGame is broadcast at most once.
        if (hostPlayersReady >= PhotonNetwork.room.playerCount && PhotonNetwork.isMasterClient && !started && !ended)
        {
            // Buffered, so players who join later also receive StartGame when they enter the room.
            photonView.RPC("StartGame", PhotonTargets.AllBuffered);
        }
    }

    private void CheckPlayersForce()
    {
        // Starts the game without the readiness count; the same master-client, started and ended
        // guards apply.
        if (PhotonNetwork.isMasterClient && !started && !ended)
        {
            photonView.RPC("StartGame", PhotonTargets.AllBuffered);
        }
    }

    [PunRPC]
    public void StartGame()
    {
        print("Game Started");
        // Setting started also turns on the timer in FixedUpdate and the drift deadline check.
        started = true;
        UIObject.instance.waitingLabel.SetActive(!started);
        UIObject.instance.rulesMenu.SetActive(false);

        StartEngine();
    }

    private void StartEngine()
    {
        // Only cars present in listCars at this moment are flagged, which is why PlayerReady calls
        // this again.
        if (started)
        {
            for (int i = 0; i < listCars.Count; i++)
            {
                if (listCars[i] != null)
                {
                    // Each car must carry all four controllers; if one is missing, GetComponent
                    // returns null and the loop throws at that car.
                    listCars[i].GetComponent<MobileArrowCarController>().gameStarted = true;
                    listCars[i].GetComponent<MobileCarController>().gameStarted = true;
                    listCars[i].GetComponent<WheelCarController>().gameStarted = true;
                    listCars[i].GetComponent<PhotonCarConroller>().gameStarted = true;
                }
            }
        }
    }

    void OnMasterClientSwitched(PhotonPlayer newMaster)
    {
        // A new master may take over before the old one sent StartGame, so the local client
        // repeats the readiness check once it becomes master.
        if (newMaster.ID == PhotonNetwork.player.ID)
        {
            CheckPlayers();
        }
    }

    void OnPhotonPlayerDisconnected(PhotonPlayer player)
    {
        try
        {
            // Only the master client clears the departed player's buffered RPCs and destroys their
            // networked objects.
            if (PhotonNetwork.isMasterClient)
            {
                PhotonNetwork.RemoveRPCs(player);
                PhotonNetwork.DestroyPlayerObjects(player);
            }
            // Delayed by a second, so the room's player count already reflects the departure when
            // CheckPlayers compares against it.
            Invoke("CheckPlayers", 1f);
        }
        catch
        {

        }

        // Delayed so the departed player's destroyed car is gone from the scene before the rebuild
        // searches for cars.
        Invoke("UpdateListCars", 1f);
    }

    void Update()
    {
        try
        {
            if (PhotonNetwork.connected && PhotonNetwork.inRoom)
            {
                // Race ranking: a higher lap first; on equal laps, a higher path node index; on
                // equal nodes, the smaller distance to that node. The distance is measured in the
                // car's own space, with the node raised to the car's height so vertical offset is
                // ignored.
                if ((int)PhotonNetwork.room.customProperties["mode"] == 0)
                {
                    if (listCars.Count > 1)
                    {
                        listCars.Sort(delegate (LerpCar x, LerpCar y)
                        {
                            return (y.currentLap.CompareTo(x.currentLap) == 0) ? (
                                    (y.currentPathObj.CompareTo(x.currentPathObj) == 0) ? x.transform.InverseTransformPoint(new Vector3(x.path[x.currentPathObj].position.x, x.transform.position.y, x.path[x.currentPathObj].position.z)).magnitude.CompareTo(y.transform.InverseTransformPoint(new Vector3(y.path[y.currentPathObj].position.x, y.transform.position.y, y.path[y.currentPathObj].position.z)).magnitude) : y.currentPathObj.CompareTo(x.currentPathObj)
                                ) : y.currentLap.CompareTo(x.currentLap);
                        });
                    }
                }
                // Drift ranking: higher Photon score first, and on equal scores the lower owner ID
                // first. Any pair where either car has no owner compares as equal.
                if ((int)PhotonNetwork.room.customProperties["mode"] == 1)
                {
                    if (listCars.Count > 1)
                    {
                        listCars.Sort(delegate (LerpCar x, LerpCar y)
                        {
                            return (y.photonView.owner == null || x.photonView.owner == null) ? 0 : (y.photonView.owner.GetScore().CompareTo(x.photonView.owner.GetScore()) == 0) ?
                                x.photonView.owner.ID.CompareTo(y.photonView.owner.ID) : y.photonView.owner.GetScore().CompareTo(x.photonView.owner.GetScore());
                        });
                    }
                }
            }
            else
            {
                // Also shown after OnApplicationPause disconnects.
                UIObject.instance.disconnected.SetActive(true);
            }

            // The labels refresh on even frames only and stop after the local run ends, so the
            // last standings drawn stay on screen.
            if (Time.frameCount % 2 == 0 && !ended && UIObject.instance.playerList)
            {
                // Bounded by both counts, so surplus cars get no row and surplus rows keep their
                // last content; UpdateListCars hides those extra rows.
                for (int i = 0; i < listCars.Count && i < UIObject.instance.playerList.playerLables.Length; i++)
                {
                    if (listCars[i] != null && listCars[i].GetComponent<PhotonView>() != null && listCars[i].GetComponent<PhotonView>().owner != null)
                    {
                        UIObject.instance.playerList.playerLables[i].gameObject.SetActive(true);
                        // When a clan is set, a bold clan tag is put before the owner's name,
                        // coloured by Clan.LevelToColor and closed with white, in NGUI markup.
                        UIObject.instance.playerList.playerLables[i].name.text = ((!string.IsNullOrEmpty(listCars[i].clan) ? "[b][[" + Clan.LevelToColor(listCars[i].clanLevel) + "]" + listCars[i].clan + "[ffffff]][/b]" : string.Empty) + listCars[i].photonView.owner.name);
                        UIObject.instance.playerList.playerLables[i].GetComponent<PlayerName>().playerName = listCars[i].photonView.owner.NickName;
                        UIObject.instance.playerList.playerLables[i].GetComponent<PlayerName>().playerID = listCars[i].photonView.owner.UserId;

                        if ((int)PhotonNetwork.room.customProperties["mode"] == 1)
                        {
                            UIObject.instance.playerList.playerLables[i].scoreGO.SetActive(true);
                            UIObject.instance.playerList.playerLables[i].score.text = listCars[i].photonView.owner.GetScore().ToString();
                        }
                        // Only the local player's row shows the timer and checkpoint progress. In
                        // mode 0 the score slot shows elapsed time; in mode 1 the time slot counts
                        // down, e.g. driftTimeToGo 300 with myTimer 125 shows 175 seconds.
                        if (listCars[i].photonView.isMine)
                        {
                            if ((int)PhotonNetwork.room.customProperties["mode"] == 0)
                            {
                                UIObject.instance.playerList.playerLables[i].scoreGO.SetActive(true);
                                UIObject.instance.playerList.playerLables[i].score.text = Menu.NiceTime((int)myTimer);
                                UIObject.instance.playerList.playerLables[i].timeGO.SetActive(true);
                                UIObject.instance.playerList.playerLables[i].checkpointsICO.SetActive(true);
                                UIObject.instance.playerList.playerLables[i].checkpoints.text = pcount + " / " + pointsToGo;
                            }
                            if ((int)PhotonNetwork.room.customProperties["mode"] == 1)
                            {
                                UIObject.instance.playerList.playerLables[i].timeGO.SetActive(true);
                                UIObject.instance.playerList.playerLables[i].time.text = Menu.NiceTime((int)driftTimeToGo - (int)myTimer);
                                UIObject.instance.playerList.playerLables[i].checkpointsdriftGO.SetActive(true);
                                UIObject.instance.playerList.playerLables[i].checkpointsdrift.text = pcount + " / " + pointsToGo;
                            }
                        }
                        else
                        {
                            // Rows move as the ranking changes, so a row that showed the local car
                            // earlier must have its local-only widgets hidden again.
                            if ((int)PhotonNetwork.room.customProperties["mode"] == 0)
                            {
                                UIObject.instance.playerList.playerLables[i].scoreGO.SetActive(false);
                                UIObject.instance.playerList.playerLables[i].timeGO.SetActive(false);
                            }
                            if ((int)PhotonNetwork.room.customProperties["mode"] == 1)
                            {
                                UIObject.instance.playerList.playerLables[i].timeGO.SetActive(false);
                                UIObject.instance.playerList.playerLables[i].checkpointsdriftGO.SetActive(false);
                            }
                        }
                    }
                }
            }
        }
        catch
        {
            // Any failure in this frame, such as a missing "mode" property or a car destroyed
            // during the sort, is logged and the frame is skipped.
            print("Arcader Update Exception");
        }
    }

    void FixedUpdate()
    {
        if (started)
        {
            // Fixed delta time keeps the timer independent of frame rate.
            myTimer += Time.fixedDeltaTime;
            if ((int)PhotonNetwork.room.customProperties["mode"] == 1 && myTimer >= driftTimeToGo)
            {
                // The deadline shown while waiting for others. Example: pointsToGo 5, pcount 2,
                // driftTimeToGo 320 and driftTimePerPoint 10 give 320 + (5 - 2 - 1) * 10 = 340;
                // once all points are passed it equals driftTimeToGo.
                int best = (pcount < pointsToGo) ? driftTimeToGo + ((pointsToGo - pcount - 1) * driftTimePerPoint) : driftTimeToGo;
                if (!ended)
                {
                    // The first fixed step past the limit ends the local run; after that, each
                    // step refreshes the waiting countdown to best instead.
                    EndDrift();
                }
                else if (ended)
                {
                    UIObject.instance.waitingLabel.GetComponent<UILabel>().text = string.Format(Localization.Get("GameWaitingDrift"), Menu.NiceTime(best - ((int)myTimer)));
                    UIObject.instance.waitingLabel.GetComponent<UIButton>().enabled = true;
                }
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        // Reacts only to the local player's car body, so each client counts its own checkpoints; a
        // carBody collider with no PhotonView in its parents would throw here.
        if (other.tag == "carBody" && other.GetComponentInParent<PhotonView>().isMine)
        {
            // The marker moves to the next spawn before the count rises, so each pass sets up the
            // next target.
            Spawn();
            pcount++;
            if (pcount >= pointsToGo)
            {
                if ((int)PhotonNetwork.room.customProperties["mode"] == 0)
                {
                    End();
                }
                if ((int)PhotonNetwork.room.customProperties["mode"] == 1)
                {
                    // Finish bonus is (seconds left + 20) raised to 1.25, truncated; with 100
                    // seconds left that is 120^1.25, about 397 points added to the Photon score.
                    PhotonNetwork.player.SetScore(PhotonNetwork.player.GetScore() + (int)Mathf.Pow(driftTimeToGo - (float)myTimer + 20f, 1.25f));
                    EndDrift();
                }
            }
            else if ((int)PhotonNetwork.room.customProperties["mode"] == 1)
            {
                // Each checkpoint before the last extends the limit, e.g. from 300 to 310 with the
                // default step.
                driftTimeToGo += driftTimePerPoint;

                // Finds the local car's row to play the "+N" time-bonus animation there.
                for (int i = 0; i < listCars.Count; i++)
                {
                    if (listCars[i] != null && listCars[i].GetComponent<PhotonView>() != null && listCars[i].GetComponent<PhotonView>().owner != null && listCars[i].photonView.isMine)
                    {
                        UIObject.instance.playerList.playerLables[i].drifttimeadd.text = "+" + driftTimePerPoint;
                        UIObject.instance.playerList.playerLables[i].driftTimeAddAnimation.Play();
                    }
                }
            }
        }
    }

    void Spawn()
    {
        int newing;
        int count = spawns.Length;
        // Steps to the next spawn and wraps past the end; with a single spawn the index stays at
        // 0.
        newing = old + 1;
        if (newing > (count - 1))
        {
            newing = 0;
        }
        old = newing;
        point.transform.position = spawns[old].transform.position;
        point.GetComponent<Transform>().rotation = spawns[old].GetComponent<Transform>().rotation;
        point.GetComponent<Transform>().localScale = spawns[old].GetComponent<Transform>().localScale;
        // The waypoint is re-enabled on every move.
        waypoint.SetActive(true);
    }

    public void UpdateListCars()
    {
        try
        {
            // Rebuilt from the scene, which drops destroyed cars; the order stays unranked until
            // the next Update sorts it.
            LerpCar[] arr = FindObjectsOfType(typeof(LerpCar)) as LerpCar[];
            listCars = new List<LerpCar>();
            foreach (LerpCar ob in arr)
            {
                listCars.Add(ob);
            }
        }
        catch
        {
            print("Arcader UpdateListCars Exception");
        }

        if (UIObject.instance.playerList)
        {
            // Hides rows beyond the car count, which Update never touches.
            for (int i = listCars.Count; i < UIObject.instance.playerList.playerLables.Length; i++)
            {
                UIObject.instance.playerList.playerLables[i].gameObject.SetActive(false);
            }
        }
    }

    public void AddToListCars(LerpCar lerp)
    {
        // Compared by reference, so the same car cannot be listed twice.
        if (!listCars.Exists(x => x == lerp))
        {
            listCars.Add(lerp);
        }
    }

    public void ChangeFollowCamera()
    {
        if (listCars.Count > 0)
        {
            CarSpawner carspawner = GameObject.Find("CarManager").GetComponent<CarSpawner>();

            for (int i = 0; i < listCars.Count; i++)
            {
                // Finds the car being watched now and picks the one after it; if the target is not
                // in the list, the index from the previous call is used.
                if (CarCameras.instance.target == listCars[i].transform)
                {
                    cameraFollow = i + 1;
                    break;
                }
            }

            // Wraps to the first car after the last, and also covers a stale index after the list
            // has shrunk.
            if (cameraFollow >= listCars.Count)
            {
                cameraFollow = 0;
            }

            CarCameras.instance.enabled = true;
            // The camera is parented to this manager and set to smooth-look at the chosen car.
            CarCameras.instance.GetComponent<Transform>().SetParent(transform);
            CarCameras.instance.mycamera = CarCameras.Cameras.SmoothLookAt;
            CarCameras.instance.target = listCars[cameraFollow].transform;
        }
    }

    public void End()
    {
        // Clearing started freezes myTimer at the finish time before it is sent.
        started = false;

        if ((int)PhotonNetwork.room.customProperties["mode"] == 0)
        {
            if (!ended)
            {
                // Sent to All, the sender included, so every client records this player's time in
                // endPlayers; ended is set straight after so the finish is sent only once.
                photonView.RPC("EndRace", PhotonTargets.All, PhotonNetwork.player, (float)myTimer);
                ended = true;

                if (PlayFabClientAPI.IsClientLoggedIn())
                {
                    var eventData = new Dictionary<string, object>();
                    // The event body is the scene name directly followed by the formatted finish
                    // time.
                    eventData["finish_race"] = SceneManager.GetActiveScene().name + Menu.NiceTime(myTimer);

                    var request = new WriteClientPlayerEventRequest
                    {
                        EventName = "finish_race",
                        Body = eventData
                    };

                    Action<WriteEventResponse> successCallback = delegate (WriteEventResponse result)
                    {

                    };

                    Action<PlayFabError> errorCallback = delegate (PlayFabError error)
                    {
                        Debug.Log(error.ErrorMessage);
                    };

                    PlayFabClientAPI.WritePlayerEvent(request, successCallback, errorCallback);
                }
            }
        }

        // Removing the on-screen controller ends local driving input.
        if (UIObject.instance.controller != null)
        {
            Destroy(UIObject.instance.controller);
        }
        UIObject.instance.waitingLabel.SetActive(!started);
        point.transform.position = new Vector3(0, 0, 0);

        if ((int)PhotonNetwork.room.customProperties["mode"] == 0)
        {
            // The five-second delay gives other players' EndRace RPCs time to arrive before the
            // ranking is built.
            Invoke("ShowResults", 5f);
        }
    }

    public void EndDrift()
    {
        // Only the first call ends the run: it marks CarSpawner finished, calls DriftFail,
        // broadcasts this player's EndDriftRace and sets ended. Later calls come from the retry
        // Invoke below.
        if (!ended)
        {
            CarSpawner carspawner = GameObject.Find("CarManager").GetComponent<CarSpawner>();
            carspawner.finished = true;
            carspawner.DriftFail();
            if (pcount < pointsToGo)
            {
                photonView.RPC("EndDriftRace", PhotonTargets.All, PhotonNetwork.player);
            }
            else
            {
                photonView.RPC("EndDriftRace", PhotonTargets.All, PhotonNetwork.player);
            }
            ended = true;
        }

        if (UIObject.instance.controller != null)
        {
            Destroy(UIObject.instance.controller);
        }
        UIObject.instance.waitingLabel.SetActive(true);
        point.transform.position = new Vector3(0, 0, 0);

        // Counts the current room players that have an end entry, so players who have left no
        // longer hold the results back.
        int finished = 0;
        foreach (var item in PhotonNetwork.playerList)
        {
            foreach (var endP in endPlayers)
            {
                if (endP.player == item)
                {
                    finished++;
                }
            }
        }
        if (finished >= PhotonNetwork.playerList.Length)
        {
            // Every player present has finished, so results show at once.
            ShowDriftResults();
        }
        else
        {
            int best = (pcount < pointsToGo) ? driftTimeToGo + ((pointsToGo - pcount - 1) * driftTimePerPoint) : driftTimeToGo;
            UIObject.instance.waitingLabel.GetComponent<UILabel>().text = string.Format(Localization.Get("GameWaitingDrift"), Menu.NiceTime(best - ((int)myTimer)));
            UIObject.instance.waitingLabel.GetComponent<UIButton>().enabled = true;
            // Once the local deadline best is reached, results are shown five seconds later
            // whoever is still out; until then EndDrift checks again every five seconds.
            if (myTimer >= best)
            {
                Invoke("ShowDriftResults", 5f);
            }
            else
            {
                Invoke("EndDrift", 5f);
            }
        }
    }

    [PunRPC]
    public void EndRace(PhotonPlayer owner, float time)
    {
        // Runs on every client, so each one builds the same list of finish times.
        EndPlayer endP = new EndPlayer();
        endP.player = owner;
        endP.time = time;
        endPlayers.Add(endP);
    }

    [PunRPC]
    public void EndDriftRace(PhotonPlayer owner)
    {
        EndPlayer endP = new EndPlayer();
        endP.player = owner;
        // Drift entries carry no time; ShowDriftResults ranks them by Photon score instead.
        endP.time = 0;
        endPlayers.Add(endP);
    }

    void ShowResults()
    {
        if (PhotonNetwork.connected && PhotonNetwork.inRoom)
        {
            ObscuredInt money = 0;
            int isRanked = 1;
            if (PhotonNetwork.room.customProperties.ContainsKey("contact") && !(bool)PhotonNetwork.room.customProperties["contact"])
            {
                isRanked = 0;
            }

            UIObject.instance.waitingLabel.SetActive(false);
            UIObject.instance.finishMenu.SetActive(true);
            // Sorted by ascending time, so index 0 is the fastest finish shown as best time;
            // players who never finished have no entry and get no place.
            endPlayers.Sort(delegate (EndPlayer x, EndPlayer y)
            {
                return x.time.CompareTo(y.time);
            });

            UIObject.instance.uiComp[1].GetComponent<UILabel>().text = Menu.NiceTime(myTimer);
            UIObject.instance.uiComp[2].GetComponent<UILabel>().text = Menu.NiceTime(endPlayers[0].time);

            try
            {
                for (int i = 0; i < endPlayers.Count; i++)
                {
                    if (endPlayers[i].player == PhotonNetwork.player)
                    {
                        UIObject.instance.uiComp[0].GetComponent<UILabel>().text = (i + 1).ToString();
                        // The prize depends on place and room size and is paid only when the local
                        // player passed every checkpoint. Example: second place in a 5-player room
                        // pays 3500, or 1750 when unranked.
                        if (i == 0 && pcount >= pointsToGo)
                        {
                            if (PhotonNetwork.room.maxPlayers == 4)
                            {
                                money = 5000;
                            }
                            if (PhotonNetwork.room.maxPlayers == 5)
                            {
                                money = 6000;
                            }
                            if (PhotonNetwork.room.maxPlayers == 6)
                            {
                                money = 7000;
                            }

                            ObscuredPrefs.SetInt("totalwins", ObscuredPrefs.GetInt("totalwins") + 1);
                            ObscuredPrefs.SetInt("monthwins", ObscuredPrefs.GetInt("monthwins") + 1);
                        }
                        if (i == 1 && pcount >= pointsToGo)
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
                        if (i == 2 && pcount >= pointsToGo)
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
                        if (i == 3 && pcount >= pointsToGo)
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
                        if (i == 4 && pcount >= pointsToGo)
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
                        if (i == 5 && pcount >= pointsToGo)
                        {
                            if (PhotonNetwork.room.maxPlayers >= 6)
                            {
                                money = 500;
                            }
                        }

                        // Integer halving of the prize when the room's "contact" flag is false.
                        if (isRanked == 0)
                        {
                            money /= 2;
                        }

                        UIObject.instance.uiComp[3].GetComponent<UILabel>().text = money.ToString();
                        ModeController.instance.money = money;

                        // The cloud script receives place, room size, checkpoints still missing (0
                        // on a full finish) and the rank flag. The local "rcount" counter grows by
                        // the prize only after the call succeeds.
                        var request = new ExecuteCloudScriptRequest
                        {
                            FunctionName = "EndRace",
                            FunctionParameter = new { maxPlayers = PhotonNetwork.room.maxPlayers, place = i, changecheck = pointsToGo - (int)pcount, rank = isRanked }
                        };

                        Action<ExecuteCloudScriptResult> successCallback = delegate (ExecuteCloudScriptResult result)
                        {
                            ObscuredPrefs.SetInt("rcount", ObscuredPrefs.GetInt("rcount") + money);
                        };

                        Action<PlayFabError> errorCallback = delegate (PlayFabError error)
                        {

                        };

                        PlayFabClientAPI.ExecuteCloudScript(request, successCallback, errorCallback);
                    }
                }
            }
            catch
            {

            }
        }
    }

    void ShowDriftResults()
    {
        if (PhotonNetwork.connected && PhotonNetwork.inRoom)
        {
            ObscuredInt money = 0;
            // Clearing started stops both the timer and the drift countdown in FixedUpdate.
            started = false;

            UIObject.instance.waitingLabel.SetActive(false);
            UIObject.instance.finishMenu.SetActive(true);
            // Switches the finish labels' localization keys to the drift texts.
            UIObject.instance.uiLabels[0].key = "FinishMyDrift";
            UIObject.instance.uiLabels[1].key = "FinishBestDrift";

            // Sorted by Photon score, highest first, so index 0 gives the best drift score shown.
            endPlayers.Sort(delegate (EndPlayer x, EndPlayer y)
            {
                return y.player.GetScore().CompareTo(x.player.GetScore());
            });

            UIObject.instance.uiComp[2].GetComponent<UILabel>().text = endPlayers[0].player.GetScore().ToString();
            {
                // Reports the local score to the StatUpdate cloud script; only after it succeeds
                // is the same score added to the local total and monthly drift counters.
                var request = new ExecuteCloudScriptRequest
                {
                    FunctionName = "StatUpdate",
                    FunctionParameter = new { stat = "drift", updownvalue = "drift", data = PhotonNetwork.player.GetScore() }
                };

                Action<ExecuteCloudScriptResult> successCallback = delegate (ExecuteCloudScriptResult result)
                {
                    ObscuredPrefs.SetInt("totaldrift", ObscuredPrefs.GetInt("totaldrift") + PhotonNetwork.player.GetScore());
                    ObscuredPrefs.SetInt("monthdrift", ObscuredPrefs.GetInt("monthdrift") + PhotonNetwork.player.GetScore());
                };

                Action<PlayFabError> errorCallback = delegate (PlayFabError error)
                {
                    Debug.Log(error.ErrorMessage);
                };

                PlayFabClientAPI.ExecuteCloudScript(request, successCallback, errorCallback);
            }

            for (int i = 0; i < endPlayers.Count; i++)
            {
                if (endPlayers[i].player == PhotonNetwork.player)
                {
                    UIObject.instance.uiComp[0].GetComponent<UILabel>().text = (i + 1).ToString();
                    UIObject.instance.uiComp[1].GetComponent<UILabel>().text = PhotonNetwork.player.GetScore().ToString();
                    // First place pays only when the player reached at least pointsToGo - 1
                    // checkpoints, e.g. 4 of 5. Places 2 to 6 pay by room size with no checkpoint
                    // condition.
                    if (i == 0 && pcount >= pointsToGo - 1)
                    {
                        if (PhotonNetwork.room.maxPlayers == 4)
                        {
                            money = 5000;
                        }
                        if (PhotonNetwork.room.maxPlayers == 5)
                        {
                            money = 6000;
                        }
                        if (PhotonNetwork.room.maxPlayers == 6)
                        {
                            money = 7000;
                        }

                        ObscuredPrefs.SetInt("totalwins", ObscuredPrefs.GetInt("totalwins") + 1);
                        ObscuredPrefs.SetInt("monthwins", ObscuredPrefs.GetInt("monthwins") + 1);
                    }
                    if (i == 1)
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
                    if (i == 2)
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
                    if (i == 3)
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
                    if (i == 4)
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
                    if (i == 5)
                    {
                        if (PhotonNetwork.room.maxPlayers >= 6)
                        {
                            money = 500;
                        }
                    }

                    UIObject.instance.uiComp[3].GetComponent<UILabel>().text = money.ToString();
                    ModeController.instance.money = money;

                    // Same cloud script as in race mode, but no rank flag is sent here.
                    var request = new ExecuteCloudScriptRequest
                    {
                        FunctionName = "EndRace",
                        FunctionParameter = new { maxPlayers = PhotonNetwork.room.maxPlayers, place = i, changecheck = pointsToGo - (int)pcount }
                    };

                    Action<ExecuteCloudScriptResult> successCallback = delegate (ExecuteCloudScriptResult result)
                    {
                        ObscuredPrefs.SetInt("rcount", ObscuredPrefs.GetInt("rcount") + money);
                    };

                    Action<PlayFabError> errorCallback = delegate (PlayFabError error)
                    {

                    };

                    PlayFabClientAPI.ExecuteCloudScript(request, successCallback, errorCallback);
                }
            }
        }
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            // Pausing drops the connection, so Update then shows the disconnected panel.
            PhotonNetwork.Disconnect();
        }
    }

    [PunRPC]
    void KickBan(PhotonMessageInfo info)
    {
        // Disconnects this client whenever the RPC arrives.
        PhotonNetwork.Disconnect();
    }

    /// <summary>
    /// One finished player: the Photon player and the finish time in seconds (0 for drift entries).
    /// </summary>
    private struct EndPlayer
    {
        public PhotonPlayer player;
        public float time;
    }
}
