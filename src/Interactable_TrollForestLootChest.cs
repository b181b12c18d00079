/*
 * Makes a chest that, when opened with item 9089 in the inventory, consumes that item and grants
 * two random rewards. Start fills the rewards table in code, and OverrideInteract, hooked to the
 * base class's OnInteract event, draws from it. Repetition in the table acts as weighting: each
 * entry is one slot, so items listed more often have more chances in the draw. A reward uses its
 * fixed amount unless that is zero, in which case the amountMin to amountMax range applies.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Interactable_TrollForestLootChest : Interactable
{
	/// <summary>
	/// Start appends to whatever the list already holds, so entries set on the component beforehand
	/// remain in the table next to the coded ones.
	/// </summary>
	public List<Interactable_TrollForestLootChest.Reward> rewards = new List<Interactable_TrollForestLootChest.Reward>();

	public override void Start()
	{
		base.Start();
		// Subscribing here means OverrideInteract runs whenever the base Interactable raises
		// OnInteract.
		this.OnInteract += this.OverrideInteract;
		// The eight-item group that starts here is listed six times, giving each of those items 6
		// of the 53 slots; item 131 gets 3 slots with a 100 to 300 range, and items 1263 and 1264
		// get one slot each.
		this.rewards.Add(new Interactable_TrollForestLootChest.Reward
		{
			itemId = DataLists.Items._423,
			amount = 4
		});
		this.rewards.Add(new Interactable_TrollForestLootChest.Reward
		{
			itemId = DataLists.Items._424,
			amount = 4
		});
		this.rewards.Add(new Interactable_TrollForestLootChest.Reward
		{
			itemId = DataLists.Items._603,
			amount = 6
		});
		this.rewards.Add(new Interactable_TrollForestLootChest.Reward
		{
			itemId = DataLists.Items._604,
			amount = 3
		});
		this.rewards.Add(new Interactable_TrollForestLootChest.Reward
		{
			itemId = DataLists.Items._605,
			amount = 3
		});
		this.rewards.Add(new Interactable_TrollForestLootChest.Reward
		{
			itemId = DataLists.Items._207,
			amount = 3
		});
		this.rewards.Add(new Interactable_TrollForestLootChest.Reward
		{
			itemId = DataLists.Items._777,
			amount = 2
		});
		this.rewards.Add(new Interactable_TrollForestLootChest.Reward
		{
			itemId = DataLists.Items._1213,
			amount = 2
		});
		this.rewards.Add(new Interactable_TrollForestLootChest.Reward
		{
			itemId = DataLists.Items._423,
			amount = 4
		});
		this.rewards.Add(new Interactable_TrollForestLootChest.Reward
		{
			itemId = DataLists.Items._424,
			amount = 4
		});
		this.rewards.Add(new Interactable_TrollForestLootChest.Reward
		{
			itemId = DataLists.Items._603,
			amount = 6
		});
		this.rewards.Add(new Interactable_TrollForestLootChest.Reward
		{
			itemId = DataLists.Items._604,
			amount = 3
		});
		this.rewards.Add(new Interactable_TrollForestLootChest.Reward
		{
			itemId = DataLists.Items._605,
			amount = 3
		});
		this.rewards.Add(new Interactable_TrollForestLootChest.Reward
		{
			itemId = DataLists.Items._207,
			amount = 3
		});
		this.rewards.Add(new Interactable_TrollForestLootChest.Reward
		{
			itemId = DataLists.Items._777,
			amount = 2
		});
		this.rewards.Add(new Interactable_TrollForestLootChest.Reward
		{
			itemId = DataLists.Items._1213,
			amount = 2
		});
		this.rewards.Add(new Interactable_TrollForestLootChest.Reward
		{
			itemId = DataLists.Items._423,
			amount = 4
		});
		this.rewards.Add(new Interactable_TrollForestLootChest.Reward
		{
			itemId = DataLists.Items._424,
			amount = 4
		});
		this.rewards.Add(new Interactable_TrollForestLootChest.Reward
		{
			itemId = DataLists.Items._603,
			amount = 6
		});
		this.rewards.Add(new Interactable_TrollForestLootChest.Reward
		{
			itemId = DataLists.Items._604,
			amount = 3
		});
		this.rewards.Add(new Interactable_TrollForestLootChest.Reward
		{
			itemId = DataLists.Items._605,
			amount = 3
		});
		this.rewards.Add(new Interactable_TrollForestLootChest.Reward
		{
			itemId = DataLists.Items._207,
			amount = 3
		});
		this.rewards.Add(new Interactable_TrollForestLootChest.Reward
		{
			itemId = DataLists.Items._777,
			amount = 2
		});
		this.rewards.Add(new Interactable_TrollForestLootChest.Reward
		{
			itemId = DataLists.Items._1213,
			amount = 2
		});
		// Amount is left at zero here, which is what sends OverrideInteract to the
		// amountMin/amountMax branch.
		this.rewards.Add(new Interactable_TrollForestLootChest.Reward
		{
			itemId = DataLists.Items._131,
			amountMin = 100,
			amountMax = 300
		});
		this.rewards.Add(new Interactable_TrollForestLootChest.Reward
		{
			itemId = DataLists.Items._423,
			amount = 4
		});
		this.rewards.Add(new Interactable_TrollForestLootChest.Reward
		{
			itemId = DataLists.Items._424,
			amount = 4
		});
		this.rewards.Add(new Interactable_TrollForestLootChest.Reward
		{
			itemId = DataLists.Items._603,
			amount = 6
		});
		this.rewards.Add(new Interactable_TrollForestLootChest.Reward
		{
			itemId = DataLists.Items._604,
			amount = 3
		});
		this.rewards.Add(new Interactable_TrollForestLootChest.Reward
		{
			itemId = DataLists.Items._605,
			amount = 3
		});
		this.rewards.Add(new Interactable_TrollForestLootChest.Reward
		{
			itemId = DataLists.Items._207,
			amount = 3
		});
		this.rewards.Add(new Interactable_TrollForestLootChest.Reward
		{
			itemId = DataLists.Items._777,
			amount = 2
		});
		this.rewards.Add(new Interactable_TrollForestLootChest.Reward
		{
			itemId = DataLists.Items._1213,
			amount = 2
		});
		this.rewards.Add(new Interactable_TrollForestLootChest.Reward
		{
			itemId = DataLists.Items._423,
			amount = 4
		});
		this.rewards.Add(new Interactable_TrollForestLootChest.Reward
		{
			itemId = DataLists.Items._424,
			amount = 4
		});
		this.rewards.Add(new Interactable_TrollForestLootChest.Reward
		{
			itemId = DataLists.Items._603,
			amount = 6
		});
		this.rewards.Add(new Interactable_TrollForestLootChest.Reward
		{
			itemId = DataLists.Items._604,
			amount = 3
		});
		this.rewards.Add(new Interactable_TrollForestLootChest.Reward
		{
			itemId = DataLists.Items._605,
			amount = 3
		});
		this.rewards.Add(new Interactable_TrollForestLootChest.Reward
		{
			itemId = DataLists.Items._207,
			amount = 3
		});
		this.rewards.Add(new Interactable_TrollForestLootChest.Reward
		{
			itemId = DataLists.Items._777,
			amount = 2
		});
		this.rewards.Add(new Interactable_TrollForestLootChest.Reward
		{
			itemId = DataLists.Items._1213,
			amount = 2
		});
		this.rewards.Add(new Interactable_TrollForestLootChest.Reward
		{
			itemId = DataLists.Items._423,
			amount = 4
		});
		this.rewards.Add(new Interactable_TrollForestLootChest.Reward
		{
			itemId = DataLists.Items._424,
			amount = 4
		});
		this.rewards.Add(new Interactable_TrollForestLootChest.Reward
		{
			itemId = DataLists.Items._603,
			amount = 6
		});
		this.rewards.Add(new Interactable_TrollForestLootChest.Reward
		{
			itemId = DataLists.Items._604,
			amount = 3
		});
		this.rewards.Add(new Interactable_TrollForestLootChest.Reward
		{
			itemId = DataLists.Items._605,
			amount = 3
		});
		this.rewards.Add(new Interactable_TrollForestLootChest.Reward
		{
			itemId = DataLists.Items._207,
			amount = 3
		});
		this.rewards.Add(new Interactable_TrollForestLootChest.Reward
		{
			itemId = DataLists.Items._777,
			amount = 2
		});
		this.rewards.Add(new Interactable_TrollForestLootChest.Reward
		{
			itemId = DataLists.Items._1213,
			amount = 2
		});
		this.rewards.Add(new Interactable_TrollForestLootChest.Reward
		{
			itemId = DataLists.Items._131,
			amountMin = 100,
			amountMax = 300
		});
		this.rewards.Add(new Interactable_TrollForestLootChest.Reward
		{
			itemId = DataLists.Items._131,
			amountMin = 100,
			amountMax = 300
		});
		// Each of these two items appears once, against six times for each item of the repeated
		// group.
		this.rewards.Add(new Interactable_TrollForestLootChest.Reward
		{
			itemId = DataLists.Items._1263,
			amount = 1
		});
		this.rewards.Add(new Interactable_TrollForestLootChest.Reward
		{
			itemId = DataLists.Items._1264,
			amount = 1
		});
	}

	/// <summary>
	/// Runs on each interaction: with the key item 9089 it is removed first, then two independent
	/// draws are made from rewards; without it only the locked message is shown and nothing
	/// changes.
	/// </summary>
	private void OverrideInteract(Interactable i)
	{
		if (UI_Inventory.instance.HasItem(9089))
		{
			UI_Inventory.instance.RemoveItem(9089);
			UI_NPCChatBubbles.instance.AddChatBubble("You open the chest and find some items...", base.transform, true);
			// The list is not altered between draws, so the same entry, and so the same item, can
			// be granted twice.
			for (int j = 0; j < 2; j++)
			{
				Interactable_TrollForestLootChest.Reward reward = Utils.PickRandomItemFromList<Interactable_TrollForestLootChest.Reward>(this.rewards);
				// A nonzero amount means a fixed-cap reward: the lower argument is 1 and the upper
				// is amount + 1, so amount 4 passes (1, 5).
				if (reward.amount != 0)
				{
					UI_Inventory.instance.AddItem(reward.itemId, JalvetraRuntimeUtils.Random(1, reward.amount + 1), true, true);
				}
				else
				{
					// Range rewards pass amountMax + 1 as the upper argument, so item 131 passes
					// (100, 301).
					UI_Inventory.instance.AddItem(reward.itemId, JalvetraRuntimeUtils.Random(reward.amountMin, reward.amountMax + 1), true, true);
				}
			}
			// Returning here keeps the locked message below from also showing after a successful
			// open.
			return;
		}
		UI_NPCChatBubbles.instance.AddChatBubble("The chest is locked, it requires a key.", base.transform, true);
	}

	/// <summary>
	/// One slot of the loot table: itemId with either a fixed cap in amount or, when amount is 0,
	/// the range amountMin to amountMax.
	/// </summary>
	public class Reward
	{
		public int itemId;

		/// <summary>
		/// Zero selects the range fields; any other value is the upper cap of a roll whose lower
		/// argument is 1.
		/// </summary>
		public int amount;

		/// <summary>
		/// Read only when amount is 0; amountMax is passed as amountMax + 1.
		/// </summary>
		public int amountMin;

		public int amountMax;
	}
}
