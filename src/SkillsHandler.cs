using UnityEngine;

/// <summary>
/// Lists the skill types and converts between skill names, types, levels and experience, plus
/// display names for each skill.
/// </summary>
public class SkillsHandler : MonoBehaviour
{
    public static SkillsHandler instance;
    public enum SkillType { woodcutting,fishing,swordsmanship,mining,archery,magic,none,defence,blacksmithy,tailoring,carpentry,alchemy,cooking}
    public const int MaxLevel = 100;
    private void Awake()
    {
        instance = this;
    }
    void Start()
    {
        
    }

    /// <summary>
    /// Case-insensitive match against the enum names; an unknown name is logged and gives none.
    /// </summary>
    public static SkillType GetSkillTypeFromString(string s)
    {
        foreach (SkillType t in System.Enum.GetValues(typeof(SkillType)))
        {
            if(t.ToString().ToLower() == s.ToString().ToLower())
            {
                return t;
            }
        }
        Debug.Log("No skill found for '" + s + "'");
        return SkillType.none;
    }

    /// <summary>
    /// Scans down from MaxLevel and stops at the first level whose threshold xp reaches: 100 xp
    /// misses level 3's 120 but meets level 2's 30, giving 2. The result stays within 1 to
    /// MaxLevel.
    /// </summary>
    public static int GetLevelFromXp(float xp)
    {

        int lvl = 0;
        for (int i = MaxLevel; i > 0; i--)
        {
            int experienceToCompare = GetXpRequiredForLevel(i);

            if(xp >= experienceToCompare)
            {
                lvl = i;
                break;
            }
        }

        if(lvl < 1) { lvl = 1; }

        if(lvl > MaxLevel) { lvl = MaxLevel; }

        return lvl;

    }

    /// <summary>
    /// Levels 1 to 3 are fixed; from level 4 the polynomial applies, e.g. 0.015 times 4^4.6 is
    /// about 8.8, plus 400 plus 160 minus 200, truncated to 368. Negative results are clamped to 0.
    /// </summary>
    public static int GetXpRequiredForLevel(int lvl)
    {
        if(lvl == 1) { return 0; }
        if (lvl == 2) { return 30; }
        if (lvl == 3) { return 120; }
        int xpForLevel = (int)(0.015f * Mathf.Pow(lvl, 4.6f) + (lvl * MaxLevel) + (10f * Mathf.Pow(lvl,2)) - 200f);
        if(xpForLevel < 0) { xpForLevel = 0; }
        return xpForLevel;
    }

    public string GetSkillName(SkillType s)
    {
        if(s == SkillType.woodcutting) { return "Woodsmanship"; }
        if (s == SkillType.fishing) { return "Fishing"; }
        if (s == SkillType.swordsmanship) { return "Attack"; }
        if (s == SkillType.mining) { return "Mining"; }
        if (s == SkillType.archery) { return "Archery"; }
        if (s == SkillType.magic) { return "Sorcery"; }
        if (s == SkillType.defence) { return "Defence"; }
        if (s == SkillType.blacksmithy) { return "Smithing"; }
        if (s == SkillType.tailoring) { return "Tailoring"; }
        if (s == SkillType.carpentry) { return "Crafting"; }
        if (s == SkillType.alchemy) { return "Alchemy"; }
        if (s == SkillType.cooking) { return "Cooking"; }

        return s.ToString();
    }

    void Update()
    {
        
    }
}
