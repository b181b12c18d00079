/*
 * A prison door that is gated by the phase of quest 110. Below phase 2 it stays locked and the
 * guard answers after half a second. At phase 2 it starts a guard dialogue, which depends on
 * whether item 2113 is equipped, and still refuses to open. From phase 3 on it opens normally,
 * with a delayed "Move along..." from the guard.
 */
using UnityEngine;

public class Interactable_HaywindPrisonDoor : Interactable_Door
{
	public override void Start()
	{
		base.Start();
	}
	
	public override bool Interact()
	{
		DelayedActions.instance.AddAction(new DelayedActions.DelayedAction
		{
			actionType = DelayedActions.ActionType.CallMethod,
			methodToCall = delegate (object[] x)
			{
				UI_NPCChatBubbles.instance.AddChatBubble("Move along...", NPCHandler.instance.GetNpcByTypeId(DataLists.NPCs.haywindPrisonGuard).transform);
			},
			timer = 0.75f
		});
		return base.Interact();
	}

	public override bool CanInteract()
	{
		// Each path that returns false stops the base door from opening; only phases above 2 reach
		// the final true.
		if (QuestHandler.instance.getQuestPhase(110) < 2)
		{
			UI_NPCChatBubbles.instance.AddChatBubble("The door is locked.", transform, true);
			DelayedActions.instance.AddAction(new DelayedActions.DelayedAction
			{
				actionType = DelayedActions.ActionType.CallMethod,
				methodToCall = delegate (object[] x)
				{
					UI_NPCChatBubbles.instance.AddChatBubble("No visitors! Only guards are allowed in there!", NPCHandler.instance.GetNpcByTypeId(DataLists.NPCs.haywindPrisonGuard).transform);
				},
				timer = 0.5f
			});
			return false;
		}
		else if (QuestHandler.instance.getQuestPhase(110) == 2)
		{
			// Both branches make the guard the interaction target first and differ only in the
			// dialogue id, 7900 with the item equipped and 7950 without.
			if (Player.instance.equipment.HasItemEquipped(2113))
			{
				NPCHandler.instance.InteractWithNpc(DataLists.NPCs.haywindPrisonGuard);
				DialogueHandler.instance.StartDialogue(7900, NPCHandler.instance.GetNpcByTypeId(DataLists.NPCs.haywindPrisonGuard));
			}
			else
			{
				NPCHandler.instance.InteractWithNpc(DataLists.NPCs.haywindPrisonGuard);
				DialogueHandler.instance.StartDialogue(7950, NPCHandler.instance.GetNpcByTypeId(DataLists.NPCs.haywindPrisonGuard));
			}
			return false;
		}
		return true;
	}
}
