using BusSimulator.Menu;
using System;
using System.Collections;
using DeadMosquito.AndroidGoodies;
using UnityEngine;

/// <summary>
/// A menu controller class for Garage Submenus.
/// </summary>
public class GarageSubMenu : MenuController
{
    /// <summary>
    /// The file browser filters.
    /// </summary>
    public FileBrowser_UI.Filter[] fileBrowserFilters;

    /// <summary>
    /// The special folders.
    /// </summary>
    public GameObject[] specialFolders;

    /// <summary>
    /// The app based folder needed by the file browser.
    /// </summary>
    public AppBasedFolder[] appBasedFolder;

    /// <summary>
    /// The tab handler.
    /// </summary>
    public GarageTabs tabHandler;

    /// <summary>
    /// The tab indicator.
    /// </summary>
    public GameObject tabIndicator;

    /// <summary>
    /// The cart reference.
    /// </summary>
    public Cart cart;

    /// <summary>
    /// Picks a file using the device's native app.
    /// </summary>
    public virtual void ShowNativeApp() { }

    /// <summary>
    /// Handles when a file is selected.
    /// </summary>
    /// <param name="filePath"></param>
    public virtual void OnFilePicked(string filePath) { }

    /// <summary>
    /// Shows the tab.
    /// </summary>
    public virtual void ShowTab() { }

    /// <summary>
    /// Hides the tab.
    /// </summary>
    public virtual void HideTab() { }

    /// <summary>
    /// Hides the tab based on the target tab.
    /// </summary>
    /// <param name="targetTab"></param>
    public virtual void HideTab(int targetTab) { }

    /// <summary>
    /// Show customizable file picker options.
    /// </summary>
    public virtual void ShowFilePickerOptions()
    {
        // Offers the device's own picker through the ShowNativeApp override, or the in-game file
        // browser.
        EventManager.TriggerEvent(new UIEvent.ShowPopup()
        {
            mode = PopupMode.Notification,
            title = "popuptitle_alternatebrowse",
            message = "warning_alternatebrowse",
            showCloseButton = true,
            actions = new System.Collections.Generic.List<PopupAction>()
            {
                new PopupAction()
                {
                    text = "popup_devicegallery",
                    function = PickWithNativeApp,
                    isAutoCloseOnCLick = true
                },
                new PopupAction()
                {
                    text = "popup_bussidfilemanager",
                    function = PickWithBUSSIDFileManager,
                    isAutoCloseOnCLick = true
                }
            }
        });
    }

    /// <summary>
    /// Picks the file using device's native file manager.
    /// </summary>
    public virtual void PickWithNativeApp()
    {
        ShowNativeApp();
    }

    /// <summary>
    /// Picks the file using in-game file manager.
    /// </summary>
    public virtual void PickWithBUSSIDFileManager()
    {
        // The browser is registered as the last menu so back navigation closes its window. It is
        // removed again once the browser closes.
        Holder.AddLastMenu("FileBrowser", () => { FileBrowser_UI.Instance.HideWindow(null); });
        EventManager.TriggerEvent(new UIEvent.ShowDisplayHeader() { showAllHeader = false, showTitle = false });

        // The filters are copied into a new array, so each call replaces the browser's earlier
        // filters without sharing this menu's array.
        FileBrowser_UI.Instance._tFilters = new FileBrowser_UI.Filter[fileBrowserFilters.Length];
        fileBrowserFilters.CopyTo(FileBrowser_UI.Instance._tFilters, 0);
        FileBrowser_UI.Instance.AddFilterList();

        // Special folders are visible only while browsing. The coroutine hides them again.
        foreach (GameObject folder in specialFolders)
        {
            folder.SetActive(true);
        }

        // Set the app based folders here in runtime.
        foreach (AppBasedFolder appFolder in appBasedFolder)
        {
            var link = Database.GetExternalLink(appFolder.name);
            Debug.Log("picker - bundle id " + link.BundleId);

            // An app-based folder is shown only when the package named by its link's BundleId is
            // installed. Its path is the external storage directory joined with the folder's name.
            if (AGDeviceInfo.IsPackageInstalled(link.BundleId))
            {
                BUSSID_SpecialFolderButton button = appFolder.folder.GetComponent<BUSSID_SpecialFolderButton>();

                if (button != null)
                {
                    button.customPath = System.IO.Path.Combine(AGEnvironment.ExternalStorageDirectoryPath, appFolder.name);
                    Debug.Log("picker - custom path " + button.customPath);
                }

                appFolder.folder.SetActive(true);
            }
        }

        FileBrowser_UI.Instance.ShowWindow(
            "/storage", 
            FileBrowser_UI.ToDisplay.Both, 
            FileBrowser_UI.FetchMode.SelectFile, 
            ""
        );

        // LoadBus is hidden while browsing and restored after the browser closes.
        TitleScreenController.Instance.LoadBus.gameObject.SetActive(false);
        StartCoroutine(WaitForFileManagerResult());
    }

    private IEnumerator WaitForFileManagerResult()
    {
        // Polls once per frame until the browser window closes.
        while (FileBrowser_UI.Instance._bIsOpen)
        {
            yield return null;
        }
        
        foreach (GameObject folder in specialFolders)
        {
            folder.SetActive(false);
        }

        foreach (AppBasedFolder appFolder in appBasedFolder)
        {
            appFolder.folder.SetActive(false);
        }

        TitleScreenController.Instance.LoadBus.gameObject.SetActive(true);
        EventManager.TriggerEvent(new UIEvent.ShowDisplayHeader() { showAllHeader = true, showTitle = false });
        Holder.RemoveFromLastMenu("FileBrowser");
        // Cleanup runs before OnFilePicked, so overrides see the header and the menus already
        // restored.
        OnFilePicked(FileBrowser_UI.Instance._sResult);
    }
}
