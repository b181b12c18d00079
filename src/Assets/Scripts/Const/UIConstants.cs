/*
 * Named text sizes, from massive (40) down to small (20), for UI text.
 */
namespace Assets.Scripts.Const
{
    public class UIConstants
    {
        public const int textSize_massive = 40;
        public const int textSize_large2 = 30;
        public const int textSize_large1 = 26;
        public const int textSize_regular = 23;
        public const int textSize_small = 20;
    }
}
