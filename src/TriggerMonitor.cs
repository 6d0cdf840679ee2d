using UnityEngine;

/// <summary>
/// On the player's bus: watches the triggers the bus drives through. Off in the bus prefab; the game
/// turns it on for driving the world offline.
/// </summary>
public class TriggerMonitor : MonoBehaviour
{
}
