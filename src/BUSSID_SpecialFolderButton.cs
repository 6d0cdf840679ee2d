using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A shortcut button of the in-game file browser: pressing it opens customPath there.
/// </summary>
[RequireComponent(typeof(Button))]
public class BUSSID_SpecialFolderButton : MonoBehaviour
{
    public string customPath;

    void Awake()
    {
        GetComponent<Button>().onClick.AddListener(OpenFolder);
    }

    public void OpenFolder()
    {
        FileBrowser_UI.Instance.OpenFolder(customPath);
    }
}
