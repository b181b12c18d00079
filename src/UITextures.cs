/// <summary>
/// Ids of the shared UI buttons; buttonClose is the sound of a close button.
/// </summary>
public static class UITextures
{
    public const int buttonClose = LUI.DefaultSounds.windowClose;
}
