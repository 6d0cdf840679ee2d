using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The full-screen loading bar. Each UIEvent.FullScreenLoading shows the loading screen and runs the
/// bar from the event's start to its end progress (0 to 100); once the bar has reached 100 the screen
/// hides and UIEvent.FullScreenLoadingFinished is raised.
/// </summary>
public class LoadingListener : MonoBehaviour
{
    /// <summary>The screen in use; the last one shown stays set after it hides.</summary>
    public GameObject FullScreenLoading;
    public Image FullScreenBar;
    public Text messageText;
    /// <summary>Progress points the bar runs a second.</summary>
    public float fillSpeed = 100f;

    float _progress;
    float _target;
    bool _loading;

    void Awake()
    {
        EventManager.AddListener<UIEvent.FullScreenLoading>(OnFullScreenLoading);
    }

    void OnDestroy()
    {
        EventManager.RemoveListener<UIEvent.FullScreenLoading>(OnFullScreenLoading);
    }

    void OnFullScreenLoading(UIEvent.FullScreenLoading e)
    {
        _progress = e.startProgress;
        _target = e.endProgress;
        _loading = true;

        if (FullScreenLoading != null)
        {
            FullScreenLoading.SetActive(true);
        }

        if (messageText != null)
        {
            messageText.text = e.message;
        }

        ShowProgress();
    }

    void Update()
    {
        if (!_loading) return;

        _progress = Mathf.MoveTowards(_progress, _target, fillSpeed * Time.unscaledDeltaTime);
        ShowProgress();

        if (_progress >= 100f)
        {
            _loading = false;

            if (FullScreenLoading != null)
            {
                FullScreenLoading.SetActive(false);
            }

            if (messageText != null)
            {
                messageText.text = string.Empty;
            }

            EventManager.TriggerEvent(new UIEvent.FullScreenLoadingFinished());
        }
    }

    void ShowProgress()
    {
        if (FullScreenBar != null)
        {
            FullScreenBar.fillAmount = _progress / 100f;
        }
    }
}
