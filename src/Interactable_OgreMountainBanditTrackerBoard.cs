/*
 * Reacts to interaction according to the phase of quest 120. At phase 999 it opens the
 * UI_AmbusherRewards window; at any other phase NPC 9171 speaks a chat bubble and turns to face
 * the player.
 */
using UnityEngine;

public class Interactable_OgreMountainBanditTrackerBoard : Interactable
{
    public override void Start()
    {
        base.Start();
        OnInteract += OverrideInteract;
    }

    void OverrideInteract(Interactable i)
    {
        if(QuestHandler.instance.getQuestPhase(120) == 999)
        {
            UI_AmbusherRewards.instance.Activate();
        } 
        else if(QuestHandler.instance.getQuestPhase(120) == 0)
        {
            // Phase 0 gets a line directing the player to talk to NPC 9171; any phase other than 0
            // and 999 gets the line in the else branch instead.
            UI_NPCChatBubbles.instance.AddChatBubble("Greetings, friend! If you have business here, you should speak to me.", NPCHandler.instance.GetNpcByTypeId(9171).transform);
            NPCHandler.instance.GetNpcByTypeId(9171).LookAtPositionSmooth(Utils.PlayerPosition());
        } 
        else
        {
            UI_NPCChatBubbles.instance.AddChatBubble("Greetings, friend! Any news from the north?", NPCHandler.instance.GetNpcByTypeId(9171).transform);
            NPCHandler.instance.GetNpcByTypeId(9171).LookAtPositionSmooth(Utils.PlayerPosition());
        }
    }
}
