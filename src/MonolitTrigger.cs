/*
 * Unloads potato bags from the local player's car through PutPotato and plays a sound. This
 * happens only when the saved car and skin values are 0, the car's skin is "0" and it carries at
 * least one bag.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class MonolitTrigger : MonoBehaviour
{
	private void OnTriggerEnter(Collider other)
	{
		if (ObscuredPrefs.GetInt("selectedCar") != 0 || ObscuredPrefs.GetInt("selectedSkin0") != 0)
		{
			return;
		}
		if (other.tag == "carBody" && other.GetComponent<ColliderDetector>() && other.GetComponent<ColliderDetector>().photonView.isMine)
		{
			if (other.GetComponentInParent<CarSkin>().obscuredSelectedSkin != "0")
			{
				return;
			}
			if (other.GetComponentInParent<LerpCar>().potatoBags > 0)
			{
				other.GetComponentInParent<LerpCar>().PutPotato();
				GetComponent<AudioSource>().Play();
			}
		}
	}
}
