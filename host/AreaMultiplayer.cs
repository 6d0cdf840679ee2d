// Multiplayer in the start program: the prefabs of a multiplayer session (the player queue that
// GameController.playerQueuerPrefab names, the network car each player creates through Photon), the
// multiplayer objects of scene Main (BuildMultiplayer) and the HUD's ping text (BuildPingViewer).
using System.Reflection;
using BusSimulator.Online;
using UnityEngine;

namespace Host
{
    public static partial class Registry
    {
        /// <summary>The prefab GameController.playerQueuerPrefab names.</summary>
        public const string PlayerQueuerPrefab = "Multiplayer/PlayerQueuer";

        /// <summary>The prefab BOGameObjectHandler creates through PhotonNetwork.Instantiate for the local player.</summary>
        public const string NetworkCarPrefab = "Multiplayer/NetworkCar";

        static partial void RegisterMultiplayer()
        {
            Engine.RegisterPrefab(PlayerQueuerPrefab, () =>
            {
                var g = new GameObject("PlayerQueuer");
                g.AddComponent<BOPlayerQueuer>();
                return g;
            });
            Engine.RegisterPrefab(NetworkCarPrefab, () =>
            {
                var g = new GameObject("NetworkCar");
                g.AddComponent<PhotonView>();
                g.AddComponent<NetworkCar>();
                return g;
            });
        }

        /// <summary>
        /// Scene Main's multiplayer part (called by Main's builder): the object with the Photon connection
        /// (BOMultiplayerAuth) and the session's objects (BOGameObjectHandler), kept across scene loads, and
        /// GameController's player queue prefab.
        /// </summary>
        public static void BuildMultiplayer(GameController gc)
        {
            gc.playerQueuerPrefab = Resources.Load<GameObject>(PlayerQueuerPrefab);

            var g = new GameObject("Multiplayer");
            g.AddComponent<BOMultiplayerAuth>();
            g.AddComponent<BOGameObjectHandler>().networkCarPrefab = NetworkCarPrefab;
        }

        /// <summary>The HUD's ping text (called by the UIController prefab's builder): blank unless connected to Photon.</summary>
        public static PhotonPingViewer BuildPingViewer(GameObject parent)
        {
            var g = Child(parent, "Ping");
            var text = g.AddComponent<TMPro.TextMeshProUGUI>();
            var viewer = g.AddComponent<PhotonPingViewer>();
            typeof(PhotonPingViewer).GetField("PingText", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(viewer, text);
            return viewer;
        }
    }
}
