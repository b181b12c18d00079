/// <summary>
/// Named buff ids for the debug toggles: Immortal is Invincibility, which zeroes every hit taken,
/// and FullLoot is the developer loot-all buff.
/// </summary>
public static class Buffs
{
    public static class BuffType
    {
        public const int Immortal = BuffIds.Invincibility;
        public const int FullLoot = BuffIds.DevLootAll;
    }
}
