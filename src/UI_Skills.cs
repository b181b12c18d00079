/*
 * Builds the skills tab of the bottom-right tab panel and a separate milestones window, and keeps
 * their numbers current. SetupUI must run first to create the tab container. Toggle then shows or
 * hides the tab, and when showing it, Activate rebuilds a two-column grid of skill tiles plus a
 * hidden milestones window. Clicking a tile calls ActivateMilestoneList, which rebuilds everything
 * again. It gathers items, abilities, harvestables and trainer traits up to the content level cap,
 * sorts them by level and lists those tied to the clicked skill. UpdateXp and HoverSkill find
 * tiles by skill type in uiSkills, so they rely on Activate having filled that list with one tile
 * per skill.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LUI;

public class UI_Skills : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; if several of these components wake, the last one wins.
    /// </summary>
    public static UI_Skills instance;

    /// <summary>
    /// One entry per skill tile. Activate clears and refills it, and HoverSkill and UpdateXp search
    /// it by skill type.
    /// </summary>
    public List<UISkill> uiSkills = new List<UISkill>();
    public LUIRect container;
    public LUIRect container_skills;
    public LUIRect container_questJournal;
    public LUIRect container_milestonesContent;
    /// <summary>
    /// Whether the tab is shown. Toggle flips it, and UpdateXp does nothing while it is false.
    /// </summary>
    public bool active;

    LUI_ScrollView scrollview;
    LUI_ScrollView scrollview_journal;

    LUI_Button button_track;
    LUI_Text text_questJournal;
    LUI_Text text_combatLevel;
    LUI_Text text_totalLevel;

    /// <summary>
    /// True from a tile click until CloseJournal runs.
    /// </summary>
    public bool journalActive;

    /// <summary>
    /// Rebuilt on each ActivateMilestoneList call and left sorted by level afterwards.
    /// </summary>
    public List<Milestone> milestones = new List<Milestone>();

    void Awake()
    {
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    public void SetupUI()
    {
        // Creates the tab's root container beside the tab background. Activate and Toggle both
        // dereference container, so this must run before either of them.
        container = LUI_Core.instance.AddEmptyContainer("UI/Skills", UI_BottomRightTabs.instance.image_tabBackground.GetParentTransform());

        UI_BottomRightTabs.instance.AddTitle("Skills", container);
    }

    /// <summary>
    /// Places one skill tile at a grid cell and registers it. Columns start at x = 10 or x = 130
    /// and rows are 50 units apart. Column 1, row 2 puts the icon at (135, -110), the level
    /// backdrop at (180, -110) and the level text at (190, -110).
    /// </summary>
    void AddSkill(int column, int row, UnitSkills.Skill s)
    {
        UISkill uiSkill = new UISkill();
        uiSkill.skillType = s.skillType;
        uiSkill.skill = s;

        int size = 50;
        int start = 10;

        if (column == 1)
        {
            start = 130;
        }

        // Backdrop for the level number, to the right of the skill icon.
        LUI_Core.instance.AddImage("Common/SkillLevelBackground", Position.topLeft, Position.topLeft, new Vector2(start + size, -10 - row * size),
            new Vector2(size + 5, size-5), scrollview.GetContentTransform());

        LUI_Core.instance.AddImage("Skills/" + s.skillType.ToString(), Position.topLeft, Position.topLeft, new Vector2(start + 5, -10 - row * size), new Vector2(size-5, size - 5), scrollview.GetContentTransform());

        LUI_Core.instance.AddImage("Common/SkillIconFrame", Position.topLeft, Position.topLeft, new Vector2(start + 5, -10 - row * size), new Vector2(size - 5, size - 5), scrollview.GetContentTransform());


        // An invisible button covering the icon carries the interactions. A click passes the Skill
        // object itself to ActivateMilestoneList, while hovering passes only the skill type, which
        // HoverSkill resolves to the player's current Skill.
        uiSkill.button = LUI_Core.instance.AddButton("Common/invisible", "", 12, Position.topLeft, Position.topLeft, new Vector2(start + 5, 
            -10 - row * size), new Vector2(size - 5, size - 5), ActivateMilestoneList, new object[] { s }, scrollview.GetContentTransform());
        uiSkill.button.AddMouseHover(HoverSkill, new object[] { uiSkill.skillType }, HoverSkillEnd, new object[0]);
        uiSkill.button.SetHighlightSprite("Common/white-highlight");

        uiSkill.text_skilllevel = LUI_Core.AddText(22, TextAnchor.MiddleLeft, Position.topLeft, Position.topLeft, new Vector2(start + size + 10, -10 - row * size), new Vector2(size - 5, size - 5), scrollview.GetContentTransform(), s.GetLevel().ToString());

        // The black track and the xp bar share one rect: 3 wide, 45 tall, placed at the tile's
        // lower edge (y = -55 - row*50) and rotated 180 degrees. UpdateXp then scales only the
        // bar's height to show progress.
        LUI_Core.instance.AddImage("Common/Black", Position.topLeft, Position.topLeft, new Vector2(start + 53, -5 - size - row * size), new Vector2(3, size - 5), scrollview.GetContentTransform()).SetRotation(180);
        uiSkill.image_xpBar = LUI_Core.instance.AddImage("Common/xpbar", Position.topLeft, Position.topLeft, new Vector2(start + 53, -5 - size - row * size), new Vector2(3, size - 5), scrollview.GetContentTransform());
        uiSkill.image_xpBar.SetRotation(180);

        // The tile must be in uiSkills before UpdateXp runs, because UpdateXp looks it up by skill
        // type and would get null otherwise.
        uiSkills.Add(uiSkill);

        UpdateXp(s);
    }

    /// <summary>
    /// Builds the tooltip text for a hovered tile. xp is progress past the current level's
    /// threshold, clamped at zero, and xpMax is the span to the next threshold plus one. With
    /// thresholds of 400 and 500 and 430 total xp this gives 30/101 and 71 remaining.
    /// </summary>
    public void HoverSkill(object[] vars)
    {
        SkillsHandler.SkillType id = (SkillsHandler.SkillType)vars[0];
        UnitSkills.Skill s = Player.instance.levels.GetSkill(id);

        int xp = (int)s.xp - SkillsHandler.GetXpRequiredForLevel(s.GetLevel());
        if (xp < 0)
        {
            xp = 0;
        }
        int xpMax = SkillsHandler.GetXpRequiredForLevel(s.GetLevel() + 1) - SkillsHandler.GetXpRequiredForLevel(s.GetLevel()) + 1;

        // Expects exactly one tile per skill type. SingleOrDefault throws on duplicates and yields
        // null if none match, which the next line would dereference.
        UISkill uiSkill = uiSkills.SingleOrDefault(x => x.skillType == s.skillType);
        uiSkill.xp = (int)s.xp;

        int remaining = xpMax - xp;

        // The level comes from the tile's stored Skill, while total xp is read fresh from the
        // player's skills.
        UI_Cursor.instance.SetUIMouseHoverText(SkillsHandler.instance.GetSkillName(id) + "\nLevel " + uiSkill.skill.GetLevel() 
            + "/100\nXP: " + xp.ToString() + "/" + xpMax.ToString() + "\nRemaining: " + remaining.ToString() 
            + "\nTotal xp: " + Player.instance.levels.GetSkill(id).xp.ToString() + "\nClick to\nview milestones");
    }

    /// <summary>
    /// Clears the hover text set by HoverSkill.
    /// </summary>
    public void HoverSkillEnd(object[] vars)
    {
        UI_Cursor.instance.SetUIMouseHoverText("");
    }

    /// <summary>
    /// Opens the milestones window for the Skill passed in vars[0]. It rebuilds the whole tab and
    /// journal, then fills a fresh content container with one or two rows per matching milestone.
    /// </summary>
    public void ActivateMilestoneList(object[] vars)
    {
        journalActive = true;
        // Removes the previous list so repeated clicks do not stack rows.
        if (container_milestonesContent != null)
        {
            container_milestonesContent.Destroy();
        }

        // Activate replaces container_questJournal and scrollview_journal, so the new content
        // container must be created after this call, under the new scroll view.
        Activate();

        container_milestonesContent = LUI_Core.instance.AddEmptyContainer("MilestonesContent", scrollview_journal.GetContentTransform());

        UnitSkills.Skill s = (UnitSkills.Skill)vars[0];

        // Activate leaves the window hidden; this line is what shows it.
        container_questJournal.SetActive(true);
        text_questJournal.SetText("");

        // i is the next row index, and each row is placed at y = -i * height. After the title row,
        // entries start at row 2, y = -70.
        int i = 1;


        LUI_Core.AddText(25, TextAnchor.MiddleLeft, Position.topLeft, Position.topLeft, new Vector2(15, -25 * i), new Vector2(300, 35), container_milestonesContent.GetParentTransform(),
            SkillsHandler.instance.GetSkillName(s.skillType) + " milestones");
        i++;


        int height = 35;

        milestones.Clear();

        // Every milestone source is filtered against this cap before sorting.
        int max = GameHandler.ContentMaxLevel;

        foreach (ItemHandler.Item l in ItemHandler.instance.items)
        {
            if (l.hideMilestone == false)
            {
                if (l.level <= max)
                {
                    milestones.Add(new Milestone()
                    {
                        item = l,
                        level = l.level
                    });
                }
            }
        }

        // Abilities with levelRequired of zero or less are left out.
        foreach (AbilityHandler.Ability l in AbilityHandler.instance.abilities)
        {

            if (l.levelRequired <= max && l.levelRequired > 0)
            {
                milestones.Add(new Milestone()
                {
                    ability = l,
                    level = l.levelRequired
                });
            }
        }

        // Hidden harvestables are still collected here; they are skipped when drawn.
        foreach (HarvestablesHandler.HarvestableTemplate l in HarvestablesHandler.instance.harvestablesList)
        {
            if (l.level <= max)
            {
                milestones.Add(new Milestone()
                {
                    harvestable = l,
                    level = l.level
                });
            }
        }



        // Only trainer traits count, and they are placed by their trainer level.
        foreach (Traits.Trait l in Traits.instance.traitTemplates.Values)
        {
            if (l.isTrainerTrait && l.trainerLevel <= max)
            {
                milestones.Add(new Milestone()
                {
                    trait = l,
                    level = l.trainerLevel
                });
            }
        }

        // OrderBy is a stable sort, so milestones at the same level keep their gathering order:
        // items, then abilities, harvestables and traits.
        milestones = milestones.OrderBy(x => x.level).ToList();

        // Each Milestone has one of its four references set. The chain below tests them in the
        // order ability, item, harvestable, trait.
        foreach (Milestone m in milestones)
        {
            ItemHandler.Item l = m.item;
            AbilityHandler.Ability a = m.ability;
            HarvestablesHandler.HarvestableTemplate mtree = m.harvestable;
            Traits.Trait mtrait = m.trait;

            if (a != null)
            {
                if (a.spellBookType == AbilityHandler.SpellBookType.spells)
                {
                    // Spells are listed only under magic, and only if unlocked by default or
                    // already learned. The learned flag below means the magic level meets
                    // levelRequired; when it does not, the text turns dark red.
                    if (s.skillType == SkillsHandler.SkillType.magic && (a.unlockedByDefault || Player.instance.attacks.learnedAbilities.Contains(a.abilityId)))
                    {
                        bool learned = false;
                        if (Player.instance.levels.GetSkill(SkillsHandler.SkillType.magic).GetLevel() >= a.levelRequired)
                        {
                            learned = true;
                        }

                        LUI_Core.instance.AddImage(110, Position.topLeft, Position.topLeft, new Vector2(5, -i * height), new Vector2(height, height),
                    container_milestonesContent.GetParentTransform());
                        LUI_Image itemIcon = LUI_Core.instance.AddImage("Abilities/" + a.abilityId.ToString(), Position.topLeft, Position.topLeft, new Vector2(7, -i * height - 2), new Vector2(height - 4, height - 4),
                    container_milestonesContent.GetParentTransform());

                        itemIcon.AddMouseHover(UI_AbilityTooltips.instance.AbilityToolTip, new object[] { a.abilityId, itemIcon }, UI_AbilityTooltips.instance.Deactivate);
                        LUI_Text text = LUI_Core.AddText(18, TextAnchor.MiddleLeft, Position.topLeft, Position.topLeft, new Vector2(20 + height, -i * height), new Vector2(500, height),
                    container_milestonesContent.GetParentTransform(), "Lv. " + a.levelRequired.ToString() + " - Cast Spell '" + a.name + "'");

                        if (learned == false)
                        {
                            text.SetTextColor(new Color(0.5f, 0, 0));
                        }

                        i++;
                    }
                }

            }
            else if (l != null)
            {

                // Each recipe of the item that is unlocked (by default, or by the item's typeId in
                // unlockedCraftingRecipes) and uses this skill takes two rows: the product with
                // its name, then its ingredients.
                foreach (CraftingHandler.CraftingRecipe c in l.craftingRecipe)
                {
                    if (c.unlockedByDefault || CraftingHandler.instance.unlockedCraftingRecipes.Contains(l.typeId))
                    {
                        if (c.skill == s.skillType)
                        {

                            bool learned = false;
                            if (Player.instance.levels.GetSkill(c.skill).GetLevel() >= l.level)
                            {
                                learned = true;
                            }

                            // The product slot and icon sit 15 units lower than the row's text.
                            LUI_Core.instance.AddImage(110, Position.topLeft, Position.topLeft, new Vector2(5, -i * height - 15), new Vector2(height, height),
                    container_milestonesContent.GetParentTransform());
                            LUI_Image itemIcon = LUI_Core.instance.AddImage(UI_Inventory.instance.GetItemIcon(l.typeId), Position.topLeft, Position.topLeft, new Vector2(5, -i * height - 15), new Vector2(height, height),
                    container_milestonesContent.GetParentTransform());

                            itemIcon.AddMouseHover(UI_ItemTooltips.instance.ItemTooltip, new object[] { l.typeId, itemIcon }, UI_ItemTooltips.instance.Deactivate);

                            LUI_Text text = null;

                            // Cooking recipes read "Cook"; every other skill reads "Craft".
                            if (s.skillType == SkillsHandler.SkillType.cooking)
                            {
                                text = LUI_Core.AddText(18, TextAnchor.MiddleLeft, Position.topLeft, Position.topLeft, new Vector2(20 + height, -i * height), new Vector2(500, height),
                        container_milestonesContent.GetParentTransform(), "Lv. " + l.level.ToString() + " - Cook " + l.GetItemName());
                            }
                            else
                            {
                                text = LUI_Core.AddText(18, TextAnchor.MiddleLeft, Position.topLeft, Position.topLeft, new Vector2(20 + height, -i * height), new Vector2(500, height),
                        container_milestonesContent.GetParentTransform(), "Lv. " + l.level.ToString() + " - Craft " + l.GetItemName());
                            }

                            // Advances before drawing ingredients so they occupy the row below the
                            // product name.
                            i++;

                            // Below the item's level, the icon is half transparent and the text
                            // dark red.
                            if (learned == false)
                            {
                                itemIcon.SetImageAlpha(0.5f);
                                text.SetTextColor(new Color(0.5f, 0, 0));
                            }

                            int k = 0;

                            // Ingredients run left to right in 35-unit steps, each 26.25 units
                            // square, starting at x = 55. The third one (k = 2) starts at x = 125.
                            foreach (CraftingHandler.CraftingRecipeItem recipeItem in c.items)
                            {
                                LUI_Core.instance.AddImage(110, Position.topLeft, Position.topLeft, new Vector2(20 + height + k * height, -i * height), new Vector2(height * 0.75f, height * 0.75f),
                        container_milestonesContent.GetParentTransform());
                                LUI_Image itemIcon2 = LUI_Core.instance.AddImage(UI_Inventory.instance.GetItemIcon(recipeItem.itemId), Position.topLeft, Position.topLeft, new Vector2(20 + height + k * height + 2, -i * height - 2), new Vector2(height * 0.75f - 4, height * 0.75f - 4),
                        container_milestonesContent.GetParentTransform());

                                // A zero-sized button, stretched across its parent ingredient
                                // icon, makes the icon clickable and hoverable. Clicking opens the
                                // recipes associated with that ingredient.
                                LUI_Button button = LUI_Core.instance.AddButton("Invisible", "", Position.center, Position.center, Vector2.zero, Vector2.zero, ClickCraftingMaterialItem, 
                                    new object[] { recipeItem.itemId }, itemIcon2);
                                button.AddMouseHover(UI_ItemTooltips.instance.ItemTooltip, new object[] { recipeItem.itemId, itemIcon2 }, UI_ItemTooltips.instance.Deactivate);
                                button.SetHighlightSprite("CraftingInfo/ClickItemHighlight");
                                button.SetStretch(0f, 1f, 0, 1f);

                                k++;
                            }



                            // Moves past the ingredient row.
                            i++;
                        }
                    }
                }
                // This check is independent of the recipes, so one item can add both craft rows
                // and an equip row.
                if (l.IsEquippable())
                {
                    if (l.skill == s.skillType)
                    {
                        bool learned = false;
                        if (Player.instance.levels.GetSkill(l.skill).GetLevel() >= l.level)
                        {
                            learned = true;
                        }

                        LUI_Core.instance.AddImage(110, Position.topLeft, Position.topLeft, new Vector2(5, -i * height), new Vector2(height, height),
                container_milestonesContent.GetParentTransform());

                        LUI_Image itemIcon = LUI_Core.instance.AddImage(UI_Inventory.instance.GetItemIcon(l.typeId), Position.topLeft, Position.topLeft, new Vector2(5 + 3, -i * height - 3), new Vector2(height - 6, height - 6),
                container_milestonesContent.GetParentTransform());

                        itemIcon.AddMouseHover(UI_ItemTooltips.instance.ItemTooltip, new object[] { l.typeId, itemIcon }, UI_ItemTooltips.instance.Deactivate);
                        LUI_Text text = LUI_Core.AddText(18, TextAnchor.MiddleLeft, Position.topLeft, Position.topLeft, new Vector2(20 + height, -i * height), new Vector2(500, height),
                container_milestonesContent.GetParentTransform(), "Lv. " + l.level.ToString() + " - Equip " + l.GetItemName());

                        if (learned == false)
                        {
                            text.SetTextColor(new Color(0.5f, 0, 0));
                        }

                        i++;
                    }
                }

            }
            else if (mtree != null)
            {
                // Hidden harvestables, collected earlier, are skipped here.
                if (mtree.hideMilestone == false)
                {
                    if (s.skillType == mtree.skill)
                    {
                        bool learned = false;
                        if (Player.instance.levels.GetSkill(mtree.skill).GetLevel() >= mtree.level)
                        {
                            learned = true;
                        }

                        LUI_Core.instance.AddImage(110, Position.topLeft, Position.topLeft, new Vector2(5, -i * height), new Vector2(height, height),
                container_milestonesContent.GetParentTransform());
                        // The icon and tooltip use the first harvesting item, so a harvestable
                        // needs at least one.
                        LUI_Image itemIcon = LUI_Core.instance.AddImage(UI_Inventory.instance.GetItemIcon(mtree.harvestingItems[0].itemTypeId), Position.topLeft, Position.topLeft, new Vector2(7, -i * height - 2), new Vector2(height - 4, height - 4),
                container_milestonesContent.GetParentTransform());

                        itemIcon.AddMouseHover(UI_ItemTooltips.instance.ItemTooltip, new object[] { mtree.harvestingItems[0].itemTypeId, itemIcon }, UI_ItemTooltips.instance.Deactivate);
                        LUI_Text text = LUI_Core.AddText(18, TextAnchor.MiddleLeft, Position.topLeft, Position.topLeft, new Vector2(20 + height, -i * height), new Vector2(500, height),
                container_milestonesContent.GetParentTransform(), "Lv. " + mtree.level.ToString() + " - " + mtree.actionName + " " + mtree.name);

                        if (learned == false)
                        {
                            text.SetTextColor(new Color(0.5f, 0, 0));
                            itemIcon.SetImageAlpha(0.5f);
                        }

                        i++;
                    }
                }

            }
            else if (mtrait != null)
            {
                if (s.skillType == mtrait.trainerSkill)
                {
                    bool learned = false;
                    if (Player.instance.levels.GetSkill(mtrait.trainerSkill).GetLevel() >= mtrait.trainerLevel)
                    {
                        learned = true;
                    }

                    LUI_Core.instance.AddImage(110, Position.topLeft, Position.topLeft, new Vector2(5, -i * height), new Vector2(height, height),
                container_milestonesContent.GetParentTransform());
                    LUI_Image itemIcon = null;

                    // A nonzero tier value draws the skill icon with a tier image added over it.
                    // itemIcon ends as the tier image, so the hover hint and dimming apply to that
                    // image alone.
                    if (mtrait.generateTrainerTierIcon != 0)
                    {
                        itemIcon = LUI_Core.instance.AddImage("Skills/" + mtrait.trainerSkill.ToString(), Position.topLeft, Position.topLeft, new Vector2(7, -i * height - 2), new Vector2(height - 4, height - 4),
                container_milestonesContent.GetParentTransform());

                        itemIcon = LUI_Core.instance.AddImage("Trainer/Tiers/" + mtrait.generateTrainerTierIcon.ToString(), Position.topLeft, Position.topLeft, new Vector2(7, -i * height - 2), new Vector2(height - 4, height - 4),
               container_milestonesContent.GetParentTransform());
                    }
                    else
                    {
                        // Otherwise the trait's own icon is looked up by its id.
                        itemIcon = LUI_Core.instance.AddImage("Traits/" + mtrait.id.ToString(), Position.topLeft, Position.topLeft, new Vector2(7, -i * height - 2), new Vector2(height - 4, height - 4),
                container_milestonesContent.GetParentTransform());
                    }

                    // Trait rows get a fixed hint instead of a tooltip.
                    Utils.AddUIMouseHover("Learn traits by talking to trainers in Haywind and Thornhill.", itemIcon);

                    LUI_Text text = LUI_Core.AddText(18, TextAnchor.MiddleLeft, Position.topLeft, Position.topLeft, new Vector2(20 + height, -i * height), new Vector2(500, height),
                container_milestonesContent.GetParentTransform(), "Lv. " + mtrait.trainerLevel.ToString() + " - Learn trait '" + mtrait.name + "'");

                    if (learned == false)
                    {
                        text.SetTextColor(new Color(0.5f, 0, 0));
                        itemIcon.SetImageAlpha(0.5f);
                    }

                    i++;
                }

            }
        }

        // Sizes the scroll content to the rows used plus 100 spare; ending at i = 12 gives 520.
        scrollview_journal.SetContentHeight(100 + i * height);
    }

    /// <summary>
    /// Sets the selected item before Open, so the recipe window opens on that ingredient.
    /// </summary>
    void ClickCraftingMaterialItem(object[] vars)
    {
        UI_AssociatedCraftingRecipes.instance.selectedItemId = (int)vars[0];
        UI_AssociatedCraftingRecipes.instance.Open();
    }

    /// <summary>
    /// Refreshes the tile for s and every tile's level text, but only while the tab is shown, since
    /// the tiles exist only after Activate. The bar's height is progress past the current threshold
    /// over the gap to the next. With thresholds of 400 and 500 and 450 total xp, it is scaled to
    /// 0.5.
    /// </summary>
    public void UpdateXp(UnitSkills.Skill s)
    {
        if (active)
        {
            // Clamped at zero so the bar never gets a negative scale.
            int xp = (int)s.xp - SkillsHandler.GetXpRequiredForLevel(s.GetLevel());
            if (xp < 0)
            {
                xp = 0;
            }
            int xpMax = SkillsHandler.GetXpRequiredForLevel(s.GetLevel() + 1) - SkillsHandler.GetXpRequiredForLevel(s.GetLevel());

            UISkill uiSkill = uiSkills.SingleOrDefault(x => x.skillType == s.skillType);
            uiSkill.xp = (int)s.xp;

            uiSkill.image_xpBar.SetScale(1f, (float)xp / (float)xpMax);

            // Refreshes all level texts, not only the one for s.
            foreach (UISkill u in uiSkills)
            {
                u.text_skilllevel.SetText(u.skill.GetLevel().ToString());
            }

            // These texts stay null until Activate first creates them.
            if (text_combatLevel != null)
            {
                text_combatLevel.SetText("Combat level: " + Player.instance.GetCombatLevel().ToString());
            }

            if (text_totalLevel != null)
            {
                text_totalLevel.SetText("Total level: " + Player.instance.GetTotalLevel().ToString());
            }
        }
    }

    /// <summary>
    /// Tears down and recreates the skill grid, the level summary and the hidden milestones window.
    /// </summary>
    void Activate()
    {
        // Shows tutorial tip 3 on every rebuild.
        UI_TutorialTips.instance.ShowTip(3);
        // AddSkill appends, so the list is emptied first; stale tiles would break the lookups by
        // skill type.
        uiSkills.Clear();

        if (container_skills != null)
        {
            container_skills.Destroy();
        }
        container_skills = LUI_Core.instance.AddEmptyContainer("Skills", container.GetParentTransform());
        // A 250 by 375 scroll view with content 230 wide; vertical scrolling is turned off.
        scrollview = LUI_Core.instance.AddScrollView(null, Position.topLeft, Position.topLeft, new Vector2(0, -42), new Vector2(250, 375), new Vector2(230, 0), container_skills.GetParentTransform());
        scrollview.scrollView.vertical = false;


        int column = 0;
        int row = 0;

        // These four skills are placed first, in the player's skill order rather than the order
        // listed here.
        List<SkillsHandler.SkillType> specialOrder = new List<SkillsHandler.SkillType>();
        specialOrder.Add(SkillsHandler.SkillType.archery);
        specialOrder.Add(SkillsHandler.SkillType.defence);
        specialOrder.Add(SkillsHandler.SkillType.magic);
        specialOrder.Add(SkillsHandler.SkillType.swordsmanship);

        // Fills cells left to right, wrapping to a new row after column 1. With all four listed
        // skills present, the pass ends at column 0, row 2.
        foreach (UnitSkills.Skill s in Player.instance.levels.skills)
        {
            if (specialOrder.Contains(s.skillType))
            {
                AddSkill(column, row, s);

                column++;
                if (column > 1)
                {
                    column = 0;
                    row++;
                }
            }
        }

        // Only the column resets, so the remaining skills continue from the row the first pass
        // reached.
        column = 0;
        foreach (UnitSkills.Skill s in Player.instance.levels.skills)
        {
            if (specialOrder.Contains(s.skillType) == false)
            {
                AddSkill(column, row, s);

                column++;
                if (column > 1)
                {
                    column = 0;
                    row++;
                }
            }
        }

        // The level summary sits at a fixed y of -320, whatever number of rows the grid has.
        LUI_Core.instance.AddImage("SkillsTab/CombatLevelBg",
                Position.topLeft, Position.topLeft, new Vector2(15, -320), new Vector2(220, 50), scrollview.GetContentTransform());

        text_combatLevel = LUI_Core.AddText(TextAnchor.MiddleCenter,
            Position.topLeft, Position.topLeft, new Vector2(15, -320), new Vector2(220, 25), scrollview.GetContentTransform(), "Combat level: " + Player.instance.GetCombatLevel().ToString());
        text_totalLevel = LUI_Core.AddText(TextAnchor.MiddleCenter,
            Position.topLeft, Position.topLeft, new Vector2(15, -345), new Vector2(220, 25), scrollview.GetContentTransform(), "Total level: " + Player.instance.GetTotalLevel().ToString());

        if (container_questJournal != null)
        {
            container_questJournal.Destroy();
        }

        // The milestones window is created at root level rather than inside the tab, 600 by 500
        // around the center.
        container_questJournal = LUI_Core.instance.AddEmptyContainer("Milestones");
        LUI_Image bg = LUI_Core.instance.AddImage("DefaultUI/DefaultWindowBackground",
            Position.center, Position.center, Vector2.zero, new Vector2(600, 500), container_questJournal.GetParentTransform());

        LUI_Image topBackground = LUI_Core.instance.AddImage(111,
            Position.topLeft, Position.topLeft, new Vector2(0, 0), new Vector2(600, 40), bg.GetParentTransform());

        topBackground.SetImageColor(Color.cyan);

        LUI_Core.AddText(20, TextAnchor.MiddleCenter,
            Position.topMiddle, Position.topMiddle, Vector2.zero, new Vector2(300, 45), topBackground.GetParentTransform(), "Milestones");

        // Content starts 2000 tall; ActivateMilestoneList resizes it to fit its rows.
        scrollview_journal = LUI_Core.instance.AddScrollView(null, Position.topLeft, Position.topLeft, new Vector2(5, -47), new Vector2(590, 445), new Vector2(590, 2000), bg.GetParentTransform());

        text_questJournal = LUI_Core.AddText(18, TextAnchor.UpperLeft, Position.topLeft, Position.topLeft, new Vector2(40, -5), new Vector2(500, 2000), scrollview_journal.GetContentTransform(), "");

        LUI_Core.instance.AddButton("Common/button_close", "", Position.topRight, Position.topRight, new Vector2(-5, -5), new Vector2(35, 35), CloseJournal, null, topBackground.GetParentTransform());


        // Stays hidden until a skill tile is clicked.
        container_questJournal.SetActive(false);
    }

    /// <summary>
    /// Declared with params so the close button can invoke it without arguments.
    /// </summary>
    public void CloseJournal(params object[] vars)
    {
        container_questJournal.SetActive(false);
        journalActive = false;

    }

    /// <summary>
    /// container is null until SetupUI has run.
    /// </summary>
    public void Deactivate()
    {
        active = false;
        if (container != null)
        {
            container.SetActive(active);
        }
    }


    /// <summary>
    /// Activate runs before the container is shown, so the tab appears already rebuilt. container
    /// must exist, so SetupUI has to run first.
    /// </summary>
    public void Toggle()
    {
        active = !active;
        if (active == true)
        {
            Activate();
        }

        container.SetActive(active);
    }

    /// <summary>
    /// Per-tile references, kept so a tile can be found by skill type and its bar and level text
    /// updated.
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
        /// <summary>
        /// Total xp copied from the Skill when the tile was last updated or hovered.
        /// </summary>
        public int xp;
    }

    /// <summary>
    /// Source for one milestone row. level drives the sort, and the code that builds the list sets
    /// exactly one of the four references.
    /// </summary>
    public class Milestone
    {
        public int level;
        public ItemHandler.Item item;
        public AbilityHandler.Ability ability;
        public HarvestablesHandler.HarvestableTemplate harvestable;
        public Traits.Trait trait;
    }
}
