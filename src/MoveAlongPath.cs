/*
 * Drives an object along the SplinePath on the same object using a looping, normalised time. Each
 * frame (Transform mode) or physics step (Rigidbody mode), the time becomes a fraction in the
 * path's 0..1 range, optionally reshaped by a curve, and the position and facing are read from the
 * spline at that fraction. Rigidbody mode needs a Rigidbody, makes it kinematic, and falls back to
 * Transform mode when none is present.
 */
using UnityEngine;

[RequireComponent(typeof(SplinePath))]
public class MoveAlongPath : MonoBehaviour {

    public bool useInternalTimer = true;

    public float moveSpeed = 1f;

    public bool  useTimeRemapCurve;
    public AnimationCurve timeRemapCurve;
    public float rotationTimeOffset;

    private SplinePath           splinePath = new SplinePath();
    public  MovementType         movementType;
    private Rigidbody            rigidbody;
    private float                currTime;

    public enum MovementType {
        Transform,
        Rigidbody
    }

    void Start() {
        this.Init();
    }

    void Update() {
        if (this.movementType == MovementType.Transform) {
            this.MoveTransform();
        }
    }

    void FixedUpdate() {
        if (movementType == MovementType.Rigidbody) {
            this.MoveRigidbody();
        }
    }

    /// <summary>
    /// Sets the path time from outside; with useInternalTimer on, the next Update or FixedUpdate
    /// overwrites it with the clock.
    /// </summary>
    public void SetTimeForsed(float time){
        SetCurrentTime(time);
    } 

    private void Init() {
        this.splinePath   = this.GetComponent<SplinePath>();

        // The Rigidbody is made kinematic so MovePosition and MoveRotation drive it instead of
        // physics forces.
        if (movementType == MovementType.Rigidbody) {
            this.rigidbody = this.GetComponent<Rigidbody>();
            if (this.rigidbody) {
                this.rigidbody.isKinematic = true;
            } else {
                this.movementType = MovementType.Transform;
                Debug.LogError("Object doesn't have Rigidbody attach. Fallback to Transform movement type");
            }
        }
    }

    private void SetCurrentTime(float time) {
        // The fraction wraps every 1 / moveSpeed seconds: at time 2.5 and speed 0.5, 1.25 % 1
        // gives 0.25. The remap curve receives that fraction, and its output is used as is.
        this.currTime = useTimeRemapCurve ?
                this.timeRemapCurve.Evaluate(time * this.moveSpeed % 1f)
               : time * this.moveSpeed % 1f;
    }

    private void MoveTransform() {
        if (this.useInternalTimer) {
            this.SetCurrentTime(Time.time);
        }

        this.transform.position = this.splinePath.EvaluateByTime(this.currTime);
        // Facing looks ahead by rotationTimeOffset scaled by speed; this sum is not wrapped, so
        // past the end of the path the spline clamps it to the direction at the end.
        this.transform.rotation = Quaternion.LookRotation(this.splinePath.EvaluateDirectionByTime(this.currTime + this.rotationTimeOffset * this.moveSpeed));
    }

    private void MoveRigidbody() {
        if (this.useInternalTimer) {
            this.SetCurrentTime(Time.fixedTime);
        }

        var currentPos = this.splinePath.EvaluateByTime(this.currTime);
        var currentDir = this.splinePath.EvaluateDirectionByTime(this.currTime + this.rotationTimeOffset * this.moveSpeed);

        // A gap of more than 5 units (squared distance above 25) teleports the body, as when the
        // time wraps from end to start; smaller steps use interpolated kinematic moves.
        if (Vector3.SqrMagnitude(this.rigidbody.position - currentPos) > 5f*5f){
          this.rigidbody.position = currentPos;
          this.rigidbody.rotation = Quaternion.LookRotation(currentDir);
        } else {
          this.rigidbody.MovePosition(currentPos);
          this.rigidbody.MoveRotation(Quaternion.LookRotation(currentDir));
        }
    }
}
