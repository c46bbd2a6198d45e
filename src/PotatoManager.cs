/*
 * Keeps the spawned state of child Potato objects in step across Photon clients. A non-master
 * client asks the master once on start. The master packs which potatoes are spawned into a bitmask
 * and sends it back to only that sender. It also tells that sender whether NightQuest's tron has
 * already spawned.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(PhotonView))]
public class PotatoManager : Photon.MonoBehaviour
{
    public static PotatoManager instance;

    public List<Potato> potatos;

    public GameObject marker;

    void Awake(){
        instance = this;
    }

	// Use this for initialization
	void Start () {
        this.potatos = new List<Potato>(GetComponentsInChildren<Potato>());
        if (!PhotonNetwork.isMasterClient)
            photonView.RPC("AskForPotato", PhotonTargets.MasterClient);
	}

    [PunRPC]
    public void AskForPotato(PhotonMessageInfo info){
        // Bit j is set when potato j is spawned; for example, potatoes 0 and 2 spawned gives 1 + 4
        // = 5.
        long sumOfPot = 0;
        for (int j = 0; j < potatos.Count; j++)
        {
            if (potatos[j].spawned)
                sumOfPot += (long)Mathf.Pow(2, j);
        }
        photonView.RPC("SpawnPotato", info.sender, sumOfPot);
        if (NightQuest.instance.tronSpawned)
        {
            photonView.RPC("TronSpawned", info.sender);
        }
    }

    [PunRPC]
    public void SpawnPotato(long p){
        // Decodes from the highest bit down. For 5 with three potatoes, i=2 subtracts 4, i=1 fails
        // and calls StartResp, and i=0 subtracts 1.
        for(int i = potatos.Count - 1; i >= 0; i--)
        {
            if(p - (long)Mathf.Pow(2, i) >= 0)
            {
                potatos[i].spawned = true;
                p -= (long)Mathf.Pow(2, i);
            }
            else
            {
                potatos[i].StartResp();
            }
        }
    }

    [PunRPC]
    public void TronSpawned(){
        NightQuest.instance.tronSpawned = true;
        NightQuest.instance.TurnOnKiosks();
    }
}
