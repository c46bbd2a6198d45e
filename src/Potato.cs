/*
 * A collectible potato. The local player's car picks it up through LerpCar.TakePotato when the
 * room mode is 4, the saved car and skin values are 0, the skin is "0" and the car holds fewer
 * than 14 bags. StartResp hides it for 60 seconds, after which Update shows it again.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class Potato : MonoBehaviour
{
	private ObscuredFloat timeToResp;

	public ObscuredBool spawned = true;

	private void Update()
	{
		if (timeToResp > 0f)
		{
			timeToResp -= Time.deltaTime;
			// The spawned flag keeps the re-show to once per countdown.
			if (timeToResp <= 0f && !spawned)
			{
				spawned = true;
				GetComponent<MeshRenderer>().enabled = true;
				GetComponent<Collider>().enabled = true;
			}
		}
	}

	private void OnTriggerEnter(Collider other)
	{
		if ((int)PhotonNetwork.room.customProperties["mode"] != 4)
		{
			return;
		}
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
			if (other.GetComponentInParent<LerpCar>().potatoBags < 14)
			{
				other.GetComponentInParent<LerpCar>().TakePotato(this);
				PotatoManager.instance.GetComponent<AudioSource>().Play();
			}
		}
	}

	public void StartResp()
	{
		spawned = false;
		timeToResp = 60f;
		GetComponent<MeshRenderer>().enabled = false;
		GetComponent<Collider>().enabled = false;
	}
}
