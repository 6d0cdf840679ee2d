// Stand-in for the Google Play OBB downloader plug-in (expansion files): it looks for the expansion file under
// the device storage folder; its download is licence-checked and the licence server here always refuses.
using System.IO;
using System.Linq;
using DeadMosquito.AndroidGoodies;
using UnityEngine;

public interface IGooglePlayObbDownloader
{
    string PublicKey { get; set; }
    string GetExpansionFilePath();
    string GetMainOBBPath();
    string GetPatchOBBPath();
    string GetTmpMainOBBPath();
    void DeleteOldMainOBB();
    void FetchOBB();
}

public static class GooglePlayObbDownloadManager
{
    public static bool IsDownloaderAvailable() => Application.platform == RuntimePlatform.Android;
    public static IGooglePlayObbDownloader GetGooglePlayObbDownloader() => new StorageObbDownloader();

    class StorageObbDownloader : IGooglePlayObbDownloader
    {
        public string PublicKey { get; set; }

        public string GetExpansionFilePath()
        {
            string root = AGEnvironment.ExternalStorageDirectoryPath;
            return Directory.Exists(root) ? Path.Combine(root, "Android", "obb", Application.identifier) : null;
        }

        string Find(string kind)
        {
            string dir = GetExpansionFilePath();
            if (dir == null || !Directory.Exists(dir)) return null;
            return Directory.GetFiles(dir, kind + ".*." + Application.identifier + ".obb").OrderByDescending(f => f).FirstOrDefault();
        }

        public string GetMainOBBPath() => Find("main");
        public string GetPatchOBBPath() => Find("patch");
        public string GetTmpMainOBBPath()
        {
            string main = Find("main");
            return main != null && File.Exists(main + ".tmp") ? main + ".tmp" : null;
        }

        /// <summary>Deletes the main files of older versions, keeping the newest.</summary>
        public void DeleteOldMainOBB()
        {
            string dir = GetExpansionFilePath();
            if (dir == null || !Directory.Exists(dir)) return;
            foreach (var f in Directory.GetFiles(dir, "main.*." + Application.identifier + ".obb").OrderByDescending(f => f).Skip(1)) File.Delete(f);
        }

        /// <summary>The download asks the licence server first, which refuses: nothing is downloaded.</summary>
        public void FetchOBB() => Debug.LogError("[OBB] licence check refused: the expansion file cannot be downloaded");
    }
}
