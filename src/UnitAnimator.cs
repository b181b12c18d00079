/// <summary>
/// Named animation ids of units.
/// </summary>
public class UnitAnimator
{
    public enum Animation
    {
        // The ranged shot, as played for a bow shot at a target.
        attack1 = 53,
        crossbowAttack = 53
    }
}
