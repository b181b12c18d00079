namespace Scripts.UI.Actionbar
{
    /// <summary>
    /// Ability ids that the action bar is filled with by name.
    /// </summary>
    public static class AbilityIds
    {
        public const int RosalindsMortarPlayer251 = 251;
    }
}
