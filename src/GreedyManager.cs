using System;
using System.Collections.Generic;
using GreedyGame.Runtime;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's access to the GreedyGame in-game ads. Float units are buttons that show while their
/// unit has an ad; native units are the ads on objects in the sections. The campaign is refreshed
/// every greedygame.refreshDelay seconds (a refresh made on a section load resets the timer).
/// </summary>
public class GreedyManager : MonoBehaviour
{
    /// <summary>
    /// A unit the game asks for by name, and its GreedyGame unit id.
    /// </summary>
    [Serializable]
    public class Unit
    {
        public string name;
        public string id;
        public bool native;
    }

    public Unit[] units;

    private float _refreshTimer;
    private readonly Dictionary<Button, UnityEngine.Events.UnityAction> _floatUnits = new Dictionary<Button, UnityEngine.Events.UnityAction>();

    void Update()
    {
        GameController gc = GameController.Instance;
        if (gc == null || gc.database == null || gc.database.adSetting == null || gc.database.adSetting.greedygame == null)
        {
            return;
        }

        _refreshTimer += Time.deltaTime;
        if (_refreshTimer >= gc.database.adSetting.greedygame.refreshDelay)
        {
            GreedyGameAgent.Instance.startEventRefresh();
            ResetRefreshTimer();
        }
    }

    public void ResetRefreshTimer()
    {
        _refreshTimer = 0f;
    }

    /// <summary>
    /// The unit id for a name; null for a name not listed.
    /// </summary>
    public string getUnitID(string unitName)
    {
        foreach (Unit unit in units)
        {
            if (unit.name == unitName)
            {
                return unit.id;
            }
        }

        return null;
    }

    /// <summary>
    /// Fetches the unit for the button: onAvailable when it has an ad (pressing the button then opens
    /// it and calls onClick), onUnavailable when not.
    /// </summary>
    public void RegisterFloatUnit(Button button, string unitId, Action onAvailable, Action onUnavailable, Action onClick)
    {
        UnregisterFloatUnit(button);

        if (unitId != null && GreedyGameAgent.Instance.fetchUnit(unitId))
        {
            UnityEngine.Events.UnityAction open = () =>
            {
                GreedyGameAgent.Instance.showEngagementWindow(unitId);
                if (onClick != null)
                {
                    onClick();
                }
            };
            button.onClick.AddListener(open);
            _floatUnits[button] = open;

            if (onAvailable != null)
            {
                onAvailable();
            }
        }
        else if (onUnavailable != null)
        {
            onUnavailable();
        }
    }

    public void UnregisterFloatUnit(Button button)
    {
        UnityEngine.Events.UnityAction open;
        if (button != null && _floatUnits.TryGetValue(button, out open))
        {
            button.onClick.RemoveListener(open);
            _floatUnits.Remove(button);
        }
    }

    /// <summary>
    /// Fetches the native units for the objects of a section just loaded.
    /// </summary>
    public void FetchNativeUnits()
    {
        foreach (Unit unit in units)
        {
            if (unit.native)
            {
                GreedyGameAgent.Instance.fetchUnit(unit.id);
            }
        }
    }
}
