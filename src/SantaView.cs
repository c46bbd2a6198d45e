/*
 * Catch deactivates the GameObject this sits on, which also stops every component on it.
 */
using UnityEngine;

public class SantaView : MonoBehaviour
{
	public void Catch()
	{
		gameObject.SetActive(false);
	}
}
