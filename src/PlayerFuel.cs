using UnityEngine;

public class PlayerFuel : MonoBehaviour
{
	public Transform bar;

	public void Show(float fuel, float maxfuel)
	{
		// The bar scales with the tank's fill; an empty tank (fuel below zero) shows 0.
		bar.localScale = new Vector3(Mathf.Clamp01(fuel / maxfuel), 1, 1);
	}
}
