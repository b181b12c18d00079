/*
 * Hands out crypt keys from a drawer depending on quests 88 and 95, checked in a fixed order where
 * the first match wins. Quest 88 phase 4 gives _939 and advances to QuestPhases.x5. Phase 10
 * re-issues _939 without advancing, but only when ItemExistsGlobal finds none. Quest 95 phases 9
 * or 10 give _940 when none exists and set phase 10. Otherwise NPC _887, if present, warns the
 * player and turns toward them.
 */
using UnityEngine;

public class Interactable_Q88KeyDrawer : Interactable
{
    public Vector3 startPosition;
    public override void Start()
    {
        base.Start();
        OnInteract += OverrideInteract;
        startPosition = transform.position;
    }

    void OverrideInteract(Interactable i)
    {
        int questPhase1 = QuestHandler.instance.getQuestPhase(DataLists.Quests._88);
        int questPhase2 = QuestHandler.instance.getQuestPhase(DataLists.Quests._95);

        if (questPhase1 == 4)
        {
            UI_NPCChatBubbles.instance.AddChatBubble("You grab the key labelled 'Thorne's Crypt'.", transform, true);
            UI_Inventory.instance.AddItem(DataLists.Items._939, 1, true, true);
            AudioHandler.instance.Play2DSound(72);

            QuestHandler.instance.UpdateQuest(DataLists.Quests._88, DataLists.QuestPhases.x5);
        }
        else if (questPhase1 == 10 && !ItemHandler.instance.ItemExistsGlobal(DataLists.Items._939))
        {
            UI_NPCChatBubbles.instance.AddChatBubble("You grab a duplicate key to Thorne's Crypt.", transform, true);
            UI_Inventory.instance.AddItem(DataLists.Items._939, 1);
            AudioHandler.instance.Play2DSound(72);
        }
        else if ((questPhase2 == 9 || questPhase2 == 10) && !ItemHandler.instance.ItemExistsGlobal(DataLists.Items._940))
        {
            UI_NPCChatBubbles.instance.AddChatBubble("You grab the key labelled 'Crypt of Destiny'.", transform, true);
            UI_Inventory.instance.AddItem(DataLists.Items._940, 1, true, true);
            AudioHandler.instance.Play2DSound(72);
            QuestHandler.instance.UpdateQuest(DataLists.Quests._95, 10);
        }
        else
        {
            if (NPCHandler.instance.GetNpcByTypeId(DataLists.Npcs._887) != null)
            {
                UI_NPCChatBubbles.instance.AddChatBubble("Hey, stay away from there!", NPCHandler.instance.GetNpcByTypeId(DataLists.Npcs._887).transform, true);
                NPCHandler.instance.GetNpcByTypeId(DataLists.Npcs._887).LookAtPositionSmooth(Utils.PlayerPosition());
            }
            else
            {
                UI_NPCChatBubbles.instance.AddChatBubble("There's nothing interesting in the drawer.", transform, true);
            }
        }
    }
}
