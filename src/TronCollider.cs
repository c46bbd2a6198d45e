/*
 * Registers a kiosk hit with NightQuest when a car owned by this client collides here. This
 * happens only in room mode 4, while car lightnings are on, before the tron spawns, and only if
 * that kiosk index is not already marked.
 */
using UnityEngine;

public class TronCollider : MonoBehaviour
{
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredInt kiosk;

    void OnCollisionEnter(Collision col)
    {
        if (((int)PhotonNetwork.room.customProperties["mode"]) == 4)
        {
            if (!NightQuest.instance.isCarLightnings)
                return;
            if (NightQuest.instance.tronSpawned)
                return;
            if (col.collider.tag.Equals("Car"))
                if (col.collider.GetComponentInParent<PhotonView>() && col.collider.GetComponentInParent<PhotonView>().isMine)
                    if(!NightQuest.instance.kiosk[kiosk])
                        NightQuest.instance.HitKiosk(kiosk);
        }
    }
}
