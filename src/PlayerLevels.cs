/*
 * Raises the player's skill xp on top of UnitSkills. AddXp applies buff and trait multipliers,
 * checks CanGainXp against the skill's level before the gain, adds the xp, updates the trackers
 * and calls LevelUp when the level from xp rises. LevelUp refreshes the spell lists and, outside
 * character creation, shows the popup, effect and sound, sends analytics and checks achievements.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerLevels : UnitSkills
{
    public Player player;

    public delegate void Deleg(SkillsHandler.SkillType skillType, int amount);
    public event Deleg OnGainXp;

    public const int DefaultDamageToXpMultiplier = 2;

    public float cantGainXpWarningCooldown;

    void Start()
    {
        Setup();
    }
    public override void Setup()
    {
        player = GetComponent<Player>();
        base.Setup();
        
    }

    /// <summary>
    /// Level 5 and above is blocked until quest letsTalkDowntown reaches phase 999, and level 100
    /// and above is always blocked. For example, level 7 passes only after that phase, while level
    /// 3 always passes.
    /// </summary>
    public bool CanGainXp(int level, SkillsHandler.SkillType t)
    {
        if (level >= 5 && QuestHandler.instance.getQuestPhase(QuestHandler.Quest.letsTalkDowntown) != 999)
        {
            return false;
        }
        if (level < 10)
        {
            return true;
        }
        else if (level >= 100)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Multipliers stack. For example, 100 xp with the skill trait and both trainer traits becomes
    /// 100 × 1.1 × 1.05 × 1.05 ≈ 121.3. The event and the debug tab see 121, while the skill and
    /// the tracker get the full value.
    /// </summary>
    public override void AddXp(SkillsHandler.SkillType t, float amount)
    {
        Skill s = GetSkill(t);
        if (s == null)
        {
            return;
        }
        // This is the level before the gain, so the gain that crosses level 100 is still added.
        int level = SkillsHandler.GetLevelFromXp(s.xp);


        if (player.buffs.HasBuff(14))
        {
            amount *= (1f + player.buffs.GetBuffAmount(14));
        }

        //Trait boosts
        if (Traits.instance.HasSkillTrait(t))
        {
            amount *= 1.1f;
        }
        if (Traits.instance.HasTrainerTrait(t,1))
        {
            amount *= 1.05f;
        }
        if (Traits.instance.HasTrainerTrait(t, 2))
        {
            amount *= 1.05f;
        }

        UI_DebugTab.instance.AddXp(t, (int)amount);
        if (CanGainXp(level,t))
        {
            if (OnGainXp != null)
            {
                OnGainXp((SkillsHandler.SkillType)t, (int)amount);
            }

            s.xp += amount;

            UI_XPTrackers.instance.CreateXPTracker(s, amount);
            UI_Skills.instance.UpdateXp(s);

            // The level is compared once, so a gain spanning several levels calls LevelUp a single
            // time.
            if (SkillsHandler.GetLevelFromXp(s.xp) > level)
            {
                LevelUp(s);
            }
        }
        else
        {
            // A blocked gain still shows a tracker, with zero xp.
            UI_XPTrackers.instance.CreateXPTracker(s, 0);
        }
        
    }

    public void LevelUp(Skill s)
    {
        UI_Spellbook.instance.UpdateAvailableSpells();
        UI_Abilities.instance.UpdateAvailableSpells();
        if (!UI_CharacterCreation.instance.active)
        {
            UI_QueuedPopups.instance.AddLevelupNotification(s.skillType, SkillsHandler.GetLevelFromXp(s.xp));
            GFXHandler.instance.PlayEffect(GFXHandler.Effect.questCompleteEffect, Player.instance.transform.position);
            AudioHandler.instance.Play2DSound(85);

            Assets.Scripts.NetworkRequester.instance.SendAnalytics("xph-" + s.skillType.ToString() + "-" + SkillsHandler.GetLevelFromXp(s.xp) + "-" + UI_DebugTab.instance.GetXpPerHour(s.skillType));
            AchievementHandler.instance.CheckAchievements();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (cantGainXpWarningCooldown > 0)
        {
            cantGainXpWarningCooldown -= Time.deltaTime;
        }
    }

    /// <summary>
    /// Used at the start of the game to load xp into the player
    /// </summary>
    /// <param name="skills"></param>
    public override void LoadLevels(List<Skill> skills)
    {
        foreach (Skill s in skills)
        {
            // Overwrites xp without LevelUp or UI updates. Every saved skill type must be found by
            // GetSkill.
            GetSkill(s.skillType).xp = s.xp;
        }
    }

    /// <summary>
    /// Level 40 or less gives 2, level 91 or more gives 8, and levels in between rise linearly. For
    /// example, level 65 gives 2 + 25 / 50 × 6 = 5.
    /// </summary>
    public float GetDefaultDamageToXpMultiplier(SkillsHandler.SkillType skill)
    {
        int l = GetSkill(skill).GetLevel();
        if (l <= 40)
        {
            return 2;
        }
        else if (l <= 90)
        {
            return 2 + (l - 40) / 50f * 6;
        }
        else
        {
            return 8;
        }
    }
}
