/*
 * Places this camera behind a target car every LateUpdate, after the cars have moved. It takes a
 * focus point height units above the target and an orbit rotation from the car's heading plus
 * yawAngle. In LookAtBall mode the orbit faces the ball instead. A Default-layer hit pulls the
 * camera in, then pitch and the fading offset from Shake are added. In TouchPinch mode, touch
 * input first changes yawAngle and distance.
 */
using UnityEngine;

public class CarCameras : MonoBehaviour
{
	public enum Cameras
	{
		SmoothLookAt,
		TouchPinch,
		LookAtBall
	}

	/// <summary>
	/// Set in Awake, so the last CarCameras to wake is the one other scripts reach.
	/// </summary>
	public static CarCameras instance;

	public Cameras mycamera = Cameras.SmoothLookAt;
	public Transform target;

	/// <summary>
	/// Two ranges act on this value: pinching keeps it within distanceMin..distanceMax (6..12 by
	/// default), and LateUpdate clamps the distance it uses to minDistance..maxDistance (2..30).
	/// </summary>
	public float distance = 6f;
	public float distanceMin = 6f;
	public float distanceMax = 12f;
	public float minDistance = 2f;
	public float maxDistance = 30f;
	public float minDistanceOnWall = 2f;
	public float height = 2f;
	public float yawAngle;
	public float pitchAngle;

	Vector3 shake;
	Vector2 lastTouch;
	float lastPinch;

	void Awake()
	{
		instance = this;
		CameraEffect.CameraFX = this;
	}

	public void Shake(Vector3 power)
	{
		shake = power;
	}

	void LateUpdate()
	{
		if (!target)
		{
			return;
		}
		if (mycamera == Cameras.TouchPinch)
		{
			TouchInput();
		}
		float d = Mathf.Clamp(distance, minDistance, maxDistance);
		Vector3 focus = target.position + Vector3.up * height;
		// Behind the target by default; yaw turns around it (180 looks from the front).
		Quaternion around = Quaternion.Euler(0, target.rotation.eulerAngles.y + yawAngle, 0);
		if (mycamera == Cameras.LookAtBall && BallView.instance != null && BallView.instance.ball != null)
		{
			Vector3 toBall = BallView.instance.ball.transform.position - target.position;
			toBall.y = 0;
			// Skips a ball less than 0.1 units away horizontally (0.01 is the squared length),
			// since LookRotation of a near-zero vector has no usable heading; the car's own
			// heading is kept then.
			if (toBall.sqrMagnitude > 0.01f)
			{
				around = Quaternion.LookRotation(toBall);
			}
		}
		// Vector3(0, 0, -1) rotated by the orbit points away from the car, so the camera ends up
		// on the side opposite to where the orbit faces.
		Vector3 back = around * new Vector3(0, 0, -1);
		// A wall between the target and the camera pulls it in.
		if (Physics.Raycast(focus, back, d, 1))
		{
			// Any hit within range drops the distance to at most minDistanceOnWall (2), however
			// far away the wall is; the mask 1 only tests layer 0.
			d = Mathf.Min(d, minDistanceOnWall);
		}
		transform.position = focus + back * d;
		// Aims at the target's pivot rather than the raised focus, so the view tilts down a
		// little; pitchAngle then turns the camera about its own x axis.
		transform.rotation = Quaternion.LookRotation(target.position - transform.position) * Quaternion.Euler(pitchAngle, 0, 0);
		// The shake offset is in camera space, so (1, 0, 0) nudges the view sideways whatever way
		// it faces.
		transform.position += transform.rotation * shake;
		// Lerp clamps its factor to 1, so at 60 fps about a sixth of the shake goes each frame,
		// and any frame longer than 0.1 s clears it at once.
		shake = Vector3.Lerp(shake, Vector3.zero, Time.deltaTime * 10f);
	}

	void TouchInput()
	{
		// One finger orbits, two fingers pinch the distance.
		if (Input.touchCount == 1)
		{
			Touch touch = Input.GetTouch(0);
			// On the first frame of a touch, lastTouch still holds the previous finger's spot, so
			// the yaw is not changed. Afterwards a 50-pixel drag adds 10 degrees.
			if (touch.phase != TouchPhase.Began)
			{
				yawAngle += (touch.position.x - lastTouch.x) * 0.2f;
			}
			lastTouch = touch.position;
		}
		else if (Input.touchCount == 2)
		{
			float pinch = Vector3.Distance(Input.GetTouch(0).position, Input.GetTouch(1).position);
			// Only the second finger's Began phase is checked. Spreading the fingers 100 pixels
			// further apart takes 2 off distance, bringing the camera closer.
			if (Input.GetTouch(1).phase != TouchPhase.Began)
			{
				distance = Mathf.Clamp(distance - (pinch - lastPinch) * 0.02f, distanceMin, distanceMax);
			}
			lastPinch = pinch;
		}
	}
}
