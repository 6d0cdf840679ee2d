/// <summary>
/// The look of the loading panel: Plain dims the screen and shows the message, PlainTransparent keeps
/// the screen visible behind it, Ad is the loader shown while an ad loads.
/// </summary>
public enum LoadingMode
{
    Plain,
    PlainTransparent,
    Ad
}
