/*
 * Runs per-match session chores: on start it activates the scene objects listed for the room's
 * game mode, and every frame it watches the network link and the ping icon. When no socket data
 * has arrived for more than 15 seconds of frame time while connected online, it disconnects. Ping
 * is sorted into three colour states, and the icon is shown on each change and hidden again after
 * a delay that grows with the state. It also listens for rewarded videos: AddX2 shows the ad, and
 * a finished "x2" reward runs the "X2" cloud script and adds money to the stored "rcount" value.
 */
using UnityEngine;

using PlayFab;
using PlayFab.ClientModels;

using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;

using CodeStage.AntiCheat;
using CodeStage.AntiCheat.ObscuredTypes;

using iRobi;

public class ModeController : MonoBehaviour, IRewardedVideoAdListener {

  public static ModeController instance;
  /// <summary>
  /// Starts at int.MinValue so the first timestamp read from the peer counts as newer and resets
  /// the silence timer.
  /// </summary>
  private int timestampOfLastSocketReceive = int.MinValue;
  private float timeSinceLastData = 0.0f;

  [System.Serializable]
  public class GameMode{
    public int modeID;
    public GameObject[] GO;
  }

  [System.Serializable]
  public class Career{
    public int careerID;
    public GameObject[] GO;
  }

  public GameMode[] modes;

  public ObscuredInt money;

  ObscuredBool videoShown;

  void Awake(){
    instance = this;
  }

  void Start(){
    if(!PhotonNetwork.offlineMode){
      foreach(GameMode t in modes){
        // A mode's objects are enabled only when its modeID equals the room's "mode" custom
        // property; offline or outside a room nothing is activated.
        if(PhotonNetwork.inRoom && t.modeID == (int)PhotonNetwork.room.customProperties["mode"]){
          foreach(GameObject g in t.GO){
            g.SetActive(true);
          }
        }
      }
    }
  }

  private int lastPing;

  private int currentStatus;
  private float timeStatusChanged;

  private Color green = new Color(40f/255f,165f/255f,40f/255f);
  private Color yellow = new Color(195f/255f,169f/255f,47f/255f);
  private Color red = new Color(195f/255f,47f/255f,47f/255f);

  void Update(){

    // Once a rewarded video has been shown, the x2 button is hidden again on every frame.
    if(videoShown){
      UIObject.instance.x2.SetActive(false);
    }

		if (PhotonNetwork.networkingPeer.TimestampOfLastSocketReceive > this.timestampOfLastSocketReceive)
		{
			this.timestampOfLastSocketReceive = PhotonNetwork.networkingPeer.TimestampOfLastSocketReceive;
      this.timeSinceLastData = 0;
    }

    this.timeSinceLastData += Time.deltaTime;

    // Silence is measured in accumulated frame time, and any frame that sees newer data resets it;
    // after more than 15 seconds without data an online connection is dropped.
    if(this.timeSinceLastData > 15 && PhotonNetwork.connected && !PhotonNetwork.offlineMode){
      PhotonNetwork.Disconnect();
    }

    lastPing = PhotonNetwork.GetPing();
    
    // Each branch fires only on a change of state, so the timestamp and colour are set once per
    // transition: under 300 is state 1, 300 to 499 is state 2, 500 and up is state 3.
    if(lastPing < 300 && currentStatus != 1){
      currentStatus = 1;
      timeStatusChanged = Time.realtimeSinceStartup;
      UIObject.instance.pingIcon.SetActive(true);   
      UIObject.instance.pingIcon.GetComponent<UISprite>().color = green;
    }

    if(lastPing >= 300 && lastPing < 500 && currentStatus != 2){
      currentStatus = 2;
      timeStatusChanged = Time.realtimeSinceStartup;
      UIObject.instance.pingIcon.SetActive(true); 
      UIObject.instance.pingIcon.GetComponent<UISprite>().color = yellow;  
    }

    if(lastPing >= 500 && currentStatus != 3){
      currentStatus = 3;
      timeStatusChanged = Time.realtimeSinceStartup;
      UIObject.instance.pingIcon.SetActive(true);
      UIObject.instance.pingIcon.GetComponent<UISprite>().color = red;   
    }

    // After a change the icon stays visible for 2 × state seconds, which is 2 seconds for state 1
    // and 4 for state 2; state 3 keeps it visible.
    if(Time.realtimeSinceStartup > timeStatusChanged + 2 * currentStatus && currentStatus != 3 && UIObject.instance.pingIcon != null){
      UIObject.instance.pingIcon.SetActive(false);      
    }

  }

  public void CloseRules(){
    UIObject.instance.rulesMenu.SetActive(false);
  }

  public void AddX2(){
    // Nothing happens if no rewarded video is loaded; the callbacks are registered right before
    // showing so this object receives the result.
    if(Appodeal.isLoaded(Appodeal.REWARDED_VIDEO)){
      Appodeal.setRewardedVideoCallbacks(this);
      Appodeal.show(Appodeal.REWARDED_VIDEO, "x2");
    }
  }

  public void onRewardedVideoLoaded(bool a){}
  public void onRewardedVideoFailedToLoad(){}
  public void onRewardedVideoShown(){
    videoShown = true;
  }

  public void onRewardedVideoClosed(bool finished){ }
  public void onRewardedVideoFinished(double amount, string name){ 
    // The reward counts only for the "x2" placement with an amount of exactly 1; the cloud script
    // gets the current money as "back", and only its success callback adds that amount to the
    // "rcount" preference.
    if(name == "x2" && amount == 1){
      videoShown = true;
      if(PlayFabClientAPI.IsClientLoggedIn()){
        ExecuteCloudScriptRequest request = new ExecuteCloudScriptRequest{
          FunctionName = "X2",
          FunctionParameter = new { back = (int)money }
        };
        PlayFabClientAPI.ExecuteCloudScript(request, (result) => {
            ObscuredPrefs.SetInt("rcount",ObscuredPrefs.GetInt("rcount") + (int)money);
        }, (error) => {
            Debug.Log(error.ErrorMessage);
        });
      }
    }
  }

  public void onRewardedVideoExpired(){}
  public void onRewardedVideoClicked(){}
}
