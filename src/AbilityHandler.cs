/*
 * Loads ability definitions from an XML file under the data path into a list on a single static
 * instance, and lets other code look them up by id. Awake publishes the instance, and ManualStart
 * must run before the list holds anything. Ability, SpellIngredient and AbilityCooldown are plain
 * data holders. NpcKilledByPlayer uses an ability's flag to clear entries from the player's
 * cooldown list.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

public partial class AbilityHandler : MonoBehaviour
{
    public static AbilityHandler instance;

    private void Awake()
    {
        // If several of these components wake, the last one to run Awake is the one kept here.
        instance = this;
    }

    public List<Ability> abilities = new List<Ability>();

    public enum SpellBookType { none, spells, abilities }

    public class Ability
    {
        public int abilityId;
        public string name = "";
        public string description = "";
        public string loredescription = "";
        public string bestiaryDescription = "";
        public SpellBookType spellBookType;
        public bool unlockedByDefault;
        public int levelRequired;
        public int manaRequirement;
        public int specialPowerRequirement;
        public float cooldown;
        public bool hideCooldown;
        public float attackTime;
        public float attackDistance;
        public bool requiresTarget;
        public bool instantCast;
        public bool singleCast;
        public bool weaponAbility;
        public bool cannotBeCancelled;
        public bool dontLookAtTarget;
        public bool dontShowSelectedAbility;
        public bool resetCooldownOnKill;
        public int hitGfx;
        public List<int> hitSfx = new List<int>();
        public List<SpellIngredient> spellIngredients = new List<SpellIngredient>();
    }

    public class SpellIngredient
    {
        public int itemId;
        public int amount;
    }

    public class AbilityCooldown
    {
        public int abilityId;
        // Seconds left.
        public float cooldown;
    }

    public void ManualStart()
    {
        LoadAbilities();
    }

    /// <summary>
    /// Reads Data/XMLs/Abilities.xml: one element per ability under the abilities root. Ingredients
    /// are "itemId-amount" pairs separated by ',', e.g. "201-2,305-1".
    /// </summary>
    public void LoadAbilities()
    {
        // Clearing first makes a second call replace the list instead of appending duplicate
        // entries.
        abilities.Clear();

        XmlDocument doc = new XmlDocument();
        // With no resolver the parser fetches no external resources, such as DTDs the file might
        // reference.
        doc.XmlResolver = null;
        doc.LoadXml(File.ReadAllText(Path.Combine(Application.dataPath, "Data/XMLs/Abilities.xml")));

        // The indexer returns the first child element named abilities, or null if there is none,
        // in which case this loop throws.
        foreach (XmlNode node in doc["abilities"].ChildNodes)
        {
            // Comments, whitespace and text nodes between ability elements are skipped so that
            // only real elements become abilities.
            if (node.NodeType != XmlNodeType.Element) continue;

            // Description and lore turn each literal backslash-n in the text into a real line
            // break. The bestiary text is kept as written.
            Ability a = new Ability
            {
                abilityId = Utils.GetXmlInt(node, "id"),
                name = Utils.GetXmlString(node, "name"),
                description = Utils.GetXmlString(node, "description").Replace("\\n", "\n"),
                loredescription = Utils.GetXmlString(node, "lore").Replace("\\n", "\n"),
                bestiaryDescription = Utils.GetXmlString(node, "bestiary"),
                unlockedByDefault = Utils.GetXmlBool(node, "unlocked"),
                levelRequired = Utils.GetXmlInt(node, "level"),
                manaRequirement = Utils.GetXmlInt(node, "mana"),
                specialPowerRequirement = Utils.GetXmlInt(node, "special"),
                cooldown = Utils.getXmlFloat(node, "cooldown"),
                hideCooldown = Utils.GetXmlBool(node, "hidecooldown"),
                attackTime = Utils.getXmlFloat(node, "attacktime"),
                attackDistance = Utils.getXmlFloat(node, "attackdistance"),
                requiresTarget = Utils.GetXmlBool(node, "requirestarget"),
                instantCast = Utils.GetXmlBool(node, "instantcast"),
                singleCast = Utils.GetXmlBool(node, "singlecast"),
                weaponAbility = Utils.GetXmlBool(node, "weapon"),
                cannotBeCancelled = Utils.GetXmlBool(node, "cannotbecancelled"),
                dontLookAtTarget = Utils.GetXmlBool(node, "dontlookattarget"),
                dontShowSelectedAbility = Utils.GetXmlBool(node, "dontshowselected"),
                resetCooldownOnKill = Utils.GetXmlBool(node, "resetcooldownonkill"),
                hitGfx = Utils.GetXmlInt(node, "hitgfx"),
                hitSfx = Utils.GetXmlListInt(node, "hitsfx"),
            };

            // Any other value, including an empty one, leaves spellBookType at its default, none.
            string book = Utils.GetXmlString(node, "spellbook");
            if (book == "spells") a.spellBookType = SpellBookType.spells;
            else if (book == "abilities") a.spellBookType = SpellBookType.abilities;

            if (Utils.hasXmlInt(node, "ingredients"))
            {
                foreach (string pair in Utils.GetXmlString(node, "ingredients").Split(','))
                {
                    // For "201-2,305-1", the pair "201-2" splits into ["201","2"], giving item 201
                    // with amount 2. A pair with no dash, such as "305", has one part and gets
                    // amount 1.
                    string[] v = pair.Split('-');
                    a.spellIngredients.Add(new SpellIngredient { itemId = Utils.StringToInt(v[0]), amount = v.Length > 1 ? Utils.StringToInt(v[1]) : 1 });
                }
            }

            // Abilities are kept in file order, and ids are not checked, so a repeated id adds a
            // second entry that GetAbility never returns.
            abilities.Add(a);
        }
    }

    /// <summary>
    /// Null when no ability has this id.
    /// </summary>
    public Ability GetAbility(int id)
    {
        // Find scans in list order and returns the first match, so this is linear in the number of
        // abilities.
        return abilities.Find(a => a.abilityId == id);
    }

    /// <summary>
    /// A kill made by an ability marked resetcooldownonkill ends that ability's cooldown for the
    /// player.
    /// </summary>
    public void NpcKilledByPlayer(NPC npc, DamageHandler.Damage damage)
    {
        // Damage that no ability caused has a null ability and leaves cooldowns untouched.
        if (damage.ability != null && damage.ability.resetCooldownOnKill)
        {
            // Every cooldown entry with this id is removed, so the ability can be used again at
            // once. Player.instance must already be set.
            Player.instance.attacks.abilityCooldowns.RemoveAll(c => c.abilityId == damage.ability.abilityId);
        }
    }
}
