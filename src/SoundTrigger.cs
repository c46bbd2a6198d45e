/*
 * Plays or stops an AudioSource when a collider with the given tag enters the trigger. It also
 * plays the sound when a raycast from hornTransform hits layer 17 or 18. Both paths share one
 * cooldown: timeOut counts down in Update and is reset to the starting value kept in time.
 */
using UnityEngine;

public class SoundTrigger : MonoBehaviour
{
    float time;
    public string tag = "carBody";
    public float timeOut = 5;
    public AudioSource audio;
    public bool turnOn = true;
    public Transform hornTransform;
    public float hornDistance = 30;

    void Start()
    {
        time = timeOut;
        if (!audio)
            audio = GetComponent<AudioSource>();
    }

    void Update()
    {
        if (timeOut > 0)
            timeOut -= Time.deltaTime;
    }

    void FixedUpdate(){
        if(timeOut <= 0 && hornTransform){
            if(Physics.Raycast(hornTransform.position, hornTransform.forward, hornDistance, (1<<18)|(1<<17))){
                audio.Play();
                timeOut = time;
            }
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (timeOut <= 0 && other.tag == tag)
            if ((tag == "carBody" && other.GetComponent<ColliderDetector>() && other.GetComponent<ColliderDetector>().photonView.isMine) || tag != "carBody")
            {
                if (turnOn)
                    audio.Play();
                else
                    audio.Stop();
                timeOut = time;
            }
    }
}
