using System;
using BusSimulator.Modules;
using UnityEngine;

namespace BusSimulator.Online
{
    /// <summary>
    /// The connection to Photon for the multiplayer modes. It connects, joins the room of the chosen mode
    /// (convoy and lodger players meet only their own mode) and passes a lost or closed connection on through
    /// OnPDisconnectedFromPhoton. One instance lives in Main and survives scene loads.
    /// </summary>
    public class BOMultiplayerAuth : Photon.PunBehaviour
    {
        public static BOMultiplayerAuth Instance { get; private set; }

        /// <summary>
        /// Raised when the connection to Photon ends, whether lost or closed.
        /// </summary>
        public Action OnPDisconnectedFromPhoton;

        public string gameVersion = "1";                // Photon app version, players only meet players of the same version
        public byte maxPlayersInRoom = 8;

        private string _roomName;
        private Action _onJoined;
        private Action _onError;

        private void Awake()
        {
            // Same as GameController: the first instance survives scene loads, a later copy destroys itself.
            if (Instance == null)
            {
                DontDestroyOnLoad(gameObject);
                Instance = this;
            }
            else if (Instance != this)
            {
                Destroy(gameObject);
            }
        }

        /// <summary>
        /// Connects when needed and joins the room of the mode. onJoined runs once the player is in that room,
        /// onError when the server can't be reached or the connection ends before.
        /// </summary>
        public void JoinRoom(MultiplayerMode.MultiplayerGameMode mode, Action onJoined, Action onError)
        {
            _roomName = mode.ToString();
            _onJoined = onJoined;
            _onError = onError;

            if (PhotonNetwork.inRoom)
            {
                // Already in a room: the same mode goes on in it, another mode leaves it first and joins from the
                // master server (OnConnectedToMaster).
                if (PhotonNetwork.room.Name == _roomName)
                {
                    OnJoinedRoom();
                }
                else
                {
                    PhotonNetwork.LeaveRoom();
                }
            }
            else if (PhotonNetwork.connectedAndReady)
            {
                OnConnectedToMaster();
            }
            else if (!PhotonNetwork.connected)
            {
                PhotonNetwork.ConnectUsingSettings(gameVersion);
            }
        }

        public override void OnConnectedToMaster()
        {
            if (_roomName != null)
            {
                PhotonNetwork.JoinOrCreateRoom(_roomName, new RoomOptions() { MaxPlayers = maxPlayersInRoom, PublishUserId = true }, TypedLobby.Default);
            }
        }

        public override void OnJoinedRoom()
        {
            Action onJoined = _onJoined;
            ClearRequest();

            if (onJoined != null)
            {
                onJoined();
            }
        }

        public override void OnDisconnectedFromPhoton()
        {
            // A join still waiting (the server couldn't be reached) fails.
            Action onError = _onError;
            bool waiting = _roomName != null;
            ClearRequest();

            if (waiting && onError != null)
            {
                onError();
            }

            if (OnPDisconnectedFromPhoton != null)
            {
                OnPDisconnectedFromPhoton();
            }
        }

        private void ClearRequest()
        {
            _roomName = null;
            _onJoined = null;
            _onError = null;
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }
    }
}
