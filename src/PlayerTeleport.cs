using UnityEngine;

/// <summary>
/// The component that GameController.playerTeleport refers to; GameController destroys it with the
/// session's objects. It has no members.
/// </summary>
public class PlayerTeleport : MonoBehaviour
{
}
