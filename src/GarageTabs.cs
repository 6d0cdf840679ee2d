using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tab bar of the garage. It switches sub-menus, can ask for confirmation while there are unsaved
/// changes, and hides tabs that mod vehicles don't use.
/// </summary>
public class GarageTabs : MonoBehaviour
{
    /// <summary>
    /// Tab class that contains the buttons and assigned submenu.
    /// </summary>
    [Serializable]
    public class Tab
    {
        public Button button;
        public GarageSubMenu subMenu;
        /// <summary>
        /// Defaults to true. Tabs set to false are hidden when a mod vehicle is selected.
        /// </summary>
        public bool usedInModVehicle = true;
    }

    /// <summary>
    /// The array of garage tabs.
    /// </summary>
    public Tab[] tabs;

    /// <summary>
    /// The popup parameters to be used when tab is requested to navigate.
    /// </summary>
    public PopupParam popupParam;

    /// <summary>
    /// The opened active tab.
    /// </summary>
    private GarageSubMenu _currentTab;

    /// <summary>
    /// Collection of submenu along with their button index.
    /// </summary>
    private Dictionary<int, GarageSubMenu> _subMenuByButtonIndex = new Dictionary<int, GarageSubMenu>();

    /// <summary>
    /// Gets the opened active tab.
    /// </summary>
    public GarageSubMenu CurrentTab
    {
        get { return _currentTab; }
    }

    void Awake()
    {
        for(int i = 0; i < tabs.Length; i ++)
        {
            // Copies the index so each listener captures its own value and not the loop's final
            // value.
            int idx = i;
            tabs[i].button.onClick.AddListener(() => OnTabClicked(idx));

            if (tabs[i].subMenu != null)
            {
                tabs[i].subMenu.HideTab();
                _subMenuByButtonIndex.Add(idx, tabs[i].subMenu);
            }
        }

        // Tab buttons stay hidden until UpdateModVehicleUsageVisibility shows them.
        HideAllTabs();
    }

    void OnEnable()
    {
        // Opens the first tab on every enable, so tabs must not be empty.
        ShowTab(tabs[0].subMenu);
    }

    void OnDisable()
    {
        // Any pending unsaved-changes prompt is dropped when the garage closes.
        ResetUnsavedChangesPopupParam();

        for(int i = 0; i < tabs.Length; i ++)
        {
            if (tabs[i].subMenu != null)
                tabs[i].subMenu.HideTab();
        }
    }

    /// <summary>
    /// Handles tab interaction.
    /// </summary>
    /// <param name="index"></param>
    public void OnTabClicked(int index)
    {
        if(_currentTab != null)
        {
            // Finds the current tab's index by reverse lookup, which falls back to 0 if it is not
            // found. The current tab is hidden only when moving to a different index.
            int currentTabIndex = _subMenuByButtonIndex.FirstOrDefault(kvp => kvp.Value == _currentTab).Key;
            if (index != currentTabIndex)
            {
                _currentTab.HideTab(index);
            }
        }

        // While a popup is set, clicks only show the confirmation. The popup's actions decide what
        // happens next.
        if (popupParam != null)
        {
            EventManager.TriggerEvent(new UIEvent.ShowPopup(popupParam));
        }
        else
        {
            tabs[index].subMenu.ShowTab();
            SetTabsInteractability(index);
            _currentTab = _subMenuByButtonIndex[index];
        }
    }

    /// <summary>
    /// Shows tab.
    /// </summary>
    /// <param name="subMenu"></param>
    public void ShowTab(GarageSubMenu subMenu)
    {
        for (int i = 0; i < tabs.Length; i ++)
        {
            if (tabs[i].subMenu != null && object.ReferenceEquals(tabs[i].subMenu, subMenu))
            {
                OnTabClicked(i);
                return;
            }
        }
    }

    /// <summary>
    /// Sets tabs interactability.
    /// </summary>
    /// <param name="activeTab"></param>
    private void SetTabsInteractability(int activeTab)
    {
        for(int i = 0; i < tabs.Length; i ++)
        {
            if(activeTab == i)
            {
                // The active tab's button is disabled so it cannot be clicked again.
                tabs[i].button.interactable = false;
            }
            else
            {
                tabs[i].button.interactable = true;

            }
        }
    }

    /// <summary>
    /// Sets the unsaved changes popup parameter.
    /// </summary>
    /// <param name="affirmativeAction"></param>
    /// <param name="negativeAction"></param>
    public void SetUnsavedChangesPopupParam(Action affirmativeAction, Action negativeAction = null)
    {
        // Replaces any earlier popup. The negative action may be null.
        popupParam = new PopupParam();
        popupParam.mode = PopupMode.Notification;
        popupParam.title = "garage_tab_navtitle"; 
        popupParam.message = "garage_tab_navmessage";
        popupParam.actions = new List<PopupAction>
        {
            new PopupAction { text = "popup_yes", function = affirmativeAction, isAutoCloseOnCLick = true },
            new PopupAction { text = "popup_cancel", function = negativeAction, isAutoCloseOnCLick = true }
        };
    }

    /// <summary>
    /// Resets the unsaves changes popup parameter.
    /// </summary>
    public void ResetUnsavedChangesPopupParam()
    {
        if(popupParam != null)
        {
            popupParam = null;
        }
    }

    private int GetButtonIndex(GarageSubMenu subMenu)
    {
        foreach(var kvp in _subMenuByButtonIndex)
        {
            if(kvp.Value == subMenu)
            {
                return kvp.Key;
            }
        }
        // Returns -1 when the sub-menu has no button.
        return -1;
    }

    private void HideAllTabs()
    {
        foreach(var tab in tabs)
        {
            tab.button.gameObject.SetActive(false);
        }
    }

    public void UpdateModVehicleUsageVisibility(bool isModVehicle)
    {
        foreach(var tab in tabs)
        {
            // Regular buses show every tab. Mod vehicles show only the tabs marked
            // usedInModVehicle.
            tab.button.gameObject.SetActive((tab.usedInModVehicle && isModVehicle) || (!isModVehicle) );
        }
    }
}
