/*
 * Holds the labels for one leaderboard row; MyPlayer swaps the row's background to the "BG_active"
 * sprite.
 */
using UnityEngine;

public class LeaderboardPlayer : MonoBehaviour {
	
	public UILabel playerPlace;
	public UILabel playerName;
	public UILabel playerScore;
	
	public UISprite background;
	
	public void MyPlayer(){
		background.spriteName = "BG_active";
	}
}
