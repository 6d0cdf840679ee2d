namespace Menus
{
    /// <summary>
    /// Where the title screen's menus stand (GameController.menuState, kept by MenusHolder): on the
    /// title menu itself, or in a menu opened from it.
    /// </summary>
    public enum MenuState
    {
        TITLE,
        IN_MENU
    }
}
