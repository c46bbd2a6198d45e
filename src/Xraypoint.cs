/*
 * Counts carBody colliders inside the trigger, so isOn stays true until the last of them leaves.
 */
using UnityEngine;

public class Xraypoint : MonoBehaviour
{
	public bool isOn;

	int cars;

	void OnTriggerEnter(Collider other)
	{
		if (other.tag == "carBody")
		{
			cars++;
			isOn = true;
		}
	}

	void OnTriggerExit(Collider other)
	{
		if (other.tag == "carBody")
		{
			cars--;
			isOn = cars > 0;
		}
	}
}
