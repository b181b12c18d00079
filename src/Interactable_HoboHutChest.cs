/*
 * A chest that opens once quest 76 reaches phase 3. The first opening sets a flag, queues two
 * bubbles and then AddStartingItems, which moves the quest to phase 4 and puts items into the
 * bank. Those items are a fixed stack plus entries from a starting-items file filtered by the
 * player's traits. Later openings just open the bank.
 */
using UnityEngine;

public class Interactable_HoboHutChest : Interactable
{
	public override void Start()
	{
		base.Start();
		OnInteract += OverrideInteract;
	}

	void OverrideInteract(Interactable i)
	{
		if (QuestHandler.instance.getQuestPhase(DataLists.Quests._76) >= 3)
		{
			if(Variables.instance.GetVarIntValue("ReceivedStartingChestItems") == 0)
			{
				// The flag is set before the commands are queued, so clicking again while they run
				// opens the bank instead of queuing the items twice.
				Variables.instance.SetVarInt("ReceivedStartingChestItems", 1);
		 		Player.instance.commands.AddCommand(new PlayerCommands.Command_ShowChatBubble
				{
					canBeCancelled = false,
					overrideQueue = true,
					target = transform,
					text = "You search the chest...",
					timer = 1.5f
				});
				Player.instance.commands.AddCommand(new PlayerCommands.Command_ShowChatBubble
				{
					canBeCancelled = false,
					target = transform,
					text = "... you find old forgotten items!",
					timer = 1.5f
				});
				Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod
				{
					canBeCancelled = false,
					method = AddStartingItems
				});
			}
			else
			{
				UI_Bank.instance.Activate();
			}
		}
		else
		{
			UI_NPCChatBubbles.instance.AddChatBubble("It's locked.", transform);
		}
	}

	public void AddStartingItems()
	{
		QuestHandler.instance.UpdateQuest(DataLists.Quests._76, 4);
		UI_Bank.instance.AddItem(DataLists.Items._777, 3);
		foreach (string line in FileReader.instance.ReadStartingItems())
		{
			// Lines starting with "//" are skipped, as are lines without "-". The rest are read as
			// trait-item-count, for example "3-120-5" adds 5 of item 120 if the player has trait
			// 3.
			if(!line.StartsWith("//") && line.Contains("-"))
			{
				string[] data = line.Split('-');
				int traitId = Utils.StringToInt(data[0]);
				int itemId = Utils.StringToInt(data[1]);
				int count = Utils.StringToInt(data[2]);

				if (Traits.instance.HasTrait(traitId))
				{
					UI_Bank.instance.AddItem(itemId, count);
				}
			}
		}
		UI_Bank.instance.Activate();
	}
}
