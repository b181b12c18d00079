/*
 * Listens for cinematic events and, when cinematic 3 fires, rebuilds the player's inventory and
 * equipment in one pass. It removes a set of items, adds item 1219 after setting its storage
 * variable, and grants traits 25 and 26. It adds and equips items chosen by traits 14, 17 and 16.
 * Every inventory slot whose item is not in a keep-list moves to the bank. Afterwards it adds
 * fixed items, a Q56Support-dependent item and queued rewards. Sounds are disabled for the whole
 * sequence, and the current follower is removed at the end.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.Handlers
{
    public class C3Handler : MonoBehaviour
    {
        // Start is called before the first frame update
        void Start()
        {
            // Subscribing here and unsubscribing in OnDestroy keeps the event from holding a
            // destroyed handler; CinematicMaster3000.instance must already exist by Start.
            CinematicMaster3000.instance.CinematicEvent += CinematicEvent;
        }

        private void OnDestroy()
        {
            CinematicMaster3000.instance.CinematicEvent -= CinematicEvent;
        }

        /// <summary>
        /// eventId is never checked, so every event raised for cinematic 3 runs the full sequence
        /// again.
        /// </summary>
        void CinematicEvent(int cinematicId, int eventId)
        {
            if (cinematicId == 3)
            {


                // Rewards queued here are added only at the very end, after the banking sweep, so
                // they stay in the inventory.
                var itemRewards = new List<int>();




                // Paired with EnableSounds near the end; everything in between runs with sounds
                // disabled.
                AudioHandler.instance.DisableSounds();
                ItemHandler.instance.RemoveItemFromInventoryOrEquipment(681, 1);
                ItemHandler.instance.RemoveItemFromInventoryOrEquipment(682, 1);
                ItemHandler.instance.RemoveItemFromInventoryOrEquipment(683, 2);

                ItemHandler.instance.RemoveItemFromInventoryOrEquipment(695, 3);
                ItemHandler.instance.RemoveItemFromInventoryOrEquipment(701, 3);
                ItemHandler.instance.RemoveItemFromInventoryOrEquipment(9088, 1);

                // The variable keyed to item 1219 is written before that item is added.
                Variables.instance.SetVarString("storageItem-1219", "297,1|296,1");
                UI_Inventory.instance.AddItem(1219);

                // The whole stack of item 115 is removed; if there was any, item 700 is queued as
                // a reward.
                var spiderMeats = UI_Inventory.instance.CountItem(115);
                if (spiderMeats > 0)
                {
                    UI_Inventory.instance.RemoveItem(115, spiderMeats);
                    itemRewards.Add(700);
                }
                itemRewards.Add(206);



                Traits.instance.AddTrait(25);
                Traits.instance.AddTrait(26);


                UI_Inventory.instance.AddItem(702);
                Player.instance.equipment.EquipItem(702);

                if (Traits.instance.HasTrait(14))
                {
                    UI_Inventory.instance.AddItem(703);
                }

                if (Traits.instance.HasTrait(17))
                {
                    UI_Inventory.instance.AddItem(704);
                }

                if (Traits.instance.HasTrait(16))
                {
                    UI_Inventory.instance.AddItem(705);
                }

                // Only the first held item in the order 703, 704, 705, 238 is equipped. Item 238
                // is added further down, so here it matters only if it was already held.
                if (UI_Inventory.instance.HasItem(DataLists.Items._703))
                {
                    Player.instance.equipment.EquipItem(DataLists.Items._703);
                }
                else if (UI_Inventory.instance.HasItem(DataLists.Items._704))
                {
                    Player.instance.equipment.EquipItem(DataLists.Items._704);
                }
                else if (UI_Inventory.instance.HasItem(DataLists.Items._705))
                {
                    Player.instance.equipment.EquipItem(DataLists.Items._705);
                }
                else if (UI_Inventory.instance.HasItem(DataLists.Items._238))
                {
                    Player.instance.equipment.EquipItem(DataLists.Items._238);
                }

                // Slots holding these ids stay put; every other slot is moved to the bank with its
                // amount and then cleared.
                var rareItems = new List<int>() { 703, 704, 705, 238, 695, 1219, 681, 682, 683 };


                foreach (var itemSlot in UI_Inventory.instance.itemSlots)
                {
                    if (!rareItems.Contains(itemSlot.itemId))
                    {
                        UI_Bank.instance.AddItem(itemSlot.itemId, itemSlot.itemAmount);
                        itemSlot.ClearSlot();
                    }
                }

                // With none of traits 14, 17 or 16, item 238 is given; it is added after the sweep
                // so it is not banked.
                if (!Traits.instance.HasTrait(14) && !Traits.instance.HasTrait(17) && !Traits.instance.HasTrait(16))
                {
                    UI_Inventory.instance.AddItem(DataLists.Items._238);
                }

                // Q56Support 1 adds 696, 2 adds 698, 3 adds 697; any other value adds nothing.
                if (Variables.instance.GetVarIntValue("Q56Support") == 1)
                {
                    UI_Inventory.instance.AddItem(696);
                }
                if (Variables.instance.GetVarIntValue("Q56Support") == 2)
                {
                    UI_Inventory.instance.AddItem(698);
                }
                if (Variables.instance.GetVarIntValue("Q56Support") == 3)
                {
                    UI_Inventory.instance.AddItem(697);
                }


                UI_Inventory.instance.AddItem(131, 100);
                UI_Inventory.instance.AddItem(716, 1);

                // Item 179 is added only when it is neither in the inventory nor equipped, so the
                // player ends with at most the one they had.
                if (!ItemHandler.instance.HasItemInventoryOrEquipped(DataLists.Items._179, 1))
                {
                    UI_Inventory.instance.AddItem(DataLists.Items._179, 1);
                }

                UI_Inventory.instance.AddItem(717, 1);

                // Each queued reward is added only while an empty slot remains; with a full
                // inventory, 700 and 206 are dropped without notice.
                foreach (var itemReward in itemRewards)
                {
                    if (UI_Inventory.instance.CountEmptySlots() > 0)
                    {
                        UI_Inventory.instance.AddItem(itemReward);
                    }
                }


                AudioHandler.instance.EnableSounds();

                Player.instance.followers.RemoveFollower();
            }
        }
    }
}
