using UnityEngine;

/// <summary>
/// Moves the player's bus back to the player spawner; GameController keeps it for a session and
/// destroys it with the session's objects.
/// </summary>
public class PlayerTeleport : MonoBehaviour
{
}
