/*
 * Gives ownership of this networked object to whoever owns the nearest registered car, with a
 * cooldown between handovers. Each frame Update finds the closest car in listCars. If the local
 * player owns that car but not this view, it takes ownership and sends a buffered OwnerChanged
 * RPC, which zeroes the timer and blocks changes until delay passes.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(PhotonView))]
public class ChangeOwner : Photon.MonoBehaviour
{
    [HideInInspector]
    public List<LerpCar> listCars;
    float timer;
    public float delay;
    bool allowToChange = true;

    void Update()
    {
        // listCars must hold at least one car, or this index throws.
        LerpCar nearestCar = listCars[0];

        float nearestDist = Vector3.Distance(nearestCar.transform.position, transform.position);

        foreach (LerpCar car in listCars)
        {
            float dist = Vector3.Distance(car.transform.position, transform.position);

            if (dist < nearestDist)
            {
                nearestDist = dist;
                nearestCar = car;
            }
        }

        int newOwner = nearestCar.GetComponent<PhotonView>().owner.ID;

        if (allowToChange && PhotonNetwork.player.ID == newOwner && !photonView.isMine)
        {
            photonView.TransferOwnership(newOwner);
            photonView.RPC("OwnerChanged", PhotonTargets.AllBuffered);
        }

        timer += Time.deltaTime;

        if (timer >= delay)
        {
            allowToChange = true;
        }
    }

    [PunRPC]
    void OwnerChanged()
    {
        timer = 0;
        allowToChange = false;
    }

    public void AddToListCars(LerpCar lerp)
    {
        listCars.Add(lerp);
    }
}
