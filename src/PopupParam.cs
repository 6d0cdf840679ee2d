using System;
using System.Collections.Generic;

/// <summary>
/// What a popup shows (UIEvent.ShowPopup). Title and message are language keys, translated by the
/// interface unless translateLanguage is false (an unknown key shows as it is). While the popup is
/// open the game is paused, unless pauseGameState is false. closeAction runs when the close button is
/// pressed.
/// </summary>
[Serializable]
public class PopupParam
{
    public PopupMode mode;
    public string title;
    public string message;
    public List<PopupAction> actions;
    public bool showCloseButton;
    public Action closeAction;
    public bool translateLanguage = true;
    public bool pauseGameState = true;
}
