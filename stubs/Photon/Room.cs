// Stand-in for PUN 1's Room, RoomOptions and TypedLobby: a room by name with its players, master client and properties.
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;

public class Room
{
    readonly Dictionary<int, PhotonPlayer> players = new Dictionary<int, PhotonPlayer>();
    int lastActor;

    internal Room(string name, RoomOptions options)
    {
        Name = name;
        MaxPlayers = options.MaxPlayers;
    }

    public string Name { get; }
    public byte MaxPlayers { get; }
    public int PlayerCount => players.Count;
    /// <summary>Actor number of the master client: the player longest in the room.</summary>
    public int MasterClientId => players.Count == 0 ? 0 : players.Keys.Min();
    public Hashtable CustomProperties { get; } = new Hashtable();

    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        foreach (var kv in propertiesToSet)
        {
            if (kv.Value == null) CustomProperties.Remove(kv.Key);
            else CustomProperties[kv.Key] = kv.Value;
        }
    }

    internal int NextActorNumber() => ++lastActor;
    internal void Add(PhotonPlayer p) => players[p.ID] = p;
    internal void Remove(PhotonPlayer p) => players.Remove(p.ID);
    internal PhotonPlayer[] PlayerList() => players.Values.OrderBy(p => p.ID).ToArray();
}

public class RoomOptions
{
    public byte MaxPlayers;
    public bool PublishUserId;
}

public class TypedLobby
{
    public static readonly TypedLobby Default = new TypedLobby();
}
