/*
 * Lets the player through this quest 87 door from outside only once the quest is past phase 0 and
 * both items _901 and _902 are equipped; from inside it defers to the normal door check. An
 * outside attempt at phase 1 with both items worn also moves the quest to phase 2, which lets that
 * same attempt succeed.
 */
using Scripts;
using UnityEngine;

namespace Assets._GameAssets.Scripts
{
    public class Interactable_Door_Q87PlagueDocDoor : Interactable_Door
    {
        public override bool CanInteract()
        {
            // Pos1, Pos2 and Middle are looked up once on first use, so they must exist as
            // children of this door.
            if(!setup)
            {
                setup = true;
                positions.Add(transform.Find("Pos1"));
                positions.Add(transform.Find("Pos2"));
                middle = transform.Find("Middle");
            }
            // Standing nearer Pos2 than Pos1 counts as outside.
            if(Vector3.Distance(Utils.PlayerPosition(), positions[1].position) < Vector3.Distance(Utils.PlayerPosition(), positions[0].position))//outside
            {
                NPC plagueFungus = NPCHandler.instance.GetNpcByTypeId(DataLists.Npcs._872);
                if(QuestHandler.instance.getQuestPhase(DataLists.Quests._87) == 1 && Player.instance.equipment.HasItemEquipped(DataLists.Items._901) && Player.instance.equipment.HasItemEquipped(DataLists.Items._902))
                {
                    QuestHandler.instance.UpdateQuest(DataLists.Quests._87, 2);
                }
                // Phase 0 stays locked whatever is worn; the fungus NPC only speaks if it is
                // present.
                if(QuestHandler.instance.getQuestPhase(DataLists.Quests._87) == 0)
                {
                    if(plagueFungus != null)
                    {
                        UI_NPCChatBubbles.instance.AddChatBubble("Stay away! I take no visitors at this time!", plagueFungus.transform);
                    }
                    UI_NPCChatBubbles.instance.AddChatBubbleNoName("It's locked.", transform);
                    return false;
                }
                if(!Player.instance.equipment.HasItemEquipped(DataLists.Items._901) || !Player.instance.equipment.HasItemEquipped(DataLists.Items._902))
                {
                    if(plagueFungus != null)
                    {
                        UI_NPCChatBubbles.instance.AddChatBubble("No one is to enter without ze adequate protections!", plagueFungus.transform);
                    }
                    UI_NPCChatBubbles.instance.AddChatBubbleNoName("It's locked.", transform);
                    return false;
                }
            }
            return base.CanInteract();
        }
    }
}
