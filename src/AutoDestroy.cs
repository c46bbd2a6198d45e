/*
 * Destroys its own game object five seconds after it starts.
 */
using UnityEngine;

public class AutoDestroy : MonoBehaviour {
	void Start () {
		Invoke("DoIt", 5f);
	}

	void DoIt () {
		Destroy(gameObject);
	}
}
