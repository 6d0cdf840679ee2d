// Stand-in for Photon Unity Networking (PUN 1) PhotonNetwork: the Photon game server is not rebuilt; PhotonServer
// plays it in-process (connect, one room with the local player only, ping). As in PUN, a call changes the
// client state at once and its callbacks (OnConnectedToMaster, OnJoinedRoom, OnLeftRoom, OnDisconnectedFromPhoton ...)
// come on a later frame from PhotonHandler, sent to every running MonoBehaviour.
using System.Collections.Generic;
using UnityEngine;

public enum ClientState { PeerCreated, ConnectingToMasterserver, ConnectedToMaster, Joining, Joined, Leaving, Disconnecting, Disconnected }

public enum DisconnectCause { ExceptionOnConnect, DisconnectByServerTimeout, DisconnectByClientTimeout, DisconnectByServerLogic }

public static class PhotonNetwork
{
    static readonly NetworkingPeer peer = new NetworkingPeer();

    public static NetworkingPeer networkingPeer => peer;

    /// <summary>True from the answer of the master server until a disconnect, in or out of a room.</summary>
    public static bool connected => peer.State == ClientState.ConnectedToMaster || peer.State == ClientState.Joining
        || peer.State == ClientState.Joined || peer.State == ClientState.Leaving;

    /// <summary>Connected and not in the middle of an operation (joining or leaving).</summary>
    public static bool connectedAndReady => peer.State == ClientState.ConnectedToMaster || peer.State == ClientState.Joined;

    public static bool inRoom => peer.State == ClientState.Joined;

    public static Room room => inRoom ? peer.CurrentRoom : null;

    /// <summary>The local player; its UserId comes from the server at connect.</summary>
    public static PhotonPlayer player => peer.LocalPlayer;

    /// <summary>The players of the current room (the local player alone here), or none outside a room.</summary>
    public static PhotonPlayer[] playerList => inRoom ? peer.CurrentRoom.PlayerList() : new PhotonPlayer[0];

    public static bool isMasterClient => inRoom && peer.CurrentRoom.MasterClientId == peer.LocalPlayer.ID;

    public static bool ConnectUsingSettings(string gameVersion)
    {
        if (peer.State != ClientState.PeerCreated && peer.State != ClientState.Disconnected)
        {
            Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. Current state: " + peer.State);
            return false;
        }
        peer.Connect(gameVersion);
        return true;
    }

    public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
    {
        if (peer.State != ClientState.ConnectedToMaster)
        {
            Debug.LogError("JoinOrCreateRoom failed. Client is not on Master Server or not yet ready to call operations. Wait for callback: OnConnectedToMaster.");
            return false;
        }
        peer.JoinOrCreateRoom(roomName, roomOptions ?? new RoomOptions());
        return true;
    }

    public static bool LeaveRoom()
    {
        if (!inRoom)
        {
            Debug.LogWarning("PhotonNetwork.LeaveRoom() failed. Not in a room.");
            return false;
        }
        peer.LeaveRoom();
        return true;
    }

    public static void Disconnect()
    {
        if (peer.State == ClientState.PeerCreated || peer.State == ClientState.Disconnected || peer.State == ClientState.Disconnecting) return;
        peer.Disconnect(null);
    }

    /// <summary>
    /// Creates a networked object from a Resources prefab, owned by the local player: its PhotonViews get
    /// view ids and the local player as owner, and its behaviours get OnPhotonInstantiate. The object is
    /// destroyed when the client leaves the room, as PUN cleans up on leaving.
    /// </summary>
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group)
    {
        if (!inRoom)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room. Current connectionStateDetailed: " + peer.State);
            return null;
        }
        GameObject prefab = Resources.Load<GameObject>(prefabName);
        if (prefab == null)
        {
            Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder (and not in a subfolder)");
            return null;
        }
        return peer.Instantiate(prefab, position, rotation);
    }
}

/// <summary>The client's connection: its state, the round-trip time and the operations that the server answers on a later frame.</summary>
public class NetworkingPeer
{
    readonly Queue<System.Action> pending = new Queue<System.Action>();
    readonly List<GameObject> instantiated = new List<GameObject>();
    int lastViewId;

    public ClientState State { get; private set; } = ClientState.PeerCreated;
    public PhotonPlayer LocalPlayer { get; private set; } = new PhotonPlayer(true, -1, null);
    internal Room CurrentRoom { get; private set; }

    /// <summary>Round-trip time to the server in milliseconds (the server setting), 0 while not connected.</summary>
    public int RoundTripTime => PhotonNetwork.connected ? PhotonServer.RoundTripTime : 0;

    void Later(System.Action a)
    {
        PhotonHandler.Ensure();
        pending.Enqueue(a);
    }

    /// <summary>Answers the queued operations (PhotonHandler calls this each frame).</summary>
    internal void Service()
    {
        int n = pending.Count;
        for (int i = 0; i < n && pending.Count > 0; i++) pending.Dequeue()();
    }

    static void Callback(string name, params object[] args) => Engine.Broadcast(name, args);

    internal void Connect(string gameVersion)
    {
        State = ClientState.ConnectingToMasterserver;
        Later(() =>
        {
            if (State != ClientState.ConnectingToMasterserver) return;
            string userId = PhotonServer.Connect(gameVersion);
            if (userId == null)
            {
                State = ClientState.Disconnected;
                Callback("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect);
                Callback("OnDisconnectedFromPhoton");
                return;
            }
            LocalPlayer = new PhotonPlayer(true, -1, userId);
            State = ClientState.ConnectedToMaster;
            Callback("OnConnectedToMaster");
        });
    }

    internal void JoinOrCreateRoom(string roomName, RoomOptions options)
    {
        State = ClientState.Joining;
        Later(() =>
        {
            if (State != ClientState.Joining) return;
            bool created;
            Room r = PhotonServer.JoinOrCreateRoom(roomName, options, LocalPlayer, out created);
            CurrentRoom = r;
            State = ClientState.Joined;
            if (created) Callback("OnCreatedRoom");
            Callback("OnJoinedRoom");
        });
    }

    internal void LeaveRoom()
    {
        State = ClientState.Leaving;
        Later(() =>
        {
            if (State != ClientState.Leaving) return;
            LeftRoomCleanup();
            State = ClientState.ConnectedToMaster;
            Callback("OnLeftRoom");
            Callback("OnConnectedToMaster");
        });
    }

    /// <summary>Ends the connection; a cause means it was lost rather than closed by the client.</summary>
    internal void Disconnect(DisconnectCause? cause)
    {
        bool wasInRoom = CurrentRoom != null;
        State = ClientState.Disconnecting;
        Later(() =>
        {
            if (State != ClientState.Disconnecting) return;
            if (wasInRoom) LeftRoomCleanup();
            State = ClientState.Disconnected;
            if (cause.HasValue) Callback("OnConnectionFail", cause.Value);
            if (wasInRoom) Callback("OnLeftRoom");
            Callback("OnDisconnectedFromPhoton");
        });
    }

    /// <summary>Forgets the connection at once (the client is gone): out of the server's room, nothing pending.</summary>
    internal void Drop()
    {
        pending.Clear();
        if (CurrentRoom != null) PhotonServer.Leave(CurrentRoom, LocalPlayer);
        CurrentRoom = null;
        instantiated.Clear();
        State = ClientState.PeerCreated;
        LocalPlayer = new PhotonPlayer(true, -1, null);
    }

    void LeftRoomCleanup()
    {
        if (CurrentRoom != null) PhotonServer.Leave(CurrentRoom, LocalPlayer);
        CurrentRoom = null;
        foreach (GameObject g in instantiated) if (g != null) Object.Destroy(g);
        instantiated.Clear();
    }

    internal GameObject Instantiate(GameObject prefab, Vector3 position, Quaternion rotation)
    {
        GameObject go = Object.Instantiate(prefab, position, rotation);
        foreach (PhotonView view in go.GetComponentsInChildren<PhotonView>(true))
        {
            view.viewID = LocalPlayer.ID * 1000 + (++lastViewId);
            view.ownerId = LocalPlayer.ID;
        }
        instantiated.Add(go);
        var info = new PhotonMessageInfo(LocalPlayer);
        foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>()) Engine.Send(mb, "OnPhotonInstantiate", info);
        return go;
    }
}

/// <summary>Where an event or instantiation came from.</summary>
public struct PhotonMessageInfo
{
    public readonly PhotonPlayer sender;
    public PhotonMessageInfo(PhotonPlayer player) { sender = player; }
}
