/*
 * Starts dialogue 800 of Dialogue_GreywallDungeon on every click, passing this object to the
 * dialogue.
 */
using System;

public class Interactable_GreywallDungeonSeniorWitcherCorpse : Interactable
{
	private void Interact(Interactable i)
	{
		DialogueHandler.instance.StartDialogue("Dialogue_GreywallDungeon", 800, base.gameObject);
	}

	public override void Start()
	{
		base.Start();
		this.OnInteract = (Interactable.Deleg)Delegate.Combine(this.OnInteract, new Interactable.Deleg(this.Interact));
	}
}
