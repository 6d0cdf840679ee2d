using System;
using System.Collections.Generic;
using System.IO;
using BusSimulator.Core;
using UnityEngine;

/// <summary>
/// The bus shown on the title screen and in the garage (TitleScreenController.LoadBus). Each bus's
/// model is made once, kept as a child of this object and shown again when that bus is chosen: a
/// stock bus from its display prefab (Bus.prefab), a mod bus from ModSystem's preview. It also sets the
/// liveries and accessories of the models and picks the livery and horn the next drive uses.
/// </summary>
public class LoadBusModel : MonoBehaviour
{
    /// <summary>
    /// The accessory controller of the player's selected bus (its model, shown or not: the garage's
    /// accessory tabs work on the selected bus); null for a model without mounting spots or before
    /// that bus has been shown.
    /// </summary>
    public VehicleAccessoryController AccessoryController
    {
        get
        {
            GameObject model;

            if (_modelByBusID.TryGetValue(GameController.Instance.player.selectedBusID, out model) && model != null)
                return model.GetComponentInChildren<VehicleAccessoryController>(true);

            return null;
        }
    }

    /// <summary>
    /// For each bus shown so far: its container IDs by accessory type. A bus without mounting spots
    /// (a mod bus) has an empty entry.
    /// </summary>
    public Dictionary<string, Dictionary<int, List<string>>> ContainerIDListDictionaryByBusID = new Dictionary<string, Dictionary<int, List<string>>>();

    private Dictionary<string, GameObject> _modelByBusID = new Dictionary<string, GameObject>();
    private GameObject _shownModel;

    /// <summary>
    /// Shows the bus's model (making it the first time) and hides the one shown before, then calls
    /// onComplete. With setLiveryAndAccessories the model also gets the player's livery (custom,
    /// else default) and accessories; without, the caller sets them.
    /// </summary>
    public void ShowBus(string busID, Action onComplete, bool setLiveryAndAccessories)
    {
        GameObject model;

        if (!_modelByBusID.TryGetValue(busID, out model) || model == null)
        {
            if (ModSystem.IsModVehicleId(busID))
            {
                model = ModSystem.LoadVehicle(busID);
            }
            else
            {
                model = Instantiate(Database.GetBus(busID).prefab);
            }

            model.transform.SetParent(transform, false);
            model.transform.localPosition = Vector3.zero;
            model.transform.localRotation = Quaternion.identity;
            _modelByBusID[busID] = model;

            RegisterContainers(busID, model);
        }

        if (_shownModel != null && _shownModel != model)
        {
            _shownModel.SetActive(false);
        }

        model.SetActive(true);
        _shownModel = model;

        if (setLiveryAndAccessories)
        {
            BusLiveryModel busLiveryModel = GameController.Instance.player.settings.customLivery.GetLivery(busID);

            if (busLiveryModel != null)
                SetLivery(busID, busLiveryModel.liveryName, busLiveryModel.liveryFile, false);
            else
                SetDefaultLivery(busID);

            SetBusAccessories(busID);
        }

        if (onComplete != null)
        {
            onComplete();
        }
    }

    /// <summary>
    /// Shows the image file as the livery of the bus's model (the stock livery when the file is
    /// gone). With setActive it is also the livery the next drive puts on the bus.
    /// </summary>
    public void SetLivery(string busID, string liveryName, string liveryFile, bool setActive)
    {
        Texture2D texture = LoadLiveryTexture(liveryName, liveryFile);

        if (texture != null)
            GetBusTexture(busID).SetLiveryTexture(texture);
        else
            SetDefaultLivery(busID);

        if (setActive)
        {
            SetActiveLivery(busID);
        }
    }

    /// <summary>
    /// Shows the bus's stock livery on its model (a mod bus: its own paint).
    /// </summary>
    public void SetDefaultLivery(string busID)
    {
        BusTexture busTexture = GetBusTexture(busID);
        busTexture.SetDefaultTexture(GetDefaultLiveryTexture(busID));
        busTexture.RevertTexture();
    }

    /// <summary>
    /// Makes the bus's livery (its custom one while its file is there, else its stock one) the
    /// livery the next drive puts on the bus (GameController.CurrentActiveTexture).
    /// </summary>
    public void SetActiveLivery(string busID)
    {
        BusLiveryModel busLiveryModel = GameController.Instance.player.settings.customLivery.GetLivery(busID);
        Texture2D texture = null;

        if (busLiveryModel != null)
            texture = LoadLiveryTexture(busLiveryModel.liveryName, busLiveryModel.liveryFile);

        GameController.Instance.CurrentActiveTexture = texture != null ? texture : GetDefaultLiveryTexture(busID);
    }

    /// <summary>
    /// Fits the player's accessories for the bus on its model.
    /// </summary>
    public void SetBusAccessories(string busID)
    {
        VehicleAccessoryController accessoryController = _modelByBusID[busID].GetComponentInChildren<VehicleAccessoryController>(true);

        if (accessoryController != null)
        {
            accessoryController.SetBusAccessories(busID);
        }
    }

    /// <summary>
    /// Takes the horn fitted on the player's selected bus (the sound of its horn accessory) as
    /// the player's horn, then calls onLoaded.
    /// </summary>
    public void LoadPlayerHorn(Action onLoaded)
    {
        AudioClip horn = null;
        GameObject model;

        if (_modelByBusID.TryGetValue(GameController.Instance.player.selectedBusID, out model))
        {
            VehicleAccessoryController accessoryController = model.GetComponentInChildren<VehicleAccessoryController>(true);

            if (accessoryController != null)
            {
                foreach (AccessoryContainer container in accessoryController.ContainerByID.Values)
                {
                    if (container.spawnedAccessoryObject == null)
                        continue;

                    AudioSource source = container.spawnedAccessoryObject.GetComponentInChildren<AudioSource>(true);

                    if (source != null)
                    {
                        horn = source.clip;
                        break;
                    }
                }
            }
        }

        GameController.Instance.PlayerAudio.horn = horn;

        if (onLoaded != null)
        {
            onLoaded();
        }
    }

    private void RegisterContainers(string busID, GameObject model)
    {
        Dictionary<int, List<string>> containerIDListByType = new Dictionary<int, List<string>>();
        VehicleAccessoryController accessoryController = model.GetComponentInChildren<VehicleAccessoryController>(true);

        if (accessoryController != null)
        {
            foreach (AccessoryContainer container in accessoryController.ContainerByID.Values)
            {
                List<string> containerIDList;

                if (!containerIDListByType.TryGetValue(container.type, out containerIDList))
                {
                    containerIDList = new List<string>();
                    containerIDListByType.Add(container.type, containerIDList);
                }

                containerIDList.Add(container.ID);
            }
        }

        ContainerIDListDictionaryByBusID[busID] = containerIDListByType;
    }

    private BusTexture GetBusTexture(string busID)
    {
        return _modelByBusID[busID].GetComponentInChildren<BusTexture>(true);
    }

    /// <summary>
    /// The stock livery of a stock bus (Resources, the bus's defaultLivery); null for a mod bus,
    /// whose own paint is its stock livery.
    /// </summary>
    private Texture2D GetDefaultLiveryTexture(string busID)
    {
        if (ModSystem.IsModVehicleId(busID))
            return null;

        return Resources.Load<Texture2D>(Database.GetBus(busID).defaultLivery);
    }

    /// <summary>
    /// The image file as a texture; null when the file is gone (deleted or moved).
    /// </summary>
    private Texture2D LoadLiveryTexture(string liveryName, string liveryFile)
    {
        if (!File.Exists(liveryFile))
            return null;

        Texture2D texture = new Texture2D(2, 2);
        texture.LoadImage(File.ReadAllBytes(liveryFile));
        texture.name = liveryName;
        return texture;
    }
}
