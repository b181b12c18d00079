/*
 * Routes interaction with the corpse by the phase of quest 54. At phase 0 it starts entry 1 of the
 * Dialogue_GreywallDungeon dialogue on this object. At any other phase it interacts with the NPC
 * of type 481 instead.
 */
using UnityEngine;

public class Interactable_CorpseOfEmilTrevahnRavenford : Interactable
{
    private void Interact(Interactable i)
    {
        if(QuestHandler.instance.getQuestPhase(54) == 0)
        {
            DialogueHandler.instance.StartDialogue("Dialogue_GreywallDungeon", 1, gameObject);
        }
        else
        {
            NPCHandler.instance.InteractWithNpc(NPCHandler.instance.GetNpcByTypeId(481));
        }

    }

    public override void Start()
    {
        base.Start();
        OnInteract += Interact;

    }


}
