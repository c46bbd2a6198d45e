/*
 * Checks once at start whether a newer build is published and, if so, swaps the main menu for an
 * update panel. GetVersion downloads and parses a JSON document, compares latestVersion with
 * photonMenu.version, and limits how often the prompt appears through a stored timestamp. UpdateGP
 * and CloseUpdateMenu both restore the menu and report a "GameUpdate" analytics event; UpdateGP
 * also opens the store page.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using CodeStage.AntiCheat.ObscuredTypes;

public class OnlineManager : MonoBehaviour {

  public PhotonMenu photonMenu;
  public Menu mn;

  public GameObject updater, menu;
  public UILabel updaterTitle, updaterText;

  public string latestVersionURL = "http://game-updates.example/online/version.txt";

  public string updateURL = "http://game-updates.example/online/updateGP.php";
  public string updateURLiOS = "http://game-updates.example/online/updateIOS.php";

  void Start(){
    StartCoroutine(GetVersion());
  }

  public void UpdateGP(){
    var data = new Dictionary<string, object> {
        { "Store", "GP" },
    };
    AppMetrica.Instance.ReportEvent("GameUpdate", data);
    Application.OpenURL(updateURL);
    menu.SetActive(true);
    updater.SetActive(false);
  }

  public void CloseUpdateMenu(){
    var data = new Dictionary<string, object> {
        { "Menu", "Close" },
    };
    AppMetrica.Instance.ReportEvent("GameUpdate", data);
    menu.SetActive(true);
    updater.SetActive(false);
  }

  IEnumerator GetVersion(){
    WWW www = new WWW(latestVersionURL);
    yield return www;

    if (www.error == null){
      var N = SimpleJSON.JSON.Parse(www.text);
      // A failed download or a document with an "error" key shows nothing; the response is
      // disposed in every case.
      if(N["error"] == null){
        // Whole seconds since the Unix epoch, taken from the local clock.
        int epoch = (int)(System.DateTime.Now.Subtract(new System.DateTime(1970, 1, 1))).TotalSeconds;
        // The prompt appears only when the published version is greater and more than 43200
        // seconds (12 hours) have passed since the last prompt; a missing timestamp reads as 0, so
        // the first check always passes the time test.
        if(N["latestVersion"].AsFloat > photonMenu.version && epoch - ObscuredPrefs.GetInt("latestVersionNotification",0) > 43200) {
          ObscuredPrefs.SetInt("latestVersionNotification",epoch);
          menu.SetActive(false);
          updater.SetActive(true);
          updaterTitle.text = Localization.Get("UpdateHeader") + (string)N["latestVersion"];
          updaterText.text = Localization.Get("UpdateHelp") + "\n" + (string)N["changelog"];
          var data = new Dictionary<string, object> {
            { "Menu", "Enter" },
          };
          AppMetrica.Instance.ReportEvent("GameUpdate", data);
        }
      }
    }
    www.Dispose();
  }
}
