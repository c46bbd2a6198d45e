using UnityEngine;

public class PlayerLine : MonoBehaviour
{
	public Transform pivot;
	public Transform line;
	public GameObject wanted;

	public int hp;
	public float timeBandit;
	public float timeCop;

	public void Show()
	{
		// Carnage shows hp out of 100; cops and bandits show the 10 s speeding or chase progress.
		float fill = (int)PhotonNetwork.room.customProperties["mode"] == 7 ? hp / 100f : (timeBandit > timeCop ? timeBandit : timeCop) / 10f;
		line.localScale = new Vector3(Mathf.Clamp01(fill), 1, 1);
	}
}
