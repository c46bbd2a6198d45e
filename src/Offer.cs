/*
 * Counts an offer's remaining time down each physics step and shows it on the timer label as
 * hours, minutes and seconds.
 */
using UnityEngine;

public class Offer : MonoBehaviour {

	public GameObject turboIcon;
	public UISprite offerSprite;
	public UILabel pistonsText, coinsText, oldPrice, newPrice, timer;
	public UIButton buy;

	public float timeLeft;

  void FixedUpdate(){
    timer.text = NiceTime(timeLeft);
    // The label shows the value from before this step's decrement; the remaining time stops at 0.
    timeLeft -= Time.fixedDeltaTime;
    if(timeLeft < 0) timeLeft = 0;
  }

  public static string NiceTime(float t){
    // 3725 seconds gives 1 hour, 2 minutes and 5 seconds, formatted as "1:02:05"; hours are not
    // limited to 24.
    int hours = Mathf.FloorToInt(t / 3600); 
    int minutes = Mathf.FloorToInt((t - hours * 3600) / 60);
    int seconds = Mathf.FloorToInt(t - hours * 3600 - minutes * 60);
    string niceTime = string.Format ("{0:0}:{1:00}:{2:00}", hours, minutes, seconds);
    return niceTime;
  }
}
