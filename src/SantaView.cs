using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(PhotonView))]
public class SantaView : Photon.MonoBehaviour
{
	public GameObject santa;

	public void Catch()
	{
		photonView.RPC("Caught", PhotonTargets.AllBuffered);
		AppMetrica.Instance.ReportEvent("Quest", new Dictionary<string, object> { { "Santa", "Catch" } });
	}

	[PunRPC]
	void Caught()
	{
		santa.SetActive(false);
	}
}
