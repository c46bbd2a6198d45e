/*
 * Disables itself outside room mode 4; otherwise it scales its audio sources with the rigidbody's
 * speed on each physics step.
 */
using UnityEngine;

public class NightArenaTrainDisabler : MonoBehaviour
{
	public AudioSource[] stuk;

	private Rigidbody _rigidbody;

	private float pitch;

	private float volume;

	private void Start()
	{
		_rigidbody = GetComponent<Rigidbody>();
		if ((int)PhotonNetwork.room.customProperties["mode"] != 4)
		{
			gameObject.SetActive(false);
		}
	}

	private void FixedUpdate()
	{
		// Example: at speed 20 the pitch is 0.8 and the volume is 1; pitch is clamped to the range
		// 0.6 to 1.5.
		pitch = _rigidbody.velocity.magnitude / 25f;
		volume = _rigidbody.velocity.magnitude / 20f;
		for (int i = 0; i < stuk.Length; i++)
		{
			stuk[i].pitch = Mathf.Clamp(pitch, 0.6f, 1.5f);
			stuk[i].volume = Mathf.Clamp01(volume);
		}
	}
}
