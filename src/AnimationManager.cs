/*
 * Shows a pop-up with text through the static instance and hides it when its countdown runs out.
 */
using UnityEngine;

public class AnimationManager : MonoBehaviour {
	public static AnimationManager instance;
	public GameObject popUp;
	public UILabel popUpText;
	private float timeOut = 0f;
	
	void Awake () {
		instance = this;
	}
	
	void Update () {
		if (timeOut > 0f) {
			timeOut -= Time.deltaTime;
			if (timeOut <= 0f) popUp.SetActive(false);
		}
	}

	public void ShowPopUpMessage (string text, float to = 3f) {
		popUp.SetActive(true);
		popUpText.text = text;
		// A new message restarts the countdown.
		timeOut = to;
	}
}
