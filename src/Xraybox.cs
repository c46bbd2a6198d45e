using UnityEngine;

public class Xraybox : MonoBehaviour
{
	public void StartInvoke()
	{
		// Once the cart is gone the box blinks every second.
		InvokeRepeating("Blink", 1f, 1f);
	}

	void Blink()
	{
		Renderer r = GetComponent<Renderer>();
		r.enabled = !r.enabled;
	}
}
