/*
 * Briefly grows a button to show peek text, then shrinks it back. ShowText works only while the
 * object is active in the hierarchy. It sets the text and restarts the IEShowText coroutine, first
 * stopping a running one and killing its tween. IEShowText tweens the size to OpenSize, waits
 * OpenIdleDuration, then tweens it to CloseSize. Init caches the RectTransform and Button the
 * first time they are needed, and Start routes the Button's clicks to historyOnClick.
 */
using System.Collections;
using TMPro;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ChatButton : ChatActionButton
{

    #region Fields
    [SerializeField] private TextMeshProUGUI ChatPeekText;
    public float OpenDuration = 0.3f, OpenIdleDuration = 1f, CloseDuration = 0.3f;
    Coroutine ShowTextRoutine;
    Tween ShowTextTween;
    #endregion

    #region Variables
    [Header("Animation")]
    public RectTransform OpenSize;
    public RectTransform CloseSize;
    public Ease OpenEase, CloseEase;
    RectTransform buttonRect;
    Button button;
    #endregion


    #region Unity CallBacks
    private void Start()
    {
        Init();
        // Assigning replaces the Button's event object, so listeners set on the Button itself are
        // swapped for historyOnClick.
        button.onClick = historyOnClick;
    }
    public override void ShowText(string text)
    {
        if (gameObject.activeInHierarchy)
        {
            ChatPeekText.text = text;

            if (ShowTextRoutine != null)
            {
                StopCoroutine(ShowTextRoutine);
                // The stopped sequence's tween goes too, so it does not fight the new one over the size.
                if (ShowTextTween.IsActive())
                    ShowTextTween.Kill();
            }
            ShowTextRoutine = StartCoroutine(IEShowText());
        }
    }
    IEnumerator IEShowText()
    {
        // With the default durations the whole peek takes 0.3 + 1 + 0.3 = 1.6 seconds. Each tween
        // is stored in ShowTextTween so that ShowText can kill it.
        var openTween = ShowTextTween = buttonRect.DOSizeDelta(OpenSize.sizeDelta, OpenDuration).SetEase(OpenEase);
        yield return openTween.WaitForCompletion();
        yield return new WaitForSeconds(OpenIdleDuration);
        var closeTween = ShowTextTween = buttonRect.DOSizeDelta(CloseSize.sizeDelta, CloseDuration).SetEase(CloseEase);
        yield return closeTween.WaitForCompletion();

    }
    void OnEnable()
    {
        Init();
        // Each enable starts from the closed size with no tween.
        buttonRect.sizeDelta = CloseSize.sizeDelta;
    }
    void Init()
    {
        if (buttonRect == null)
        {
            buttonRect = GetComponent<RectTransform>();
        }
        if (button == null)
        {
            button = GetComponent<Button>();
        }
    }
    #endregion
}
