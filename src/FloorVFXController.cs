/*
 * Drives an expanding floor effect. The renderer stays hidden until EnableEffect is called. That
 * call restarts a coroutine that sets the shader's centre and grows its radius from 0 to 200 at
 * speed units per second, then hides the renderer again.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class FloorVFXController : MonoBehaviour
{
	private MeshRenderer meshRenderer;

	private Material effectMaterial;

	private int _EffectPositionPropertyID;

	private int _EffectRadiusPropertyID;

	private void Start()
	{
		meshRenderer = GetComponent<MeshRenderer>();
		// Reading .material gives this renderer its own material instance, so changes made here
		// affect only this floor.
		effectMaterial = meshRenderer.material;
		_EffectPositionPropertyID = Shader.PropertyToID("_EffectPosition");
		_EffectRadiusPropertyID = Shader.PropertyToID("_EffectRadius");
		meshRenderer.enabled = false;
	}

	public void EnableEffect(Vector3 worldPos, float speed)
	{
		// Stopping first makes a new call restart the ripple rather than run two animations on one
		// material.
		StopAllCoroutines();
		StartCoroutine(EffectAnimation(worldPos, speed));
	}

	private IEnumerator EffectAnimation(Vector3 worldPos, float speed)
	{
		meshRenderer.enabled = true;
		float effectProgress = 0f;
		effectMaterial.SetVector(_EffectPositionPropertyID, worldPos);
		while (effectProgress < 200f)
		{
			effectProgress += Time.deltaTime * speed;
			effectMaterial.SetFloat(_EffectRadiusPropertyID, effectProgress);
			yield return null;
		}
		meshRenderer.enabled = false;
	}
}
