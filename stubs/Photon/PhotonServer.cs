// Stand-in for the Photon server: the in-process room's host-side controls (remote players, their objects and RPCs) and PUN's message dispatch.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public record SentRpc(string Method, PhotonTargets? Target, PhotonPlayer Receiver, object[] Args, PhotonView View);

public static class PhotonServer
{
    const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    public static readonly List<SentRpc> SentRpcs = new List<SentRpc>();
    public static readonly List<SentRpc> BufferedRpcs = new List<SentRpc>();
    public static int Ping;
    public static bool Silent;

    static readonly List<KeyValuePair<GameObject, int>> instantiated = new List<KeyValuePair<GameObject, int>>();
    static readonly Dictionary<int, int> lastViewNr = new Dictionary<int, int>();
    static readonly List<Action> incoming = new List<Action>();

#pragma warning disable CA2255
    [ModuleInitializer]
    internal static void HookEngine()
    {
        EngineHost.Cleared += Reset;
        EngineHost.FrameStarting += PhotonNetwork.Service;
    }
#pragma warning restore CA2255

    public static void Reset()
    {
        SentRpcs.Clear();
        BufferedRpcs.Clear();
        instantiated.Clear();
        lastViewNr.Clear();
        incoming.Clear();
        Ping = 0;
        Silent = false;
        PhotonNetwork.Reset();
        ExitGames.Client.Photon.Chat.ChatClient.ResetServer();
    }

    // A remote player joins; null when the room is closed or full.
    public static PhotonPlayer AddPlayer(string nick, Hashtable props = null)
    {
        Room room = RequireRoom();
        if (!room.IsOpen || (room.maxPlayers > 0 && room.playerCount >= room.maxPlayers))
            return null;
        var newPlayer = new PhotonPlayer(++room.lastActorNr, false, nick);
        if (props != null)
            newPlayer.SetCustomProperties(props);
        Receive(() =>
        {
            room.players.Add(newPlayer);
            Broadcast("OnPhotonPlayerConnected", newPlayer);
        });
        return newPlayer;
    }

    // A remote player leaves; the lowest remaining actor becomes master if it was the master.
    public static void RemovePlayer(PhotonPlayer player)
    {
        Room room = RequireRoom();
        Receive(() =>
        {
            if (!room.players.Remove(player))
                return;
            bool wasMaster = room.masterClient == player;
            if (wasMaster)
            {
                room.masterClient = room.players[0];
                foreach (PhotonPlayer p in room.players)
                    if (p.ID < room.masterClient.ID)
                        room.masterClient = p;
            }
            Broadcast("OnPhotonPlayerDisconnected", player);
            if (wasMaster)
                Broadcast("OnMasterClientSwitched", room.masterClient);
        });
    }

    public static GameObject InstantiateFor(PhotonPlayer owner, string prefab, Vector3 pos, Quaternion rot)
    {
        RequireRoom();
        return Spawn(owner, prefab, pos, rot);
    }

    public static void DeliverRpc(PhotonPlayer from, PhotonView view, string method, params object[] args)
    {
        RequireRoom();
        Receive(() =>
        {
            if (view != null)
                ExecuteRpc(view, method, args ?? new object[0], from, Ping / 2000.0);
        });
    }

    static Room RequireRoom()
    {
        if (PhotonNetwork.room == null)
            throw new InvalidOperationException("The local client is in no room.");
        return PhotonNetwork.room;
    }

    // Incoming network messages wait while PhotonNetwork.isMessageQueueRunning is false.
    static void Receive(Action message)
    {
        incoming.Add(message);
        Flush();
    }

    internal static void Flush()
    {
        while (incoming.Count > 0 && PhotonNetwork.isMessageQueueRunning)
        {
            Action message = incoming[0];
            incoming.RemoveAt(0);
            message();
        }
    }

    internal static void Send(SentRpc rpc, bool buffered)
    {
        SentRpcs.Add(rpc);
        if (buffered)
            BufferedRpcs.Add(rpc);
    }

    internal static GameObject Spawn(PhotonPlayer owner, string prefabName, Vector3 pos, Quaternion rot)
    {
        var prefab = Resources.Load(prefabName) as GameObject;
        if (prefab == null)
        {
            Debug.LogError("PhotonNetwork.Instantiate: no prefab \"" + prefabName + "\" in Resources.");
            return null;
        }
        PhotonView[] views = prefab.GetComponentsInChildren<PhotonView>(true);
        var ids = new int[views.Length];
        var saved = new KeyValuePair<int, PhotonPlayer>[views.Length];
        for (int i = 0; i < views.Length; i++)
        {
            int nr;
            lastViewNr.TryGetValue(owner.ID, out nr);
            lastViewNr[owner.ID] = ++nr;
            ids[i] = owner.ID * 1000 + nr;
            saved[i] = new KeyValuePair<int, PhotonPlayer>(views[i].viewID, views[i].ownerPlayer);
            views[i].viewID = ids[i];
            views[i].ownerPlayer = owner;
        }
        GameObject copy;
        try
        {
            // Unlike PUN, a prefab without a PhotonView is accepted, and no OnPhotonInstantiate
            // message is sent to the new object's behaviours.
            copy = (GameObject)UnityEngine.Object.Instantiate(prefab, pos, rot);
        }
        finally
        {
            for (int i = 0; i < views.Length; i++)
            {
                views[i].viewID = saved[i].Key;
                views[i].ownerPlayer = saved[i].Value;
            }
        }
        PhotonView[] copies = copy.GetComponentsInChildren<PhotonView>(true);
        for (int i = 0; i < copies.Length && i < ids.Length; i++)
        {
            copies[i].viewID = ids[i];
            copies[i].ownerPlayer = owner;
        }
        instantiated.Add(new KeyValuePair<GameObject, int>(copy, owner.ID));
        return copy;
    }

    internal static void DestroyNetworked(GameObject go)
    {
        instantiated.RemoveAll(e => e.Key == go);
        PhotonView[] views = go.GetComponentsInChildren<PhotonView>(true);
        BufferedRpcs.RemoveAll(r => Array.IndexOf(views, r.View) >= 0);
        UnityEngine.Object.Destroy(go);
    }

    internal static void DestroyCreatedBy(int actorNr)
    {
        foreach (var entry in instantiated.ToArray())
            if (entry.Value == actorNr && entry.Key != null)
                DestroyNetworked(entry.Key);
    }

    internal static void LeftRoom()
    {
        foreach (var entry in instantiated.ToArray())
            if (entry.Key != null)
                UnityEngine.Object.Destroy(entry.Key);
        instantiated.Clear();
        BufferedRpcs.Clear();
        incoming.Clear();
    }

    // Runs the [PunRPC] methods of that name on the view's behaviours, adding the message info where the last parameter takes one.
    // A remote player's RPC was sent half the ping ago.
    internal static void ExecuteRpc(PhotonView view, string method, object[] args, PhotonPlayer sender, double delay = 0)
    {
        var info = new PhotonMessageInfo(sender, PhotonNetwork.time - delay, view);
        bool found = false;
        foreach (MonoBehaviour behaviour in view.GetComponents<MonoBehaviour>())
        {
            object[] callArgs = null;
            MethodInfo target = FindMethod(behaviour.GetType(), method, m =>
                m.IsDefined(typeof(PunRPC), true) && (callArgs = Bind(m.GetParameters(), args, info)) != null);
            if (target == null)
                continue;
            found = true;
            Call(behaviour, target, callArgs);
        }
        if (!found)
            Debug.LogError("PhotonView " + view.viewID + " has no [PunRPC] method \"" + method + "\" taking these arguments.");
    }

    static object[] Bind(ParameterInfo[] ps, object[] args, PhotonMessageInfo info)
    {
        int n = args.Length;
        bool withInfo = ps.Length == n + 1 && ps[n].ParameterType == typeof(PhotonMessageInfo);
        if (ps.Length != n && !withInfo)
            return null;
        var result = new object[ps.Length];
        for (int i = 0; i < n; i++)
        {
            Type type = ps[i].ParameterType;
            object arg = args[i];
            if (arg == null ? !type.IsValueType : type.IsInstanceOfType(arg))
                result[i] = arg;
            else if (arg is IConvertible && type.IsPrimitive)
            {
                try { result[i] = Convert.ChangeType(arg, type); }
                catch (OverflowException) { return null; }
                catch (InvalidCastException) { return null; }
            }
            else
                return null;
        }
        if (withInfo)
            result[n] = info;
        return result;
    }

    // Sends a PUN message (OnPhotonPlayerConnected, OnMasterClientSwitched, ...) to every behaviour of the active objects.
    internal static void Broadcast(string message, params object[] args)
    {
        foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(MonoBehaviour)))
        {
            var behaviour = o as MonoBehaviour;
            if (behaviour == null)
                continue;
            MethodInfo target = FindMethod(behaviour.GetType(), message, m =>
                m.GetParameters().Length == 0 || m.GetParameters().Length == args.Length);
            if (target != null)
                Call(behaviour, target, target.GetParameters().Length == 0 ? null : args);
        }
    }

    static MethodInfo FindMethod(Type type, string name, Predicate<MethodInfo> accept)
    {
        for (; type != null && type != typeof(MonoBehaviour); type = type.BaseType)
            foreach (MethodInfo m in type.GetMethods(Members))
                if (m.Name == name && accept(m))
                    return m;
        return null;
    }

    static void Call(MonoBehaviour behaviour, MethodInfo method, object[] args)
    {
        object result;
        try
        {
            result = method.Invoke(behaviour, args);
        }
        catch (TargetInvocationException e)
        {
            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            throw;
        }
        var routine = result as IEnumerator;
        if (routine != null)
            behaviour.StartCoroutine(routine);
    }
}
