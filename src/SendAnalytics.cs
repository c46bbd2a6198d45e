/*
 * Reports one Quest analytics event, with name under "Junk", the first time the local player's car
 * body enters this trigger; triggered blocks any repeat.
 */
using System.Collections.Generic;
using UnityEngine;

public class SendAnalytics : MonoBehaviour
{
	public string name;

	private bool triggered;

	private void OnTriggerEnter(Collider other)
	{
		if (!triggered && PhotonNetwork.connected && PhotonNetwork.inRoom && other.tag == "carBody" && other.GetComponentInParent<PhotonView>().isMine)
		{
			triggered = true;
			Dictionary<string, object> eventParameters = new Dictionary<string, object>();
			eventParameters["Junk"] = name;
			AppMetrica.Instance.ReportEvent("Quest", eventParameters);
		}
	}
}
