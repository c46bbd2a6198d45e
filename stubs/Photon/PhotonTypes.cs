// Stand-in for Photon PUN: the small types (targets, states, RPC attribute, room, stream, message info, teams and scores, Photon.MonoBehaviour).
using System;
using System.Collections.Generic;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

/// <summary>
/// Only four of PUN's targets exist in this stub; PUN also has OthersBuffered, AllViaServer and
/// AllBufferedViaServer.
/// </summary>
public enum PhotonTargets { All, Others, MasterClient, AllBuffered }

public enum ClientState { PeerCreated, ConnectedToMaster, JoinedLobby, Joined }

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

public class TypedLobby
{
    public static readonly TypedLobby Default = new TypedLobby();
}

public class RoomOptions
{
    public byte MaxPlayers;
    public Hashtable CustomRoomProperties;
}

public class Room
{
    public readonly string name;
    public readonly Hashtable customProperties = new Hashtable();
    public int maxPlayers;
    public bool IsOpen = true;
    public bool IsVisible = true;
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal PhotonPlayer masterClient;
    internal int lastActorNr;

    internal Room(string name, RoomOptions options)
    {
        this.name = name;
        maxPlayers = options.MaxPlayers;
        if (options.CustomRoomProperties != null)
        {
            foreach (var pair in options.CustomRoomProperties)
                customProperties[pair.Key] = pair.Value;
        }
    }

    public int playerCount { get { return players.Count; } }
}

public class NetworkingPeer
{
    internal int lastReceive;

    // The in-process server keeps talking while connected online, unless the host made it silent.
    public int TimestampOfLastSocketReceive
    {
        // In this stub the value is reset to the game clock in milliseconds on each read while
        // online and not silent; in PUN it is the tick count of the last packet the socket
        // actually received.
        get
        {
            if (PhotonNetwork.connected && !PhotonNetwork.offlineMode && !PhotonServer.Silent)
                lastReceive = (int)(Time.time * 1000f);
            return lastReceive;
        }
    }
}

public struct PhotonMessageInfo
{
    public readonly PhotonPlayer sender;
    public readonly double timestamp;
    public readonly PhotonView photonView;

    public PhotonMessageInfo(PhotonPlayer sender, double timestamp, PhotonView view)
    {
        this.sender = sender;
        this.timestamp = timestamp;
        photonView = view;
    }
}

public class PhotonStream
{
    readonly List<object> data;
    int readPos;
    public readonly bool isWriting;

    public PhotonStream(bool write, object[] incomingData)
    {
        isWriting = write;
        data = incomingData == null ? new List<object>() : new List<object>(incomingData);
    }

    public void Serialize<T>(ref T value)
    {
        if (isWriting)
            data.Add(value);
        else if (readPos < data.Count)
        {
            object next = data[readPos++];
            // This stub converts a stored value of another type, so an int read as a float works;
            // PUN casts the stored object directly, which throws on a mismatched type.
            value = next is T ? (T)next : (T)Convert.ChangeType(next, typeof(T));
        }
    }

    public object[] ToArray()
    {
        return data.ToArray();
    }
}

public class PunTeams : MonoBehaviour
{
    public enum Team : byte { none, red, blue }
    public const string TeamPlayerProp = "team";
}

public static class TeamExtensions
{
    public static PunTeams.Team GetTeam(this PhotonPlayer player)
    {
        object team = player.customProperties[PunTeams.TeamPlayerProp];
        return team == null ? PunTeams.Team.none : (PunTeams.Team)(byte)team;
    }

    public static void SetTeam(this PhotonPlayer player, PunTeams.Team team)
    {
        player.SetCustomProperties(new Hashtable { { PunTeams.TeamPlayerProp, (byte)team } });
    }
}

public static class ScoreExtensions
{
    public const string PlayerScoreProp = "score";

    public static int GetScore(this PhotonPlayer player)
    {
        object score = player.customProperties[PlayerScoreProp];
        return score == null ? 0 : (int)score;
    }

    public static void SetScore(this PhotonPlayer player, int score)
    {
        player.SetCustomProperties(new Hashtable { { PlayerScoreProp, score } });
    }
}

namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        public PhotonView photonView { get { return GetComponent<PhotonView>(); } }
    }
}
