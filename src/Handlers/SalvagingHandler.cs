/*
 * Decides whether an inventory item can be broken down and, when a slot is salvaged, adds
 * level-scaled amounts of material items and empties the slot. SalvageItemSlot checks CanSalvage
 * first, then picks the crafted, trinket or bracelet, or equippable branch in that order, and may
 * add a bonus item at the end. ToggleSalvageLock flips an item id in and out of lockedItems.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Handlers
{
    public class SalvagingHandler : MonoBehaviour
    {

        public static SalvagingHandler instance;

        public List<int> lockedItems = new List<int>();

        void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// Checks run in order and the first match returns true; crafted items are matched on
        /// item.skill, and any equippable item qualifies.
        /// </summary>
        public bool CanSalvage(ItemHandler.Item item)
        {
            if (item.hasCrafting)
            {
                var craftingList = new List<SkillsHandler.SkillType>();
                craftingList.Add(SkillsHandler.SkillType.blacksmithy);
                craftingList.Add(SkillsHandler.SkillType.tailoring);
                craftingList.Add(SkillsHandler.SkillType.carpentry);

                if (craftingList.Contains(item.skill))
                {
                    return true;
                }
            }
            if (item.itemType == ItemHandler.ItemType.trinket || item.itemType == ItemHandler.ItemType.bracelet)
            {
                return true;
            }
            if (item.IsEquippable())
            {
                return true;
            }
            return false;
        }

        public void SalvageItemSlot(UI_Inventory.ItemSlot slot)
        {
            var item = slot.GetItem();
            if (CanSalvage(item))
            {
                int total = 0;
                // Crafted non-equippable items enter whatever their first recipe skill is; if that
                // skill is none of the three, no material is added but the slot is still cleared.
                if (item.hasCrafting && (!item.IsEquippable()
                    || item.craftingRecipe[0].skill == SkillsHandler.SkillType.blacksmithy
                    || item.craftingRecipe[0].skill == SkillsHandler.SkillType.tailoring
                    || item.craftingRecipe[0].skill == SkillsHandler.SkillType.carpentry))
                {
                    CraftingHandler.CraftingRecipe recipe = item.craftingRecipe[0];
                    // Amount runs from half of level times 10, rounded up, to level times 10:
                    // level 3 gives 15 to 30.
                    total = JalvetraRuntimeUtils.Random((int)Mathf.Ceil(item.level * 10 * 0.5f), item.level * 10);

                    if (recipe.skill == SkillsHandler.SkillType.blacksmithy)
                    {
                        UI_Inventory.instance.AddItem(DataLists.Items._1185, total, true, true);
                    }
                    if (recipe.skill == SkillsHandler.SkillType.tailoring)
                    {
                        UI_Inventory.instance.AddItem(DataLists.Items._1194, total, true, true);
                    }
                    if (recipe.skill == SkillsHandler.SkillType.carpentry)
                    {
                        UI_Inventory.instance.AddItem(DataLists.Items._1195, total, true, true);
                    }
                    slot.ClearSlot();
                }
                else if (item.itemType == ItemHandler.ItemType.trinket || item.itemType == ItemHandler.ItemType.bracelet)
                {
                    total = JalvetraRuntimeUtils.Random((int)Mathf.Ceil(item.level * 10 * 0.5f), item.level * 10);
                    UI_Inventory.instance.AddItem(1198, total, true, true);
                    slot.ClearSlot();
                }
                else if (item.IsEquippable())
                {
                    total = JalvetraRuntimeUtils.Random((int)Mathf.Ceil(item.level * 10 * 0.5f), item.level * 10);
                    int qt = total;
                    // Splits total over three items, each share drawn from what is left: with
                    // total 30, bloodstone 12 leaves 18, saphire 5 leaves 13 for the last. Zero
                    // amounts are still passed to AddItem.
                    var bloodstone = qt > 0 ? JalvetraRuntimeUtils.Random(1, qt) : 0;
                    qt -= bloodstone;
                    UI_Inventory.instance.AddItem(DataLists.Items._1185, bloodstone, true, true);
                    var saphire = qt > 0 ? JalvetraRuntimeUtils.Random(1, qt) : 0;
                    qt -= saphire;
                    UI_Inventory.instance.AddItem(DataLists.Items._1194, saphire, true, true);
                    UI_Inventory.instance.AddItem(DataLists.Items._1195, qt, true, true);
                    slot.ClearSlot();
                }
                // Applies after any successful branch, using the item read before the slot was
                // cleared. Level divided by 5 is truncated, and the amount is clamped to at least
                // 1.
                if (JalvetraRuntimeUtils.Random() > 80)
                {
                    UI_Inventory.instance.AddItem(DataLists.Items._1008, Mathf.Clamp(JalvetraRuntimeUtils.Random(1, (int)(item.level / 5f)), 1, int.MaxValue), true, true);
                }

            }
            else
            {
                UI_Notifications.instance.ShowNotification("You cannot salvage this item.");
            }
        }

        /// <summary>
        /// RemoveAll drops every copy of the id, while Add runs only when the id is absent, so this
        /// method never adds duplicates.
        /// </summary>
        internal void ToggleSalvageLock(int itemId)
        {
            if (lockedItems.Contains(itemId))
            {
                lockedItems.RemoveAll(x => x == itemId);
            }
            else
            {
                lockedItems.Add(itemId);
            }
        }
    }
}
