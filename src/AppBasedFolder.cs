using System;
using UnityEngine;

/// <summary>
/// A file-browser folder of another app. name is the app's external link (its BundleId says
/// whether the app is installed) and the folder's name in external storage; folder is its button.
/// </summary>
[Serializable]
public class AppBasedFolder
{
    public string name;
    public GameObject folder;
}
