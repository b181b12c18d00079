/*
 * Manages a pack-mule follower with NPC type id 1080 that carries items to the bank. A static
 * instance is set in Awake. Start wires it to dialogue picks, a counter-expiry event, node text
 * setup and ability use, and starts two repeating timers. Taking damage in combat raises a
 * nervousness count that decays over time; at seven the mule is sent to the bank with a cooldown
 * stored in the "PackMuleCd" variable. When that counter reaches zero, the mule is re-added as a
 * follower behind the player. Items go either into storage bag 9055, which SendHorsyToBank empties
 * into the bank, or straight to the bank via AddItem, which uses up the "PackMuleInventoryLeft"
 * capacity.
 */
using System.Linq;
using FenreTo;
using UnityEngine;

namespace Scripts
{
public class PackMuleHandler : MonoBehaviour
{
    public static PackMuleHandler instance;

    /// <summary>
    /// Seconds left before one point of inCombatDamageTaken decays; reset to 10 on every counted
    /// hit.
    /// </summary>
    public int inCombatTimer;
    /// <summary>
    /// Nervousness count. Chat warnings appear at exactly 1, 3 and 5, and the mule flees at 7 or
    /// more.
    /// </summary>
    public int inCombatDamageTaken;
    private void Awake()
    {
        instance = this;
    }

    void Start()
    {
        DialogueHandler.instance.OnPlayerPickOption += OnPlayerPickOption;
        // Tick runs every 0.25 s after a 1 s delay. CheckCombat runs once a second, which is what
        // makes inCombatTimer count in seconds.
        InvokeRepeating("Tick" ,1f, .25f);

        InvokeRepeating("CheckCombat", 1, 1);
        Variables.instance.OnCounterHitZero += OnCounterHitZero;
        DialogueHandler.OnSetNodeVariables += SetNodeVariables;
        Player.instance.attacks.OnUseAbility += OnUseAbility;
    }

    /// <summary>
    /// Counts a hit only while the player is in combat, the current follower id is 1080 and a
    /// follower is actually spawned. Damage taken at other times has no effect.
    /// </summary>
    public void TakeDamage()
    {
        if (Player.instance != null)
        {
            if (Player.instance.IsInCombat() && Player.instance.followers.followerId == 1080 && Player.instance.followers.spawnedFollower != null)
            {
                inCombatTimer = 10;
                inCombatDamageTaken++;

                if (inCombatDamageTaken == 1)
                {
                    UI_Chatbox.instance.AddChatMessage("<color=yellow>Fighting makes Horsy nervous...</color>",
                        UI_Chatbox.MessageType.gameplay);
                }
                else if (inCombatDamageTaken == 3)
                {
                    UI_Chatbox.instance.AddChatMessage("<color=yellow>Horsy is getting increasingly nervous...!</color>",
                        UI_Chatbox.MessageType.gameplay);

                }
                else if (inCombatDamageTaken == 5)
                {
                    UI_Chatbox.instance.AddChatMessage("<color=orange>Horsy is getting very agitated by the battle!</color>",
                        UI_Chatbox.MessageType.gameplay);

                }
                else if (inCombatDamageTaken >= 7)
                {
                    // The mule is sent away before the counters reset. The 180 set on "PackMuleCd"
                    // later drives its return through OnCounterHitZero.
                    SendHorsyToBank();

                    inCombatTimer = 0;
                    inCombatDamageTaken = 0;
                    UI_Chatbox.instance.AddChatMessage("<color=red>Horsy has had enough of the fighting and runs off in fear!</color>",
                        UI_Chatbox.MessageType.gameplay);

                    // Looks up an NPC of type 1080 to attach the bubble, which relies on the
                    // spawned follower being findable by that type id.
                    UI_NPCChatBubbles.instance.AddChatBubble("Heeee, hawww...!!!", NPCHandler.instance.GetNpcByTypeId(1080).transform);
                    Variables.instance.SetVarInt("PackMuleCd", 180, true);
                }

                
            }
        }
    }

    /// <summary>
    /// Decay step. Example: after 3 hits and no more damage, the count drops to 2 after 10 s, to 1
    /// after 20 s and to 0 after 30 s; the timer then stays at 0 until the next hit.
    /// </summary>
    void CheckCombat()
    {
        if (inCombatTimer > 0)
        {
            inCombatTimer--;

            if (inCombatTimer <= 0)
            {
                inCombatDamageTaken--;
                if (inCombatDamageTaken > 0)
                    inCombatTimer = 10;
            }
        }
    }

    private void OnDestroy()
    {
        DialogueHandler.instance.OnPlayerPickOption -= OnPlayerPickOption;
        
    }

    /// <summary>
    /// Overrides the text of node 5200 each time its variables are set, so the text in the dialogue
    /// data for that node is replaced.
    /// </summary>
    void SetNodeVariables(DialogueHandler.Node obj)
    {
        if (obj.nodeId == 5200)
        {
            int inventoryLeft = Variables.instance.GetVarIntValue("PackMuleInventoryLeft");
            obj.nodeText = "*Horsy brays at you excitedly!*";
        }
    }
    
    void OnCounterHitZero(string id)
    {
        if (id == "PackMuleCd")
        {
            // The mule returns only if the player has no follower when the cooldown ends. If
            // another follower is active at that moment, this event does nothing.
            if (Player.instance.followers.followerId == 0)
            {
                NPC horsy = NPCHandler.instance.GetNpcByTypeId(1080);
                // Removes a leftover NPC of type 1080, such as the one spawned by SendHorsyToBank,
                // before adding the follower.
                if (horsy != null)
                    NPCHandler.instance.RemoveNpc(horsy.uniqueId);
                
                Player.instance.followers.AddFollower(1080);
             UI_Chatbox.instance.AddChatMessage("Your pack mule has returned.", UI_Chatbox.MessageType.gameplay);
                // Looks for a grid node 10 units behind the player. The null-forgiving .Value
                // throws InvalidOperationException if no node is found.
                var position = RayCasterGrid.instance.FindNearestNode(Player.instance.transform.position +
                                                                      Player.instance.transform.forward * (-10))!.Value;
                // Takes the last point of the path from the player to that node, so the follower
                // is placed at the reachable end of the path. Last() throws if the path is empty.
                position = RayCasterGrid.instance.CalculatePath(Player.instance.transform.position, position).Last();
                Player.instance.followers.spawnedFollower.transform.position = position;
                AudioHandler.instance.Play2DSound(932);
                DelayedActions.instance.AddAction(new DelayedActions.DelayedAction()
                {
                    actionType = DelayedActions.ActionType.PlayAnimation,
                    unit = Player.instance.followers.spawnedFollower,
                    animationId = 961,
                    timer = 0.1f
                });

                
                
            }
        }
    }

    public void OnUseAbility(int id)
    {
        // Reacts only to ability 140 while the current consumable item is 1044.
        if (id == 140 && UI_Inventory.instance.currentConsumableItem.itemId == 1044)
        {
            AudioHandler.instance.Play2DSound(967);

            if (Variables.instance.GetVarIntValue("PackMuleCd") > 0 || Player.instance.followers.followerId == 1080)
            {
                int cd = Variables.instance.GetVarIntValue("PackMuleCd");
                int mins = cd / 60;
                cd = cd % 60;
                string txt = "";
                if (Variables.instance.GetVarIntValue("PackMuleCd") == 0)
                    txt += "Horsy has returned to you.";
                else if (mins > 0)
                    txt += "Horsy will return from the bank in " + mins +" minute" + (mins > 1 ? "s" : "") + " and " + cd+" seconds.";
                else
                    txt += "Horsy will return from the bank in " + cd + " seconds.";
                
                UI_Chatbox.instance.AddChatMessage(txt, UI_Chatbox.MessageType.gameplay);
                
            }
            else 
                UI_Chatbox.instance.AddChatMessage("Horsy has returned to the stables.", UI_Chatbox.MessageType.gameplay);

        }
    }
    
    /// <summary>
    /// Works out the most the player may hand over for the slider. Items with maxStack 2100000000
    /// are capped only by the count held. Other stackable items are capped at maxStack times the
    /// slots left, for example 100 × 3 = 300 of 450 held. Non-stackable items are capped at the
    /// slots left. It returns true for type 1080 and false for any other NPC.
    /// </summary>
    private bool Interact_OnUseItemOnNpc(int npcTypeId, UI_Inventory.ItemSlot slot)
    {
        if (npcTypeId == 1080)
        {
            int itemCount = 0;
            if (slot.GetItem().maxStack > 0)
            {
                if (slot.GetItem().maxStack == 2100000000)
                    itemCount = Mathf.Min(UI_Inventory.instance.CountItem(slot.itemId), 2100000000);
                else
                    itemCount = Mathf.Min(UI_Inventory.instance.CountItem(slot.itemId),
                        slot.GetItem().maxStack * Variables.instance.GetVarIntValue("PackMuleInventoryLeft"));
            }
            else
                itemCount = Mathf.Min(UI_Inventory.instance.CountItem(slot.itemId),
                    Variables.instance.GetVarIntValue("PackMuleInventoryLeft"));

            // With only one of the item held, the slider is skipped and a single unit is added at
            // once.
            if (UI_Inventory.instance.CountItem(slot.itemId) > 1)
                UI_Notifications.instance.ShowAmountSlider("How many?",
                    "Ok", 1, itemCount,
                    AddItem, new object[] { slot }
                    
                );
            else
                AddItem(new object[] { 1, slot });
            return true;
        }

        return false;
    }

    /// <summary>
    /// Expects the amount at index 0 and the inventory slot at index 1. It does nothing but print a
    /// message unless the bank has at least one empty slot.
    /// </summary>
    void AddItem(object[] obj)
    {
        if (UI_Bank.instance.CountEmptySlots() > 0)
        {
            int amount = (int)obj[0];
            UI_Inventory.ItemSlot slot = (UI_Inventory.ItemSlot)obj[1];
            AudioHandler.instance.Play2DSound(932);
            UI_Chatbox.instance.AddChatMessage("You slip the item into Horsy's bags.",
                UI_Chatbox.MessageType.gameplay);

            // Capacity used is amount divided by maxStack using integer division, with a minimum
            // of 1. Example: 250 of a 100-stack uses 2, and 50 uses 1.
            int inventorySlotsWorth = amount;
            if (slot.GetItem().maxStack > 0)
                inventorySlotsWorth = amount / slot.GetItem().maxStack;

            inventorySlotsWorth = Mathf.Max(1, inventorySlotsWorth);
            Variables.instance.DecreaseVarInt("PackMuleInventoryLeft", inventorySlotsWorth);
            
            // Once capacity reaches zero, the mule is sent off before this item is banked. The
            // item is still moved from inventory to bank afterwards.
            if (Variables.instance.GetVarIntValue("PackMuleInventoryLeft") <= 0)
                SendHorsyToBank();
            
            UI_Bank.instance.AddItem(slot.itemId, amount);
            UI_Inventory.instance.RemoveItem(slot.itemId, amount);
        }
        else
            UI_Chatbox.instance.AddChatMessage("You don't have enough space in your bank to send items.", UI_Chatbox.MessageType.gameplay);
    }

    void Tick()
    {
        
    }

    void OnPlayerPickOption(string dialogueId, int nodeId, int optionId)
    {
        // Dialogue node 5200 offers three choices: 1 opens the mule's storage bag, 2 banks and
        // sets a return cooldown, and 3 banks without setting any cooldown.
        if (dialogueId == "" && nodeId == 5200)
        {
            if (optionId == 2)
            {
                SendHorsyToBank();
                // Each carrot, up to 10, cuts 10 s from a 180 s cooldown. Holding item 1044 then
                // scales it by 0.8, truncated. Example: 4 carrots gives 140 s, and 112 s with the
                // item; 10 or more carrots gives 80 s, or 64 s.
                int vigour = Variables.instance.GetVarIntValue("HorsyCarrots");
                if (vigour >= 10)
                    vigour = 10;
                
                int cd = 180 - vigour * 10;
                if (UI_Inventory.instance.HasItem(1044))
                    cd = (int)(cd * 0.8f);
                Variables.instance.SetVarInt("PackMuleCd", cd, true);
                UI_Chatbox.instance.AddChatMessage("The pack mule will return to you after delivering your items to the bank.", UI_Chatbox.MessageType.gameplay);

            }
            else if (optionId == 3)
            {
                // No "PackMuleCd" is set here, so OnCounterHitZero has nothing to trigger a
                // return.
                SendHorsyToBank();
               UI_Chatbox.instance.AddChatMessage("The pack mule returns to stables after delivering your items to the bank.", UI_Chatbox.MessageType.gameplay);
            }
            else if (optionId == 1)
            {
                UI_StorageBagHandler.instance.OpenBag(9055);
            }

            

        }
    }

    void SendHorsyToBank()
    {
        int bankBagId = 9055;
        // The bag contents are stored as a string of "id,amount" entries joined by '|'. Each entry
        // must contain a comma, or indexing [1] throws. Entries whose amount is not positive are
        // skipped.
        string varIdentifier = "storageItem-" + bankBagId;
        if (Variables.instance.GetVarStringValue(varIdentifier) != "")
        {
            foreach (var item in Variables.instance.GetVarStringValue(varIdentifier).Split('|'))
            {
                int itemId = item.Split(',')[0].StringToInt();
                int amount = item.Split(',')[1].StringToInt();
                if (amount > 0)
                    UI_Bank.instance.AddItem(itemId, amount);
            }
        }
        // Clears the bag variable even when it was already empty, so its items cannot be banked
        // twice.
        Variables.instance.SetVarString(varIdentifier, "");
        AudioHandler.instance.Play2DSound(934);
        if (Player.instance.followers.spawnedFollower != null)
        {
            // Spawns a separate, non-interactable NPC of type 1080 where the follower stands and
            // walks it 15 units to its right, so the mule is seen leaving while the follower
            // itself is removed below.
            NPC horsy = NPCHandler.instance.SpawnNpc(1080, Player.instance.followers.spawnedFollower.transform.position);
            horsy.customBehaviour = true;
            horsy.interactable = false;
            horsy.pfinder.MoveTo(horsy.transform.position + horsy.transform.right * 15);
            DelayedActions.instance.AddAction(new DelayedActions.DelayedAction()
            {
                actionType = DelayedActions.ActionType.PlayAnimation,
                unit = horsy,
                animationId = 961,
                timer = 0.1f
            });
            DelayedActions.instance.AddAction(new DelayedActions.DelayedAction()
            {
                actionType = DelayedActions.ActionType.RemoveNpc,
                npcUniqueId = horsy.uniqueId,
                timer = 2.5f
            });
            // At 3 s, any NPC of type 1080 that is still present is removed, in case the 2.5 s
            // removal by unique id left one behind.
            DelayedActions.instance.AddAction(new DelayedActions.DelayedAction()
            {
                actionType = DelayedActions.ActionType.CallMethod,
                methodToCall = delegate(object[] x)
                {
                    NPC horsy = NPCHandler.instance.GetNpcByTypeId(1080);
                    if (horsy != null)
                        NPCHandler.instance.RemoveNpc(horsy.uniqueId);
                }, 
                timer= 3,
            }
            );
        }

        // Runs whether or not a follower was spawned, and the storage bag is closed after its
        // contents were banked.
        Player.instance.followers.RemoveFollower();
        UI_StorageBagHandler.instance.CloseBag(bankBagId);
    }

    void Update()
    {
    }
}
}
