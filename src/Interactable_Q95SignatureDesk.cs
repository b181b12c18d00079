/*
 * A desk that signs a contract for quest 95. Using item _1803 on it during phase 1 swaps that item
 * for _1804, plays a sound and moves the quest to phase 2. Any other item or phase, and a plain
 * interaction, only shows a chat bubble.
 */
using UnityEngine;

public class Interactable_Q95SignatureDesk : Interactable
{
    /// <summary>
    /// Set to true on signing; nothing in this class reads it.
    /// </summary>
    public bool gotContract;
    /// <summary>
    /// Holds the desk's position as captured at Start; this class does not read it afterwards.
    /// </summary>
    public Vector3 startPosition;
    public override void Start()
    {
        base.Start();

        OnInteract += OverrideInteract;
        OnUseItemInteract += OverrideUseItemInteract;
        
        startPosition = transform.position;
    }

    private void OverrideInteract(Interactable i)
    {
        UI_NPCChatBubbles.instance.AddChatBubble("A desk used to sign contracts.", transform, true);
    }

    private void OverrideUseItemInteract(Interactable i, int itemId)
    {
        // Both the item and the phase must match. Once the quest is at phase 2, using _1803 again
        // only gives the warning.
        if (itemId == DataLists.Items._1803 && QuestHandler.instance.getQuestPhase(95) == 1)
        {
            UI_NPCChatBubbles.instance.AddChatBubble("You sign the contract.", transform, true);
            gotContract = true;
            UI_Inventory.instance.AddItem(DataLists.Items._1804, 1);
            UI_Inventory.instance.RemoveItem(DataLists.Items._1803, 1);
            AudioHandler.instance.Play2DSound(896);
            QuestHandler.instance.UpdateQuest(DataLists.Quests._95, 2);
        }
        else
        {
            UI_NPCChatBubbles.instance.AddChatBubble("You should only use this desk to sign contracts.", transform, true);
            
        }
    }
}
