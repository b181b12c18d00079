/*
 * Shows the player's unlocked abilities of one book type as a grid of icon buttons inside a tab
 * container. It keeps that grid in step with the player's cooldowns, usability and current
 * selection. Toggle rebuilds the grid through DrawUI, which clears uISpells and the row/column
 * cursor before AddSpell places each ability. The two timers started in Start then work over that
 * list, but only while active is true. Clicking an icon selects or unselects the ability on
 * Player.instance.attacks, dropping it on an action bar slot assigns it there, and SetActiveSpell
 * moves the selection highlights on this grid and on the action bar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using static AbilityHandler;
using static NPCHandler;

public class UI_Spellbook : MonoBehaviour
{

    /// <summary>
    /// Set in Awake, so the last spellbook to wake is the one other UI code reaches through this
    /// field.
    /// </summary>
    public static UI_Spellbook instance;
    public LUI.LUIRect container;

    /// <summary>
    /// Rebuilt by DrawUI on each opening, with one entry per listed ability. The pollers,
    /// SetActiveSpell and SelectSpellById find entries by spellId.
    /// </summary>
    public List<UISpell> uISpells = new List<UISpell>();

    /// <summary>
    /// Holds the widgets made for one ability. AddSpell fills every field, and enabled mirrors the
    /// result of the last UpdateAvailableSpells.
    /// </summary>
    [Serializable]
    public class UISpell
    {
        public int spellId;
        public LUI.LUI_Button button;
        public LUI.LUI_Image icon;
        public AbilityHandler.Ability ability;
        public bool enabled;

        internal LUI.LUI_Text text_cooldown;
        internal LUI.LUI_Image cooldownOverlay;
    }


    /// <summary>
    /// Both timer bodies and the grid highlight in SetActiveSpell check this flag. Toggle and
    /// Deactivate flip it, and SelectSpellById forces it on for the length of its call.
    /// </summary>
    public bool active = false;

    /// <summary>
    /// Created last in DrawUI and hidden until SetActiveSpell finds the matching entry.
    /// </summary>
    LUI.LUI_Image image_selectedSpell;

    public LUI.LUI_ScrollView scrollview;

    public AbilityHandler.SpellBookType spellBookType;

    private void Awake()
    {
        instance = this;
    }
    void Start()
    {
        // Both timers start at once and fire every quarter second for the component's lifetime.
        // Each body returns straight away unless the panel is open, so a closed book costs only
        // that check.
        InvokeRepeating("UpdateCooldowns", 0, 0.25f);
        InvokeRepeating("RefreshAvailableSpells", 0, 0.25f);

    }
    void RefreshAvailableSpells()
    {
        if (active)
        {
            UpdateAvailableSpells();
        }
    }
    void UpdateCooldowns()
    {
        if (active)
        {
            foreach (UISpell spell in uISpells)
            {
                // Entries with id 0 never show a cooldown.
                if (spell.spellId != 0)
                {
                    bool onCooldown = false;
                    foreach (var cooldown in Player.instance.attacks.abilityCooldowns)
                    {
                        if (cooldown != null)
                        {
                            if (cooldown.abilityId == spell.spellId)
                            {
                                onCooldown = true;
                                // The remaining time is truncated and then raised by one, so 2.3 s
                                // shows "3" and 0.4 s shows "1". The scan does not stop at a
                                // match, so if several cooldown entries share the id, the last
                                // one's text stays.
                                spell.text_cooldown.SetText((1 + (int)cooldown.cooldown) + "");
                            }
                        }
                    }
                    // With no matching cooldown, both the overlay and the text are cleared.
                    if (!onCooldown)
                    {
                        spell.cooldownOverlay.SetActive(false);
                        spell.text_cooldown.SetText("");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Grid cursor for the next icon. AddSpell advances it and DrawUI resets it, so after drawing
    /// it points one cell past the last icon.
    /// </summary>
    int column = 0;
    int row = 0;

    public void DrawUI()
    {
        // The list and cursor are reset first, so a redraw starts at the top-left and keeps no
        // entries for widgets that are about to be destroyed.
        uISpells.Clear();
        row = 0;
        column = 0;

        if (container != null)
        {
            // Destroying the old container removes every widget of the previous drawing. A fresh
            // container is then made under the bottom-right tab background.
            container.Destroy();
        }


        container = LUI.LUI_Core.instance.AddEmptyContainer("UI/Spellbook", UI_BottomRightTabs.instance.image_tabBackground.GetParentTransform());

        if (spellBookType == SpellBookType.spells)
        {
            // Only the spells book gets this small top-right "Read more" button, which calls
            // UI_Book.instance.OpenBook with the argument 6.
            LUI.LUI_Button button = LUI.LUI_Core.instance.AddButton("Common/invisible", "", LUI.Position.topRight, LUI.Position.topRight, new UnityEngine.Vector2(-5, -11), new UnityEngine.Vector2(20, 20), UI_Book.instance.OpenBook, new object[] { 6 }, container);
            button.AddMouseHoverText("Read more");

            LUI.LUI_Image image = LUI.LUI_Core.instance.AddImage("Common/Book", LUI.Position.center, LUI.Position.center, Vector2.zero, new Vector2(20, 20), button);

            // The book picture takes no raycasts, so clicks pass through to the button beneath it.
            image.RaycastImage(false);
            image.SetImageAlpha(0.5f);


        }
        scrollview = LUI.LUI_Core.instance.AddScrollView(null, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(0, -45), new Vector2(250, 370), container);

        // Book types other than spells and abilities get an empty title.
        string title = "";
        if (spellBookType == SpellBookType.spells)
        {
            title = "Spellbook";
        }
        else if (spellBookType == SpellBookType.abilities)
        {
            title = "Abilities";
        }

        UI_BottomRightTabs.instance.AddTitle(title + "", container);


        foreach (AbilityHandler.Ability ab in AbilityHandler.instance.abilities)
        {
            if (spellBookType == ab.spellBookType)
            {
                // An ability is listed when its type matches this book and it is either unlocked
                // by default or its id is in the player's learned list. Icons follow the order of
                // AbilityHandler.instance.abilities.
                if (ab.unlockedByDefault || Player.instance.attacks.learnedAbilities.Contains(ab.abilityId))
                {
                    AddSpell(ab);
                }

            }
        }

        // Content height is 62 px per started row, with a minimum of 371. With 10 icons the cursor
        // ends on row 2, giving 186, so 371 is used; with 24 icons it ends on row 6, giving 434.
        scrollview.SetContentHeight(Mathf.Max(371, (row + 1) * 62));

        // Added after the buttons so it is a later child of the content. SetActiveSpell replaces
        // this starting position.
        image_selectedSpell = LUI.LUI_Core.instance.AddImage(113, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(6 + column * 62, -54 - row * 62), new Vector2(50, 50), scrollview.GetContentTransform());
        image_selectedSpell.SetActive(false);
    }
    /// <summary>
    /// Places one ability at the cursor, with columns 58 px apart, rows 62 px apart and four icons
    /// per row. For example, the sixth ability sits at column 1, row 1, which is position (64,
    /// -62).
    /// </summary>
    void AddSpell(AbilityHandler.Ability ability)
    {
        int spellId = ability.abilityId;

        UISpell uISpell = new UISpell();
        uISpell.ability = ability;
        Vector2 position = new Vector2(6 + column * 58, -row * 62);
        uISpell.spellId = spellId;
        // The button and the icon's click-up both call SelectSpell with this same entry.
        uISpell.button = LUI.LUI_Core.instance.AddButton(110, "", 12, LUI.Position.topLeft, LUI.Position.topLeft, position, new Vector2(50, 50), SelectSpell, new object[] { uISpell }, scrollview.GetContentTransform());
        uISpells.Add(uISpell);

        // The sprite path is "Abilities/" followed by the id. The icon, the overlay and the text
        // are added to the button in that order, so each later one is drawn above the earlier
        // ones.
        uISpell.icon = LUI.LUI_Core.instance.AddImage("Abilities/" + spellId, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(4, -4), new Vector2(42, 42), uISpell.button.GetParentTransform());
        
        // The drag callbacks receive the icon and the entry. DragSpellStart uses only the icon,
        // while DragSpellEnd reads both.
        uISpell.icon.AddDrag(DragSpellStart, DragSpellEnd, new object[] { uISpell.icon, uISpell });
        uISpell.cooldownOverlay = LUI.LUI_Core.instance.AddImage("Common/simpleblack", LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(4, -4), new Vector2(42, 42), uISpell.button.GetParentTransform());
        uISpell.cooldownOverlay.SetActive(false);
        // The overlay starts hidden, at 75% opacity.
        uISpell.cooldownOverlay.SetImageAlpha(0.75f);
        uISpell.text_cooldown = LUI.LUI_Core.AddText(20, TextAnchor.MiddleCenter, LUI.Position.center, LUI.Position.center, Vector2.zero, new Vector2(50, 50), uISpell.button.GetParentTransform(), "");

        uISpell.icon.AddMouseHover(AbilityToolTip, new object[] { ability.abilityId, uISpell.icon }, UI_AbilityTooltips.instance.Deactivate);
        uISpell.icon.AddClickUp(SelectSpell, new object[] { uISpell });

        column++;
        // Wrapping after column 3 gives four icons per row.
        if (column > 3)
        {
            column = 0;
            row++;
        }

    }

    /// <summary>
    /// Sets the shared tooltip's custom mode to inventory, then forwards the ability id and icon
    /// unchanged.
    /// </summary>
    void AbilityToolTip(object[] vars)
    {
        UI_AbilityTooltips.instance.customMode = UI_AbilityTooltips.TooltipMode.inventory;
        UI_AbilityTooltips.instance.AbilityToolTip(vars);
    }

    void DragSpellEnd(object[] vars)
    {
        Debug.Log("endDrag");
        LUI.LUIRect rect = (LUI.LUIRect)vars[0];
        UISpell spell = (UISpell)vars[1];

        // EndDrag returns the object under the drop or null. Only an object carrying
        // UI_ActionBarSlot gets the ability, which goes into that slot's id and plays a sound.
        GameObject go = LUI.LUI_DragHandler.instance.EndDrag();
        UI_ActionBarSlot slot = null;
        if (go != null)
        {
            slot = go.gameObject.GetComponent<UI_ActionBarSlot>();
        }
        if (go != null && slot != null)
        {
            UI_ActionBar.instance.DragAbilityToSlot(slot.slotId, spell.spellId, true);
            Debug.Log("Swapping to actionbar");
            AudioHandler.instance.Play2DSound(14);
        }
        // Drag state is reset whether or not the drop landed on a slot.
        LUI.LUI_DragHandler.instance.ResetDrag();
    }
    void DragSpellStart(object[] vars)
    {
        Debug.Log("StartDrag");
        LUI.LUI_DragHandler.instance.StartDrag((LUI.LUIRect)vars[0]);
        // Any open ability tooltip is hidden as soon as a drag starts.
        UI_AbilityTooltips.instance.Deactivate();
    }

    /// <summary>
    /// Shows vars[0] as simple hover text, 30 px below the cursor.
    /// </summary>
    public void HoverIngredient(object[] vars)
    {

        string selecteditemname = (string)vars[0];
        UI_SimpleMouseHover.instance.Activate(new object[] { selecteditemname, new Vector2(0, -30) });
    }
    public void HoverIngredientEnd(object[] vars)
    {
        UI_SimpleMouseHover.instance.Deactivate(null);
    }

    /// <summary>
    /// An entry counts as usable only when both CanUseAbility and CanSelectAbility pass. Usable
    /// icons are fully opaque with enabled true, and the rest fade to 10% opacity with enabled
    /// false. Every call repaints all entries.
    /// </summary>
    public void UpdateAvailableSpells()
    {

        foreach (UISpell slot in uISpells)
        {
            bool buyable = true;

            if (Player.instance.attacks.CanUseAbility(slot.ability.abilityId) && Player.instance.attacks.CanSelectAbility(slot.ability.abilityId))
            {
                buyable = true;

            }
            else
            {
                buyable = false;
            }
            if (buyable)
            {
                slot.icon.SetImageColor(new Color(1, 1, 1, 1));
                slot.enabled = true;
            }
            else
            {
                slot.icon.SetImageColor(new Color(1, 1, 1, 0.1f));
                slot.enabled = false;
            }
        }
    }
    /// <summary>
    /// An id of 0 hides the grid, action bar and special highlights and returns. Any other id moves
    /// the highlights to wherever the ability appears.
    /// </summary>
    public void SetActiveSpell(int id)
    {
        if (id == 0)
        {
            if (image_selectedSpell != null)
            {
                image_selectedSpell.SetActive(false);
            }

            UI_ActionBar.instance.image_selectedSpell.SetActive(false);
            UI_HUD.instance.image_specSelected.SetActive(false);
            return;
        }
        // The special highlight is shown for abilities with a positive specialPowerRequirement. In
        // this method it is hidden only on the id 0 path.
        if (AbilityHandler.instance.GetAbility(id).specialPowerRequirement > 0)
        {
            UI_HUD.instance.image_specSelected.SetActive(true);
        }

        // Each action bar ability slot holding the id moves the bar highlight and becomes
        // selectedSlot, so the last match wins. When no slot matches, the bar highlight stays
        // where it was.
        foreach (UI_ActionBar.Slot slot in UI_ActionBar.instance.slots)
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

        // The grid highlight is only touched while the panel is open, because image_selectedSpell
        // belongs to the current drawing.
        if (active)
        {
            foreach (UISpell slot in uISpells)
            {
                if (slot.spellId == id)
                {
                    image_selectedSpell.SetActive(true);
                    image_selectedSpell.SetPosition(slot.button.GetPosition());
                }
            }
        }
    }

    /// <summary>
    /// Briefly marks the panel as active so the usability flags refresh and the selection can run,
    /// then restores its previous state. The panel's visibility is not changed.
    /// </summary>
    public void SelectSpellById(int id)
    {
        bool wasActive = active;
        active = true;
        // Refreshes the usability flags before selecting, even though this panel may be closed.
        UpdateAvailableSpells();

        foreach (UISpell slot in uISpells)
        {
            if (slot.spellId == id)
            {
                // Goes through the same path as a click, so passing the already selected id
                // switches the player back to the default ability.
                SelectSpell(new object[] { slot });
            }
        }
        // The previous flag is restored even when no entry matched.
        active = wasActive;
    }

    /// <summary>
    /// Clicks are ignored while a drag is in progress, so releasing a dragged icon does not also
    /// select it. Choosing the ability that is already selected resets the player to the default
    /// ability; any other choice selects it.
    /// </summary>
    void SelectSpell(object[] vars)
    {
        if (!LUI.LUI_DragHandler.instance.IsDragging())
        {
            UISpell slot = (UISpell)vars[0];

            AbilityHandler.Ability spell = slot.ability;
            if (Player.instance.attacks.selectedAbility.abilityId == spell.abilityId)
            {
                Player.instance.attacks.SetDefaultAbility();
            }
            else
            {
                Player.instance.attacks.SelectAbility(spell.abilityId);
            }
        }
    }

    /// <summary>
    /// Only hides the container. The widgets stay until the next opening redraws them.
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
    /// Opening rebuilds the grid, then refreshes usability, then places the highlight for the
    /// current ability. SetActiveSpell needs the new entries and highlight image from DrawUI, which
    /// is why this order matters. Closing only hides the container.
    /// </summary>
    public void Toggle()
    {
        active = !active;
        if (active)
        {
            DrawUI();
            UpdateAvailableSpells();
            SetActiveSpell(Player.instance.attacks.selectedAbility.abilityId);
        }

        container.SetActive(active);
    }
}
