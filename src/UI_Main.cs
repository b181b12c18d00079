/// <summary>
/// Names shared by the main-menu screens.
/// </summary>
public class UI_Main
{
    /// <summary>
    /// Sound ids of the menu's feedback sounds.
    /// </summary>
    public static class AudioType
    {
        public const int ButtonClick3 = LUI.DefaultSounds.buttonClick;
    }
}
