/*
 * Starts dialogue 400 at quest 54 phase 1 and dialogue 420 at phase 2; other phases ignore the
 * click. Start hooks Interact onto OnInteract after the base setup.
 */
using System;

public class Interactable_GreywallDungeonRitualCircle : Interactable
{
	private void Interact(Interactable i)
	{
		if (QuestHandler.instance.getQuestPhase(54) == 1)
		{
			DialogueHandler.instance.StartDialogue("Dialogue_GreywallDungeon", 400, base.gameObject);
			return;
		}
		if (QuestHandler.instance.getQuestPhase(54) == 2)
		{
			DialogueHandler.instance.StartDialogue("Dialogue_GreywallDungeon", 420, base.gameObject);
		}
	}

	public override void Start()
	{
		base.Start();
		this.OnInteract = (Interactable.Deleg)Delegate.Combine(this.OnInteract, new Interactable.Deleg(this.Interact));
	}

	private void Update()
	{
	}
}
