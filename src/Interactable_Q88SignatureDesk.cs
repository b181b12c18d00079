/*
 * Signs contracts at a desk for quests 88, 95 and 109. Using an unsigned contract during phase 1
 * of its quest removes it, gives the signed one, sets gotContract and advances via QuestPhases.x2.
 * Any other item, or the right item in the wrong phase, gets a refusal. Plain interaction
 * describes the desk and may give a signed contract for quest 95 or 88 when CBActions approves the
 * check string.
 */
using UnityEngine;

public class Interactable_Q88SignatureDesk : Interactable
{
    public bool gotContract;
    public Vector3 startPosition;

    public override void Start()
    {
        base.Start();

        OnInteract += OverrideInteract;
        OnUseItemInteract += OverrideUseItemInteract;
        startPosition = transform.position;
    }

    void OverrideInteract(Interactable i)
    {
        UI_NPCChatBubbles.instance.AddChatBubble("A desk used to sign contracts.", transform, true);

        // The quest 95 check runs first and the branches exclude each other, so one interaction
        // gives at most one item. Neither check covers the quest 109 contract.
        if (CBActions.instance.CheckCBChecks("!ItemExistsGlobal=1804,Quest=95-2-2", this))
        {
            UI_Inventory.instance.AddItem(DataLists.Items._1804, 1, true, true);
        }
        else if (CBActions.instance.CheckCBChecks("!ItemExistsGlobal=945,Quest=88-2-2", this))
        {
            UI_Inventory.instance.AddItem(DataLists.Items._945, 1, true, true);
        }
    }

    void OverrideUseItemInteract(Interactable i, int itemId)
    {
        // Each item id and quest phase pair is tested in this order. The three branches differ
        // only in the item ids and quest, and each removes exactly one unsigned copy.
        if (itemId == DataLists.Items._944 && QuestHandler.instance.getQuestPhase(DataLists.Quests._88) == 1)
        {
            UI_NPCChatBubbles.instance.AddChatBubble("You sign the contract.", transform, true);
            gotContract = true;
            UI_Inventory.instance.RemoveItem(DataLists.Items._944, 1);
            UI_Inventory.instance.AddItem(DataLists.Items._945, 1, true, true);
            AudioHandler.instance.Play2DSound(896);          
            QuestHandler.instance.UpdateQuest(DataLists.Quests._88, DataLists.QuestPhases.x2);
        }
        else if (itemId == DataLists.Items._1803 && QuestHandler.instance.getQuestPhase(DataLists.Quests._95) == 1)
        {
            UI_NPCChatBubbles.instance.AddChatBubble("You sign the contract.", transform, true);
            gotContract = true;
            UI_Inventory.instance.RemoveItem(DataLists.Items._1803, 1);
            UI_Inventory.instance.AddItem(DataLists.Items._1804, 1, true, true);
            AudioHandler.instance.Play2DSound(896);
            QuestHandler.instance.UpdateQuest(DataLists.Quests._95, DataLists.QuestPhases.x2);
        }
        else if (itemId == DataLists.Items._1805 && QuestHandler.instance.getQuestPhase(DataLists.Quests._109) == 1)
        {
            UI_NPCChatBubbles.instance.AddChatBubble("You sign the contract.", transform, true);
            gotContract = true;
            UI_Inventory.instance.RemoveItem(DataLists.Items._1805, 1);
            UI_Inventory.instance.AddItem(DataLists.Items._1806, 1, true, true);
            AudioHandler.instance.Play2DSound(896);
            QuestHandler.instance.UpdateQuest(DataLists.Quests._109, DataLists.QuestPhases.x2);
        }
        else
        {
            UI_NPCChatBubbles.instance.AddChatBubble("You should only use this desk to sign contracts.", transform, true);
        }
    }
}
