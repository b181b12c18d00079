/*
 * Builds and runs a 40-slot action bar with up to four rows of ten. Each slot holds either an
 * inventory item id or an ability id. It also builds a ten-slot controller radial menu that
 * mirrors bar slots 0 to 9. SetupUI must run before most other members, since it creates every
 * slot, the radial and the row graphics. Mouse clicks and radial confirmations both end in
 * ClickSlot, which toggles abilities or forwards to the inventory. UpdateCooldowns runs on a 0.25
 * second repeat, while Update drives the radial and the highlight fades each frame.
 */
using System.Collections.Generic;
using System.Linq;
using Photon.Pun;
using LUI;
using UnityEngine;
using UnityEngine.UI;

public class UI_ActionBar : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it points at the most recently awoken bar.
    /// </summary>
    public static UI_ActionBar instance;
    /// <summary>
    /// Seconds after the radial closes during which ControllerRadialMovementBlocked reports true,
    /// because the radial is steered with the movement axes.
    /// </summary>
    private const float ControllerRadialMovementBlockDuration = 0.5f;
    /// <summary>
    /// Matched to slots 0 to 19 by array index; slots 20 and up have no keybind lookup or label.
    /// </summary>
    private static readonly string[] HotbarInputNames = new string[]
    {
        "Action bar slot 1", "Action bar slot 2", "Action bar slot 3", "Action bar slot 4", "Action bar slot 5",
        "Action bar slot 6", "Action bar slot 7", "Action bar slot 8", "Action bar slot 9", "Action bar slot 10",
        "Action bar slot 11", "Action bar slot 12", "Action bar slot 13", "Action bar slot 14",
        "Action bar slot 15", "Action bar slot 16", "Action bar slot 17", "Action bar slot 18",
        "Action bar slot 19", "Action bar slot 20"
    };

    LUIRect container;
    LUIRect controllerRadialContainer;
    LUI_Image controllerRadialCenter;
    LUI_Image controllerRadialCursor;
    /// <summary>
    /// Time.time deadline set by CloseControllerRadial and compared in
    /// ControllerRadialMovementBlocked.
    /// </summary>
    float controllerRadialMovementBlockedUntil;
    /// <summary>
    /// Index of the highlighted radial slot, or -1 when the stick is inside the dead zone or the
    /// radial is closed.
    /// </summary>
    int controllerRadialSelectedSlot = -1;
    /// <summary>
    /// Time.frameCount of the frame in which the radial confirmed or cancelled, so
    /// ControllerRadialInputActive still reports true on that frame after the radial has closed.
    /// </summary>
    int controllerRadialInputConsumedFrame = -1;
    bool controllerRadialOpen;
    readonly List<ControllerRadialSlot> controllerRadialSlots = new List<ControllerRadialSlot>();

    public LUI_Image image_selectedSpell;

    public LUI_Image extrabarTop;
    /// <summary>
    /// Visible row count; UpdateRows clamps it to 1..4 and shows only slots whose id is below rows
    /// * 10.
    /// </summary>
    public int rows;

    public List<LUI_Image> extraBars = new List<LUI_Image>();

    public List<Slot> slots = new List<Slot>();

    public List<HighlightedSlotIcon> highlightedSlotIcons = new List<HighlightedSlotIcon>();

    /// <summary>
    /// A stick shorter than this leaves no radial slot selected; it is compared squared in
    /// UpdateControllerRadialSelection.
    /// </summary>
    public float controllerRadialDeadZone = 0.35f;
    /// <summary>
    /// Distance of each radial slot from the centre; the cursor sits at half this distance.
    /// </summary>
    public float controllerRadialRadius = 145f;

    /// <summary>
    /// CycleVisibleRows remaps this so it follows its contents to their new slot.
    /// </summary>
    internal Slot selectedSlot;

    /// <summary>
    /// itemId 0 marks an empty slot; otherwise it is an item id or an ability id, as slotType says.
    /// text_keybind exists only for slot ids below 20 and stays null above that.
    /// </summary>
    public class Slot
    {
        public int slotId;
        public LUI_Image containerImage;
        public LUI_Image image;
        public int itemId;
        public SlotType slotType;
        internal LUI_Image cooldownOverlay;
        internal LUI_Text text_cooldown;
        internal LUI_Text text_keybind;
    }

    /// <summary>
    /// Radial twin of the bar slot with the same slotId. displayedItemId and displayedSlotType
    /// record what the icon shows, so RefreshControllerRadial reloads the icon only when these
    /// change.
    /// </summary>
    class ControllerRadialSlot
    {
        public int slotId;
        public LUI_Image background;
        public LUI_Image icon;
        public LUI_Image selectedFrame;
        public LUI_Image cooldownOverlay;
        public LUI_Text cooldownText;
        public LUI_Text keyText;
        public int displayedItemId;
        public SlotType displayedSlotType;
    }

    /// <summary>
    /// A click flash drawn over a slot; timer counts down seconds until UpdateHightlightedSlots
    /// destroys it.
    /// </summary>
    public class HighlightedSlotIcon
    {
        public LUI_Image icon;
        public float timer;
    }

    public enum SlotType
    {
        item,
        ability
    }

    /// <summary>
    /// Down wraps the top visible row to the bottom and shifts the others up; Up does the reverse
    /// (see CycleVisibleRows).
    /// </summary>
    public enum RowCycleDirection
    {
        Down,
        Up,
    }

    void Awake()
    {
        instance = this;
    }
    /// <summary>
    /// Creates all 40 slots whatever rows says; UpdateRows later hides those beyond the visible
    /// rows.
    /// </summary>
    public void SetupUI()
    {
        LUI_Core.instance.Setup();

        container = LUI_Core.instance.AddEmptyContainer("ActionBar");

        for (int i = 0; i < 40; i++)
        {
            AddSlot(i);
        }

        // Clearing each new slot starts it with no icon and no click or hover handlers.
        foreach (Slot s in slots)
        {
            object[] vars = new object[] {s.slotId};

            ClearSlot(vars);
        }

        // AddSlot gives the key labels default digits; this replaces them with the current
        // bindings.
        RefreshHotbarKeyTexts();
        SetupControllerRadial();

        // Starts hidden; CycleVisibleRows moves it to follow selectedSlot while it is shown.
        image_selectedSpell = LUI_Core.instance.AddImage(113, Position.bottomMiddle, Position.bottomMiddle, new Vector2(6, -54), new Vector2(50, 50), container.GetParentTransform());
        image_selectedSpell.SetActive(false);

        // Cooldown numbers and dimming are polled four times a second rather than every frame.
        InvokeRepeating("UpdateCooldowns", 0f, 0.25f);

        LUI_Core.instance.AddButton("ActionBar/Plus", "", Position.bottomMiddle, Position.bottomMiddle, new Vector2(-260, 25), new Vector2(20, 20), (x) => { AddRow(); }, container: container);
        LUI_Core.instance.AddButton("ActionBar/Minus", "", Position.bottomMiddle, Position.bottomMiddle, new Vector2(-260, 5), new Vector2(20, 20), (x) => { RemoveRow(); }, container: container);

        // Down shifts each row's contents up one row and wraps the top row to the bottom, which is
        // the upward cycle this hover text names.
        LUI_Core.instance.AddButton("ActionBar/Up", "", Position.bottomMiddle, Position.bottomMiddle, new Vector2(260, 25), new Vector2(20, 20), (x) => { CycleVisibleRows(RowCycleDirection.Down); }, container: container).AddMouseHoverText("Cycle rows up");

        LUI_Core.instance.AddButton("ActionBar/Down", "", Position.bottomMiddle, Position.bottomMiddle, new Vector2(260, 5), new Vector2(20, 20), (x) => { CycleVisibleRows(RowCycleDirection.Up); }, container: container).AddMouseHoverText("Cycle rows down");

        // UpdateRows repositions this so it sits above the highest visible row.
        extrabarTop = LUI_Core.instance.AddImage("UIGraphics/ActionBarTop", Position.bottomMiddle, Position.bottomMiddle, new Vector2(0, 105), new Vector2(506, 506), container);
    }

    public void AddRow()
    {
        // Left unbounded here; UpdateRows clamps it back to 4.
        rows++;

        UpdateRows();
    }

    public void RemoveRow()
    {
        // Going below 1 is undone by UpdateRows, which clamps rows to at least 1.
        rows--;

        UpdateRows();
    }

    void UpdateCooldowns()
    {
        foreach (Slot s in slots)
        {
            if (s.slotType == SlotType.ability && s.itemId != 0)
            {
                bool foundCooldown = false;

                foreach (AbilityHandler.AbilityCooldown cooldown in Player.instance.attacks.abilityCooldowns)
                {
                    if(cooldown != null && cooldown.abilityId == s.itemId)
                    {
                        foundCooldown = true;

                        // Truncates, then adds one: 2.4 seconds shows 3, 0.3 shows 1, and 2.0
                        // shows 3.
                        s.text_cooldown.SetText((1 + (int)cooldown.cooldown).ToString());
                    }
                }

                // No matching cooldown entry means the ability is ready, so the overlay and number
                // are cleared.
                if (!foundCooldown)
                {
                    s.cooldownOverlay.SetActive(false);
                    s.text_cooldown.SetText("");
                }
            }
            else
            {
                s.text_cooldown.SetText("");
            }

            // Abilities the player can't use right now are drawn at 10 percent alpha;
            // RefreshControllerRadial copies this alpha onto the radial.
            if (s.slotType == SlotType.ability && !Player.instance.attacks.CanUseAbility(s.itemId, false))
            {
                s.image.SetImageAlpha(0.1f);
            }
            else
            {
                s.image.SetImageAlpha(1f);
            }
        }
    }

    /// <summary>
    /// Lays slots out in rows of ten, with row 0 lowest. For example, index 23 is row 2, position
    /// 3, giving x = -250 + 150 + 25 = -75 and y = 5 + 100 = 105. Positions span x from -225 to 225
    /// in 50 px steps.
    /// </summary>
    void AddSlot(int index)
    {
        Slot newSlot = new Slot();

        float size = 50;

        int row = index / 10;
        int position = index % 10;

        newSlot.containerImage = LUI_Core.instance.AddImage(110, Position.bottomMiddle, Position.bottomMiddle, new Vector2(-5 * size + (position * size) + (size * 0.5f), 5 + (row * size)), new Vector2(size, size), container.GetParentTransform());
        // The icon is inset 4 px on each side inside the 50 px frame.
        newSlot.image = LUI_Core.instance.AddImage(null, Position.topLeft, Position.topLeft, new Vector2(4, -4), new Vector2(size - 8, size - 8), newSlot.containerImage.GetParentTransform());

        newSlot.containerImage.RaycastImage(true);
        // Stores the slot id on the slot's GameObject through UI_ActionBarSlot.
        newSlot.containerImage.spawnedObject.AddComponent<UI_ActionBarSlot>().slotId = index;
        newSlot.containerImage.AddDragToArea();

        newSlot.cooldownOverlay = LUI_Core.instance.AddImage("Common/simpleblack", Position.topLeft, Position.topLeft, new Vector2(4, -4), new Vector2(42, 42), newSlot.containerImage.GetParentTransform());
        newSlot.cooldownOverlay.SetActive(false);
        newSlot.cooldownOverlay.SetImageAlpha(0.75f);

        newSlot.text_cooldown = LUI_Core.AddText(20, TextAnchor.MiddleCenter, Position.center, Position.center, Vector2.zero, new Vector2(50, 50), newSlot.containerImage.GetParentTransform(), "");

        // Only the first 20 slots get a key label, matching the 20 entries of HotbarInputNames.
        if (index < 20) {
            LUI_Text keybindText = LUI_Core.AddText(14, TextAnchor.LowerRight, Position.bottomMiddle, Position.bottomMiddle, Vector2.zero, new Vector2(50, 50), newSlot.containerImage.GetParentTransform(), GetDefaultHotbarKeyText(index));
            keybindText.AddOutline();
            newSlot.text_keybind = keybindText;
        }

        newSlot.slotId = index;
        slots.Add(newSlot);
    }

    void Update()
    {
        UpdateControllerRadialInput();
        UpdateHightlightedSlots();
    }

    /// <summary>
    /// Removal waits for a second loop, because removing from a List inside its own foreach throws.
    /// </summary>
    void UpdateHightlightedSlots()
    {
        List<HighlightedSlotIcon> toDelete = new List<HighlightedSlotIcon>();
        foreach(HighlightedSlotIcon i in highlightedSlotIcons)
        {
            i.icon.LerpImageAlpha(0f);
            i.timer -= Time.deltaTime;

            if(i.timer <= 0f)
            {
                toDelete.Add(i);
                i.icon.Destroy();
            }
        }

        foreach(HighlightedSlotIcon d in toDelete)
        {
            highlightedSlotIcons.Remove(d);
        }
    }

    /// <summary>
    /// vars[0] must be a boxed int slot id. Adds a one-second highlight, then acts on the contents.
    /// For an ability it toggles: clicking the selected ability returns to the default, and any
    /// other ability gets selected. For an item it left-clicks the inventory slot holding that
    /// item.
    /// </summary>
    public void ClickSlot(params object[] vars)
    {
        int index = (int) vars[0];

        Slot slot = GetSlotByIndex(index);

        HighlightedSlotIcon h = new HighlightedSlotIcon();
        h.timer = 1f;
        h.icon = LUI_Core.instance.AddImage("ActionBar/SlotHightlight", Position.center, Position.center, Vector2.zero, new Vector2(50, 50), slot.containerImage);
        highlightedSlotIcons.Add(h);

        if (slot.slotType == SlotType.ability)
        {
            if(Player.instance.attacks.selectedAbility.abilityId == slot.itemId)
            {
                Player.instance.attacks.SetDefaultAbility();
            }
            else
            {
                Player.instance.attacks.SelectAbility(slot.itemId);
            }
        }
        else //is item
        {
            UI_Inventory.ItemSlot itemSlot = UI_Inventory.instance.FindSlotByItemId(slot.itemId);

            if (itemSlot != null)
            {
                object[] args = new object[] { itemSlot.slotId };

                UI_Inventory.instance.LeftClickSlot(args);
            }
            else
            {
                // When the item itself isn't held, this follows its swapItem link up to two steps
                // and clicks the first linked item found. Nothing happens if none of them is in
                // the inventory.
                if(ItemHandler.instance.GetItem(slot.itemId).swapItem != 0)
                {
                    itemSlot = UI_Inventory.instance.FindSlotByItemId(ItemHandler.instance.GetItem(slot.itemId).swapItem);

                    if (itemSlot != null)
                    {
                        object[] args = new object[] { itemSlot.slotId };

                        UI_Inventory.instance.LeftClickSlot(args);

                        return;
                    }

                    if (ItemHandler.instance.GetItem(ItemHandler.instance.GetItem(slot.itemId).swapItem).swapItem != 0)
                    {
                        itemSlot = UI_Inventory.instance.FindSlotByItemId(ItemHandler.instance.GetItem(ItemHandler.instance.GetItem(slot.itemId).swapItem).swapItem);

                        if (itemSlot != null)
                        {
                            object[] args = new object[] { itemSlot.slotId };

                            UI_Inventory.instance.LeftClickSlot(args);
                        }
                    }
                }
            }
        }
    }

    public void Activate()
    {
        container.SetActive(true);
    }

    public void Deactivate()
    {
        // Closing the radial first means hiding the bar never leaves the radial open or a
        // selection pending.
        CloseControllerRadial();
        container.SetActive(false);
    }

    /// <summary>
    /// Takes the id boxed in vars[0] so it can be registered directly as a right-click callback.
    /// slotType is left unchanged, so emptiness is read from itemId == 0.
    /// </summary>
    public void ClearSlot(object[] vars)
    {
        int index = (int)vars[0];

        Slot slot = GetSlotByIndex(index);

        slot.itemId = 0;
        slot.image.SetImage(null);
        slot.text_cooldown.SetText("");
        slot.cooldownOverlay.SetActive(false);

        slot.image.RemoveMouseHover();
        slot.image.RemoveMouseClick();
    }

    public Slot GetSlotByIndex(int i)
    {
        // Returns null for an unknown id such as -1, and throws if two slots share an id; AddSlot
        // assigns each id 0..39 once.
        return slots.SingleOrDefault(x => x.slotId == i);
    }

    /// <summary>
    /// Puts an item in the slot and wires its handlers: right-click clears it, left-click goes to
    /// ClickSlot, and hover shows the item tooltip. Any open tooltip is hidden at the end.
    /// </summary>
    public void DragItemToSlot(int slotId, int itemId)
    {
        Slot actionbarSlot = GetSlotByIndex(slotId);

        actionbarSlot.slotType = SlotType.item;
        actionbarSlot.itemId = itemId;
        actionbarSlot.image.SetImage(UI_Inventory.instance.GetItemIcon(itemId));
        actionbarSlot.image.AddRightClickDown(ClearSlot, new object[] { slotId });
        actionbarSlot.image.AddClickDown(ClickSlot, new object[] { slotId });
        actionbarSlot.image.AddMouseHover(UI_ItemTooltips.instance.ItemTooltip, new object[] { itemId, actionbarSlot.image }, UI_ItemTooltips.instance.Deactivate);

        UI_ItemTooltips.instance.Deactivate();
        UI_AbilityTooltips.instance.Deactivate();
    }

    /// <summary>
    /// With clearOtherSlots, any slot already holding this ability is cleared first, so this path
    /// never leaves the same ability in two slots. An abilityId of 0 leaves an ability slot with no
    /// icon.
    /// </summary>
    public void DragAbilityToSlot(int slotId, int abilityId, bool clearOtherSlots = true)
    {
        if (clearOtherSlots)
        {
            foreach(Slot s in slots)
            {
                if (s.slotType == SlotType.ability && s.itemId == abilityId)
                {
                    ClearSlot(new object[] { s.slotId });
                }
            }
        }

        Slot slot = GetSlotByIndex(slotId);

        slot.slotType = SlotType.ability;
        slot.itemId = abilityId;

        if (abilityId != 0)
        {
            // Ability icons load from the "Abilities/" path followed by the id.
            slot.image.SetImage("Abilities/" + abilityId.ToString());
        }
        else
        {
            slot.image.SetImage(null);
        }

        // Renames the GameObject so the scene hierarchy shows which slot holds which ability.
        slot.image.spawnedObject.gameObject.name = "ActionBarSlot " + slotId.ToString() + " Ability " + abilityId.ToString();
        slot.image.AddRightClickDown(ClearSlot, new object[] { slotId });
        slot.image.AddClickDown(ClickSlot, new object[] { slotId });
        slot.image.AddMouseHover(UI_AbilityTooltips.instance.AbilityToolTip, new object[] { abilityId, slot.image }, UI_AbilityTooltips.instance.Deactivate);

        UI_ItemTooltips.instance.Deactivate();
        UI_AbilityTooltips.instance.Deactivate();
    }

    /// <summary>
    /// Scans in id order, so the lowest empty id wins, even if its row is hidden by UpdateRows.
    /// Returns null when all 40 slots are filled.
    /// </summary>
    public Slot FindNextEmptySlot()
    {
        foreach(Slot slot in slots)
        {
            if(slot.itemId == 0)
            {
                return slot;
            }
        }

        return null;
    }

    /// <summary>
    /// Places a newly learned ability in the first empty slot unless some ability slot already
    /// holds it. If the bar is full, nothing is placed.
    /// </summary>
    internal void AddSpellOnLevelUp(AbilityHandler.Ability i)
    {
        bool foundDuplicateSlot = false;

        foreach (Slot s in slots)
        {
            if (s.slotType == SlotType.ability && s.itemId == i.abilityId)
            {
                foundDuplicateSlot = true;
            }
        }

        if (!foundDuplicateSlot)
        {
            Slot freeslot = FindNextEmptySlot();

            if (freeslot != null)
            {
                DragAbilityToSlot(freeslot.slotId, i.abilityId);
            }
        }
    }


    public void Load(int actionBarRows)
    {
        // The caller's value is clamped to 1..4 by UpdateRows.
        rows = actionBarRows;

        RefreshHotbarKeyTexts();
        UpdateRows();
    }

    public void RefreshHotbarKeyTexts()
    {
        if (slots == null)
        {
            return;
        }

        // Bounded by both the 20 input names and the slot count, so only existing slots are
        // touched.
        for (int i = 0; i < HotbarInputNames.Length && i < slots.Count; i++)
        {
            if (slots[i].text_keybind != null)
            {
                slots[i].text_keybind.SetText(GetHotbarKeyText(i));
            }
        }
    }

    /// <summary>
    /// Falls back to the default digit when KeyboardInputs is missing or has no entry with that
    /// name. An entry bound to KeyCode.None gives an empty label.
    /// </summary>
    string GetHotbarKeyText(int slotIndex)
    {
        if (KeyboardInputs.instance == null)
        {
            return GetDefaultHotbarKeyText(slotIndex);
        }

        KeyboardInputs.InputKey input = KeyboardInputs.instance.FindInputKey(HotbarInputNames[slotIndex]);

        if (input == null)
        {
            return GetDefaultHotbarKeyText(slotIndex);
        }

        if (input.keyCode == KeyCode.None)
        {
            return "";
        }

        return KeyboardInputs.GetKeyCodeName(input.keyCode);
    }

    /// <summary>
    /// Slots 0..8 give "1".."9", slot 9 gives "0", and every other slot gives an empty string; for
    /// example, slot 4 gives "5".
    /// </summary>
    string GetDefaultHotbarKeyText(int slotIndex)
    {
        if (slotIndex >= 0 && slotIndex <= 8)
        {
            return (slotIndex + 1).ToString();
        }

        if (slotIndex == 9)
        {
            return "0";
        }

        return "";
    }

    public bool ControllerRadialInputActive()
    {
        // Covers the frame of confirmation or cancel too, so a caller can tell that this frame's
        // button press belonged to the radial.
        return controllerRadialOpen || IsControllerRadialKeyHeld() || controllerRadialInputConsumedFrame == Time.frameCount;
    }

    public bool ControllerRadialMovementBlocked()
    {
        return Time.time < controllerRadialMovementBlockedUntil;
    }

    /// <summary>
    /// Places ten slots on a circle, going clockwise from the top, with slot i at 90 - 36i degrees.
    /// For example, slot 1 at 54 degrees sits near (85, 117), and slot 5 sits straight below at (0,
    /// -145). Radial slot i mirrors bar slot i.
    /// </summary>
    void SetupControllerRadial()
    {
        controllerRadialContainer = LUI_Core.instance.AddEmptyContainer("ActionBarControllerRadial", container);
        controllerRadialSlots.Clear();

        Vector2 center = Vector2.zero;
        LUI_Image radialBackground = LUI_Core.instance.AddImage("ActionBar/RadialBg", Position.center, Position.center, center, new Vector2(370, 370), controllerRadialContainer);
        radialBackground.SetImageAlpha(0.65f);

        controllerRadialCursor = LUI_Core.instance.AddImage("ActionBar/Cursor", Position.center, Position.center, center, new Vector2(36, 36), controllerRadialContainer);
        controllerRadialCursor.SetImageAlpha(0.85f);
        controllerRadialCursor.SetActive(false);

        for (int i = 0; i < 10; i++)
        {
            float angleDegrees = 90f - (i * 36f);
            Vector2 dir = new Vector2(Mathf.Cos(angleDegrees * Mathf.Deg2Rad), Mathf.Sin(angleDegrees * Mathf.Deg2Rad));
            Vector2 pos = center + (dir * controllerRadialRadius);
            ControllerRadialSlot radialSlot = new ControllerRadialSlot();
            radialSlot.slotId = i;

            radialSlot.background = LUI_Core.instance.AddImage(110, Position.center, Position.center, pos, new Vector2(60, 60), controllerRadialContainer);
            radialSlot.icon = LUI_Core.instance.AddImage(null, Position.center, Position.center, Vector2.zero, new Vector2(48, 48), radialSlot.background);
            radialSlot.selectedFrame = LUI_Core.instance.AddImage("ActionBar/SlotHightlight", Position.center, Position.center, Vector2.zero, new Vector2(60, 60), radialSlot.background);
            radialSlot.selectedFrame.SetActive(false);

            radialSlot.cooldownOverlay = LUI_Core.instance.AddImage("Common/simpleblack", Position.center, Position.center, Vector2.zero, new Vector2(48, 48), radialSlot.background);
            radialSlot.cooldownOverlay.SetImageAlpha(0.75f);
            radialSlot.cooldownOverlay.SetActive(false);

            radialSlot.cooldownText = LUI_Core.AddText(20, TextAnchor.MiddleCenter, Position.center, Position.center, Vector2.zero, new Vector2(60, 60), radialSlot.background, "");

            // Starts with default digits; RefreshControllerRadial replaces them with the current
            // bindings.
            radialSlot.keyText = LUI_Core.AddText(14, TextAnchor.LowerRight, Position.bottomMiddle, Position.bottomMiddle, Vector2.zero, new Vector2(60, 60), radialSlot.background, GetDefaultHotbarKeyText(i));
            radialSlot.keyText.AddOutline();

            controllerRadialSlots.Add(radialSlot);
        }

        // Stays hidden until OpenControllerRadial.
        controllerRadialContainer.SetActive(false);
    }

    void UpdateControllerRadialInput()
    {
        if (controllerRadialContainer == null)
        {
            return;
        }

        // Pressing the radial button opens it only when CanOpenControllerRadial allows it.
        if (IsControllerRadialKeyDown() && CanOpenControllerRadial())
        {
            OpenControllerRadial();
        }

        if (!controllerRadialOpen)
        {
            return;
        }

        RefreshControllerRadial();
        UpdateControllerRadialSelection();

        // Joystick button 1 cancels without selecting anything.
        if (Input.GetKeyDown(KeyCode.JoystickButton1))
        {
            controllerRadialInputConsumedFrame = Time.frameCount;
            CloseControllerRadial();
            return;
        }

        if (IsControllerRadialKeyUp())
        {
            // The selection is copied first, because CloseControllerRadial resets it to -1.
            int selectedSlot = controllerRadialSelectedSlot;
            controllerRadialInputConsumedFrame = Time.frameCount;

            CloseControllerRadial();
            SelectControllerRadialSlot(selectedSlot);
        }
    }

    void OpenControllerRadial()
    {
        // Repeated calls while open do nothing.
        if (controllerRadialOpen)
        {
            return;
        }

        controllerRadialOpen = true;
        // Refreshes before showing, so icons match the bar. The cursor stays hidden until the
        // stick leaves the dead zone.
        RefreshControllerRadial();
        SetControllerRadialSelectedSlot(-1);
        controllerRadialCursor.SetActive(false);
        controllerRadialContainer.SetActive(true);
        controllerRadialContainer.BringToFront();
    }

    /// <summary>
    /// Refuses while inputs are being rebound, while a dialogue or the dev console is active, or
    /// while a cinematic is playing.
    /// </summary>
    bool CanOpenControllerRadial()
    {
        if (KeyboardInputs.instance != null && KeyboardInputs.instance.changingInputs)
        {
            return false;
        }

        if (UI_Dialogue.instance != null && UI_Dialogue.instance.active)
        {
            return false;
        }

        if (UI_DevConsole.instance != null && UI_DevConsole.instance.active)
        {
            return false;
        }

        if (CinematicMaster3000.instance != null && CinematicMaster3000.instance.CinematicActive())
        {
            return false;
        }

        return true;
    }

    void CloseControllerRadial()
    {
        if (controllerRadialContainer == null)
        {
            return;
        }

        bool wasOpen = controllerRadialOpen;

        controllerRadialOpen = false;

        // The movement block is set only when the radial was open, so closing an already closed
        // radial, as Deactivate can, doesn't block movement.
        if (wasOpen)
        {
            controllerRadialMovementBlockedUntil = Time.time + ControllerRadialMovementBlockDuration;
        }

        SetControllerRadialSelectedSlot(-1);
        controllerRadialCursor.SetActive(false);
        controllerRadialContainer.SetActive(false);
    }

    /// <summary>
    /// Copies each bar slot's icon, alpha, overlay state, cooldown text and key label onto its
    /// radial twin. Icons are reloaded only when the cached id or type differs from the bar slot.
    /// </summary>
    void RefreshControllerRadial()
    {
        foreach (ControllerRadialSlot radialSlot in controllerRadialSlots)
        {
            Slot slot = GetSlotByIndex(radialSlot.slotId);
            bool hasItem = slot != null && slot.itemId != 0;

            if (!hasItem)
            {
                if (radialSlot.displayedItemId != 0)
                {
                    radialSlot.icon.SetImage(null);
                    radialSlot.displayedItemId = 0;
                }

                radialSlot.cooldownOverlay.SetActive(false);
                radialSlot.cooldownText.SetText("");
                radialSlot.keyText.SetText(GetHotbarKeyText(radialSlot.slotId));
                continue;
            }

            if (radialSlot.displayedItemId != slot.itemId || radialSlot.displayedSlotType != slot.slotType)
            {
                if (slot.slotType == SlotType.ability)
                {
                    radialSlot.icon.SetImage("Abilities/" + slot.itemId.ToString());
                }
                else
                {
                    radialSlot.icon.SetImage(UI_Inventory.instance.GetItemIcon(slot.itemId));
                }

                radialSlot.displayedItemId = slot.itemId;
                radialSlot.displayedSlotType = slot.slotType;
            }

            // Copying the bar icon's alpha makes unusable abilities look dimmed here too.
            radialSlot.icon.SetImageAlpha(slot.image.image.color.a);
            radialSlot.cooldownOverlay.SetActive(slot.cooldownOverlay.IsActive());
            radialSlot.cooldownText.SetText(slot.text_cooldown.GetText());
            radialSlot.keyText.SetText(GetHotbarKeyText(radialSlot.slotId));
        }
    }

    void UpdateControllerRadialSelection()
    {
        Vector2 stick = GetControllerRadialStick();

        // Compares squared lengths to avoid a square root; with the default 0.35 dead zone, a
        // squared length below 0.1225 clears the selection.
        if (stick.sqrMagnitude < (controllerRadialDeadZone * controllerRadialDeadZone))
        {
            SetControllerRadialSelectedSlot(-1);
            controllerRadialCursor.SetActive(false);
            return;
        }

        Vector2 dir = stick.normalized;
        Vector2 center = Vector2.zero;

        controllerRadialCursor.SetActive(true);
        // The cursor sits halfway out along the stick direction and points along it.
        controllerRadialCursor.SetPosition(center + dir * controllerRadialRadius * 0.5f);

        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        controllerRadialCursor.SetRotation(90f - angle);

        float angleStep = 360f / controllerRadialSlots.Count; //divided by the number of slots (the 10 here), so 36 degress
        float normalizedAngle = Mathf.Repeat(90f - angle + (angleStep * 0.5f), 360f); //90 - angle -> north should be 0 (angle is 90 at the top but we need to rotate the circle 90 degreesto get 90 back)
        // Adding half a step centres each sector on its slot. A stick at 54 degrees gives 90 - 54
        // + 18 = 54, and floor(54 / 36) = 1, the slot drawn at 54 degrees. Straight up gives 18,
        // which is slot 0.
        int selectedIndex = Mathf.FloorToInt(normalizedAngle / angleStep);
        // Keeps the index inside the slot list even at the wrap point.
        selectedIndex = Mathf.Clamp(selectedIndex, 0, controllerRadialSlots.Count - 1);

        SetControllerRadialSelectedSlot(selectedIndex);
    }

    /// <summary>
    /// Passing -1 turns every selection frame off, since no radial slot has that id.
    /// </summary>
    void SetControllerRadialSelectedSlot(int slotId)
    {
        controllerRadialSelectedSlot = slotId;

        foreach (ControllerRadialSlot radialSlot in controllerRadialSlots)
        {
            radialSlot.selectedFrame.SetActive(radialSlot.slotId == slotId);
        }
    }

    /// <summary>
    /// Ignores -1 and empty slots; otherwise it acts exactly like a click on the matching bar slot.
    /// </summary>
    void SelectControllerRadialSlot(int slotId)
    {
        Slot slot = GetSlotByIndex(slotId);

        if (slot == null || slot.itemId == 0)
        {
            return;
        }

        ClickSlot(new object[] { slotId });
    }

    Vector2 GetControllerRadialStick()
    {
        // The radial reads the movement axes, which is why movement is blocked briefly after it
        // closes.
        return new Vector2(Input.GetAxisRaw("Move Horizontal"), Input.GetAxisRaw("Move Vertical"));
    }

    bool IsControllerRadialKeyDown()
    {
        // Joystick button 2 opens the radial when pressed and confirms the selection when
        // released.
        return Input.GetKeyDown(KeyCode.JoystickButton2);
    }

    bool IsControllerRadialKeyHeld()
    {
        return Input.GetKey(KeyCode.JoystickButton2);
    }

    bool IsControllerRadialKeyUp()
    {
        return Input.GetKeyUp(KeyCode.JoystickButton2);
    }

    /// <summary>
    /// Clamps rows to 1..4 and shows slot ids below rows * 10, so 2 rows show ids 0..19. It also
    /// moves extrabarTop 50 px per row, matching the slot height: -145 for one row, up to 5 for
    /// four.
    /// </summary>
    public void UpdateRows()
    {
        if(rows < 1)
        {
            rows = 1;
        }

        if (rows > 4)
        {
            rows = 4;
        }

        int rowsToShow = rows * 10;

        foreach (Slot s in slots)
        {
            s.containerImage.SetActive(s.slotId < rowsToShow);
        }

        if (rows == 4)
        {
            extrabarTop.SetPosition(0, 5);
        }
        else if (rows == 3)
        {
            extrabarTop.SetPosition(0, -45);
        }
        else if (rows == 2)
        {
            extrabarTop.SetPosition(0, -95);
        }

        if (rows == 1)
        {
            extrabarTop.SetPosition(0, -145);
        }
    }

    /// <summary>
    /// Rotates the visible rows' contents by one row within each column. Down moves row r to row r
    /// + 1 and the top row to row 0. Up moves row 0 to the top and every other row down by one.
    /// With three rows, Down sends slot 23 to 3, slot 3 to 13 and slot 13 to 23. Nothing happens
    /// with one row.
    /// </summary>
    public void CycleVisibleRows(RowCycleDirection direction)
    {
        int rowCount = Mathf.Clamp(rows, 1, 4);
        const int slotsPerRow = 10;

        if (rowCount <= 1)
        {
            return;
        }

        int visibleSlotCount = rowCount * slotsPerRow;
        // Contents are copied out first, because the slots are rewritten in place below.
        SlotType[] slotTypes = new SlotType[visibleSlotCount];
        int[] itemIds = new int[visibleSlotCount];

        for (int i = 0; i < visibleSlotCount; i++)
        {
            Slot slot = GetSlotByIndex(i);
            slotTypes[i] = slot.slotType;
            itemIds[i] = slot.itemId;
        }

        SlotType[] newSlotTypes = new SlotType[visibleSlotCount];
        int[] newItemIds = new int[visibleSlotCount];
        // Maps each old index to its new one so selectedSlot can follow its contents; -1 means
        // unmapped.
        int[] oldIndexToNewIndex = Enumerable.Repeat(-1, visibleSlotCount).ToArray();

        for (int position = 0; position < slotsPerRow; position++)
        {
            if (direction == RowCycleDirection.Down)
            {
                int oldTopIndex = (rowCount - 1) * slotsPerRow + position;
                newSlotTypes[position] = slotTypes[oldTopIndex];
                newItemIds[position] = itemIds[oldTopIndex];
                oldIndexToNewIndex[oldTopIndex] = position;

                for (int row = 1; row < rowCount; row++)
                {
                    int oldIndex = (row - 1) * slotsPerRow + position;
                    int newIndex = row * slotsPerRow + position;
                    newSlotTypes[newIndex] = slotTypes[oldIndex];
                    newItemIds[newIndex] = itemIds[oldIndex];
                    oldIndexToNewIndex[oldIndex] = newIndex;
                }
            }
            else
            {
                int oldBottomIndex = position;
                int newBottomIndex = (rowCount - 1) * slotsPerRow + position;
                newSlotTypes[newBottomIndex] = slotTypes[oldBottomIndex];
                newItemIds[newBottomIndex] = itemIds[oldBottomIndex];
                oldIndexToNewIndex[oldBottomIndex] = newBottomIndex;

                for (int row = 0; row < rowCount - 1; row++)
                {
                    int oldIndex = (row + 1) * slotsPerRow + position;
                    int newIndex = row * slotsPerRow + position;
                    newSlotTypes[newIndex] = slotTypes[oldIndex];
                    newItemIds[newIndex] = itemIds[oldIndex];
                    oldIndexToNewIndex[oldIndex] = newIndex;
                }
            }
        }

        // Slots that become empty are cleared in a first pass, and filled slots are rewritten in a
        // second.
        for (int i = 0; i < visibleSlotCount; i++)
        {
            if (newItemIds[i] == 0)
            {
                ClearSlot(new object[] { i });
            }
        }

        for (int i = 0; i < visibleSlotCount; i++)
        {
            int itemId = newItemIds[i];

            if (itemId == 0)
            {
                continue;
            }

            if (newSlotTypes[i] == SlotType.item)
            {
                DragItemToSlot(i, itemId);
            }
            else
            {
                // Passes false so moving contents never clears another slot in the middle of the
                // rewrite.
                DragAbilityToSlot(i, itemId, false);
            }
        }

        if (selectedSlot != null)
        {
            int selectedOldIndex = selectedSlot.slotId;

            // Only a selection within the visible rows is remapped.
            if (selectedOldIndex >= 0 && selectedOldIndex < visibleSlotCount)
            {
                int selectedNewIndex = oldIndexToNewIndex[selectedOldIndex];

                if (selectedNewIndex >= 0)
                {
                    selectedSlot = GetSlotByIndex(selectedNewIndex);
                }
            }

            if (image_selectedSpell != null && image_selectedSpell.IsActive())
            {
                image_selectedSpell.SetPosition(selectedSlot.containerImage.GetPosition());
            }
        }

        // Updates cooldown text and dimming for the moved contents at once, instead of waiting for
        // the next repeating call.
        UpdateCooldowns();
    }
}
