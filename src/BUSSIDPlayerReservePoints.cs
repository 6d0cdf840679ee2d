using UnityEngine;

/// <summary>
/// On the player's bus: marks the bus whose surroundings are kept free (nothing else is placed there).
/// </summary>
public class BUSSIDPlayerReservePoints : MonoBehaviour
{
}
