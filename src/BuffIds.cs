/*
 * Gives names to integer buff ids as compile-time constants. They are read as BuffIds.Name without
 * any instance, so the MonoBehaviour base plays no part in using them. No two names share a value.
 * Because they are const, each number is built into the code that uses the name.
 */
using UnityEngine;

public class BuffIds : MonoBehaviour
{
	/// <summary>
	/// The list runs down from here. 120 is the first value above every id, so a new buff can take
	/// it without colliding with an existing one.
	/// </summary>
	public const int LightRayHit = 119;
	public const int DragonFireShieldProc = 118;
	public const int DragonFireShield = 117;
	public const int RangedImmunity = 116;
	public const int PhysicalImmunity = 115;
	public const int Blightpowder = 114;
	public const int WeaknessRanged = 113;
	public const int WeaknessMagical = 112;
	public const int AmbusherSwordSpecial = 111;
	public const int Frozen = 110;
	public const int FrozenArrows = 109;
	public const int AfkBandage = 108;
	public const int EagleFurnitureSpeedBoost = 107;
	public const int BattleMasterPotion = 106;
	public const int BarbarianAmpoulePotion = 105;
	public const int HealthRegenPotion = 104;
	public const int DeadMansTonicPotion = 103;
	public const int PoisonImmunity = 102;
	public const int CritialPotion = 101;
	public const int PoisonedDagger = 100;
	public const int Invincibility = 99;
	public const int OgreBerserkBerserking = 98;
	public const int IceChainCooldown = 97;
	public const int IceChainHit = 96;
	public const int MagicTraitMegaShield = 95;
	public const int DefenceTraitMegaShield = 94;
	public const int GreywallRitualBookStackingDebuff = 93;
	public const int GreywallRitualBookHealDebuff = 92;
	public const int RangedDamageAfterKillTrait = 91;
	/// <summary>
	/// The number, not the name, is the id. Renaming a constant leaves its value unchanged, while
	/// changing a value changes the meaning of that name wherever it is used.
	/// </summary>
	public const int Q54TenSecondPoisonThatKillsYouIfYouDontHealAlsoBlocksHealthRegenLol = 90;
	public const int GOGPlague = 89;
	public const int AllAccuracyBuff = 88;
	public const int GOGBufferSlow = 87;
	public const int GOGBufferHeal = 86;
	public const int GOGBufferDmg = 85;
	public const int AmpouleOfRangedResistance = 84;
	public const int GreywallReflect = 83;
	public const int Fear = 82;
	public const int ExtremeDrunk = 81;
	public const int MistywoodLocalDish = 80;
	public const int GrainwaterLocalDishDrunkRage = 79;
	public const int TimberwellLocalDish = 78;
	public const int GrainwaterLocalDish = 77;
	public const int RatcliffeLocalDish = 76;
	public const int Pathfinding = 75;
	public const int LuminescentFishingWorms = 74;
	public const int PotionSwiftness = 73;
	public const int Q89TrophySpeedBoost = 72;
	public const int FishingWorms = 71;
	public const int ManaRegenBoostTraitSpell = 70;
	public const int RangedDamageBoostTraitSpell = 69;
	public const int PhysicalDamageBoostTraitSpell = 68;
	public const int GatheringXpBoost = 67;
	public const int SilderstoneMiningBuff = 66;
	public const int Bleed = 65;
	public const int GabriusMegaPoison = 64;
	public const int GabriusDruidCircleHeal = 63;
	public const int EloriaPoisonPlantMegaPoison = 62;
	public const int GabriusFinalBattleWeakness = 61;
	public const int MonolithPowerGemGreen = 60;
	public const int MonolithPowerGemMana = 59;
	public const int MonolithPowerGemDamage = 58;
	public const int AggroImmunity = 57;
	public const int PotionRangedResistance = 56;
	public const int PotionMagicResistance = 55;
	public const int PotionPhysicalResistance = 54;
	public const int PotionRangedDamage = 53;
	public const int PotionMagicDamage = 52;
	public const int PotionPhysicalDamage = 51;
	public const int PotionRangedAccuracy = 50;
	public const int PotionMagicAccuracy = 49;
	public const int PotionPhysicalAccuracy = 48;
	/// <summary>
	/// These two ids are ordinary constants like the rest, and nothing in this class limits where
	/// they can be used.
	/// </summary>
	public const int DevLootAll = 47;
	public const int DevEpicBuffOfMegaStrengthInstaKill = 46;
	public const int MeleeDamageAfterKillTrait = 45;
	public const int MagicDamageAfterKillTrait = 44;
	public const int GabriusStaffBuff = 43;
	public const int Slow = 42;
	public const int BalanceOfNatureWoozyface = 41;
	public const int PhysicalDamage = 40;
	public const int DamageVsUndead = 39;
	public const int ArbekiteHammerXpBoostCooldown = 38;
	public const int Nightsight = 37;
	public const int TurboNuts = 36;
	public const int FlameArrows = 35;
	public const int ManaFood = 34;
	public const int WeaknessAll = 33;
	public const int AllDamageBuff = 32;
	public const int DrainMana = 31;
	public const int OnFire = 30;
	public const int Rest = 29;
	public const int HpRegen = 28;
	public const int Stability = 27;
	public const int RestoreManaFromTakingDamage = 26;
	public const int Food = 25;
	public const int AmpouleOfPhysicalResistance = 24;
	public const int AmpouleOfMagicalResistance = 23;
	public const int Drunk = 22;
	public const int RangedShield = 21;
	public const int PhysicalShield = 20;
	public const int MagicShield = 19;
	public const int Regret = 18;
	/// <summary>
	/// Stealth is listed after AccuracyMagical even though its value is higher. The order of the
	/// lines has no effect on the values.
	/// </summary>
	public const int AccuracyMagical = 16;
	public const int Stealth = 17;
	public const int Poison = 15;
	public const int XPBoost = 14;
	public const int Hidden = 13;
	public const int SelfDestruct = 12;
	/// <summary>
	/// WeaknessPhysical takes 10, and no name here uses 11.
	/// </summary>
	public const int WeaknessPhysical = 10;
	public const int Root = 9;
	public const int ShieldBlock = 8;
	public const int Knockback = 7;
	public const int LoseConcentration = 6;
	public const int SpeedBuff = 5;
	public const int Roids = 4;
	public const int HpRegenSpell = 3;
	/// <summary>
	/// Stun has the lowest value, and no name here uses 1 or 0.
	/// </summary>
	public const int Stun = 2;


}
