// Stand-in for the file-browser asset's FileBrowser_UI (in-game file manager): lists a folder's files by filter
// and returns the chosen path. "/storage" is the device's storage: the storage folder setting (AGEnvironment).
using System;
using System.IO;
using System.Linq;
using DeadMosquito.AndroidGoodies;
using UnityEngine;
using UnityEngine.UI;

public class FileBrowser_UI : MonoBehaviour
{
    /// <summary>A named file filter: the extensions it lets through (without the dot).</summary>
    [Serializable]
    public class Filter
    {
        public string name;
        public string[] extensions;
    }

    public enum ToDisplay { Files, Folders, Both }
    public enum FetchMode { SelectFile, SelectFolder }

    public static FileBrowser_UI Instance;

    /// <summary>The filters offered; AddFilterList takes them in and the first one applies.</summary>
    public Filter[] _tFilters = new Filter[0];
    /// <summary>True while the window is open.</summary>
    public bool _bIsOpen;
    /// <summary>The chosen path; empty or null when the window closed without a choice.</summary>
    public string _sResult;

    /// <summary>The window, shown while open; the list's rows are made under entryParent, one Button a row.</summary>
    public GameObject window;
    public Transform entryParent;
    public Text pathText;

    Filter currentFilter;
    ToDisplay display = ToDisplay.Both;
    FetchMode fetchMode = FetchMode.SelectFile;
    string currentFolder;

    void Awake()
    {
        Instance = this;
        window.SetActive(false);
    }

    public void AddFilterList()
    {
        currentFilter = _tFilters.Length > 0 ? _tFilters[0] : null;
    }

    public void ShowWindow(string path, ToDisplay toDisplay, FetchMode mode, string title)
    {
        display = toDisplay;
        fetchMode = mode;
        _sResult = string.Empty;
        _bIsOpen = true;
        window.SetActive(true);
        OpenFolder(path);
    }

    /// <summary>Closes the window with the result given (null: no choice).</summary>
    public void HideWindow(string result)
    {
        _sResult = result;
        _bIsOpen = false;
        window.SetActive(false);
    }

    /// <summary>Lists a folder: "..", its folders, then its files that pass the filter.</summary>
    public void OpenFolder(string path)
    {
        currentFolder = LocalPath(path);
        if (pathText != null) pathText.text = currentFolder;

        foreach (Transform row in entryParent.Cast<Transform>().ToArray()) Destroy(row.gameObject);

        AddRow("..", () => OpenFolder(Path.GetDirectoryName(currentFolder) ?? currentFolder));
        if (fetchMode == FetchMode.SelectFolder) AddRow("[select]", () => HideWindow(currentFolder));
        AddRow("[cancel]", () => HideWindow(null));

        if (!Directory.Exists(currentFolder)) return;
        if (display != ToDisplay.Files)
            foreach (string folder in Directory.GetDirectories(currentFolder).OrderBy(f => f, StringComparer.Ordinal))
            {
                string target = folder;
                AddRow(Path.GetFileName(folder) + "/", () => OpenFolder(target));
            }
        if (display != ToDisplay.Folders && fetchMode == FetchMode.SelectFile)
            foreach (string file in Directory.GetFiles(currentFolder).Where(Passes).OrderBy(f => f, StringComparer.Ordinal))
            {
                string target = file;
                AddRow(Path.GetFileName(file), () => HideWindow(target));
            }
    }

    bool Passes(string file)
    {
        if (currentFilter == null || currentFilter.extensions == null || currentFilter.extensions.Length == 0) return true;
        string ext = Path.GetExtension(file).TrimStart('.');
        return currentFilter.extensions.Any(e => string.Equals(e.TrimStart('.'), ext, StringComparison.OrdinalIgnoreCase));
    }

    void AddRow(string label, Action onClick)
    {
        var row = new GameObject(label);
        row.transform.SetParent(entryParent, false);
        row.AddComponent<Text>().text = label;
        row.AddComponent<Button>().onClick.AddListener(() => onClick());
    }

    static string LocalPath(string path)
    {
        if (path == "/storage" || path.StartsWith("/storage/"))
            return Path.Combine(AGEnvironment.ExternalStorageDirectoryPath, path.Substring("/storage".Length).TrimStart('/'));
        return path;
    }
}
