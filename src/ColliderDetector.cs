/*
 * Reacts to trigger contacts between car bodies according to the room's mode property. When this
 * locally owned body enters another body, modes 2 and 8 let the local player claim the crown from
 * the touched car's owner. Modes 3 and 9 let the bomb holder pass the bomb to the touched car's
 * owner and sync its time. Every enter, stay and exit also feeds Chase for mode 5.
 */
using UnityEngine;

public class ColliderDetector : MonoBehaviour
{
    public bool collided;
    public PhotonView photonView;

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "carBody" && other.GetComponent<ColliderDetector>() && photonView.isMine)
        {
            if ((int)PhotonNetwork.room.customProperties["mode"] == 2 || (int)PhotonNetwork.room.customProperties["mode"] == 8)
            {
                if (CrownView.instance.ownerCar != null && other.GetComponentInParent<LerpCar>().photonView.ownerId == CrownView.instance.ownerCar.photonView.ownerId && GetComponentInParent<LerpCar>().timeWaitCrown <= 0)
                {
                    CrownView.instance.photonView.RPC("SetNewOwner", PhotonTargets.All, PhotonNetwork.player, PhotonNetwork.time);
                }
            }
            else if ((int)PhotonNetwork.room.customProperties["mode"] == 3 || (int)PhotonNetwork.room.customProperties["mode"] == 9)
            {
                if (BombView.instance.ownerCar != null && PhotonNetwork.player.ID == BombView.instance.ownerCar.photonView.ownerId && other.GetComponentInParent<LerpCar>().timeWaitCrown <= 0)
                {
                    BombView.instance.photonView.RPC("SetNewOwner", PhotonTargets.All, other.GetComponentInParent<LerpCar>().photonView.owner, PhotonNetwork.time);
                    photonView.RPC("SyncTime", PhotonTargets.Others, (float)GetComponentInParent<LerpCar>().timeWithCrown);
                }
            }

        }
        // Runs for every trigger, outside the tag and ownership checks, so each client tallies
        // chase contact.
        Chase(other, 1);
    }

    private void OnTriggerStay(Collider other)
    {
        Chase(other, 0);
    }

    private void OnTriggerExit(Collider other)
    {
        Chase(other, -1);
    }

    // Mode 5: a cop car's triggerChase on this bandit's body, counted on every client by the bandit's player.
    void Chase(Collider other, int contact)
    {
        LerpCar cop = other.GetComponentInParent<LerpCar>(), bandit = GetComponentInParent<LerpCar>();
        if (cop == null || other != cop.triggerChase || !cop.isCop || bandit.isCop || (int)PhotonNetwork.room.customProperties["mode"] != 5)
            return;
        FreeplayView.CollidedCar c = FreeplayView.instance.collidedCars.Find(x => x.player == bandit.photonView.owner);
        // A first entry only creates the record and returns before collided changes; a stay or
        // exit with no record is ignored.
        if (c == null)
        {
            if (contact > 0)
                FreeplayView.instance.collidedCars.Add(new FreeplayView.CollidedCar(bandit.photonView.owner));
            return;
        }
        // Enter adds 1, exit subtracts 1 and stay adds 0, so collided follows how many chase
        // triggers currently overlap.
        c.collided += contact;
        if (contact == 0)
        {
            c.timeAll += Time.deltaTime;
            if (cop.photonView.isMine)
                c.timeMy += Time.deltaTime;
        }
    }
}
