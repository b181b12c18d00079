/*
 * One pedestal of a dragon-stone puzzle whose changes happen only at phase 4 of quest 121. Placing
 * item 1346 on an empty pedestal, or taking it back, updates several things together. These are
 * hasEgg, the position state ("1" or "0"), the egg visual, the DragonSlayerEggPuzzleHandler
 * notice, the inventory and the DragonBallsInSlots counter. The handler's activatedSlotIds,
 * burningSlotId and highlightedSlotId decide what an empty pedestal says. The setters at the end
 * switch the highlight, fire and activated visuals.
 */
using UnityEngine;

public class Interactable_DragonSlayerEggPuzzleSlot : Interactable
{
    internal bool hasEgg = false;
    internal bool isActivated = false;

    public GameObject highlighted;
    public GameObject gfxToRemove;
    public GameObject activatedVisual;
    public GameObject egg;

    public int slotid;

    /// <summary>
    /// Start turns all four visuals off, which needs every one assigned. A saved "1" then restores
    /// the stone and reports it to the handler, without touching the inventory or the counter.
    /// </summary>
    public override void Start()
    {
        base.Start();
        OnInteract += InteractOverride;
        OnUseItemInteract += OverrideUseItemInteract;
        highlighted.SetActive(false);
        gfxToRemove.SetActive(false);
        activatedVisual.SetActive(false);
        egg.SetActive(false);
        // The state is keyed by transform.position, so the pedestal must stay where it is and no
        // two pedestals may share a position.
        if (PositionStatesHandler.instance.GetState(transform.position) == "1")
        {
            hasEgg = true;
            egg.SetActive(true);
            DragonSlayerEggPuzzleHandler.Instance?.NotifyEggPlaced(this);
        }
    }

    private void InteractOverride(Interactable i)
    {
        // Below and above phase 4 the pedestal only shows a message. Taking a stone back works at
        // exactly phase 4.
        if (QuestHandler.instance.getQuestPhase(121) < 4)
        {
            UI_NPCChatBubbles.instance.AddChatBubble("A pedestal with strange markings, you cannot guess what it's for.", transform);

        }
        else if (QuestHandler.instance.getQuestPhase(121) == 4)
        {
            if (hasEgg)
            {
                AudioHandler.instance.Play2DSound(1130);
                UI_NPCChatBubbles.instance.AddChatBubble("You remove the dragon stone from the pedestal.", transform);
                hasEgg = false;
                PositionStatesHandler.instance.SetState(transform.position, "0");
                egg.SetActive(hasEgg);
                DragonSlayerEggPuzzleHandler.Instance?.NotifyEggRemoved(this);

                // Giving item 1346 back and lowering the counter mirror the placing branch in
                // OverrideUseItemInteract.
                UI_Inventory.instance.AddItem(1346, 1, true, true);
                Variables.instance.DecreaseVarInt("DragonBallsInSlots");
            }
            else
            {
                // These reads use Instance without ?., so a handler must exist at this point. The
                // tests run in the order activated, burning, highlighted. A slot listed as
                // activated gets the hum message even if it is also the burning or highlighted
                // slot.
                if (DragonSlayerEggPuzzleHandler.Instance.activatedSlotIds.Contains(slotid))
                {
                    UI_NPCChatBubbles.instance.AddChatBubble("The pedestal continues to hum with magical energy!", transform);
                }
                else if(DragonSlayerEggPuzzleHandler.Instance.burningSlotId == slotid)
                {
                    UI_NPCChatBubbles.instance.AddChatBubble("A strange red energy suddenly marks this pedestal...", transform);
                }
                else if(DragonSlayerEggPuzzleHandler.Instance.highlightedSlotId == slotid)
                {
                    UI_NPCChatBubbles.instance.AddChatBubble("A strange blue energy suddenly marks this pedestal...", transform);
                }
                else 
                { 
                    UI_NPCChatBubbles.instance.AddChatBubble("A pedestal with strange markings, you could try placing one of the dragon stones here?", transform);
                }
            }
        }
        else if (QuestHandler.instance.getQuestPhase(121) > 4)
        {
            UI_NPCChatBubbles.instance.AddChatBubble("Now that the entrance is open, it's best to leave this be.", transform);
        }
    }

    /// <summary>
    /// Any item other than 1346, or any item outside phase 4, gets the same "Nothing interesting
    /// happens." reply.
    /// </summary>
    private void OverrideUseItemInteract(Interactable i, int itemId)
    {
        if (QuestHandler.instance.getQuestPhase(121) == 4)
        {
            if (itemId == 1346)
            {
                // A second stone on a filled pedestal is refused, so each pedestal adds at most
                // one to DragonBallsInSlots.
                if (!hasEgg)
                {
                    AudioHandler.instance.Play2DSound(1129);
                    UI_NPCChatBubbles.instance.AddChatBubble("You place the dragon stone upon the pedestal.", transform);
                    hasEgg = true;
                    PositionStatesHandler.instance.SetState(transform.position, "1");
                    egg.SetActive(hasEgg);
                    DragonSlayerEggPuzzleHandler.Instance?.NotifyEggPlaced(this);

                    UI_Inventory.instance.RemoveItem(1346);
                    Variables.instance.IncreaseVarInt("DragonBallsInSlots");
                }
                else
                {
                    UI_NPCChatBubbles.instance.AddChatBubble("There is already a dragon stone on this pedestal.", transform);
                }
            }
            else
            {
                UI_NPCChatBubbles.instance.AddChatBubble("Nothing interesting happens.", transform);
            }
        }
        else
        {
            UI_NPCChatBubbles.instance.AddChatBubble("Nothing interesting happens.", transform);
        }
    }

    public void SetId(int newId)
    {
        slotid = newId;
    }

    /// <summary>
    /// Highlights the pedestal.
    /// </summary>
    public void SetHighlighted(bool value)
    {
        // Unlike Start, these setters skip a visual that is not assigned.
        if (highlighted != null)
        {
            highlighted.SetActive(value);
        }
    }
    /// <summary>
    /// Set's the slot on fire (ie an egg is there)
    /// </summary>
    public void SetOnFire(bool value)
    {
        if (gfxToRemove != null)
        {
            gfxToRemove.SetActive(value);
        }
    }
    /// <summary>
    /// Sets the platform as aligned (when crystal has decided this pedestal is correct)
    /// </summary>
    public void SetActivated(bool value)
    {
        // isActivated is recorded even when activatedVisual is not assigned.
        isActivated = value;
        if (activatedVisual != null)
        {
            activatedVisual.SetActive(value);
        }
    }
}
