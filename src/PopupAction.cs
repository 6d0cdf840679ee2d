using System;
using UnityEngine;

/// <summary>
/// One button of a popup: its text (a language key unless translateLanguage is false) and the function
/// it runs. A pressed button closes its popup first, unless isAutoCloseOnCLick is false; then the
/// function runs (it may open the next popup). color tints the button and buttonImage puts an icon on
/// it.
/// </summary>
[Serializable]
public class PopupAction
{
    /// <summary>
    /// An icon on a popup button: the sprite's name, its position on the button and its size.
    /// </summary>
    [Serializable]
    public class ButtonImage
    {
        public string spriteName;
        public Vector2 position;
        public Vector2 size;
    }

    public string text;
    public Action function;
    public bool isAutoCloseOnCLick = true;
    public bool isDisabled;
    public Color32? color;
    public ButtonImage buttonImage;
    public bool translateLanguage = true;

    public PopupAction()
    {
    }

    /// <summary>
    /// keepOpen leaves the popup open after the press (a prompt that stays until its work is done);
    /// disabled shows the button without letting it be pressed.
    /// </summary>
    public PopupAction(string text, Action function, bool keepOpen = false, bool disabled = false,
        Color32? color = null, ButtonImage buttonImage = null, bool translateLanguage = true)
    {
        this.text = text;
        this.function = function;
        this.isAutoCloseOnCLick = !keepOpen;
        this.isDisabled = disabled;
        this.color = color;
        this.buttonImage = buttonImage;
        this.translateLanguage = translateLanguage;
    }
}
