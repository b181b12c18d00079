/*
 * Keeps the player's six equipment slots and moves items between them and the inventory. EquipItem
 * checks the inventory and CanEquipItem, then empties the target slot and any slot that a
 * two-handed weapon or a shield conflicts with, all through UnequipSlot. It then records the id,
 * adds the item's stats, loads the model through the CBEQLoader, refreshes the highlight and sends
 * the equipment update, with extra animation and object tracking for weapons and shields.
 * UnequipSlot reverses this: it returns the item to the inventory when there is room, removes its
 * stats and loads model 0 for that slot. Slots exist only after Start adds them, and LoadEquipment
 * re-equips a saved list with sounds muted.
 */
using HighlightPlus;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PlayerEquipment : MonoBehaviour {

    /// <summary>
    /// Creates one slot per item type, each starting with itemId 0, which the rest of the class
    /// treats as empty; GetSlot uses SingleOrDefault, so a second slot of the same type would make
    /// every lookup for that type throw.
    /// </summary>
    private void Start() {
        player = GetComponent<Player>();
        equipmentLoader = GetComponent<CBEQLoader>();
        equipmentSlots.Add(new EquipmentSlot() { slotType = ItemHandler.ItemType.armor });
        equipmentSlots.Add(new EquipmentSlot() { slotType = ItemHandler.ItemType.weapon });
        equipmentSlots.Add(new EquipmentSlot() { slotType = ItemHandler.ItemType.shield });
        equipmentSlots.Add(new EquipmentSlot() { slotType = ItemHandler.ItemType.head });
        equipmentSlots.Add(new EquipmentSlot() { slotType = ItemHandler.ItemType.trinket });
        equipmentSlots.Add(new EquipmentSlot() { slotType = ItemHandler.ItemType.bracelet });
    }

    /// <summary>
    /// Sums 30% of each slot item's price, truncated to int but never below 1 per slot; e.g. a
    /// price of 10 gives 3, and a price of 2 gives 0.6, which Mathf.Max raises to 1.
    /// </summary>
    public int CalculateValue() {
        int val = 0;

        foreach (EquipmentSlot slot in equipmentSlots) {
            val += (int)Mathf.Max(1, slot.GetItem().price * 0.3f);
        }

        return val;
    }

    /// <summary>
    /// Each call goes through UnequipSlot with inventory return, so any slot whose item finds no
    /// free inventory space stays equipped and an "Inventory full!" notification is shown.
    /// </summary>
    public void UnequipAll() {
        UnequipSlot(ItemHandler.ItemType.armor);
        UnequipSlot(ItemHandler.ItemType.weapon);
        UnequipSlot(ItemHandler.ItemType.shield);
        UnequipSlot(ItemHandler.ItemType.trinket);
        UnequipSlot(ItemHandler.ItemType.head);
        UnequipSlot(ItemHandler.ItemType.bracelet);
    }

    /// <summary>
    /// Returns null when no slot has this type.
    /// </summary>
    public EquipmentSlot GetSlot(ItemHandler.ItemType itemType) {
        return equipmentSlots.SingleOrDefault(x => x.slotType == itemType);
    }

    /// <summary>
    /// Refuses unknown ids, items whose skill level is not met, and swaps that would push two worn
    /// items into a full inventory. EquipItem removes the new item from the inventory first, which
    /// frees one space, so one more empty space is needed; e.g. with a sword and shield worn and no
    /// empty slots, a two-handed item is refused because both the sword and the shield would come
    /// off.
    /// </summary>
    public bool CanEquipItem(int itemId) {
        ItemHandler.Item item = ItemHandler.instance.GetItem(itemId);
        if (item == null) return false;

        // Items with skill none skip the level requirement entirely.
        if (item.skill != SkillsHandler.SkillType.none) {
            if (this.player.levels.GetSkill(item.skill).GetLevel() < item.level) {
                UI_Notifications.instance.ShowDefaultNotification("You don't have the level required to equip this item.");
                return false;
            }
        }

        if (item.twoHanded) {
            if (GetEquippedItem(ItemHandler.ItemType.weapon).typeId != 0 && GetEquippedItem(ItemHandler.ItemType.shield).typeId != 0) {
                if (UI_Inventory.instance.CountEmptySlots() == 0) {
                    UI_Chatbox.instance.AddChatMessage("You don't have enough inventory space to do that.");
                    return false;
                }
            }
        }

        // Mirrors the two-handed case: a new shield replaces the worn shield and, in EquipItem,
        // also removes a worn two-handed weapon, so again two items need inventory space.
        if (item.itemType == ItemHandler.ItemType.shield) {
            if (GetEquippedItem(ItemHandler.ItemType.weapon).typeId != 0 && GetEquippedItem(ItemHandler.ItemType.shield).typeId != 0) {
                if (GetEquippedItem(ItemHandler.ItemType.weapon).twoHanded) {
                    if (UI_Inventory.instance.CountEmptySlots() == 0) {
                        UI_Chatbox.instance.AddChatMessage("You don't have enough inventory space to do that.");
                        return false;
                    }
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Runs after the slot already holds the new id, so HasItemCategoryEquipped sees the new item.
    /// The bow and wand checks look at everything worn, so equipping any item while such a weapon
    /// is worn can trigger them. Each trait effect fires only while its cooldown variable reads 0
    /// and sets it to 15 when it fires.
    /// </summary>
    private void OnEquipItem(int itemId) {

        if (ItemHandler.instance.ItemHasCategory(itemId, ItemHandler.ItemCategory.shield)) {
            if (!Player.instance.attacks.learnedAbilities.Contains(30)) {
                Player.instance.attacks.LearnAbility(30); //bash
            }

            if (Traits.instance.HasTrait(237) && Variables.instance.GetVarIntValue("trait237cd") == 0) //tenacity trait shield buff
            {
                Variables.instance.SetVarInt("trait237cd", 15);
                //15 second cd
                int healValue = (int)Math.Max(1, player.stats.GetStatValue(StatsHandler.StatType.health) * 0.15f);
                player.AddHealth(healValue);
            }

            if (Traits.instance.HasTrait(238) && Variables.instance.GetVarIntValue("trait238cd") == 0) {
                if (!player.buffs.HasBuff(32)) {
                    Variables.instance.SetVarInt("trait238cd", 15);
                    //15 second cd
                    player.buffs.AddBuff(32, 15, 2f);
                }
            }
        }

        if (Traits.instance.HasTrait(249)) {
            if (HasItemCategoryEquipped(ItemHandler.ItemCategory.bow) || HasItemCategoryEquipped(ItemHandler.ItemCategory.crossbow)) {
                if (Variables.instance.GetVarIntValue("trait249cd") == 0 && !player.buffs.HasBuff(5)) {
                    Variables.instance.SetVarInt("trait249cd", 15);
                    player.buffs.AddBuff(5, 3, 2f);
                }
            }
        }

        if (Traits.instance.HasTrait(250)) {
            if (HasItemCategoryEquipped(ItemHandler.ItemCategory.wand) || HasItemCategoryEquipped(ItemHandler.ItemCategory.staff)) {
                if (Variables.instance.GetVarIntValue("trait250cd") == 0 && !player.buffs.HasBuff(5)) {
                    Variables.instance.SetVarInt("trait250cd", 15);
                    player.buffs.AddBuff(5, 3, 2f);
                }
            }
        }

        //mastercrafted silver sash -> acid splash 
        if (itemId == 894) {
            if (!Player.instance.attacks.learnedAbilities.Contains(134)) {
                Player.instance.attacks.LearnAbility(134);
            }
        }
    }

    /// <summary>
    /// Returns one entry per slot type in a fixed order that differs from the slot list order,
    /// holding whatever GetItem yields for empty slots.
    /// </summary>
    public List<ItemHandler.Item> GetAllEquippedItemsList() {
        var list = new List<ItemHandler.Item>();
        list.Add(this.GetEquippedItem(ItemHandler.ItemType.armor));
        list.Add(this.GetEquippedItem(ItemHandler.ItemType.bracelet));
        list.Add(this.GetEquippedItem(ItemHandler.ItemType.head));
        list.Add(this.GetEquippedItem(ItemHandler.ItemType.shield));
        list.Add(this.GetEquippedItem(ItemHandler.ItemType.trinket));
        list.Add(this.GetEquippedItem(ItemHandler.ItemType.weapon));
        return list;
    }

    public void EquipItem(int id) {
        EquipItem(id, false);
    }

    /// <summary>
    /// skipInventoryCheck lets LoadEquipment equip saved items that are not in the inventory and
    /// keeps the inventory untouched in that case.
    /// </summary>
    public void EquipItem(int itemId, bool skipInventoryCheck) {

        ItemHandler.Item item = ItemHandler.instance.GetItem(itemId);

        if (item != null) {
            //get slot for item type
            var slot = GetSlot(item.itemType);

            if (slot != null) {
                if ((UI_Inventory.instance.HasItem(itemId) || skipInventoryCheck) && CanEquipItem(item.typeId)) {
                    // Captured before any unequipping changes the animations, so the later
                    // comparison tells whether the player was idle before the swap.
                    var currentAnimation = player.animations.GetIdleAnimation();
                    if (!skipInventoryCheck)
                        UI_Inventory.instance.RemoveItem(itemId);

                    if (slot.itemId != 0) {
                        UnequipSlot(slot.slotType);
                    }

                    // A two-handed item also clears the shield slot, even when the new item goes
                    // into the weapon slot.
                    if (item.twoHanded) {
                        UnequipSlot(ItemHandler.ItemType.shield);
                    }

                    if (slot.slotType == ItemHandler.ItemType.shield) {
                        if (this.GetEquippedItem(ItemHandler.ItemType.weapon).twoHanded) {
                            this.UnequipSlot(ItemHandler.ItemType.weapon);
                        }
                    }

                    // Only continues when the unequips above actually emptied the slot;
                    // UnequipSlot leaves it filled when the inventory had no room.
                    if (slot.itemId == 0) {
                        slot.itemId = itemId;
                        AudioHandler.instance.Play2DSound(ItemHandler.instance.GetItemEquipSound(itemId));

                        UI_BottomRightTabs_Equipment.instance.ChangeEquips();
                        OnEquipItem(itemId);

                        player.stats.AddItemStats(item.stats);

                        GameObject equipmentObject;
                        // copyModel, when set, makes the item show another item's model instead of
                        // its own.
                        if (item.copyModel != 0) {
                            equipmentObject = this.equipmentLoader.Load(item.copyModel, item.itemType);
                        }
                        else {
                            equipmentObject = equipmentLoader.Load(item.typeId, item.itemType);
                        }
                        GetComponent<HighlightEffect>().Refresh();
                        RPCSender.instance.UpdateEquipment();

                        if (slot.slotType == ItemHandler.ItemType.weapon) {
                            currentWeaponObject = equipmentObject;

                            // The special-ability globe is shown only for weapons that have a
                            // special ability and is hidden otherwise.
                            if (item.specialAbility != 0) {
                                UI_HUD.instance.specGlobe.SetActive(true);
                            }
                            else {
                                UI_HUD.instance.specGlobe.SetActive(false);
                            }

                            // The equip animation plays only when the player was idle; the new
                            // mesh is hidden for the first 0.6 s of the 1.2 s animation before the
                            // reset to idle.
                            if (player.animations.easyAnimator.currentanimationId == currentAnimation) {
                                player.animations.PlayAnimation(539);
                                player.animations.ResetAnimationToIdle(1.2f, 539);
                                if (equipmentObject != null) {
                                    equipmentObject.gameObject.AddComponent<ShowMeshAfterDelay>().Hide(0.6f);
                                }
                            }
                            Player.instance.animations.UpdateAnimations();
                            player.attacks.ChangeWeapon();
                        }
                        else if (slot.slotType == ItemHandler.ItemType.shield) {
                            currentShieldObject = equipmentObject;

                            if (player.animations.easyAnimator.currentanimationId == player.animations.GetIdleAnimation()) {
                                player.animations.PlayAnimation(723);
                                player.animations.ResetAnimationToIdle(1.2f, 723);
                                if (equipmentObject != null) {
                                    equipmentObject.gameObject.AddComponent<ShowMeshAfterDelay>().Hide(0.6f);
                                }
                            }
                        }
                    }
                }
            }
            else {
                Debug.Log("Slot not found");
            }
        }
        else {
            Debug.Log("Trying to equip null item");
        }
    }

    /// <summary>
    /// Checks every slot and skips those whose GetItem returns null.
    /// </summary>
    internal bool HasItemCategoryEquipped(ItemHandler.ItemCategory c) {
        foreach (EquipmentSlot slot in equipmentSlots) {
            var item = slot.GetItem();
            if (item != null) {
                if (item.itemCategory.Contains(c)) return true;
            }
        }
        return false;
    }

    public void UnequipSlot(ItemHandler.ItemType slotType) {
        UnequipSlot(slotType, true);
    }

    /// <summary>
    /// With addItemToInventory false (used by RemoveItem) the item leaves the slot without going
    /// back into the inventory, so no free space is required. Items flagged unequipDestroy are
    /// never returned even when addItemToInventory is true.
    /// </summary>
    public void UnequipSlot(ItemHandler.ItemType slotType, bool addItemToInventory) {
        var slot = GetSlot(slotType);

        if (slot != null && slot.itemId != 0) {
            if (UI_Inventory.instance.CountEmptySlots() > 0 || addItemToInventory == false) {
                if (addItemToInventory == true && !slot.GetItem().unequipDestroy) {
                    // Item notifications are switched off only around this one AddItem call.
                    UI_Inventory.instance.disableItemNotifications = true;
                    UI_Inventory.instance.AddItem(slot.itemId, 1, true);
                    UI_Inventory.instance.disableItemNotifications = false;
                }
                // The item is looked up before the slot is cleared, because its stats and
                // special-ability flag are still needed after itemId becomes 0.
                ItemHandler.Item item = ItemHandler.instance.GetItem(slot.itemId);

                player.stats.RemoveItemStats(item.stats);
                slot.itemId = 0;

                UI_BottomRightTabs_Equipment.instance.ChangeEquips();
                Player.instance.animations.UpdateAnimations();

                if (item.specialAbility != 0) {
                    UI_HUD.instance.specGlobe.SetActive(false);
                }

                player.attacks.ChangeWeapon();
                AudioHandler.instance.Play2DSound(48);

                // Loading model id 0 for the slot type clears that slot's visual.
                equipmentLoader.Load(0, slotType);
                GetComponent<HighlightEffect>().Refresh();
            }
            else {
                UI_Notifications.instance.ShowDefaultNotification("Inventory full!");
                Debug.Log("No room in inventory to unequip");
            }


        }
    }

    public List<EquipmentSlot> equipmentSlots = new List<EquipmentSlot>();

    public Player player;
    public CBEQLoader equipmentLoader;

    public int defaultTorso;
    public int defaultLegs;
    public int defaultBoots;

    public GameObject currentWeaponObject;
    public GameObject currentShieldObject;
    public GameObject currentHeadObject;
    public GameObject currentOutfitObject;

    [Serializable]
    public class EquipmentSlot {
        public ItemHandler.ItemType slotType;
        public int itemId;

        public ItemHandler.Item GetItem() {
            return ItemHandler.instance.GetItem(itemId);
        }
    }

    /// <summary>
    /// A null customization returns early and leaves the loader's current colours and styles
    /// unchanged.
    /// </summary>
    public void LoadCharacterCustomization(SaveHandler.SavedCharacterCustomization scc) {
        if (scc == null)
            return;
        equipmentLoader.hairColor = scc.hairColor;
        equipmentLoader.skinColor = scc.skinColor;
        equipmentLoader.beardStyle = scc.beardStyle;
        equipmentLoader.hairStyle = scc.hairStyle;
        equipmentLoader.Load(scc.hairStyle, CBEQLoader.SlotType.Hair);
        equipmentLoader.Load(scc.beardStyle, CBEQLoader.SlotType.Beard);
    }

    /// <summary>
    /// Resets the head, hair and outfit models first so that models from an earlier state are
    /// replaced. Sounds are disabled so equipping each slot plays no sound. Items that fail
    /// CanEquipItem go to the inventory, or to the bank when the inventory cannot take them.
    /// </summary>
    public void LoadEquipment(List<EquipmentSlot> equipment) {

        equipmentLoader.Load(equipmentLoader.defaultHead, CBEQLoader.SlotType.Head);
        equipmentLoader.Load(equipmentLoader.hairStyle, CBEQLoader.SlotType.Hair);
        equipmentLoader.Load(equipmentLoader.defaultOutfit, CBEQLoader.SlotType.Outfit);

        AudioHandler.instance.DisableSounds();
        foreach (EquipmentSlot slot in equipment) {
            if (slot.itemId != 0) {
                if (CanEquipItem(slot.itemId)) {
                    //force equip with CanEquipItem check controlling instead of inventory bypass
                    EquipItem(slot.itemId, true);
                }
                else {
                    //if we can't equip it, put it where we're going it'll be safe
                    if (UI_Inventory.instance.CanAddItem(slot.itemId))
                        UI_Inventory.instance.AddItem(slot.itemId, 1, true);
                    else
                        UI_Bank.instance.AddItem(slot.itemId);
                }
            }
        }
        AudioHandler.instance.EnableSounds();

        // Set after all models are loaded so the player and camera use the loader's current
        // armature.
        player.unitModel = equipmentLoader.armature;
        CBCameraController.instance.target = player.unitModel.transform;
    }

    public float hideWeaponTimer;

    /// <summary>
    /// hideWeaponTimer counts down in seconds and reactivates the weapon and shield objects once,
    /// when it reaches zero or below.
    /// </summary>
    void Update() {
        if (hideWeaponTimer > 0) {
            hideWeaponTimer -= 1 * Time.deltaTime;
            if (hideWeaponTimer <= 0) {
                if (currentWeaponObject != null) {
                    currentWeaponObject.SetActive(true);
                }
                if (currentShieldObject != null) {
                    currentShieldObject.SetActive(true);
                }
            }
        }

        // The held model faces the interacted object first, otherwise the interacted NPC, and
        // otherwise resets to identity rotation.
        if (usingItemModel != null) {
            if (player.interact.interactingObject != null) {
                usingItemModel.transform.LookAt(player.interact.interactingObject.transform);
            }
            else if (player.interact.interactingNpc != null) {
                usingItemModel.transform.LookAt(player.interact.interactingNpc.transform);
            }
            else {
                usingItemModel.transform.rotation = Quaternion.identity;
            }
        }
    }

    /// <summary>
    /// Hides the weapon and shield objects at once; Update shows them again after the given time.
    /// </summary>
    public void HideWeapon(float time) {
        hideWeaponTimer = time;
        if (currentWeaponObject != null) {
            currentWeaponObject.SetActive(false);
        }
        if (currentShieldObject != null) {
            currentShieldObject.SetActive(false);
        }
    }

    public GameObject usingItemModel;

    /// <summary>
    /// Replaces any current held-item model with the ground model named after the item id under
    /// Resources. When that load returns null, Instantiate throws and the default model is used
    /// instead. Either model is attached to the main hand and destroyed after 0.75 s.
    /// </summary>
    public void ShowUsingItemModel(int usingItemId) {
        if (usingItemModel != null) {
            Destroy(usingItemModel);
        }

        try {
            var itemModel = Instantiate(Resources.Load("ItemGroundModels/" + usingItemId.ToString(), typeof(GameObject)), this.transform) as GameObject;
            itemModel.transform.SetParent(player.GetMainHandTransform());
            itemModel.transform.localPosition = Vector3.zero;
            this.usingItemModel = itemModel;
            Destroy(itemModel, 0.75f);
        }
        catch {
            var itemModel = Instantiate(Resources.Load("ItemGroundModels/0_Default", typeof(GameObject)), this.transform) as GameObject;
            itemModel.transform.SetParent(player.GetMainHandTransform());
            itemModel.transform.localPosition = Vector3.zero;
            this.usingItemModel = itemModel;
            Destroy(itemModel, 0.75f);
        }
    }

    /// <summary>
    /// Empties every slot that holds this id without returning the item to the inventory.
    /// </summary>
    public void RemoveItem(int itemId) {
        foreach (EquipmentSlot slot in equipmentSlots) {
            if (slot.itemId == itemId) {
                UnequipSlot(slot.slotType, false);
            }
        }
    }

    public bool HasItemEquipped(int itemId) {
        foreach (EquipmentSlot slot in equipmentSlots) {
            if (slot.itemId == itemId) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Logs and returns null when no slot has this type.
    /// </summary>
    public ItemHandler.Item GetEquippedItem(ItemHandler.ItemType itemType) {
        var slot = GetSlot(itemType);
        if (slot != null) {
            return slot.GetItem();
        }
        else {
            Debug.Log("Null slot " + itemType);
            return null;
        }
    }

    /// <summary>
    /// Returns 0 for both an empty slot and a missing slot type.
    /// </summary>
    public int GetEquippedItemId(ItemHandler.ItemType itemType) {
        var slot = GetSlot(itemType);
        if (slot != null) {
            return slot.itemId;
        }
        else {
            return 0;
        }
    }

}
