/*
 * Holds a unit's per-skill experience and converts between levels and xp through SkillsHandler.
 * Setup must run first, because every lookup here searches the skills list it fills. Levels are
 * never stored: each one is derived from xp. Setting a level therefore writes an xp value just
 * past that level's threshold. The string-based setters match skill names without spaces or case
 * and push the change to the notification and skills UI.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class UnitSkills : MonoBehaviour
{

    public virtual void Setup()
    {
        // Clearing first means a repeated Setup leaves one entry per skill type, all reset to zero
        // xp, with none left out.
        skills.Clear();
        foreach (SkillsHandler.SkillType sk in SkillsHandler.SkillType.GetValues(typeof(SkillsHandler.SkillType)))
        {
            if (sk != SkillsHandler.SkillType.none)
            {
                skills.Add(new Skill { skillType = sk });
            }
        }
    }

    public Skill GetSkill(SkillsHandler.SkillType t)
    {
        // Returns null when the type is missing. SingleOrDefault throws if more than one entry
        // shares the type.
        return skills.SingleOrDefault(x => x.skillType == t);
    }

    public List<Skill> GetSkills()
    {
        return skills;
    }

    public List<Skill> skills = new List<Skill>();

	[System.Serializable]public class Skill
    {
        public SkillsHandler.SkillType skillType;
        public float xp;

        public int GetLevel()
        {
            return SkillsHandler.GetLevelFromXp(xp);
        }

        public int GetNextLevelXp()
        {
            return SkillsHandler.GetXpRequiredForLevel(GetLevel()+1);
        }
    }

    public virtual void AddXp(SkillsHandler.SkillType t, float amount)
    {
    }

    public virtual void LoadLevels(List<Skill> skills)
    {
    }

    /// <summary>
    /// Each template skill is turned into a level and written back through SetLevel. Types this
    /// unit does not have are skipped, because GetSkill returns null for them.
    /// </summary>
    public void SetNpcLevels(NPCHandler.NPCTemplate t)
    {
        foreach (Skill skill in t.skills)
        {
            SetLevel(skill.skillType, skill.GetLevel());
        }
    }

    public void SetLevel(SkillsHandler.SkillType skill, int level)
    {
        Skill s = GetSkill(skill);
        if(s != null)
        {
            // The xp lands one above the level's threshold. If GetXpRequiredForLevel(5) returned
            // 400, xp becomes 401, so GetLevel should report the level that was asked for.
            s.xp = SkillsHandler.GetXpRequiredForLevel(level) + 1;
        }
    }

    public SkillsHandler.SkillType GetSkillFromString(string skillName)
    {
        // Spaces are stripped and case is ignored, so "Wood Cutting" matches woodcutting. Only
        // skills already in the list can match; with an empty list the result is none.
        string s = skillName.Replace(" ", "");
        foreach (Skill skill in skills)
        {
            if (skill.skillType.ToString().ToLower() == s.ToLower())
            {
                return skill.skillType;
            }
        }
        return SkillsHandler.SkillType.none;
    }
    /// <summary>
    /// If no name matches, nothing happens and no notification is shown. A match needs
    /// UI_Notifications.instance and UI_Skills.instance to be set.
    /// </summary>
    public void SetLevel(string skillName, int level)
    {
        string s = skillName.Replace(" ", "");
        foreach (Skill skill in skills)
        {
            if (skill.skillType.ToString().ToLower() == s.ToLower())
            {
                UI_Notifications.instance.ShowDefaultNotification("Set skill " + skill.skillType.ToString() +" to lvl "+ level.ToString(), 0);
                skill.xp = SkillsHandler.GetXpRequiredForLevel(level) + 1;
                UI_Skills.instance.UpdateXp(skill);
            }
        }
    }
    public void SetXp(string skillName, int xp)
    {
        string s = skillName.Replace(" ", "");
        foreach (Skill skill in skills)
        {
            if (skill.skillType.ToString().ToLower() == s.ToLower())
            {
                UI_Notifications.instance.ShowDefaultNotification("Set skill " + skill.skillType.ToString() + " to xp " + xp.ToString(), 0);
                // Xp is zeroed and then added through AddXp, so whatever an override of AddXp does
                // runs from zero. In this class AddXp is empty, so the skill is left at 0.
                skill.xp = 0;
                AddXp(skill.skillType, xp);
                UI_Skills.instance.UpdateXp(skill);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Acts on Player.instance.levels, not on this component, and sets only the twelve types
    /// listed. Any other skill type keeps its level.
    /// </summary>
    internal void SetAllLevels(int i)
    {
        Player.instance.levels.SetLevel(SkillsHandler.SkillType.magic, i);
        Player.instance.levels.SetLevel(SkillsHandler.SkillType.swordsmanship, i);
        Player.instance.levels.SetLevel(SkillsHandler.SkillType.archery, i);
        Player.instance.levels.SetLevel(SkillsHandler.SkillType.carpentry, i);
        Player.instance.levels.SetLevel(SkillsHandler.SkillType.cooking, i);
        Player.instance.levels.SetLevel(SkillsHandler.SkillType.alchemy, i);
        Player.instance.levels.SetLevel(SkillsHandler.SkillType.blacksmithy, i);
        Player.instance.levels.SetLevel(SkillsHandler.SkillType.defence, i);
        Player.instance.levels.SetLevel(SkillsHandler.SkillType.fishing, i);
        Player.instance.levels.SetLevel(SkillsHandler.SkillType.mining, i);
        Player.instance.levels.SetLevel(SkillsHandler.SkillType.woodcutting, i);
        Player.instance.levels.SetLevel(SkillsHandler.SkillType.tailoring, i);
    }
}
