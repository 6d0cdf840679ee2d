using System;
using System.Collections.Generic;
using BusSimulator.Menu;
using Menus;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Opens and closes the title screen's menus. The menus it holds are the MenuControllers under it
/// (the scene leaves all but rootMenu inactive); rootMenu shows first, and each menu opened is
/// stacked on the one it was opened from, so Goback returns to it. A window that is not a menu (the file browser) can register itself as the last
/// menu: back navigation then closes that window first. The navigator is the header's back button.
/// </summary>
public class MenusHolder : MonoBehaviour
{
    public enum NavigatorType
    {
        None,
        Back
    }

    public MenuController rootMenu;
    public Button navigatorButton;

    private readonly List<MenuController> _stack = new List<MenuController>();
    private readonly List<KeyValuePair<string, Action>> _lastMenus = new List<KeyValuePair<string, Action>>();

    public MenuController Current
    {
        get { return _stack.Count > 0 ? _stack[_stack.Count - 1] : null; }
    }

    void Awake()
    {
        foreach (MenuController menu in GetComponentsInChildren<MenuController>(true))
        {
            menu.Holder = this;
        }

        if (navigatorButton != null)
        {
            navigatorButton.onClick.AddListener(Goback);
        }
    }

    void Start()
    {
        if (rootMenu != null)
        {
            Show(rootMenu);
        }
    }

    /// <summary>
    /// Hides the current menu and shows the one given on top of it.
    /// </summary>
    public void Show(MenuController menu)
    {
        if (Current != null)
        {
            Current.Hide();
        }

        _stack.Remove(menu);
        _stack.Add(menu);
        SetupNavigator(NavigatorType.None);
        menu.Show();
        UpdateState();
    }

    /// <summary>
    /// Back navigation: a registered last menu is closed first (its action runs; it stays registered
    /// until RemoveFromLastMenu). Otherwise the current menu is hidden and the one below it shown; on
    /// the root menu nothing happens.
    /// </summary>
    public void Goback()
    {
        if (_lastMenus.Count > 0)
        {
            _lastMenus[_lastMenus.Count - 1].Value();
            return;
        }

        if (_stack.Count < 2)
        {
            return;
        }

        MenuController closing = Current;
        _stack.RemoveAt(_stack.Count - 1);
        closing.Hide();
        SetupNavigator(NavigatorType.None);
        Current.Show();
        UpdateState();
    }

    /// <summary>
    /// Shows the header's back button (Back) or hides it (None).
    /// </summary>
    public void SetupNavigator(NavigatorType type)
    {
        if (navigatorButton != null)
        {
            navigatorButton.gameObject.SetActive(type == NavigatorType.Back);
        }
    }

    public void AddLastMenu(string id, Action onBack)
    {
        _lastMenus.Add(new KeyValuePair<string, Action>(id, onBack));
    }

    public void RemoveFromLastMenu(string id)
    {
        _lastMenus.RemoveAll(m => m.Key == id);
    }

    private void UpdateState()
    {
        if (GameController.Instance != null)
        {
            GameController.Instance.menuState = _stack.Count > 1 ? MenuState.IN_MENU : MenuState.TITLE;
        }
    }
}
