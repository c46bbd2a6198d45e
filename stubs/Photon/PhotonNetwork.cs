// Stand-in for Photon PUN (PhotonNetwork): the client's static API, on the in-process server (PhotonServer).
using UnityEngine;

public static class PhotonNetwork
{
    static bool online;
    static bool offline;
    static bool queueRunning = true;
    static bool disconnecting;

    public static Room room { get; private set; }
    public static PhotonPlayer player { get; private set; } = new PhotonPlayer(-1, true, "");
    public static ClientState connectionStateDetailed { get; private set; }
    public static readonly NetworkingPeer networkingPeer = new NetworkingPeer();

    public static bool connected { get { return online || offline; } }

    public static bool inRoom { get { return room != null; } }

    public static bool isMasterClient { get { return offline || (room != null && room.masterClient == player); } }

    public static PhotonPlayer[] playerList { get { return room == null ? new PhotonPlayer[0] : room.players.ToArray(); } }

    /// <summary>
    /// Local game time, not PUN's synchronized server time.
    /// </summary>
    public static double time { get { return Time.time; } }

    public static bool offlineMode
    {
        get { return offline; }
        set
        {
            if (value == offline)
                return;
            if (online)
            {
                Debug.LogError("Disconnect before switching offline mode.");
                return;
            }
            LeaveLocally();
            offline = value;
            // Switching on only sets the state. PUN also sends OnConnectedToMaster when offline
            // mode starts.
            connectionStateDetailed = value ? ClientState.ConnectedToMaster : ClientState.PeerCreated;
        }
    }

    public static bool isMessageQueueRunning
    {
        get { return queueRunning; }
        set
        {
            queueRunning = value;
            PhotonServer.Flush();
        }
    }

    public static int GetPing()
    {
        // Returns whatever the host put in PhotonServer.Ping, not a measured round trip.
        return PhotonServer.Ping;
    }

    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (connected)
            return false;
        // Connects and joins the lobby at once, sending OnJoinedLobby before returning, where PUN
        // does this asynchronously. gameVersion is not used.
        online = true;
        connectionStateDetailed = ClientState.JoinedLobby;
        PhotonServer.Broadcast("OnJoinedLobby");
        return true;
    }

    // Nobody else can have opened a room on the in-process server, so this always creates it.
    public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (!connected || room != null)
        {
            Debug.LogError("JoinOrCreateRoom needs a connection and no room.");
            return false;
        }
        // The room exists at once, and OnCreatedRoom and OnJoinedRoom are sent before returning
        // rather than after a server reply.
        room = new Room(string.IsNullOrEmpty(roomName) ? System.Guid.NewGuid().ToString() : roomName, roomOptions ?? new RoomOptions());
        player.ID = ++room.lastActorNr;
        room.players.Add(player);
        room.masterClient = player;
        connectionStateDetailed = ClientState.Joined;
        PhotonServer.Broadcast("OnCreatedRoom");
        PhotonServer.Broadcast("OnJoinedRoom");
        return true;
    }

    public static bool LeaveRoom(bool becomeInactive = true)
    {
        if (room == null)
            return false;
        LeaveLocally();
        connectionStateDetailed = offline ? ClientState.ConnectedToMaster : ClientState.JoinedLobby;
        PhotonServer.Broadcast("OnLeftRoom");
        return true;
    }

    // As in PUN, the disconnect completes in the next service call: the next frame, before any Update.
    public static void Disconnect()
    {
        disconnecting = connected;
    }

    internal static void Service()
    {
        if (!disconnecting)
            return;
        disconnecting = false;
        LeaveRoom();
        online = false;
        offline = false;
        connectionStateDetailed = ClientState.PeerCreated;
        PhotonServer.Broadcast("OnDisconnectedFromPhoton");
    }

    static void LeaveLocally()
    {
        if (room == null)
            return;
        PhotonServer.LeftRoom();
        room = null;
        player.ID = -1;
    }

    public static bool SetMasterClient(PhotonPlayer masterClientPlayer)
    {
        if (!isMasterClient || room == null || !room.players.Contains(masterClientPlayer))
            return false;
        // Switched at once, with no server round trip.
        room.masterClient = masterClientPlayer;
        PhotonServer.Broadcast("OnMasterClientSwitched", masterClientPlayer);
        return true;
    }

    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
    {
        if (room == null)
        {
            Debug.LogError("PhotonNetwork.Instantiate of \"" + prefabName + "\" needs a joined room.");
            return null;
        }
        // The group argument plays no part here.
        return PhotonServer.Spawn(player, prefabName, position, rotation);
    }

    public static void Destroy(GameObject targetGo)
    {
        if (targetGo == null)
            return;
        PhotonView view = targetGo.GetComponent<PhotonView>();
        if (view != null && !view.isMine && !isMasterClient)
        {
            Debug.LogError("Destroy of " + targetGo.name + ": only its owner or the master client may destroy it.");
            return;
        }
        PhotonServer.DestroyNetworked(targetGo);
    }

    public static void DestroyPlayerObjects(PhotonPlayer targetPlayer)
    {
        if (!isMasterClient && !targetPlayer.isLocal)
        {
            Debug.LogError("DestroyPlayerObjects: only the master client may destroy other players' objects.");
            return;
        }
        PhotonServer.DestroyCreatedBy(targetPlayer.ID);
    }

    public static void RemoveRPCs(PhotonView targetPhotonView)
    {
        if (!isMasterClient && !targetPhotonView.isMine)
        {
            Debug.LogError("RemoveRPCs: only the owner or the master client may remove a view's RPCs.");
            return;
        }
        PhotonServer.BufferedRpcs.RemoveAll(r => r.View == targetPhotonView);
    }

    // The buffered RPCs kept here are all the local player's; another player's are not held.
    public static void RemoveRPCs(PhotonPlayer targetPlayer)
    {
        if (!isMasterClient && !targetPlayer.isLocal)
        {
            Debug.LogError("RemoveRPCs: only the master client may remove other players' RPCs.");
            return;
        }
        if (targetPlayer.isLocal)
            PhotonServer.BufferedRpcs.Clear();
    }

    internal static void Reset()
    {
        online = false;
        offline = false;
        queueRunning = true;
        disconnecting = false;
        room = null;
        player = new PhotonPlayer(-1, true, "");
        connectionStateDetailed = ClientState.PeerCreated;
        networkingPeer.lastReceive = 0;
    }
}
