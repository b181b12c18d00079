/*
 * Gates a grave on quest 54's phase. Before or after phase 13 it only shows a bubble and refuses
 * the interaction. At phase 13 it needs item _961, puts a shovel in the player's hand and defers
 * to the base check. Once the interaction goes ahead, dialogue 305 starts unless the player
 * already holds item _642.
 */
using System;

public class Interactable_GOGRingGrave : Interactable
{
	public override void Start()
	{
		base.Start();
		this.OnInteract = (Interactable.Deleg)Delegate.Combine(this.OnInteract, new Interactable.Deleg(this.OverrideInteract));
	}

	public override bool CanInteract()
	{
		if (QuestHandler.instance.getQuestPhase(54) < 13)
		{
			UI_NPCChatBubbles.instance.AddChatBubble("Looks like a very modest grave, wonder who's buried here...", base.transform, false);
			return false;
		}
		if (QuestHandler.instance.getQuestPhase(54) == 13)
		{
			if (!UI_Inventory.instance.HasItem(DataLists.Items._961, 1))
			{
				UI_NPCChatBubbles.instance.AddChatBubble("Alyssa's husband could well be buried here, a shovel will be needed...", base.transform, false);
				return false;
			}
			// The shovel is shown before base.CanInteract, so it appears even if the base check
			// then refuses.
			Player.instance.ShowTemporaryHandItem("Shovel");
			return base.CanInteract();
		}
		else
		{
			UI_NPCChatBubbles.instance.AddChatBubble("You utter a quiet prayer, there's no need to disturb Robert's grave further.", base.transform, false);
			return false;
		}
	}

	private void OverrideInteract(Interactable i)
	{
		if (!UI_Inventory.instance.HasItem(DataLists.Items._642, 1))
		{
			DialogueHandler.instance.StartDialogue("Dialogue_GreywallDungeon", 305, base.gameObject);
			return;
		}
		UI_NPCChatBubbles.instance.AddChatBubble("You already have what you came for, there's no need to disturb Robert's grave further.", base.transform, false);
	}
}
