/// <summary>
/// How the driving HUD (CarInput) shows: NORMAL with its controls, INVISIBLE hidden (while the
/// game moves the bus itself, as when passengers get off at a terminal).
/// </summary>
public enum HUDState
{
    NORMAL,
    INVISIBLE
}
