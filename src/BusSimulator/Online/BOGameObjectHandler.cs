using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;

namespace BusSimulator.Online
{
    /// <summary>
    /// The session's objects in the room: on joining it creates the player queue (GameController.playerQueuerPrefab)
    /// and the local player's network car, keeps every player's network car by user id, marks the local player
    /// ready once its route section is set up, and shares the master client's time of day. One instance lives
    /// in Main and survives scene loads.
    /// </summary>
    public class BOGameObjectHandler : Photon.PunBehaviour
    {
        public static BOGameObjectHandler Instance { get; private set; }

        private const string READY_KEY = "ready";
        private const string TIME_OF_DAY_KEY = "tod";

        public string networkCarPrefab;                                 // Resources path of the network car prefab that each player creates on joining

        /// <summary>
        /// Every player's network car, by user id.
        /// </summary>
        public Dictionary<string, NetworkCar> NetworkCarDictionary = new Dictionary<string, NetworkCar>();

        private GameObject _playerQueuer;

        /// <summary>
        /// True when every player of the room has set up its route section; false outside a room.
        /// </summary>
        public bool IsAllPlayerReady
        {
            get
            {
                if (!PhotonNetwork.inRoom)
                {
                    return false;
                }

                foreach (PhotonPlayer p in PhotonNetwork.playerList)
                {
                    object ready;
                    if (!p.CustomProperties.TryGetValue(READY_KEY, out ready) || !(ready is bool) || !(bool)ready)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        private void Awake()
        {
            if (Instance == null)
            {
                DontDestroyOnLoad(gameObject);
                Instance = this;
                EventManager.AddListener<GameplayEvent.SceneLoaded>(OnSceneLoaded);
            }
            else if (Instance != this)
            {
                Destroy(gameObject);
            }
        }

        public override void OnJoinedRoom()
        {
            PhotonNetwork.player.SetCustomProperties(new Hashtable() { { READY_KEY, false } });

            _playerQueuer = Instantiate(GameController.Instance.playerQueuerPrefab);
            DontDestroyOnLoad(_playerQueuer);

            PhotonNetwork.Instantiate(networkCarPrefab, Vector3.zero, Quaternion.identity, 0);
        }

        public override void OnLeftRoom()
        {
            ClearRoomObjects();
        }

        public override void OnDisconnectedFromPhoton()
        {
            ClearRoomObjects();
        }

        /// <summary>
        /// Leaving the room drops the network cars (Photon destroys them) and the player queue.
        /// </summary>
        private void ClearRoomObjects()
        {
            NetworkCarDictionary.Clear();

            if (_playerQueuer != null)
            {
                Destroy(_playerQueuer);
                _playerQueuer = null;
            }
        }

        private void OnSceneLoaded(GameplayEvent.SceneLoaded e)
        {
            if (PhotonNetwork.inRoom)
            {
                PhotonNetwork.player.SetCustomProperties(new Hashtable() { { READY_KEY, true } });
            }
        }

        /// <summary>
        /// Day and night follow the master client: the master publishes its time of day in the room, the other
        /// players take it over.
        /// </summary>
        public void SyncTimeOfDay()
        {
            DayNightController tod = GameController.Instance.todController;

            if (PhotonNetwork.isMasterClient)
            {
                PhotonNetwork.room.SetCustomProperties(new Hashtable() { { TIME_OF_DAY_KEY, tod.currentCycleTime } });
            }
            else
            {
                object cycleTime;
                if (PhotonNetwork.room.CustomProperties.TryGetValue(TIME_OF_DAY_KEY, out cycleTime))
                {
                    tod.currentCycleTime = (float)cycleTime;
                }
            }
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                EventManager.RemoveListener<GameplayEvent.SceneLoaded>(OnSceneLoaded);
                Instance = null;
            }
        }
    }
}
