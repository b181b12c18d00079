/*
 * Keeps a registry of buff templates keyed by an integer typeId, filled in Start, and answers
 * display queries about buffs by that id. GetBuffName and GetBuffActiveDescription turn a live
 * UnitBuffs.Buff into tooltip text. For ids 14 and 67, the active description is built from the
 * buff's own amount or skill instead of the template. GetBuffTemplate and GetBuffFrequency return
 * the raw template, or its frequency, for an id. Every lookup reads the shared buffs list, so real
 * data comes back only once Start has run. Before that, names and descriptions come back empty and
 * templates come back as defaults.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.Linq;

public class BuffsHandler : MonoBehaviour
{
    /// <summary>
    /// Set in Awake. If more than one BuffsHandler exists, the last one to wake wins, and code that
    /// reads instance before any Awake gets null.
    /// </summary>
    public static BuffsHandler instance;
    /// <summary>
    /// Named buff ids. Stun and GravemarkedCooldown are the ids NPC.Death's buff 96 bolt applies;
    /// 118 is the case UnitBuffs notes as the Dragonfire shield cooldown; the hangover's daze is a
    /// stun, the only buff that reads the Start/EndAnimation and GFX variables it is given.
    /// </summary>
    public static class Type
    {
        /// <summary>
        /// Stun and HangoverDazed are both BuffIds.Stun, so they name one id and can't appear as
        /// two case labels in the same switch.
        /// </summary>
        public const int Stun = BuffIds.Stun, GravemarkedCooldown = 96, DragonfireShieldCooldown = 118, HangoverDazed = BuffIds.Stun;
    }

    /// <summary>
    /// Every typeId in this list must stay unique. GetBuffName and GetBuffActiveDescription use
    /// SingleOrDefault, which throws InvalidOperationException when two entries share an id, while
    /// GetBuffTemplate returns the first match. Lookups go by typeId, not by position, so entries
    /// can be added in any order.
    /// </summary>
    public List<BuffTemplate> buffs = new List<BuffTemplate>();

    // Code setup
    void Awake()
    {
        // Templates are added in Start, not here, so code in another object's Awake can reach
        // instance while buffs is still empty.
        instance = this;
    }

    /// <summary>
    /// Fills the registry once, at this component's Start. Any flag an entry leaves unset stays
    /// false, and an unset frequency stays 0, which GetBuffFrequency reports as 1. Names carry
    /// Unity rich-text colour tags, green or red. GetBuffName returns them with the tags and any
    /// padding spaces intact.
    /// </summary>
    void Start()
    {
        // This entry and the other hidden ones (111, 110, 97, 96, 38, 57, 43) still answer
        // GetBuffName and GetBuffActiveDescription normally, because no lookup in this class reads
        // the hidden flag.
        buffs.Add(new BuffTemplate
        {
            typeId = 119,
            buffName = "<color=green> light ray hit, hidden, doesn't matter </color>",
            hidden = true,
            stackable = true,
            description = ""
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 106,
            buffName = "<color=green>Battlemaster's Potion</color>",
            description = "Increases all your resistances, all types of accuracy and all damage."
        });
        // Id 118 is also Type.DragonfireShieldCooldown, so code using that constant gets this
        // entry's name and description.
        buffs.Add(new BuffTemplate
        {
            typeId = 118,
            buffName = "<color=green>Dragonflame Weapon</color>",
            description = "Your Dragon Slayer's weapon is charged with extra damage, released on your next attack."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 117,
            buffName = "<color=green>Dragon Slayer's Shield</color>",
            description = "Absorbing incoming damage, partially transferring it to your Dragon Slayer's weapons."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 115,
            buffName = "<color=green>Melee Immunity</color>",
            description = "Immune to melee damage."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 116,
            buffName = "<color=green>Ranged Immunity</color>",
            description = "Immune to ranged damage."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 114,
            buffName = "<color=red> Blightpowder Sickness </color>",
            description = "Healing effects reduced by 40%!"
        });
        // Magical Weakness, Ranged Weakness (113), Curse of Frailty (10) and the Inebriated entry
        // with id 22 set frequency 5, so GetBuffFrequency returns 5 for them. Every entry without
        // a frequency reports 1.
        buffs.Add(new BuffTemplate
        {
            typeId = 112,
            buffName = "<color=red> Magical Weakness </color>",
            description = "Weakened against incoming magical attacks.",
            frequency = 5
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 113,
            buffName = "<color=red> Ranged Weakness </color>",
            description = "Weakened against incoming ranged attacks.",
            frequency = 5
        });
        // Hidden, yet its description is not empty, so GetBuffActiveDescription for id 111 still
        // returns the lifesteal text.
        buffs.Add(new BuffTemplate
        {
            typeId = 111,
            buffName = "<color=green> Ambusher Blade </color>",
            hidden = true,
            description = "Adds 50% lifesteal to Ambusher Blade basic attacks, and 100% lifesteal to Quick Strike."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 110,
            buffName = "<color=green> Frozen </color>",
            hidden = true,
            description = ""
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 109,
            buffName = "<color=green> Frozen Arrows </color>",
            description = ""
        });
        // Bandage turns on stackable, saved and drawAtBottom together. XP Boost (14) turns on
        // saved and drawAtBottom too, but adds notRemovedOnDeath in place of stackable.
        buffs.Add(new BuffTemplate
        {
            typeId = 108,
            buffName = "<color=green> Bandage </color>",
            stackable = true,
            saved = true,
            drawAtBottom = true,
            description = "Instantly heals you if your health drops below 30%."
        });
        // Two entries are named Poison: this one (100) and the red one with id 15. They differ by
        // typeId, so callers must pick by id, not by name.
        buffs.Add(new BuffTemplate
        {
            typeId = 100,
            buffName = "<color=green> Poison </color>",
            drawAtBottom = true,
            description = "Your dagger and arrows are coated with poison."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 107,
            buffName = "<color=green> Eagle Speed </color>",
            drawAtBottom = true,
            description = "You've achieved much, haven't you?"
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 99,
            buffName = "<color=green> Invincibility </color>",
            description = "All damage is reduced to 0."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 98,
            buffName = "<color=red> Ogre Berserking </color>",
            description = "This ogre has gone completely berserk!"
        });
        // Ids 97 and 96 carry identical name text and empty descriptions. GetBuffActiveDescription
        // turns an empty description into "", just as it does for a missing entry.
        buffs.Add(new BuffTemplate
        {
            typeId = 97,
            buffName = "<color=green> ice chain, hidden, doesn't matter </color>",
            hidden = true,
            description = ""
        });
        // Id 96 is also Type.GravemarkedCooldown, so that constant resolves to this hidden entry
        // and its empty description.
        buffs.Add(new BuffTemplate
        {
            typeId = 96,
            buffName = "<color=green> ice chain, hidden, doesn't matter </color>",
            hidden = true,
            description = ""
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 95,
            buffName = "<color=green> Unbreakable Defence </color>",
            description = "Physical and Ranged resistance increased considerably."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 94,
            buffName = "<color=green> Spell Immunity </color>",
            description = "Magic resistance increased considerably."
        });
        // Soul Splinter is one of only three red entries marked stackable, the others being Plague
        // Burst (89) and Enfeeblement (33).
        buffs.Add(new BuffTemplate
        {
            typeId = 93,
            buffName = "<color=red> Soul Splinter </color>",
            stackable = true,
            description = "Dark magic splinters your soul, be careful..."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 92,
            buffName = "<color=red> Mortal Curse </color>",
            description = "Rendered unable to heal or regenerate."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 44,
            buffName = "<color=green> Soul Siphon </color>",
            description = "Magic damage increases after absorbing mystical energy from a defeated enemy"
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 91,
            buffName = "<color=green> Sniper's Spoils </color>",
            description = "Enhances ranged damage post-kill"
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 45,
            buffName = "<color=green> Victor's Vigor </color>",
            description = "Increases physical damage following an enemy's defeat"
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 90,
            buffName = "<color=red> Thorn of Agony </color>",
            description = "You sought a boon from a Silvermirror Witch, and now you have it..."
        });
        // Uses the same description text as the Poison entry with id 15, but unlike 15 it is
        // stackable.
        buffs.Add(new BuffTemplate
        {
            typeId = 89,
            buffName = "<color=red> Plague Burst </color>",
            description = "Poisoned!",
            saved = true,
            stackable = true
        });
        // Ids 85, 86 and 87 share one description, so GetBuffActiveDescription can't tell the
        // three prayers apart; only GetBuffName differs.
        buffs.Add(new BuffTemplate
        {
            typeId = 85,
            buffName = "<color=green> Prayer of Battle </color>",
            description = "This character is under the protection of a prayer..."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 86,
            buffName = "<color=green> Prayer of Restoration </color>",
            description = "This character is under the protection of a prayer..."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 87,
            buffName = "<color=green> Prayer of Retaliation </color>",
            description = "This character is under the protection of a prayer..."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 83,
            buffName = "<color=green> Shield of Vengeance </color>",
            description = "Returns an incoming attack with a magical blast."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 88,
            buffName = "<color=green> Fighter's Blessing </color>",
            description = "Accuracy of all attacks is greatly boosted."
        });
        // Same name and description as id 22, but with frequency 1 instead of 5. Setting 1
        // explicitly gives the same GetBuffFrequency result as leaving it unset.
        buffs.Add(new BuffTemplate
        {
            typeId = 81,
            buffName = "<color=red> Inebriated </color>",
            description = "Someone may have had a bit too many...",
            frequency = 1
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 78,
            buffName = "<color=green>Timberkeen</color>",
            description = "Trees yield 30% more wood before falling."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 79,
            buffName = "<color=green>Grainwater Brawler</color>",
            description = "Greatly boosts the damage of your next attack."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 76,
            buffName = "<color=green>Ore Hauler's Senses</color>",
            description = "Your accuracy in underground maps is doubled."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 77,
            buffName = "<color=green>Flatbread Delight!</color>",
            description = "Drinking beer heals you and provides a damage bonus to your next attack."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 75,
            buffName = "<color=green>Pathfinding</color>",
            description = "Your movement speed outside combat is increased."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 73,
            buffName = "<color=green>Potion of Swiftness</color>",
            description = "Movement speed is greatly boosted."
        });
        // The description contains a newline escape, so the returned string holds two lines.
        buffs.Add(new BuffTemplate
        {
            typeId = 74,
            buffName = "<color=green>Luminescent Worm Bait</color>",
            description = "Increased rate of fishing.\nMore effective than regular worms."
        });
        // stackable = false here and on id 15 equals the field's default, so it changes nothing.
        buffs.Add(new BuffTemplate
        {
            typeId = 72,
            buffName = "<color=green>Elated Spirits!</color>",
            stackable = false,
            drawAtBottom = true,
            description = "Nearby fishing trophy increases your movement speed!"
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 71,
            buffName = "<color=green>Worm Bait</color>",
            description = "Increased rate of fishing."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 70,
            buffName = "<color=green>Yrdan's Meditation</color>",
            description = "Your mana regeneration is temporarily boosted."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 69,
            buffName = "<color=green>Wardane's Arrows</color>",
            description = "Your ranged damage is temporarily boosted."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 68,
            buffName = "<color=green>Varda's Deadly Strikes</color>",
            description = "Your melee damage is temporarily boosted."
        });
        // GetBuffActiveDescription never returns this description, because for id 67 it builds the
        // text from the buff's skill before it looks up templates.
        buffs.Add(new BuffTemplate
        {
            typeId = 67,
            buffName = "<color=green>Elevated Experience</color>",
            description = "Increases a gathering skill experience."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 66,
            buffName = "<color=green>Blessing of the Stone Father</color>",
            description = "Boosts your gains from mining."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 65,
            buffName = "<color=red>Bleed</color>",
            description = "Inflicting physical damage over time."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 35,
            buffName = "<color=green> Flaming Arrows </color>",
            description = "Your arrows set enemies on fire, dealing additional damage to them."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 62,
            buffName = "<color=red> Foul Lasher Venom </color>",
            description = "The gruesome toxins burn you both inside and out."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 64,
            buffName = "<color=red> Soulflames </color>",
            description = "Gabrius is burning your very soul, you're sustaining heavy damage."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 63,
            buffName = "<color=green> Ancient Healing </color>",
            description = "A powerful heal over time."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 61,
            buffName = "<color=green> Incantation of Frailty </color>",
            description = "Temporarily stripped of protections, extra vulnerable to attacks."
        });
        // No description is set, so it stays null. GetBuffActiveDescription never reaches it,
        // since id 14 returns an XP percentage built from the buff amount.
        buffs.Add(new BuffTemplate
        {
            typeId = 14,
            buffName = "<color=green> XP Boost </color>",
            notRemovedOnDeath = true,
            saved = true,
            drawAtBottom = true
        });
        // Knockback (7) and Regret (18) have no description, so GetBuffActiveDescription returns
        // "" for them.
        buffs.Add(new BuffTemplate
        {
            typeId = 7,
            buffName = "<color=red> Knockback </color>"
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 82,
            buffName = "<color=red> Fear </color>",
            description = "Startled and running away."
        });
        // Saved, as are the Poison (15), Regret (18) and Satiated (25) entries that follow it.
        buffs.Add(new BuffTemplate
        {
            typeId = 2,
            buffName = "<color=red> Stun </color>",
            description = "Stunned and defenseless.",
            saved = true
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 15,
            buffName = "<color=red> Poison </color>",
            description = "Poisoned!",
            saved = true,
            stackable = false
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 18,
            buffName = "<color=red> Regret </color>",
            saved = true
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 25,
            buffName = "<color=green> Satiated </color>",
            saved = true,
            description = "Decent food speeds recovery from injuries."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 22,
            buffName = "<color=red> Inebriated </color>",
            description = "Someone may have had a bit too many...",
            frequency = 5
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 10,
            buffName = "<color=red> Curse of Frailty </color>",
            description = "Weakened against incoming melee attacks.",
            frequency = 5
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 23,
            buffName = "<color=green> Ampoule of Magical Resistance </color>",
            description = "Spell resistance is increased considerably."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 84,
            buffName = "<color=green> Ampoule of Ranged Resistance </color>",
            description = "Ranged resistance is increased considerably."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 24,
            buffName = "<color=green> Ampoule of Melee Protection </color>",
            description = "Melee protection is increased considerably."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 28,
            buffName = "<color=green> Blessing of Health </color>",
            description = "A trickling heal over time."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 27,
            buffName = "<color=green> Transcience </color>",
            description = "Protected from incapacitating effects."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 26,
            buffName = "<color=green> Bloody Transformation </color>",
            description = "Replenishes mana for damage taken."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 21,
            buffName = "<color=green> Barrier </color>",
            description = "Offers increased ranged protection."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 20,
            buffName = "<color=green> Tassia's Aegis </color>",
            description = "Offers increased melee and ranged protection."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 19,
            buffName = "<color=green> Oberon's Spellscreen </color>",
            description = "Offers increased spell resistance."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 16,
            buffName = "<color=green> Minor Spellstriking </color>",
            description = "Increased spell accuracy."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 17,
            buffName = "<color=green> Sneaking </color>",
            description = "It is possible to move so softly you become almost invisible."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 13,
            buffName = "<color=green> Hiding </color>",
            description = "Hiding in plain sight."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 12,
            buffName = "<color=red> Borrowed Time </color>",
            description = "This isn't going to end well..."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 9,
            buffName = "<color=red> Immobilized </color>",
            description = "Immobilized and unable to move."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 6,
            buffName = "<color=red> Interrupted Aim </color>",
            description = "Your aim was knocked off balance, slowing down your ranged attacks."
        });
        // Stackable, unlike the other speed entries here such as Potion of Swiftness (73) and
        // Pathfinding (75).
        buffs.Add(new BuffTemplate
        {
            typeId = 5,
            buffName = "<color=green>Warped </color>",
            description = "Allows for considerably faster movement.",
            stackable = true
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 4,
            buffName = "<color=green> Deadly Strikes </color>",
            description = "Melee attack damage is increased."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 3,
            buffName = "<color=green> Reinvigoration </color>",
            description = "Healing over time."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 8,
            buffName = "<color=green> Shield Block </color>",
            description = "Blocking partial damage from an incoming melee attack."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 31,
            buffName = "<color=red> Mana Drain </color>",
            description = "Being drained of magical energies."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 30,
            buffName = "<color=red> Burning </color>",
            description = "Suffering damage over time due to being on fire."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 29,
            buffName = "<color=green> Respite </color>",
            description = "Resting and recovering."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 32,
            buffName = "<color=green> Thirst for Murder </color>",
            description = "Increases output for all damage types.",
            saved = true
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 33,
            stackable = true,
            buffName = "<color=red> Enfeeblement </color>",
            description = "Suffers a weakened resistance to all damage types."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 34,
            buffName = "<color=green> Replenishing </color>",
            description = "Recovering mana over time."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 36,
            buffName = "<color=green> Pistario High </color>",
            description = "Temporarily increases health pool and melee damage, but inflicts damage once the effect wears out."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 37,
            buffName = "<color=green> Nightsight </color>",
            saved = true,
            description = "You see clearly in dark places, like a cat!"
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 38,
            buffName = "<color=green> Arakite Hammer </color>",
            description = "XP boost cooldown.",
            hidden = true
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 39,
            buffName = "<color=green> Blessing of the Dreamguard </color>",
            description = "Increases your damage against the undead."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 41,
            buffName = "<color=green> Balance Of Nature </color>",
            description = "Periodic spell damage and healing over time."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 42,
            buffName = "<color=red> Slow </color>",
            description = "Reduced movement speed."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 40,
            buffName = "<color=green> Physical damage </color>",
            description = "Physical damage temporarily increased."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 48,
            buffName = "<color=green> Mild Reflex Boost </color>",
            description = "Melee accuracy temporarily increased."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 49,
            buffName = "<color=green> Mild Spellstrike Boost </color>",
            description = "Spell accuracy temporarily increased."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 50,
            buffName = "<color=green> Mild Trueshot Boost </color>",
            description = "Ranged accuracy temporarily increased."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 51,
            buffName = "<color=green> Mild Strongarm Boost </color>",
            description = "Melee damage temporarily increased."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 52,
            buffName = "<color=green> Mild Spellforce Boost </color>",
            description = "Spell damage increased."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 53,
            buffName = "<color=green> Mild Piercing Shot Boost </color>",
            description = "Ranged damage increased."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 54,
            buffName = "<color=green> Mild Shielding </color>",
            description = "Melee resistance temporarily increased."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 55,
            buffName = "<color=green> Mild Dampening </color>",
            description = "Spell resistance temporarily increased."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 56,
            buffName = "<color=green> Mild Evasion </color>",
            description = "Ranged resistance temporarily increased."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 58,
            buffName = "<color=green>Ancient Spell Ruby</color>",
            description = "Your attacks deal additional spell damage."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 59,
            buffName = "<color=green>Ancient Spell Sapphire</color>",
            description = "Your spells cost no mana."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 60,
            buffName = "<color=green>Ancient Spell Emerald</color>",
            description = "You take 50% reduced damage."
        });
        // This entry and the next one have no colour tag in their names, so GetBuffName returns
        // plain text for them. Both are hidden and set notRemovedOnDeath.
        buffs.Add(new BuffTemplate
        {
            typeId = 57,
            hidden = true,
            buffName = "Dead Man's Peace",
            notRemovedOnDeath = true,
            description = "For now, no creature would ambush you..."
        });
        buffs.Add(new BuffTemplate
        {
            typeId = 43,
            hidden = true,
            buffName = "GabriusStaffItsAHiddenBuffDoesNotNeedAName",
            notRemovedOnDeath = true,
            description = ""
        });
    }

    // Code functionality
    public string GetBuffName(UnitBuffs.Buff b)
    {
        // Matches on the buff's typeId. If two templates share the id, SingleOrDefault throws here
        // instead of choosing one.
        BuffTemplate template = buffs.SingleOrDefault(x => x.typeId == b.typeId);
        if (template != null && template.buffName != null && template.buffName != "")
        {
            return template.buffName;
        }
        // A missing template, or a null or empty name, gives "", so callers never receive null.
        return "";
    }

    /// <summary>
    /// Builds the text shown for a live buff. Ids 14 and 67 are answered from the buff itself
    /// before any template lookup.
    /// </summary>
    public string GetBuffActiveDescription(UnitBuffs.Buff b)
    {
        if (b.typeId == 14)
        {
            // amount is a fraction and the int cast truncates. An amount of 0.25 gives "XP gains
            // increased by 25%"; 0.155 gives 15%, not 16%.
            return "XP gains increased by " + ((int)(b.amount * 100)).ToString() + "%";
        }
        if (b.typeId == 67)
        {
            // Needs SkillsHandler.instance to exist, and names whatever skill the buff carries.
            return "Increases " + SkillsHandler.instance.GetSkillName(b.skill) + " experience gains.";
        }

        // Every other id falls back to the template description. A missing template, a null
        // description or an empty one all give "".
        BuffTemplate template = buffs.SingleOrDefault(x => x.typeId == b.typeId);
        if (template != null && template.description != null && template.description != "")
        {
            return template.description;
        }
        return "";
    }
    /// <summary>
    /// Empty, so nothing in this class changes the registry after Start.
    /// </summary>
    void Update()
    {
    }

    /// <summary>
    /// Linear scan that returns the first template with the id, so it never throws on duplicates,
    /// unlike the SingleOrDefault lookups.
    /// </summary>
    public BuffTemplate GetBuffTemplate(int typeId)
    {
        foreach (BuffsHandler.BuffTemplate current in this.buffs)
        {
            if (current.typeId == typeId)
            {
                return current;
            }
        }
        // On a miss, returns a new default template rather than null: null name and description,
        // every flag false, frequency 0. Each miss creates a fresh object, so changing it never
        // touches the registry.
        return new BuffsHandler.BuffTemplate();
    }

    /// <summary>
    /// Returns the template's frequency unless it is 0. Both 0 and unknown ids map to 1. For
    /// example, 112 gives 5, 106 gives 1, and an id with no template also gives 1 through the
    /// default template.
    /// </summary>
    public float GetBuffFrequency(int id)
    {
        BuffsHandler.BuffTemplate buffTemplate = this.GetBuffTemplate(id);
        if (buffTemplate != null && buffTemplate.frequency != 0)
        {
            return buffTemplate.frequency;
        }
        return 1;
    }

    /// <summary>
    /// One buff type's data. Only typeId, buffName, description and frequency are read in this
    /// class; the bool flags are not read anywhere in it.
    /// </summary>
    public class BuffTemplate
    {
        public string buffName;

        /// <summary>
        /// Key for every lookup here. It must equal UnitBuffs.Buff.typeId for GetBuffName and
        /// GetBuffActiveDescription to find the entry.
        /// </summary>
        public int typeId;

        public string description;

        /// <summary>
        /// The bool flags all default to false, and Start names only the ones an entry turns on.
        /// </summary>
        public bool notRemovedOnDeath;

        public bool saved;

        public bool drawAtBottom;

        /// <summary>
        /// Left at 0 when unset. GetBuffFrequency reports 0 as 1, so callers of that method never
        /// see 0.
        /// </summary>
        public float frequency;

        public bool stackable;

        public bool hidden;
    }
}
