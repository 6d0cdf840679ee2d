using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fades the screen to and from black. CameraFadeAdd puts the fade overlay (CameraFadeObj) over the
/// screen, clear at first; CameraFadeTo moves its opacity to the amount over the given seconds, calling
/// onStart first and onComplete at the end; CameraFadeDestroy takes the overlay away. Lives across
/// scene loads; made on first use.
/// </summary>
public class CameraFade : MonoBehaviour
{
    private static CameraFade _instance;

    public static CameraFade Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("CameraFade");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<CameraFade>();
            }

            return _instance;
        }
    }

    /// <summary>
    /// The overlay while one is on screen; null otherwise.
    /// </summary>
    public GameObject CameraFadeObj { get; private set; }

    private Image _image;
    private Coroutine _fade;

    /// <summary>
    /// The overlay's opacity: 0 clear, 1 black.
    /// </summary>
    public float Alpha
    {
        get { return _image != null ? _image.color.a : 0f; }
    }

    /// <summary>
    /// Adds the overlay, clear, showing the texture (black when none). An overlay already on screen is
    /// kept as it is.
    /// </summary>
    public void CameraFadeAdd(Texture2D texture = null)
    {
        if (CameraFadeObj != null)
        {
            return;
        }

        CameraFadeObj = new GameObject("CameraFadeObj");
        CameraFadeObj.transform.SetParent(transform, false);
        Canvas canvas = CameraFadeObj.AddComponent<Canvas>();
        canvas.sortingOrder = short.MaxValue;
        _image = CameraFadeObj.AddComponent<Image>();
        if (texture != null)
        {
            _image.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }
        _image.color = new Color(0f, 0f, 0f, 0f);
    }

    /// <summary>
    /// Fades the overlay (added if missing) to the amount over time seconds, replacing a fade under
    /// way. onUpdate gets the opacity each frame; with realtime the fade runs on unscaled time.
    /// </summary>
    public void CameraFadeTo(float amount, float time = 1f, Action onStart = null, Action onComplete = null,
        Action<float> onUpdate = null, bool realtime = false)
    {
        CameraFadeAdd();

        if (_fade != null)
        {
            StopCoroutine(_fade);
        }

        _fade = StartCoroutine(Fade(amount, time, onStart, onComplete, onUpdate, realtime));
    }

    private IEnumerator Fade(float amount, float time, Action onStart, Action onComplete, Action<float> onUpdate, bool realtime)
    {
        if (onStart != null)
        {
            onStart();
        }

        float from = Alpha;
        float elapsed = 0f;
        while (elapsed < time)
        {
            yield return null;
            elapsed += realtime ? Time.unscaledDeltaTime : Time.deltaTime;
            SetAlpha(Mathf.Lerp(from, amount, time > 0f ? elapsed / time : 1f));
            if (onUpdate != null)
            {
                onUpdate(Alpha);
            }
        }

        SetAlpha(amount);
        _fade = null;

        if (onComplete != null)
        {
            onComplete();
        }
    }

    private void SetAlpha(float a)
    {
        if (_image == null)
        {
            return;
        }

        Color c = _image.color;
        c.a = a;
        _image.color = c;
    }

    /// <summary>
    /// Stops a fade under way and takes the overlay away.
    /// </summary>
    public void CameraFadeDestroy()
    {
        if (_fade != null)
        {
            StopCoroutine(_fade);
            _fade = null;
        }

        if (CameraFadeObj != null)
        {
            Destroy(CameraFadeObj);
        }

        CameraFadeObj = null;
        _image = null;
    }
}
