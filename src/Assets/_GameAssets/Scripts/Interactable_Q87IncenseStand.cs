/*
 * Runs one of the incense stands in quest 87: at phase 10, using item _906 on it sets its own int
 * variable to 1, and once both Q87IncenseStand1 and Q87IncenseStand2 are 1 the quest moves to
 * phase 11. Plain interaction only describes the stand, and other items or phases produce refusal
 * messages.
 */
using Scripts;
using UnityEngine;

namespace Assets._GameAssets.Scripts
{
    public class Interactable_Q87IncenseStand : Interactable
    {
        /// <summary>
        /// Name of the Variables entry that marks this stand as lit; it must be Q87IncenseStand1 or
        /// Q87IncenseStand2 for lighting to count toward the phase 11 check.
        /// </summary>
        public string var;

        public override void Start()
        {
            base.Start();
            OnInteract += Interactable_Q87IncenseStand_OnInteract;
            OnUseItemInteract += Interactable_Q87IncenseStand_OnUseItemInteract;
        }

        private void Interactable_Q87IncenseStand_OnUseItemInteract(Interactable i, int itemId)
        {
            if(QuestHandler.instance.getQuestPhase(DataLists.Quests._87) == 10)
            {
                if(itemId == DataLists.Items._906)
                {
                    // Lighting an already lit stand only shows a message, so one stand cannot
                    // advance the quest twice.
                    if(Variables.instance.GetVarIntValue(var) == 1)
                    {
                        UI_NPCChatBubbles.instance.AddChatBubbleNoName("This stand is already burning with incense.", transform, true);
                    }
                    else
                    {
                        UI_NPCChatBubbles.instance.AddChatBubbleNoName("You light the purifying incense.", transform, true);
                        Variables.instance.SetVarInt(var, 1);
                        // The second stand to be lit triggers the update: if stand 1 was lit
                        // earlier and stand 2 is lit now, both read 1 and the phase becomes 11.
                        if(Variables.instance.GetVarIntValue("Q87IncenseStand1") == 1 && Variables.instance.GetVarIntValue("Q87IncenseStand2") == 1)
                        {
                            QuestHandler.instance.UpdateQuest(DataLists.Quests._87, 11);
                        }
                    }
                }
                else
                {
                    UI_NPCChatBubbles.instance.AddChatBubbleNoName("The stand is for burning incense only.", transform, true);
                }
            }
            else
            {
                // Phase 11 itself falls through to the generic message, not the already-cleansing
                // one.
                if(QuestHandler.instance.getQuestPhase(DataLists.Quests._87) > 11)
                {
                    UI_NPCChatBubbles.instance.AddChatBubbleNoName("You have already begun cleansing this house.", transform, true);
                }
                else
                {
                    UI_NPCChatBubbles.instance.AddChatBubbleNoName("The stand is meant for burning incense only.", transform, true);
                }
            }
        }

        private void Interactable_Q87IncenseStand_OnInteract(Interactable i)
        {
            // Phases up to 10 describe the stand; later phases report it burning.
            if(QuestHandler.instance.getQuestPhase(DataLists.Quests._87) == 10)
            {
                UI_NPCChatBubbles.instance.AddChatBubbleNoName("A stand for burning incense.", transform, true);
            }
            else if(QuestHandler.instance.getQuestPhase(DataLists.Quests._87) < 10)
            {
                UI_NPCChatBubbles.instance.AddChatBubbleNoName("A stand for burning incense.", transform, true);
            }
            else
            {
                UI_NPCChatBubbles.instance.AddChatBubbleNoName("The purifying incense continues to burn nicely.", transform, true);
            }
        }
    }
}
