/*
 * Builds and drives the abilities tab: a four-column grid with one button for each ability of the
 * abilities book, each holding an icon, a dimming cooldown overlay and a countdown text. Toggle
 * flips the active flag and calls UpdateAvailableSpells, which rebuilds the grid through SetupUI
 * and dims spells above the player's magic level. A repeating timer refreshes the cooldown
 * overlays from the player's cooldown list. Clicks, drags onto action bar slots and hovers are
 * passed on to the player, the action bar and the tooltip singletons. The active flag gates
 * rebuilding, cooldown updates and placement of the tab highlight.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LUI;

public class UI_Abilities : MonoBehaviour
{
    public static UI_Abilities instance;
    bool active = false;
    public LUIRect container;
    public List<UISpell> uISpells = new List<UISpell>();
    LUIRect container_spellInfo;
    /// <summary>
    /// Record tying one ability to its button, icon, overlay and cooldown text.
    /// UpdateAvailableSpells sets enabled, and SelectSpell checks it.
    /// </summary>
    public class UISpell
    {
        public int spellId;
        public LUI_Button button;
        public LUI_Image icon;
        public AbilityHandler.Ability spell;
        public bool enabled;
        internal LUI_Text text_cooldown;
        internal LUI_Image cooldownOverlay;
    }
    LUI_Image image_selectedSpell;
    /// <summary>
    /// Grid cursor for the next AddSpell: column runs 0 to 3, then wraps to the next row. SetupUI
    /// resets both.
    /// </summary>
    int column;
    int row;
    private LUI_Text text_spellInfo_spellName;
    private LUI_Text text_spellInfo_spellLevel;
    private LUI_Text text_spellInfo_description;
    private LUIRect container_spellIngredients;
    public int currentSpellInfoSpellId;

    private void Awake()
    {
        instance = this;
    }
    private void Start()
    {
        // UpdateCooldowns is invoked by its name as a string, so renaming the method stops the
        // refresh. The first call comes at once, then one every 0.25 seconds.
        InvokeRepeating("UpdateCooldowns", 0, 0.25f);
    }
    void UpdateCooldowns()
    {
        if (active)
        {
            foreach (var sp in uISpells)
            {
                // An id of 0 is skipped.
                if (sp.spellId != 0)
                {
                    bool found = false;
                    foreach (var cd in Player.instance.attacks.abilityCooldowns)
                    {
                        if (cd != null)
                        {
                            if (cd.abilityId == sp.spellId)
                            {
                                found = true;
                                sp.cooldownOverlay.SetActive(true);
                                // The cooldown is truncated and 1 is added: 2.3 shows 3 and 0.4
                                // shows 1, so a running cooldown never displays 0.
                                sp.text_cooldown.SetText(((int)cd.cooldown + 1).ToString());
                            }
                        }
                    }
                    // A spell with no entry in the cooldown list has its overlay hidden and its
                    // text cleared, which ends the countdown once its entry leaves the list.
                    if (!found)
                    {
                        sp.cooldownOverlay.SetActive(false);
                        sp.text_cooldown.SetText("");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Does nothing while the panel is hidden. Otherwise it rebuilds the container, the grid cursor
    /// and the spell list, with a button for each ability of the abilities book.
    /// </summary>
    public void SetupUI()
    {
        if(!active) { return; }
        uISpells.Clear();
        row = 0;
        column = 0;
        if (container != null) { container.Destroy(); }
        container = LUI_Core.instance.AddEmptyContainer("UI/Spellbook", UI_BottomRightTabs.instance.image_tabBackground.GetParentTransform());

        UI_BottomRightTabs.instance.AddTitle("Abilities", container);

        // The highlight is created with the cursor still at 0,0 and is hidden. SetActiveSpell
        // later moves it onto the chosen button.
        image_selectedSpell = LUI_Core.instance.AddImage(113, Position.topLeft, Position.topLeft, new Vector2(6 + (column * 62), -54 - (row * 62)), new Vector2(50, 50), container.GetParentTransform());
        image_selectedSpell.SetActive(false);
        foreach (AbilityHandler.Ability ab in AbilityHandler.instance.abilities)
        {
            if (ab.spellBookType == AbilityHandler.SpellBookType.abilities) { AddSpell(ab); }
        }
    }
    void AddSpell(AbilityHandler.Ability spell)
    {
        int i = spell.abilityId;
        UISpell uiSpell = new UISpell();
        uiSpell.spell = spell;
        // Cells are 62 pixels apart and y is -54 - row*62 - 25 + 35, so the first button sits at
        // (6, -44) and the fifth wraps to (6, -106).
        Vector2 position = new Vector2(6 + (column * 62), -54 - (row * 62)-25+35);
        uiSpell.spellId = i;
        // The UISpell itself is the click argument, so SelectSpell can read its enabled flag and
        // ability.
        uiSpell.button = LUI_Core.instance.AddButton(110, "", 12, Position.topLeft, Position.topLeft, position, new Vector2(50, 50), SelectSpell, new object[] {uiSpell} , container.GetParentTransform());
        uISpells.Add(uiSpell);
        // The icon path is built from the ability id. Icon, overlay and text are children of the
        // button added in this order, so the later ones draw over the icon.
        uiSpell.icon = LUI_Core.instance.AddImage("Abilities/" + i.ToString(), Position.topLeft, Position.topLeft, new Vector2(4,-4), new Vector2(42, 42), uiSpell.button.GetParentTransform());
        uiSpell.icon.AddDrag(DragSpellStart, DragSpellEnd, new object[] {uiSpell.icon, uiSpell});
        uiSpell.cooldownOverlay = LUI_Core.instance.AddImage("Common/simpleblack", Position.topLeft, Position.topLeft, new Vector2(4, -4), new Vector2(42, 42), uiSpell.button.GetParentTransform());
        uiSpell.cooldownOverlay.SetActive(false);
        uiSpell.cooldownOverlay.SetImageAlpha(0.75f);
        uiSpell.text_cooldown = LUI_Core.AddText(20, TextAnchor.MiddleCenter, Position.center, Position.center, Vector2.zero, new Vector2(50, 50), uiSpell.button.GetParentTransform(), "");
        // Leaving the icon calls the tooltip's Deactivate directly, not HoverSkillEnd.
        uiSpell.icon.AddMouseHover(HoverSkill, new object[] { spell.abilityId, uiSpell.icon }, UI_AbilityTooltips.instance.Deactivate, null);
        uiSpell.icon.AddClickUp(SelectSpell, new object[] { uiSpell });
        column++;
        if (column > 3)
        {
            column = 0;
            row++;
        }
    }

    private void DragSpellEnd(object[] vars)
    {
        Debug.Log("endDrag");
        LUIRect rectDragged = (LUIRect)vars[0];
        UISpell spellDragged = (UISpell)vars[1];
        // A drop is used only when the object returned by EndDrag carries a UI_ActionBarSlot. The
        // ability then goes to that slot and a sound plays, and ResetDrag runs whether or not a
        // slot was hit.
        GameObject returnObj = LUI_DragHandler.instance.EndDrag();
        UI_ActionBarSlot abSlot = null;
        if (returnObj != null)
        {
            abSlot = returnObj.gameObject.GetComponent<UI_ActionBarSlot>();
        }
        if (returnObj != null && abSlot != null)
        {
            UI_ActionBar.instance.DragAbilityToSlot(abSlot.slotId, spellDragged.spellId, true);
            Debug.Log("Swapping to actionbar");
            AudioHandler.instance.Play2DSound(14);
        }
        LUI_DragHandler.instance.ResetDrag();
    }
    private void DragSpellStart(object[] vars)
    {
        Debug.Log("StartDrag");
        LUIRect rectDragged = (LUIRect)vars[0];
        LUI_DragHandler.instance.StartDrag(rectDragged);
    }
    public void HoverSkill(object[] vars)
    {
        // The tooltip is switched to inventory mode before the ability id and icon are passed on.
        UI_AbilityTooltips.instance.customMode = UI_AbilityTooltips.TooltipMode.inventory;
        UI_AbilityTooltips.instance.AbilityToolTip(vars);
    }

    public void HoverSkillEnd(object[] vars)
    {
        currentSpellInfoSpellId = 0;
        // The spell info panel is only touched while the tab is active.
        if(active) { container_spellInfo.SetActive(false); }

    }

    public void HoverIngredient(object[] vars)
    {
        // A null name becomes an empty string, and the hover text is passed an offset of (0, -30).
        UI_SimpleMouseHover.instance.Activate(new object[] { (string)vars[0] ?? "", new Vector2(0, -30) });
    }

    public void HoverIngredientEnd(object[] vars)
    {
        UI_SimpleMouseHover.instance.Deactivate(null);
    }

    /// <summary>
    /// SetupUI rebuilds uISpells, so this loop sees the spells it added. While the panel is
    /// inactive, SetupUI returns early and the old list is kept.
    /// </summary>
    public void UpdateAvailableSpells()
    {
        SetupUI();
        // A spell is usable when the magic level reaches its levelRequired. At level 10, a
        // level-10 spell is enabled at full alpha, while a level-11 spell is drawn at 0.1 alpha
        // and disabled.
        int magicLevel = Player.instance.levels.GetSkill(SkillsHandler.SkillType.magic).GetLevel();
        foreach (UISpell sp in uISpells)
        {
            if (magicLevel >= AbilityHandler.instance.GetAbility(sp.spellId).levelRequired)
            {
                sp.icon.SetImageColor(new Color(1, 1, 1, 1));
                sp.enabled = true;
            }
            else
            {
                sp.icon.SetImageColor(new Color(1, 1, 1, 0.1f));
                sp.enabled = false;
            }
        }
    }

    public void SetActiveSpell(int id)
    {
        // Id 0 clears all three highlights: the tab's, which may not have been created yet, the
        // action bar's and the HUD special marker.
        if(id == 0)
        {
            if(image_selectedSpell != null)
            {
                image_selectedSpell.SetActive(false);
            }
            UI_ActionBar.instance.image_selectedSpell.SetActive(false);
            UI_HUD.instance.image_specSelected.SetActive(false);
            return;
        }
        // The HUD marker is only switched on here. The id 0 branch above turns it off.
        if (AbilityHandler.instance.GetAbility(id).specialPowerRequirement > 0)
        {
            UI_HUD.instance.image_specSelected.SetActive(true);
        }
        // Each ability slot holding this id moves the action bar highlight onto it and becomes
        // selectedSlot, so with duplicates the last matching slot wins.
        foreach (var slot in UI_ActionBar.instance.slots)
        {
            if (slot.slotType == UI_ActionBar.SlotType.ability)
            {
                if (slot.itemId == id)
                {
                    UI_ActionBar.instance.image_selectedSpell.SetActive(true);
                    UI_ActionBar.instance.image_selectedSpell.SetPosition(slot.containerImage.GetPosition());
                    UI_ActionBar.instance.selectedSlot = slot;
                }
            }
        }
        // The tab highlight moves only while the tab is active.
        if (active)
        {
            foreach (UISpell sp in uISpells)
            {
                if (sp.spellId == id)
                {
                    image_selectedSpell.SetActive(true);
                    image_selectedSpell.SetPosition(sp.button.GetPosition());
                }
            }
        }
    }

    /// <summary>
    /// Goes through SelectSpell, so the drag check and the level check apply just as for a click.
    /// </summary>
    public void SelectSpellById(int id)
    {
        foreach (UISpell sp in uISpells)
        {
            if (sp.spellId == id)
            {
                SelectSpell(new object[] { sp });
            }
        }
    }
    private void SelectSpell(object[] vars)
    {
        // Clicks are ignored during a drag, so releasing a dragged icon does not also select its
        // spell.
        if (LUI_DragHandler.instance.IsDragging()) { return; }
        UISpell spell = (UISpell)vars[0];

        AbilityHandler.Ability ability = spell.spell;

        if (spell.enabled)
        {
            // An enabled spell is handed to the player's attack code, and a locked one only shows
            // the required magic level.
            Player.instance.attacks.SelectAbility(ability.abilityId);
            return;
        }
        UI_Notifications.instance.ShowDefaultNotification("Level " + spell.spell.levelRequired + " magic required!", -1);
    }
    public void Deactivate()
    {
        active = false;
        if (container != null) { container.SetActive(active); }
        // HoverSkillEnd runs after active is false, so it resets the id without touching the spell
        // info panel.
        HoverSkillEnd(null);
    }
    public void Toggle()
    {
        active = !active;
        // The flag is flipped first, so SetupUI, which returns early while inactive, rebuilds the
        // grid before the container is shown.
        if(active) { UpdateAvailableSpells(); } 
        else { HoverSkillEnd(null); }
        container.SetActive(active);
    }
}
