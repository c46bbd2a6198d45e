/*
 * Puts every child rigidbody to sleep on awake, so the fence pieces stay still until something
 * disturbs them.
 */
using UnityEngine;

public class Fence : MonoBehaviour
{
	private void Awake()
	{
		foreach (Rigidbody piece in GetComponentsInChildren<Rigidbody>())
		{
			piece.Sleep();
		}
	}
}
