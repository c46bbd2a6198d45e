using UnityEngine;

public class NightArenaTrainDisabler : MonoBehaviour
{
	public AudioSource[] stuk;

	private Rigidbody _rigidbody;

	private float p;

	private float v;

	private void Start()
	{
		_rigidbody = GetComponent<Rigidbody>();
		// Outside mode 4 the train is turned off, so its sounds never play.
		if ((int)PhotonNetwork.room.customProperties["mode"] != 4)
		{
			gameObject.SetActive(value: false);
		}
	}

	private void FixedUpdate()
	{
		// Pitch follows speed over 25 and is clamped to 0.6 to 1.5; volume reaches full at 20 m/s.
		p = _rigidbody.velocity.magnitude / 25f;
		v = _rigidbody.velocity.magnitude / 20f;
		for (int i = 0; i < stuk.Length; i++)
		{
			stuk[i].pitch = Mathf.Clamp(p, 0.6f, 1.5f);
			stuk[i].volume = Mathf.Clamp01(v);
		}
	}
}
