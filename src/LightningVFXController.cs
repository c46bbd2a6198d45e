/*
 * Plays lightning effects. When the local player's car body enters the trigger, a wind zone pulls
 * particles toward the car for 2 seconds. Halfway through, the car-lightning particle system is
 * moved onto the car's mesh, and it stays there for effectTime seconds. The effect then stops and
 * the night-quest kiosks are turned off. NightQuest.isCarLightnings is set while the effect runs
 * and is cleared by StopCarLightnings.
 */
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class LightningVFXController : MonoBehaviour
{
	public static LightningVFXController instance;

	[SerializeField]
	private ParticleSystem carLightningsParticleSystem;

	[SerializeField]
	private ParticleSystem lightningParticleSystem;

	private ParticleSystem.ShapeModule carLightningsShapeModule;

	private Transform originalParent;

	[Space(10f)]
	[SerializeField]
	private WindZone particlesAttractor;

	[SerializeField]
	private AnimationCurve attractorForceCurve;

	/// <summary>
	/// The wind zone's configured strength, read in Init; the attractor ramps from zero up to this
	/// value along attractorForceCurve.
	/// </summary>
	private float maxAttractorForce;

	public AudioSource lightningSound;

	[SerializeField]
	private ObscuredFloat effectTime = 90f;

	private void Awake()
	{
		instance = this;
	}

	private void Start()
	{
		Init();
	}

	private void OnTriggerEnter(Collider other)
	{
		if (other.tag == "carBody" && other.GetComponent<ColliderDetector>() && other.GetComponent<ColliderDetector>().photonView.isMine)
		{
			PhotonView carView = other.GetComponentInParent<PhotonView>();
			// Skipped when the saved selected car is 19 or when this client does not own the car's
			// PhotonView.
			if (ObscuredPrefs.GetInt("selectedCar") != 19 && carView && carView.isMine)
			{
				// The event is reported only when no effect is already running, so re-entering
				// mid-effect does not report it again.
				if (!NightQuest.instance.isCarLightnings)
				{
					Dictionary<string, object> eventParameters = new Dictionary<string, object>();
					eventParameters["NightArena"] = "CarLightning";
					AppMetrica.Instance.ReportEvent("Quest", eventParameters);
				}
				GetComponent<AudioSource>().Play();
				NightQuest.instance.isCarLightnings = true;
				CarSkin carSkin = other.GetComponentInParent<CarSkin>();
				// Stopping first means a re-entry restarts the timing instead of stacking two
				// coroutines.
				StopAllCoroutines();
				// The emitter shape uses the mesh of the first object enabled by the car's active
				// skin.
				StartCoroutine(PlayCarLightnings(carSkin.skins[carSkin.realSelected].objectsToEnable[0].GetComponentInChildren<MeshFilter>(), effectTime));
			}
		}
	}

	private void Init()
	{
		maxAttractorForce = particlesAttractor.windMain;
		particlesAttractor.windMain = 0f;
		originalParent = carLightningsParticleSystem.transform.parent;
		// ShapeModule is a handle to the live system's settings, so setting its mesh later changes
		// the playing particle system.
		carLightningsShapeModule = carLightningsParticleSystem.shape;
		carLightningsParticleSystem.Stop();
	}

	public IEnumerator PlayCarLightnings(MeshFilter carBodyMeshFilter, float effectTime)
	{
		lightningSound.Play();
		float currTime = 0f;
		bool isPlayed = false;
		float attractorEffectTime = 2f;
		while (currTime < attractorEffectTime)
		{
			currTime += Time.deltaTime;
			float forceLerpTime = Mathf.InverseLerp(0f, attractorEffectTime, currTime);
			particlesAttractor.windMain = Mathf.Lerp(0f, maxAttractorForce, attractorForceCurve.Evaluate(forceLerpTime));
			particlesAttractor.transform.position = carBodyMeshFilter.transform.position;
			// Example: with attractorEffectTime at 2, the particles attach on the first frame past
			// 1 second, and isPlayed keeps this to once.
			if (currTime > attractorEffectTime * 0.5f && !isPlayed)
			{
				isPlayed = true;
				carLightningsParticleSystem.transform.parent = carBodyMeshFilter.transform;
				carLightningsParticleSystem.transform.localPosition = Vector3.zero;
				carLightningsParticleSystem.transform.localRotation = Quaternion.identity;
				carLightningsShapeModule.mesh = carBodyMeshFilter.sharedMesh;
				carLightningsParticleSystem.Play();
			}
			yield return null;
		}
		yield return new WaitForSeconds(effectTime);
		StopCarLightnings();
		NightQuest.instance.TurnOffKiosks();
	}

	public void StopCarLightnings()
	{
		lightningSound.Stop();
		NightQuest.instance.isCarLightnings = false;
		// Returns the particle system to its original parent so it no longer follows the car.
		carLightningsParticleSystem.transform.parent = originalParent;
		carLightningsParticleSystem.Stop();
	}

	public void PlayLightning(Vector3 worldPosition)
	{
		lightningParticleSystem.transform.position = worldPosition;
		lightningParticleSystem.Play();
	}
}
