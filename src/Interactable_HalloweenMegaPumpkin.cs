/*
 * Lets the player carry a festival pumpkin once quest 103 is past phase 2. Both hand slots are
 * cleared, and item 1046 is equipped if they end up empty; otherwise a bubble asks for free hands.
 * At phase 1, and at any phase below it, NPC 1191 shouts a warning and turns toward the player.
 * Phase 2 gives a not-a-good-time bubble.
 */
using System;

public class Interactable_HalloweenMegaPumpkin : Interactable
{
	public override void Start()
	{
		base.Start();
		this.OnInteract = (Interactable.Deleg)Delegate.Combine(this.OnInteract, new Interactable.Deleg(this.Interactable_HalloweenMegaPumpkin_OnInteract));
	}

	private void Interactable_HalloweenMegaPumpkin_OnInteract(Interactable i)
	{
		if (QuestHandler.instance.getQuestPhase(103) > 2)
		{
			Player.instance.equipment.UnequipSlot(ItemHandler.ItemType.weapon);
			Player.instance.equipment.UnequipSlot(ItemHandler.ItemType.shield);
			// Checked after unequipping, so the pumpkin is equipped only when both slots really
			// read 0.
			if (Player.instance.equipment.GetSlot(ItemHandler.ItemType.weapon).itemId == 0 && Player.instance.equipment.GetSlot(ItemHandler.ItemType.shield).itemId == 0)
			{
				UI_NPCChatBubbles.instance.AddChatBubble("You pick up a hefty festival pumpkin!", base.transform, false);
				Player.instance.equipment.EquipItem(1046, true);
				return;
			}
			UI_NPCChatBubbles.instance.AddChatBubble("You'll need both hands free to haul these around.", base.transform, false);
			return;
		}
		else if (QuestHandler.instance.getQuestPhase(103) == 1)
		{
			// NPC 1191 must be present, since its transform is read for the bubble and it is
			// turned toward the player.
			UI_NPCChatBubbles.instance.AddChatBubble("IT... NO... TOUCHIE... MY PUMPKINS...!", NPCHandler.instance.GetNpcByTypeId(1191).transform, true);
			NPCHandler.instance.GetNpcByTypeId(1191).LookAtPositionSmooth(Utils.PlayerPosition());
			return;
		}
		else if (QuestHandler.instance.getQuestPhase(103) == 2)
		{
			UI_NPCChatBubbles.instance.AddChatBubble("Now is really not a good time.", base.transform, false);
			return;
		}
		else
		{
			UI_NPCChatBubbles.instance.AddChatBubble("IT... NO... TOUCHIE... MY PUMPKINS...!", NPCHandler.instance.GetNpcByTypeId(1191).transform, true);
			NPCHandler.instance.GetNpcByTypeId(1191).LookAtPositionSmooth(Utils.PlayerPosition());
			return;
		}
	}
}
