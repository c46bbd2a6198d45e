using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class Chassis : MonoBehaviour
{
    Rigidbody rigid;
    public ObscuredFloat chassisVerticalLean = -0.21542f;
    public ObscuredFloat chassisHorizontalLean = 2.94312f;
    public ObscuredFloat verticalLimit = 2f;
    public ObscuredFloat horizontalLimit = 5f;
    float horizontalLean;
    float verticalLean;
    float vel;
    // Use this for initialization
    void Start()
    {
        rigid = GetComponentInParent<Rigidbody>();
    }

    // Update is called once per frame
    void Update()
    {
        LegacyChassis();
    }

    void FixedUpdate()
    {

    }

    void LegacyChassis()
    {
        // A frame in which no time passes (time scale 0) gives no acceleration to lean by.
        if (Time.deltaTime == 0f)
        {
            return;
        }
        var localAngularVelocity = rigid.transform.InverseTransformDirection(rigid.angularVelocity);
        var forwardSpeed = rigid.transform.InverseTransformDirection(rigid.velocity).z;

        // Forward acceleration is estimated from the change in local forward speed since the last
        // applied frame, then eased and clamped.
        verticalLean = Mathf.Clamp(Mathf.Lerp(verticalLean, ((forwardSpeed - vel) / Time.deltaTime) * chassisVerticalLean, Time.deltaTime * 3f), -verticalLimit, verticalLimit);
        horizontalLean = Mathf.Clamp(Mathf.Lerp(horizontalLean, localAngularVelocity.y * chassisHorizontalLean, Time.deltaTime * 5f), -horizontalLimit, horizontalLimit);
        // On a NaN, infinite or near-zero lean the rotation is left as it is; vel is still
        // updated, so the next frame's acceleration spans one frame.
        if (float.IsNaN(verticalLean) || float.IsNaN(horizontalLean) || float.IsInfinity(verticalLean) || float.IsInfinity(horizontalLean) || Mathf.Approximately(verticalLean, 0f) || Mathf.Approximately(horizontalLean, 0f))
        {
            vel = forwardSpeed;
            return;
        }
        Quaternion newRotation = Quaternion.Euler(verticalLean, this.transform.localRotation.eulerAngles.y, horizontalLean);
        transform.localRotation = newRotation;
        vel = forwardSpeed;
    }
}
