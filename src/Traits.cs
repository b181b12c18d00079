/*
 * Tracks which traits the player has unlocked and applies their effects to the player. Trait
 * templates come from Traits*.xml files and from a hardcoded set added in Start, and the ids in
 * unlockedTraits drive stat changes, one-time rewards and effects that fire on timers or events.
 * AddTrait and RemoveTrait change the unlocked list and the player's stats together. LoadTraits
 * replays a saved list through AddTrait in loading mode, so one-time rewards are not granted
 * again. The static instance set in Awake is what the event hooks use to query traits, and Start
 * schedules the repeating ticks by method name.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using System.Linq;
using UnityEngine.UI;
using System;
using JetBrains.Annotations;
using UnityEngine.EventSystems;
using System.IO;
using static Traits;
using Random = UnityEngine.Random;

/// <summary>
/// Unity calls Awake before Start on the same object, so instance is set before templates load and
/// the repeating calls are scheduled.
/// </summary>
public class Traits : MonoBehaviour
{
    /// <summary>
    /// Holds one template per trait id, filled first by LoadTraitTemplates and then by Start. Keys
    /// must be unique: Dictionary.Add throws ArgumentException on a repeated id, whether it comes
    /// from two XML files or from an XML id that Start also adds.
    /// </summary>
    public Dictionary<int, Trait> traitTemplates = new Dictionary<int, Trait>();
    /// <summary>
    /// Lists the ids the player holds, in unlock order. AddTrait appends only ids that are not
    /// already present, so the list has no duplicates as long as it is changed only through
    /// AddTrait and RemoveTrait.
    /// </summary>
    public List<int> unlockedTraits = new List<int>();

    /// <summary>
    /// Set in Awake to the last Traits component that woke. The hooks below read traits through
    /// this reference rather than through this.
    /// </summary>
    public static Traits instance;

    /// <summary>
    /// Logs and returns null for an unknown id, so callers must check the result; AddTrait does,
    /// and stops at that point.
    /// </summary>
    public Trait GetTemplate(int id)
    {
        if (traitTemplates.ContainsKey(id))
        {
            return traitTemplates[id];
        }
        // Only logs, so a missing template does not raise an error.
        Debug.Log("Trait " + id + " not found");
        return null;
    }

    /// <summary>
    /// Does a linear search of unlockedTraits, so each check grows with the number of unlocked
    /// traits. Every helper below is built on this method.
    /// </summary>
    public bool HasTrait(int id)
    {
        return unlockedTraits.Contains(id);
    }

    /// <summary>
    /// Called by InvokeRepeating from Start, first 5 seconds after Start and then every 60 seconds.
    /// The method name string passed there must match this name.
    /// </summary>
    public void Tick60s()
    {
        // Trait 4 is the PermanentAntiRegen4 entry added in Start. While it is held, each tick
        // deals 1 point of true damage to the player and plays effect 56.
        if(HasTrait(4))
        {
            Player.instance.TakeDamage(new DamageHandler.Damage { damage = 1, damageType = DamageHandler.DamageType.trueDamage });
			// The effect follows the player's transform rather than playing at a fixed point.
			GFXHandler.instance.PlayFollowingEffect(56, Player.instance.transform);
		}
    }

    /// <summary>
    /// Hook for damage taken by any unit. Only units whose unitPlayer is not null are handled, and
    /// only hits above 0 damage.
    /// </summary>
    internal void OnUnitTakeDamage(Unit unit, DamageHandler.Damage damage)
    {
        if (unit.unitPlayer != null)
        {
            if (damage.damage > 0)
            {
				// Reflection needs trait _193 and a Utils.Random() result above 80. The roll is
				// made on every qualifying hit, not once per attacker.
				if (HasTrait(DataLists.Traits._193) && Utils.Random() > 80)
				{
					// True damage is never reflected here. The reflected hit is itself true
					// damage, so it cannot trigger another reflection through this method.
					if (damage.damageType != DamageHandler.DamageType.trueDamage)
					{
                        // Returns 10% of the hit, truncated with a floor of 1, to
                        // damage.attackerUnit, which must be set whenever the trait fires on
                        // non-true damage. For example, 25 damage reflects 2 (2.5 truncated), and
                        // 5 damage reflects 1 (0.5 truncates to 0, then is raised to 1). The
                        // reflected hit names the damaged unit as its attacker and carries
                        // cannotReflectDamage.
                        damage.attackerUnit.TakeDamage(new DamageHandler.Damage { damage = Mathf.Max(1, (int)(damage.damage * 0.1f)),
						damageType = DamageHandler.DamageType.trueDamage, attackerUnit = unit, customDamageSource = "Reflected", cannotReflectDamage = true });
					}
				}
			}
		}
	}

	/// <summary>
	/// Restores a saved list by passing each id to AddTrait in loading mode. That reapplies stat
	/// and buff effects but skips popups, chat messages, XP, items, map markers and ability
	/// learning. The parameter shadows the unlockedTraits field, and the loop reads the argument.
	/// Ids already in the field are skipped by AddTrait, so their stats are not applied again.
	/// </summary>
	internal void LoadTraits(List<int> unlockedTraits)
    {
		foreach(int tr in unlockedTraits)
        {
			AddTrait(tr, true);
		}
    }

	/// <summary>
	/// Maps each skill type to its profession trait (ids 12 to 23, the Profession constants) and
	/// reports whether the player holds it. Skill types not listed fall through to false.
	/// </summary>
	public bool HasSkillTrait(SkillsHandler.SkillType t)
	{
		if(t == SkillsHandler.SkillType.alchemy)
		{
			if (HasTrait(22))
			{
				return true;
			}
		}
		if (t == SkillsHandler.SkillType.archery)
		{
			if (HasTrait(16))
			{
				return true;
			}
		}
		if (t == SkillsHandler.SkillType.blacksmithy)
		{
			if (HasTrait(19))
			{
				return true;
			}
		}
		if (t == SkillsHandler.SkillType.carpentry)
		{
			if (HasTrait(21))
			{
				return true;
			}
		}
		if (t == SkillsHandler.SkillType.cooking)
		{
			if (HasTrait(23))
			{
				return true;
			}
		}
		if (t == SkillsHandler.SkillType.defence)
		{
			if (HasTrait(18))
			{
				return true;
			}
		}
		if (t == SkillsHandler.SkillType.fishing)
		{
			if (HasTrait(13))
			{
				return true;
			}
		}
		if (t == SkillsHandler.SkillType.magic)
		{
			if (HasTrait(17))
			{
				return true;
			}
		}
		if (t == SkillsHandler.SkillType.mining)
		{
			if (HasTrait(15))
			{
				return true;
			}
		}
		if (t == SkillsHandler.SkillType.swordsmanship)
		{
			if (HasTrait(14))
			{
				return true;
			}
		}
		if (t == SkillsHandler.SkillType.tailoring)
		{
			if (HasTrait(20))
			{
				return true;
			}
		}
		if (t == SkillsHandler.SkillType.woodcutting)
		{
			if (HasTrait(12))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Checks the trainer trait for one skill at one tier. Ids follow a fixed layout: 30 + 12 ×
	/// (tier − 1) + skill offset. The offsets are woodcutting 0, fishing 1, swordsmanship 2, mining
	/// 3, archery 4, magic 5, defence 6, blacksmithy 7, tailoring 8, carpentry 9, alchemy 10,
	/// cooking 11. For example, tier 3 mining is 30 + 24 + 3 = 57. Each tier is checked on its own,
	/// so holding tier 3 does not make tier 2 return true.
	/// </summary>
	public bool HasTrainerTrait(SkillsHandler.SkillType t, int tier)
	{
		if(tier == 1)
		{

			if (t == SkillsHandler.SkillType.alchemy)
			{
				if (HasTrait(40))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.archery)
			{
				if (HasTrait(34))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.blacksmithy)
			{
				if (HasTrait(37))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.carpentry)
			{
				if (HasTrait(39))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.cooking)
			{
				if (HasTrait(41))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.defence)
			{
				if (HasTrait(36))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.fishing)
			{
				if (HasTrait(31))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.magic)
			{
				if (HasTrait(35))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.mining)
			{
				if (HasTrait(33))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.swordsmanship)
			{
				if (HasTrait(32))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.tailoring)
			{
				if (HasTrait(38))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.woodcutting)
			{
				if (HasTrait(30))
				{
					return true;
				}
			}
		}
		else if (tier == 2)
		{

			if (t == SkillsHandler.SkillType.alchemy)
			{
				if (HasTrait(52))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.archery)
			{
				if (HasTrait(46))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.blacksmithy)
			{
				if (HasTrait(49))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.carpentry)
			{
				if (HasTrait(51))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.cooking)
			{
				if (HasTrait(53))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.defence)
			{
				if (HasTrait(48))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.fishing)
			{
				if (HasTrait(43))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.magic)
			{
				if (HasTrait(47))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.mining)
			{
				if (HasTrait(45))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.swordsmanship)
			{
				if (HasTrait(44))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.tailoring)
			{
				if (HasTrait(50))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.woodcutting)
			{
				if (HasTrait(42))
				{
					return true;
				}
			}
		}
		else if (tier == 3)
		{

			if (t == SkillsHandler.SkillType.alchemy)
			{
				if (HasTrait(64))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.archery)
			{
				if (HasTrait(58))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.blacksmithy)
			{
				if (HasTrait(61))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.carpentry)
			{
				if (HasTrait(63))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.cooking)
			{
				if (HasTrait(65))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.defence)
			{
				if (HasTrait(60))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.fishing)
			{
				if (HasTrait(55))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.magic)
			{
				if (HasTrait(59))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.mining)
			{
				if (HasTrait(57))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.swordsmanship)
			{
				if (HasTrait(56))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.tailoring)
			{
				if (HasTrait(62))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.woodcutting)
			{
				if (HasTrait(54))
				{
					return true;
				}
			}
		}
		else if (tier == 4)
		{

			if (t == SkillsHandler.SkillType.alchemy)
			{
				if (HasTrait(76))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.archery)
			{
				if (HasTrait(70))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.blacksmithy)
			{
				if (HasTrait(73))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.carpentry)
			{
				if (HasTrait(75))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.cooking)
			{
				if (HasTrait(77))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.defence)
			{
				if (HasTrait(72))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.fishing)
			{
				if (HasTrait(67))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.magic)
			{
				if (HasTrait(71))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.mining)
			{
				if (HasTrait(69))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.swordsmanship)
			{
				if (HasTrait(68))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.tailoring)
			{
				if (HasTrait(74))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.woodcutting)
			{
				if (HasTrait(66))
				{
					return true;
				}
			}
		}
		else if (tier == 5)
		{

			if (t == SkillsHandler.SkillType.alchemy)
			{
				if (HasTrait(88))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.archery)
			{
				if (HasTrait(82))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.blacksmithy)
			{
				if (HasTrait(85))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.carpentry)
			{
				if (HasTrait(87))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.cooking)
			{
				if (HasTrait(89))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.defence)
			{
				if (HasTrait(84))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.fishing)
			{
				if (HasTrait(79))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.magic)
			{
				if (HasTrait(83))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.mining)
			{
				if (HasTrait(81))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.swordsmanship)
			{
				if (HasTrait(80))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.tailoring)
			{
				if (HasTrait(86))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.woodcutting)
			{
				if (HasTrait(78))
				{
					return true;
				}
			}
		}
		else if (tier == 6)
		{

			if (t == SkillsHandler.SkillType.alchemy)
			{
				if (HasTrait(100))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.archery)
			{
				if (HasTrait(94))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.blacksmithy)
			{
				if (HasTrait(97))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.carpentry)
			{
				if (HasTrait(99))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.cooking)
			{
				if (HasTrait(101))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.defence)
			{
				if (HasTrait(96))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.fishing)
			{
				if (HasTrait(91))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.magic)
			{
				if (HasTrait(95))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.mining)
			{
				if (HasTrait(93))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.swordsmanship)
			{
				if (HasTrait(92))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.tailoring)
			{
				if (HasTrait(98))
				{
					return true;
				}
			}
			if (t == SkillsHandler.SkillType.woodcutting)
			{
				if (HasTrait(90))
				{
					return true;
				}
			}
		}
		// Tiers outside 1 to 6, and skill types with no trainer id, end here with false.
		return false;
	}

	/// <summary>
	/// Template data for one trait. XML templates fill name, description, cost, learnAbility, id
	/// and the trainer fields. The entries built in Start set price, and for the profession traits
	/// also skillTrait and id.
	/// </summary>
	public class Trait
	{
		public string name;
		public string description;
		/// <summary>
		/// Set only by the hardcoded entries in Start; XML templates leave it at 0 and use cost
		/// instead.
		/// </summary>
		public int price = 0;
		/// <summary>
		/// Read from the level attribute of a trainer child node. It drives the default cost
		/// formula when cost reads as 0.
		/// </summary>
		public int trainerLevel = 0;
		/// <summary>
		/// True only for the twelve profession entries built in Start.
		/// </summary>
		public bool skillTrait = false;
		/// <summary>
		/// Defaults to woodcutting, so a template without a trainer child still reports woodcutting
		/// here; check isTrainerTrait first.
		/// </summary>
		public SkillsHandler.SkillType trainerSkill = SkillsHandler.SkillType.woodcutting;
		/// <summary>
		/// Copied from the optional tiericon attribute; it stays 0 when that attribute is absent.
		/// </summary>
		public int generateTrainerTierIcon = 0;
		public bool isTrainerTrait = false;
        /// <summary>
        /// Equals the dictionary key for XML templates. Several entries built in Start never set
        /// it, so it stays 0 for them.
        /// </summary>
        public int id;
        /// <summary>
        /// Ability id that AddTrait passes to LearnAbility when the trait is gained outside
        /// loading; 0 means no ability.
        /// </summary>
        public int learnAbility;
        /// <summary>
        /// Read from the cost attribute, or derived from trainerLevel when that reads as 0 and a
        /// trainer child exists.
        /// </summary>
        internal int cost;
	}

	private void Awake()
	{
		// Start on this object runs after this, so instance is ready when templates load and the
		// ticks are scheduled.
		instance = this;
	}

	/// <summary>
	/// Names the trait ids. Several are also used in this class purely as numbers: MemoryLoss10 as
	/// a price, Trainer4Carpentry as a buff id, Trainer4Blacksmithy as an ability id, and
	/// Trainer1Woodcutting, Trainer2Mining, Trainer2Tailoring and Trainer6Alchemy inside the
	/// trainer cost formula. Changing one of these values changes those uses too.
	/// </summary>
	public const int GetDamageFromShieldBlock = 102, GentlemansMeasurements = 103, SomeTrait1 = 1, SomethingElse2 = 2, CriticalHits3 = 3, PermanentAntiRegen4 = 4, SomeTrait5 = 5,
		SomeTrait6 = 6, SomeTrait7 = 7, SomeTrait8 = 8, SecondWind9 = 9, MemoryLoss10 = 10, Innateregen11 = 11, ProfessionWoodcutting12 = 12, ProfessionFishing13 = 13,
		ProfessionSwordsmanship14 = 14, ProfessionMining15 = 15, ProfessionArchery16 = 16, ProfessionMagic17 = 17, ProfessionDefence18 = 18, ProfessionBlacksmithy19 = 19,
		ProfessionTailoring20 = 20, ProfessionCarpentry21 = 21, ProfessionAlchemy22 = 22, ProfessionCooking23 = 23, Takemoredamagedealmoredamage24 = 24, Cursed25 = 25, Enslavement26 = 26,
		SpecFromKills27 = 27, Daredevil28 = 28, Handicap29 = 29, Trainer1Woodcutting = 30, Trainer1Fishing = 31, Trainer1Swordsmanship = 32, Trainer1Mining = 33,
		Trainer1Archery = 34, Trainer1Magic = 35, Trainer1Defence = 36, Trainer1Blacksmithy = 37, Trainer1Tailoring = 38, Trainer1Carpentry = 39,
		Trainer1Alchemy = 40, Trainer1Cooking = 41, Trainer2Woodcutting = 42, Trainer2Fishing = 43, Trainer2Swordsmanship = 44, Trainer2Mining = 45,
		Trainer2Archery = 46, Trainer2Magic = 47, Trainer2Defence = 48, Trainer2Blacksmithy = 49, Trainer2Tailoring = 50, Trainer2Carpentry = 51,
		Trainer2Alchemy = 52, Trainer2Cooking = 53, Trainer3Woodcutting = 54, Trainer3Fishing = 55, Trainer3Swordsmanship = 56, Trainer3Mining = 57,
		Trainer3Archery = 58, Trainer3Magic = 59, Trainer3Defence = 60, Trainer3Blacksmithy = 61, Trainer3Tailoring = 62, Trainer3Carpentry = 63,
		Trainer3Alchemy = 64, Trainer3Cooking = 65, Trainer4Woodcutting = 66, Trainer4Fishing = 67, Trainer4Swordsmanship = 68, Trainer4Mining = 69,
		Trainer4Archery = 70, Trainer4Magic = 71, Trainer4Defence = 72, Trainer4Blacksmithy = 73, Trainer4Tailoring = 74, Trainer4Carpentry = 75,
		Trainer4Alchemy = 76, Trainer4Cooking = 77, Trainer5Woodcutting = 78, Trainer5Fishing = 79, Trainer5Swordsmanship = 80, Trainer5Mining = 81,
		Trainer5Archery = 82, Trainer5Magic = 83, Trainer5Defence = 84, Trainer5Blacksmithy = 85, Trainer5Tailoring = 86, Trainer5Carpentry = 87,
		Trainer5Alchemy = 88, Trainer5Cooking = 89, Trainer6Woodcutting = 90, Trainer6Fishing = 91, Trainer6Swordsmanship = 92, Trainer6Mining = 93,
		Trainer6Archery = 94, Trainer6Magic = 95, Trainer6Defence = 96, Trainer6Blacksmithy = 97, Trainer6Tailoring = 98, Trainer6Carpentry = 99,
		Trainer6Alchemy = 100, Trainer6Cooking = 101;
	/// <summary>
	/// Ids of the gathering and crafting bonus traits, read by GetHarvestableLootExtraRolls and
	/// GetCraftingBoostTrait.
	/// </summary>
	public const int woodChanceDouble = 157, fishingChanceDouble = 158, miningChanceDouble = 159, smithingBonusXP = 160, alchemyBonusXP = 161, tailoringBonusXP = 162, carpentryBonusXP = 163, cookingBonusXP = 164, woodChanceTriple = 165, fishingChanceTriple = 166, miningChanceTriple = 167, smithingBonusXP2 = 168, alchemyBonusXP2 = 169, tailoringBonusXP2 = 170, carpentryBonusXP2 = 171, cookingBonusXP2 = 172;
    /// <summary>
    /// Named ids for the defence trainer resistance traits. AddTrait and RemoveTrait test
    /// DataLists.Traits fields, not these names.
    /// </summary>
    public const int DefenceTrainerMagicRes = 173, DefenceTrainerRangedRes = 174, DefenceTrainerPhysicalRes = 175;

    /// <summary>
    /// Returns a multiplier for the five crafting skills: 1.5 with the second-tier bonus trait,
    /// 1.25 with the first-tier one, and 1 otherwise. The second-tier checks come first, so a
    /// player holding both gets 1.5 rather than a stacked 1.875.
    /// </summary>
    public float GetCraftingBoostTrait(SkillsHandler.SkillType skill)
    {
        if(skill == SkillsHandler.SkillType.alchemy)
        {
            if(HasTrait(alchemyBonusXP2))
            {
                return 1.5f;
            }
        }
        if (skill == SkillsHandler.SkillType.carpentry)
        {
            if (HasTrait(carpentryBonusXP2))
            {
                return 1.5f;
            }
        }
        if (skill == SkillsHandler.SkillType.cooking)
        {
            if (HasTrait(cookingBonusXP2))
            {
                return 1.5f;
            }
        }
        if (skill == SkillsHandler.SkillType.blacksmithy)
        {
            if (HasTrait(smithingBonusXP2))
            {
                return 1.5f;
            }
        }
        if (skill == SkillsHandler.SkillType.tailoring)
        {
            if (HasTrait(tailoringBonusXP2))
            {
                return 1.5f;
            }
        }

        if (skill == SkillsHandler.SkillType.alchemy)
        {
            if (HasTrait(alchemyBonusXP))
            {
                return 1.25f;
            }
        }
        if (skill == SkillsHandler.SkillType.carpentry)
        {
            if (HasTrait(carpentryBonusXP))
            {
                return 1.25f;
            }
        }
        if (skill == SkillsHandler.SkillType.cooking)
        {
            if (HasTrait(cookingBonusXP))
            {
                return 1.25f;
            }
        }
        if (skill == SkillsHandler.SkillType.blacksmithy)
        {
            if (HasTrait(smithingBonusXP))
            {
                return 1.25f;
            }
        }
        if (skill == SkillsHandler.SkillType.tailoring)
        {
            if (HasTrait(tailoringBonusXP))
            {
                return 1.25f;
            }
        }

        // Also the result for every non-crafting skill type.
        return 1;
    }

    /// <summary>
    /// Returns the number of extra loot rolls for fishing, mining and woodcutting: 2 with the
    /// triple trait, 1 with the double trait, 0 otherwise. Triple is checked first, so holding both
    /// gives 2, not 3.
    /// </summary>
    internal int GetHarvestableLootExtraRolls(SkillsHandler.SkillType requiredSkill)
    {
        if (requiredSkill == SkillsHandler.SkillType.fishing)
        {
            if (HasTrait(fishingChanceTriple))
            {
                return 2;
            }
        }
        if (requiredSkill == SkillsHandler.SkillType.mining)
        {
            if (HasTrait(miningChanceTriple))
            {
                return 2;
            }
        }
        if (requiredSkill == SkillsHandler.SkillType.woodcutting)
        {
            if (HasTrait(woodChanceTriple))
            {
                return 2;
            }
        }

        if (requiredSkill == SkillsHandler.SkillType.fishing)
        {
            if (HasTrait(fishingChanceDouble))
            {
                return 1;
            }
        }
        if (requiredSkill == SkillsHandler.SkillType.mining)
        {
            if (HasTrait(miningChanceDouble))
            {
                return 1;
            }
        }
        if (requiredSkill == SkillsHandler.SkillType.woodcutting)
        {
            if (HasTrait(woodChanceDouble))
            {
                return 1;
            }
        }

        // Other skill types always get 0 here.
        return 0;
    }

	/// <summary>
	/// Scheduled every second from Start; the body is empty, so these calls have no effect.
	/// </summary>
	void Tick1000()
    {
       
    }

    /// <summary>
    /// Rebuilds traitTemplates from every file matching Traits*.xml under Data/XMLs/Traits in
    /// Application.dataPath. Each file needs a root element named traits whose element children
    /// carry an id attribute. Optional name, description, cost and learnability attributes and a
    /// trainer child fill in the rest.
    /// </summary>
    public void LoadTraitTemplates()
    {
		// Clearing first lets this run again without Add throwing on ids from an earlier load. It
		// also drops the hardcoded entries that Start adds afterwards.
		traitTemplates.Clear();
		// Reads from disk at runtime; Directory.GetFiles throws DirectoryNotFoundException if the
		// folder is missing. A repeated id across any two matching files throws at Add, whatever
		// order the files come back in.
		foreach (string file in System.IO.Directory.GetFiles(System.IO.Path.Combine(Application.dataPath, "Data/XMLs/Traits"), "Traits*.xml"))
		{
			TextAsset _xmlText;

			// The TextAsset only wraps the file text; its text property is handed to LoadXml
			// below.
			_xmlText = new TextAsset(System.IO.File.ReadAllText(file));

			XmlDocument _xmlDoc = new XmlDocument();
			_xmlDoc.LoadXml(_xmlText.text);

			// The indexer returns null when the root element is not named traits, and the loop
			// below would then throw.
			XmlNode _xmlRoot = _xmlDoc["traits"];

			foreach (XmlNode _node in _xmlRoot.ChildNodes)
			{
				// Skips whitespace, comments and other non-element children.
				if (_node.NodeType != XmlNodeType.Element)
				{
					continue;
				}
				Trait traitToRegister = new Trait();

				// The id attribute is required on every element node. Comment and other
				// non-element nodes in ChildNodes are skipped above.
				int templateid = Utils.StringToInt(_node.Attributes["id"].Value);

				// Name and description are optional; when absent, the fields stay null.
				if (_node.Attributes["name"] != null)
				{
					traitToRegister.name = _node.Attributes["name"].Value;
				}
				// A value of 0 here triggers the trainer cost formula below if the node has a
				// trainer child.
				traitToRegister.cost = Utils.getXmlInt(_node, "cost");
				if (_node.Attributes["description"] != null)
				{
					// Turns the two-character sequence backslash-n written in the XML attribute
					// into a real line break.
					traitToRegister.description = _node.Attributes["description"].Value.Replace("\\n", "\n");
				}

                traitToRegister.learnAbility = Utils.getXmlInt(_node, "learnability");

				// Only children named trainer are read; other child elements are ignored. If
				// several trainer children exist, the last one sets skill and level, and the cost
				// is derived from the first.
				foreach (XmlNode _subnode in _node.ChildNodes)
				{
					if (_subnode.Name == "trainer")
					{
						traitToRegister.isTrainerTrait = true;
						// Skill and level are required on a trainer node; a missing one throws
						// here and stops the load.
						traitToRegister.trainerSkill = SkillsHandler.GetSkillTypeFromString(_subnode.Attributes["skill"].Value);
						traitToRegister.trainerLevel = Utils.StringToInt(_subnode.Attributes["level"].Value);
						if (_subnode.Attributes["tiericon"] != null)
						{
							traitToRegister.generateTrainerTierIcon = Utils.StringToInt(_subnode.Attributes["tiericon"].Value);
						}

						// Replaces a cost that reads as 0 with a formula based on trainerLevel.
						// The constants in it act only as numbers: Trainer2Tailoring is 50,
						// Trainer1Woodcutting 30, Trainer2Mining 45 and Trainer6Alchemy 100, so
						// both results are multiples of 100. Math.Round uses banker's rounding, so
						// an exact .5 goes to the even number.
						if (traitToRegister.cost == 0)
						{
							if (traitToRegister.trainerLevel > Trainer2Tailoring)
							{
								// For levels above 50: 25000 + round(50 × 1.06^(level + 30) / 100)
								// × 100. For level 60: 1.06^90 ≈ 189.5, × 50 ≈ 9473, / 100 ≈ 94.7,
								// rounded to 95, × 100 = 9500, giving 34500 in total.
								traitToRegister.cost = 25000 + ((int)Math.Round(50 * Mathf.Pow(1.06f, (traitToRegister.trainerLevel + Trainer1Woodcutting)) / 100d)) * Trainer6Alchemy;
							}
							else
							{
								// For levels up to 50: round((20 × 1.067^(level + 45) − 200) /
								// 100) × 100. For level 10: 1.067^55 ≈ 35.4, × 20 ≈ 708, minus 200
								// ≈ 508, / 100 ≈ 5.08, rounded to 5, × 100 = 500.
								traitToRegister.cost = (int)Math.Round(((20 * Mathf.Pow(1.067f, traitToRegister.trainerLevel + Trainer2Mining)) - 200) / 100d) * Trainer6Alchemy;
							}
						}
					}
				}
				// The id is stored on the template as well as used as its key, so the two agree
				// for every XML template.
				traitToRegister.id = templateid;
				// Dictionary.Add throws ArgumentException on a duplicate id, which ends the load
				// partway through.
				traitTemplates.Add(templateid, traitToRegister);
			}
		}
	}
	/// <summary>
	/// Order matters here. XML templates load first, then the hardcoded entries are added with Add,
	/// which throws if an XML file already defined one of their ids.
	/// </summary>
	void Start()
	{
		LoadTraitTemplates();
		// Methods are invoked by name, so renaming Tick60s or Tick1000 stops the calls without a
		// compile error. Tick60s starts after 5 seconds and repeats every 60; Tick1000 starts
		// after 2 and repeats every second.
		InvokeRepeating("Tick60s", 5, 60);
		InvokeRepeating("Tick1000", 2, 1);

        //test
        traitTemplates.Add(SomeTrait1, new Trait { name = "good trait", price = -5 });
		// Several entries in this block omit id, so their Trait.id stays 0, and price is the only
		// numeric field they set. This entry's price is the numeric value of MemoryLoss10.
		traitTemplates.Add(SomethingElse2, new Trait { name = "bad trait", price = MemoryLoss10 });
		traitTemplates.Add(CriticalHits3, new Trait { name = "<color=white> Lethality </color>", description = "You prefer killing your enemies before they have a chance to react.\n\n <color=green> Increases critical strike chance by 15%. </color>", price = -5 });
		traitTemplates.Add(SomeTrait5, new Trait { name = "trait", description = "", price = 3 });
		traitTemplates.Add(SomeTrait6, new Trait { name = "trait", price = -4 });
		traitTemplates.Add(SomeTrait7, new Trait { name = "trait", price = 5 });
		traitTemplates.Add(SomeTrait8, new Trait { name = "trait", price = 8 });
		traitTemplates.Add(SecondWind9, new Trait { name = "<color=white> Second Wind </color>", price = -10, description = "You have a talent for gaining new strength to continue the fight after faltering.\n\n <color=green> Grants an ability to fully restore health every 60 minutes. </color>" });
		traitTemplates.Add(MemoryLoss10, new Trait { name = "<color=orange> Memory Loss </color>", price = MemoryLoss10 });
		traitTemplates.Add(Innateregen11, new Trait { name = "Salamander", description = "Your maximum health is capped at 50% but your regeneration is doubled and the regeneration frequency is twice as fast.", price = 2 });
		traitTemplates.Add(PermanentAntiRegen4, new Trait { name = "PermanentAntiRegen", description = "You do not regenerate health, and must depend on other means for healing such as consumables.", price = 7 });

		// Profession entries set id and skillTrait. AddTrait grants 300 XP in the matching skill
		// when one of them is gained outside loading, and HasSkillTrait reports them per skill.
		traitTemplates.Add(ProfessionWoodcutting12, new Trait { id = ProfessionWoodcutting12, name = "<color=white> Woodsman </color>", description = "You feel a deep connection with the nature and all its inhabitants.\n\n <color=green> Increases your starting level and experience gains by 10% in Woodsmanship. </color>", price = -5, skillTrait = true });
        traitTemplates.Add(ProfessionFishing13, new Trait { id = ProfessionFishing13, name = "<color=white> Fisherman </color>", description = "Nothing beats rowing to the middle of a lake with your rod and losing track of time.\n\n <color=green> Increases your starting level and experience gains by 10% in Fishing. </color>", price = -5, skillTrait = true });
		traitTemplates.Add(ProfessionSwordsmanship14, new Trait { id = ProfessionSwordsmanship14 ,name = "<color=white> Weapon Master </color>", description = "You treat the sword as though an extension of your own arm. \n\n <color=green> Increases your starting level and experience gains by 10% in Attack. </color>", price = -5, skillTrait = true });
		traitTemplates.Add(ProfessionMining15, new Trait { id = ProfessionMining15, name = "<color=white> Miner </color>", description = "The best way to build muscle always was to swing a pickaxe mindlessly at rocks.\n\n <color=green> Increases your starting level and experience gains by 10% in Mining. </color>", price = -5, skillTrait = true });
		traitTemplates.Add(ProfessionArchery16, new Trait { id = ProfessionArchery16, name = "<color=white> Archery Champion </color>", description = "You were Imberthale's archery contest champion as a young lad.\n\n <color=green> Increases your starting level and experience gains by 10% in Archery. </color>", price = -5, skillTrait = true });
		traitTemplates.Add(ProfessionMagic17, new Trait { id = ProfessionMagic17, name = "<color=white> Aspiring Sorcerer </color>", description = "Though you had no teacher in magic, it never stopped you from trying to unlock its secrets anyway.\n\n <color=green> Increases your starting level and experience gains by 10% in Sorcery. </color>", price = -5, skillTrait = true });
		traitTemplates.Add(ProfessionDefence18, new Trait { id = ProfessionDefence18, name = "<color=white> Bulwark </color>", description = "No one ever knocked you off your feet and you intend to keep it that way.\n\n <color=green> Increases your starting level and experience gains by 10% in Defence. </color>", price = -5, skillTrait = true });
		traitTemplates.Add(ProfessionBlacksmithy19, new Trait { id = ProfessionBlacksmithy19, name = "<color=white> Blacksmith </color>", description = "There never was a nobler art than that of shaping metal.\n\n <color=green> Increases your starting level and experience gains by 10% in Smithing. </color>", price = -5, skillTrait = true });
		traitTemplates.Add(ProfessionTailoring20, new Trait { id = ProfessionTailoring20, name = "<color=white> Tailor </color>", description = "Some say embroidery is for girls, but they're just being close-minded.\n\n <color=green> Increases your starting level and experience gains by 10% in Tailoring. </color>", price = -5, skillTrait = true });
		traitTemplates.Add(ProfessionCarpentry21, new Trait { id = ProfessionCarpentry21, name = "<color=white> Carpenter </color>", description = "Shaping wood always brought on an undeniable sense of tranquility.\n\n <color=green> Increases your starting level and experience gains by 10% in Crafting. </color>", price = -5, skillTrait = true });
		traitTemplates.Add(ProfessionAlchemy22, new Trait { id = ProfessionAlchemy22, name = "<color=white> Alchemist </color>", description = "Observing different materials and substances interact always fascinated you.\n\n <color=green> Increases your starting level and experience gains by 10% in Alchemy. </color>", price = -5, skillTrait = true });
		traitTemplates.Add(ProfessionCooking23, new Trait { id = ProfessionCooking23, name = "<color=white> Chef </color>", description = "You like to feel in charge, both at court and in the kitchen.\n\n <color=green> Increases your starting level and experience gains by 10% in Cooking. </color>", price = -5, skillTrait = true });
		traitTemplates.Add(Takemoredamagedealmoredamage24, new Trait { name = "<color=white> Aggressive </color>", description = "You're known for becoming a bit too intense in combat.\n\n <color=green> Your attacks deal 15% more damage, but attacks made against you also deal 10% more damage. </color>", price = 0 });
		traitTemplates.Add(SpecFromKills27, new Trait { name = "<color=orange> A Rush of Blood </color>", description = "Some weapons utilize special attacks and it gives you a thrill to get in as many as possible.\n\n <color=green> Grants a chance of regaining energy after killing an enemy. </color>", price = -5 });

		// Entries from here to the end of Start carry only name, description and price; any effect
		// they have is not applied by this class's AddTrait chain.
		traitTemplates.Add(Daredevil28, new Trait { name = "Daredevil", description = "You fight recklessly, removing the ability from you and your enemies to block or resist any attacks.", price = 0});
		traitTemplates.Add(Handicap29, new Trait { name = "Handicapped", description = "You never proved to be particularly adept at anything. Perhaps it's never too late to learn? " , price = -20});
	}

	/// <summary>
	/// Fishing with trait _206, or woodcutting with trait _207, gives a roll. A Utils.Random()
	/// result above 50 posts a chat line and drops one of three items. Other skills, and players
	/// without those traits, get nothing.
	/// </summary>
	public void OnHarvest(Interactable_Resource r)
    {
		if((Traits.instance.HasTrait(DataLists.Traits._206) && r.requiredSkill == SkillsHandler.SkillType.fishing) || (Traits.instance.HasTrait(DataLists.Traits._207) && r.requiredSkill == SkillsHandler.SkillType.woodcutting))
        {
            if(Utils.Random() > 50)
            {
                UI_Chatbox.instance.AddChatMessage("You find some herbs.", UI_Chatbox.MessageType.gameplay);
                // PickRandomItemFromList chooses one of the three item ids, and the loot is
                // created at the player's position, not at the resource.
                LootHandler.instance.CreateLoot(Utils.PickRandomItemFromList(new List<int>() { DataLists.Items._947, DataLists.Items._948, DataLists.Items._949 }), 1, Utils.PlayerPosition());

            }
        }
    }

    /// <summary>
    /// Kill hook keyed on the damage type of the killing blow. Magic, physical and ranged each make
    /// one roll, and a Utils.Random() result above 75 fires every matching trait in that branch
    /// together. Other damage types, such as true damage, do nothing.
    /// </summary>
    internal void NpcKilledByPlayer(NPC n, DamageHandler.Damage damage)
    {
        if (damage.damageType == DamageHandler.DamageType.magic)
        {
            if (Utils.Random() > 75)
            {
                if (Traits.instance.HasTrait(DataLists.Traits._182))//kills give back 5 mana
                {
                    Player.instance.AddMana(5);
                }

                if (Traits.instance.HasTrait(DataLists.Traits._183))//kills give back 5 hp
                {
                    Player.instance.AddHealth(5);
                }

                if (Traits.instance.HasTrait(DataLists.Traits._184))
                {
                    // Buff arguments are passed through as given; the three branches use different
                    // buff ids for the same position in the chain.
                    Player.instance.buffs.AddBuff(44, 20, 1f);

                }
            }
        }
        else if (damage.damageType == DamageHandler.DamageType.physical)
        {
            if (Utils.Random() > 75)
            {
                if (Traits.instance.HasTrait(DataLists.Traits._177))//kills give back 5 hp
                {
                    Player.instance.AddHealth(5);
                }

                if (Traits.instance.HasTrait(DataLists.Traits._176))
                {
                    Player.instance.buffs.AddBuff(5, 5, 1f);
                }

                if (Traits.instance.HasTrait(DataLists.Traits._178))
                {
                    Player.instance.buffs.AddBuff(45, 20, 1f);

                }
            }
        }
        else if (damage.damageType == DamageHandler.DamageType.ranged)
        {
            if (Utils.Random() > 75)
            {
                if (Traits.instance.HasTrait(DataLists.Traits._180))//kills give back 5 hp
                {
                    Player.instance.AddHealth(5);
                }

                if (Traits.instance.HasTrait(DataLists.Traits._179))
                {
                    Player.instance.buffs.AddBuff(5, 5, 1f);
                }

                if (Traits.instance.HasTrait(DataLists.Traits._181))
                {
                    Player.instance.buffs.AddBuff(91, 20, 1f);

                }
            }
        }
    }

	/// <summary>
	/// Removes a held trait and reverses the stat changes AddTrait made for it, using the same
	/// amounts negated. The two chains must stay in step, or stats drift each time a trait is added
	/// and removed. Only stat changes are reversed here, and ids that are not held are ignored.
	/// </summary>
	public void RemoveTrait(int id)
	{
		if (HasTrait(id))
		{
			// Removed from the list before the stats are adjusted, so a repeated call fails
			// HasTrait and does nothing.
			unlockedTraits.Remove(id);

			if (id == CriticalHits3)
			{
				Player.instance.stats.AddStat(StatsHandler.StatType.critical, -15);
			}
            else if(id == DataLists.Traits._173)
            {
                Player.instance.stats.AddStat(StatsHandler.StatType.resistanceMagical, -10);

            }
            else if (id == DataLists.Traits._174)
            {
                Player.instance.stats.AddStat(StatsHandler.StatType.resistanceRanged, -10);

            }
            else if (id == DataLists.Traits._175)
            {
                Player.instance.stats.AddStat(StatsHandler.StatType.resistancePhysical, -10);

            }
            else if (id == DataLists.Traits._185)
            {
                Player.instance.stats.AddStat(StatsHandler.StatType.damagePhysical, -1);

            }
            else if (id == DataLists.Traits._187)
            {
                Player.instance.stats.AddStat(StatsHandler.StatType.damageRanged, -1);

            }
            else if (id == DataLists.Traits._189)
            {
                Player.instance.stats.AddStat(StatsHandler.StatType.damageMagical, -1);

            }
            else if (id == DataLists.Traits._186)
            {
                Player.instance.stats.AddStat(StatsHandler.StatType.accuracyPhysical, -10);

            }
            else if (id == DataLists.Traits._188)
            {
                Player.instance.stats.AddStat(StatsHandler.StatType.accuracyRanged, -10);

            }
            else if (id == DataLists.Traits._190)
            {
                Player.instance.stats.AddStat(StatsHandler.StatType.accuracyMagical, -10);

            }
            else if (id == DataLists.Traits._194)
            {
                Player.instance.stats.AddStat(StatsHandler.StatType.resistancePhysical, -4);
                Player.instance.stats.AddStat(StatsHandler.StatType.resistanceMagical, -4);
                Player.instance.stats.AddStat(StatsHandler.StatType.resistanceRanged, -4);
            }
            else if (id == DataLists.Traits._103)
            {
                Player.instance.stats.AddStat(StatsHandler.StatType.resistancePhysical, -3);
                Player.instance.stats.AddStat(StatsHandler.StatType.resistanceMagical, -3);
                Player.instance.stats.AddStat(StatsHandler.StatType.resistanceRanged, -3);
            }
            else if (id == DataLists.Traits._36)
			{
				Player.instance.stats.AddStat(StatsHandler.StatType.health, -5);
			}
            else if (id == 286)
            {
                Player.instance.stats.AddStat(StatsHandler.StatType.health, -50);
            }
            else if (id == DataLists.Traits._48)
			{
				Player.instance.stats.AddStat(StatsHandler.StatType.health, -5);
				Player.instance.stats.AddStat(StatsHandler.StatType.healthregen, -0.5f);
			}
			else if (id == DataLists.Traits._35)
			{
				Player.instance.stats.AddStat(StatsHandler.StatType.mana, -5);
			}
            else if (id == DataLists.Traits._47)
			{
				Player.instance.stats.AddStat(StatsHandler.StatType.mana, -10);
				Player.instance.stats.AddStat(StatsHandler.StatType.manaregen, -0.8f);
			}
            else if (id == 270)
            {
                Player.instance.stats.AddStat(StatsHandler.StatType.accuracyRanged, -40);
            }
            else if (id == 271)
            {
                Player.instance.stats.AddStat(StatsHandler.StatType.accuracyMagical, -40);
            }
            else if (id == 285)
            {
                Player.instance.stats.AddStat(StatsHandler.StatType.damageMagical, -5);
            }
            else if (id == 282)
            {
                Player.instance.stats.AddStat(StatsHandler.StatType.damagePhysical, -5);
            }
            else if (id == 284)
            {
                Player.instance.stats.AddStat(StatsHandler.StatType.damageRanged, -5);
            }
        }
	}

	/// <summary>
	/// Live-gain path: popups, chat, XP, items and abilities all apply.
	/// </summary>
	public void AddTrait(int id)
	{
		AddTrait(id, false);
	}

	/// <summary>
	/// With loading true, only the list entry and the stat, buff and resistance changes run. The
	/// one-time rewards in the !loading block are skipped, which LoadTraits relies on when
	/// replaying a save.
	/// </summary>
	public void AddTrait(int id, bool loading)
	{
		// A held id returns at once, so the same trait cannot apply its stats twice.
		if (HasTrait(id) == false)
		{
			// The id is recorded before the template lookup, so an id with no template still
			// counts for HasTrait but gets none of the effects or messages below.
			unlockedTraits.Add(id);
			Trait t = GetTemplate(id);
			if (t == null)
			{
				return;
			}

			// Stat effects run in both modes, so loading a save reapplies them through this chain;
			// the amounts here must match the negated ones in RemoveTrait.
			if (id == CriticalHits3)
			{
				Player.instance.stats.AddStat(StatsHandler.StatType.critical, 15);
			}
            else if (id == DataLists.Traits._173)
            {
                Player.instance.stats.AddStat(StatsHandler.StatType.resistanceMagical, 10);

            }
            else if (id == DataLists.Traits._174)
            {
                Player.instance.stats.AddStat(StatsHandler.StatType.resistanceRanged, 10);

            }
            else if (id == DataLists.Traits._175)
            {
                Player.instance.stats.AddStat(StatsHandler.StatType.resistancePhysical, 10);

            }
            else if (id == DataLists.Traits._185)
            {
                Player.instance.stats.AddStat(StatsHandler.StatType.damagePhysical, 1);

            }
            else if (id == DataLists.Traits._187)
            {
                Player.instance.stats.AddStat(StatsHandler.StatType.damageRanged, 1);

            }
            else if (id == DataLists.Traits._189)
            {
                Player.instance.stats.AddStat(StatsHandler.StatType.damageMagical, 1);

            }
            else if (id == DataLists.Traits._186)
            {
                Player.instance.stats.AddStat(StatsHandler.StatType.accuracyPhysical, 10);

            }
            else if (id == DataLists.Traits._188)
            {
                Player.instance.stats.AddStat(StatsHandler.StatType.accuracyRanged, 10);

            }
            else if (id == DataLists.Traits._190)
            {
                Player.instance.stats.AddStat(StatsHandler.StatType.accuracyMagical, 10);

            }
            else if (id == DataLists.Traits._194)
            {
                Player.instance.stats.AddStat(StatsHandler.StatType.resistancePhysical, 4);
                Player.instance.stats.AddStat(StatsHandler.StatType.resistanceMagical, 4);
                Player.instance.stats.AddStat(StatsHandler.StatType.resistanceRanged, 4);

            }
            else if (id == DataLists.Traits._103)
            {
                Player.instance.stats.AddStat(StatsHandler.StatType.resistancePhysical, 3);
                Player.instance.stats.AddStat(StatsHandler.StatType.resistanceMagical, 3);
                Player.instance.stats.AddStat(StatsHandler.StatType.resistanceRanged, 3);

            }
            else if (id == DataLists.Traits._30 || id == DataLists.Traits._42)
			{
				// Either of these two trait ids triggers this branch. The buff id is the numeric
				// value of Trainer4Carpentry, and RemoveBuffs runs with that same id before
				// AddBuff.
				Player.instance.buffs.RemoveBuffs(Trainer4Carpentry);
				Player.instance.buffs.AddBuff(Trainer4Carpentry);
			}
			else if (id == DataLists.Traits._36)
			{
				Player.instance.stats.AddStat(StatsHandler.StatType.health, 5);
			}
			else if (id == 286)
			{
				Player.instance.stats.AddStat(StatsHandler.StatType.health, 50);
			}
			else if (id == DataLists.Traits._48)
			{
				Player.instance.stats.AddStat(StatsHandler.StatType.health, 5);
				Player.instance.stats.AddStat(StatsHandler.StatType.healthregen, 0.5f);
			}
			else if (id == DataLists.Traits._35)
			{
				Player.instance.stats.AddStat(StatsHandler.StatType.mana, 5);
			}
			else if (id == DataLists.Traits._47)
			{
				Player.instance.stats.AddStat(StatsHandler.StatType.mana, 10);
				Player.instance.stats.AddStat(StatsHandler.StatType.manaregen, 0.8f);
			}
            else if (id == 270)
            {
                Player.instance.stats.AddStat(StatsHandler.StatType.accuracyRanged, 40);
            }
            else if (id == 271)
            {
                Player.instance.stats.AddStat(StatsHandler.StatType.accuracyMagical, 40);
            }
            else if (id == 272)
            {
                // Map markers are added only on a live gain; during loading this branch does
                // nothing.
                if (!loading)
                {
                    CanoeFastTravelHandler.instance.AddMapMarkers();
                }
            }
            else if (id == 285)
            {
                Player.instance.stats.AddStat(StatsHandler.StatType.damageMagical, 5);
            }
            else if (id == 282)
            {
                Player.instance.stats.AddStat(StatsHandler.StatType.damagePhysical, 5);
            }
            else if (id == 284)
            {
                Player.instance.stats.AddStat(StatsHandler.StatType.damageRanged, 5);
            }

            // Everything from here is one-time: the notification popup, chat line, XP, items and
            // abilities.
            if (!loading)
			{
				UI_QueuedPopups.instance.AddTraitNotification(id);
				UI_Chatbox.instance.AddChatMessage("You have unlocked a new trait '" + t.name + "'!", UI_Chatbox.MessageType.gameplay);

				// Profession traits give a flat 300 XP in their skill on a live gain; loading a
				// save does not repeat it.
				int amountOfXpToAdd = 300;
				if (id == ProfessionAlchemy22)
				{
					Player.instance.levels.AddXp(SkillsHandler.SkillType.alchemy, amountOfXpToAdd);
				}
				else if (id == ProfessionArchery16)
				{
					Player.instance.levels.AddXp(SkillsHandler.SkillType.archery, amountOfXpToAdd);
				}
				else if (id == ProfessionBlacksmithy19)
				{
					Player.instance.levels.AddXp(SkillsHandler.SkillType.blacksmithy, amountOfXpToAdd);
				}
				else if (id == ProfessionCarpentry21)
				{
					Player.instance.levels.AddXp(SkillsHandler.SkillType.carpentry, amountOfXpToAdd);
				}
				else if (id == ProfessionCooking23)
				{
					Player.instance.levels.AddXp(SkillsHandler.SkillType.cooking, amountOfXpToAdd);
				}
				else if (id == ProfessionDefence18)
				{
					Player.instance.levels.AddXp(SkillsHandler.SkillType.defence, amountOfXpToAdd);
				}
				else if (id == ProfessionFishing13)
				{
					Player.instance.levels.AddXp(SkillsHandler.SkillType.fishing, amountOfXpToAdd);
				}
				else if (id == ProfessionMagic17)
				{
					Player.instance.levels.AddXp(SkillsHandler.SkillType.magic, amountOfXpToAdd);
				}
				else if (id == ProfessionMining15)
				{
					Player.instance.levels.AddXp(SkillsHandler.SkillType.mining, amountOfXpToAdd);
				}
				else if (id == ProfessionSwordsmanship14)
				{
					Player.instance.levels.AddXp(SkillsHandler.SkillType.swordsmanship, amountOfXpToAdd);
				}
				else if (id == ProfessionTailoring20)
				{
					Player.instance.levels.AddXp(SkillsHandler.SkillType.tailoring, amountOfXpToAdd);
				}
				else if (id == ProfessionWoodcutting12)
				{
					Player.instance.levels.AddXp(SkillsHandler.SkillType.woodcutting, amountOfXpToAdd);
				}
				else if (id == SecondWind9)
				{
					// The ability id here is the numeric value of Trainer4Blacksmithy.
					Player.instance.attacks.LearnAbility(Trainer4Blacksmithy);
				}
				else if (id == Innateregen11)
				{
					// Halves current health, truncating: 87 becomes 43 (43.5 cast to int). The HUD
					// is refreshed so it shows the new value.
					Player.instance.currentHealth = (int)(Player.instance.currentHealth * 0.5f);
					UI_HUD.instance.UpdateHealth();
				}
				else if (id == 280)
				{
					// Each of these trait ids adds fixed item ids to the inventory, once, on a
					// live gain.
					UI_Inventory.instance.AddItem(1253, 1, true, true);
				}
				else if (id == 281)
				{
					UI_Inventory.instance.AddItem(1254, 1, true, true);
				}
				else if (id == 283)
				{
					UI_Inventory.instance.AddItem(1255, 1, true, true);
				}
				else if (id == 287)
				{
					UI_Inventory.instance.AddItem(1251, 1, true, true);
					UI_Inventory.instance.AddItem(1252, 1, true, true);
				}
				else if (id == 288)
				{
					UI_Inventory.instance.AddItem(1247, 1, true, true);
				}
				else if (id == 289)
				{
					UI_Inventory.instance.AddItem(1248, 1, true, true);
				}
				else if (id == 290)
				{
					UI_Inventory.instance.AddItem(1249, 1, true, true);
				}
				else if (id == 291)
				{
					UI_Inventory.instance.AddItem(1250, 1, true, true);
				}
                // Runs for every trait gained outside loading, after any branch above, so a trait
                // with both a matching branch and a nonzero learnAbility gets both effects.
                if(t.learnAbility != 0)
                {
                    Player.instance.attacks.LearnAbility(t.learnAbility);
                }
			}
		}
	}
}
