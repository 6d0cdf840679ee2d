using System;
using System.Collections.Generic;
using BusSimulator;
using BusSimulator.Core;
using UnityEngine;

/// <summary>
/// Container for events that drive the user interface: popups, loading screens, notifications,
/// career popups and the garage tabs. Some files import it with `using static UIEvent;` and name
/// the events without the prefix.
/// </summary>
public class UIEvent
{
    /// <summary>
    /// Everything shown is in parameter. The shortcut properties (mode, title, message, actions,
    /// showCloseButton) read and write the same fields of parameter, for object initializers.
    /// </summary>
    public class ShowPopup : GameEvent
    {
        public PopupParam parameter;

        public ShowPopup()
        {
            parameter = new PopupParam();
        }

        public ShowPopup(PopupParam parameter)
        {
            this.parameter = parameter;
        }

        public PopupMode mode
        {
            get { return parameter.mode; }
            set { parameter.mode = value; }
        }

        public string title
        {
            get { return parameter.title; }
            set { parameter.title = value; }
        }

        public string message
        {
            get { return parameter.message; }
            set { parameter.message = value; }
        }

        public List<PopupAction> actions
        {
            get { return parameter.actions; }
            set { parameter.actions = value; }
        }

        public bool showCloseButton
        {
            get { return parameter.showCloseButton; }
            set { parameter.showCloseButton = value; }
        }
    }

    /// <summary>
    /// ShowLoading(false) hides the loader. onCancel, if set, runs when the loader is closed before
    /// its work ends (the ad loader detaches its ad handlers with it).
    /// </summary>
    public class ShowLoading : GameEvent
    {
        public string message;
        public LoadingMode mode;
        public bool show;
        public Action onCancel;

        public ShowLoading(string message, LoadingMode mode = LoadingMode.Plain, bool show = true, Action onCancel = null)
        {
            this.message = message;
            this.mode = mode;
            this.show = show;
            this.onCancel = onCancel;
        }

        public ShowLoading(bool show)
        {
            this.show = show;
        }
    }

    /// <summary>
    /// Moves the full-screen loading bar from startProgress to endProgress percent.
    /// </summary>
    public class FullScreenLoading : GameEvent
    {
        public int startProgress;
        public int endProgress;
        public string message;

        public FullScreenLoading(int startProgress, int endProgress, string message)
        {
            this.startProgress = startProgress;
            this.endProgress = endProgress;
            this.message = message;
        }
    }

    public class FullScreenLoadingFinished : GameEvent
    {
    }

    public class MinimapInitialized : GameEvent
    {
        public MinimapUI minimap;

        public MinimapInitialized(MinimapUI minimap)
        {
            this.minimap = minimap;
        }
    }

    public class ShowNotification : GameEvent
    {
        public string InfoText;
        public string ActionText;
        public Action OnAction;

        public ShowNotification(string infoText, string actionText = null, Action onAction = null)
        {
            InfoText = infoText;
            ActionText = actionText;
            OnAction = onAction;
        }
    }

    public class HideNotification : GameEvent
    {
    }

    public class LoadUI : GameEvent
    {
    }

    public class SetProfilePictureFromFB : GameEvent
    {
        public Sprite Picture;

        public SetProfilePictureFromFB(Sprite picture)
        {
            Picture = picture;
        }
    }

    public class ShowDisplayHeader : GameEvent
    {
        public bool showAllHeader;
        public bool showTitle;
    }

    /// <summary>
    /// The income popup of a station. onComplete takes the plain income, onBonusTaken starts the
    /// ad for the bonus. ShowIncomePopupUI(false) hides it.
    /// </summary>
    public class ShowIncomePopupUI : GameEvent
    {
        public bool active;
        public string currentStation;
        public int totalPassenger;
        public int totalIncome;
        public Action onComplete;
        public Action onBonusTaken;

        public ShowIncomePopupUI(string currentStation, int totalPassenger, int totalIncome, Action onComplete,
            Action onBonusTaken)
        {
            active = true;
            this.currentStation = currentStation;
            this.totalPassenger = totalPassenger;
            this.totalIncome = totalIncome;
            this.onComplete = onComplete;
            this.onBonusTaken = onBonusTaken;
        }

        public ShowIncomePopupUI(bool active)
        {
            this.active = active;
        }
    }

    public class ShowCareerCompletePopupUI : GameEvent
    {
        public List<CareerStatistics> careerStatistics;

        public ShowCareerCompletePopupUI(List<CareerStatistics> careerStatistics)
        {
            this.careerStatistics = careerStatistics;
        }
    }

    public class ShowAdLoader : GameEvent
    {
        public bool show;

        public ShowAdLoader(bool show)
        {
            this.show = show;
        }
    }

    /// <summary>
    /// accessoryTypes are the types the opened (or closed) accessory tab lists.
    /// </summary>
    public class OnAccessoryTabOpened : GameEvent
    {
        public int[] accessoryTypes;
        public bool isOpen;
        public bool showPins;

        public OnAccessoryTabOpened(int[] accessoryTypes, bool isOpen, bool showPins)
        {
            this.accessoryTypes = accessoryTypes;
            this.isOpen = isOpen;
            this.showPins = showPins;
        }
    }

    public class OnInteriorTabOpened : GameEvent
    {
        public bool isOpen;

        public OnInteriorTabOpened(bool isOpen)
        {
            this.isOpen = isOpen;
        }
    }

    /// <summary>
    /// A pin of an accessory container was selected in the garage.
    /// </summary>
    public class MenuPin : GameEvent
    {
        public AccessoryPin pin;

        public MenuPin(AccessoryPin pin)
        {
            this.pin = pin;
        }
    }

    /// <summary>
    /// With a CartItem the item is put in the cart; with only an ID the cart entry of that ID is
    /// taken out.
    /// </summary>
    public class CartUpdate : GameEvent
    {
        public CartItem item;
        public string id;

        public CartUpdate(CartItem item)
        {
            this.item = item;
            id = item != null ? item.id : null;
        }

        public CartUpdate(string id)
        {
            this.id = id;
        }
    }

    public class CosmeticQueueRemoval : GameEvent
    {
        public string containerID;

        public CosmeticQueueRemoval(string containerID)
        {
            this.containerID = containerID;
        }
    }

    public class OnAccessorySelected : GameEvent
    {
        public string accessoryID;
        public AccessoryContainer container;
        public bool isOn;

        public OnAccessorySelected(string accessoryID, AccessoryContainer container, bool isOn)
        {
            this.accessoryID = accessoryID;
            this.container = container;
            this.isOn = isOn;
        }
    }
}
