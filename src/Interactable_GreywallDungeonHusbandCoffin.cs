/*
 * Starts dialogue 700 when quest 54 is at phase 2 and otherwise reports an empty coffin. Start
 * appends Interact to OnInteract after the base setup.
 */
using System;

public class Interactable_GreywallDungeonHusbandCoffin : Interactable
{
	private void Interact(Interactable i)
	{
		if (QuestHandler.instance.getQuestPhase(54) == 2)
		{
			DialogueHandler.instance.StartDialogue("Dialogue_GreywallDungeon", 700, base.gameObject);
			return;
		}
		UI_NPCChatBubbles.instance.AddChatBubble("You search the coffin but find nothing.", base.transform, true);
	}

	public override void Start()
	{
		base.Start();
		this.OnInteract = (Interactable.Deleg)Delegate.Combine(this.OnInteract, new Interactable.Deleg(this.Interact));
	}
}
