/*
 * Calls Catch on the linked SantaView once, when a car body owned by this client enters the
 * trigger.
 */
using UnityEngine;

public class SantaCollider : MonoBehaviour
{
    private bool collided;
    public SantaView santaView;

    private void OnTriggerEnter(Collider other)
    {
        if (!collided && other.tag == "carBody" && other.GetComponent<ColliderDetector>() && other.GetComponent<ColliderDetector>().photonView.isMine)
        {
            // Set before Catch so later contacts are ignored.
            collided = true;
            santaView.Catch();
        }
    }
}
