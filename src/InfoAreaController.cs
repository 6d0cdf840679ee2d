/*
 * Slides a notification panel in and out on UI events. ShowNotification sets the message, moves
 * targetRect to endPos and sets up the optional action button, and HideNotification moves the
 * panel back to startPos.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class InfoAreaController : MonoBehaviour
{
    [SerializeField] private RectTransform targetRect, startPos, endPos;
    [SerializeField] private Button actionButton;
    [SerializeField] private Text InfoText;

    private Tween tween;

    private void Start()
    {
        EventManager.AddListener<UIEvent.ShowNotification>(OnShowNotification);
        EventManager.AddListener<UIEvent.HideNotification>(OnHideNotification);
    }

    private void OnDestroy()
    {
        EventManager.RemoveListener<UIEvent.ShowNotification>(OnShowNotification);
        EventManager.RemoveListener<UIEvent.HideNotification>(OnHideNotification);
    }

    void OnShowNotification(UIEvent.ShowNotification eve)
    {
        InfoText.text = eve.InfoText;

        // Kills a slide still in progress, so a show right after a hide, or the reverse, never
        // leaves two tweens moving the panel.
        if (tween != null && tween.IsActive())
            tween.Kill();

        // SetUpdate(true) runs the tween on unscaled time, so it still moves while the time scale
        // is zero.
        this.tween = targetRect.DOMove(endPos.position, .3f).SetEase ( Ease.OutQuart ).SetUpdate ( true );

        // Clears the previous notification's action, so a tap runs only the current one.
        actionButton.onClick.RemoveAllListeners();

        if (eve.OnAction != null)
        {
            Text t = actionButton.GetComponentInChildren<Text>();
            if (t != null)
            {
                if (eve.ActionText != null && eve.ActionText != string.Empty)
                    t.text = eve.ActionText;
                else
                    t.text = "OK";
            }

            actionButton.gameObject.SetActive(true);
            actionButton.onClick.AddListener(delegate { eve.OnAction(); });
        }
        else
        {
            actionButton.gameObject.SetActive(false);
        }
    }

    void OnHideNotification(UIEvent.HideNotification eve)
    {
        if (tween != null && tween.IsActive())
            tween.Kill();

        this.tween = targetRect.DOMove(startPos.position, .3f).SetEase(Ease.InQuart).SetUpdate(true);
    }
}
