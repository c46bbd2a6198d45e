using UnityEngine;

public class Fence : MonoBehaviour
{
	private void Awake()
	{
		Rigidbody[] componentsInChildren = GetComponentsInChildren<Rigidbody>();
		foreach (Rigidbody rigidbody in componentsInChildren)
		{
			// Puts the fence pieces to sleep at load, so they stay still until something hits
			// them.
			rigidbody.Sleep();
		}
	}
}
