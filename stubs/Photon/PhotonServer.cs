// Stand-in for the Photon game server (Photon Cloud, not rebuilt), in-process: it answers a connect when it is
// reachable, gives the player a user id, and keeps the rooms, in which the local player is alone. Settings:
// reachable or not (BUS_PHOTON=off), the round-trip time in ms (BUS_PHOTON_PING), and DropConnection to lose
// a running connection.
using System;
using System.Collections.Generic;
using System.Globalization;

public static class PhotonServer
{
    /// <summary>Whether a connect reaches the server.</summary>
    public static bool Reachable = Environment.GetEnvironmentVariable("BUS_PHOTON") != "off";

    /// <summary>The round-trip time the client measures, in milliseconds.</summary>
    public static int RoundTripTime = int.TryParse(Environment.GetEnvironmentVariable("BUS_PHOTON_PING"), out int ping) ? ping : 45;

    static readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();
    static int connections;

    /// <summary>A connect: the user id given to the player, or null when the server can't be reached.</summary>
    internal static string Connect(string gameVersion)
    {
        if (!Reachable) return null;
        connections++;
        return "photon-user-" + connections.ToString(CultureInfo.InvariantCulture);
    }

    internal static Room JoinOrCreateRoom(string name, RoomOptions options, PhotonPlayer player, out bool created)
    {
        Room room;
        created = !rooms.TryGetValue(name, out room);
        if (created)
        {
            room = new Room(name, options);
            rooms[name] = room;
        }
        player.ID = room.NextActorNumber();
        room.Add(player);
        return room;
    }

    internal static void Leave(Room room, PhotonPlayer player)
    {
        room.Remove(player);
        if (room.PlayerCount == 0) rooms.Remove(room.Name);
    }

    /// <summary>Loses the running connection (as a server timeout): the client gets OnConnectionFail and OnDisconnectedFromPhoton.</summary>
    public static void DropConnection()
    {
        if (PhotonNetwork.connected) PhotonNetwork.networkingPeer.Disconnect(DisconnectCause.DisconnectByServerTimeout);
    }
}
