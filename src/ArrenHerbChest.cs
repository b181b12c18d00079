/*
 * Acts as a chest that, once quest 16 is at phase 999, gives one random reward from a fixed table
 * and then stays empty behind a saved cooldown, telling the player how many minutes remain.
 */
using System.Collections.Generic;
using UnityEngine;

public class ArrenHerbChest : Interactable
{
	public List<Reward> rewards = new List<Reward>();
	public class Reward
	{
		public int itemId;
		public int amount;
	}

	public override void Start()
	{
		base.Start();

		OnInteract += OverrideInteract;
		// Each search picks one of these entries whole, so the item id and its amount always come
		// together.
		rewards.Add(new Reward() { itemId = DataLists.Items._168, amount = 30 });
		rewards.Add(new Reward() { itemId = DataLists.Items._233, amount = 30 });
		rewards.Add(new Reward() { itemId = DataLists.Items._438, amount = 30 });
		rewards.Add(new Reward() { itemId = DataLists.Items._210, amount = 6 });
		rewards.Add(new Reward() { itemId = DataLists.Items._206, amount = 6 });
		rewards.Add(new Reward() { itemId = DataLists.Items._171, amount = 30 });
		rewards.Add(new Reward() { itemId = DataLists.Items._458, amount = 3 });
		rewards.Add(new Reward() { itemId = DataLists.Items._795, amount = 2 });
		rewards.Add(new Reward() { itemId = DataLists.Items._797, amount = 2 });
		rewards.Add(new Reward() { itemId = DataLists.Items._800, amount = 2 });
		rewards.Add(new Reward() { itemId = DataLists.Items._802, amount = 2 });
		rewards.Add(new Reward() { itemId = DataLists.Items._804, amount = 2 });
		rewards.Add(new Reward() { itemId = DataLists.Items._806, amount = 2 });
		rewards.Add(new Reward() { itemId = DataLists.Items._808, amount = 2 });
	}

	void OverrideInteract(Interactable i)
	{
		if(QuestHandler.instance.getQuestPhase(16) == 999)
		{
				// A search sets this value to 60 * 10, and the message below divides it by 60 to
				// show minutes.
				int cd = Variables.instance.GetVarIntValue("ArrenHerbChestCooldown");
				if (cd <= 0)
				{
					UI_Chatbox.instance.AddChatMessage("You search the chest and find some alchemy materials...", UI_Chatbox.MessageType.gameplay);
					Reward r = Utils.PickRandomItemFromList(rewards);
					UI_Inventory.instance.AddItem(r.itemId, r.amount, true, true);
					Variables.instance.SetVarInt("ArrenHerbChestCooldown", 60 * 10, true);
				}
				else
				{
					// Integer division rounds down and the clamp keeps the shown value at least 1:
					// cd 30 gives 1 minute, cd 150 gives 2 minutes.
					int mins = Mathf.Clamp(cd / 60, 1, int.MaxValue);
					UI_Chatbox.instance.AddChatMessage("The chest is empty. It will be restocked in " + mins + " " + ((mins == 1) ? "minute." : "minutes."), UI_Chatbox.MessageType.gameplay);
				}
		} else
		{
			// Before the quest phase is reached, the chest only reports that it is locked.
			UI_Chatbox.instance.AddChatMessage("It's locked.", UI_Chatbox.MessageType.gameplay);
		}
	}
}
