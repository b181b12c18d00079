/// <summary>
/// Defines 21 integer creature tags, numbered 1 to 21, and turns a tag number back into its display
/// name. The nested Type class adds Gravebolt as a second name for Friendly, so it keeps the same
/// value if Friendly changes. GetName matches the number against each constant in turn and falls
/// back to an empty string for any number that is not a tag.
/// </summary>
public class UnitTags
{
    /// <summary>Gravebolt: the tag the buff 96 bolt skips, as NPC.Death skips Friendly (21).</summary>
    public static class Type { public const int Gravebolt = Friendly; }
    /// <summary>
    /// Numbering starts at 1, so 0 is never a tag and GetName returns an empty string for it.
    /// </summary>
    public const int Undead = 1;
    public const int Spirit = 2;
    public const int Humanoid = 3;
    public const int Child = 4;
    public const int Critter = 5;
    public const int Beast = 6;
    public const int Abomination = 7;
    public const int Demon = 8;
    public const int Elemental = 9;
    public const int Draconic = 10;
    public const int Slime = 11;
    public const int Botanical = 12;
    public const int Giant = 13;
    public const int Celestial = 14;
    public const int Aberration = 15;
    public const int Gastropod = 16;
    public const int Magical = 17;
    public const int Bird = 18;
    public const int Predator = 19;
    public const int Prey = 20;
    /// <summary>
    /// Friendly is the highest tag, and Type.Gravebolt reads its value. A new tag added here also
    /// needs its own branch in GetName, or GetName returns an empty string for it.
    /// </summary>
    public const int Friendly = 21;

    /* Tag List
     Undead
     Spirit
     Humanoid
     Child
     Critter
     Beast
     Abomination
     Demon
     Elemental
     Draconic
     Slime
     Botanical
     Giant
     Celestial
     Aberration
     Gastropod
     Magical
     Bird
     Predator
     Prey
     Friendly */

    public static string GetName(int i)
    {
        // Every constant is distinct, so the order of these checks does not change the result. For
        // example, GetName(9) passes eight failed tests and returns "Elemental".
        if (i == Undead)
        {
            return "Undead";
        }
        if (i == Spirit)
        {
            return "Spirit";
        }
        if (i == Humanoid)
        {
            return "Humanoid";
        }
        if (i == Child)
        {
            return "Child";
        }
        if (i == Critter)
        {
            return "Critter";
        }
        if (i == Beast)
        {
            return "Beast";
        }
        if (i == Abomination)
        {
            return "Abomination";
        }
        if (i == Demon)
        {
            return "Demon";
        }
        if (i == Elemental)
        {
            return "Elemental";
        }
        if (i == Draconic)
        {
            return "Draconic";
        }
        if (i == Slime)
        {
            return "Slime";
        }
        if (i == Botanical)
        {
            return "Botanical";
        }
        if (i == Giant)
        {
            return "Giant";
        }
        if (i == Celestial)
        {
            return "Celestial";
        }
        if (i == Aberration)
        {
            return "Aberration";
        }
        if (i == Gastropod)
        {
            return "Gastropod";
        }
        if (i == Magical)
        {
            return "Magical";
        }
        if (i == Bird)
        {
            return "Bird";
        }
        if (i == Predator)
        {
            return "Predator";
        }
        if (i == Prey)
        {
            return "Prey";
        }
        if (i == Friendly)
        {
            return "Friendly";
        }

        // Reached for 0, negative numbers and anything above 21, so callers get an empty name
        // rather than an exception.
        return "";
    }
}
