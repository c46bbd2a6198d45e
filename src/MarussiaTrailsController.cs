/*
 * Turns a set of trail renderers on or off each frame, depending on how the car's velocity lines
 * up with this object's forward axis.
 */
using UnityEngine;

public class MarussiaTrailsController : MonoBehaviour
{
    [SerializeField] private TrailRenderer[] trails;
    [SerializeField] private Rigidbody carRigidbody;
    [SerializeField, Range(-1, 1)] private float trailsDisableThreshold;
    private bool currState = true;
    
    private void Update()
    {
        // Scales with speed: 10 m/s straight ahead gives 10.
        float cos = Vector3.Dot(this.transform.forward, carRigidbody.velocity);
        SetTrailsEnabled(cos > trailsDisableThreshold);
    }

    private void SetTrailsEnabled(bool state)
    {
        // Skips redundant toggles; currState starts true, so a first true result changes nothing.
        if(currState == state){
            return;
        }
        currState = state;

        for(int i = 0; i < trails.Length; i++){
            trails[i].enabled = state;
        }
    }
}
