/*
 * Syncs a networked rigidbody over Photon. On each serialize tick the owner writes local position,
 * Euler rotation, velocity and angular velocity. Other clients read the four values in that same
 * order and apply them directly, with no interpolation.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(PhotonView))]
public class CarBoxView : Photon.MonoBehaviour
{
	private Rigidbody carRigidbody;

	private double lastTimestamp;

	private Vector3 pos;

	private Vector3 rot;

	private Vector3 vel;

	private Vector3 angVel;

	private void Awake()
	{
		carRigidbody = GetComponent<Rigidbody>();
	}

	public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if (stream.isWriting)
		{
			pos = transform.localPosition;
			rot = transform.localRotation.eulerAngles;
			vel = carRigidbody.velocity;
			angVel = carRigidbody.angularVelocity;
			stream.Serialize(ref pos);
			stream.Serialize(ref rot);
			stream.Serialize(ref vel);
			stream.Serialize(ref angVel);
			return;
		}
		// A repeated timestamp means this update was already applied, so it is skipped.
		if (lastTimestamp == info.timestamp)
		{
			return;
		}
		lastTimestamp = info.timestamp;
		pos = Vector3.zero;
		rot = Vector3.zero;
		vel = Vector3.zero;
		angVel = Vector3.zero;
		stream.Serialize(ref pos);
		stream.Serialize(ref rot);
		stream.Serialize(ref vel);
		stream.Serialize(ref angVel);
		carRigidbody.velocity = vel;
		carRigidbody.angularVelocity = angVel;
		// Rotation and position are applied only when every rotation component is finite;
		// velocities are set either way.
		if (!float.IsNaN(rot.x) && !float.IsNaN(rot.y) && !float.IsNaN(rot.z) && !float.IsInfinity(rot.x) && !float.IsInfinity(rot.y) && !float.IsInfinity(rot.z))
		{
			try
			{
				transform.localRotation = Quaternion.Euler(rot);
			}
			catch (Exception)
			{
			}
			if (pos == pos)
			{
				transform.localPosition = pos;
			}
		}
	}
}
