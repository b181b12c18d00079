/*
 * Handles a corpse pile whose text, action label and one-time loot depend on the phase of quest 87
 * and a saved variable. Start subscribes the two interaction handlers. Through InvokeRepeating it
 * also refreshes actionName every 2 seconds starting at once, so the label follows phase changes.
 */
using UnityEngine;

public class Interactable_SvenCorpsePile : Interactable
{
    public override void Start()
    {
        base.Start();
        this.OnInteract += this.Interactable_SvenCorpsePile_OnInteract;
        this.OnUseItemInteract += this.Interactable_SvenCorpsePile_OnUseItemInteract;
        // The method is found by this exact name string, so renaming it without updating the
        // string stops the label refresh.
        base.InvokeRepeating("SetInteractableActionTextWeShouldReallyHaveABetterWayToDoThisUgh", 0f, 2f);
    }

    /// <summary>
    /// itemId is ignored. Any item gives the same text as a plain interaction outside phase 999,
    /// and this path never hands out corpses.
    /// </summary>
    private void Interactable_SvenCorpsePile_OnUseItemInteract(Interactable i, int itemId)
    {
        if (QuestHandler.instance.getQuestPhase(DataLists.Quests._87) == 3)
        {
            // The first bubble appears over the pile after 0.1 s, and the second appears over the
            // player after 4.5 s.
            DelayedActions.instance.AddAction(new DelayedActions.DelayedAction { chat = "Sven seems to have a stockpile of corpses for experiments, these are not infected with the plague though.", timer = 0.1f, transform = transform, actionType = DelayedActions.ActionType.ChatBubble });
            DelayedActions.instance.AddAction(new DelayedActions.DelayedAction { chat = "The plague corpses I'm looking for should be southeast of here.", timer = 4.5f, transform = Player.instance.transform, actionType = DelayedActions.ActionType.ChatBubble });
            return;
        }
        UI_NPCChatBubbles.instance.AddChatBubble("The apothecary has quite the supply of corpses in his backyard..", transform, true);
    }
    private void SetInteractableActionTextWeShouldReallyHaveABetterWayToDoThisUgh()
    {
        if (QuestHandler.instance.getQuestPhase(87) == 999)
            actionName = "Take";
        else actionName = "Examine";
    }
    private void Interactable_SvenCorpsePile_OnInteract(Interactable i)
    {
        // The loot is given once. The variable is set to 1 afterwards, so later interactions in
        // phase 999 skip this block, fail the phase 3 test and fall through to the default bubble.
        if (QuestHandler.instance.getQuestPhase(DataLists.Quests._87) == 999 && Variables.instance.GetVarIntValue("ThornhillSvenCorpsePile") == 0)
        {
            UI_Inventory.instance.AddItem(DataLists.Items._1790, 1, true, true);
            UI_Inventory.instance.AddItem(DataLists.Items._1791, 1, true, true);
            UI_Chatbox.instance.AddChatMessage("You pick up some corpses from the pile.", UI_Chatbox.MessageType.gameplay);
            CraftingHandler.instance.LearnCraftingRecipe(DataLists.Items._1790);
            CraftingHandler.instance.LearnCraftingRecipe(DataLists.Items._1791);
            Variables.instance.SetVarInt("ThornhillSvenCorpsePile", 1);
            return;
        }
        if (QuestHandler.instance.getQuestPhase(DataLists.Quests._87) == 3)
        {
            DelayedActions.instance.AddAction(new DelayedActions.DelayedAction { chat = "Sven seems to have a stockpile of corpses for experiments, these are not infected with the plague though.", timer = 0.1f, transform = transform, actionType = DelayedActions.ActionType.ChatBubble });
            DelayedActions.instance.AddAction(new DelayedActions.DelayedAction { chat = "The plague corpses I'm looking for should be southeast of here.", timer = 4.5f, transform = Player.instance.transform, actionType = DelayedActions.ActionType.ChatBubble });
            return;
        }
        UI_NPCChatBubbles.instance.AddChatBubble("The apothecary has quite the supply of corpses in his backyard..", transform, true);
    }
}
