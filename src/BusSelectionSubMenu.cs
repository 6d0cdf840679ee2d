/*
 * Garage tab that toggles only its own object and tab indicator, whatever target tab is passed.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using BusSimulator;
using BusSimulator.Core;
using BusSimulator.GarageMode;

public class BusSelectionSubMenu : GarageSubMenu
{
    public override void ShowTab()
    {
        gameObject.SetActive(true);
        tabIndicator.SetActive(true);
    }

    public override void HideTab(int targetTab)
    {
        gameObject.SetActive(false);
        tabIndicator.SetActive(false);
    }
}
