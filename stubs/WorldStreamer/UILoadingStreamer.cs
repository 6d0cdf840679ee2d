// Stand-in for the World Streamer asset's UILoadingStreamer (its loading screen, not rebuilt here): while its
// object is active it shows the streamers' progress on its bar; once they have all loaded it raises onDone and
// hides itself.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UILoadingStreamer : MonoBehaviour
{
    public Streamer[] streamer = new Streamer[0];
    public Image progressImg;
    public UnityEvent onDone = new UnityEvent();

    void Update()
    {
        float progress = 1f;
        foreach (Streamer s in streamer)
        {
            if (s != null)
            {
                progress = Mathf.Min(progress, s.LoadingProgress);
            }
        }

        if (progressImg != null)
        {
            progressImg.fillAmount = progress;
        }

        if (progress >= 1f)
        {
            onDone.Invoke();
            gameObject.SetActive(false);
        }
    }
}
