/*
 * Drives a usable world object. Start parses its check and action strings, raises zero timings,
 * collects stand positions from child TileMarkers, schedules the outline and registers the object
 * with InteractableHandler. When used, StartInteract may show a progress bar. Interact then calls
 * CanInteract, which runs the parsed checks and, on failure, shows the configured message and
 * failure actions. After that, Interact branches on uniqueInteractableId: 0 runs the
 * inspector-configured delegate, actions, sound and chat bubble, while other ids run fixed item,
 * quest, dialogue or movement sequences, many of them queued as non-cancellable player commands.
 * CBActions.selectedObject is shared state that is set to this object just before checks or
 * actions run and cleared right after.
 */
using UnityEngine;
using System.Collections.Generic;
using HighlightPlus;
using System;

public class Interactable : MonoBehaviour
{
    /// <summary>
    /// Label passed to the action timer in StartInteract; a null value is shown as an empty string.
    /// </summary>
    public string objectName;
    public string actionName;
    /// <summary>
    /// Public flag for other components; nothing in this class reads it.
    /// </summary>
    public bool showWeapon;
    [Header("Start interact sfx")]
    public int sound = 0;

    [Header("When delay=0 sfx")]
    public int interactSfx = 0;
    public bool repeatOnFinish;

    /// <summary>
    /// 0 selects the inspector-driven path in Interact; every other value picks a fixed branch
    /// there. Values with no branch still reach the end of Interact and return true. 11 also makes
    /// Start register the object with TreasureChestHandler.
    /// </summary>
    public int uniqueInteractableId; //used to be an enum, but enums can't receive new values for modding, so it's an int instead.
    /// <summary>
    /// When true, CanInteract returns false before any checks run, so neither the checks nor the
    /// failure message and actions fire.
    /// </summary>
    public bool disabled = false;
    /// <summary>
    /// Start raises an exact 0 to 0.01; negative or other small values are kept as set.
    /// </summary>
    public float interactTime = 1.0f;
    /// <summary>
    /// Duration given to the HUD action timer in StartInteract; Start raises an exact 0 to 0.01
    /// first.
    /// </summary>
    public float interactDelay = 0.5f;
    public bool moveToExactPositionWhenInteracting;
    public bool noLeftClickInteract;

    /// <summary>
    /// May be left empty for most objects, because PlayObjectInteractAnim looks it up on the same
    /// GameObject on first use. Start uses it directly for id 11, so it must be assigned for
    /// treasure chests.
    /// </summary>
    public EasyAnimator eAnimator; //Animator used for the object
    /// <summary>
    /// 0 means no animation; any other value is handed to eAnimator.PlayAnimation at the end of a
    /// successful Interact.
    /// </summary>
    public int objectInteractAnimation; //Animation to play when object is interacted with (of type animator defined above)
		
	/// <summary>
	/// When true, StartInteract opens the HUD action timer for interactDelay seconds.
	/// </summary>
	public bool showProgressBar;
	
    public bool cancelOnDamage;
    /// <summary>
    /// Chooses the feedback shown at the end of the id 0 path: chatMessage and chatBubble both show
    /// simpleInteractableChatMessage, using different AddChatBubble overloads.
    /// </summary>
    public enum SimpleInteractableTypes { none, chatMessage, chatBubble, xmlAction }
    public SimpleInteractableTypes simpleInteractableType;
    public string simpleInteractableChatMessage;
    /// <summary>
    /// Action script parsed and run on every id 0 interaction. It is not cached, unlike checks.
    /// </summary>
    public string simpleInteractableActions;
    /// <summary>
    /// Check script parsed once in Start into generatedChecks; changing it afterwards has no effect
    /// until Start runs again.
    /// </summary>
    public string checks;
    /// <summary>
    /// Shown as a chat bubble above this object when the checks fail. Null and empty both mean no
    /// bubble.
    /// </summary>
    public string checksFailedChatMessage;
    /// <summary>
    /// Action string run through CBActions when the checks fail. Null and empty both skip it.
    /// </summary>
    public string checksFailedActions;

    /// <summary>
    /// When true, Start never schedules AddHighlight, so the object gets no outline from this
    /// class.
    /// </summary>
    public bool noOutline;
    public bool dontPlayIdleAnimAfterInteract;
	
    [Header("Player anim at interact start")]
    public int anim = 15;

    public float customInteractDistance = 2f;
	
    /// <summary>
    /// Candidate stand points for the player. If left empty in the inspector, Start fills it from
    /// child TileMarkers.
    /// </summary>
    public List<Transform> interactPositions = new List<Transform>();

    /// <summary>
    /// Prepared by SetupCBActionSets in Start and run only on the id 0 path of Interact.
    /// </summary>
    public List<CBActions.CheckActionSet> onInteractActions = new List<CBActions.CheckActionSet>();
    /// <summary>
    /// Starts as an empty list and is replaced in Start by the parsed checks string; CanInteract
    /// evaluates this list.
    /// </summary>
    public List<CBActions.CBCheck> generatedChecks = new List<CBActions.CBCheck>();

    public delegate void Deleg(Interactable i);
    public delegate void UseItemDeleg(Interactable i, int itemId);
    /// <summary>
    /// Called only on the id 0 path of Interact, before any action sets run, with this component as
    /// argument.
    /// </summary>
    public Deleg OnInteract; //used for modding; this is more flexible than triggers.
    /// <summary>
    /// Called by OnUseItem with the id of the inventory slot item being used; when unset, a stock
    /// chat line is shown instead.
    /// </summary>
    public UseItemDeleg OnUseItemInteract;

    /// <summary>
    /// Virtual, so a subclass can point the outline or highlight at a different transform; the base
    /// version uses the object itself.
    /// </summary>
    public virtual Transform GetHighlightTransform()
    {
        return transform;
    }

    /// <summary>
    /// An id of 0 skips both the networked and the local playback.
    /// </summary>
    public void PlayStartInteractSound()
    {
        if(sound != 0)
        {
            RPCSender.instance.PlaySound(sound, transform.position); //call out to other players to play sound
            AudioHandler.instance.Play2DSound(sound); //if playing locally, play sound locally (not done through rpc so no one else hears it, usually for background sfx)
        }
    }

    public virtual int GetAnimation()
    {
        return anim;
    }

    /// <summary>
    /// Order matters: the checks and action sets must be built before InteractableHandler.Add makes
    /// the object available, and the positions must be collected before anything asks for an
    /// interact position.
    /// </summary>
    public virtual void Start()
    {
        // Replaces the inspector list with the parsed checks, so CanInteract sees exactly what the
        // checks string describes.
        generatedChecks = CBActions.instance.CreateCBChecks(checks);
        CBActions.instance.SetupCBActionSets(onInteractActions);
        // Only an exact 0 is adjusted. For example, an interactTime of 0 becomes 0.01, while 0.005
        // is left unchanged.
        if (interactTime == 0)
        {
            interactTime = 0.01f;
        }
        if (interactDelay == 0)
        {
            interactDelay = 0.01f;
        }
        // Treasure chests register on load and then ask the handler whether this chest is already
        // open. Only an unopened chest gets animation 112 played on eAnimator.
        if(uniqueInteractableId == 11)
        {
            TreasureChestHandler.instance.RegisterChest(this);
            if(!TreasureChestHandler.instance.IsOpen(this))
            {
                eAnimator.PlayAnimation(112);
            }
        }

        if (!noOutline)
        {
            // Each outline is added after a random 3 to 8 second delay rather than on the first
            // frame, so many objects starting together do not all call AddOutline at the same
            // moment.
            Invoke("AddHighlight", Utils.Random(3f, 8f));
        }
        // Inspector-assigned positions take priority; child markers are only gathered when the
        // list is empty. GetComponentsInChildren also includes a TileMarker on this GameObject
        // itself.
        if(interactPositions.Count == 0 && GetComponentInChildren<TileMarker>() != null)
        {
            foreach(TileMarker t in GetComponentsInChildren<TileMarker>())
            {
                interactPositions.Add(t.transform);
            }
        }

        // Registration comes last, so the handler receives an object whose checks, actions and
        // positions are already prepared.
        InteractableHandler.instance.Add(this);
    }
	
	
	/// <summary>
	/// Invoked by name from Start after the random delay, so renaming it would silently stop
	/// outlines from appearing.
	/// </summary>
	public void AddHighlight()
	{
        UI_HighlightInteractables.instance.AddOutline(gameObject);
    }
	
	/// <summary>
	/// Removes only this component and the HighlightEffect, and leaves the GameObject in the scene.
	/// </summary>
	public void DisableInteractable()
	{
        // Uses Unity's overloaded null check, so a call on an already destroyed component does
        // nothing.
        if (this != null)
        {
            // Unity defers destruction to the end of the frame, so GetComponent on the next line
            // still runs on a live object.
            Destroy(this);
            Destroy(GetComponent<HighlightEffect>()); //Sets the outliner effect to non-existing
        }
    }

    public virtual void OnDrawGizmos()
    {
    }

    public virtual void Update()
    {
    }

    /// <summary>
    /// Virtual hook for the start of an interaction; the base version only shows the progress bar,
    /// for interactDelay seconds.
    /// </summary>
    public virtual void StartInteract()
    {
        if (showProgressBar)
        {
            UI_HUD.instance.ActivateActionTimer(objectName ?? "", interactDelay);
        }
    }

    public Vector3 GetLookAtPosition()
    {
        // Searches the whole hierarchy for a child named LookAtPosition. Without one, the object's
        // own pivot is used.
        Transform t = transform.FindDeepChild("LookAtPosition");
        if (t != null)
        {
            return t.position;
        }
        return transform.position;
    }

    /// <summary>
    /// Returns false when CanInteract fails or for the locked jail chest (id 2); every other path
    /// returns true and plays the object animation. Each branch calls the game singletons directly,
    /// so the outcome depends on the current inventory, quest phases and NPCs present at the moment
    /// of the call.
    /// </summary>
    public virtual bool Interact()
    {
        // CanInteract also shows the failure bubble and runs the failure actions, so those side
        // effects happen here too.
        if (!CanInteract())
        {
            return false;
        }
        // Inspector-driven path. OnInteract runs first, then the action sets, then the simple
        // action string, then the sound and finally the chat feedback.
        if (uniqueInteractableId == 0) //this interactable has interactable type from inspector
        {
            if(OnInteract != null)
            {
                OnInteract(this);
            }
            // Actions read selectedObject to know which object they act on. It is cleared right
            // after, so later code does not see a stale object.
            CBActions.instance.selectedObject = gameObject;
            CBActions.instance.ExecuteCBActionSets(onInteractActions);
            // Parses simpleInteractableActions on every call; an empty string is passed to
            // CreateCBActions like any other.
            CBActions.instance.ExecuteCBActions(CBActions.instance.CreateCBActions(simpleInteractableActions));
            CBActions.instance.selectedObject = null;
            if(interactSfx != 0)
            {
                AudioHandler.instance.PlaySound(interactSfx, transform.position);
            }


            if (simpleInteractableType == SimpleInteractableTypes.chatMessage)
            {
                UI_NPCChatBubbles.instance.AddChatBubble(simpleInteractableChatMessage, transform, true);
            }
            else if (simpleInteractableType == SimpleInteractableTypes.chatBubble)
            {
                UI_NPCChatBubbles.instance.AddChatBubble(simpleInteractableChatMessage, transform, 0f, 0f, 0f, true);
            }
            else if (simpleInteractableType == SimpleInteractableTypes.xmlAction)
            {

            }
        }
        else if (uniqueInteractableId == 1) //Interacting with shelves
        {
            // Adds item 164 on every use, with no check for whether it is already held.
            UI_Inventory.instance.AddItem(164);
            UI_Notifications.instance.ShowDefaultNotification("You take a bottle of whiskey.");
        }
        else if (uniqueInteractableId == 2) //Interacting with the chest in the jail
        {
            // The early return skips PlayObjectInteractAnim and reports the interaction as
            // unsuccessful.
            AudioHandler.instance.Play2DSound(49);
            UI_Notifications.instance.ShowDefaultNotification("The chest is locked.");
            return false;
        }
        else if(uniqueInteractableId == 3)
        {
            // Gives item 166 only once: a second use while it is still in the inventory shows the
            // empty message instead.
            if (UI_Inventory.instance.HasItem(166) == false)
            {
                UI_Notifications.instance.ShowItemReceivedNotification(166, Player.instance.transform, transform.position);
                UI_Notifications.instance.ShowDefaultNotification("You find a small key");
                UI_Inventory.instance.AddItem(166);
            }
            else
            {
                UI_Notifications.instance.ShowDefaultNotification("It's empty.");
            }
        }
        //pressure plates
        else if (uniqueInteractableId == 4)
        {

        }
        else if(uniqueInteractableId == 6)
        {
            // Ids 6, 7 and 8 are three levers that pass index 1, 2 or 3 to the same
            // CirclePuzzleLever call.
            GabriusGraveyardCrypt.instance.CirclePuzzleLever(1);
        }
        else if (uniqueInteractableId == 7)
        {
            GabriusGraveyardCrypt.instance.CirclePuzzleLever(2);
        }
        else if (uniqueInteractableId == 8)
        {
            GabriusGraveyardCrypt.instance.CirclePuzzleLever(3);
        }
        else if(uniqueInteractableId == 9) //bank chest
        {
            UI_Bank.instance.Activate();
        }
        else if(uniqueInteractableId == 10) //Ironman: Drink herbal tea at The Sleeping Sheep
        {
            AudioHandler.instance.PlaySound(600, transform.position);
            GFXHandler.instance.PlayEffect(118, transform.position + new Vector3(0, 1, 0));

            GFXHandler.instance.PlayEffect(3, Player.instance.transform.position + new Vector3(0, 1, 0));

            // Adds buff 28 for 120 seconds, or, if it is already active, resets its remaining time
            // to 120 instead of stacking a second copy.
            if (Player.instance.buffs.HasBuff(28) == false)
            {
                Player.instance.buffs.AddBuff(28, 120f);
            }
            else
            {
                Player.instance.buffs.SetBuffTime(28, 120f);
            }
        }
        else if(uniqueInteractableId == 11) //treasure chests
        {
            TreasureChestHandler.instance.Collect(this);
            
        }
        else if(uniqueInteractableId == 12) //Collect wood in tutorial forest
        {
            TutorialForestHandler.instance.Open();
        }
        else if(uniqueInteractableId == 13) // Tutorial forest trap
        {
            // Allowed only with one of the weapon ids 150, 179, 159 or 330 equipped; any other
            // weapon, including none, gets the notification.
            PlayerEquipment.EquipmentSlot weaponSlot = Player.instance.equipment.GetSlot(ItemHandler.ItemType.weapon);
            if (weaponSlot.itemId == 150 || weaponSlot.itemId == 179 || weaponSlot.itemId == 159 || weaponSlot.itemId == 330)
            {
                CinematicMaster3000.instance.StartCinematic(8);
            }
            else
            {
                UI_Notifications.instance.ShowNotification("You need a sharp blade to cut through that.");
            }
        }
        else if(uniqueInteractableId == 14) //treasure chests 5
        {
            UI_Inventory.instance.AddItem(115);
            UI_Notifications.instance.ShowDefaultNotification("You take a rare bottle of whiskey.");
        }
        else if(uniqueInteractableId == 15) //Taproom distillation machine
        {
            // Needs at least 10 of item 220. At quest 10 phase 999 it removes 10 and gives one
            // item 222; at any other phase it starts the interaction with NPC type 62 instead and
            // consumes nothing.
            if (UI_Inventory.instance.HasItem(220, 10))
            {
                int questPhase = QuestHandler.instance.getQuestPhase(10);
                if (questPhase == 999)
                {
                    UI_Inventory.instance.RemoveItem(220, 10);
                    UI_Inventory.instance.AddItem(222);
                }
                else
                {
                    NPCHandler.instance.InteractWithNpc(NPCHandler.instance.GetNpcByTypeId(62));
                }
            }
            else
            {
                UI_Notifications.instance.ShowNotification("You don't have enough barley to use the Distiller (at least 10 required)");
            }
        }
        else if(uniqueInteractableId == 16) //Ironman: Drink swamp water (soul rejuvenation)
        {
            // val is passed only when the buff is first added. Refreshing an active buff resets
            // its time to 10 and leaves its value as it was.
            int val = 10;
            if(Player.instance.buffs.HasBuff(34) == false)
            {
                Player.instance.buffs.AddBuff(34, 10, val);
            }
            else
            {
                Player.instance.buffs.SetBuffTime(34, 10);
            }
            AudioHandler.instance.Play2DSound(609);
        }
        else if (uniqueInteractableId == 17)
        {
            UI_Inventory.instance.AddItem(239); //Get a bottle of magical water
        }
        else if (uniqueInteractableId == 18) //Water the apple tree quest
        {
            // Quest 12 phases: 2 uses the water and advances to 3, 3 respawns NPC 79 if it is
            // missing, 4 shows a message, 999 gives an apple. Any other phase does nothing here
            // but still returns true.
            int phase = QuestHandler.instance.getQuestPhase(12);
            if (phase == 2) //quest just started, attempt to water
            {
                if (UI_Inventory.instance.HasItem(239))
                {
                    // The quest moves to phase 3 before NPC 79 is spawned, so if the spawn fails,
                    // the phase 3 branch spawns it again on the next use.
                    QuestHandler.instance.UpdateQuest(12, 3);
                    UI_Inventory.instance.RemoveItem(239);
                    UI_Notifications.instance.ShowNotification("You attempt to water the tree");
                    NPCHandler.instance.SpawnNpc(79, new Vector3(23, 2, 75));
                    
                }
                else
                {
                    UI_Notifications.instance.ShowNotification("You need some magical water to water the tree");
                }
            }
            else if (phase == 3) //player watered but no one appeared
            {
                if(NPCHandler.instance.GetNpcByTypeId(79) == null) //Tree hasnt sprouted and no one appeared (happens when you reload, or if they dont spawn into the room because you're too far away).
                {
                    NPCHandler.instance.SpawnNpc(79, new Vector3(23, 2, 75));
                }
            }
            else if(phase == 4)
            {
                UI_Notifications.instance.ShowNotification("You have successfully watered the tree.");
            }
            else if(phase == 999)
            {
                UI_Inventory.instance.AddItem(240); //Get an apple from the tree
            }
        }
        else if(uniqueInteractableId == 19) //The book shelf in thornhills castle
        {
            // Quest 13 phase 1 opens dialogue 951, any phase of 2 or higher teleports the player,
            // and phase 0 or below shows the locked message.
            int phase = QuestHandler.instance.getQuestPhase(13);
            if (phase == 1)
            {
                DialogueHandler.instance.StartDialogue(951, gameObject);
            }
            else if (phase >= 2)
            {
                Player.instance.Teleport(new Vector3(1239.5f, 10, 1456));
            }
            else
            {
                UI_Notifications.instance.ShowNotification("It's locked.");
            }
        }
        else if (uniqueInteractableId == 20) //The portrait in thornhills castle
        {
            if(QuestHandler.instance.getQuestPhase(13) == 2)
            {
                DialogueHandler.instance.StartDialogue(954, gameObject);
            }
            else
            {
                DialogueHandler.instance.StartDialogue(950, gameObject);
            }
        }
        else if (uniqueInteractableId == 21) //Taproom secret passage to grimward cave
        {
            // Needs item 375. It then queues five non-cancellable commands: two walks, two forced
            // moves at speed 7 (the first with animation 496) and a final walk, which run in order
            // through the passage.
            if(UI_Inventory.instance.HasItem(375) == true)
            {
                Player.instance.commands.AddCommand(new PlayerCommands.Command_Move { canBeCancelled = false, inputPosition = new Vector3(413, 2, 382) });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_Move { canBeCancelled = false, inputPosition = new Vector3(418, 3, 382.6f) });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = new Vector3(420, 4.37f, 382.5f), speed = 7f, animationId = 496});
                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = new Vector3(423f, 2.3f, 382), speed = 7f });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_Move { canBeCancelled = false, inputPosition = new Vector3(427, 2.5f, 383.5f) });
            }
            else
            {
                UI_Notifications.instance.ShowNotification("u need mapp!!");
            }
        }
        else if(uniqueInteractableId == 22) //Apothecary diary in the apothecary
        {
            // Ids 22, 23 and 24 react only at quest 16 phase 3; at any other phase they do nothing
            // and still return true.
            if(QuestHandler.instance.getQuestPhase(16)==3)
            {
                DialogueHandler.instance.StartDialogue(1251, gameObject);
            }
        }
        else if(uniqueInteractableId == 23) //Distillation machine in the Apothecary
        {
            if(QuestHandler.instance.getQuestPhase(16)==3)
            {
                // The variable poisonidea picks between two dialogues; any value other than 1
                // gives dialogue 1300.
                if(Variables.instance.GetVarIntValue("poisonidea") == 1)
                {
                    DialogueHandler.instance.StartDialogue(1233, gameObject);
                }
                else
                {
                    DialogueHandler.instance.StartDialogue(1300, gameObject);
                }
            }
        }
        else if(uniqueInteractableId == 24) //Apothecary's densely packed bookshelf of poison knowledge
        {
            if (QuestHandler.instance.getQuestPhase(16) == 3)
            {
                DialogueHandler.instance.StartDialogue(1226, gameObject);
            }
        }
        else if(uniqueInteractableId == 25) //thornhill jail prison bars
        {
            // The first use, while the variable is 0, plays the dialogue and sets the variable to
            // 1. From then on, the door opens only while an NPC of type 121 exists, which moves
            // quest 16 to phase 7 and starts cinematic 19.
            if(Variables.instance.GetVarIntValue("ThornhillJailGuardDialogue") == 0)
            {
                DialogueHandler.instance.StartDialogue(1287, gameObject); //Gareth is standing guard in our absence. We best return to the surface and try again.
                Variables.instance.SetVarInt("ThornhillJailGuardDialogue", 1);
            }
            else if(NPCHandler.instance.GetNpcByTypeId(121) != null)
            {
                //can open
                QuestHandler.instance.UpdateQuest(16, 7);
                CinematicMaster3000.instance.StartCinematic(19);
            }
            else
            {
                DialogueHandler.instance.StartDialogue(1293, gameObject);
            }
        }
        else if(uniqueInteractableId == 27) //Throahgtas mansion cupboard
        {
            // Ids 27 and 29 use the same pattern: give the item once and show a notification, and
            // show the empty message while it is still held.
            if (UI_Inventory.instance.HasItem(321) == false)
            {
                UI_Inventory.instance.AddItem(321);
                UI_Notifications.instance.ShowItemReceivedNotification(321, Player.instance.transform, transform.position);
                UI_Notifications.instance.ShowNotification("You find a rusty nail.");
            }
            else
            {
                UI_Notifications.instance.ShowNotification("Nothing interesting here.");
            }
        }
        else if(uniqueInteractableId == 28)
        {
            UI_Notifications.instance.ShowNotification("It's locked.");
            AudioHandler.instance.Play2DSound(603);
        }
        else if(uniqueInteractableId == 29) //Throakgtas mansion laboratory part2 chest with key
        {
           if(UI_Inventory.instance.HasItem(323) == false)
            {
                UI_Inventory.instance.AddItem(323);
                UI_Notifications.instance.ShowItemReceivedNotification(323, Player.instance.transform, transform.position);
                UI_Notifications.instance.ShowNotification("You find a key.");
            }
           else
            {
                UI_Notifications.instance.ShowNotification("Nothing interesting here.");
            }
        }
        else if(uniqueInteractableId == 30) //Analyzing egg in the apothecary
        {
            NPC n = NPCHandler.instance.GetNpcByTypeId(120);
            if(n != null)
            {
                NPCHandler.instance.InteractWithNpc(n);
            }
        }
        //Cursed sword sitting stuck in an altar, out of bounds near spawn
        else if(uniqueInteractableId == 31)
        {
            // Two forced moves toward the object (0.5 above it, then onto it), followed by buff
            // 13. The buff is added now, while the moves are only queued and still to run.
            Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = transform.position + new Vector3(0, 0.5f, 0), speed = 5f, animationId = 496});
            Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = transform.position, speed = 7f, animationId = 523}); //523 = try and push
            Player.instance.buffs.AddBuff(13);
        }
        else if(uniqueInteractableId == 32) //Ilmars chest
        {
                // Calls the four-argument AddItem overload with quantity 1 and the flags false and
                // true.
                UI_Inventory.instance.AddItem(334, 1, false, true); //Drachenmet (ID-334) always a rare drop
        }
        else if(uniqueInteractableId == 33) //brick cross roads roots slide
        {
            // Reads its path from children named 1 to 4: start, slide, middle and end. Child 1 is
            // one end of the crossing and child 4 the other.
            Vector3 start = Utils.GetChildGameObjectByName(this.gameObject, "1").transform.position;
            Vector3 slide = Utils.GetChildGameObjectByName(this.gameObject, "2").transform.position;
            Vector3 middle = Utils.GetChildGameObjectByName(this.gameObject, "3").transform.position;
            Vector3 end = Utils.GetChildGameObjectByName(this.gameObject, "4").transform.position;
            List<Vector3> road = new List<Vector3>();
            // This first idle command sets overrideQueue, so it takes precedence over whatever the
            // player had queued. All later commands in this branch are appended after it.
            Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation { overrideQueue = true, canBeCancelled = false, animationId = Player.instance.animations.GetIdleAnimation(), timer = 0.15f });
            // The side is chosen by distance: within 4 units of start the route runs start to end;
            // otherwise, within 4 of end, it runs in reverse. If neither holds, road stays empty
            // and no approach walk is queued.
            if (Vector3.Distance(Player.instance.transform.position, start) <4)
            {
                Debug.Log("Startside");
                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = start, animationId = Player.instance.animations.anim_walk, speed = 3f });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation { canBeCancelled = false, animationId = Player.instance.animations.GetIdleAnimation(), timer = 0.15f });

                Player.instance.commands.AddCommand(new PlayerCommands.Command_LookAtPosition { canBeCancelled = false, pos = end });
                road = new List<Vector3> { slide, middle, end };
            }
            else if (Vector3.Distance(Player.instance.transform.position, end) < 4)
            {
                Debug.Log("otherside");
                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = end, animationId = Player.instance.animations.anim_walk, speed = 3f });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation { canBeCancelled = false, animationId = Player.instance.animations.GetIdleAnimation(), timer = 0.15f });

                Player.instance.commands.AddCommand(new PlayerCommands.Command_LookAtPosition { canBeCancelled = false, pos = start });
                road = new List<Vector3> { middle, slide, start };
            }
            // Range(0, 101) on ints gives 0 to 100 inclusive, so values 81 to 100 (20 of 101,
            // about 19.8%) take the fall-into-water route instead of the normal crossing.
            int x = UnityEngine.Random.Range(0, 101);
            if (x > 80)
            {
                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = slide, speed = 7f, animationId = 546, delayTimer = .4f});

                // Children water1 and water2 mark the fall path. The second point is raised 1 unit
                // so the splash effect and the preceding move sit above the water surface.
                Vector3 towater1 = Utils.GetChildGameObjectByName(this.gameObject, "water1").transform.position;
                Vector3 towater2 = Utils.GetChildGameObjectByName(this.gameObject, "water2").transform.position + new Vector3(0, 1, 0);
                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = towater1, speed = 5f});
                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = towater2, speed = 5f });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayGfx { gfxId = 53, pos = towater2 });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = Utils.GetChildGameObjectByName(this.gameObject, "water2").transform.position, speed = 5f });

                // The climb-out target is the path grid node nearest the slide point.
                Vector3 outofwater = FenreTo.RayCasterGrid.instance.FindNearestNode(slide).Value;
                Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation { canBeCancelled = false, animationId = 547, timer = 0.15f });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_LookAtPosition { canBeCancelled = false, pos = outofwater });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = outofwater, speed = 1.5f, animationId = 548 });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation { canBeCancelled = false, animationId = Player.instance.animations.GetIdleAnimation(), timer = 0.15f});

                // Sound 472 plays now, at the moment of interaction, not when the queued fall
                // reaches the water.
                AudioHandler.instance.Play2DSound(472);
            }
            else
            {
                // Each step queues a forced move with animation 545 after a 0.4 second delay, plus
                // a short idle. The sound call runs immediately, so all the step sounds play at
                // the time of interaction rather than with their steps.
                foreach (Vector3 step in road)
                {
                    Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = step, speed = 7f, animationId = 545, delayTimer = .4f });
                    Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation { canBeCancelled = false, animationId = Player.instance.animations.GetIdleAnimation(), timer = 0.15f});
                    AudioHandler.instance.Play2DSound(473);
                }
            }
        }
        else if (uniqueInteractableId == 39) //Crypt flooded passageway slide mouth open
        {
            // Reads six children, 1 to 6, as start, wading-in point, three middle points and end.
            // The side is chosen with a 6-unit radius instead of 4.
            Vector3 start = Utils.GetChildGameObjectByName(this.gameObject, "1").transform.position;
            Vector3 wadinginto = Utils.GetChildGameObjectByName(this.gameObject, "2").transform.position;
            Vector3 middle1 = Utils.GetChildGameObjectByName(this.gameObject, "3").transform.position;
            Vector3 middle2 = Utils.GetChildGameObjectByName(this.gameObject, "4").transform.position;
            Vector3 middle3 = Utils.GetChildGameObjectByName(this.gameObject, "5").transform.position;
            Vector3 end = Utils.GetChildGameObjectByName(this.gameObject, "6").transform.position;
            List<Vector3> road = new List<Vector3>();
            Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation { overrideQueue = true, canBeCancelled = false, animationId = Player.instance.animations.GetIdleAnimation(), timer = 0.15f });
            if (Vector3.Distance(Player.instance.transform.position, start) < 6)
            {
                Debug.Log("Startside");
                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = start, animationId = Player.instance.animations.anim_walk, speed = 3f });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation { canBeCancelled = false, animationId = Player.instance.animations.GetIdleAnimation(), timer = 0.15f });

                Player.instance.commands.AddCommand(new PlayerCommands.Command_LookAtPosition { canBeCancelled = false, pos = end });
                road = new List<Vector3> { wadinginto, middle1, middle2, middle3, end };
            }
            else if (Vector3.Distance(Player.instance.transform.position, end) < 6)
            {
                Debug.Log("otherside");
                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = end, animationId = Player.instance.animations.anim_walk, speed = 3f });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation { canBeCancelled = false, animationId = Player.instance.animations.GetIdleAnimation(), timer = 0.15f });

                Player.instance.commands.AddCommand(new PlayerCommands.Command_LookAtPosition { canBeCancelled = false, pos = start });
                road = new List<Vector3> { middle3, middle2, middle1, wadinginto, start };
            }
            int x = UnityEngine.Random.Range(1, 101);
            if (x  <0)
            {
                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = wadinginto, speed = 7f, animationId = 546, delayTimer = .4f });

                Vector3 outofwater = FenreTo.RayCasterGrid.instance.FindNearestNode(wadinginto).Value;
                Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation { canBeCancelled = false, animationId = 547, timer = 0.15f });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_LookAtPosition { canBeCancelled = false, pos = outofwater });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = outofwater, speed = 1.5f, animationId = 548 });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation { canBeCancelled = false, animationId = Player.instance.animations.GetIdleAnimation(), timer = 0.15f });
            }
            else
            {
                // Queues a forced move and a short idle for each of the five points in order;
                // sound 905 is played immediately, once per point.
                foreach (Vector3 step in road)
                {
                    Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = step, speed = 7f, animationId = 545, delayTimer = .4f });
                    Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation { canBeCancelled = false, animationId = Player.instance.animations.GetIdleAnimation(), timer = 0.15f });
                    AudioHandler.instance.Play2DSound(905);
                }
            }
        }
        else if (uniqueInteractableId == 40) //Crypt flooded passageway slide mouth open
        {
            // Same sequence as id 39, for a second passage object with its own children 1 to 6.
            Vector3 start = Utils.GetChildGameObjectByName(this.gameObject, "1").transform.position;
            Vector3 wadinginto = Utils.GetChildGameObjectByName(this.gameObject, "2").transform.position;
            Vector3 middle1 = Utils.GetChildGameObjectByName(this.gameObject, "3").transform.position;
            Vector3 middle2 = Utils.GetChildGameObjectByName(this.gameObject, "4").transform.position;
            Vector3 middle3 = Utils.GetChildGameObjectByName(this.gameObject, "5").transform.position;
            Vector3 end = Utils.GetChildGameObjectByName(this.gameObject, "6").transform.position;
            List<Vector3> road = new List<Vector3>();
            Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation { overrideQueue = true, canBeCancelled = false, animationId = Player.instance.animations.GetIdleAnimation(), timer = 0.15f });
            if (Vector3.Distance(Player.instance.transform.position, start) < 6)
            {
                Debug.Log("Startside");
                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = start, animationId = Player.instance.animations.anim_walk, speed = 3f });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation { canBeCancelled = false, animationId = Player.instance.animations.GetIdleAnimation(), timer = 0.15f });

                Player.instance.commands.AddCommand(new PlayerCommands.Command_LookAtPosition { canBeCancelled = false, pos = end });
                road = new List<Vector3> { wadinginto, middle1, middle2, middle3, end };
            }
            else if (Vector3.Distance(Player.instance.transform.position, end) < 6)
            {
                Debug.Log("otherside");
                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = end, animationId = Player.instance.animations.anim_walk, speed = 3f });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation { canBeCancelled = false, animationId = Player.instance.animations.GetIdleAnimation(), timer = 0.15f });

                Player.instance.commands.AddCommand(new PlayerCommands.Command_LookAtPosition { canBeCancelled = false, pos = start });
                road = new List<Vector3> { middle3, middle2, middle1, wadinginto, start };
            }
            int x = UnityEngine.Random.Range(1, 101);
            if (x < 0)
            {
                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = wadinginto, speed = 7f, animationId = 546, delayTimer = .4f });
                
                Vector3 outofwater = FenreTo.RayCasterGrid.instance.FindNearestNode(wadinginto).Value;
                Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation { canBeCancelled = false, animationId = 547, timer = 0.15f });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_LookAtPosition { canBeCancelled = false, pos = outofwater });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = outofwater, speed = 1.5f, animationId = 548 });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation { canBeCancelled = false, animationId = Player.instance.animations.GetIdleAnimation(), timer = 0.15f });
            }
            else
            {
                // Five steps, each a forced move with a 0.4 second delay and an idle; the five
                // sound calls all happen now.
                foreach (Vector3 step in road)
                {
                    Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = step, speed = 7f, animationId = 545, delayTimer = .4f });
                    Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation { canBeCancelled = false, animationId = Player.instance.animations.GetIdleAnimation(), timer = 0.15f });
                    AudioHandler.instance.Play2DSound(905);
                }
            }
        }
        else if (uniqueInteractableId == 34)
        {
            UI_ArtisanOrders.instance.Activate(); //Open artisan orders interface
        }
        else if (uniqueInteractableId == 35) //Novice dungeon crypt entrance during Noveice quest
        {
            // At quest 2 phase 0 this opens the interaction with NPC type 13; at any other phase
            // it teleports the player to a fixed point.
            if(QuestHandler.instance.getQuestPhase(2)==0)
            {
                NPCHandler.instance.InteractWithNpc(NPCHandler.instance.GetNpcByTypeId(13)); //Interact with architect's ghost
            }
            else
            {
                Player.instance.Teleport(new Vector3(1403f, 2, 1486));
            }
            
        }
        else if (uniqueInteractableId == 36)//Novice dungeon broken pillar roots
        {
            // Four children, 1 to 4, mark the route: before the jump, on the log, after the jump
            // and on the stones.
            Vector3 start = Utils.GetChildGameObjectByName(this.gameObject, "1").transform.position;//before jump
            Vector3 onLog = Utils.GetChildGameObjectByName(this.gameObject, "2").transform.position;//on log
            Vector3 JumpOff = Utils.GetChildGameObjectByName(this.gameObject, "3").transform.position;//After jump
            Vector3 end = Utils.GetChildGameObjectByName(this.gameObject, "4").transform.position; //on stones
            Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation { overrideQueue = true, canBeCancelled = false, animationId = Player.instance.animations.GetIdleAnimation(), timer = 0.15f });
            // A side is matched only within 4 units horizontally and 1 unit vertically, so
            // standing near a point on a different floor level does not count.
            if (Vector3.Distance(Player.instance.transform.position, start) < 4 && Mathf.Abs(start.y - Player.instance.transform.position.y)<1)
            {
                Debug.Log("Startside");
                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = start, animationId = Player.instance.animations.anim_walk, speed = 3f });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = onLog, animationId = Player.instance.animations.anim_walk, speed = 3f });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation { canBeCancelled = false, animationId = Player.instance.animations.GetIdleAnimation(), timer = 0.15f });

                Player.instance.commands.AddCommand(new PlayerCommands.Command_LookAtPosition { canBeCancelled = false, pos = end, timer = 0.25f });
                // The jump itself is a forced move to JumpOff at speed 2 with animation 595; the
                // reverse route uses animation 596 to the log.
                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = JumpOff, animationId = 595, speed = 2f});

                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = end, animationId = Player.instance.animations.anim_walk, speed = 3f });   
            }
            else if(Vector3.Distance(Player.instance.transform.position, end) < 4 && Mathf.Abs(end.y - Player.instance.transform.position.y) < 1)
            {
                Debug.Log("otherside");
                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = end, animationId = Player.instance.animations.anim_walk, speed = 3f });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = JumpOff, animationId = Player.instance.animations.anim_walk, speed = 3f });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation { canBeCancelled = false, animationId = Player.instance.animations.GetIdleAnimation(), timer = 0.15f });

                Player.instance.commands.AddCommand(new PlayerCommands.Command_LookAtPosition { canBeCancelled = false, pos = end, timer = 0.25f });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = onLog, animationId = 596, speed = 2f });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = start, animationId = Player.instance.animations.anim_walk, speed = 3f });
            }
                // Appended whether or not a side matched, so with no match the player only plays
                // idle animations.
                Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation { canBeCancelled = false, animationId = Player.instance.animations.GetIdleAnimation(), timer =0.15f});
        }
        else if(uniqueInteractableId == 37)
        {
            Vector3 start = Utils.GetChildGameObjectByName(this.gameObject, "1").transform.position;
            Vector3 slideInto = Utils.GetChildGameObjectByName(this.gameObject, "2").transform.position;
            Vector3 rollPotBack = Utils.GetChildGameObjectByName(this.gameObject, "3").transform.position;
            Vector3 end = Utils.GetChildGameObjectByName(this.gameObject, "4").transform.position;
            // Unlike the other crossings, the opening idle override lasts 0.01 seconds rather than
            // 0.15.
            Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation { overrideQueue = true, canBeCancelled = false, animationId = Player.instance.animations.GetIdleAnimation(), timer = 0.01f });
            // Same side test as id 36: within 4 units and less than 1 unit of height difference.
            // Each leg turns to face its target before the forced move.
            if (Vector3.Distance(Player.instance.transform.position, start) < 4 && Mathf.Abs(start.y - Player.instance.transform.position.y) < 1)
            {
                Debug.Log("Startside");
                Player.instance.commands.AddCommand(new PlayerCommands.Command_LookAtPosition { canBeCancelled = false, pos = start, timer = 0.15f});
                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = start, animationId = Player.instance.animations.anim_walk, speed = 3f });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_LookAtPosition { canBeCancelled = false, pos = slideInto, timer = 0.15f });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = slideInto, animationId = Player.instance.animations.anim_walk, speed = 3f });

                Player.instance.commands.AddCommand(new PlayerCommands.Command_LookAtPosition { canBeCancelled = false, pos = rollPotBack, timer = 0.15f });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = rollPotBack, animationId = Player.instance.animations.anim_run, speed = 5f});

                Player.instance.commands.AddCommand(new PlayerCommands.Command_LookAtPosition { canBeCancelled = false, pos = end, timer = 0.15f });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = end, animationId = Player.instance.animations.anim_run, speed = 5f});

                Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation { canBeCancelled = false, animationId = Player.instance.animations.GetIdleAnimation(), timer = 0.15f});
            }
            else if (Vector3.Distance(Player.instance.transform.position, end) < 4 && Mathf.Abs(end.y - Player.instance.transform.position.y) < 1)
            {
                Debug.Log("otherside");
                Player.instance.commands.AddCommand(new PlayerCommands.Command_LookAtPosition { canBeCancelled = false, pos = end, timer = 0.15f });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = end, animationId = Player.instance.animations.anim_walk, speed = 3f });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_LookAtPosition { canBeCancelled = false, pos = rollPotBack, timer = 0.15f });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = rollPotBack, animationId = Player.instance.animations.anim_walk, speed = 3f });

                Player.instance.commands.AddCommand(new PlayerCommands.Command_LookAtPosition { canBeCancelled = false, pos = slideInto, timer = 0.15f });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = slideInto, animationId = Player.instance.animations.anim_run, speed = 5f});
                Player.instance.commands.AddCommand(new PlayerCommands.Command_LookAtPosition { canBeCancelled = false, pos = start, timer = 0.15f });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = start, animationId = Player.instance.animations.anim_run, speed = 5f });

                Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation { canBeCancelled = false, animationId = Player.instance.animations.GetIdleAnimation(), timer = 0.15f});
            }
            // A closing idle is always queued; after a matched route it follows the idle already
            // queued at the end of that route.
            Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation { canBeCancelled = false, animationId = Player.instance.animations.GetIdleAnimation(), timer = 0.15f });
        }

        // Runs for every id except the two early false returns, including ids that have no branch
        // of their own.
        PlayObjectInteractAnim();
        return true;
    }

    /// <summary>
    /// Called when an inventory item is used on this object. The item id comes from the inventory's
    /// current usingItemSlot, so that slot must be set before the call.
    /// </summary>
    internal void OnUseItem()
    {
        Debug.Log("usuingite");
        if(OnUseItemInteract!=null)
        {
            OnUseItemInteract(this, UI_Inventory.instance.usingItemSlot.itemId);
        }
        else
        {
            UI_Chatbox.instance.AddChatMessage("Nothing interesting happens.");
        }
    }

    /// <summary>
    /// Finds the EasyAnimator on this GameObject the first time it is needed and keeps it in
    /// eAnimator for later calls. Nothing plays if none exists or the animation id is 0.
    /// </summary>
    public void PlayObjectInteractAnim()
    {
        if (objectInteractAnimation != 0) //If there's an animation set, play it
        {
            if (eAnimator == null)
                eAnimator = GetComponent<EasyAnimator>();

            if (eAnimator != null)
            {
                eAnimator.PlayAnimation(objectInteractAnimation);
            }
        }
    }


    /// <summary>
    /// Picks a standing point that the path grid can reach. Interact positions count only if the
    /// grid has a node within 1.5 units of them; for example, a marker 0.4 from a node is kept and
    /// one 2.0 away is dropped. The closest kept marker to fromPos wins.
    /// </summary>
    public Vector3 GetInteractPositionPathNode(Transform fromPos)
    {
        List<Transform> nodes = new List<Transform>();
        foreach(Transform t in interactPositions)
        {
            if (t != null)
            {
                // Null entries, such as destroyed marker transforms, are skipped rather than
                // breaking the search.
                Vector3? n = FenreTo.RayCasterGrid.instance.FindNearestNode(t.position);
                if (n.HasValue && Vector3.Distance(n.Value, t.position) < 1.5f)
                {
                    nodes.Add(t);
                }
            }
        }
        if(nodes.Count > 0)
        {
            Transform result = Utils.GetClosestTransform(nodes.ToArray(), fromPos.position);
            if (result != null)
            {
                return result.position;
            }
        }
        // When no marker qualifies, falls back to the grid node nearest the object itself, and
        // then to the raw object position if the grid returns none.
        Vector3? node = FenreTo.RayCasterGrid.instance.FindNearestNode(transform.position);
        if (node.HasValue)
        {
            return FenreTo.RayCasterGrid.instance.FindNearestNode(transform.position).Value;
        }
        return transform.position;
    }

    /// <summary>
    /// Unlike GetInteractPositionPathNode, takes the closest marker without checking the path grid,
    /// and uses the object position if the helper returns null.
    /// </summary>
    public Vector3 GetInteractPosition(Transform fromPos)
    {
        Transform result = Utils.GetClosestTransform(interactPositions.ToArray(), fromPos.position);
        if(result != null)
        {
            return result.position;
        }

        return transform.position;
    }

    /// <summary>
    /// Virtual, so subclasses can add conditions. The base version returns false when disabled or
    /// when generatedChecks fail, and true otherwise.
    /// </summary>
    public virtual bool CanInteract()
    {
        if (disabled)
            return false;

        // The checks read selectedObject to find the object they test; it is cleared on both the
        // pass and the fail path before returning.
        CBActions.instance.selectedObject = this.gameObject;
        if(CBActions.instance.CheckCBChecks(generatedChecks, this) == false)
        {
            CBActions.instance.selectedObject = null;
            if (checksFailedChatMessage != null && checksFailedChatMessage != "")
            {
                UI_NPCChatBubbles.instance.AddChatBubble(checksFailedChatMessage, transform, true);
            }
            if (checksFailedActions != null && checksFailedActions != "")
            {
                // This passes the raw string to ExecuteCBActions, while Interact first converts
                // simpleInteractableActions with CreateCBActions.
                CBActions.instance.ExecuteCBActions(checksFailedActions);
            }
            return false;
        }
        CBActions.instance.selectedObject = null;

        return true;
    }
}
