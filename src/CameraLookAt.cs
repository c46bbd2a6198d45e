/*
 * Eases camera yaw toward a target at a fixed 10 degree pitch, while keypad keys toggle a timed
 * move and turn; the turn is applied last, so it overrides the look-at.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraLookAt : MonoBehaviour
{
	[Header("Слежение")]
	public Transform target;
	[Header("Наезд")]
	public bool move = false;
	public Transform targetPos;
	private Vector3 startPos;
	/// <summary>
	/// Move progress; never reset, so switching move off and on resumes it.
	/// </summary>
	private float fraction = 0;
	[Header("Поворот")]
	public bool rotate = false;
	public float targetX, targetY, targetZ;
	public float rotationDamping = 3;
	private float turnFraction = 0;
	private Vector3 startRot;

	public float speed = 0.2f;
	public float turnSpeed = 0.3f;
	
	void Start ()
	{
		startPos = transform.position;
		startRot = transform.localRotation.eulerAngles;
	}
	
	void Update ()
	{
		if (Input.GetKey(KeyCode.KeypadPlus))
			move = true;
		if (Input.GetKey(KeyCode.KeypadMinus))
			move = false;
		
		if (Input.GetKey(KeyCode.KeypadMultiply))
			rotate = true;
		if (Input.GetKey(KeyCode.KeypadDivide))
			rotate = false;
		
		if (target != null)
		{
			
			Quaternion	rot = Quaternion.LookRotation(target.position - transform.position);
			
			float targetAngle = rot.eulerAngles.y;
			float currentAngle = transform.rotation.eulerAngles.y;
			// Shifts the current yaw by 360 so the lerp takes the short way: target 350 and
			// current 10 gives current 370, easing down toward 350.
			if (targetAngle - currentAngle > 180) currentAngle += 360;
			else if (currentAngle - targetAngle > 180) currentAngle -= 360;
			
			float angle = Mathf.Lerp(currentAngle, targetAngle, rotationDamping * 2 * Time.deltaTime);
			
			Vector3 v = transform.rotation.eulerAngles;
			v.y = angle;
			v.x = 10;
			
			transform.rotation = Quaternion.Euler(v);
		}
		
		if (move)
		{
			if (targetPos != null && fraction < 1)
			{
				// At speed 0.2 the move takes 5 seconds; Vector3.Lerp clamps a fraction past 1.
				fraction = fraction + Time.deltaTime * speed;
				transform.position = Vector3.Lerp(startPos, targetPos.position, fraction);
			}
		}
		
		if (rotate && turnFraction < 1)
		{
			turnFraction = turnFraction + Time.deltaTime * turnSpeed;
			// Euler angles lerp per component without wrapping, starting from the local rotation
			// captured in Start.
			transform.rotation = Quaternion.Euler(Vector3.Lerp(startRot, new Vector3(targetX, targetY, targetZ), turnFraction));
		}
	}
}
