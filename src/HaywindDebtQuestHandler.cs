/*
 * Runs a debt quest through two entry points: using an item on a hidden-money interactable, and
 * clicking a list of configured objects while an NPC of type 408 is present. Start subscribes both
 * handlers once, so hiddenMoney and every list entry must be assigned before the scene starts.
 * Clicks are gated by quest 50 being in phase 1 and by the integer variable GilbertsDebt: 0 hands
 * off to the NPC's dialogue, 1 collects the object and plays a reaction cycle, and 2 only repeats
 * the closing line. When every listed object is flagged as picked up, the variable moves to 2 and
 * item 462 is granted.
 */
using System.Collections.Generic;
using UnityEngine;

public class HaywindDebtQuestHandler : MonoBehaviour
{

    /// <summary>
    /// Objects the player must collect; each entry's interactable is subscribed only in Start, so
    /// entries added afterwards get no click handler.
    /// </summary>
    public List<GilbertObject> gilbertObjects = new List<GilbertObject>();
    public Interactable hiddenMoney;
    int pickedUpCounter = 0;
    void Start()
    {
        hiddenMoney.OnUseItemInteract += UseItemOnHiddenMoney;
        foreach (GilbertObject g in gilbertObjects)
        {
            g.interactable.OnInteract += PickupGilbertObject;
        }
    }

    /// <summary>
    /// Ignores the passed itemId and reads the inventory's current use slot instead; nothing
    /// happens unless the inventory is in item-use mode, only item 467 spawns NPC type 437 at a
    /// fixed point and opens its interaction, and any other item prints a refusal.
    /// </summary>
    void UseItemOnHiddenMoney(Interactable i, int itemId)
    {
        if (UI_Inventory.instance.usingItem == true)
        {
            if (UI_Inventory.instance.usingItemSlot.itemId == 467)
            {
                NPC n = NPCHandler.instance.SpawnNpc(437, new Vector3(325.5f, 8.5f, 39.5f));
                NPCHandler.instance.InteractWithNpc(n);
            }
            else
            {
                UI_Chatbox.instance.AddChatMessage("No, that won't work at all.", UI_Chatbox.MessageType.system);
            }
        }
    }

    void PickupGilbertObject(Interactable i)
    {
        // If no NPC of type 408 is spawned, the click does nothing at all and the object stays
        // visible.
        NPC gilbert = NPCHandler.instance.GetNpcByTypeId(408);

        if (gilbert != null)
        {

            // Outside phase 1 of quest 50, every click just opens the NPC's dialogue.
            if (QuestHandler.instance.getQuestPhase(50) == 1)
            {

                if (Variables.instance.GetVarIntValue("GilbertsDebt") == 0)
                {
                    NPCHandler.instance.InteractWithNpc(gilbert);
                }
                else if(Variables.instance.GetVarIntValue("GilbertsDebt") == 1)
                {
                    // finishQuest starts true and is cleared by any entry not yet picked up;
                    // chatText stays empty if the clicked interactable has no entry in the list.
                    bool finishQuest = true;
                    string chatText = "";
                    Debug.Log("piclking up "+i.objectName);
                    // The object is hidden before the list is scanned, so it disappears even when
                    // no entry matches it.
                    i.gameObject.SetActive(false);
                    foreach (GilbertObject g in gilbertObjects)
                    {
                        if (g.interactable == i)
                        {
                            g.pickedUp = true;
                            chatText = g.chat;
                        }
                    }
                    // Example: with three entries and two already flagged, picking up the third
                    // leaves no unflagged entry, so finishQuest stays true.
                    foreach (GilbertObject g in gilbertObjects)
                    {
                        if (g.pickedUp == false)
                        {
                            finishQuest = false;
                        }
                    }

                    UI_NPCChatBubbles.instance.AddChatBubble(chatText, gilbert.transform);

                    gilbert.customBehaviour = false;
                    // One-off AI cycle named custom: face the player for 0.1 s, then play
                    // animation 59 for 3 s.
                    NPCAI.AICycle customCycle = new NPCAI.AICycle();
                    customCycle.cycleName = "custom";
                    customCycle.actions.Add(new NPCAI.AIAction { actionType = NPCAI.AIActionType.LookAtTransform, time = 0.1f, actionTransform = Player.instance.transform});
                    customCycle.actions.Add(new NPCAI.AIAction { actionType = NPCAI.AIActionType.PlayAnimation, time = 3, vars = new List<NPCAI.AIAction.Var> { new NPCAI.AIAction.Var { id = "animation", value = "59" } } });

                    // On completion the variable becomes 2, so later clicks only get the closing
                    // chat line, and the face-and-animate pair is queued a second time.
                    if (finishQuest)
                    {
                        Variables.instance.SetVarInt("GilbertsDebt", 2);
                        UI_Inventory.instance.AddItem(462);
                        UI_NPCChatBubbles.instance.AddChatBubble("Alright joker, that's enough! Now get out!", gilbert.transform, null, 3f);
                        customCycle.actions.Add(new NPCAI.AIAction { actionType = NPCAI.AIActionType.LookAtTransform, time = 0.1f, actionTransform = Player.instance.transform });
                        customCycle.actions.Add(new NPCAI.AIAction { actionType = NPCAI.AIActionType.PlayAnimation, time = 3, vars = new List<NPCAI.AIAction.Var> { new NPCAI.AIAction.Var { id = "animation", value = "59" } } });
                    }
                    // These two closing actions are queued in every case, so the NPC drops the
                    // custom cycle and returns to idle after reacting.
                    customCycle.actions.Add(new NPCAI.AIAction { actionType = NPCAI.AIActionType.RemoveCycle, cycleType = "custom", time = 0.25f });
                    customCycle.actions.Add(new NPCAI.AIAction { actionType = NPCAI.AIActionType.ChangeCycleType, cycleType = "idle", time = 0.25f });
                    gilbert.AIBehaviour.cycles.Add(customCycle);
                    NPCAI.instance.ChangeCycleType(gilbert, "custom");
                }
                else if (Variables.instance.GetVarIntValue("GilbertsDebt") == 2)
                {
                    UI_NPCChatBubbles.instance.AddChatBubble("Alright joker, that's enough! Now get out!", gilbert.transform, null, 3f);
                }
            }
            else
            {
                NPCHandler.instance.InteractWithNpc(gilbert);
            }
        }



    }

    void Update()
    {
        
    }

    /// <summary>
    /// Per-object quest state: pickedUp is set when the object's interactable is clicked in debt
    /// state 1, and chat is the bubble text the NPC says in response.
    /// </summary>
    [System.Serializable]
    public class GilbertObject
    {
        public bool pickedUp;
        public Interactable interactable;
        public string chat;
    }
}
