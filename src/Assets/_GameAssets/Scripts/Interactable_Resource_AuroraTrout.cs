/*
 * Makes an Aurora Trout fishing spot that can only be harvested once quest 89 reaches phase 4,
 * item _487 is equipped and buff 74 is active. Earlier phases return false with hint bubbles, and
 * trying at phase 1 with _487 equipped advances the quest to phase 2.
 */
using Scripts;
using UnityEngine;

namespace Assets._GameAssets.Scripts
{
    public class Interactable_Resource_AuroraTrout : Interactable_Resource
    {
        public override void Start()
        {
            typeId = 75;
            SetupHarvestable();
        }

        public override bool Interact()
        {
            // Every return in this method is false except the base harvest call.
            if(QuestHandler.instance.getQuestPhase(DataLists.Quests._89) < 1)
            {
                UI_NPCChatBubbles.instance.AddChatBubble("An elusive Aurora Trout silhouettes beneath the surface, but it does not bite...", transform, true);
                return false;
            }
            else if(QuestHandler.instance.getQuestPhase(DataLists.Quests._89) == 1)
            {
                // Only phase 1 advances the quest; the bubble shown here repeats at phases 2 and 3
                // without further progress.
                if(Player.instance.equipment.HasItemEquipped(DataLists.Items._487))
                {
                    QuestHandler.instance.UpdateQuest(DataLists.Quests._89, 2);
                    UI_NPCChatBubbles.instance.AddChatBubble("The fish nibbles at my bait... but still it won't bite! Perhaps the fisherman might have more ideas to try.", transform, true);
                }
                else
                {
                    UI_NPCChatBubbles.instance.AddChatBubble("I should try attracting the fish with a gilded hook attached to my rod.", transform, true);
                }
                return false;
            }
            else if(QuestHandler.instance.getQuestPhase(DataLists.Quests._89) == 2 || 
                QuestHandler.instance.getQuestPhase(DataLists.Quests._89) == 3)
            {
                // Phases 2 and 3 only give hints; nothing here moves the quest on to phase 4.
                if(Player.instance.equipment.HasItemEquipped(DataLists.Items._487))
                {
                    UI_NPCChatBubbles.instance.AddChatBubble("The fish nibbles at my bait... but still it won't bite! Perhaps the fisherman might have more ideas to try.", transform, true);
                }
                else
                {
                    UI_NPCChatBubbles.instance.AddChatBubble("Without a golden hook, the Aurora Trout displays no interest whatsoever.", transform, true);
                }
                return false;
            }
            else if(QuestHandler.instance.getQuestPhase(DataLists.Quests._89) >= 4)
            {
                // Both buff 74 and item _487 are needed; missing either one shows the same bubble.
                if(Player.instance.buffs.HasBuff(74))
                {
                    if(Player.instance.equipment.HasItemEquipped(DataLists.Items._487))
                    {
                        // Only this branch reaches the base harvesting logic and its return value.
                        return base.Interact();
                    }
                    else
                    {
                        UI_NPCChatBubbles.instance.AddChatBubble("I'll need luminiscent worms and a golden hook to attract the Aurora Trout.", transform, true);
                        return false;
                    }
                }
                else
                {
                    UI_NPCChatBubbles.instance.AddChatBubble("I'll need luminiscent worms and a golden hook to attract the Aurora Trout.", transform, true);
                    return false;
                }
            }
            return false;
        }
    }
}
