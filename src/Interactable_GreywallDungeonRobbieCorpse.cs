/*
 * Starts dialogue 300 of Dialogue_GreywallDungeon on every click, passing this object to the
 * dialogue.
 */
using System;

public class Interactable_GreywallDungeonRobbieCorpse : Interactable
{
	private void Interact(Interactable i)
	{
		DialogueHandler.instance.StartDialogue("Dialogue_GreywallDungeon", 300, base.gameObject);
	}

	public override void Start()
	{
		base.Start();
		this.OnInteract = (Interactable.Deleg)Delegate.Combine(this.OnInteract, new Interactable.Deleg(this.Interact));
	}
}
