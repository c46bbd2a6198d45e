/*
 * About fifteen times a second it measures the distance to the car camera, disables the light
 * beyond 100 units, sets intensity to the starting intensity times 50 over that distance, capped
 * at the starting value, and zeroes it if a raycast toward the camera hits something.
 */
using UnityEngine;

public class LightIntensity : MonoBehaviour
{

	Light _light;

	float maxIntensity;
	int layerMask;

	int refreshRate = 15;
	float refreshTimer = 0.0f;

	Transform camPos;
	float distanceTocam;
	float finalFlareBrightness;

	// Use this for initialization
	void Start()
	{
		_light = GetComponent<Light>();
		maxIntensity = _light.intensity;
		camPos = CarCameras.instance.transform;
		layerMask = ~(1 << 8 | 1 << 17 | 1 << 18);
	}

	// Update is called once per frame
	void Update()
	{

		if (refreshTimer > (1.0f / refreshRate))
		{
			refreshTimer = 0.0f;

			distanceTocam = Vector3.Distance(transform.position, camPos.position);

			if (distanceTocam > 100.0f)
			{
				_light.enabled = false;
			}
			else
			{
				_light.enabled = true;
			}
			// At 100 units this gives half intensity; at 50 or closer it clamps to full.
			finalFlareBrightness = Mathf.Clamp(maxIntensity * (50 / distanceTocam), 0.0f, maxIntensity);

			if (Physics.Raycast(transform.position, camPos.position - transform.position, distanceTocam * 0.95f, layerMask, QueryTriggerInteraction.Ignore))
			{
				finalFlareBrightness = 0.0f;
			}

			_light.intensity = finalFlareBrightness;
		}

		refreshTimer += Time.deltaTime;

	}

}
