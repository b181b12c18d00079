/*
 * Builds and serves the game's item catalogue. LoadItems reads every Items*.xml file under
 * Data/XMLs/Items into Item objects and fills in generated levels, recipes and stats. It then
 * appends an exceptional copy of each crafted equippable item and a banknote copy of every item.
 * ManualStart must run LoadItems, then SetupItemPrices, then SetupItemCustomDescriptions: pricing
 * needs the full list including the derived copies, and the storage texts look other items up by
 * id. The remaining methods answer lookups against the shared items, stackableItemIds and
 * storageItemIds lists, reached through the static instance, while each Item builds its shown
 * name, description and effect text on demand from quest, variable and buff state.
 */
using Assets.Scripts.Construction;
using Assets.Scripts.Handlers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;
using static CraftingHandler;
using static ItemHandler;
using static StatsHandler;

/// <summary>
/// LoadItems clears the three lists and fills them with new Item objects, so any caller that kept
/// an Item from an earlier load still holds the old object, not the one now in items.
/// </summary>
public class ItemHandler : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; if several components exist, the last one to wake wins. LoadItems itself calls
    /// instance.StringToItemSlot, so Awake must have run before any load.
    /// </summary>
    public static ItemHandler instance;

    /// <summary>
    /// Order after LoadItems is base items in file order, then the exceptional copies, then one
    /// banknote per entry of both groups. GetItemByName returns the first match, so this order
    /// decides which item a partial name finds.
    /// </summary>
    public List<Item> items = new List<Item>();
    /// <summary>
    /// Filled from items tagged stackable and from every generated banknote id; IsStackable does a
    /// linear Contains over it.
    /// </summary>
    public List<int> stackableItemIds = new List<int>();
    /// <summary>
    /// Ids of items that have a storagesize. CountItemsInStorageBags reads one saved variable per
    /// id in this list, so an id missing here is never counted.
    /// </summary>
    public List<int> storageItemIds = new List<int>();

    /// <summary>
    /// Default stack cap for stackable items without their own maxstack and for every banknote; it
    /// sits about 47 million under int.MaxValue (2,147,483,647).
    /// </summary>
    public const int MaxStack = 2100000000;

    void Awake()
    {
        ItemHandler.instance = this;
    }

    /// <summary>
    /// LoadItems copies this into the level of ids 8990 to 9004, overriding their XML level.
    /// Because it is static and read only during loading, changing it affects only later calls to
    /// LoadItems.
    /// </summary>
    public static int TestItemLevel = 100;

    [Serializable]
    public class Item
    {
        public string itemName;
        public int typeId;
        public bool undroppable;
        public bool undroppableOnDeath;
        /// <summary>
        /// Set from the tool tag during loading; banknotes force HarvestablesHandler.Tool.none.
        /// </summary>
        internal HarvestablesHandler.Tool tool;
        public ItemType itemType;
        /// <summary>
        /// Defaults to typeId when the XML has no groundmodel.
        /// </summary>
        internal int groundModel;
        public List<int> itemModels;
        public int idleAnimation;
        public int walkAnimation;
        public int runAnimation;
        public int takehitAnimation;
        public int useAnimation;
        /// <summary>
        /// Replaced as a whole at the end of loading by the list built from generate and stat
        /// nodes, so edits to this initial list do not survive LoadItems.
        /// </summary>
        public List<Stat> stats = new List<Stat>();
        public bool twoHanded;
        public string description;
        public string comment;
        public int swapItem;
        public bool unequipDestroy;
        public int bookId;
        public int dropSfx;
        public int pickupSfx;
        public bool generateIcon;
        /// <summary>
        /// A value above zero marks the item as a storage bag: LoadItems adds its id to
        /// storageItemIds and SetupItemCustomDescriptions appends the capacity text.
        /// </summary>
        public int storageSize;
        public string usingItemModel;
        /// <summary>
        /// Checked in list order by GetItemName; the first entry whose checks pass supplies the
        /// shown name.
        /// </summary>
        public List<ItemHandler.Item.CustomItemName> customItemNames = new List<ItemHandler.Item.CustomItemName>();
        /// <summary>
        /// Reuses CustomItemName, so its itemName field holds description text here, with literal
        /// \n already turned into line breaks at load.
        /// </summary>
        public List<ItemHandler.Item.CustomItemName> customItemDescription = new List<ItemHandler.Item.CustomItemName>();
        /// <summary>
        /// Stays 0 unless the XML gives maxstack or the item is stackable, in which case it becomes
        /// MaxStack.
        /// </summary>
        public int maxStack;
        public List<ItemHandler.Item.ItemXpBoost> itemXpBoosts = new List<ItemHandler.Item.ItemXpBoost>();
        public List<ItemHandler.Item.PermanentStatBoost> permanentStatBoosts = new List<ItemHandler.Item.PermanentStatBoost>();
        /// <summary>
        /// Marks a price as final for SetupItemPrices. Items with an XML price above zero are final
        /// at once; crafted items become final only after every ingredient is.
        /// </summary>
        public bool setupPrice;
        public int abilityId;
        public int price;
        public int specialAbility;
        internal int attackWeaponAnimation;
        public int learnAbilityId;
        /// <summary>
        /// When the XML has no category tag this holds only none; generate and constructable nodes
        /// can add further values without duplicates.
        /// </summary>
        public List<ItemCategory> itemCategory = new List<ItemCategory>();
        public string effectString;
        public int copyModel;
        /// <summary>
        /// foodTime, foodFrequency and foodAmount each fall back to 0 when their tag is missing.
        /// </summary>
        internal int foodTime;
        internal int foodFrequency;
        internal int foodAmount;
        public string useText;
        /// <summary>
        /// Set by the storageall tag; it switches SetupItemCustomDescriptions to the short
        /// store-anything text instead of listing storageItem names.
        /// </summary>
        internal bool storageAllItems;
        internal bool cannotCraftExceptional;

        /// <summary>
        /// Falls back to the typeId as text when usingItemModel is null or empty; for example
        /// typeId 42 with no tag yields "42".
        /// </summary>
        public string GetUsingItemModel()
        {
           
            if (this.usingItemModel != null && this.usingItemModel != "")
                return this.usingItemModel;
            return this.typeId.ToString() + "";
        }

        /// <summary>
        /// SetupItemPrices reads only craftingRecipe[0], so when an item gets several recipes the
        /// first one added during loading sets its price.
        /// </summary>
        public List<CraftingRecipe> craftingRecipe = new List<CraftingRecipe>();
        /// <summary>
        /// Set by a craftingitems tag, a crafting node or a generatecrafting attribute. Exceptional
        /// copies set it back to false, so they never get their own exceptional copy and are priced
        /// apart from recipes.
        /// </summary>
        public bool hasCrafting;
        public bool hideMilestone;
        /// <summary>
        /// LoadItems raises a zero level to 1, so after loading every item has level 1 or more.
        /// </summary>
        public int level;
        public SkillsHandler.SkillType skill;
        public int foodLevel;
        /// <summary>
        /// Defaults to the typeId as text when the XML has no handmodel tag.
        /// </summary>
        public string handmodel = "";
        /// <summary>
        /// Parsed from the groundvisibilitychecks tag by CBActions.CreateCBChecks.
        /// </summary>
        public List<CBActions.CBCheck> visibilityXmlChecks = new List<CBActions.CBCheck>();
        

        /// <summary>
        /// A passing custom description wins outright; otherwise four item ids get text built from
        /// live state, and every other item returns its stored description, which already carries
        /// any storage text added by SetupItemCustomDescriptions.
        /// </summary>
        internal string GetItemDescription()
        {
            if (customItemDescription.Count > 0)
            {
                // The first entry whose checks pass is returned, so the order of customdescription
                // nodes in the XML sets their priority.
                foreach (ItemHandler.Item.CustomItemName c in customItemDescription)
                {
                    if (CBActions.instance.CheckCBChecks(c.checks, this))
                    {
                        return c.itemName;
                    }
                }
            }
            // Item 9303 appends a block in yellow that combines a sentence shown only when quest
            // 125 is at phase 999 and a charge count from the DragonfireCharges variable.
            if (typeId == 9303)
            {
                string message = "";
                if (QuestHandler.instance.getQuestPhase(125) == 999)
                    message = "The shield can absorb dragonfire, storing up to 10 charges. These charges can be unleashed in a powerful burst of fire.";

                int charges = Variables.instance.GetVarIntValue("DragonfireCharges");
                // Zero charges adds nothing, one uses the singular form, and 5 charges appends "5
                // charges remaining." after a blank line.
                if (charges > 0)
                {
                    if (charges == 1)
                        message += "\n\n1 charge remaining.";
                    else
                        message = message + "\n\n" + charges.ToString() + " charges remaining.";
                }
                // The colour tag is always added here, even when both parts are empty and the
                // message is blank.
                return this.description + "\n\n<color=yellow>" + message + "</color>";
            }
            if (typeId == 673)
            {
                // Remaining time of buff 38 is truncated to an int before splitting; at 0 or below
                // the plain description is returned.
                int dungeonDecayMinutes = (int)Player.instance.buffs.GetBuffTime(38);
                if (dungeonDecayMinutes > 0)
                {
                    // With 125 the split gives h = 2 and a remainder of 5, which produces "2
                    // minutes and 5 seconds"; at 45 h is 0 and only "45 seconds" is shown.
                    int h = (int)dungeonDecayMinutes / 60;
                    dungeonDecayMinutes %= 60;
                    string message = "";

                    if (h > 0)
                        message = message + "The effect can occur again in " + h.ToString() + " minute" + (h > 1 ? "s" : "") + " and " + dungeonDecayMinutes.ToString() + " seconds.";
                    else
                        message = message + "The effect can occur again in " + dungeonDecayMinutes.ToString() + " seconds.";

                    return this.description + "\n\n<color=green>" + message + "</color>";
                }
                return this.description;
            }
            // Item 2107 counts how many of four KreoguSpellBookAbility variables equal exactly 1;
            // each possible count from 0 to 4 picks one of the texts below.
            if (typeId == 2107)
            {
                int amount = 0;
                if (Variables.instance.GetVarIntValue("KreoguSpellBookAbility288") == 1) amount++;
                if (Variables.instance.GetVarIntValue("KreoguSpellBookAbility287") == 1) amount++;
                if (Variables.instance.GetVarIntValue("KreoguSpellBookAbility291") == 1) amount++;
                if (Variables.instance.GetVarIntValue("KreoguSpellBookAbility33") == 1) amount++;
                string description = "";
                if (amount == 4)
                {
                    description = "The book is complete; You have added all the missing pages.";
                }
                else if (amount == 3)
                {
                    description = "You have added 3 missing pages to the book.\nThere is still 1 page missing.";
                }
                else if (amount == 2)
                {
                    description = "You have added 2 missing pages to the book.\nThere are still 2 pages missing.";
                }
                else if (amount == 1)
                {
                    description = "You have added 1 missing page to the book.\nThere are still 3 pages missing.";
                }
                else if (amount == 0)
                {
                    description = "The book is missing 4 pages.";
                }
                return this.description + "\n\n<color=yellow>" + description + "</color>";
            }
            if (typeId == 1044)
            {
                // Item 1044 reads the PackMuleCd variable; above zero it is split into two parts
                // the same way as the 673 case, and at 0 or below only the description is
                // returned.
                int packMuleMinutes = Variables.instance.GetVarIntValue("PackMuleCd");
                if (packMuleMinutes > 0)
                {
                    int h = (int)packMuleMinutes / 60;
                    packMuleMinutes %= 60;
                    string message = "";

                    if (Variables.instance.GetVarIntValue("PackMuleCd") == 0)
                        message = message + "";
                    else
                    if (h > 0)
                        message = message + "Horsy will return from the bank in " + h.ToString() + " minute" + (h > 1 ? "s" : "") + " and " + packMuleMinutes.ToString() + " seconds.";
                    else
                        message = message + "Horsy will return from the bank in " + packMuleMinutes.ToString() + " seconds.";

                    // No colour tag is used here, unlike the other special cases.
                    return this.description + "\n\n" + message;
                }
                return this.description;
            }
            return this.description;
        }

        /// <summary>
        /// Custom names are tried in list order and the first whose checks pass is used; with none
        /// passing, or none defined, itemName is returned.
        /// </summary>
        internal string GetItemName()
        {
            if (customItemNames.Count > 0) {
                foreach (ItemHandler.Item.CustomItemName c in customItemNames)
                {
                    if (CBActions.instance.CheckCBChecks(c.checks, this)) {
                        return c.itemName;
                    }
                }
            }
            return this.itemName;
        }

        /// <summary>
        /// Counts armor, shield, weapon, head, trinket and bracelet; ring, resource and consumable
        /// are not equippable, which also sets the lower fallback price in SetupItemPrices.
        /// </summary>
        public bool IsEquippable()
        {
            if (this.itemType == ItemType.armor || this.itemType == ItemType.shield || this.itemType == ItemType.weapon || this.itemType == ItemType.head || this.itemType == ItemType.trinket || this.itemType == ItemType.bracelet)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// abilityId 87 and 124 compute their text from player state and ignore effectString; any
        /// other id returns effectString, or an empty string when it is null.
        /// </summary>
        public string GetEffectString()
        {
            if (abilityId == 87) // drop xp
            {
                UnitSkills.Skill s = Player.instance.levels.GetSkill(skill);
                // The xp span of the current level plus one; if level 5 needs 1000 total and level
                // 6 needs 1499, xpLeft is 500.
                int xpLeft = SkillsHandler.GetXpRequiredForLevel(s.GetLevel() + 1) - SkillsHandler.GetXpRequiredForLevel(s.GetLevel()) +1;

                // Raising the level to the power -1 divides by it, so the 500 above at level 5
                // gives 100 xp; the int cast drops any fraction.
                int xp_used = (int)(xpLeft * Mathf.Pow(s.GetLevel(), -1));

                // Levels 1 and 2 replace the formula with the fixed values 20 and 15.
                if (s.GetLevel() == 1) xp_used = 20;
                if (s.GetLevel() == 2) xp_used = 15;

                return "Gain " + xp_used.ToString() + " experience in " + SkillsHandler.instance.GetSkillName(this.skill) + ".";
            } else if (abilityId == 124) // drop xp (questreward)
            {
                // The amount comes from a variable named QuestRewardXp- followed by the skill enum
                // name, so the value must be stored under that exact spelling.
                int xp_used = Variables.instance.GetVarIntValue("QuestRewardXp-" + this.skill.ToString());
                return "Gain " + xp_used.ToString() + " experience in " + SkillsHandler.instance.GetSkillName(this.skill) + ".";
            }

            if (this.effectString == null) return "";
            return this.effectString;
        }

        /// <summary>
        /// Item ids this bag accepts, from the storageitem tag; SetupItemCustomDescriptions lists
        /// their names in the description.
        /// </summary>
        public List<int> storageItem = new List<int>();

        /// <summary>
        /// LoadItems stores multiplier as 1 plus the XML percent, so amount 15 becomes 1.15.
        /// </summary>
        public class ItemXpBoost
        {
            public SkillsHandler.SkillType skillType;
            public float multiplier;
        }

        /// <summary>
        /// One fixed stat amount per permanentstatboost node, with the stat parsed from its name.
        /// </summary>
        public class PermanentStatBoost
        {
            public StatsHandler.StatType stat;
            public int amount;
        }

        /// <summary>
        /// Pairs a checks string for CBActions.CheckCBChecks with the text to show when it passes.
        /// </summary>
        public class CustomItemName
        {
            public string checks;
            public string itemName;
        }
    }

    /// <summary>
    /// LoadItems and GetItemCategoryByName match these names case-insensitively against XML text,
    /// so renaming a value changes which category strings load.
    /// </summary>
    public enum ItemCategory
    {
        none, bone, bow, crossbow, constructable, torch, blacksmithhammer, questitem, heavyArmor, warhammer, shield, hatchet, blade, armor, pickaxe,
        fish, fishingrod, shears, hammer, battleaxe, morningstar, wand, staff, dagger
    }

    /// <summary>
    /// StringToItemSlot maps every name except ring, and an unknown string becomes armor; items
    /// without a slot tag load as resource.
    /// </summary>
    public enum ItemType
    {
        weapon, shield, armor, head, resource, consumable, trinket, bracelet, ring
    }

    /// <summary>
    /// Checks run in a fixed order: blade category first, then either armor category, then item
    /// type. A heavy armour piece that is also a blade therefore gets the blade sound. The id must
    /// resolve through GetItem.
    /// </summary>
    public int GetItemEquipSound(int itemId)
    {
        Item i = GetItem(itemId);
        if (i.itemCategory.Contains(ItemCategory.blade))
        {
            return 845; // swordpull
        }else if (i.itemCategory.Contains(ItemCategory.heavyArmor) || i.itemCategory.Contains(ItemCategory.armor))
        {
            // Each call picks one of six sounds at random through Utils.PickRandomIntFromList.
            List<int> sfx = new List<int>();
            sfx.Add(846);
            sfx.Add(847);
            sfx.Add(848);
            sfx.Add(849);
            sfx.Add(850);
            sfx.Add(851);
            return Utils.PickRandomIntFromList(sfx);
        } else if (i.itemType == ItemType.weapon) // weapon
        {
            return 46; // ring item
        } else if (i.itemType == ItemType.shield)
        {
            return 47; // jingle item
        } else if (i.itemType == ItemType.head)
        {
            return 46; // ring item
        } else if (i.itemType == ItemType.armor)
        {
            return 46; // ring item
        } else if (i.itemType == ItemType.trinket)
        {
            return 479; // bracelet item
        } else if (i.itemType == ItemType.bracelet)
        {
            return 479; // bracelet item
        }
        // Reached by resource, consumable and ring items that have none of the categories above.
        return 0;
    }

    /// <summary>
    /// Shorthand for asking whether at least one copy exists anywhere.
    /// </summary>
    public bool ItemExistsGlobal(int itemTypeId)
    {
        return ItemExistsGlobal(itemTypeId, 1);
    }

    /// <summary>
    /// Adds up copies in the inventory, the bank, dropped loot bags and storage bags, plus one if
    /// the item is equipped. With amount 3, two in the inventory and one equipped gives 3 and
    /// returns true.
    /// </summary>
    public bool ItemExistsGlobal(int itemTypeId, int amount)
    {
        int totalAmount = 0;

        totalAmount += UI_Inventory.instance.CountItem(itemTypeId);
        totalAmount += UI_Bank.instance.CountItem(itemTypeId);
        totalAmount += LootHandler.instance.CountItemInDroppedLootBags(itemTypeId);
        totalAmount += instance.CountItemsInStorageBags(itemTypeId);
        // Being equipped adds exactly one, however the equipment holds it.
        if (Player.instance.equipment.HasItemEquipped(itemTypeId))
            totalAmount+=1;

        if (totalAmount >= amount)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Each storage bag type keeps its contents in a string variable named storageItem- followed by
    /// the bag's type id, as pipe-separated "type,amount" pairs.
    /// </summary>
    int CountItemsInStorageBags(int itemTypeId)
    {
        int count = 0;

        foreach (int i in storageItemIds)
        {
            string w = "storageItem-" + i.ToString();
            // For "5,3|7,2|5,1" and itemTypeId 5 the pairs give 3 and 1, so this bag type adds 4;
            // a trailing pipe yields an empty piece, which the check below skips.
            var split = Variables.instance.GetVarStringValue(w).Split('|');

            foreach (string s in split)
            {
                if (s != "")
                {
                    int itemType = JalvetraRuntimeUtils.StringToInt(s.Split(',')[0]);
                    int itemAmount = JalvetraRuntimeUtils.StringToInt(s.Split(',')[1]);

                    if (itemType == itemTypeId)
                    {
                        // Amounts of zero or below are ignored rather than subtracted.
                        if (itemAmount > 0)
                            count += itemAmount;
                    }
                }
            }
        }

        return count;
    }

    /// <summary>
    /// Returns null for an unknown id. SingleOrDefault throws if two items share an id, which the
    /// duplicate check in LoadItems avoids for ids read from XML.
    /// </summary>
    public Item GetItem(int id)
    {
        return items.Where(x => x.typeId == id).SingleOrDefault();
    }

    /// <summary>
    /// Lowercases and strips spaces from both sides, then returns the first item whose shown name
    /// contains the query. "iron" can therefore match "Iron Bar" or "Wrought Iron Gate", whichever
    /// comes first in items, and an empty query matches the first item.
    /// </summary>
    public Item GetItemByName(string itemName)
    {
        itemName = itemName.ToLower();
        itemName = itemName.Replace(" ", "");

        foreach (Item i in items)
        {
            // Uses GetItemName, so a custom name whose checks pass is what gets matched, not
            // itemName.
            if (i.GetItemName().ToLower().Replace(" ", "").Contains(itemName))
            {
                return i;
            }
        }
        return null;
    }

    /// <summary>
    /// Banknotes are always stackable because LoadItems adds their ids here.
    /// </summary>
    public bool IsStackable(int typeId)
    {
        if (stackableItemIds.Contains(typeId))
        {
            return true;
        }
        return false;
    }

    public bool IsStorageItem(int typeId)
    {
        if (storageItemIds.Contains(typeId))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// The order is required: prices need the complete list from LoadItems, including exceptionals
    /// and banknotes, and the storage texts need every storage item already loaded. Running the
    /// last step twice would append the storage text twice.
    /// </summary>
    public void ManualStart()
    {
        LoadItems();
        SetupItemPrices();
        SetupItemCustomDescriptions();
    }

    /// <summary>
    /// Only shield gets a different label; every other type shows its enum name.
    /// </summary>
    internal string GetItemTypeName(ItemType itemType)
    {
        if (itemType == ItemType.shield)
            return "Offhand";
        return itemType.ToString();
    }

    /// <summary>
    /// Appends storage text to each bag's description in place, so it must run once per load and
    /// after LoadItems.
    /// </summary>
    void SetupItemCustomDescriptions()
    {
        foreach (Item i in items)
        {
            if (i.storageAllItems)
            {
                i.description = i.description + "\n\n<color=green>Store up to " + i.storageSize.ToString() + " items in this bag.";
                i.description += "</color>";
            } else if (i.storageSize > 0) {
                i.description = i.description + "\n\n<color=green>Right click to store up to " + i.storageSize.ToString() + " items (";
                // For three ids A, B, C the loop writes "A, B, ", TrimEnd removes the trailing
                // comma and space, and " and C" gives "A, B and C"; two ids give "A and B".
                if (i.storageItem.Count > 1)
                {
                    for (int it = 0; it < i.storageItem.Count - 1; it++)
                    {
                        // GetItem must resolve every storageItem id here, or the GetItemName call
                        // fails.
                        i.description = i.description + GetItem(i.storageItem[it]).GetItemName() + ", ";
                    }
                    i.description = i.description.TrimEnd(new char[] { ',', ' ' });
                    i.description = i.description + " and " + (GetItem(i.storageItem[i.storageItem.Count - 1]).GetItemName());
                }
                else if (i.storageItem.Count == 1)
                {
                    i.description = i.description + GetItem(i.storageItem[0]).GetItemName();
                }
                i.description += ")</color>";
            }
        }
    }

    /// <summary>
    /// Sets every price in four stages: explicit prices, level-based prices for uncrafted items,
    /// repeated passes for crafted items, and a final stage that derives exceptional and banknote
    /// prices from their base items.
    /// </summary>
    void SetupItemPrices()
    {
        // An XML price above zero is final and never recalculated.
        foreach (Item i in items)
        {
            if (i.price > 0)
                i.setupPrice = true;
        }
        // Uncrafted items with price 0 get level times 30 when equippable and level times 5
        // otherwise, so a level 8 resource costs 40.
        foreach (Item i in items)
        {
            if (!i.setupPrice)
                if (i.price == 0)

                    if (!i.hasCrafting)
                    {
                        i.setupPrice = true;

                        if (i.IsEquippable())
                        {
                            i.price = i.level * 30;
                        }
                        else
                        {
                            i.price = i.level * 5;
                        }
                    }
        }

        // loop x amount of times to make sure shit works
        int pricingPass = 0;
        // Each pass can only price items whose ingredients are already final, so deep recipe
        // chains need one pass per level of depth. With pricingPass checked after the increment
        // the body runs at most 11 times.
        bool check = true;
        do
        {

            foreach (Item i in items)
            {
                if (!i.setupPrice)
                {
                    // failed stays true when every ingredient found is priced; the name does not
                    // mean the price could not be set.
                    bool failed = true;
                    int tempPrice = 0;
                    // A level 10 recipe of 3 ingredients priced 20 gives 60, plus level times 10
                    // makes 160; carpentry then scales it to 240.
                    if (i.hasCrafting)
                    {
                        foreach (CraftingHandler.CraftingRecipeItem ri in i.craftingRecipe[0].items)
                        {

                            try
                            {
                                // A missing ingredient id makes GetItem return null. The exception
                                // is logged here, and the check below skips the missing
                                // ingredient.
                                tempPrice += ri.amount * GetItem(ri.itemId).price;
                            }
                            catch
                            {
                                Debug.Log("fail lol  " + (i.typeId).ToString() + " " + i.itemName + " crafting:" + ri.itemId.ToString());
                            }

                            // An ingredient still unpriced stops this item for this pass; it is
                            // retried on the next one.
                            if (GetItem(ri.itemId) != null && !GetItem(ri.itemId).setupPrice)
                            {
                                failed = false;
                                break;
                            }
                        }
                        //set up price based off that
                        tempPrice += i.level * 10;
                        if (i.craftingRecipe[0].skill == SkillsHandler.SkillType.carpentry)
                        {
                            tempPrice = (int)(tempPrice * 1.5f);
                        }
                    }

                    // Items still unpriced after the last pass keep their current price and
                    // setupPrice stays false.
                    if (failed)
                    {
                        i.price = tempPrice;
                        i.setupPrice = true;
                    }
                }
            }

            // The loop ends early once a full scan finds no unpriced item.
            bool finished = true;
            foreach (Item i in items)
            {
                if (!i.setupPrice)
                {
                    finished = false;
                    break;
                }
            }

            if (finished)
                check = false;

            pricingPass++;
        } while ( check == true && pricingPass <= 10);

        // Runs after all passes, so it overrides any price the derived items got above.
        foreach (Item i in items)
        {
            // An exceptional copy costs its base item's price times 1.25, rounded: base 160
            // becomes 200.
            if (i.typeId > 100000 && i.typeId < 200000) // exceptionals
            {
                i.price = Mathf.RoundToInt(GetItem(i.typeId - 100000).price * 1.25f);
            }
            //banknotes
            if (i.typeId > 1100000)
            {
                // Ids above 1100000 are banknotes of exceptional items and take the base price
                // times 1.25; other banknotes take the base price unchanged, so they match the
                // price set for their item.
                i.price = Mathf.RoundToInt(GetItem(i.typeId - 1100000).price * 1.25f);
            }
            else if (i.typeId > 1000000)
                i.price = Mathf.RoundToInt((int)GetItem(i.typeId - 1000000).price * 1f);
        }
    }

    /// <summary>
    /// Only fishingrod gets a spaced label; other values show their enum name.
    /// </summary>
    internal string GetItemCategoryName(ItemCategory t)
    {
        if (t == ItemHandler.ItemCategory.fishingrod)
            return "fishing rod";
        return t.ToString();
    }

    /// <summary>
    /// Both checks run independently: an equipped copy is removed and the inventory can lose amount
    /// as well, so one call can take more than amount in total.
    /// </summary>
    internal void RemoveItemFromInventoryOrEquipment(int v, int amount)
	{
        if (Player.instance.equipment.HasItemEquipped(v)) {
            Player.instance.equipment.RemoveItem(v);
        }
        if (UI_Inventory.instance.HasItem(v)) {
            UI_Inventory.instance.RemoveItem(v, amount);
        }
	}

    /// <summary>
    /// An equipped item passes regardless of amount; only the inventory check uses it.
    /// </summary>
    internal bool HasItemInventoryOrEquipped(int v, int amount)
    {
        if (Player.instance.equipment.HasItemEquipped(v) || UI_Inventory.instance.HasItem(v, amount)) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// The inventory is checked before equipment; either match returns true.
    /// </summary>
    internal bool HasItemCategoryInventoryOrEquipped(ItemCategory c)
    {
        if (UI_Inventory.instance.HasItemCategory(c)) {
            return true;
        }
        if (Player.instance.equipment.HasItemCategoryEquipped(c)) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns an empty string for resource, consumable and ring.
    /// </summary>
    public string ItemSlotToString(ItemType slot)
    {
        if (slot == ItemType.armor)
            return "armor";
        else if (slot == ItemType.weapon)
            return "weapon";
        else if (slot == ItemType.shield)
            return "shield";
        else if (slot == ItemType.head)
            return "head";
        else if (slot == ItemType.trinket)
            return "trinket";
        else if (slot == ItemType.bracelet)
            return "bracelet";
        return "";
    }

    /// <summary>
    /// An unknown id returns false instead of failing.
    /// </summary>
    public bool ItemHasCategory(int itemId, ItemCategory c)
    {
        Item i = GetItem(itemId);
        if (i != null) {
            if (i.itemCategory.Contains(c)) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Any unmatched string, including "ring" and misspellings, falls back to armor.
    /// </summary>
    public ItemType StringToItemSlot(string s)
    {
        if (s == "armor")
            return ItemType.armor;
        else if (s == "weapon")
            return ItemType.weapon;
        else if (s == "shield")
            return ItemType.shield;
        else if (s == "resource")
            return ItemType.resource;
        else if (s == "consumable")
            return ItemType.consumable;
        else if (s == "head")
            return ItemType.head;
        else if (s == "trinket")
            return ItemType.trinket;
        else if (s == "bracelet")
            return ItemType.bracelet;
        return ItemType.armor;
    }

    /// <summary>
    /// Rebuilds all three lists from disk. Each item element is read in passes: plain tags, then
    /// child nodes for animations, recipes and names, then generate nodes for level and recipe,
    /// then generated stats, then stat nodes that override them. Exceptional and banknote copies
    /// are appended at the end.
    /// </summary>
    public void LoadItems()
    {
        items.Clear();
        stackableItemIds.Clear();
        storageItemIds.Clear();

        // Picks up every file in that folder whose name starts with Items and ends in .xml.
        string[] itemXmlFilepaths = System.IO.Directory.GetFiles(System.IO.Path.Combine(Application.dataPath, "Data/XMLs/Items"), "Items*.xml");
        List<string> itemXmlFilepathsSorted = new List<string>();
        List<string> itemUnderscoreXmlFilepaths = new List<string>();

        foreach (var xml in itemXmlFilepaths)
        {
            var fileName = System.IO.Path.GetFileName(xml);
            // Items.xml is moved to the end while the others keep the order Directory.GetFiles
            // returned; because the first copy of an id wins, entries in the other files take
            // precedence over Items.xml.
            if (fileName.Equals("Items.xml", StringComparison.OrdinalIgnoreCase))
                itemUnderscoreXmlFilepaths.Add(xml);
            else
                itemXmlFilepathsSorted.Add(xml);
        }
        itemXmlFilepathsSorted.AddRange(itemUnderscoreXmlFilepaths);
        itemXmlFilepaths = itemXmlFilepathsSorted.ToArray();

        // Ids already taken; a later element with the same id is skipped entirely. Elements
        // without an id keep typeId 0, so only the first of them loads.
        List<int> itemIdsChecked = new List<int>();

        foreach (var xml_path in itemXmlFilepaths)
        {
            // The file text is wrapped in a TextAsset and read straight back out as the parse
            // input.
            TextAsset itemAsset = new TextAsset(System.IO.File.ReadAllText(xml_path));

            XmlDocument itemsDoc = new XmlDocument();
            // With no resolver the parser does not fetch external DTDs or entities named in the
            // file.
            itemsDoc.XmlResolver = null;
            itemsDoc.LoadXml(itemAsset.text);

            // Every child of the root items element becomes one item; the root must be named items
            // or the indexer returns null.
            foreach (XmlNode element in itemsDoc["items"].ChildNodes)
            {
                Item i = new Item();

                string s = "";

                s = "id";
                if (Utils.hasXmlInt(element, s))
                {
                    i.typeId = Utils.getXmlInt(element, s);
                }

                if (itemIdsChecked.Contains(i.typeId))
                {
                    continue;
                }

                itemIdsChecked.Add(i.typeId);

                s = "name";
                if (Utils.hasXml(element, s))
                {
                    i.itemName = Utils.getXmlString(element, s);
                }

                s = "comment";
                if (Utils.hasXml(element, s))
                {
                    i.comment = Utils.getXmlString(element, s);
                }

                s = "usetext";
                if (Utils.hasXml(element, s))
                {
                    i.useText = Utils.getXmlString(element, s);
                }
                else
                {
                    i.useText = "";
                }

                s = "description";
                if (Utils.hasXml(element, s))
                {
                    // Turns the literal two characters backslash and n in the XML into real line
                    // breaks.
                    i.description = Utils.getXmlString(element, s).Replace("\\n", "\n");
                }
                else
                {
                    i.description = "";
                }
                s = "effect";
                if (Utils.hasXml(element, s))
                {
                    i.effectString = Utils.getXmlString(element, s);
                }

                s = "usingitemmodel";
                if (Utils.hasXml(element, s))
                {
                    i.usingItemModel = Utils.getXmlString(element, s);
                }

                s = "maxstack";
                if (Utils.hasXmlInt(element, s))
                {
                    i.maxStack = Utils.getXmlInt(element, s);
                }


                s = "price";
                if (Utils.hasXmlInt(element, s))
                {
                    i.price = Utils.getXmlInt(element, s);
                }
                else
                {
                    // 0 means no explicit price, which SetupItemPrices then fills from level or
                    // recipe.
                    i.price = 0;
                }

                s = "level";
                if (Utils.hasXmlInt(element, s))
                {
                    i.level = Utils.getXmlInt(element, s);
                }

                // testing
                if (i.typeId >= 8990 && i.typeId <= 9004)
                {
                    i.level = TestItemLevel;
                }

                s = "handmodel";
                if (Utils.hasXml(element, s))
                {
                    i.handmodel = Utils.GetXmlString(element, s);
                }
                else
                {
                    // Defaults to the typeId as text, matching the GetUsingItemModel fallback.
                    i.handmodel = i.typeId.ToString() + "";
                }

                s = "special";
                if (Utils.hasXmlInt(element, s))
                {
                    i.specialAbility = Utils.getXmlInt(element, s);
                }
                s = "swap";
                if (Utils.hasXmlInt(element, s))
                {
                    i.swapItem = Utils.getXmlInt(element, s);
                }
                s = "foodlevel";
                if (Utils.hasXmlInt(element, s))
                {
                    i.foodLevel = Utils.getXmlInt(element, s);
                }
                else
                {
                    i.foodLevel = 0;
                }
                s = "unequipdestroy";
                if (Utils.hasXml(element, s))
                {
                    i.unequipDestroy = Utils.GetXmlBool(element, s);
                }
                s = "noexceptional";
                if (Utils.hasXml(element, s))
                {
                    i.cannotCraftExceptional = Utils.GetXmlBool(element, s);
                }

                s = "foodtime";
                if (Utils.hasXmlInt(element, s))
                {
                    i.foodTime = Utils.getXmlInt(element, s);
                }
                else
                {
                    i.foodTime = 0;
                }
                s = "foodfrequency";
                if (Utils.hasXmlInt(element, s))
                {
                    i.foodFrequency = Utils.getXmlInt(element, s);
                }
                else
                {
                    i.foodFrequency = 0;
                }
                s = "foodamount";
                if (Utils.hasXmlInt(element, s))
                {
                    i.foodAmount = Utils.getXmlInt(element, s);
                }
                else
                {
                    i.foodAmount = 0;
                }

                s = "skill";
                if (Utils.hasXmlInt(element, s))
                {
                    i.skill = SkillsHandler.GetSkillTypeFromString(Utils.getXmlString(element, s));
                }
                else
                {
                    i.skill = SkillsHandler.SkillType.none;
                }

                s = "abilityid";
                if (Utils.hasXmlInt(element, s))
                {
                    i.abilityId = Utils.getXmlInt(element, s);
                }

                s = "dropsfx";
                if (Utils.hasXmlInt(element, s))
                {
                    i.dropSfx = Utils.getXmlInt(element, s);
                }
                s = "pickupsfx";
                if (Utils.hasXmlInt(element, s))
                {
                    i.pickupSfx = Utils.getXmlInt(element, s);
                }

                s = "learnabilityid";
                if (Utils.hasXmlInt(element, s))
                {
                    i.learnAbilityId = Utils.getXmlInt(element, s);
                }

                s = "book";
                if (Utils.hasXmlInt(element, s))
                {
                    i.bookId = Utils.getXmlInt(element, s);
                }
                else
                {
                    i.bookId = 0;
                }
                s = "groundmodel";
                if (Utils.hasXmlInt(element, s))
                {
                    i.groundModel = Utils.getXmlInt(element, s);
                }
                else
                {
                    // Defaults to the item's own id.
                    i.groundModel = i.typeId;
                }

                s = "groundvisibilitychecks";
                if (Utils.hasXml(element, s))
                {
                    // Needs CBActions.instance already set when loading runs.
                    i.visibilityXmlChecks = CBActions.instance.CreateCBChecks(Utils.GetXmlString(element, s));
                }

                s = "model";
                if (Utils.hasXmlInt(element, s))
                {
                    i.copyModel = Utils.getXmlInt(element, s);
                }

                // Items without a slot tag become resource, which is not equippable.
                if (Utils.hasXml(element, "slot"))
                    i.itemType = ItemHandler.instance.StringToItemSlot(Utils.getXmlString(element, "slot"));
                else
                    i.itemType = ItemType.resource;



                s = "hidemilestone";
                // hidemilestone, generateicon and storageall only test for the tag's presence; the
                // number itself is never read.
                if (Utils.hasXmlInt(element, s))
                {
                    i.hideMilestone = true;
                }

                s = "generateicon";
                if (Utils.hasXmlInt(element, s))
                {
                    i.generateIcon = true;
                }

                s = "storageall";
                if (Utils.hasXmlInt(element, s))
                {
                    i.storageAllItems = true;
                }

                s = "storageitem";
                if (Utils.hasXmlInt(element, s))
                {
                    // Item ids accepted by this bag, read as an int list.
                    i.storageItem = Utils.GetXmlListInt(element, s);
                }

                s = "storagesize";
                if (Utils.hasXmlInt(element, s))
                {
                    i.storageSize = Utils.getXmlInt(element, s);
                    // Only items with a storagesize join storageItemIds; a storageitem list alone
                    // does not.
                    storageItemIds.Add(i.typeId);
                }

                if (Utils.hasXml(element, "stackable"))
                {
                    // Stackable items with no maxstack tag get MaxStack; an explicit maxstack read
                    // earlier is kept.
                    stackableItemIds.Add(i.typeId);

                    if (!Utils.hasXml(element, "maxstack"))
                    {
                        i.maxStack = MaxStack;
                    }
                }

                // tools

                i.tool = HarvestablesHandler.GetToolFromString(Utils.GetXmlString(element, "tool"));

                if (Utils.hasXml(element, "twohanded"))
                {
                    i.twoHanded = true;
                }
                if (Utils.hasXml(element, "undroppable"))
                {
                    i.undroppable = true;
                }
                if (Utils.hasXml(element, "undroppableondeath"))
                {
                    i.undroppableOnDeath = true;
                }



                // crafting
                if (Utils.hasXml(element, "craftingitems"))
                {
                    i.hasCrafting = true;

                    // Recipe from flat tags on the item itself; its level is the item level but at
                    // least 1.
                    CraftingRecipe cr = new CraftingRecipe();
                    cr.product = i.typeId;
                    cr.level = Math.Max(1, i.level);

                    s = "workbench";
                    // The workbench value is read without a presence check.
                    cr.workbenchId = Utils.getXmlInt(element, s);
                    if (Utils.hasXml(element, "craftingunlocked"))
                    {
                        cr.unlockedByDefault = Utils.GetXmlBool(element, "craftingunlocked");
                    }
                    else
                    {
                        cr.unlockedByDefault = true;
                    }

                    s = "craftingitems";
                    // Expects comma-separated id-amount pairs: "12-3,40-1" adds 3 of item 12 and 1
                    // of item 40. A pair without a dash or with non-numeric text makes
                    // Convert.ToInt32 or the index throw and stops the load.
                    var splitRes = Utils.getXmlString(element, s).Split(',');
                    foreach (string sp in splitRes)
                    {
                        CraftingRecipeItem rscItem = new CraftingRecipeItem();
                        rscItem.itemId = Convert.ToInt32(sp.Split('-')[0]);
                        rscItem.amount = Convert.ToInt32(sp.Split('-')[1]);
                        cr.items.Add(rscItem);
                    }

                    s = "craftingskill";
                    if (Utils.hasXmlInt(element, s))
                    {
                        cr.skill = SkillsHandler.GetSkillTypeFromString(Utils.getXmlString(element, s));
                    }
                    else
                    {
                        cr.skill = SkillsHandler.SkillType.none;
                    }

                    i.craftingRecipe.Add(cr);
                }

                // Comma-separated names are matched case-insensitively to ItemCategory values;
                // names that match nothing are dropped without notice.
                if (Utils.hasXml(element, "category"))
                {
                    string str = Utils.GetXmlString(element, "category");

                    string[] strArray = str.Split(','.ToString()[0]);
                    for (int j = 0; j < strArray.Length; j++)
                    {
                        foreach (ItemCategory t in Enum.GetValues(typeof(ItemCategory)))
                        {
                            if (t.ToString().ToLower() == strArray[j].ToString().ToLower())
                            {
                                i.itemCategory.Add(t);
                            }
                        }
                    }
                }
                else
                {
                    i.itemCategory.Add(ItemCategory.none);
                }


                // Child nodes are handled by name; any other node name is ignored in this pass.
                foreach (XmlNode attribute in element.ChildNodes)
                {   // for each extra node...

                    if (attribute.Name == "anim")
                    {
                        foreach (XmlAttribute aa in attribute.Attributes)
                        {
                            // The same six animation ids are read once per attribute on the anim
                            // node, so the result equals reading them once.
                            if (Utils.hasXml(attribute, "weaponattack"))
                            {
                                i.attackWeaponAnimation = Utils.GetXmlInt(attribute, "weaponattack");
                            }
                            if (Utils.hasXml(attribute, "idle"))
                            {
                                i.idleAnimation = Utils.GetXmlInt(attribute, "idle");
                            }
                            if (Utils.hasXml(attribute, "walk"))
                            {
                                i.walkAnimation = Utils.GetXmlInt(attribute, "walk");
                            }
                            if (Utils.hasXml(attribute, "run"))
                            {
                                i.runAnimation = Utils.GetXmlInt(attribute, "run");
                            }
                            if (Utils.hasXml(attribute, "takehit"))
                            {
                                i.takehitAnimation = Utils.GetXmlInt(attribute, "takehit");
                            }
                            if (Utils.hasXml(attribute, "use"))
                            {
                                i.useAnimation = Utils.GetXmlInt(attribute, "use");
                            }
                        }
                    }
                    else if (attribute.Name == "constructable")
                    {
                        // Builds a placement template named and numbered after the item and tags
                        // the item as constructable.
                        ConstructableTemplate ct = new ConstructableTemplate();

                        ct.name = i.itemName;
                        ct.id = i.typeId;
                        if (!i.itemCategory.Contains(ItemCategory.constructable))
                        {
                            i.itemCategory.Add(ItemCategory.constructable);
                        }

                        foreach (XmlAttribute aa in attribute.Attributes)
                        {
                            if (Utils.hasXml(attribute, "width"))
                            {
                                ct.w = Utils.GetXmlInt(attribute, "width");
                            }
                            if (Utils.hasXml(attribute, "height"))
                            {
                                ct.h = Utils.GetXmlInt(attribute, "height");
                            }
                            if (Utils.hasXml(attribute, "placesfx"))
                            {
                                ct.placeSfx = Utils.GetXmlListInt(attribute, "placesfx");
                            }
                            if (Utils.hasXml(attribute, "removesfx"))
                            {
                                ct.removeSfx = Utils.GetXmlListInt(attribute, "removesfx");
                            }
                            if (Utils.hasXml(attribute, "layer"))
                            {
                                ct.layer = (ConstructionTerrain.HouseLayer)Utils.GetXmlInt(attribute, "layer");
                            }

                        }
                        // The template is only registered when ConstructablesHandler exists at
                        // load time; otherwise it is dropped.
                        if (ConstructablesHandler.instance != null)
                        {
                            ConstructablesHandler.instance.constructionTemplates.Add(ct);
                        }
                    }
                    else if (attribute.Name == "xpboost")
                    {
                        Item.ItemXpBoost xpBoost = new Item.ItemXpBoost();
                        xpBoost.skillType = SkillsHandler.GetSkillTypeFromString(Utils.GetXmlString(attribute, "skill"));
                        // A 25 amount becomes a 1.25 multiplier.
                        xpBoost.multiplier = (1f + (Utils.GetXmlInt(attribute, "amount") * 0.01f));
                        i.itemXpBoosts.Add(xpBoost);
                    }
                    else if (attribute.Name == "permanentstatboost")
                    {
                        Item.PermanentStatBoost xpBoost = new Item.PermanentStatBoost();
                        xpBoost.stat = StatsHandler.GetStatTypeFromString(Utils.GetXmlString(attribute, "stat"));
                        xpBoost.amount = Utils.GetXmlInt(attribute, "amount");
                        i.permanentStatBoosts.Add(xpBoost);
                    }
                    else if (attribute.Name == "crafting")
                    {
                        // A crafting node adds a recipe only if CraftingHandler exists, and its
                        // checks only if CBActions exists; several crafting nodes add several
                        // recipes.
                        if (CraftingHandler.instance != null)
                        {

                            i.hasCrafting = true;

                            CraftingRecipe cr = new CraftingRecipe();
                            cr.product = i.typeId;
                            if (Utils.hasXml(attribute, "checks"))
                            {
                                if (CBActions.instance != null)
                                {
                                    cr.generatedChecks = CBActions.instance.CreateCBChecks(Utils.GetXmlString(attribute, "checks"));

                                }
                            }

                            s = "workbench";
                            cr.workbenchId = Utils.getXmlInt(attribute, s);
                            cr.level = Math.Max(1, i.level);
                            s = "xp";
                            // Unlike the flat craftingitems tags, this recipe also carries an xp
                            // value.
                            cr.xp = Utils.getXmlInt(attribute, s);

                            if (Utils.hasXml(attribute, "craftingunlocked"))
                            {
                                cr.unlockedByDefault = Utils.GetXmlBool(attribute, "craftingunlocked");
                            }
                            else
                            {
                                cr.unlockedByDefault = true;
                            }

                            s = "craftingitems";
                            var splitRes = Utils.getXmlString(attribute, s).Split(',');
                            foreach (string sp in splitRes)
                            {
                                CraftingRecipeItem rscItem = new CraftingRecipeItem();
                                rscItem.itemId = Convert.ToInt32(sp.Split('-')[0]);
                                rscItem.amount = Convert.ToInt32(sp.Split('-')[1]);
                                cr.items.Add(rscItem);
                            }

                            s = "craftingskill";
                            if (Utils.hasXmlInt(attribute, s))
                            {
                                cr.skill = SkillsHandler.GetSkillTypeFromString(Utils.getXmlString(attribute, s));
                            }
                            else
                            {
                                cr.skill = SkillsHandler.SkillType.none;
                            }

                            i.craftingRecipe.Add(cr);
                        } //CraftingHandler instance
                    }
                    else if (attribute.Name == "customname")
                    {
                        // Both values are kept raw; checks are evaluated each time GetItemName
                        // runs.
                        ItemHandler.Item.CustomItemName c = new ItemHandler.Item.CustomItemName();
                        c.checks = Utils.GetXmlString(attribute, "checks");
                        c.itemName = Utils.GetXmlString(attribute, "name");
                        i.customItemNames.Add(c);
                    }
                    else if (attribute.Name == "customdescription")
                    {
                        ItemHandler.Item.CustomItemName c = new ItemHandler.Item.CustomItemName();
                        c.checks = Utils.GetXmlString(attribute, "checks");
                        c.itemName = Utils.GetXmlString(attribute, "name").Replace("\\n", "\n");
                        i.customItemDescription.Add(c);
                    }

                }

                // this item is generated with stats and crafting

                s = "";
                // Declared outside the node loop, so when an item has several generate nodes a
                // later one without a dash keeps the handle from an earlier one.
                string handle = "";
                string part = "";

                foreach (XmlNode attribute in element.ChildNodes)
                {   // for each extra node...

                    if (attribute.Name == "generate")
                    {
                        foreach (XmlAttribute aa in attribute.Attributes)
                        { // if generate stats...
                            // "iron-broadsword" gives handle iron and part broadsword;
                            // "broadsword" alone sets only part.
                            if (aa.Name == "generatestats")
                            {
                                string f = Utils.GetXmlString(attribute, aa.Name);
                                if (f.Contains("-"))
                                {
                                    handle = f.Split('-')[0];
                                    part = f.Split('-')[1];
                                }
                                else
                                {
                                    part = f;
                                }
                                break;
                            }
                        }
                        // The handle sets a tier of 0, 20, 60 or 80 and the part adds a small
                        // offset; unknown names add nothing.
                        int importance = 0;
                        int importanceMod = 0;
                        if (handle != "")
                        {
                            if (handle == "copper")
                            {
                                importance = 0;
                            }
                            if (handle == "iron")
                            {
                                importance = 20;
                            }
                            if (handle == "imbersteel")
                            {
                                importance = 60;
                            }
                            if (handle == "titanium")
                            {
                                importance = 80;
                            }

                            if (handle == "spruce")
                            {
                                importance = 0;
                            }
                            if (handle == "oak")
                            {
                                importance = 20;
                            }
                            if (handle == "evark")
                            {
                                importance = 60;
                            }
                            if (handle == "deadwood")
                            {
                                importance = 80;
                            }
                            if (handle == "sheep")
                            {
                                importance = 0;
                            }
                            if (handle == "troll")
                            {
                                importance = 20;
                            }
                            if (handle == "ogre")
                            {
                                importance = 60;
                            }
                            if (handle == "demon")
                            {
                                importance = 80;
                            }
                            if (handle == "wool")
                            {
                                importance = 0;
                            }
                            if (handle == "cotton")
                            {
                                importance = 20;
                            }
                            if (handle == "flax")
                            {
                                importance = 60;
                            }
                            if (handle == "jute")
                            {
                                importance = 80;
                            }

                            if (part == "dagger")
                            {
                                importanceMod = 0;
                            }
                            if (part == "broadsword")
                            {
                                importanceMod = 3;
                            }
                            if (part == "battleaxe")
                            {
                                importanceMod = 4;
                            }
                            if (part == "greatsword")
                            {
                                importanceMod = 5;
                            }
                            if (part == "morningstar")
                            {
                                importanceMod = 5;
                            }
                            if (part == "hammer")
                            {
                                importanceMod = 6;
                            }
                            if (part == "spear")
                            {
                                importanceMod = 8;
                            }

                            if (part == "bow")
                            {
                                importanceMod = 0;
                            }
                            if (part == "staff")
                            {
                                importanceMod = 1;
                            }
                            if (part == "wand")
                            {
                                importanceMod = 3;
                            }
                            if (part == "crossbow")
                            {
                                importanceMod = 6;
                            }
                            if (part == "woodenshield")
                            {
                                importanceMod = 8;
                            }
                            if (part == "wizardhat")
                            {
                                importanceMod = 0;
                            }
                            if (part == "wizardrobe")
                            {
                                importanceMod = 8;
                            }
                            if (part == "grandwizardhat")
                            {
                                importanceMod = 12;
                            }
                            if (part == "grandwizardrobe")
                            {
                                importanceMod = 15;
                            }
                            if (part == "leatherhood")
                            {
                                importanceMod = 0;
                            }
                            if (part == "leatherbracelet")
                            {
                                importanceMod = 4;
                            }
                            if (part == "leatherarmor")
                            {
                                importanceMod = 8;
                            }
                            if (part == "studdedleatherhood")
                            {
                                importanceMod = 12;
                            }
                            if (part == "studdedleatherbracelet")
                            {
                                importanceMod = 13;
                            }
                            if (part == "studdedleatherarmor")
                            {
                                importanceMod = 15;
                            }
                            if (part == "helmet")
                            {
                                importanceMod = 0;
                            }
                            if (part == "shield")
                            {
                                importanceMod = 4;
                            }
                            if (part == "armor")
                            {
                                importanceMod = 8;
                            }
                            if (part == "platehelmet")
                            {
                                importanceMod = 12;
                            }
                            if (part == "kiteshield")
                            {
                                importanceMod = 13;
                            }
                            if (part == "platearmor")
                            {
                                importanceMod = 15;
                            }
                        }

                        // Only a zero level is replaced, so an XML level or TestItemLevel wins.
                        // iron-broadsword gives 20 + 3 = 23; with no handle both parts stay 0 and
                        // the level later becomes 1.
                        if (i.level == 0)
                        {
                            i.level = importance + importanceMod;
                        }

                        foreach (XmlAttribute aa in attribute.Attributes)
                        { // if generate stats...

                            // Builds a recipe from the handle, which picks the main ingredient and
                            // the skill, and the part, which picks two counts.
                            if (aa.Name == "generatecrafting")
                            {
                                // if attribute generate crafting, then generate crafting

                                int itemTypeId = 0;
                                int itemAmount = 0;
                                int itemAmountAdditional = 0;
                                List<int> itemTypeIdAdditional = new List<int>();
                                SkillsHandler.SkillType craftingSkill = SkillsHandler.SkillType.none;

                                if (handle == "copper")
                                {
                                    itemTypeId = 161;
                                    craftingSkill = SkillsHandler.SkillType.blacksmithy;
                                }
                                if (handle == "iron")
                                {
                                    itemTypeId = 227;
                                    craftingSkill = SkillsHandler.SkillType.blacksmithy;
                                }
                                if (handle == "imbersteel")
                                {
                                    itemTypeId = 231;
                                    craftingSkill = SkillsHandler.SkillType.blacksmithy;
                                }
                                if (handle == "titanium")
                                {
                                    itemTypeId = 232;
                                    craftingSkill = SkillsHandler.SkillType.blacksmithy;
                                }


                                if (handle == "spruce")
                                {
                                    itemTypeId = 61;
                                    craftingSkill = SkillsHandler.SkillType.carpentry;
                                }
                                if (handle == "oak")
                                {
                                    itemTypeId = 62;
                                    craftingSkill = SkillsHandler.SkillType.carpentry;
                                }
                                if (handle == "evark")
                                {
                                    itemTypeId = 63;
                                    craftingSkill = SkillsHandler.SkillType.carpentry;
                                }
                                if (handle == "deadwood")
                                {
                                    itemTypeId = 64;
                                    craftingSkill = SkillsHandler.SkillType.carpentry;
                                }

                                if (handle == "sheep")
                                {
                                    itemTypeId = 93;
                                    craftingSkill = SkillsHandler.SkillType.tailoring;
                                }
                                if (handle == "troll")
                                {
                                    itemTypeId = 312;
                                    craftingSkill = SkillsHandler.SkillType.tailoring;
                                }
                                if (handle == "ogre")
                                {
                                    itemTypeId = 313;
                                    craftingSkill = SkillsHandler.SkillType.tailoring;
                                }
                                if (handle == "demon")
                                {
                                    itemTypeId = 314;
                                    craftingSkill = SkillsHandler.SkillType.tailoring;
                                }
                                if (handle == "wool")
                                {
                                    itemTypeId = 125;
                                    craftingSkill = SkillsHandler.SkillType.tailoring;
                                }
                                if (handle == "cotton")
                                {
                                    itemTypeId = 126;
                                    craftingSkill = SkillsHandler.SkillType.tailoring;
                                }
                                if (handle == "flax")
                                {
                                    itemTypeId = 128;
                                    craftingSkill = SkillsHandler.SkillType.tailoring;
                                }
                                if (handle == "jute")
                                {
                                    itemTypeId = 127;
                                    craftingSkill = SkillsHandler.SkillType.tailoring;
                                }

                                // itemAmount becomes the recipe's workbench id and
                                // itemAmountAdditional the count of the main ingredient.
                                if (part == "dagger")
                                {
                                    itemAmount = 1;
                                    itemAmountAdditional = 2;
                                }
                                if (part == "broadsword")
                                {
                                    itemAmount = 1;
                                    itemAmountAdditional = 4;
                                }
                                if (part == "greatsword")
                                {
                                    itemAmount = 1;
                                    itemAmountAdditional = 5;
                                }
                                if (part == "battleaxe")
                                {
                                    itemAmount = 1;
                                    itemAmountAdditional = 4;
                                }
                                if (part == "hammer")
                                {
                                    itemAmount = 1;
                                    itemAmountAdditional = 4;
                                }
                                if (part == "spear")
                                {
                                    itemAmount = 1;
                                    itemAmountAdditional = 4;
                                }
                                if (part == "helmet")
                                {
                                    itemAmount = 1;
                                    itemAmountAdditional = 3;
                                }
                                if (part == "shield")
                                {
                                    itemAmount = 1;
                                    itemAmountAdditional = 4;
                                }
                                if (part == "armor")
                                {
                                    itemAmount = 1;
                                    itemAmountAdditional = 5;
                                }
                                if (part == "platehelmet")
                                {
                                    itemAmount = 1;
                                    itemAmountAdditional = 5;
                                }
                                if (part == "kiteshield")
                                {
                                    itemAmount = 1;
                                    itemAmountAdditional = 6;
                                }
                                if (part == "platearmor")
                                {
                                    itemAmount = 1;
                                    itemAmountAdditional = 7;
                                }
                                if (part == "bow")
                                {
                                    itemAmount = 4;
                                    itemAmountAdditional = 4;
                                }
                                if (part == "staff")
                                {
                                    itemAmount = 4;
                                    itemAmountAdditional = 4;
                                }
                                if (part == "woodenshield")
                                {
                                    itemAmount = 4;
                                    itemAmountAdditional = 4;
                                }
                                if (part == "crossbow")
                                {
                                    itemAmount = 4;
                                    itemAmountAdditional = 5;
                                }
                                if (part == "wand")
                                {
                                    itemAmount = 4;
                                    itemAmountAdditional = 4;
                                }
                                if (part == "wizardhat")
                                {
                                    itemAmount = 5;
                                    itemAmountAdditional = 3;
                                }
                                if (part == "wizardrobe")
                                {
                                    itemAmount = 5;
                                    itemAmountAdditional = 5;
                                }
                                if (part == "grandwizardhat")
                                {
                                    itemAmount = 5;
                                    itemAmountAdditional = 5;
                                }
                                if (part == "grandwizardrobe")
                                {
                                    itemAmount = 5;
                                    itemAmountAdditional = 7;
                                }
                                if (part == "leatherhood")
                                {
                                    itemAmount = 5;
                                    itemAmountAdditional = 3;
                                }
                                if (part == "leatherbracelet")
                                {
                                    itemAmount = 5;
                                    itemAmountAdditional = 4;
                                }
                                if (part == "leatherarmor")
                                {
                                    itemAmount = 5;
                                    itemAmountAdditional = 5;
                                }
                                if (part == "studdedleatherhood")
                                {
                                    itemAmount = 5;
                                    itemAmountAdditional = 5;
                                }
                                if (part == "studdedleatherbracelet")
                                {
                                    itemAmount = 5;
                                    itemAmountAdditional = 6;
                                }
                                if (part == "studdedleatherarmor")
                                {
                                    itemAmount = 5;
                                    itemAmountAdditional = 7;
                                }

                                // weaponBladeTypes and defenceMagicTypes are the same list objects
                                // as weaponTypes and defenceMediumTypes; defenceArmorTypes is the
                                // heavy list.
                                List<string> weaponTypes = new List<string>();
                                weaponTypes.Add("dagger");
                                weaponTypes.Add("broadsword");
                                weaponTypes.Add("hammer");
                                weaponTypes.Add("spear");
                                weaponTypes.Add("greatsword");
                                weaponTypes.Add("battleaxe");
                                weaponTypes.Add("mace");
                                weaponTypes.Add("bow");
                                weaponTypes.Add("crossbow");
                                weaponTypes.Add("staff");
                                weaponTypes.Add("wand");
                                List<string> weaponBladeTypes = weaponTypes;

                                List<string> defenceMediumTypes = new List<string>();
                                defenceMediumTypes.Add("woodenshield");
                                defenceMediumTypes.Add("shield");
                                defenceMediumTypes.Add("armor");
                                defenceMediumTypes.Add("helmet");
                                defenceMediumTypes.Add("wizardhat");
                                defenceMediumTypes.Add("wizardrobe");
                                defenceMediumTypes.Add("leatherarmor");
                                defenceMediumTypes.Add("leatherhood");
                                defenceMediumTypes.Add("leatherbracelet");
                                List<string> defenceMagicTypes = defenceMediumTypes;

                                List<string> defenceHeavyTypes = new List<string>();
                                defenceHeavyTypes.Add("kiteshield");
                                defenceHeavyTypes.Add("platearmor");
                                defenceHeavyTypes.Add("platehelmet");
                                defenceHeavyTypes.Add("grandwizardhat");
                                defenceHeavyTypes.Add("grandwizardrobe");
                                defenceHeavyTypes.Add("studdedleatherarmor");
                                defenceHeavyTypes.Add("studdedleatherhood");
                                defenceHeavyTypes.Add("studdedleatherbracelet");
                                List<string> defenceArmorTypes = defenceHeavyTypes;

                                // isHead is true for every part in the heavy list, not only head
                                // pieces, and isAllDefence covers both defence lists.
                                bool isBlade = weaponBladeTypes.Contains(part);
                                bool isAllDefence = defenceMagicTypes.Contains(part) || defenceArmorTypes.Contains(part);
                                bool isHead = defenceArmorTypes.Contains(part);

                                // Each handle adds its own extra ingredients by these flags.
                                // Handles not listed, and flags not checked for a handle, add
                                // none.
                                if (handle == "copper")
                                {
                                    if (isHead)
                                    {
                                        itemTypeIdAdditional.Add(605);
                                    }
                                }
                                else if (handle == "iron")
                                {
                                    if (isAllDefence)
                                    {
                                        itemTypeIdAdditional.Add(423);
                                    }
                                    if (isHead)
                                    {
                                        itemTypeIdAdditional.Add(620);
                                    }
                                    if (isBlade)
                                    {
                                        itemTypeIdAdditional.Add(424);
                                    }
                                }
                                else if (handle == "imbersteel")
                                {
                                    if (isAllDefence)
                                    {
                                        itemTypeIdAdditional.Add(622);
                                    }
                                    if (isHead)
                                    {
                                        itemTypeIdAdditional.Add(623);
                                    }
                                }
                                else if (handle == "wool")
                                {
                                    if (isHead)
                                    {
                                        itemTypeIdAdditional.Add(603);
                                    }
                                }
                                else if (handle == "cotton")
                                {
                                    if (isAllDefence)
                                    {
                                        itemTypeIdAdditional.Add(604);
                                    }
                                    if (isHead)
                                    {
                                        itemTypeIdAdditional.Add(621);
                                    }
                                }
                                else if (handle == "flax")
                                {
                                    if (isAllDefence)
                                    {
                                        itemTypeIdAdditional.Add(626);
                                    }
                                    if (isHead)
                                    {
                                        itemTypeIdAdditional.Add(627);
                                    }
                                }
                                else if (handle == "sheep")
                                {
                                    if (isHead)
                                    {
                                        itemTypeIdAdditional.Add(207);
                                    }
                                }
                                else if (handle == "troll")
                                {
                                    if (isAllDefence)
                                    {
                                        itemTypeIdAdditional.Add(423);
                                    }
                                    if (isHead)
                                    {
                                        itemTypeIdAdditional.Add(619);
                                    }
                                }
                                else if (handle == "ogre")
                                {
                                    if (isAllDefence)
                                    {
                                        itemTypeIdAdditional.Add(624);
                                    }
                                    if (isHead)
                                    {
                                        itemTypeIdAdditional.Add(625);
                                    }
                                }
                                else if (handle == "oak")
                                {
                                    if (isBlade)
                                    {
                                        itemTypeIdAdditional.Add(632);
                                    }

                                    if (isAllDefence)
                                    {
                                        itemTypeIdAdditional.Add(632);
                                    }

                                }
                                else if (handle == "evark")
                                {
                                    if (isBlade)
                                    {
                                        itemTypeIdAdditional.Add(633);
                                    }
                                }

                                // Uses the level already computed above, raised to 1 when zero,
                                // since the general level floor is applied only after this pass.
                                CraftingRecipe c = new CraftingRecipe();
                                i.hasCrafting = true;

                                c.product = i.typeId;
                                c.level = i.level;
                                if (c.level == 0) { c.level = 1; }
                                c.skill = craftingSkill;

                                // craftingunlocked is read from the item element, not the generate
                                // node.
                                if (Utils.hasXml(element, "craftingunlocked"))
                                {
                                    c.unlockedByDefault = Utils.GetXmlBool(element, "craftingunlocked");
                                }
                                else
                                {
                                    c.unlockedByDefault = true;
                                }

                                c.workbenchId = itemAmount;
                                // For iron-broadsword this gives 4 of item 227 plus 1 of item 424,
                                // with workbench id 1 and blacksmithy; each extra ingredient
                                // always has amount 1.
                                c.items.Add(new CraftingRecipeItem { itemId = itemTypeId, amount = itemAmountAdditional });
                                foreach (int t in itemTypeIdAdditional)
                                {
                                    c.items.Add(new CraftingRecipeItem { itemId = t, amount = 1 });
                                }
                                i.craftingRecipe.Add(c);
                            }
                        }
                    }
                }

                // Any item still at level 0 after all generate nodes gets level 1.
                if (i.level == 0)
                {
                    i.level = 1;
                }

                // Collects generated stats first so that stat nodes below can overwrite or extend
                // them.
                List<Stat> tempStats = new List<Stat>();

                foreach (XmlNode attribute in element.ChildNodes)
                {   // for each extra node...

                    if (attribute.Name == "generate")
                    {
                        foreach (XmlAttribute aa in attribute.Attributes)
                        { // if generate stats...

                            if (aa.Name == "generatestats")
                            {
                                string f = Utils.GetXmlString(attribute, aa.Name);
                                // Only the part after the dash decides the stat set; the handle
                                // matters only through the level it set.
                                if (f.Contains('-'))
                                {
                                    f = f.Split('-')[1];
                                }
                                // At level 23 a helmet gets health 29, physical and ranged
                                // resistance 19 each, and a fixed -20 magical resistance.
                                if (f == "platehelmet" || f == "helmet")
                                {
                                    if (i.skill == SkillsHandler.SkillType.none)
                                    {
                                        i.skill = SkillsHandler.SkillType.defence;
                                    }
                                    Stat stat = new Stat();
                                    stat.type = StatsHandler.StatType.health;
                                    stat.value = (int)(6 + i.level * 1f);
                                    tempStats.Add(stat);
                                    stat = new Stat();
                                    stat.type = StatsHandler.StatType.resistancePhysical;
                                    stat.value = (int)(6 + i.level * 0.6f);
                                    tempStats.Add(stat);
                                    stat = new Stat();
                                    stat.type = StatsHandler.StatType.resistanceRanged;
                                    stat.value = (int)(6 + i.level * 0.6f);
                                    tempStats.Add(stat);
                                    stat = new Stat();
                                    stat.type = StatsHandler.StatType.resistanceMagical;
                                    stat.value = -20;
                                    tempStats.Add(stat);
                                }
                                else if (f == "shield" || f == "kiteshield")
                                {
                                    // Generated defence and magic pieces set the skill only when
                                    // the item has none from XML.
                                    if (i.skill == SkillsHandler.SkillType.none)
                                    {
                                        i.skill = SkillsHandler.SkillType.defence;
                                    }
                                    Stat stat = new Stat();
                                    stat.type = StatsHandler.StatType.health;
                                    stat.value = (int)(3 + i.level * 1f);
                                    tempStats.Add(stat);
                                    stat = new Stat();
                                    stat.type = StatsHandler.StatType.resistancePhysical;
                                    stat.value = (int)(6 + i.level * 0.6f);
                                    tempStats.Add(stat);
                                    stat = new Stat();
                                    stat.type = StatsHandler.StatType.resistanceRanged;
                                    stat.value = (int)(6 + i.level * 0.6f);
                                    tempStats.Add(stat);
                                    stat = new Stat();
                                    stat.type = StatsHandler.StatType.resistanceMagical;
                                    stat.value = -20;
                                    tempStats.Add(stat);
                                }
                                else if (f == "platearmor" || f == "armor")
                                {
                                    if (i.skill == SkillsHandler.SkillType.none)
                                    {
                                        i.skill = SkillsHandler.SkillType.defence;
                                    }
                                    Stat stat = new Stat();
                                    stat.type = StatsHandler.StatType.health;
                                    // At level 23 armour gets health 40 and physical and ranged
                                    // resistance 33 each, since the int cast drops the fraction of
                                    // 6 + 27.6.
                                    stat.value = (int)(6 + i.level * 1.5f);
                                    tempStats.Add(stat);
                                    stat = new Stat();
                                    stat.type = StatsHandler.StatType.resistancePhysical;
                                    stat.value = (int)(6 + i.level * 1.2f);
                                    tempStats.Add(stat);
                                    stat = new Stat();
                                    stat.type = StatsHandler.StatType.resistanceRanged;
                                    stat.value = (int)(6 + i.level * 1.2f);
                                    tempStats.Add(stat);
                                    stat = new Stat();
                                    stat.type = StatsHandler.StatType.resistanceMagical;
                                    stat.value = -30;
                                    tempStats.Add(stat);
                                }
                                else if (f == "leatherarmor" || f == "studdedleatherarmor" || f == "woodenshield")
                                {
                                    if (i.skill == SkillsHandler.SkillType.none)
                                    {
                                        i.skill = SkillsHandler.SkillType.defence;
                                    }
                                    Stat stat = new Stat();
                                    stat.type = StatsHandler.StatType.health;
                                    stat.value = (int)(6 + i.level * 0.8f);
                                    tempStats.Add(stat);
                                    stat = new Stat();
                                    stat.type = StatsHandler.StatType.resistanceMagical;
                                    stat.value = (int)(6 + i.level * 1.2f);
                                    tempStats.Add(stat);
                                    stat = new Stat();
                                    stat.type = StatsHandler.StatType.resistancePhysical;
                                    stat.value = (int)(2 + i.level * 0.4f);
                                    tempStats.Add(stat);
                                    stat = new Stat();
                                    stat.type = StatsHandler.StatType.resistanceRanged;
                                    stat.value = (int)(2 + i.level * 0.4f);
                                    tempStats.Add(stat);
                                }
                                else if (f == "leatherhood" || f == "studdedleatherhood")
                                {
                                    if (i.skill == SkillsHandler.SkillType.none)
                                    {
                                        i.skill = SkillsHandler.SkillType.defence;
                                    }
                                    Stat stat = new Stat();
                                    stat.type = StatsHandler.StatType.health;
                                    stat.value = (int)(4 + i.level * 0.5f);
                                    tempStats.Add(stat);
                                    stat = new Stat();
                                    stat.type = StatsHandler.StatType.resistanceMagical;
                                    stat.value = (int)(6 + i.level * 0.8f);
                                    tempStats.Add(stat);
                                    stat = new Stat();
                                    stat.type = StatsHandler.StatType.resistancePhysical;
                                    stat.value = (int)(2 + i.level * 0.2f);
                                    tempStats.Add(stat);
                                    stat = new Stat();
                                    stat.type = StatsHandler.StatType.resistanceRanged;
                                    stat.value = (int)(2 + i.level * 0.2f);
                                    tempStats.Add(stat);
                                }
                                else if (f == "weaponmagical")
                                {
                                    Stat stat = new Stat();
                                    stat.type = StatsHandler.StatType.accuracyMagical;
                                    stat.value = (int)(0 + i.level * 2f);
                                    tempStats.Add(stat);
                                }
                                else if (f == "weaponphysical")
                                {
                                    Stat stat = new Stat();
                                    stat.type = StatsHandler.StatType.accuracyPhysical;
                                    stat.value = (int)(0 + i.level * 2f);
                                    tempStats.Add(stat);
                                }
                                else if (f == "dagger")
                                {
                                    if (!i.itemCategory.Contains(ItemCategory.blade))
                                    {
                                        i.itemCategory.Add(ItemCategory.blade);
                                    }
                                    if (!i.itemCategory.Contains(ItemCategory.dagger))
                                    {
                                        i.itemCategory.Add(ItemCategory.dagger);
                                    }
                                    Stat stat = new Stat();
                                    stat.type = StatsHandler.StatType.accuracyPhysical;
                                    stat.value = (int)(0 + i.level * 3f);
                                    tempStats.Add(stat);
                                    stat = new Stat();
                                    stat.type = StatsHandler.StatType.damagePhysical;
                                    // Dagger damage grows slowly: level 23 gives 23 / 7, truncated
                                    // to 3.
                                    stat.value = (int)(0 + i.level / 7f);
                                    tempStats.Add(stat);
                                }
                                else if (f == "bow")
                                {
                                    if (!i.itemCategory.Contains(ItemCategory.bow))
                                    {
                                        i.itemCategory.Add(ItemCategory.bow);
                                    }
                                    i.twoHanded = true;
                                    Stat stat = new Stat();
                                    stat.type = StatsHandler.StatType.accuracyRanged;
                                    stat.value = (int)(0 + i.level * 3f);
                                    tempStats.Add(stat);
                                    stat = new Stat();
                                    stat.type = StatsHandler.StatType.damageRanged;
                                    stat.value = (int)(1 + i.level / 7f);
                                    tempStats.Add(stat);
                                }
                                else if (f == "crossbow")
                                {
                                    i.twoHanded = true;
                                    if (!i.itemCategory.Contains(ItemCategory.crossbow))
                                    {
                                        i.itemCategory.Add(ItemCategory.crossbow);
                                    }
                                    Stat stat = new Stat();
                                    stat.type = StatsHandler.StatType.accuracyRanged;
                                    stat.value = (int)(0 + i.level * 2f);
                                    tempStats.Add(stat);
                                    stat = new Stat();
                                    stat.type = StatsHandler.StatType.damageRanged;
                                    stat.value = (int)(1 + i.level / 3f);
                                    tempStats.Add(stat);
                                }
                                else if (f == "leatherbracelet" || f == "studdedleatherbracelet")
                                {
                                    if (i.skill == SkillsHandler.SkillType.none)
                                    {
                                        i.skill = SkillsHandler.SkillType.defence;
                                    }
                                    Stat stat = new Stat();
                                    stat.type = StatsHandler.StatType.accuracyRanged;
                                    stat.value = (int)(2 + i.level * 1.5f);
                                    tempStats.Add(stat);
                                    stat = new Stat();
                                    stat.type = StatsHandler.StatType.health;
                                    stat.value = (int)(2 + i.level * 0.5f);
                                    tempStats.Add(stat);
                                }
                                else if (f == "broadsword")
                                {
                                    if (!i.itemCategory.Contains(ItemCategory.blade))
                                    {
                                        i.itemCategory.Add(ItemCategory.blade);
                                    }
                                    Stat stat = new Stat();
                                    stat.type = StatsHandler.StatType.accuracyPhysical;
                                    stat.value = (int)(0 + i.level * 2f);
                                    tempStats.Add(stat);
                                    stat = new Stat();
                                    stat.type = StatsHandler.StatType.damagePhysical;
                                    stat.value = (int)(2 + i.level / 3f);
                                    tempStats.Add(stat);
                                }
                                else if (f == "greatsword" || f == "battleaxe")
                                {
                                    // Two-handed parts set twoHanded here even when the XML did
                                    // not.
                                    i.twoHanded = true;
                                    if (!i.itemCategory.Contains(ItemCategory.blade))
                                    {
                                        i.itemCategory.Add(ItemCategory.blade);
                                    }
                                    if (f == "battleaxe")
                                    {
                                        if (!i.itemCategory.Contains(ItemCategory.battleaxe))
                                        {
                                            i.itemCategory.Add(ItemCategory.battleaxe);
                                        }
                                    }
                                    Stat stat = new Stat();
                                    stat.type = StatsHandler.StatType.accuracyPhysical;
                                    stat.value = (int)(0 + i.level * 3f);
                                    tempStats.Add(stat);
                                    stat = new Stat();
                                    stat.type = StatsHandler.StatType.damagePhysical;
                                    stat.value = (int)(4 + i.level / 3f);
                                    tempStats.Add(stat);

                                }
                                else if (f == "spear")
                                {
                                    i.twoHanded = true;
                                    Stat stat = new Stat();
                                    stat.type = StatsHandler.StatType.accuracyPhysical;
                                    stat.value = (int)(2 + i.level * 3f);
                                    tempStats.Add(stat);
                                    stat = new Stat();
                                    stat.type = StatsHandler.StatType.damagePhysical;
                                    stat.value = (int)(2 + i.level / 3f);
                                    tempStats.Add(stat);
                                }
                                else if (f == "hammer")
                                {
                                    if (!i.itemCategory.Contains(ItemCategory.warhammer))
                                    {
                                        i.itemCategory.Add(ItemCategory.warhammer);
                                    }
                                    Stat stat = new Stat();
                                    stat.type = StatsHandler.StatType.damagePhysical;
                                    stat.value = (int)(4 + i.level / 2f);
                                    tempStats.Add(stat);
                                }
                                else if (f == "morningstar")
                                {
                                    if (!i.itemCategory.Contains(ItemCategory.morningstar))
                                    {
                                        i.itemCategory.Add(ItemCategory.morningstar);
                                    }
                                    Stat stat = new Stat();
                                    stat.type = StatsHandler.StatType.damagePhysical;
                                    stat.value = (int)(2 + i.level / 2f);
                                    tempStats.Add(stat);
                                    stat = new Stat();
                                    stat.type = StatsHandler.StatType.accuracyPhysical;
                                    stat.value = (int)(1 + i.level * 1f);
                                    tempStats.Add(stat);
                                }
                                else if (f == "wand")
                                {
                                    if (i.skill == SkillsHandler.SkillType.none)
                                    {
                                        i.skill = SkillsHandler.SkillType.magic;
                                    }
                                    if (!i.itemCategory.Contains(ItemCategory.wand))
                                    {
                                        i.itemCategory.Add(ItemCategory.wand);
                                    }
                                    Stat stat = new Stat();
                                    stat.type = StatsHandler.StatType.accuracyMagical;
                                    stat.value = (int)(0 + i.level * 4f);
                                    tempStats.Add(stat);
                                }
                                else if (f == "staff")
                                {
                                    if (i.skill == SkillsHandler.SkillType.none)
                                    {
                                        i.skill = SkillsHandler.SkillType.magic;
                                    }
                                    if (!i.itemCategory.Contains(ItemCategory.staff))
                                    {
                                        i.itemCategory.Add(ItemCategory.staff);
                                    }
                                    i.twoHanded = true;
                                    Stat stat = new Stat();
                                    stat.type = StatsHandler.StatType.accuracyMagical;
                                    stat.value = (int)(0 + i.level * 4f);
                                    tempStats.Add(stat);
                                    stat = new Stat();
                                    stat.type = StatsHandler.StatType.damageMagical;
                                    stat.value = (int)(2 + i.level / 7f);
                                    tempStats.Add(stat);
                                }
                                else if (f == "wizardrobe" || f == "grandwizardrobe")
                                {
                                    if (i.skill == SkillsHandler.SkillType.none)
                                    {
                                        i.skill = SkillsHandler.SkillType.magic;
                                    }
                                    Stat stat = new Stat();
                                    stat.type = StatsHandler.StatType.health;
                                    stat.value = (int)(6 + i.level * 0.5f);
                                    tempStats.Add(stat);
                                    stat = new Stat();
                                    stat.type = StatsHandler.StatType.resistanceMagical;
                                    stat.value = (int)(2 + i.level * 0.6f);
                                    tempStats.Add(stat);
                                    stat = new Stat();
                                    stat.type = StatsHandler.StatType.mana;
                                    stat.value = (int)(14 + i.level * 3f);
                                    tempStats.Add(stat);
                                    stat = new Stat();
                                    stat.type = StatsHandler.StatType.manaregen;
                                    stat.value = (int)(2 + i.level * 0.4f);
                                    tempStats.Add(stat);
                                }
                                else if (f == "wizardhat" || f == "grandwizardhat")
                                {
                                    if (i.skill == SkillsHandler.SkillType.none)
                                    {
                                        i.skill = SkillsHandler.SkillType.magic;
                                    }
                                    Stat stat = new Stat();
                                    stat.type = StatsHandler.StatType.health;
                                    stat.value = (int)(2 + i.level * 0.3f);
                                    tempStats.Add(stat);
                                    stat = new Stat();
                                    stat.type = StatsHandler.StatType.resistanceMagical;
                                    stat.value = (int)(2 + i.level * 0.4f);
                                    tempStats.Add(stat);
                                    stat = new Stat();
                                    stat.type = StatsHandler.StatType.mana;
                                    stat.value = (int)(10 + i.level * 1.5f);
                                    tempStats.Add(stat);
                                    stat = new Stat();
                                    stat.type = StatsHandler.StatType.manaregen;
                                    stat.value = (int)(2 + i.level * .2f);
                                    tempStats.Add(stat);
                                }
                            }
                        }
                    }
                }


                // Each attribute on a stat node names a stat type and gives its value, either a
                // plain number or a percent scaled by item level and slot.
                foreach (XmlNode attribute in element.ChildNodes)
                {   // for each extra node...
                    if (attribute.Name == "stat")
                    {
                        foreach (XmlAttribute aa in attribute.Attributes)
                        { // if stat ...
                            // An unrecognised attribute name yields StatType.none, which is never
                            // added as a new stat.
                            StatsHandler.StatType t = StatsHandler.GetStatTypeFromString(aa.Name);
                            bool done = false;
                            string ss = Utils.getXmlString(attribute, aa.Name);
                            float stringAsFloat = 0;
                            // A percent value is divided by 100, multiplied by the item level and
                            // a slot factor, then by a per-stat factor and the overall factor of
                            // 3.
                            if (ss.EndsWith("%"))
                            {
                                float amount = Utils.ConvertStringToFloat(ss.Remove(ss.Length - 1)) / 100f;
                                float pmodifier = 1f;
                                // Slot types not listed here, such as bracelet and ring, keep the
                                // factor 1.
                                if (i.itemType == ItemType.armor)
                                {
                                    pmodifier = 1.4f;
                                }
                                else if (i.itemType == ItemType.head)
                                {
                                    pmodifier = 1f;
                                }
                                else if (i.itemType == ItemType.trinket)
                                {
                                    pmodifier = 0.8f;
                                }
                                else if (i.itemType == ItemType.weapon)
                                {
                                    pmodifier = 1f;
                                }
                                else if (i.itemType == ItemType.shield)
                                {
                                    pmodifier = 0.8f;
                                }

                                // Armour at level 20 with health "50%" gives p = 20 x 0.5 x 1.4 =
                                // 14, and 14 x 1.2 x 3 = 50.4.
                                float p = (i.level * amount) * pmodifier;
                                float overallMod = 3f;

                                if (t == StatsHandler.StatType.health)
                                {
                                    stringAsFloat = p * 1.2f * overallMod;
                                }
                                else if (t == StatsHandler.StatType.mana)
                                {
                                    stringAsFloat = p * 1.2f * overallMod;
                                }
                                else if (t == StatsHandler.StatType.resistanceMagical)
                                {
                                    stringAsFloat = p * 0.7f * overallMod;
                                }
                                else if (t == StatsHandler.StatType.resistancePhysical)
                                {
                                    stringAsFloat = p * 0.7f * overallMod;
                                }
                                else if (t == StatsHandler.StatType.resistanceRanged)
                                {
                                    stringAsFloat = p * 0.7f * overallMod;
                                }
                                else if (t == StatsHandler.StatType.accuracyMagical)
                                {
                                    stringAsFloat = p * 1f * overallMod;
                                }
                                else if (t == StatsHandler.StatType.accuracyPhysical)
                                {
                                    stringAsFloat = p * 1f * overallMod;
                                }
                                else if (t == StatsHandler.StatType.accuracyRanged)
                                {
                                    stringAsFloat = p * 1f * overallMod;
                                }
                                else if (t == StatsHandler.StatType.critical)
                                {
                                    stringAsFloat = p * 0.2f * overallMod;
                                }
                                else if (t == StatsHandler.StatType.damageMagical)
                                {
                                    stringAsFloat = p * 0.1f * overallMod;
                                }
                                else if (t == StatsHandler.StatType.damagePhysical)
                                {
                                    stringAsFloat = p * 0.1f * overallMod;
                                }
                                else if (t == StatsHandler.StatType.damageRanged)
                                {
                                    stringAsFloat = p * 0.1f * overallMod;
                                }
                                else if (t == StatsHandler.StatType.DamageVsBeasts)
                                {
                                    stringAsFloat = p * 0.2f * overallMod;
                                }
                                else if (t == StatsHandler.StatType.DamageVsUndead)
                                {
                                    stringAsFloat = p * 0.2f * overallMod;
                                }
                                else if (t == StatsHandler.StatType.CritterSlaying)
                                {
                                    stringAsFloat = p * 0.2f * overallMod;
                                }
                                else if (t == StatsHandler.StatType.healing)
                                {
                                    stringAsFloat = p * 0.15f * overallMod;
                                }
                                else if (t == StatsHandler.StatType.healthregen)
                                {
                                    stringAsFloat = p * 0.05f * overallMod;
                                }
                                else if (t == StatsHandler.StatType.manaregen)
                                {
                                    stringAsFloat = p * 0.08f * overallMod;
                                }
                                else if (t == StatsHandler.StatType.movementSpeed)
                                {
                                    // Movement speed skips the overall factor: a level 20 weapon
                                    // with "100%" gives 20 x 0.0075 = 0.15. Stat types missing
                                    // from this chain stay 0 when given as a percent.
                                    stringAsFloat = p * 0.0075f;
                                }

                            }
                            else
                            {
                                // Non-percent values are read directly as a float.
                                stringAsFloat = Utils.getXmlFloat(attribute, aa.Name);
                            }

                            // A stat of the same type from generation is overwritten, truncated to
                            // int, so the 50.4 above becomes 50.
                            foreach (Stat s2 in tempStats)
                            {
                                if (s2.type == t)
                                {
                                    // modify and set... add additional based off what nodes are present.
                                    done = true;
                                    s2.value = (int)stringAsFloat;
                                }
                            }
                            // Stat types not generated above are appended as new stats with the
                            // computed value.
                            if (!done)
                            {
                                if (t != StatsHandler.StatType.none)
                                {
                                    Stat newStat = new Stat();
                                    newStat.type = t;
                                    newStat.value = stringAsFloat;
                                    tempStats.Add(newStat);
                                }
                            }
                        }
                    }
                }

                i.stats = tempStats;

                if (i.level == 0)
                {
                    i.level = 1; // set up because defence level reqirement
                }



                items.Add(i);

            }
        }

        // Only crafted items of an equippable slot get an exceptional copy; copies are collected
        // separately because items cannot grow while it is being enumerated.
        List<Item> items2 = new List<Item>();
        // exceptionals
        foreach (Item i in items)
        {
            if (i.hasCrafting) // exceptionals are craftable only.
            {
                if (i.itemType == ItemType.armor || i.itemType == ItemType.head || i.itemType == ItemType.weapon || i.itemType == ItemType.shield || i.itemType == ItemType.trinket || i.itemType == ItemType.bracelet)
                {
                    Item item = new Item();
                    item.itemName = "Exceptional " + i.itemName;
                    // The copy's id is its base id plus 100000, which SetupItemPrices uses to find
                    // the base price.
                    item.typeId = i.typeId + 100000;

                    foreach (Stat s1 in i.stats)
                    {
                        Stat s2 = new Stat();
                        s2.type = s1.type;

                        // Positive stats grow by a quarter and negative ones shrink by a quarter:
                        // 40 becomes 50 and -20 becomes -15. A stat of exactly 0 keeps the new
                        // Stat's default value.
                        if (s1.value > 0)
                        {
                            s2.value = Mathf.RoundToInt(s1.value * 1.25f);
                        }
                        else if (s1.value < 0)
                        {
                            s2.value = Mathf.RoundToInt(s1.value * 0.75f);
                        }

                        item.stats.Add(s2);
                    }

                    // Provisional; SetupItemPrices later replaces it with the base item's final
                    // price times 1.25.
                    item.price = (int)(i.price * 1.25f);
                    item.abilityId = i.abilityId;
                    item.attackWeaponAnimation = i.attackWeaponAnimation;
                    // These assignments share the same list objects with the base item, so adding
                    // a category or recipe to either one changes both.
                    item.customItemDescription = i.customItemDescription;
                    item.itemCategory = i.itemCategory;
                    item.customItemNames = i.customItemNames;
                    item.level = i.level;
                    item.itemXpBoosts = i.itemXpBoosts;
                    item.pickupSfx = i.pickupSfx;
                    item.itemType = i.itemType;
                    item.craftingRecipe = i.craftingRecipe;
                    // Keeps the copy out of recipe pricing, which reads craftingRecipe[0], and
                    // stops it getting its own exceptional copy.
                    item.hasCrafting = false;
                    item.hideMilestone = true;
                    item.handmodel = i.handmodel;
                    item.groundModel = i.groundModel;
                    item.dropSfx = i.dropSfx;
                    item.description = i.description;
                    item.effectString = i.effectString;
                    item.specialAbility = i.specialAbility;
                    item.tool = i.tool;
                    item.twoHanded = i.twoHanded;
                    item.undroppable = i.undroppable;
                    item.useAnimation = i.useAnimation;
                    item.usingItemModel = i.usingItemModel;
                    item.visibilityXmlChecks = i.visibilityXmlChecks;

                    item.idleAnimation = i.idleAnimation;
                    item.runAnimation = i.runAnimation;
                    item.takehitAnimation = i.takehitAnimation;
                    item.useAnimation = i.useAnimation;
                    item.walkAnimation = i.walkAnimation;

                    item.skill = i.skill;

                    items2.Add(item);
                }
            }
        }

        foreach (Item i in items2)
        {
            items.Add(i);
        }

        // Runs over items after the exceptionals were added, so every base item and every
        // exceptional gets a banknote; new banknotes go to a separate list and never get banknotes
        // of their own.
        items2 = new List<Item>();
        foreach (Item i in items)
        {
            // banknotes

            Item i2 = new Item();
            i2.itemName = i.itemName + " (Banknote)";
            // Banknote ids are base id plus 1000000, or 1100000 above the base for exceptionals,
            // the two ranges SetupItemPrices tells apart.
            i2.typeId = i.typeId + 1000000;
            i2.itemType = ItemType.resource;
            i2.tool = HarvestablesHandler.Tool.none;
            // Every banknote is stackable up to MaxStack, whatever its base item's rules.
            stackableItemIds.Add(i2.typeId);
            i2.maxStack = ItemHandler.MaxStack;

            // Copied before pricing has run, so SetupItemPrices recalculates it from the base
            // item.
            i2.price = i.price;

            i2.hasCrafting = false;
            i2.hideMilestone = true;
            i2.description = "An official note of sale drafted by a legitimate banker.";
            items2.Add(i2);
        }
        foreach (Item i in items2)
        {
            items.Add(i);
        }
    }

    /// <summary>
    /// Case-insensitive match against the enum names; an unmatched name is logged and returns none.
    /// </summary>
    internal ItemHandler.ItemCategory GetItemCategoryByName(string s)
    {
        foreach (ItemHandler.ItemCategory t in Enum.GetValues(typeof(ItemHandler.ItemCategory)))
        {
            if (t.ToString().ToLower() == s.ToString().ToLower())
            {
                return t;
            }
        }
        Debug.Log("No item category found for '" + s + "'");
        return ItemHandler.ItemCategory.none;
    }

    void Update()
    {

    }

    /// <summary>
    /// Adds the values reported by the inventory, the bank and the equipment.
    /// </summary>
    public int CalculateValue()
    {
        return UI_Inventory.instance.CalculateValue() + UI_Bank.instance.CalculateValue() + Player.instance.equipment.CalculateValue();
    }
}
