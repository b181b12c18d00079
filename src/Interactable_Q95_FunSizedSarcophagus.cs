/*
 * Gives a scepter once for quest 95. Interacting at phase 11 adds item _987, plays a sound and
 * moves the quest to phase 12, which switches later replies to an already-looted message. Phases
 * below 11 get a no-effect line.
 */
using UnityEngine;

public class Interactable_Q95_FunSizedSarcophagus : Interactable
{
    /// <summary>
    /// noItem and startPosition are not used in this class.
    /// </summary>
    public bool noItem;
    public Vector3 startPosition;
    public override void Start()
    {
        base.Start();

        OnInteract += OverrideInteract;
    }

    private void OverrideInteract(Interactable i)
    {
        if (QuestHandler.instance.getQuestPhase(95) == 11)
        {
            UI_NPCChatBubbles.instance.AddChatBubble("Amidst the mummified corpse, you discover a beautiful golden scepter!", transform, true);
            UI_Inventory.instance.AddItem(DataLists.Items._987, 1, transform);
            AudioHandler.instance.Play2DSound(898);
            QuestHandler.instance.UpdateQuest(DataLists.Quests._95, 12);
        }
        else if (QuestHandler.instance.getQuestPhase(95) >= 12)
        {
            UI_NPCChatBubbles.instance.AddChatBubble("Having taken the scepter, there's nothing else worth looting here.", transform, true);
        }
        else
        {
            UI_NPCChatBubbles.instance.AddChatBubble("Nothing happens.", transform, true);
        }
    }
}
