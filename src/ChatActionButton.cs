/*
 * Abstract base holding a click event, a string callback and an abstract ShowText.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public abstract class ChatActionButton : MonoBehaviour
{
    public Button.ButtonClickedEvent historyOnClick;
    public UnityAction<string> quickReplyOnEndEdit;
    public abstract void ShowText(string text);
}
