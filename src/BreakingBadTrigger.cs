/*
 * Swaps the local player's car for the RV from JunkQuest when its car body enters this trigger in
 * a room whose "mode" property is 4, then hides the trigger.
 */
using UnityEngine;

public class BreakingBadTrigger : MonoBehaviour
{
	private void OnTriggerEnter(Collider other)
	{
		if (PhotonNetwork.connected && PhotonNetwork.inRoom && (int)PhotonNetwork.room.customProperties["mode"] == 4 && other.tag == "carBody" && other.GetComponentInParent<PhotonView>().isMine)
		{
			CarSpawner.instance.ChangeCamera2(0);
			PhotonNetwork.RemoveRPCs(CarSpawner.instance.clone.GetComponent<PhotonView>());
			PhotonNetwork.Destroy(CarSpawner.instance.clone);
			JunkQuest.instance.SpawnBB();
			JunkQuest.instance.bbtrigger.SetActive(false);
		}
	}
}
