using System;

/// <summary>
/// Status of the last game session, kept on GameController. Nothing in the game reads or writes a
/// part of it yet.
/// </summary>
[Serializable]
public class GameStatus
{
}
