/*
 * While enabled, marks the game as loading and pauses all audio. On disable it clears every
 * listener of the sibling UILoadingStreamer's onDone event and resumes audio.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using BusSimulator.Modules;
using BusSimulator;

public class BUSSIDLoadingStreamer : MonoBehaviour
{

    UnityEvent _onDone;
    int adsToShow;

    void OnEnable()
    {
        GameController.Instance.GameState = GameState.ON_LOADING;

        _onDone = GetComponent<UILoadingStreamer>().onDone;
        AudioListener.pause = true;
    }

    public void RemoveLoadingListener()
    {
        // The null check lets this run before OnEnable has cached the event.
        if (_onDone != null)
            _onDone.RemoveAllListeners();
    }

    void OnDisable ()
    {
        _onDone.RemoveAllListeners();
        AudioListener.pause = false;
    }
}
