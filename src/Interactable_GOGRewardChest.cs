/*
 * Hands out chest loot once per unlock. When GOGRewardChest is nonzero, a click rolls the drop
 * tables linked to NPC 482, shows the results in the reward window and resets the flag to 0. When
 * it is 0, a chat line says the chest is empty. In both cases GOGBossTpAvailable is set to 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Interactable_GOGRewardChest : Interactable
{
	public override void Start()
	{
		base.Start();
		this.OnInteract = (Interactable.Deleg)Delegate.Combine(this.OnInteract, new Interactable.Deleg(this.OverrideInteract));
	}

	private void OverrideInteract(Interactable i)
	{
		if (Variables.instance.GetVarIntValue("GOGRewardChest") == 0)
		{
			UI_Chatbox.instance.AddChatMessage("There's nothing more in the chest right now...", UI_Chatbox.MessageType.gameplay);
		}
		else
		{
			AudioHandler.instance.Play2DSound(685);
			UI_Chatbox.instance.AddChatMessage("You search the chest and find rewards...", UI_Chatbox.MessageType.gameplay);
			UI_Reward.instance.Activate("The Warden's Private Stash", "You find a stash of items the Warden had 'confiscated' from the prisoners.", null, this.GetItems(), null, null, null);
			Variables.instance.SetVarInt("GOGRewardChest", 0);
		}
		Variables.instance.SetVarInt("GOGBossTpAvailable", 0);
	}

	private List<QuestHandler.QuestItemReward> GetItems()
	{
		List<QuestHandler.QuestItemReward> list = new List<QuestHandler.QuestItemReward>();
		// Scans every drop table listing NPC 482. Each entry that passes its checks drops with a
		// chance of 1 in dropRate.
		foreach (LootHandler.DropTable dropTable in LootHandler.instance.dropTables)
		{
			if (dropTable.npcIds.Contains(482))
			{
				if (CBDebug.instance.debugLootDrops)
				{
					UI_NPCChatBubbles.instance.AddChatBubble("Droptable: " + dropTable.name, base.transform, true);
				}
				foreach (LootHandler.DropTableItem dropTableItem in dropTable.drops)
				{
					if (CBActions.instance.CheckCBChecks(dropTableItem.checks, dropTableItem))
					{
						// The int Range returns 0 to max - 1, so a rate of 4 gives a 1 in 4
						// chance. Rates of 0 or 1, and negatives clamped to 0, make Range return
						// 0, so the entry drops every time.
						int max = Mathf.Clamp(dropTableItem.dropRate, 0, int.MaxValue);
						int num = UnityEngine.Random.Range(0, max);
						if (num == 0)
						{
							int itemTypeId = dropTableItem.itemTypeId;
							// The + 1 makes maxAmount inclusive, so min 1 and max 3 gives 1, 2 or
							// 3.
							int num2 = UnityEngine.Random.Range(dropTableItem.minAmount, dropTableItem.maxAmount + 1);
							list.Add(new QuestHandler.QuestItemReward
							{
								itemId = itemTypeId,
								amount = num2
							});
						}
					}
				}
			}
		}
		return list;
	}

	public List<Interactable_GOGRewardChest.Reward> rewards = new List<Interactable_GOGRewardChest.Reward>();

	public class Reward
	{
		public int itemId;

		public int amount;
	}
}
