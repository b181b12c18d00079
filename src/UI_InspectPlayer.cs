/*
 * Builds a draggable window showing an inspected player's data: combat and total level, a
 * two-column skill grid, six equipment slots and a scrollable stats list. CreateInspectWindow
 * parses JSON into the packet field and then calls Open, while SetupWindow and OnActivate read
 * that packet, so it has to be assigned before the window is built. Each OnActivate destroys the
 * previous container and rebuilds every widget, clearing uiSkills, EQSlots and stats first. The
 * hover handlers then read packet and uiSkills to show item tooltips and skill XP text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LUI;
using UnityEngine;
using UnityEngine.UI;

public class UI_InspectPlayer : LUI_DragWindow
{

    /// <summary>
    /// One row of the stats list, holding its stat type, name label, value label and background
    /// button.
    /// </summary>
    [Serializable]
    public class Stat
    {
        public StatsHandler.StatType statType;
        public LUI_Text text_stat;
        public LUI_Text text_statValue;
        public LUI_Button button;
    }
    /// <summary>
    /// Filled by AddStat and cleared on every OnActivate before the rows are rebuilt.
    /// </summary>
    public List<Stat> stats = new List<Stat>();
    public List<EQSlot> EQSlots = new List<EQSlot>();
    public List<UISkill> uiSkills = new List<UISkill>();
    /// <summary>
    /// Assigned in Awake, so it points at whichever instance woke last.
    /// </summary>
    public static UI_InspectPlayer instance;

    /// <summary>
    /// Replaced by CreateInspectWindow and read by every builder and hover handler in this class.
    /// </summary>
    NetworkPlayersHandler.InspectPlayerPacket packet;

    private void Awake()
    {
        instance = this;
    }
    public LUIRect container;
    LUI_ScrollView scrollview_stats;
    LUIRect container_stats;

    /// <summary>
    /// Skips the LUI setup and frame creation once the background object has been spawned, so
    /// repeated calls do not build a second frame; the title falls back to an empty string when the
    /// name is null.
    /// </summary>
    public override void SetupWindow()
    {
        if (image_windowbackground == null || image_windowbackground.spawnedObject == null)
        {
            LUI_Core.instance.Setup();

            SetupDragWindow(packet.name ?? "", new Vector2(600, 416));
        }
    }

    public override void OnActivate()
    {
        // Removes the widgets of the previous inspection before this one is laid out.
        if (container != null) container.Destroy();

        text_windowTitle.SetText(packet.name);

        container = LUI_Core.instance.AddEmptyContainer("InspectPlayer", image_windowbackground);
        LUI_Core.instance.AddImage("SkillsTab/CombatLevelBg", Position.topLeft, Position.topLeft, new Vector2(365, -360), new Vector2(220, 50), container);
        LUI_Core.AddText(16, TextAnchor.MiddleCenter, Position.topMiddle, Position.topMiddle, new Vector2(175, -360), new Vector2(220, 50), container, "Combat level: " + packet.combatLevel + "\nTotal level: " + packet.totalLevel);

        // Skills fill two columns, and row starts at 1, so the first skill row sits at y -60 in
        // AddSkill.
        int column = 0;
        int row = 1;

        // These skill types are placed first and every other skill follows, so the listed types
        // stay grouped at the top.
        List<SkillsHandler.SkillType> sktype = new List<SkillsHandler.SkillType>() { SkillsHandler.SkillType.archery, SkillsHandler.SkillType.defence, SkillsHandler.SkillType.magic, SkillsHandler.SkillType.swordsmanship };

        // UpdateXp and HoverSkill look skills up with SingleOrDefault by type, which throws if one
        // type appears more than once; clearing prevents duplicates from an earlier activation.
        uiSkills.Clear();
        foreach (var skill in packet.skills)
        {
            if (sktype.Contains(skill.skillType))
            {
                AddSkill(column, row, skill);
                column++;
                if (column > 1)
                {
                    column = 0;
                    row++;
                }
            }
        }
        // Only the column is reset and row carries on, so when the packet holds all four listed
        // types, the remaining skills start at row 3.
        column = 0;
        foreach (var skill in packet.skills)
        {
            if (!sktype.Contains(skill.skillType))
            {
                AddSkill(column, row, skill);
                column++;
                if (column > 1)
                {
                    column = 0;
                    row++;
                }
            }
        }


        // Each slot button carries its item type as the argument, and its icon starts as the
        // silhouette image named after that type.
        EQSlots.Clear();
        EQSlot slotArmor = new EQSlot();
        slotArmor.itemType = ItemHandler.ItemType.armor;
        // Unlike the 60x60 slots, the armor slot is 80x100 and its icon is anchored top-left at
        // (5,-15).
        slotArmor.background = LUI_Core.instance.AddButton("EquipmentTab/SlotBg", "", 12, Position.topMiddle, Position.topMiddle, new Vector2(-110, -130), new Vector2(80, 100), null, new object[] { slotArmor.itemType }, container.GetParentTransform());
        slotArmor.itemIcon = LUI_Core.instance.AddImage("EquipmentSlotSilhouettes/" + slotArmor.itemType.ToString(), Position.topLeft, Position.topLeft, new Vector2(5, -15), new Vector2(70, 70), slotArmor.background.GetParentTransform(), false);
        EQSlots.Add(slotArmor);

        EQSlot slotHead = new EQSlot();
        slotHead.itemType = ItemHandler.ItemType.head;
        slotHead.background = LUI_Core.instance.AddButton("EquipmentTab/SlotBg", "", 12, Position.topMiddle, Position.topMiddle, new Vector2(-110, -60), new Vector2(60, 60), null, new object[] { slotHead.itemType }, container.GetParentTransform());
        slotHead.itemIcon = LUI_Core.instance.AddImage("EquipmentSlotSilhouettes/" + slotHead.itemType.ToString(), Position.center, Position.center, new Vector2(0, 0), new Vector2(50, 50), slotHead.background.GetParentTransform(), false);
        EQSlots.Add(slotHead);

        EQSlot slotWeapon = new EQSlot();
        slotWeapon.itemType = ItemHandler.ItemType.weapon;
        slotWeapon.background = LUI_Core.instance.AddButton("EquipmentTab/SlotBg", "", 12, Position.topMiddle, Position.topMiddle, new Vector2(-195, -90), new Vector2(60, 60), null, new object[] { slotWeapon.itemType }, container.GetParentTransform());
        slotWeapon.itemIcon = LUI_Core.instance.AddImage("EquipmentSlotSilhouettes/" + slotWeapon.itemType.ToString(), Position.center, Position.center, new Vector2(0, 0), new Vector2(50, 50), slotWeapon.background.GetParentTransform(), false);
        EQSlots.Add(slotWeapon);

        EQSlot slotTrinket = new EQSlot();
        slotTrinket.itemType = ItemHandler.ItemType.trinket;
        slotTrinket.background = LUI_Core.instance.AddButton("EquipmentTab/SlotBg", "", 12, Position.topMiddle, Position.topMiddle, new Vector2(-195, -155), new Vector2(60, 60), null, new object[] { slotTrinket.itemType }, container.GetParentTransform());
        slotTrinket.itemIcon = LUI_Core.instance.AddImage("EquipmentSlotSilhouettes/" + slotTrinket.itemType.ToString(), Position.center, Position.center, new Vector2(0, 0), new Vector2(50, 50), slotTrinket.background.GetParentTransform(), false);
        EQSlots.Add(slotTrinket);

        EQSlot slotBracelet = new EQSlot();
        slotBracelet.itemType = ItemHandler.ItemType.bracelet;
        slotBracelet.background = LUI_Core.instance.AddButton("EquipmentTab/SlotBg", "", 12, Position.topMiddle, Position.topMiddle, new Vector2(-25, -155), new Vector2(60, 60), null, new object[] { slotBracelet.itemType }, container.GetParentTransform());
        slotBracelet.itemIcon = LUI_Core.instance.AddImage("EquipmentSlotSilhouettes/" + slotBracelet.itemType.ToString(), Position.center, Position.center, new Vector2(0, 0), new Vector2(50, 50), slotBracelet.background.GetParentTransform(), false);
        EQSlots.Add(slotBracelet);

        EQSlot slotShield = new EQSlot();
        slotShield.itemType = ItemHandler.ItemType.shield;
        slotShield.background = LUI_Core.instance.AddButton("EquipmentTab/SlotBg", "", 12, Position.topMiddle, Position.topMiddle, new Vector2(-25, -90), new Vector2(60, 60), null, new object[] { slotShield.itemType }, container.GetParentTransform());
        slotShield.itemIcon = LUI_Core.instance.AddImage("EquipmentSlotSilhouettes/" + slotShield.itemType.ToString(), Position.center, Position.center, new Vector2(0, 0), new Vector2(50, 50), slotShield.background.GetParentTransform(), false);
        EQSlots.Add(slotShield);

        // Swaps each silhouette for the equipped item's icon where the packet has an item of that
        // type.
        UpdateSlotIcons();


        // The stats container is rebuilt on every activation, like the main container.
        if (container_stats != null)
        {
            container_stats.Destroy();
        }

        stats.Clear();

        container_stats = LUI_Core.instance.AddEmptyContainer("Stats", container.GetParentTransform());
        scrollview_stats = LUI_Core.instance.AddScrollView(null,
                                                                Position.bottomLeft, Position.bottomLeft, new Vector2(67, 0), new Vector2(245, 180),
                                                                new Vector2(230, 300), container_stats.GetParentTransform());

        int index = 0;
        // Adds one row for every StatType except none, in enum order; index ends as the number of
        // rows added.
        foreach (StatsHandler.StatType val in Enum.GetValues(typeof(StatsHandler.StatType)))
        {
            if (val != StatsHandler.StatType.none)
            {
                AddStat(index, val);
                index++;
            }
        }
        // Sizes the scroll content to the rows: for example, 10 rows give 5 + 25 * 10 = 255.
        scrollview_stats.SetContentHeight(5 + 25 * index);



    }

    /// <summary>
    /// Places a row 25 px below the previous one. For index 2 the texts sit at y -55 and the button
    /// at -49, six pixels higher and 30 tall, so it covers the row's text.
    /// </summary>
    void AddStat(int index, StatsHandler.StatType statType)
    {
        Stat stat = new Stat();
        stat.statType = statType;
        int rowspacing = 25;
        stat.button = LUI_Core.instance.AddButton(112, "", 12, Position.topLeft, Position.topLeft, new Vector2(5, -5 - index * rowspacing + 6), new Vector2(250, rowspacing + 5), null, new object[1], scrollview_stats.GetContentTransform());
        stat.text_stat = LUI_Core.AddText(18, TextAnchor.UpperLeft, Position.topLeft, Position.topLeft, new Vector2(5, -5 - index * rowspacing), new Vector2(200, 50), scrollview_stats.GetContentTransform(), StatsHandler.instance.GetStatName(statType));
        stat.text_statValue = LUI_Core.AddText(20, TextAnchor.UpperRight, Position.topLeft, Position.topLeft, new Vector2(-5, -5 - index * rowspacing), new Vector2(220, 50), scrollview_stats.GetContentTransform(), GetStatValue(statType).ToString());

        // Positive values are green, negative ones red, and zero, including stats missing from the
        // packet, gray.
        if (GetStatValue(statType) > 0)
        {
            stat.text_statValue.SetTextColor(Color.green);
        }
        else if (GetStatValue(statType) < 0)
        {
            stat.text_statValue.SetTextColor(Color.red);
        }
        else
        {
            stat.text_statValue.SetTextColor(Color.gray);
        }

        stats.Add(stat);
    }

    /// <summary>
    /// Scans the packet's stats linearly and returns the first match as an int; a type absent from
    /// the packet yields 0.
    /// </summary>
    int GetStatValue(StatsHandler.StatType statType)
    {
        foreach (var statPacket in packet.stats)
        {
            if (statPacket.type == statType)
            {
                return (int)statPacket.value;
            }
        }
        return 0;
    }

    /// <summary>
    /// Expects the array built in UpdateSlotIcons: the item id first, then the icon image passed to
    /// the tooltip.
    /// </summary>
    public void ShowItemTooltip(object[] vars)
    {
        int id = (int)vars[0];
        UI_ItemTooltips.instance.ItemTooltip(id, (LUI_Image)vars[1], null);
    }

    /// <summary>
    /// For each slot, every equipped id is checked against the slot's type; if two equipped items
    /// share a type, the later id's icon is the one displayed. Slots with no match keep their
    /// silhouette.
    /// </summary>
    void UpdateSlotIcons()
    {
        foreach (var slot in EQSlots)
        {
            foreach (int id in packet.equippedItems)
            {
                if (ItemHandler.instance.GetItem(id).itemType == slot.itemType)
                {
                    slot.itemIcon.SetImage(UI_Inventory.instance.GetItemIcon(id));
                    slot.itemIcon.AddMouseHover(ShowItemTooltip, new object[] { id, slot.itemIcon }, UI_ItemTooltips.instance.Deactivate, null);
                }
            }
        }

    }


    /// <summary>
    /// One equipment slot, holding its item type, background button and icon; itemId is not set in
    /// this class.
    /// </summary>
    public class EQSlot
    {
        public ItemHandler.ItemType itemType;
        public int itemId;
        public LUI_Button background;

        public LUI_Image itemIcon;
    }

    /// <summary>
    /// Widgets and data for one skill cell in the grid; xp is refreshed by UpdateXp and HoverSkill.
    /// </summary>
    [System.Serializable]
    public class UISkill
    {
        public SkillsHandler.SkillType skillType;
        public LUI_Text text_xp;
        public LUI_Button button;
        public LUI_Image image_xpBar;
        public LUI_Text text_skilllevel;
        public UnitSkills.Skill skill;
        public int xp;
    }

    /// <summary>
    /// Column 0 starts at x 360 and column 1 at 480, with each row 50 px lower. For example, column
    /// 1 row 2 puts the icon at (485,-110), the level text at (540,-110) and the background at
    /// (530,-110).
    /// </summary>
    void AddSkill(int column, int row, UnitSkills.Skill s)
    {
        UISkill newSkill = new UISkill();
        newSkill.skillType = s.skillType;
        newSkill.skill = s;
        int iconsize = 50;
        int xOffs = 360;
        if (column == 1) xOffs = 480;
        LUI_Core.instance.AddImage("Common/SkillLevelBackground", Position.topLeft, Position.topLeft, new Vector2(xOffs + iconsize, -10 - row * iconsize), new Vector2(iconsize + 5, iconsize - 5), container);//background

        LUI_Core.instance.AddImage("Skills/" + s.skillType.ToString(), Position.topLeft, Position.topLeft, new Vector2(xOffs + 5, -10 - row * iconsize), new Vector2(iconsize - 5, iconsize - 5), container);//icon
        LUI_Core.instance.AddImage("Common/SkillIconFrame", Position.topLeft, Position.topLeft, new Vector2(xOffs + 5, -10 - row * iconsize), new Vector2(iconsize - 5, iconsize - 5), container);//frame

        newSkill.button = LUI_Core.instance.AddButton("Common/invisible", "", 12, Position.topLeft, Position.topLeft, new Vector2(xOffs + 5, -10 - row * iconsize), new Vector2(iconsize - 5, iconsize - 5), null, new object[] { s }, container);
        // The hover arguments carry only the skill type, and HoverSkill finds the skill in the
        // packet with it.
        newSkill.button.AddMouseHover(HoverSkill, new object[] { newSkill.skillType }, HoverSkillEnd, new object[0]);
        newSkill.button.SetHighlightSprite("Common/white-highlight");

        newSkill.text_skilllevel = LUI_Core.AddText(22, TextAnchor.MiddleLeft, Position.topLeft, Position.topLeft, new Vector2(xOffs + iconsize + 10, -10 - row * iconsize), new Vector2(iconsize - 5, iconsize - 5), container, s.GetLevel().ToString());

        // The black border and the XP bar share the same 3-wide strip at x xOffs+53, and both are
        // rotated 180; the bar's height is later scaled by UpdateXp.
        LUI_Image border = LUI_Core.instance.AddImage("Common/Black", Position.topLeft, Position.topLeft, new Vector2(xOffs + 53, -5 - iconsize - row * iconsize), new Vector2(3, iconsize - 5), container);
        border.SetRotation(180);

        newSkill.image_xpBar = LUI_Core.instance.AddImage("Common/xpbar", Position.topLeft, Position.topLeft, new Vector2(xOffs + 53, -5 - iconsize - row * iconsize), new Vector2(3, iconsize - 5), container);
        newSkill.image_xpBar.SetRotation(180);

        uiSkills.Add(newSkill);

        // Called after the skill is added to uiSkills, because UpdateXp looks it up there.
        UpdateXp(s);
    }

    /// <summary>
    /// Does nothing unless the window is active. The bar's fraction is the XP earned in the current
    /// level over that level's span: for example, if level 5 needs 100, level 6 needs 150 and the
    /// skill has 120 XP, then xp = 20, requiredXp = 50, and the scale is 0.4.
    /// </summary>
    public void UpdateXp(UnitSkills.Skill s)
    {
        if (active)
        {
            int xp = (int)s.xp - SkillsHandler.GetXpRequiredForLevel(s.GetLevel());
            // XP below the current level's threshold is clamped to 0, so the bar's scale is never
            // negative.
            if (xp < 0) xp = 0;
            int requiredXp = SkillsHandler.GetXpRequiredForLevel(s.GetLevel() + 1) - SkillsHandler.GetXpRequiredForLevel(s.GetLevel());
            UISkill uiSkill = uiSkills.SingleOrDefault(x => x.skillType == s.skillType);
            uiSkill.xp = (int)s.xp;
            // The float cast avoids integer division, which would give 0 for any partial level.
            uiSkill.image_xpBar.SetScale(1f, (float)xp / requiredXp);
            // Refreshes the level text of every skill cell, not only the updated one.
            foreach (var uis in uiSkills)
            {
                uis.text_skilllevel.SetText(uis.skill.GetLevel().ToString());
            }
        }

    }
    /// <summary>
    /// An empty string clears the cursor hover text set by HoverSkill.
    /// </summary>
    public void HoverSkillEnd(object[] vars)
    {
        UI_Cursor.instance.SetUIMouseHoverText("");
    }

    /// <summary>
    /// If several packet skills share the type, the last one wins. Unlike UpdateXp, req adds 1:
    /// with the numbers above, this gives xp 20, req 51 and remaining 31, so the text shows the
    /// skill name, "XP: 20/51" and "Remaining: 31".
    /// </summary>
    public void HoverSkill(object[] vars)
    {
        SkillsHandler.SkillType skillType = (SkillsHandler.SkillType)vars[0];
        UnitSkills.Skill skill = null;
        foreach (var s in packet.skills)
        {
            if (s.skillType == skillType)
            {
                skill = s;
            }
        }
        int xp = (int)skill.xp - SkillsHandler.GetXpRequiredForLevel(skill.GetLevel());
        if (xp < 0) xp = 0;
        int req = SkillsHandler.GetXpRequiredForLevel(skill.GetLevel() + 1) - SkillsHandler.GetXpRequiredForLevel(skill.GetLevel()) + 1;
        UISkill uiSkill = uiSkills.SingleOrDefault(x => x.skillType == skill.skillType);
        uiSkill.xp = (int)skill.xp;
        int xpremaining = req - xp;
        UI_Cursor.instance.SetUIMouseHoverText(SkillsHandler.instance.GetSkillName(skillType) + "\nXP: " + xp + "/" + req + "\nRemaining: " + xpremaining);
    }


    /// <summary>
    /// The packet is assigned before Open, because building the window reads it.
    /// </summary>
    public void CreateInspectWindow(string json)
    {
        packet = JsonUtility.FromJson<NetworkPlayersHandler.InspectPlayerPacket>(json);
        Open();
        Debug.Log("opening");
    }

    /// <summary>
    /// Drag handling from the base window runs every frame.
    /// </summary>
    void Update()
    {
        UpdateDrag();
    }

}
