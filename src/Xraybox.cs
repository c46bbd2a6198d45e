using UnityEngine;

public class Xraybox : MonoBehaviour
{
	public GameObject xray;
	public float interval = 1f;

	public void StartInvoke()
	{
		// Once the cart is gone the box starts flashing its x-ray.
		InvokeRepeating("Flash", interval, interval);
	}

	void Flash()
	{
		xray.SetActive(!xray.activeSelf);
	}
}
