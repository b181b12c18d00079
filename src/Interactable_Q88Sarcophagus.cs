/*
 * Hands out item _946 from a sarcophagus for quest 88. In phase 6 it gives the item, plays a sound
 * and advances to QuestPhases.x7. In phase 7, a replacement is given silently if ItemExistsGlobal
 * finds no copy. Other phases from 7 up, or an existing copy, only show the looted message, and
 * phases below 6 show "Nothing happens."
 */
using UnityEngine;

public class Interactable_Q88Sarcophagus : Interactable
{
    public bool noItem;
    public Vector3 startPosition;

    public override void Start()
    {
        base.Start();

        OnInteract += OverrideInteract;
    }

    void OverrideInteract(Interactable i)
    {
        if (QuestHandler.instance.getQuestPhase(DataLists.Quests._88) == 6)
        {
            UI_NPCChatBubbles.instance.AddChatBubble("Lifting the legendary Thorne's Cape from the sarcophagus, you hear the eerie sound of clattering bones down the hallway.", transform, true);
            UI_Inventory.instance.AddItem(DataLists.Items._946, 1, true, true);
            AudioHandler.instance.Play2DSound(898);
            QuestHandler.instance.UpdateQuest(DataLists.Quests._88, DataLists.QuestPhases.x7);
        }
        else if (QuestHandler.instance.getQuestPhase(DataLists.Quests._88) >= 7)
        {
            // Only phase 7 re-issues the item; later phases never replace it, even when no copy
            // exists.
            if (QuestHandler.instance.getQuestPhase(DataLists.Quests._88) == 7 && !ItemHandler.instance.ItemExistsGlobal(DataLists.Items._946))
            {
                // Give extra cape
                UI_Inventory.instance.AddItem(DataLists.Items._946, 1, true, true);
            }
            else
            {
                UI_NPCChatBubbles.instance.AddChatBubble("Having taken the cape, there's nothing else worth looting here.", transform, true);
            }
        }
        else
        {
            UI_NPCChatBubbles.instance.AddChatBubble("Nothing happens.", transform, true);
        }
    }
}
