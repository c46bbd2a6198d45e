/*
 * The master client sends its crane animation time every 5 seconds, starting after 1 second; other
 * clients jump to that time when theirs has drifted.
 */
using UnityEngine;

[RequireComponent(typeof(PhotonView))]
public class Crane : Photon.MonoBehaviour
{
	private Animator _animator;

	private void Awake()
	{
		_animator = GetComponent<Animator>();
	}

	private void Start()
	{
		InvokeRepeating("SendData", 1f, 5f);
	}

	private void SendData()
	{
		if (PhotonNetwork.isMasterClient)
		{
			photonView.RPC("SetAnimation", PhotonTargets.Others, _animator.GetCurrentAnimatorStateInfo(0).normalizedTime);
		}
	}

	[PunRPC]
	public void SetAnimation(float x)
	{
		float ratio = _animator.GetCurrentAnimatorStateInfo(0).normalizedTime / x;
		// Example: a local time of 0.52 against a sent 0.5 gives a ratio of 1.04, which is outside
		// the 1% band, so playback snaps to 0.5.
		if (ratio > 1.01f || ratio < 0.99f)
		{
			_animator.Play("Crane", 0, x);
		}
	}
}
