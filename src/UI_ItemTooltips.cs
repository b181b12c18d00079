/*
 * Builds item tooltips out of LUI elements and keeps them on screen. ItemTooltip shows the hovered
 * item and, when the player has a different item equipped in that item's equipment slot, a
 * comparison panel beside it. It lays out each panel as rows of text and icons and records it in
 * toolTips with its column. The shared fields active, currentItemId, hoveringTargetImage and
 * itemSlot let Update move panels with the cursor, align their tops, delay the comparison panel,
 * and rebuild or close everything on LeftShift, the item-info key or loss of the hovered image.
 * Deactivate destroys the panels and empties the list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using System.Linq;

public class UI_ItemTooltips : MonoBehaviour {

    /*********************/
    /* MONOBEHAVIOURS    */
    /*********************/

    public static UI_ItemTooltips instance;

    /// <summary>
    /// Chooses the hint rows and the placement; inventory mode pins panels at a fixed offset from
    /// the screen's right edge. Deactivate resets it to none, so it has to be set again before the
    /// next ItemTooltip call to take effect.
    /// </summary>
    public TooltipMode customMode = TooltipMode.none;

    bool lateStart = false;

    /// <summary>
    /// True while panels are shown; Update only moves, aligns or rebuilds panels while it is set.
    /// </summary>
    public bool active = false;

    /// <summary>
    /// The item id, hovered image and slot from the last ItemTooltip call are kept so Update can
    /// rebuild the same tooltip on LeftShift and close it once the hovered image is gone.
    /// </summary>
    public int currentItemId = 0;

    public LUI.LUI_Image hoveringTargetImage = null;
    public UI_Inventory.InventorySlot itemSlot = null;

    public enum TooltipMode {
        none,
        inventory
    }

    public List<ToolTip> toolTips = new List<ToolTip>();

    /// <summary>
    /// One panel per shown item, holding its container and the background that every row is
    /// parented to.
    /// </summary>
    [System.Serializable]
    public class ToolTip {
        public LUI.LUIRect container;
        public LUI.LUI_Image image_bg;

        /// <summary>
        /// Column 0 is the hovered item and column 1 the equipped item it is compared with; each
        /// column shifts the panel left by one panel width. Not public, so Unity does not serialize
        /// it; it is set in ItemTooltip.
        /// </summary>
        internal int column;
    }

    private void Awake() {
        instance = this;
    }

    // Use this for initialization
    void Start() {
        LUI.LUI_Core.instance.Setup();
    }

    /// <summary>
    /// Array entry point: vars[0] must be the item id as an int, vars[1] the hovered LUI_Image, and
    /// an optional vars[2] the inventory slot. A shorter array or other types make the indexing or
    /// casts throw.
    /// </summary>
    public void ItemTooltip(object[] vars) {

        UI_Inventory.InventorySlot itemSlot = null;

        if (vars.Length > 2) {
            itemSlot = (UI_Inventory.InventorySlot)vars[2];
        }

        ItemTooltip((int)vars[0], (LUI.LUI_Image)vars[1], itemSlot);
    }

    /// <summary>
    /// Seconds the tooltip has been up, counted in Update; comparison panels stay hidden until it
    /// passes 0.25. ItemTooltip resets it unless LeftShift is held, so a Shift rebuild keeps
    /// comparison panels visible.
    /// </summary>
    public float showComparisonTimer = 0;

    /// <summary>
    /// An id of 0 or an active drag draws nothing. New panels are appended to toolTips and earlier
    /// ones are not removed, which is why the Shift path in Update calls Deactivate before
    /// rebuilding.
    /// </summary>
    public void ItemTooltip(int originalItemId, LUI.LUI_Image img, UI_Inventory.InventorySlot _itemSlot) {

        if (originalItemId == 0) {
            return;
        }

        // Don't show a tooltip if we're dragging
        if (LUI.LUI_DragHandler.instance.IsDragging()) {
            return;
        }

        ItemHandler.Item originalItem = ItemHandler.instance.GetItem(originalItemId);
        // The list drives the columns. The hovered item comes first, then the item in the player's
        // slot for that item type, if the slot exists, is not empty and holds a different id. This
        // gives at most two panels.
        List<int> itemIds = new List<int>();
        itemIds.Add(originalItemId);
        PlayerEquipment.EquipmentSlot equippedSlot = Player.instance.equipment.GetSlot(originalItem.itemType);
        if (equippedSlot != null && equippedSlot.itemId != 0 && equippedSlot.itemId != originalItem.typeId) {
            itemIds.Add(equippedSlot.itemId);
        }

        if (!Input.GetKey(KeyCode.LeftShift)) {
            showComparisonTimer = 0;
        }

        currentItemId = originalItemId;

        // Layout constants in pixels. Row n sits at -55 - 25n from the panel top, so row 2 is at
        // -105. Text rows are narrowed by iconSize to clear the icon in the top-right corner.
        int w = 250;
        int lineHeight = 25;
        int yPos = -55;
        int iconSize = 60;

        int col = 0;
        foreach (int itemId in itemIds) {
            ItemHandler.Item itemTemplate = ItemHandler.instance.GetItem(itemId);

            // Written on every pass, but each pass writes the same values.
            itemSlot = _itemSlot;
            hoveringTargetImage = img;
            active = true;

            // Recorded before it is filled so Deactivate can destroy it. The background starts 600
            // high and is resized at the end, once the row count is known.
            ToolTip tooltipStruct = new ToolTip();
            toolTips.Add(tooltipStruct);

            tooltipStruct.container = LUI.LUI_Core.instance.AddEmptyContainer("ItemTooltips");
            tooltipStruct.container.BringToFront();

            tooltipStruct.image_bg = LUI.LUI_Core.instance.AddImage("DefaultUI/DefaultWindowBackground", LUI.Position.topLeft, LUI.Position.topLeft, Vector2.zero, new Vector2(w, 600), tooltipStruct.container.GetParentTransform());

            // The Equipped label only appears when a comparison is shown, so a single panel never
            // carries it.
            if (Player.instance.equipment.HasItemEquipped(itemTemplate.typeId) && itemIds.Count > 1) {
                LUI.LUI_Text equipped = LUI.LUI_Core.AddText(18, TextAnchor.MiddleCenter, LUI.Position.topMiddle, LUI.Position.topMiddle, new Vector2(10, 25), new Vector2(w, 25), tooltipStruct.image_bg.GetParentTransform(), "Equipped");
                equipped.SetTextColor(Color.cyan);
                equipped.AddOutline();
            }
            // In debug mode the type id is appended to the name. Best fit lets long names shrink
            // from 20 down to any size instead of spilling out of the 50-pixel title box.
            LUI.LUI_Text nameText = LUI.LUI_Core.AddText(20, TextAnchor.MiddleCenter, LUI.Position.topMiddle, LUI.Position.topMiddle, Vector2.zero, new Vector2(w - 20, 50), tooltipStruct.image_bg.GetParentTransform(), itemTemplate.GetItemName() + (CBDebug.instance.debug ? " (" + itemTemplate.typeId + ")" : ""));
            nameText.SetVerticalOverflow(VerticalWrapMode.Truncate);
            nameText.text.resizeTextForBestFit = true;
            nameText.text.resizeTextMaxSize = 20;
            nameText.text.resizeTextMinSize = 0;
            if (itemTemplate.itemCategory.Contains(ItemHandler.ItemCategory.questitem)) {
                nameText.SetTextColor(Color.cyan);
            }

            // Both branches draw a black 60x60 box at the top right. Ids above 1000000 put the
            // Inventory/Banknote image behind a smaller item icon drawn at 70% opacity.
            if (itemTemplate.typeId <= 1000000) {
                LUI.LUI_Core.instance.AddImage("BlackBg", LUI.Position.topRight, LUI.Position.topRight, new Vector2(-10, -55), new Vector2(iconSize, iconSize), tooltipStruct.image_bg.GetParentTransform());
                LUI.LUI_Core.instance.AddImage(UI_Inventory.instance.GetItemIcon(itemTemplate.typeId), LUI.Position.topRight, LUI.Position.topRight, new Vector2(-13, -58), new Vector2(iconSize - 6, iconSize - 6), tooltipStruct.image_bg.GetParentTransform());
            } else {
                LUI.LUI_Core.instance.AddImage("BlackBg", LUI.Position.topRight, LUI.Position.topRight, new Vector2(-10, -55), new Vector2(iconSize, iconSize), tooltipStruct.image_bg.GetParentTransform());
                LUI.LUI_Core.instance.AddImage("Inventory/Banknote", LUI.Position.topRight, LUI.Position.topRight, new Vector2(-11, -56), new Vector2(iconSize - 2, iconSize - 2), tooltipStruct.image_bg.GetParentTransform());
                LUI.LUI_Core.instance.AddImage(UI_Inventory.instance.GetItemIcon(itemTemplate.typeId), LUI.Position.topRight, LUI.Position.topRight, new Vector2(-15, -60), new Vector2(iconSize - 10, iconSize - 10), tooltipStruct.image_bg.GetParentTransform()).SetImageAlpha(0.7f);
            }
            

            // Row counter for the panel; it is a float because the description height added near
            // the end is fractional, and it sets the final panel height.
            float currentLine = 0;
            
            // With a required skill, both the level and the skill rows turn red when the player's
            // level in that skill is below the item's level, e.g. skill level 4 against item level
            // 5.
            if (itemTemplate.level > 0) {
                if (itemTemplate.skill == SkillsHandler.SkillType.none) {
                    LUI.LUI_Core.AddText(18, TextAnchor.UpperLeft, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(10, yPos - lineHeight * currentLine), new Vector2(w - 20 - iconSize, lineHeight), tooltipStruct.image_bg.GetParentTransform(), "Level: " + itemTemplate.level);
                    currentLine++;
                } else {
                    LUI.LUI_Text test1 = LUI.LUI_Core.AddText(18, TextAnchor.UpperLeft, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(10, yPos - lineHeight * currentLine), new Vector2(w - 20 - iconSize, lineHeight), tooltipStruct.image_bg.GetParentTransform(), "Level: " + itemTemplate.level);
                    currentLine++;
                    LUI.LUI_Text test2 = LUI.LUI_Core.AddText(18, TextAnchor.UpperLeft, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(10, yPos - lineHeight * currentLine), new Vector2(w - 20 - iconSize, lineHeight), tooltipStruct.image_bg.GetParentTransform(), SkillsHandler.instance.GetSkillName(itemTemplate.skill));
                    currentLine++;
                    if (Player.instance.levels.GetSkill(itemTemplate.skill).GetLevel() < itemTemplate.level) {
                        test2.SetTextColor(Color.red);
                        test1.SetTextColor(Color.red);
                    }
                }
            }

            // With a shop selected the row shows the shop's sell price. Otherwise it shows 30% of
            // the base price truncated toward zero, so a price of 99 shows 29.
            if (ShopHandler.instance.selectedShopId != 0) {
                LUI.LUI_Core.instance.AddImage("ItemIcons/131", LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(10, yPos - lineHeight * currentLine), new Vector2(lineHeight, lineHeight), tooltipStruct.image_bg);
                LUI.LUI_Core.AddText(18, TextAnchor.UpperLeft, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(10 + lineHeight, yPos - lineHeight * currentLine), new Vector2(w - 20 - iconSize, lineHeight), tooltipStruct.image_bg.GetParentTransform(), ShopHandler.instance.GetItemSellPrice(itemTemplate.typeId).ToString());
            } else {
                LUI.LUI_Core.instance.AddImage("ItemIcons/131", LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(10, yPos - lineHeight * currentLine), new Vector2(lineHeight, lineHeight), tooltipStruct.image_bg);
                LUI.LUI_Core.AddText(18, TextAnchor.UpperLeft, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(10 + lineHeight, yPos - lineHeight * currentLine), new Vector2(w - 20 - iconSize, lineHeight), tooltipStruct.image_bg.GetParentTransform(), ((int)((itemTemplate.price) * 0.3f)).ToString());
            }
            // The price row always takes a line, whichever branch drew it.
            currentLine++;
            if (ItemHandler.instance.IsStackable(itemTemplate.typeId)) {
                // A maxStack of exactly 2100000000 prints plain "Stackable" without a cap.
                if (itemTemplate.maxStack != 2100000000) {
                    LUI.LUI_Core.AddText(18, TextAnchor.UpperLeft, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(10, yPos - lineHeight * currentLine), new Vector2(w - 20 - iconSize, lineHeight), tooltipStruct.image_bg.GetParentTransform(), "Stackable (up to " + itemTemplate.maxStack + ")");
                    currentLine++;
                } else {
                    LUI.LUI_Core.AddText(18, TextAnchor.UpperLeft, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(10, yPos - lineHeight * currentLine), new Vector2(w - 20 - iconSize, lineHeight), tooltipStruct.image_bg.GetParentTransform(), "Stackable");
                    currentLine++;
                }
            }

            // Later checks override earlier ones: the default text, then abilityId 1, then an
            // ability whose name contains "potion" in any case, then a non-empty useText, which
            // wins over all of them.
            if (itemTemplate.itemType == ItemHandler.ItemType.consumable) {
                string clickToUseText = "Click to use";
                if (itemTemplate.abilityId == 1) {
                    clickToUseText = "Click to consume";
                }
                if (AbilityHandler.instance.GetAbility(itemTemplate.abilityId).name.ToLower().Contains("potion")) {
                    clickToUseText = "Click to drink";
                }
                if (itemTemplate.useText != "") {
                    clickToUseText = itemTemplate.useText;
                }
                LUI.LUI_Core.AddText(18, TextAnchor.UpperLeft, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(10, yPos - lineHeight * currentLine), new Vector2(w - 20 - iconSize, lineHeight), tooltipStruct.image_bg.GetParentTransform(), clickToUseText);
                currentLine++;
            } else if (itemTemplate.IsEquippable() == true) {
                LUI.LUI_Core.AddText(16, TextAnchor.UpperLeft, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(10, yPos - lineHeight * currentLine), new Vector2(w - 20 - iconSize, lineHeight), tooltipStruct.image_bg.GetParentTransform(), "Equippable (" + ItemHandler.instance.GetItemTypeName(itemTemplate.itemType) + ")");
                currentLine++;
            }
            // Only abilityId 1 gets text; any other ability still takes an empty green row. The
            // amount is foodAmount times foodTime divided by foodFrequency, so 5, 20 and 2 give
            // "+50 health over 20 seconds".
            if (itemTemplate.foodAmount > 0) {
                string quantityStr = "";
                Color amountColor = Color.green;
                if (itemTemplate.abilityId == 1) {
                    quantityStr = "+" + (itemTemplate.foodAmount * itemTemplate.foodTime / itemTemplate.foodFrequency) + " health over " + itemTemplate.foodTime + " seconds";
                }
                LUI.LUI_Core.AddText(14, TextAnchor.UpperLeft, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(10, yPos - lineHeight * currentLine), new Vector2(w - 20 - iconSize, lineHeight), tooltipStruct.image_bg.GetParentTransform(), quantityStr).SetTextColor(amountColor);
                currentLine++;
            }
            // Each listed abilityId picks its own text and colour, and a later match overrides an
            // earlier one. A foodLevel of 3 with abilityId 1 gives "+30 health over 20 seconds";
            // 36 and 35 switch to cyan mana text. Any other id leaves an empty green row.
            if (itemTemplate.foodLevel > 0) {
                string quantityStr = "";
                Color amountColor = Color.green;
                if (itemTemplate.abilityId == 1) {
                    quantityStr = "+" + (itemTemplate.foodLevel * 10) + " health over 20 seconds";
                }
                if (itemTemplate.abilityId == 19) {
                    quantityStr = "+" + itemTemplate.foodLevel + " health";
                }
                if (itemTemplate.abilityId == 36) {
                    quantityStr = "+" + itemTemplate.foodLevel + " mana";
                    amountColor = Color.cyan;
                }
                if (itemTemplate.abilityId == 35) {
                    quantityStr = "+" + (itemTemplate.foodLevel * 10) + " mana over time";
                    amountColor = Color.cyan;
                }
                LUI.LUI_Core.AddText(14, TextAnchor.UpperLeft, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(10, yPos - lineHeight * currentLine), new Vector2(w - 20 - iconSize, lineHeight), tooltipStruct.image_bg.GetParentTransform(), quantityStr).SetTextColor(amountColor);
                currentLine++;
            }

            if (itemTemplate.bookId != 0) {
                LUI.LUI_Core.AddText(18, TextAnchor.UpperLeft, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(10, yPos - lineHeight * currentLine), new Vector2(w - 20 - iconSize, lineHeight), tooltipStruct.image_bg.GetParentTransform(), "Click to read");
                currentLine++;
            }

            if (itemTemplate.itemCategory.Contains(ItemHandler.ItemCategory.questitem)) {
                LUI.LUI_Core.AddText(18, TextAnchor.UpperLeft, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(10, yPos - lineHeight * currentLine), new Vector2(w - 20 - iconSize, lineHeight), tooltipStruct.image_bg.GetParentTransform(), "Quest item").SetTextColor(Color.cyan);
                currentLine++;
            }
            if (itemTemplate.itemCategory.Contains(ItemHandler.ItemCategory.constructable)) {
                LUI.LUI_Core.AddText(18, TextAnchor.UpperLeft, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(10, yPos - lineHeight * currentLine), new Vector2(w - 20 - iconSize, lineHeight), tooltipStruct.image_bg.GetParentTransform(), "Furnishing");
                currentLine++;
                LUI.LUI_Core.AddText(18, TextAnchor.UpperLeft, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(10, yPos - lineHeight * currentLine), new Vector2(w - 20 - iconSize, lineHeight), tooltipStruct.image_bg.GetParentTransform(), "Click to place");
                currentLine++;
            }

            if (itemTemplate.tool != HarvestablesHandler.Tool.none) {
                LUI.LUI_Core.AddText(18, TextAnchor.UpperLeft, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(10, yPos - lineHeight * currentLine), new Vector2(w - 20 - iconSize, lineHeight), tooltipStruct.image_bg.GetParentTransform(), "Tool: " + HarvestablesHandler.instance.GetToolName(itemTemplate.tool));
                currentLine++;
            }
            if (itemTemplate.twoHanded == true) {
                LUI.LUI_Core.AddText(18, TextAnchor.UpperLeft, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(10, yPos - lineHeight * currentLine), new Vector2(w - 20 - iconSize, lineHeight), tooltipStruct.image_bg.GetParentTransform(), "Two-handed");
                currentLine++;
            }
            // The counter moves two rows for this one label.
            if (itemTemplate.GetEffectString() != "") {
                LUI.LUI_Core.AddText(18, TextAnchor.UpperLeft, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(10, yPos - lineHeight * currentLine), new Vector2(w - 20 - iconSize, lineHeight), tooltipStruct.image_bg.GetParentTransform(), itemTemplate.GetEffectString()).SetTextColor(Color.green);

                currentLine++;
                currentLine++;
            }

            // Zero stats are skipped. A stat row gets a highlight strip when the counter is even,
            // and so far the counter has only grown by whole rows. Positive values get a plus sign
            // and green, negative ones red with their own minus sign.
            foreach (StatsHandler.Stat stat in itemTemplate.stats) {
                if (stat.value != 0) {
                    if (currentLine % 2 == 0) {
                        LUI.LUI_Core.instance.AddImage("Common/white-highlight", LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(10, yPos - lineHeight * currentLine), new Vector2(w - 20, lineHeight), tooltipStruct.image_bg.GetParentTransform());
                    }

                    LUI.LUI_Core.instance.AddImage("StatIcons/" + stat.type.ToString().ToLower(), LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(6, yPos - lineHeight * currentLine - 2), new Vector2(21, 21), tooltipStruct.image_bg.GetParentTransform());
                    if (stat.value >= 0) {
                        LUI.LUI_Core.AddText(16, TextAnchor.MiddleLeft, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(30, yPos - lineHeight * currentLine), new Vector2(w - 20, lineHeight), tooltipStruct.image_bg.GetParentTransform(), "+" + stat.GetValueString()).SetTextColor(Color.green);
                        LUI.LUI_Core.AddText(16, TextAnchor.MiddleRight, LUI.Position.topRight, LUI.Position.topRight, new Vector2(-10, yPos - lineHeight * currentLine), new Vector2(w - 20, lineHeight), tooltipStruct.image_bg.GetParentTransform(), StatsHandler.instance.GetStatName(stat.type)).SetTextColor(Color.green);
                    } else {
                        LUI.LUI_Core.AddText(16, TextAnchor.MiddleLeft, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(30, yPos - lineHeight * currentLine), new Vector2(w - 20, lineHeight), tooltipStruct.image_bg.GetParentTransform(), stat.value.ToString()).SetTextColor(Color.red);
                        LUI.LUI_Core.AddText(16, TextAnchor.MiddleRight, LUI.Position.topRight, LUI.Position.topRight, new Vector2(-10, yPos - lineHeight * currentLine), new Vector2(w - 20, lineHeight), tooltipStruct.image_bg.GetParentTransform(), StatsHandler.instance.GetStatName(stat.type)).SetTextColor(Color.red);
                    }

                    currentLine++;
                }
            }


            // At least three rows come before the hints, so the first hint starts at -130, below
            // the 60-pixel icon that spans -55 to -115.
            if (currentLine < 3) {
                currentLine = 3;
            }

            // In inventory mode exactly one of these two hints appears, depending on whether the
            // bank window is open.
            if (customMode == TooltipMode.inventory && !UI_Bank.instance.active) {
                LUI.LUI_Core.AddText(13, TextAnchor.MiddleCenter, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(10, yPos - lineHeight * currentLine), new Vector2(w - 20, lineHeight), tooltipStruct.image_bg.GetParentTransform(), "<Shift + Click to drop>").SetTextColor(Color.grey);
                currentLine++;
            }
            if (customMode == TooltipMode.inventory && UI_Bank.instance.active) {
                LUI.LUI_Core.AddText(13, TextAnchor.MiddleCenter, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(10, yPos - lineHeight * currentLine), new Vector2(w - 20, lineHeight), tooltipStruct.image_bg.GetParentTransform(), "<Ctrl + Click to deposit all>").SetTextColor(Color.grey);
                currentLine++;
            }
            // Only the first panel names the key, read from the current ItemInfo binding and
            // lower-cased, and it is hidden during character creation.
            if (col == 0 && !UI_CharacterCreation.instance.active) {
                LUI.LUI_Core.AddText(13, TextAnchor.MiddleCenter, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(10, yPos - lineHeight * currentLine), new Vector2(w - 20, lineHeight), tooltipStruct.image_bg.GetParentTransform(), "<Press " + KeyboardInputs.instance.FindInputKey(KeyboardInputs.ItemInfo).keyCode.ToString().ToLower() + " for more info>").SetTextColor(Color.grey);
                currentLine++;
            }

            // Only the first recipe is used. It shows when that recipe needs a workbench (id not
            // 0) and is unlocked by default or listed under this item's type id. LeftShift held at
            // build time draws the details; otherwise a single prompt row is drawn.
            if (itemTemplate.hasCrafting) {
                CraftingHandler.CraftingRecipe recipe = itemTemplate.craftingRecipe[0];

                if (recipe != null && recipe.workbenchId != 0) {
                    if (recipe.unlockedByDefault || CraftingHandler.instance.unlockedCraftingRecipes.Contains(itemTemplate.typeId)) {
                        if (Input.GetKey(KeyCode.LeftShift)) {
                            // Leaves a blank row before the crafting heading.
                            currentLine++;

                            LUI.LUI_Core.AddText(18, TextAnchor.UpperLeft, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(10, yPos - lineHeight * currentLine), new Vector2(w - 20 - iconSize, lineHeight), tooltipStruct.image_bg.GetParentTransform(),
                                "Crafting:");
                            currentLine++;

                            LUI.LUI_Core.instance.AddImage(506, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(10, yPos - lineHeight * currentLine), new Vector2(lineHeight, lineHeight), tooltipStruct.image_bg.GetParentTransform());
                            LUI.LUI_Core.AddText(16, TextAnchor.UpperLeft, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(45, yPos - lineHeight * currentLine), new Vector2(w - 20, lineHeight), tooltipStruct.image_bg.GetParentTransform(), CraftingHandler.instance.GetWorkbenchTemplate(recipe.workbenchId).workbenchName);
                            currentLine++;

                            // The skill row shows the item's own level as the required level.
                            if (recipe.skill != SkillsHandler.SkillType.none) {
                                LUI.LUI_Core.instance.AddImage("Skills/" + recipe.skill, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(12, yPos - lineHeight * currentLine - 2), new Vector2(lineHeight - 4, lineHeight - 4), tooltipStruct.image_bg.GetParentTransform());
                                LUI.LUI_Core.AddText(18, TextAnchor.UpperLeft, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(45, yPos - lineHeight * currentLine), new Vector2(w - 20 - iconSize, lineHeight), tooltipStruct.image_bg.GetParentTransform(),
                                    "Lv. " + itemTemplate.level + " " + SkillsHandler.instance.GetSkillName(recipe.skill));
                                currentLine++;
                            }
                            // One row per ingredient: a light square, the ingredient icon, and
                            // "amount x name", with the text shrinking to fit from size 18.
                            foreach (CraftingHandler.CraftingRecipeItem item in recipe.items) {


                                int w2 = lineHeight;
                                int recipeItemId = item.itemId;
                                int amount = item.amount;

                                LUI.LUI_Core.instance.AddImage("Common/DefaultWindowBackgroundLight", LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(10, yPos - lineHeight * currentLine), new Vector2(w2, w2), tooltipStruct.image_bg.GetParentTransform());
                                LUI.LUI_Core.instance.AddImage(UI_Inventory.instance.GetItemIcon(recipeItemId), LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(10, yPos - lineHeight * currentLine), new Vector2(w2, w2), tooltipStruct.image_bg.GetParentTransform());
                                LUI.LUI_Text craftNameText = LUI.LUI_Core.AddText(18, TextAnchor.UpperLeft, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(10 + w2 + 5, yPos - lineHeight * currentLine), new Vector2(w - 20 - w2, lineHeight), tooltipStruct.image_bg.GetParentTransform(), amount + " x " + ItemHandler.instance.GetItem(recipeItemId).GetItemName());
                                craftNameText.SetVerticalOverflow(VerticalWrapMode.Truncate);
                                craftNameText.text.resizeTextForBestFit = true;
                                craftNameText.text.resizeTextMaxSize = 18;


                                currentLine++;
                            }

                        } else {
                            LUI.LUI_Core.AddText(13, TextAnchor.MiddleCenter, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(10, yPos - lineHeight * currentLine), new Vector2(w - 20, lineHeight), tooltipStruct.image_bg.GetParentTransform(), "<Press Shift to show crafting>").SetTextColor(Color.grey);
                        }

                    }
                }
            }

            string description = "";
            // Slots holding at least 10000 items start the description with the amount grouped by
            // the current culture, e.g. "12,345 x name".
            if (_itemSlot != null && _itemSlot.itemAmount >= 10000) {
                description += _itemSlot.itemAmount.ToString("N0") + " x " + itemTemplate.GetItemName() + "\n\n";
            }
            if (itemTemplate.GetItemDescription() != "") {
                description += itemTemplate.GetItemDescription();
            }
            if (itemTemplate.itemCategory.Contains(ItemHandler.ItemCategory.blacksmithhammer)) {
                description += "\n\n<color=green>Slightly increases " + SkillsHandler.instance.GetSkillName(SkillsHandler.SkillType.blacksmithy) + " experience gains.</color>";
            }
            // A multiplier of 1.15 is shown as 15%, rounded to the nearest percent.
            foreach (ItemHandler.Item.ItemXpBoost boostInfo in itemTemplate.itemXpBoosts) {
                description += "\n\n<color=green>Increases " + SkillsHandler.instance.GetSkillName(boostInfo.skillType) + " crafting and gathering experience gains by " + Mathf.RoundToInt((boostInfo.multiplier - 1f) * 100f) + "% when equipped.</color>";
            }
            foreach (ItemHandler.Item.PermanentStatBoost boostInfo in itemTemplate.permanentStatBoosts) {
                description += "\n\n<color=green>Increases " + StatsHandler.instance.GetStatName(boostInfo.stat) + " permanently by " + boostInfo.amount + ".</color>";
            }

            // The description is pinned to the bottom of the panel and resized to its preferred
            // height. That height plus one row is added to the counter, so 60 pixels adds 1 +
            // 60/25 = 3.4 rows.
            LUI.LUI_Text itemDescriptionText = LUI.LUI_Core.AddText(16, TextAnchor.MiddleCenter, LUI.Position.bottomLeft, LUI.Position.bottomLeft, new Vector2(10, 10), new Vector2(w - 20, lineHeight * 3), tooltipStruct.image_bg.GetParentTransform(), description);
            itemDescriptionText.SetSize(itemDescriptionText.GetSize().x, itemDescriptionText.GetPreferredHeight());
            currentLine += 1f + itemDescriptionText.GetPreferredHeight() / lineHeight;

            if (currentLine < 2) {
                currentLine = 2;
            }

            // Panel height is 80 plus 25 per row, so 6.4 rows gives 240 pixels.
            tooltipStruct.image_bg.SetSize(w, 80 + currentLine * lineHeight);

            // Stored before positioning because the offsets below depend on it.
            tooltipStruct.column = col;
            col++;

            // Column 0 sits 25 pixels right of the cursor and column 1 one panel width further
            // left, -225 for a 250-wide panel. Inventory mode then re-anchors at the top right and
            // moves x to -610 minus the column offset (column 1: -860), keeping the clamped y.
            tooltipStruct.image_bg.FollowCursor(new Vector2(25 - tooltipStruct.column * tooltipStruct.image_bg.GetSize().x, 0));
            tooltipStruct.image_bg.ClampRectToScreen();
            if (customMode == TooltipMode.inventory) {
                tooltipStruct.image_bg.SetAnchor(LUI.Position.topRight);
                tooltipStruct.image_bg.SetPosition(-610 - tooltipStruct.column * tooltipStruct.image_bg.GetSize().x, tooltipStruct.image_bg.GetPosition().y);
            } else {
                tooltipStruct.image_bg.SetAnchor(LUI.Position.topLeft);
            }
            tooltipStruct.container.BringToFront();
        }
    }

    /// <summary>
    /// Array overload; the arguments are ignored.
    /// </summary>
    public void Deactivate(object[] vars) {
        Deactivate();
    }

    /// <summary>
    /// Destroys each panel background and empties the list. Mode and active are reset inside the
    /// loop, so with no panels they keep their current values.
    /// </summary>
    public void Deactivate() {
        foreach (ToolTip tooltip in toolTips) {
            customMode = TooltipMode.none;
            if (tooltip.image_bg != null) {
                tooltip.image_bg.Destroy();
            }
            active = false;
        }
        toolTips.Clear();
    }

    // Update is called once per frame
    void Update() {
        if (!lateStart) {
            lateStart = true;
        }

        // Runs only while panels are shown; elapsed time feeds the comparison delay.
        if (active) {

            showComparisonTimer += Time.deltaTime;

            // Highest y among the panels this frame; the last loop lifts lower panels to it so
            // side-by-side columns line up at the top.
            float bestHeight = float.MinValue;

            int col = 0;
            // Three events end the loop early: LeftShift rebuilds the tooltip, the item-info key
            // opens the recipes window, and a vanished target closes it. Each calls Deactivate,
            // which clears toolTips, so the loop must break at once or the list enumerator throws.
            foreach (ToolTip tooltip in toolTips) {
                if (Input.GetKeyDown(KeyCode.LeftShift)) {
                    // Saved and restored because Deactivate resets the mode to none, and the
                    // rebuild must keep inventory placement and hints.
                    TooltipMode _mode = customMode;
                    Deactivate();
                    customMode = _mode;
                    ItemTooltip(currentItemId, hoveringTargetImage, itemSlot);
                    break;
                }
                // Checked for the first panel only, and ignored while the dev console has focus,
                // so typing the key into the console does not open the window.
                if (col == 0 && KeyboardInputs.instance.GetKeyDown(KeyboardInputs.ItemInfo) && !UI_DevConsole.instance.consoleFocused()) {
                    UI_AssociatedCraftingRecipes.instance.selectedItemId = currentItemId;
                    UI_AssociatedCraftingRecipes.instance.Open();
                    Deactivate();
                    break;
                } else {
                    // The tooltip lives only while the hovered image is active, enabled and has a
                    // sprite. Otherwise everything is closed. Placement repeats the rule used in
                    // ItemTooltip so panels track the cursor each frame.
                    if (hoveringTargetImage != null && hoveringTargetImage.IsActive() == true && hoveringTargetImage.image.enabled == true && hoveringTargetImage.image.sprite != null) {
                        tooltip.image_bg.FollowCursor(new Vector2(25 - tooltip.column * tooltip.image_bg.GetSize().x, 0));
                        tooltip.image_bg.ClampRectToScreen();
                        if (customMode == TooltipMode.inventory) {
                            tooltip.image_bg.SetAnchor(LUI.Position.topRight);
                            tooltip.image_bg.SetPosition(-610 - tooltip.column * tooltip.image_bg.GetSize().x, tooltip.image_bg.GetPosition().y);
                        } else {
                            tooltip.image_bg.SetAnchor(LUI.Position.topLeft);
                        }
                        tooltip.container.BringToFront();
                    } else {
                        Deactivate();
                        break;
                    }
                    if (tooltip.image_bg.GetPosition().y > bestHeight) {
                        bestHeight = tooltip.image_bg.GetPosition().y;
                    }
                    // Comparison panels (column above 0) stay hidden until the tooltip has been up
                    // for more than 0.25 seconds.
                    if (active && col > 0) {
                        if (showComparisonTimer > 0.25f) {
                            tooltip.image_bg.SetActive(true);
                        } else {
                            tooltip.image_bg.SetActive(false);
                        }
                    }
                }
                col++;
            }

            // After Deactivate the list is empty. After a Shift rebuild bestHeight is still
            // float.MinValue, so no panel moves in that frame.
            foreach (ToolTip tooltip in toolTips) {
                if (tooltip.image_bg.GetPosition().y < bestHeight) {
                    tooltip.image_bg.SetPosition(tooltip.image_bg.GetPosition().x, bestHeight);
                }
            }

        }
    }
}
