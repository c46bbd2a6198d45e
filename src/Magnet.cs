/*
 * While active, each physics step pulls every carBody collider in range on the masked layer toward
 * this point with factor divided by the squared distance, and resets CarSpawner's time. Example:
 * at distance 4 the force is 400000 / 16 = 25000.
 */
using UnityEngine;

public class Magnet : MonoBehaviour
{
	public bool active;

	public float radius = 8f;

	public float factor = 400000f;

	private int layerMask;

	private void Start()
	{
		layerMask = 131072;
	}

	private void FixedUpdate()
	{
		if (!active)
		{
			return;
		}
		Collider[] colliders = Physics.OverlapSphere(transform.position, radius, layerMask);
		for (int i = 0; i < colliders.Length; i++)
		{
			if (colliders[i].gameObject.tag == "carBody")
			{
				Vector3 toMagnet = transform.position - colliders[i].transform.position;
				colliders[i].GetComponentInParent<Rigidbody>().AddForce(toMagnet.normalized * factor / toMagnet.sqrMagnitude);
				print(toMagnet.normalized * factor / toMagnet.sqrMagnitude);
				CarSpawner.instance.time = 0f;
			}
		}
	}
}
