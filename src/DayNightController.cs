using System;
using UnityEngine;

/// <summary>
/// The time of day. currentCycleTime runs from 0 (midnight) through 0.5 (noon) to 1, advancing
/// fullDayDelta each second, and turns the sun with it. Lights are on at night (from lightsOnTime to
/// lightsOffTime); TurnLight is raised each time that changes. A continued session goes on from its
/// saved time.
/// </summary>
public class DayNightController : MonoBehaviour
{
    public Light sun;
    public RainGenerator rainManager;

    public float currentCycleTime = 0.3f;
    /// <summary>The part of a day that passes in a second (1/1440: a day in 24 minutes).</summary>
    public float fullDayDelta = 1f / 1440f;
    public float lightsOnTime = 0.75f;
    public float lightsOffTime = 0.25f;
    public float dayIntensity = 1f;
    public float nightIntensity = 0.1f;

    public event Action<bool> TurnLight;

    public bool IsLightTurnedOn { get; private set; }

    void Awake()
    {
        GameController gc = GameController.Instance;
        if (gc != null && gc.gameMode != null)
        {
            JsonDatabase.GameplayState state = gc.gameMode.LastState;
            if (state.cycleTime != JsonDatabase.GameplayData.EMPTY_FLOAT)
            {
                currentCycleTime = state.cycleTime;
            }
            if (state.fullDayDelta != JsonDatabase.GameplayData.EMPTY_FLOAT)
            {
                fullDayDelta = state.fullDayDelta;
            }
        }

        IsLightTurnedOn = IsNight();
        ApplySun();
    }

    void Update()
    {
        currentCycleTime += Time.deltaTime * fullDayDelta;
        if (currentCycleTime >= 1f)
        {
            currentCycleTime -= 1f;
        }

        ApplySun();

        bool night = IsNight();
        if (night != IsLightTurnedOn)
        {
            IsLightTurnedOn = night;
            if (TurnLight != null)
            {
                TurnLight(night);
            }
        }
    }

    bool IsNight()
    {
        return currentCycleTime >= lightsOnTime || currentCycleTime < lightsOffTime;
    }

    void ApplySun()
    {
        if (sun == null) return;

        // Below the horizon at midnight, overhead at noon.
        sun.transform.localRotation = Quaternion.Euler(currentCycleTime * 360f - 90f, 170f, 0f);
        sun.intensity = IsNight() ? nightIntensity : dayIntensity;
    }
}
