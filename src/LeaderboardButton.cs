/*
 * Switches a leaderboard button between a light-grey active look and a darker-grey inactive look.
 */
using UnityEngine;

public class LeaderboardButton : MonoBehaviour {
	
	public string name;
	
	public UISprite background;
	
	public void Enable(){
		// The label and the background get the same shade, 233 of 255 per channel.
		GetComponent<UILabel>().color = new Color(233f/255f, 233f/255f, 233f/255f);
		background.color = new Color(233f/255f, 233f/255f, 233f/255f);
	}
	public void Disable(){
		GetComponent<UILabel>().color = new Color(166f/255f, 166f/255f, 166f/255f);
		background.color = new Color(166f/255f, 166f/255f, 166f/255f);
	}
}
