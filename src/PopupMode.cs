/// <summary>
/// The look of a popup: a plain notice or an error.
/// </summary>
public enum PopupMode
{
    Notification,
    Error
}
