/*
 * Decides, each time the app resumes, whether the Android expansion (OBB) files are present before
 * loading the main scene. A shared downloader is created on first resume. If the files exist, the
 * main scene loads. If a temporary main OBB path exists, fetching resumes at once. Otherwise a
 * popup asks the user to start the download. testAPK skips the check, and a
 * SceneTransitionController on the same object is required.
 */
using System.Collections.Generic;
using UnityEngine;

public class ExpansionController : MonoBehaviour {
	public string consolePublicKey;
	public bool withPatchFile;
	public bool testAPK;
	
	/// <summary>
	/// Static, so the downloader and its public key are created once and shared by every instance.
	/// </summary>
	private static IGooglePlayObbDownloader m_obbDownloader;
  	private SceneTransitionController _transition;

	private void Awake() {
		Debug.Log("[BUSSID] expansion controller awake");
		_transition = GetComponent<SceneTransitionController>();
	}

	private void Start() {
		Debug.Log("[BUSSID] expansion controller start");
	}

	private void OnApplicationPause(bool pause) {
		Debug.Log("[BUSSID] expansion handler pause " + pause);
		if (!pause) {
    		if(_transition == null)
    		{
        		Debug.LogError("[BUSSID] Scene transition controller has not been assigned to SceneTransition object");
    			return;
    		}

			if (testAPK) {
        _transition.LoadMain();
        return;
			}
			Debug.Log("[BUSSID] this is unity android");
			if (m_obbDownloader == null) {
				m_obbDownloader = GooglePlayObbDownloadManager.GetGooglePlayObbDownloader();
				m_obbDownloader.PublicKey = this.consolePublicKey;
			}

			if (IsExpansionFileExists()) {
				// The old main OBB is removed only after the current expansion files have been
				// confirmed.
				m_obbDownloader.DeleteOldMainOBB();
        _transition.LoadMain();
			} else {
				// A non-null temporary path skips the popup and goes straight to fetching.
				string path = m_obbDownloader.GetTmpMainOBBPath();
				if (path == null) {
					Debug.Log("[BUSSID] show download popup");
					ShowDownloadPopup();
				} else {
					Debug.Log("[BUSSID] tmp main not null alias " + path);
					m_obbDownloader.FetchOBB();
				}
			}
		}
	}

 	private void OnDestroy()
 	{
    		Debug.Log("[BUSSID] expansion handler destroyed");
 	}

    private void OnEnable()
    {
      	Debug.Log("[BUSSID] expansion handler enabled");
    }

    private void OnDisable()
    {
      	Debug.Log("[BUSSID] expansion handler disabled");
    }

	private bool IsExpansionFileExists()
	{
		// Off-device this reports the files as present, so the main scene still loads.
		if (!GooglePlayObbDownloadManager.IsDownloaderAvailable())
		{
			Debug.LogError("Use GooglePlayDownloader only on Android device!");
			return true;
		}

		string expPath = m_obbDownloader.GetExpansionFilePath();
		if (expPath == null)
		{
			Debug.LogError("External storage is not available!");
			return false;
		}
		else
		{
			string filepath = m_obbDownloader.GetMainOBBPath();
			if (filepath == null)
			{
				return false;
			}
			
			// With withPatchFile set, a missing patch file counts as missing expansion even when
			// the main file exists.
			if (withPatchFile)
			{
				string filepath2 = m_obbDownloader.GetPatchOBBPath();
				if (filepath2 == null)
				{
					return false;
				}
			}
		}

		return true;
	}

	private void ShowDownloadPopup() {
		UIEvent.ShowPopup ev = new UIEvent.ShowPopup();
		ev.parameter.mode = PopupMode.Notification;
		ev.parameter.translateLanguage = false;
		ev.parameter.pauseGameState = false;
		if (Application.systemLanguage == SystemLanguage.Indonesian) {
			ev.parameter.title = "PERHATIAN";
			ev.parameter.message = "Sumber daya tambahan diperlukan, tab OK untuk mengunduh.";
		} else {
			ev.parameter.title = "WARNING";
			ev.parameter.message = "Additional resources is required, tab OK to download.";
		}
		// The single OK action starts the fetch. The popup does not pause the game, and its text
		// is picked by system language without a translation lookup.
		ev.parameter.actions = new List<PopupAction>() {
			new PopupAction("OK",delegate() {
				m_obbDownloader.FetchOBB();
			}, true, false, default(Color32?), null, false)
		};
		EventManager.TriggerEvent(ev);
	}
}
