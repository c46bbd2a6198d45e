/*
 * Emits collisionEmitCount particles (30 by default) from this object's particle system whenever
 * something collides with it.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class MapleTreeBehaviour : MonoBehaviour
{
	private ParticleSystem particleSystem;

	[SerializeField]
	private int collisionEmitCount = 30;

	private void Start()
	{
		particleSystem = GetComponent<ParticleSystem>();
	}

	private void OnCollisionEnter(Collision collision)
	{
		particleSystem.Emit(collisionEmitCount);
	}
}
