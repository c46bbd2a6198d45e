/*
 * At start, sets the UIRoot manual height so screens narrower than minRatio get a taller virtual
 * height.
 */
using UnityEngine;

public class AspectRatioUI : MonoBehaviour {
	public int baseHeight = 720;
	public float minRatio = 1.6f;

	// Use this for initialization
	void Start () {
		SetAspectRatio();
	}

	public void SetAspectRatio() {
		float width = Screen.width;
		float height = Screen.height;
		float ratio = width / height;
		if (ratio < minRatio) {
			// For a 4:3 screen with a ratio of 1.333, 720 / 1.333 * 1.6 gives 864.
			GetComponent<UIRoot>().manualHeight = (int) (baseHeight / ratio * minRatio);
		} else {
			GetComponent<UIRoot>().manualHeight = baseHeight;
		}
	}
}
