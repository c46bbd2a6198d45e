/*
 * Plays a sound when the Rigidbody's angular speed exceeds magnitude. It then waits timeOut
 * seconds before it can play again: Update counts the cooldown down and FixedUpdate checks the
 * spin.
 */
using UnityEngine;

public class SwingSound : MonoBehaviour
{
    float time;
    public float timeOut = 5;
    public float magnitude = 0.5f;
    public AudioSource audio;
    Rigidbody _rigidbody;

    void Start()
    {
        time = timeOut;
        if (!audio)
            audio = GetComponent<AudioSource>();
        _rigidbody = GetComponent<Rigidbody>();
    }

    void Update()
    {
        if (timeOut > 0)
            timeOut -= Time.deltaTime;
    }

    void FixedUpdate(){
        if(timeOut <= 0){
            if(_rigidbody.angularVelocity.magnitude > magnitude){
                audio.Play();
                timeOut = time;
            }
        }
    }
}
