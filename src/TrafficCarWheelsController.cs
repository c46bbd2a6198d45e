/*
 * Spins wheel transforms to match how far the object moved since the last frame, with no physics
 * wheels. Start computes the circumference from wheelRadius and records the position. Each Update
 * measures the distance moved and turns every wheel by that fraction of a revolution.
 */
using UnityEngine;
using System.Collections;		// Required for access to collection classes

public class TrafficCarWheelsController : MonoBehaviour {

    [SerializeField]
    private Transform[] wheelTransforms;


	[SerializeField]
	private float wheelRadius  = 0.5f;

	private float wheelsCircumference = 1.0f;


	private Vector3 lastPosition;

#region Monobehaviour CallBacks

	// Use this for initialization
	void Start () {
		Init();
	}
	
	// Update is called once per frame
	void Update () {

		RotateWheels(CalculateVelosity());
	}

	void OnDrawGizmosSelected() {
		DrawWheelsGizmos();
	}

#endregion


#region Methods

	private void Init()
	{
		wheelsCircumference = 2.0f * Mathf.PI * wheelRadius;
		
		lastPosition = transform.position;
	}

	private float CalculateVelosity()
	{
		float velosity = (lastPosition - transform.position).magnitude ;

		lastPosition = transform.position;

		return velosity;
	}

	private void RotateWheels(float velosity)
	{
		for (int i = 0; i < wheelTransforms.Length; i++)
		{
			// Degrees = distance / circumference * 360. With radius 0.5 the circumference is about
			// 3.14, so moving 1.57 units turns each wheel 180 degrees about its local x axis,
			// whichever way the car moved.
			wheelTransforms[i].Rotate(Vector3.right, velosity / wheelsCircumference * 360.0f, Space.Self);
		}
	}

	private void DrawWheelsGizmos()
	{
		for (int i = 0; i < wheelTransforms.Length; i++)
		{
			Gizmos.DrawWireSphere(wheelTransforms[i].position, wheelRadius);
		}
	}

#endregion

}
