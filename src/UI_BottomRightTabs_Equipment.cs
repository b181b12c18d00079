/*
 * Builds the equipment tab: six fixed equipment slots drawn as buttons that unequip their slot
 * when clicked, a scrollable list of every player stat with a color-coded value, and slot icons
 * taken from the player's current equipment. Draw rebuilds the EQSlots and stats lists on each
 * call. UpdateStat and ChangeEquips are the public refresh entry points; they do nothing while the
 * tab is inactive, and they rely on those lists having been filled by an earlier Draw. Clicks and
 * hovers pass their data as object arrays, and each handler unpacks them by position.
 */
using LUI;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class UI_BottomRightTabs_Equipment : UI_BottomRightTab {
    [Serializable]
    public class EQSlot {
        public ItemHandler.ItemType itemType;
        public int itemId;

        public LUI_Button background;
        public LUI_Image itemIcon;
    }
    /// <summary>
    /// Filled in Draw in a fixed order (armor, head, weapon, trinket, bracelet, shield), and walked
    /// by UpdateSlotIcons.
    /// </summary>
    public List<EQSlot> EQSlots = new List<EQSlot>();

    public static UI_BottomRightTabs_Equipment instance;

    private LUI_ScrollView scrollview_stats;
    private LUIRect container_stats;

    [Serializable]
    public class Stat {
        public StatsHandler.StatType statType;
        
        public LUI_Text text_stat;
        public LUI_Text text_statValue;

        public LUI_Button button;
    }
    /// <summary>
    /// One entry per drawn stat row. UpdateStat looks rows up here by stat type.
    /// </summary>
    public List<Stat> stats = new List<Stat>();

    private void Awake() {
        instance = this;
    }
    private void Start() { }
    public override void SetupUI() {
        tabName = "Equipment";
        base.SetupUI();
    }

    public override void Draw() {
        // EQ slots
        EQSlots.Clear();
        EQSlot slot = new EQSlot();
        slot.itemType = ItemHandler.ItemType.armor;
        // The slot's item type is the only element of the callback array, and UnequipSlot reads it
        // back from vars[0].
        slot.background = LUI_Core.instance.AddButton("EquipmentTab/SlotBg", "", 12, Position.topMiddle, Position.topMiddle, new Vector2(0, -120), new Vector2(80, 100), UnequipSlot, new object[] { slot.itemType } , container_tab.GetParentTransform());
        // The icon starts with no sprite; UpdateSlotIcons sets either the item icon or the slot
        // silhouette.
        slot.itemIcon = LUI_Core.instance.AddImage(null, Position.topLeft, Position.topLeft, new Vector2(0, -10), new Vector2(80, 80), slot.background.GetParentTransform());
        EQSlots.Add(slot);
        slot = new EQSlot();
        slot.itemType = ItemHandler.ItemType.head;
        slot.background = LUI_Core.instance.AddButton("EquipmentTab/SlotBg", "", 12, Position.topMiddle, Position.topMiddle, new Vector2(0, -50), new Vector2(60, 60), UnequipSlot, new object[] { slot.itemType }, container_tab.GetParentTransform());
        slot.itemIcon = LUI_Core.instance.AddImage(null, Position.topLeft, Position.topLeft, new Vector2(0, 0), new Vector2(60, 60), slot.background.GetParentTransform());
        EQSlots.Add(slot);
        slot = new EQSlot();
        slot.itemType = ItemHandler.ItemType.weapon;
        slot.background = LUI_Core.instance.AddButton("EquipmentTab/SlotBg", "", 12, Position.topMiddle, Position.topMiddle, new Vector2(-85, -80), new Vector2(60, 60), UnequipSlot, new object[] { slot.itemType }, container_tab.GetParentTransform());
        slot.itemIcon = LUI_Core.instance.AddImage(null, Position.topLeft, Position.topLeft, new Vector2(5, -5), new Vector2(50, 50), slot.background.GetParentTransform());
        EQSlots.Add(slot);
        slot = new EQSlot();
        slot.itemType = ItemHandler.ItemType.trinket;
        slot.background = LUI_Core.instance.AddButton("EquipmentTab/SlotBg", "", 12, Position.topMiddle, Position.topMiddle, new Vector2(-85, -145), new Vector2(60, 60), UnequipSlot, new object[] { slot.itemType }, container_tab.GetParentTransform());
        slot.itemIcon = LUI_Core.instance.AddImage(null, Position.topLeft, Position.topLeft, new Vector2(0, 0), new Vector2(60, 60), slot.background.GetParentTransform());
        EQSlots.Add(slot);
        slot = new EQSlot();
        slot.itemType = ItemHandler.ItemType.bracelet;
        slot.background = LUI_Core.instance.AddButton("EquipmentTab/SlotBg", "", 12, Position.topMiddle, Position.topMiddle, new Vector2(85, -145), new Vector2(60, 60), UnequipSlot, new object[] { slot.itemType }, container_tab.GetParentTransform());
        slot.itemIcon = LUI_Core.instance.AddImage(null, Position.topLeft, Position.topLeft, new Vector2(0, 0), new Vector2(60, 60), slot.background.GetParentTransform());
        EQSlots.Add(slot);
        slot = new EQSlot();
        slot.itemType = ItemHandler.ItemType.shield;
        slot.background = LUI_Core.instance.AddButton("EquipmentTab/SlotBg", "", 12, Position.topMiddle, Position.topMiddle, new Vector2(85, -80), new Vector2(60, 60), UnequipSlot, new object[] { slot.itemType }, container_tab.GetParentTransform());
        slot.itemIcon = LUI_Core.instance.AddImage(null, Position.topLeft, Position.topLeft, new Vector2(0, 0), new Vector2(60, 60), slot.background.GetParentTransform());
        EQSlots.Add(slot);

        // stats
        if (container_stats != null) { container_stats.Destroy(); }
        stats.Clear();
        container_stats = LUI_Core.instance.AddEmptyContainer("Stats", container_tab.GetParentTransform());
        scrollview_stats = LUI_Core.instance.AddScrollView(null, Position.bottomLeft, Position.bottomLeft, new Vector2(5, 5), new Vector2(245, 200), new Vector2(230, 300), container_stats.GetParentTransform());

        int index = 0;
        // The none entry gets no row, so indexes stay contiguous. With 8 real stat types, index
        // ends at 8 and the content height is 5 + 25 × 8 = 205.
        foreach (StatsHandler.StatType statType in Enum.GetValues(typeof(StatsHandler.StatType))) {
            if (statType != StatsHandler.StatType.none) {
                AddStat(index, statType);
                index++;
            }
        }
        scrollview_stats.SetContentHeight(5 + rowHeight* index);

        // Runs last so the slots created above already exist when their icons are filled in.
        ChangeEquips();
    }
    public const int rowHeight = 25;
    /// <summary>
    /// Rewrites the value text and color of the row for statType using the player's current stat.
    /// It only updates rows that exist, which are the stat types Draw added.
    /// </summary>
    public void UpdateStat(StatsHandler.StatType statType, float value) {
        if (active) {
            // setting value
            stats.SingleOrDefault(x => x.statType == statType).text_statValue.SetText(Player.instance.stats.GetStatValueString(statType));
            
            Debug.Log("updating");
            // The same sign rule as AddStat: green for positive values, red for negative, gray for
            // zero.
            if (Player.instance.stats.GetStatValue(statType) > 0) {
                stats.SingleOrDefault(x => x.statType == statType).text_statValue.SetTextColor(Color.green);
            }
            else if (Player.instance.stats.GetStatValue(statType) < 0) {
                stats.SingleOrDefault(x => x.statType == statType).text_statValue.SetTextColor(Color.red);
            }
            else {
                stats.SingleOrDefault(x => x.statType == statType).text_statValue.SetTextColor(Color.gray);
            }
        }
    }
    /// <summary>
    /// Each row sits 25 units below the previous one at y = -5 - 25 × index. The hover background
    /// is raised by rowHeight/4, which is 6 with integer division; for index 2 the texts sit at -55
    /// and the background at -49.
    /// </summary>
    private void AddStat(int index, StatsHandler.StatType statType) {
        Stat stat = new Stat();
        stat.statType = statType;

        LUI_Image rowBackground = LUI_Core.instance.AddImage("EquipmentTab/Glow", Position.topLeft, Position.topLeft, new Vector2(5, -5 + (-rowHeight * index) + rowHeight/4), new Vector2(250, 30), scrollview_stats.GetContentTransform());
        // The hover tooltip attaches to the background image, so hovering anywhere on the row
        // shows the stat's tooltip.
        Utils.AddUIMouseHover(StatsHandler.instance.GetStatTooltip(statType), rowBackground);

        // The icon path is built from the lower-cased enum name of the stat type.
        LUI_Image icon = LUI_Core.instance.AddImage("StatIcons/"+statType.ToString().ToLower(), Position.topLeft, Position.topLeft, new Vector2(2, -5 + (-rowHeight * index)), new Vector2(21, 21), scrollview_stats.GetContentTransform());

        stat.text_stat = LUI_Core.AddText(16, TextAnchor.UpperLeft, Position.topLeft, Position.topLeft, new Vector2(25, -5 + (-rowHeight * index)), new Vector2(200, rowHeight*2), scrollview_stats.GetContentTransform(), StatsHandler.instance.GetStatName(statType));
        // The value text spans the row from the left edge and is right-aligned, so values line up
        // on the right against the left-aligned names.
        stat.text_statValue = LUI_Core.AddText(20, TextAnchor.UpperRight, Position.topLeft, Position.topLeft, new Vector2(-5, -5 + (-rowHeight * index)), new Vector2(220, rowHeight * 2), scrollview_stats.GetContentTransform(), Player.instance.stats.GetStatValueString(statType));
        if (Player.instance.stats.GetStatValue(statType) > 0) {
            stat.text_statValue.SetTextColor(Color.green);
        }
        else if (Player.instance.stats.GetStatValue(statType) < 0) {
            stat.text_statValue.SetTextColor(Color.red);
        }
        else {
            stat.text_statValue.SetTextColor(Color.gray);
        }
        stats.Add(stat);
    }

    /// <summary>
    /// Expects the slot's item type as the first element of vars. The slot buttons pass it this
    /// way.
    /// </summary>
    private void UnequipSlot(object[] vars) {
        Debug.Log("Unequ");
        ItemHandler.ItemType itemType = (ItemHandler.ItemType)vars[0];
        Player.instance.equipment.UnequipSlot(itemType);
    }

    public void ChangeEquips() {
        if (active) {
            UpdateSlotIcons();
        }
    }

    /// <summary>
    /// vars[0] is the item id and vars[1] is the icon image passed to ItemTooltip. The inventory
    /// mode is set before the tooltip is built.
    /// </summary>
    public void ShowItemTooltip(object[] vars) {
        int itemId = (int)vars[0];
        UI_ItemTooltips.instance.customMode = UI_ItemTooltips.TooltipMode.inventory;
        UI_ItemTooltips.instance.ItemTooltip(itemId, (LUI_Image)vars[1], null);
    }
    private void UpdateSlotIcons() {
        PlayerEquipment PE = Player.instance.equipment;
        // Slots that the player's equipment doesn't return are skipped, and their icon stays as it
        // was.
        foreach (EQSlot slot in EQSlots) {
            PlayerEquipment.EquipmentSlot equipmentSlot = PE.GetSlot(slot.itemType);
            if (equipmentSlot != null) {
                // An item id of 0 marks an empty slot.
                if (equipmentSlot.itemId != 0) {
                    slot.itemIcon.SetImage(UI_Inventory.instance.GetItemIcon(equipmentSlot.itemId));
                    // Hovering shows the item's tooltip and leaving it deactivates the tooltip.
                    // Clicking the icon also unequips the slot.
                    slot.itemIcon.AddMouseHover(ShowItemTooltip, new object[] { equipmentSlot.itemId, slot.itemIcon}, UI_ItemTooltips.instance.Deactivate);
                    slot.itemIcon.AddClickDown(UnequipSlot, new object[] { equipmentSlot.slotType });
                }
                else {
                    // reset icon to the silouette/empty slot
                    // reset tooltip
                    if (UI_ItemTooltips.instance.hoveringTargetImage.Equals(slot.itemIcon)) { UI_ItemTooltips.instance.Deactivate(); }
                    // The silhouette path is built from the enum name of the slot's item type.
                    slot.itemIcon.SetImage("EquipmentSlotSilhouettes/"+slot.itemType.ToString());
                    slot.itemIcon.RemoveMouseHover();
                }
            }
        }
    }


}
