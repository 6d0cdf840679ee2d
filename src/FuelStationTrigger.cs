using System.Collections.Generic;
using BusSimulator.Modules;
using BusSimulator.Vehicle;
using UnityEngine;

/// <summary>
/// The fuel station (SPBU): a trigger area. When the player's bus drives in, the bus is marked as
/// in the station and the fuel menu opens (it pauses the game) with the bus's tank capacity and
/// fuel level; a refill sets the bus's fuel, and closing the menu lets the game go on. The menu is
/// the FuelMenu under the UI controller. Leaving the area clears the mark. A bus that a loading
/// section puts in the area (a continued session) gets the menu once the game runs, so the menu's
/// pause comes after the loading's and its close returns to the running game.
/// </summary>
public class FuelStationTrigger : MonoBehaviour
{
    private MachineController _machine;
    private FuelMenu _fuelMenu;
    private bool _menuPending;

    /// <summary>
    /// The bus's solid colliders inside the area; the bus is in the station while any is.
    /// </summary>
    private readonly HashSet<Collider> _inside = new HashSet<Collider>();

    void OnTriggerEnter(Collider other)
    {
        MachineController machine = PlayerMachine(other);
        if (machine == null)
            return;

        _inside.Add(other);
        if (!machine.inSPBU)
        {
            machine.inSPBU = true;
            _machine = machine;
            _menuPending = true;
        }
        TryOpenMenu();
    }

    void OnTriggerStay(Collider other)
    {
        if (_inside.Contains(other))
            TryOpenMenu();
    }

    void TryOpenMenu()
    {
        if (_menuPending && GameController.Instance.GameState == GameState.ON_GOING)
        {
            _menuPending = false;
            OpenMenu();
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (!_inside.Remove(other) || _inside.Count > 0)
            return;

        if (_machine != null)
        {
            _machine.inSPBU = false;
            _machine = null;
            _menuPending = false;
        }
    }

    /// <summary>
    /// The player's bus behind a solid collider, or null for anything else (the bus's own trigger
    /// areas included).
    /// </summary>
    MachineController PlayerMachine(Collider other)
    {
        GameObject bus = GameController.Instance.playerBus;
        if (bus == null || other.isTrigger || other.attachedRigidbody == null || other.attachedRigidbody.gameObject != bus)
            return null;

        return bus.GetComponent<MachineController>();
    }

    void OpenMenu()
    {
        UIController ui = GameController.Instance.uiController;
        _fuelMenu = ui.GetComponentInChildren<FuelMenu>(true);

        // Capacity before CurrentLevel, since the slider clamps its value to its maximum.
        _fuelMenu.Capacity = _machine.capacity;
        _fuelMenu.CurrentLevel = _machine.FuelLevel;
        _fuelMenu.StartRefill = Refill;
        _fuelMenu.OnCloseMenu = CloseMenu;

        ui.controllerRig.SetActive(false);
        _fuelMenu.gameObject.SetActive(true);
    }

    void CloseMenu()
    {
        _fuelMenu.gameObject.SetActive(false);
        GameController.Instance.uiController.controllerRig.SetActive(true);
    }

    /// <summary>
    /// Sets the bus's fuel to the level the back end answered; -1 (no back end) fills it to the
    /// level picked on the slider. The money was settled by the purchase.
    /// </summary>
    void Refill(float price, float fuelLevel)
    {
        if (fuelLevel < 0)
        {
            fuelLevel = _fuelMenu.CurrentLevel + _fuelMenu.FuelNeeded;
        }

        _machine.SetFuel(fuelLevel);
    }
}
