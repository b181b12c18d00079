/*
 * Runs the player's interactions with NPCs and world objects as a timed sequence.
 * AttemptStartInteract sets interactTimer and interactDelay, chooses the facing and the start
 * animation, and stores the target. UpdateInteract counts both timers down, so Interact fires when
 * the delay runs out and EndInteract runs when the timer does. Interact hands the action to a
 * supplied callback, to item use (UseItemOnNpc or UseItemOnObject), or to the NPC handler or the
 * interactable itself. The timers, the target and the inventory's using-item state are shared by
 * every step, and CancelInteract or TakeDamage can cut a sequence short.
 */
using UnityEngine;
using Scripts;

public class PlayerInteract : MonoBehaviour
{
    /// <summary>
    /// Holds either an NPC or an Interactable. Interact checks the runtime type to pick its action
    /// and ignores any other type.
    /// </summary>
    public object interactingTarget;
    /// <summary>
    /// Set only for an Interactable whose CanInteract passed. TakeDamage needs it to cancel, and
    /// EndInteract keeps it when repeatOnFinish is set.
    /// </summary>
    public Interactable interactingObject;

    public Player player;
    /// <summary>
    /// Seconds left in the whole interaction. While it is above zero, a new AttemptStartInteract is
    /// ignored.
    /// </summary>
    public float interactTimer;
    /// <summary>
    /// Seconds left until Interact fires, counted down alongside interactTimer. For example, an
    /// item use sets 1.5 and 1, so the action happens after one second and the sequence ends half a
    /// second later.
    /// </summary>
    public float interactDelay;
    public float interactTime; //time to wait before actually interacting. chop until the chop anim is near the end, unlock door until the key in the lock.
    /// <summary>
    /// Cleared at the start of each attempt and set once Interact has run.
    /// </summary>
    public bool interacted;

    public NPC interactingNpc;

    /// <summary>
    /// When not null, Interact calls this instead of its own dispatch. Each accepted
    /// AttemptStartInteract overwrites it, with null as well.
    /// </summary>
    public System.Action methodToCall;
    /// <summary>
    /// Passed to the NPC handler when an ordinary NPC interaction fires.
    /// </summary>
    public string customOption;

    void Start()
    {
        player = GetComponent<Player>(); 
    }
    /// <summary>
    /// Sets up one interaction with target by choosing the timer and delay, turning the player
    /// toward it and playing the start animation. Nothing runs here unless a resource timer has
    /// already dropped to zero; otherwise the action waits for UpdateInteract.
    /// </summary>
    public void AttemptStartInteract(object target, System.Action method, string _customOption)
    {
        // Stored after the null and busy checks, so a rejected attempt keeps the previous
        // callback.
        if (target == null)
        {
            return;
        }
        // A running interaction blocks new ones until CancelInteract runs or UpdateInteract brings
        // the timer to zero.
        if (interactTimer > 0f)
        {
            return;
        }
        methodToCall = method;

        interactingTarget = target;
        interacted = false;

        NPC npc = null;
        Interactable interactable = null;

        int usingItemId = 0;

        customOption = _customOption;

        // Using an item gets a fixed 1.5 second sequence with the action at 1 second. This branch
        // returns before interactingObject is set, unlike the interactable branch.
        if (UI_Inventory.instance.usingItem) // using Item on something
        {
            usingItemId = UI_Inventory.instance.usingItemSlot.itemId;
            string usingItemModel = ItemHandler.instance.GetItem(usingItemId).GetUsingItemModel() ?? "";
            Player.instance.ShowTemporaryHandItem(usingItemModel);

            interactTimer = 1.5f;
            interactDelay = 1f;

            player.animations.PlayAnimation(103);

            if (target is NPC)
            {
                npc = (NPC)target;
                player.LookAtPositionSmooth(npc.transform.position);

            }
            else if (target is Interactable)
            {
                interactable = (Interactable)target;
                player.LookAtPositionSmooth(interactable.GetInteractPosition(player.transform));
            }

            return;
        }
        else
        {
            if (target is NPC) //Just a normal npc
            {
                npc = (NPC)target;
                player.LookAtPositionSmooth(npc.transform.position);
                player.animations.PlayAnimation(472);
                // The NPC greeting animation is switched back to idle after one second.
                player.animations.ResetAnimationToIdle(1f, 472);

                interactTimer = .5f; //give time for the dude to face you
                interactDelay = .25f;

                
            }
            else if (target is Interactable) //Regular interactable
            {
                interactable = (Interactable)target;
                // A refused interactable clears any target and timers through CancelInteract.
                if (interactable.CanInteract())
                {
                    if (interactable.moveToExactPositionWhenInteracting)
                    {
                        // Places the player directly on the interact position before turning
                        // toward the look-at point.
                        Player.instance.transform.position = interactable.GetInteractPosition(Player.instance.transform);
                    }

                    interactingObject = interactable;
                    player.LookAtPositionSmooth(interactable.GetLookAtPosition());
                    interactable.StartInteract();
                    // Timings come from the interactable; the resource branch below may shorten
                    // them.
                    interactTimer = interactable.interactTime;
                    interactDelay = interactable.interactDelay;


                    //Handle harvestables
                    if (target is Interactable_Resource)
                    {
                        Interactable_Resource harvestable = (Interactable_Resource)target;
                        
                        // Resources play the interactable's animation without scheduling a return
                        // to idle, unlike the generic branch.
                        player.animations.PlayAnimation(interactable.GetAnimation(), 1f, true);
                        var template = HarvestablesHandler.instance.GetTemplate(harvestable.typeId);
                        
                        interactable.PlayStartInteractSound();

                        // A spot that needs a fishing rod also launches projectile 13 from 1.5
                        // units above the player to the spot, starting after half a second.
                        if (harvestable.requiredTools.Contains(HarvestablesHandler.Tool.fishingrod))
                        {
                            if (harvestable.requiredTools.Contains(HarvestablesHandler.Tool.fishingrod)) //fire fishing projectile if it's a fishing spot
                            {
                                ProjectileHandler.instance.CreateSimpleProjectile(13, Player.instance.transform.position + new Vector3(0,1.5f,0), harvestable.transform.position, 51).startDelay = .5f;
                            }
                        }

                        if (harvestable.requiredSkill == SkillsHandler.SkillType.woodcutting)
                        {
                            // The woodcutting speed stat is a percentage off the timer, e.g. a 4
                            // second chop with 25 becomes 3 seconds; 100 or more leaves zero or
                            // less, and the interaction then fires and ends at once.
                            interactTimer = interactTimer * (1f - player.stats.GetStatValue(StatsHandler.StatType.harvestingSpeedWoodcutting) / 100f);
                        
                        }
                        // The delay may not exceed the possibly shortened timer, so Interact still
                        // fires. With equal values, UpdateInteract runs Interact before
                        // EndInteract in the same call. For example, a 4 second chop cut to 3
                        // seconds with a 3.5 second delay gets a 3 second delay.
                        if (interactDelay > interactTimer)
                        {
                            interactDelay = interactTimer;
                        }
                        // UpdateInteract does nothing once the timer is zero or less, so a fully
                        // sped-up harvest has to fire and end here.
                        if (interactTimer <= 0f)
                        {
                            Interact();
                            EndInteract();
                        }
                    }
                    else //generic interactable
                    {
                        
                        // The weapon is hidden for the interaction's length unless the
                        // interactable asks to show it.
                        if (!interactable.showWeapon)
                        {
                            player.equipment.HideWeapon(interactable.interactTime);
                        }
                        interactable.PlayStartInteractSound();
                        if (interactable.GetAnimation() != EasyAnimator.Animation.none) //use animator's animation
                        {
                            player.animations.PlayAnimation(interactable.GetAnimation(), 1f, true);
                            if (!interactable.dontPlayIdleAnimAfterInteract) //use animator's animation
                            {
                                // The return to idle is scheduled after interactTime, the full
                                // length of the interaction.
                                player.animations.ResetAnimationToIdle(interactable.interactTime, interactable.GetAnimation());
                            }
                        }
                    }
                }
                else
                {
                    CancelInteract();
                }
            }
        }

        
    }
    /// <summary>
    /// Cancels only a running interaction with an interactable flagged cancelOnDamage, then shows
    /// an Interrupted bubble.
    /// </summary>
    public void TakeDamage()
    {
        if (interactTimer > 0 && interactingObject != null)
        {
            if (interactingObject.cancelOnDamage)
            {
                CancelInteract();
                UI_NPCChatBubbles.instance.AddChatBubbleNoName("Interrupted!", Player.instance.transform, true);
            }
        }
    }

    /// <summary>
    /// Each call counts both timers down by the frame time. The delay is checked first, so when
    /// both expire in the same call Interact still runs before EndInteract. A delay that starts at
    /// zero never fires Interact from here.
    /// </summary>
    public void UpdateInteract()
    {
        if (interactTimer > 0)
        {
            interactTimer -= 1f * Time.deltaTime;

            if (interactDelay > 0)
            {
                interactDelay -= 1f * Time.deltaTime;

                if (interactDelay <= 0)
                {
                    Interact();
                }
            }

            if (interactTimer <= 0)
            {
                EndInteract();
            }
        }
    }
    /// <summary>
    /// Drops the object and NPC references but leaves the target, the timers and the callback
    /// untouched.
    /// </summary>
    internal void CancelMoveToInteract()
    {
        interactingObject = null;
        interactingNpc = null;
    }

    /// <summary>
    /// True only until the action fires; for the rest of the timer after Interact it returns false.
    /// </summary>
    public bool IsInteracting()
    {
        return interactDelay > 0;
    }

    /// <summary>
    /// Clears every target reference before EndInteract, so repeatOnFinish cannot keep the object
    /// on this path.
    /// </summary>
    public void CancelInteract()
    {
        interactingTarget = null;
        interactingObject = null;
        interactingNpc = null;
        EndInteract();
    }

    /// <summary>
    /// Resets all three timing fields and hides the action timer. interactingTarget and
    /// methodToCall stay set.
    /// </summary>
    void EndInteract()
    {
        UI_HUD.instance.DeactivateActionTimer();
        interactTime = 0;
        interactTimer = 0;
        interactDelay = 0;

        if (IsInteracting())
        {
            player.animations.PlayAnimation(player.animations.GetIdleAnimation());
        }
        interactingNpc = null;

        // An object marked repeatOnFinish stays in interactingObject, and the method returns
        // before clearing it.
        if (interactingObject != null && interactingObject.repeatOnFinish)
        {
            Debug.Log("Conti");
            return;
        }
        interactingObject = null;

    }

    /// <summary>
    /// A supplied callback takes precedence over item use and over the default dispatch. interacted
    /// is set whichever path runs.
    /// </summary>
    public void Interact()
    {
        if (methodToCall != null)
        {
            methodToCall();
        }
        else if (UI_Inventory.instance.usingItem) //trying to use an item on something
        {
            if (interactingTarget is NPC)
            {
                Debug.Log("Using item on npc");
                NPC npc = (NPC)interactingTarget;
                UseItemOnNpc(npc);
            }
            else if (interactingTarget is Interactable)
            {
                Debug.Log("Using item on object");
                UseItemOnObject(interactingTarget);
            }
            // After an item use the whole interaction is cancelled at once, dropping the rest of
            // its 1.5 second timer.
            CancelInteract();
        }
        else
        {
            // Without an item, NPCs go to the NPC handler with the stored custom option, and
            // interactables run their own Interact.
            if (interactingTarget is NPC) //Just a normal npc
            {
                NPC npc = (NPC)interactingTarget;
                NPCHandler.instance.InteractWithNpc(npc, customOption);
            }
            else if (interactingTarget is Interactable) //Regular interactable
            {
                Interactable interactable = (Interactable)interactingTarget;
                interactable.Interact();
            }
        }
        interacted = true;
    }

    /// <summary>
    /// Handles a few hard-coded item and object pairs while the item is still in the inventory. If
    /// none of them sets finishedSpecial, the interactable's own OnUseItem runs. The using-item
    /// state is cancelled at the end in every case.
    /// </summary>
    public void UseItemOnObject(object obj)
    {
        Interactable interactable = null;
        Interactable_Workbench workbench = null;
        if (obj is Interactable)
        {
            interactable = (Interactable)obj;
        }
        if (obj is Interactable_Workbench)
        {
            workbench = (Interactable_Workbench)obj;
        }
        bool finishedSpecial = false;
        // If the item is no longer in the inventory, no special case is tried and OnUseItem
        // handles the use.
        if (UI_Inventory.instance.HasItem(UI_Inventory.instance.usingItemSlot.itemId))
        {
            int id = UI_Inventory.instance.usingItemSlot.itemId;
            if (workbench != null)
            {
                // Workbench 6 with item 306 only opens a confirmation, passing the workbench
                // GameObject as the callback's argument.
                if (workbench.workbenchId == 6 && id == 306)
                {
                    finishedSpecial = true;
                    UI_Notifications.instance.ShowTwoButtonsConfirmation("Are you sure you want to do that?", "Ya", "Na", RandomUniqueMethods.TestExplosion, new System.Object[1] { workbench.gameObject });
                }
            }
            else
            {
                // Object 2 with item 166 gives item 162 once; later uses report it empty. Any
                // other item on object 2 falls through to OnUseItem.
                if (interactable.uniqueInteractableId == 2)
                {
                    if (id == 166)
                    {
                        AudioHandler.instance.Play2DSound(50);
                        if (!UI_Inventory.instance.HasItem(162))
                        {
                            UI_Notifications.instance.ShowItemReceivedNotification(162, Player.instance.transform, transform.position);
                            UI_Chatbox.instance.AddChatMessage("You find an old sewing kit.", UI_Chatbox.MessageType.gameplay);
                            UI_Inventory.instance.AddItem(162);
                            finishedSpecial = true;
                        }
                        else
                        {
                            UI_Chatbox.instance.AddChatMessage("It's empty.", UI_Chatbox.MessageType.gameplay);
                            finishedSpecial = true;
                        }
                        interactable.PlayObjectInteractAnim();
                    }
                }else if (interactable.uniqueInteractableId == 13)
                {
                    // Object 13 answers every item with the same message.
                    UI_Notifications.instance.ShowDefaultNotification("The blade is not sharp enough to cut through.", 0);
                    finishedSpecial = true;
                }else if (interactable.uniqueInteractableId == 28) //Jail escape plan poster
                {
                    // The poster reacts only to item 323, opening the jail escape door and playing
                    // its animation.
                    if (id == 323)
                    {
                        ThornhillJailHandler.instance.OpenPlayerJailEscapeDoor();
                        interactable.GetComponent<EasyAnimator>().PlayAnimation(522);
                        AudioHandler.instance.Play2DSound(605);
                        finishedSpecial = true;
                    }
                }
            }
            
        }
        if (!finishedSpecial)
        {
            interactable.OnUseItem();
        }
        UI_Inventory.instance.CancelUsingItem();
    }

    /// <summary>
    /// Subscribers return true when they handle the item. With several subscribers, only the last
    /// one's result reaches the caller.
    /// </summary>
    public delegate bool DelegUseItemOnNpc(int npcTypeId, UI_Inventory.ItemSlot slot);
    public event DelegUseItemOnNpc OnUseItemOnNpc;
    /// <summary>
    /// Offers an item to an NPC through several channels in turn: the OnUseItemOnNpc event, the NPC
    /// itself, the condition trigger, the Events system and hard-coded quest cases. Any of them can
    /// mark the use as done. If none does, the player sees the nothing-happens message, and the
    /// using-item state is cancelled in all cases.
    /// </summary>
    public void UseItemOnNpc(NPC n)
    {
        int id = UI_Inventory.instance.usingItemSlot.itemId;
        bool done = false;

        //Check for normal interaction gameplay scripting
        if (UI_Inventory.instance.HasItem(id))
        {
            if (OnUseItemOnNpc != null)
            {
                if (OnUseItemOnNpc(n.npcTypeId, UI_Inventory.instance.usingItemSlot))
                {
                    done = true;
                }
            }

            // These run whether or not an event handler above already handled the item.
            n.UseItem(id);
            AutoMinerProV4.instance.TriggerCondition(AutoMinerProV4.ConditionType.InteractNpc, new object[] { n.npcTypeId });

            // selectedNpc is set only around the Events call and cleared right after it.
            CBActions.instance.selectedNpc = n;
            if (Events.instance.TriggerUseItemOnNpc(id, n.npcTypeId))
            {
                done = true;
            }
            CBActions.instance.selectedNpc = null;

            // NPC 26 accepts item 164 only in phase 2 of allirasTreasure, and NPC 18 accepts item
            // 150 only in phase 8 of portSarimBruises. The remaining NPC cases need only the right
            // item.
            if (n.npcTypeId == 26)
            {
                if (id == 164)
                {
                    if (QuestHandler.instance.getQuestPhase(QuestHandler.Quest.allirasTreasure) == 2) //Bring whisky to fabricus
                    {
                        done = true;
                        DialogueHandler.instance.StartDialogue(506, n);
                    }
                }
            }
            else if (n.npcTypeId == 18)
            {
                if (QuestHandler.instance.getQuestPhase(QuestHandler.Quest.portSarimBruises) == 8 && id == 150)
                {
                    NPCHandler.instance.InteractWithNpc(n);
                    done = true;
                }
            }
            else if (n.npcTypeId == 25)
            {
                if (id == 162 || id == 163)
                {
                    done = true;
                    NPCHandler.instance.InteractWithNpc(n);
                }
            }
            else if (n.npcTypeId == 22)
            {
                if (id == 150)
                {
                    done = true;
                    NPCHandler.instance.InteractWithNpc(n);
                }
            }
            else if (n.npcTypeId == 204)
            {
                if (id == 371)
                {
                    NPCHandler.instance.InteractWithNpc(n);
                    DialogueHandler.instance.StartDialogue(1378, n);
                    done = true;
                }
            }
        }
        if (!done)
        {
            UI_Chatbox.instance.AddChatMessage("Nothing interesting happens.", UI_Chatbox.MessageType.gameplay);
        }
        UI_Inventory.instance.CancelUsingItem();
    }

    /// <summary>
    /// Shows a chat bubble above the player for two NPC and item pairs while an item is being used.
    /// It reads interactingNpc, which must be set first.
    /// </summary>
    void StartUsingItemOnNpc()
    {
        if (UI_Inventory.instance.usingItem)
        {
            int id = UI_Inventory.instance.usingItemSlot.itemId;
            if (interactingNpc.npcTypeId == 20)
            {
                if (id == 150)
                {
                    UI_NPCChatBubbles.instance.AddChatBubble("here's your sword", Player.instance.transform, 2);
                }
            }
            else if (interactingNpc.npcTypeId == 26)
            {
                if (id == 164)
                {
                    if (QuestHandler.instance.getQuestPhase(QuestHandler.Quest.allirasTreasure) == 2) //Bring whisky to fabricus
                    {
                        UI_NPCChatBubbles.instance.AddChatBubble("Here's your whisky, sir.", Player.instance.transform, 2);
                    }
                }
            }
        }
    }

    public void StartInteractCommand(object i)
    {
        StartInteractCommand(i, "");
    }
    /// <summary>
    /// Queues a move to the target followed by an interact command, both only when the current
    /// command queue can be cancelled. The move overrides the queue, and for an NPC it follows the
    /// NPC's transform. A target that is neither type gets only the interact command.
    /// </summary>
    public void StartInteractCommand(object i, string customOption)
    {
        if (player.commands.QueueCanBeCancelled())
        {
            if (i is NPC)
            {
                NPC npc = (NPC)i;
                // Records the action as a text line carrying the NPC type id.
                AutoMinerProV4.RecordLine("a InteractNpc id=" + npc.npcTypeId);
                UI_Cursor.instance.RegisterClick(Color.green, npc.transform.position);
                Player.instance.commands.AddCommand(new PlayerCommands.Command_Move
                {
                    overrideQueue = true,
                    customDistance = Utils.GetInteractDistanceFromObject(i),
                    inputPosition = Utils.GetPositionFromObject(i),
                    targetToFollow = npc.transform,
                });
            }
            else if (i is Interactable)
            {
                Interactable interactable = (Interactable)i;
                // Loot is recorded by item id and other objects by their world position as x,y,z,
                // each as an a line and a c line.
                if (i is Interactable_Loot)
                {
                    Interactable_Loot loot = (Interactable_Loot)i;
                    AutoMinerProV4.RecordLine("a LootItem id=" + loot.itemId);
                    AutoMinerProV4.RecordLine("c LootItem id=" + loot.itemId);
                }
                else
                {
                    AutoMinerProV4.RecordLine("a InteractObject pos=" + interactable.transform.position.x + "," + interactable.transform.position.y + ","+interactable.transform.position.z);
                    AutoMinerProV4.RecordLine("c InteractObject pos=" + interactable.transform.position.x + "," + interactable.transform.position.y + "," + interactable.transform.position.z);

                }
                UI_Cursor.instance.RegisterClick(Color.green, interactable.GetInteractPosition(Player.instance.transform));
                Player.instance.commands.AddCommand(new PlayerCommands.Command_Move
                {
                    overrideQueue = true,
                    customDistance = Utils.GetInteractDistanceFromObject(i),
                    inputPosition = Utils.GetPositionFromObject(i),
                });
            }
            // Uses the same interact distance as the move command and carries the custom option
            // through to the NPC handler.
            Player.instance.commands.AddCommand(new PlayerCommands.Command_Interact
            {
                target = i,
                customOption = customOption,
                customDistance = Utils.GetInteractDistanceFromObject(i),
            });
        }
    }
}
