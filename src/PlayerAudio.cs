using UnityEngine;

/// <summary>
/// The player's own sounds kept for the session: the horn of the selected bus, which the garage sets
/// when the bus is loaded. GameController makes it on first use.
/// </summary>
public class PlayerAudio
{
    public AudioClip horn;
}
