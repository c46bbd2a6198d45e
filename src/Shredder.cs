/*
 * When the local player's car body enters, shows the fatality texture and fills it over one
 * second. After one second the car is replaced with a thrown car box, and at 4.5 seconds the
 * overlay and this shredder are disabled.
 */
using UnityEngine;

public class Shredder : MonoBehaviour
{
	public GameObject fatality;

	private float timer;

	private bool triggered;

	private bool spawned;

	private void OnTriggerEnter(Collider other)
	{
		if (!triggered && PhotonNetwork.connected && PhotonNetwork.inRoom && other.tag == "carBody" && other.GetComponentInParent<PhotonView>().isMine)
		{
			triggered = true;
			fatality.SetActive(true);
		}
	}

	private void Update()
	{
		if (triggered)
		{
			timer += Time.deltaTime;
			fatality.GetComponent<UITexture>().fillAmount = Mathf.Clamp01(timer);
			// The spawned flag keeps the car swap to a single frame even though the timer keeps
			// running.
			if (timer > 1f && !spawned)
			{
				spawned = true;
				CarSpawner.instance.ChangeCamera2(0);
				PhotonNetwork.RemoveRPCs(CarSpawner.instance.clone.GetComponent<PhotonView>());
				PhotonNetwork.Destroy(CarSpawner.instance.clone);
				JunkQuest.instance.SpawnCarBox();
			}
			if (timer > 4.5f)
			{
				fatality.SetActive(false);
				gameObject.SetActive(false);
			}
		}
	}
}
