/*
 * Plays quest 54's cinematic 182 when clicked at phase 15, then disables itself. From phase 16 on,
 * it is disabled as soon as it starts. Clicks at other phases do nothing.
 */
using System;

public class Interactable_GOGRitualCircle : Interactable
{
	public override void Start()
	{
		base.Start();
		this.OnInteract = (Interactable.Deleg)Delegate.Combine(this.OnInteract, new Interactable.Deleg(this.OverrideInteract));
		this.OnUseItemInteract = (Interactable.UseItemDeleg)Delegate.Combine(this.OnUseItemInteract, new Interactable.UseItemDeleg(this.OverrideUseItemInteract));
		if (QuestHandler.instance.getQuestPhase(DataLists.Quests._54) >= 16)
		{
			this.DisableInteractable();
		}
	}

	private void OverrideInteract(Interactable i)
	{
		if (QuestHandler.instance.getQuestPhase(DataLists.Quests._54) == 15)
		{
			CinematicMaster3000.instance.StartCinematic(182);
			UI_NPCChatBubbles.instance.AddChatBubble("Something cool happens!!!", base.transform, true);
			this.DisableInteractable();
		}
	}

	private void OverrideUseItemInteract(Interactable i, int itemId)
	{
	}
}
