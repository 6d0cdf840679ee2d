using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BusSimulator.Online
{
    /// <summary>
    /// The queue of the room's players in the order they joined (Photon actor number, the same order on every
    /// client). A player's place in it picks its multiplayer spawn point, so buses don't spawn inside each other.
    /// Created from GameController.playerQueuerPrefab when the room is joined.
    /// </summary>
    public class BOPlayerQueuer : Photon.PunBehaviour
    {
        public static BOPlayerQueuer Instance { get; private set; }

        /// <summary>
        /// User ids of the players in the room, in join order.
        /// </summary>
        public List<string> playingPlayerIds = new List<string>();

        private void Awake()
        {
            Instance = this;
            UpdateQueue();
        }

        public override void OnJoinedRoom()
        {
            UpdateQueue();
        }

        public override void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
        {
            UpdateQueue();
        }

        public override void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer)
        {
            UpdateQueue();
        }

        private void UpdateQueue()
        {
            playingPlayerIds = PhotonNetwork.playerList.OrderBy(p => p.ID).Select(p => p.UserId).ToList();
        }

        /// <summary>
        /// The local player's place in the queue, from 0; -1 when not in it.
        /// </summary>
        public int GetPlayerPosition()
        {
            return playingPlayerIds.IndexOf(PhotonNetwork.player.UserId);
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
