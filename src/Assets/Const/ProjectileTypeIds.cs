/*
 * Holds integer ids for projectile kinds as constants with no behaviour.
 */
namespace Assets.Const
{
    /// <summary>
    /// The values are not a contiguous run and are not declared in numeric order: SwordThrow (9)
    /// follows ExplosiveArrow (10), and Diminish (45) follows ThornyVinesArrow (47). Every value
    /// shown is distinct and 0 is NullProjectile, so a new id has to be checked against the whole
    /// list rather than taken as one more than the last line.
    /// </summary>
    public class ProjectileTypeIds
    {
            public const int NullProjectile = 0;
            public const int FireBall = 1;

            public const int ExplosiveArrow = 10;
            public const int SwordThrow = 9;

            public const int IceArrow = 12;

            public const int FireArrowAbility = 11;
            public const int ElectricArrow = 13;

            public const int PoisonArrow = 14;
            public const int WeaknessArrow = 15;

            public const int GuardFreezeArrow = 17;

            public const int HuntingNet = 19;
            public const int PiercingShot = 20;

            public const int ElementalGrimHeal = 22;

            public const int GolemStun = 29;

            public const int VampiricArrow = 32;
            public const int VampiricArrowReturn = 33;

            public const int Ooze = 35;

            public const int BalSardanWand = 36;

            public const int EntStrangleVine = 37;

            public const int ViperSnakeBite = 38;

            public const int TorchThrow = 39;

            public const int PsychicGlyph = 40;

            public const int FireArrow = 41;

            public const int FriendlySnowball = 42;
            public const int AggressiveSnowball = 43;

            public const int VenomArrow = 46;
            public const int ThornyVinesArrow = 47;

            public const int Diminish = 45;
            public const int HealingBird48 = 48;
            public const int WoundingShot56 = 56;

    }

}
