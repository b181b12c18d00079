/// <summary>
/// Named buff ids used by the Gabrius encounters.
/// </summary>
public static class BuffHandler
{
    public static class Buff
    {
        public const int Poison = BuffIds.Poison;
        // The crypt's damage stone: more damage against the undead.
        public const int Miasma = BuffIds.DamageVsUndead;
        // Ancient Healing, the heal over time the Lady's druids put on the boss; the dagger removes it.
        public const int FinalBossLadyBuff = BuffIds.GabriusDruidCircleHeal;
        // Incantation of Frailty, the Lord's weakening; while it holds the boss does not teleport.
        public const int FinalBossLordBuff = BuffIds.GabriusFinalBattleWeakness;
    }
}
