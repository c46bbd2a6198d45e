/*
 * Runs a single-player training session in an offline room and reads the mode from the room's
 * "type" property on every check. Start resumes the message queue, fades in, prepares the labels
 * and the first point for point, countDown or drift, then starts the game at once. Update moves
 * myTimer up or down and refreshes the time label. Touching the point with the local car scores,
 * moves the point to the next spawn and may end the run. Every end path leads into End, which runs
 * only once.
 */
using UnityEngine;
using UnityEngine.Rendering;

using CodeStage.AntiCheat;
using CodeStage.AntiCheat.ObscuredTypes;


  [RequireComponent(typeof(PhotonView))]
public class OfflineView : Photon.MonoBehaviour {

  public GameObject point;
  public GameObject menu;
  public GameObject waypoint;
  public GameObject controller;
  public GameObject[] spawns;

  public UILabel[] myLabels;

  /// <summary>
  /// Target score for point and drift modes; countDown has no target.
  /// </summary>
  public int pointsToGo = 5;

  public ObscuredInt pcount = 0;
  public ObscuredFloat myTimer = 0.0f;
  public ObscuredBool viplacheno = false;

  public ObscuredInt old = 0;

  ObscuredBool started = false, ended = false;

  public LerpCar myCar;

  public Skidmarks skdm;

  public static int score1, score2, score3, driftTimeToGo;
  ObscuredFloat pointTime;
  /// <summary>
  /// Starting bonus for countDown, copied into the obscured pointTime at start.
  /// </summary>
  public float pointTimeUnsafe = 10.0f;

  void Start(){
  	// Lets Photon dispatch incoming messages again.
  	PhotonNetwork.isMessageQueueRunning = true;
  	EasyFader.FadeOut(Color.black,1);

    if((Menu.Level.Type)PhotonNetwork.room.customProperties["type"] == Menu.Level.Type.point){
      myLabels[1].text = Localization.Get("GamePoints") + " " + pcount + " / " + pointsToGo;
      Spawn();
    }   

    if((Menu.Level.Type)PhotonNetwork.room.customProperties["type"] == Menu.Level.Type.countDown){
      // countDown starts from driftTimeToGo and counts down; the other modes count up from 0.
      myTimer = driftTimeToGo;
      pointTime = pointTimeUnsafe;
      myLabels[1].text = Localization.Get("GamePoints") + " " + pcount;
      Spawn();
    }

    if((Menu.Level.Type)PhotonNetwork.room.customProperties["type"] == Menu.Level.Type.drift){
      skdm.canDrift = true;
      myLabels[1].text = Localization.Get("GamePoints") + " " + pcount + " / " + pointsToGo;
      Spawn();
    } 

    StartGame();
  }

  public void CallPlayerReady () {
  	// Sends StartGame to every client by RPC; Start calls StartGame locally instead.
  	photonView.RPC("StartGame",PhotonTargets.All);
  }

  [PunRPC]
  public void StartGame(){
    print("Game Started");
  	started = true;
  	// All four controller components must be on the car, or GetComponent returns null and the
  	// assignment throws.
  	myCar.GetComponent<MobileArrowCarController>().gameStarted = true;
    myCar.GetComponent<MobileCarController>().gameStarted = true;
    myCar.GetComponent<WheelCarController>().gameStarted = true;
    myCar.GetComponent<PhotonCarConroller>().gameStarted = true;
  }

  void Update(){
    if(started){
      if((Menu.Level.Type)PhotonNetwork.room.customProperties["type"] == Menu.Level.Type.countDown){
          myTimer -= Time.deltaTime;
          if(myTimer <= 0){
            EndCountDown();
        }
      } else {
          myTimer += Time.deltaTime;
      }
      if((Menu.Level.Type)PhotonNetwork.room.customProperties["type"] == Menu.Level.Type.drift || (Menu.Level.Type)PhotonNetwork.room.customProperties["type"] == Menu.Level.Type.coins){
          // Drift and coins show the time remaining out of driftTimeToGo; NiceTime turns negative
          // values into 0.
          myLabels[0].text = Localization.Get("GameTime") + " " + NiceTime(driftTimeToGo-myTimer);
      } else {
          myLabels[0].text = Localization.Get("GameTime") + " " + NiceTime(myTimer);
      }

      if((Menu.Level.Type)PhotonNetwork.room.customProperties["type"] == Menu.Level.Type.drift &&
        myTimer >= driftTimeToGo){
        started = false;
        EndDrift();
      }
    }
  }

  void OnTriggerEnter(Collider other){
    // Only the local player's car body scores; other colliders entering the trigger are ignored.
    if(other.tag == "carBody" && other.GetComponentInParent<PhotonView>().isMine){

      // The point moves before the count rises, so the next target is placed even when this touch
      // ends the run.
      Spawn();
    	pcount++;
      myLabels[1].text = Localization.Get("GamePoints") + " " + pcount + " / " + pointsToGo;
      if(pcount >= pointsToGo){
        if((Menu.Level.Type)PhotonNetwork.room.customProperties["type"] == Menu.Level.Type.point){
          EndTime();
        }
        if((Menu.Level.Type)PhotonNetwork.room.customProperties["type"] == Menu.Level.Type.drift){
          EndDrift();
        }
      }

      if((Menu.Level.Type)PhotonNetwork.room.customProperties["type"] == Menu.Level.Type.countDown){
        // Each point collected in countDown adds its bonus and lowers the next bonus by 0.5: 10,
        // then 9.5, then 9.
        myTimer += pointTime;
        pointTime -= 0.5f;
      }
    }
  }




  	void Spawn(){


      int leng = spawns.Length;
    	// Advances to the next spawn and wraps; with old starting at 0 the first point uses spawn
    	// 1, so three spawns go 1, 2, 0, 1.
    	ObscuredInt i = old + 1;
    	if(i > leng - 1)
    		i = 0;
    	old = i;
    	point.transform.position = spawns[(int)i].transform.position;
    	point.transform.rotation = spawns[(int)i].transform.rotation;
    	point.transform.localScale = spawns[(int)i].transform.localScale;
      waypoint.SetActive(true);
  	}

    public void EndTime(){
      End();
    }

    public void EndDrift(){
      End();
    }

    public void EndCountDown(){
      End();
    }

    // Each training end stops the run once, hides the point and waypoint, removes the controls and shows the menu with the result.
    void End(){
      // Later calls from the timer or the trigger do nothing once the run has ended.
      if(ended)
        return;
      started = false;
      ended = true;
      point.SetActive(false);
      waypoint.SetActive(false);
      Destroy(controller);
      menu.SetActive(true);
      Menu.Level.Type type = (Menu.Level.Type)PhotonNetwork.room.customProperties["type"];
      myLabels[0].text = Localization.Get("GameTime") + " " + NiceTime(type == Menu.Level.Type.drift ? driftTimeToGo - myTimer : myTimer);
      myLabels[1].text = Localization.Get("GamePoints") + " " + pcount + (type == Menu.Level.Type.countDown ? "" : " / " + pointsToGo);
    }

    string NiceTime(float t){
        if(t<0)
            t = 0;
        // 125.7 seconds gives 2 minutes and 5 seconds, shown as "2:05"; minutes are not carried
        // into hours.
        int minutes = Mathf.FloorToInt(t / 60F); 
        int seconds = Mathf.FloorToInt(t - minutes * 60);
        string niceTime = string.Format ("{0:0}:{1:00}", minutes, seconds);
        return niceTime;
    }
}
