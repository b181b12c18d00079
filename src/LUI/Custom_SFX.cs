namespace LUI
{
    /// <summary>
    /// Sound ids that the LUI windows and toggles play, taken from the default sounds.
    /// </summary>
    public static class Custom_SFX
    {
        public const int window_Open = DefaultSounds.windowOpen;
        public const int window_Close = DefaultSounds.windowClose;
        public const int toggleOn = DefaultSounds.buttonClick;
        public const int toggleOff = DefaultSounds.buttonClick;
    }
}
