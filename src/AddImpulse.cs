/*
 * Pushes this object along the velocity of a "Car"-tagged object that collides with it.
 */
using UnityEngine;

public class AddImpulse : MonoBehaviour
{
    public int horizontalImpulse;
    public int verticalImpulse;

    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.tag == "Car")
        {
            Vector3 hitDir1 = collision.gameObject.GetComponent<Rigidbody>().velocity;

            // A velocity of (2, 1, 0) with impulses 10 and 5 gives a force of (20, 5, 0).
            Vector3 forceDir1 = new Vector3(hitDir1.x * horizontalImpulse, hitDir1.y * verticalImpulse, hitDir1.z * horizontalImpulse);


            gameObject.GetComponent<Rigidbody>().AddForce(forceDir1, ForceMode.Impulse);
        }
    }
}
