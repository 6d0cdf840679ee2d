using UnityEngine;

namespace BusSimulator.Online
{
    /// <summary>
    /// Marks the local player's bus in a multiplayer session (GameController adds it on spawn). Its collision
    /// penalty becomes the local player's: it reports pushing to the other players' buses instead of being
    /// penalised itself.
    /// </summary>
    public class PlayerNetworkCar : MonoBehaviour
    {
        private void Awake()
        {
            NetworkCollisionPenalty penalty = GetComponent<NetworkCollisionPenalty>();
            if (penalty != null)
            {
                penalty.SetLocalPlayer(true);
            }
        }
    }
}
