// Stand-in for Photon PUN (PhotonView): a networked object's identity, owner and RPCs, on the in-process server.
using UnityEngine;

public class PhotonView : Photon.MonoBehaviour
{
    public int viewID;
    internal PhotonPlayer ownerPlayer;

    public PhotonPlayer owner { get { return ownerPlayer; } }

    public int ownerId { get { return ownerPlayer == null ? 0 : ownerPlayer.ID; } }

    public bool isSceneView { get { return viewID / 1000 == 0; } }

    bool isOwnerActive
    {
        get { return ownerPlayer != null && PhotonNetwork.room != null && PhotonNetwork.room.players.Contains(ownerPlayer); }
    }

    public bool isMine
    {
        get { return (ownerPlayer != null && ownerPlayer == PhotonNetwork.player) || (!isOwnerActive && PhotonNetwork.isMasterClient); }
    }

    public void TransferOwnership(int newOwnerId)
    {
        ownerPlayer = PhotonPlayer.Find(newOwnerId);
    }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        if (!PhotonNetwork.inRoom)
        {
            Debug.LogError("RPC \"" + methodName + "\" needs a joined room.");
            return;
        }
        parameters = parameters ?? new object[0];
        bool local = target != PhotonTargets.Others && (target != PhotonTargets.MasterClient || PhotonNetwork.isMasterClient);
        if (!PhotonNetwork.offlineMode && (target != PhotonTargets.MasterClient || !PhotonNetwork.isMasterClient))
            PhotonServer.Send(new SentRpc(methodName, target, null, parameters, this), target == PhotonTargets.AllBuffered);
        if (local)
            PhotonServer.ExecuteRpc(this, methodName, parameters, PhotonNetwork.player);
    }

    public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
    {
        if (!PhotonNetwork.inRoom || targetPlayer == null)
        {
            Debug.LogError("RPC \"" + methodName + "\" needs a joined room and a target player.");
            return;
        }
        parameters = parameters ?? new object[0];
        if (targetPlayer.isLocal)
            PhotonServer.ExecuteRpc(this, methodName, parameters, PhotonNetwork.player);
        else if (!PhotonNetwork.offlineMode)
            PhotonServer.Send(new SentRpc(methodName, null, targetPlayer, parameters, this), false);
    }
}
