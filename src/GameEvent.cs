/// <summary>
/// Base class of every event raised through EventManager. Events are plain data holders, nested
/// in container classes such as BackendEvent, GameplayEvent and UIEvent.
/// </summary>
public class GameEvent
{
}
