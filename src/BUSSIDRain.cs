using UnityEngine;

/// <summary>
/// The rain effect that follows the player: its state says how hard it rains, and the effect object of
/// that strength is the one shown.
/// </summary>
public class BUSSIDRain : MonoBehaviour
{
    /// <summary>
    /// How hard it rains. NoRain and Stop are the same state: no rain falls.
    /// </summary>
    public enum State
    {
        NoRain = 0,
        Stop = NoRain,
        RainLight = 1,
        RainMedium = 2,
        RainHeavy = 3
    }

    public GameObject lightRain;
    public GameObject mediumRain;
    public GameObject heavyRain;

    public State state = State.NoRain;

    /// <summary>
    /// Shows the effect object of the given strength and hides the others.
    /// </summary>
    public void SetState(State newState)
    {
        state = newState;

        if (lightRain != null) lightRain.SetActive(newState == State.RainLight);
        if (mediumRain != null) mediumRain.SetActive(newState == State.RainMedium);
        if (heavyRain != null) heavyRain.SetActive(newState == State.RainHeavy);
    }
}
