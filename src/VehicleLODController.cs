/*
 * Shows or hides a bus's parts by camera mode. Each item carries four flags: high or low, exterior
 * or interior. A camera mode maps to one set of wanted flags, and an item is active when any of
 * its flags is wanted. A remote player's bus in multiplayer is fixed to high exterior and low
 * interior and ignores camera changes. On the local player's bus, children on the Exterior layer
 * are moved to the Player layer. The camera-change listener is added in Start and removed in
 * OnDestroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class VehicleLODController : MonoBehaviour
{
    [Serializable]
    public class LODItem
    {
        public Transform Object;

        [Header("Exterior")]
        public bool HighExterior;
        public bool LowExterior;

        [Header("Interior")]
        public bool HighInterior;
        public bool LowInterior;
    }

    public class LODOptions
    {
        public bool highExterior;
        public bool lowExterior;
        public bool highInterior;
        public bool lowInterior;
    }

    public List<LODItem> items = new List<LODItem>();

    private void Start()
    {
        EventManager.AddListener<GameplayEvent.VehicleCameraChanged>(OnVehicleCameraChanged);

        // Called for its side effect: on a remote multiplayer bus it applies the fixed options.
        // Its return value is ignored here.
        IsMultiplayerAndOtherPlayer();

        var customController = Camera.main.GetComponent<BusSimulator.CustomEVP.BUSSIDVehicleCameraController>();
        if (customController != null)
        {
            // Applies the camera's current mode at start, since a VehicleCameraChanged event may
            // not arrive until the camera changes.
            SetCameraMode(customController.mode);
        }

        SetExteriorPlayerLayer();
    }

    private void OnVehicleCameraChanged(GameplayEvent.VehicleCameraChanged eve)
    {
        if (IsMultiplayerAndOtherPlayer())
        {
            return;
        }
        SetCameraMode(eve.mode);
    }

    private void SetCameraMode(BusSimulator.CustomEVP.BUSSIDVehicleCameraController.Mode mode)
    {
        if (IsMultiplayerAndOtherPlayer())
        {
            return;
        }

        var options = new LODOptions();

        // A mode not listed below leaves every option false, so every item with a non-null Object
        // is deactivated.
        switch (mode)
        {
            case BusSimulator.CustomEVP.BUSSIDVehicleCameraController.Mode.SmoothFollow:
                {
                    options.lowInterior = true;
                    options.highExterior = true;
                    break;
                }
            case BusSimulator.CustomEVP.BUSSIDVehicleCameraController.Mode.DriverView:
            case BusSimulator.CustomEVP.BUSSIDVehicleCameraController.Mode.DeckView:
                {
                    options.highInterior = true;
                    options.lowExterior = true;
                    break;
                }
            case BusSimulator.CustomEVP.BUSSIDVehicleCameraController.Mode.FollowTop:
                {
                    options.lowInterior = true;
                    options.highExterior = true;
                    break;
                }
            case BusSimulator.CustomEVP.BUSSIDVehicleCameraController.Mode.MouseOrbit:
                {
                    options.lowInterior = true;
                    options.highExterior = true;
                    break;
                }
        }

        SetItemsActive(options);
    }

    private void OnDestroy()
    {
        EventManager.RemoveListener<GameplayEvent.VehicleCameraChanged>(OnVehicleCameraChanged);
    }

    public void SetItemsActive(LODOptions options)
    {
        for (var i = 0; i < items.Count; i++)
        {
            var item = items[i];
            // Items with a null Object are skipped and keep their current active state.
            if (item.Object != null)
            {
                // Example: SmoothFollow wants highExterior and lowInterior. An item flagged only
                // HighInterior is hidden, while one flagged LowInterior or HighExterior is shown.
                if ((item.HighExterior && options.highExterior)
                || (item.LowExterior && options.lowExterior)
                || (item.HighInterior && options.highInterior)
                || (item.LowInterior && options.lowInterior))
                {
                    item.Object.gameObject.SetActive(true);
                }
                else
                {
                    item.Object.gameObject.SetActive(false);
                }
            }
        }
    }

    private bool IsMultiplayerAndOtherPlayer()
    {
        // This check runs on every call and reapplies the remote-bus options each time it is true.
        if (GameController.Instance.gameMode == BusSimulator.Modules.GameMode.MULTIPLAYER_MODE && gameObject != GameController.Instance.playerBus)
        {
            var options = new LODOptions();
            options.lowInterior = true;
            options.highExterior = true;
            SetItemsActive(options);
            return true;
        }

        return false;
    }

    private void SetExteriorPlayerLayer()
    {
        if (gameObject == GameController.Instance.playerBus)
        {
            // The true argument also includes inactive children, so parts hidden by LOD are
            // relayered as well.
            var transforms = transform.GetComponentsInChildren<Transform>(true);
            GameObject child = null;
            for (var i = 0; i < transforms.Length; i++)
            {
                if (transforms[i] != null)
                {
                    child = transforms[i].gameObject;
                    if (child != null && child.layer == LayerMask.NameToLayer("Exterior"))
                    {
                        child.layer = LayerMask.NameToLayer("Player");
                    }
                }
            }
        }
    }
}
