/*
 * Pauses and resumes play by switching Time.timeScale between 0 and 1 and toggling the menu,
 * controller and waypoint objects, and loads the garage or reloads the current scene with a black
 * fade.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PauseController : MonoBehaviour {
    public GameObject menu;
    public GameObject controller;
    public GameObject waypoint;
    
   public void PauseSetActive() {
        Time.timeScale = 0;
        menu.SetActive(true);
        controller.SetActive(false);
        waypoint.SetActive(false);
    }
    public void PauseSetDeActive() {
        Time.timeScale = 1;
        menu.SetActive(false);
        controller.SetActive(true);
        waypoint.SetActive(true);
    }
    #region ButtonSceneLoader
    public void LoadGarageLevel() {
        EasyFader.FadeIn(Color.black, 1f, LoadGarage);
        // timeScale carries over across scene loads, so it is reset here or the loaded scene would
        // stay frozen.
        Time.timeScale = 1;
    }
    void LoadGarage() {
        SceneManager.LoadScene("Garage");
        AppodealAds.Unity.Api.Appodeal.show(3);
    }
    public void ReloadThisLevel() {
        Time.timeScale = 1;
        EasyFader.FadeIn(Color.black, 1f, ReloadThis);
    }
    private void ReloadThis() {
        // Loading by build index restarts whichever scene is active.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }
    #endregion ButtonSceneLoader
}
