/*
 * Lets the player fill a log pile with oak logs while "HarshwindHeroAchWinterWood" is 1. After a
 * Yes confirmation, GiveLogs takes as many logs as the pile still needs, saves the running total
 * and swaps the pile model from empty to half to full. Pile stage and log count are saved in their
 * own variables and reloaded in Start. Reaching the full pile raises the main variable to 2, which
 * afterwards only gives an already-filled message.
 */
using UnityEngine;

public class Interactable_HarshwindHeroAchWinterWood : Interactable
{
	[SerializeField] public GameObject logPile;
	public GameObject zeroPile;
	public GameObject halfPile;
	public GameObject fullPile;
	public int totalWood;
	public int availableWood;

	public override void Start()
	{
		base.Start();
		OnInteract += OverrideInteract;
		if(Variables.instance.GetVarIntValue("HarshwindHeroAchWinterWoodWoodPile") == 1)
		{
			halfPile.SetActive(true);
			zeroPile.SetActive(false);
		}
		else if(Variables.instance.GetVarIntValue("HarshwindHeroAchWinterWoodWoodPile") == 2)
		{
			fullPile.SetActive(true);
			halfPile.SetActive(false);
		}
		// The saved count is the only source of availableWood, so progress carries over between
		// sessions.
		availableWood = Variables.instance.GetVarIntValue("HarshwindHeroAchWinterWoodWoodCounter");
	}

	void OverrideInteract(Interactable i)
	{
		if (Variables.instance.GetVarIntValue("HarshwindHeroAchWinterWood") == 1)
		{		
			if(UI_Inventory.instance.HasItem(DataLists.Items.logOakLog))
			{
				UI_Notifications.instance.ShowTwoButtonsConfirmation("You want to give all the logs?", "Yes", "No", delegate (object[] vars)
				{
					GiveLogs(vars);
				});
			}
			else
			{
				UI_NPCChatBubbles.instance.AddChatBubble("You need oak logs...", interactPositions[0].transform, true);
			}
		}
		else if (Variables.instance.GetVarIntValue("HarshwindHeroAchWinterWood") == 2)
		{
			UI_NPCChatBubbles.instance.AddChatBubble("You have already filled the cart", interactPositions[0].transform, true); 
		}
		else
		{
			UI_NPCChatBubbles.instance.AddChatBubble("You dont have permission...", interactPositions[0].transform, true);
		}
	}

	void GiveLogs(object[] vars)
	{
		int inventoryCount = UI_Inventory.instance.CountItem(DataLists.Items.logOakLog);
		// Takes at most what is still needed. Example with totalWood 20 and availableWood 15:
		// holding 3 logs removes all 3 (total 18); holding 8 removes only 5 (total 20).
		int neededWood = totalWood - availableWood;
		if (neededWood >= inventoryCount)
		{
			UI_Inventory.instance.RemoveItem(DataLists.Items.logOakLog, inventoryCount);
			availableWood += inventoryCount;
			Variables.instance.SetVarInt("HarshwindHeroAchWinterWoodWoodCounter", availableWood);
		}
		else
		{
			UI_Inventory.instance.RemoveItem(DataLists.Items.logOakLog, neededWood);
			availableWood += neededWood;
			Variables.instance.SetVarInt("HarshwindHeroAchWinterWoodWoodCounter", availableWood);
		}

		// The finished checks compare with the literal 20, not with totalWood.
		if(availableWood == 20)
		{
			UI_NPCChatBubbles.instance.AddChatBubbleNoName("You have finished the pile :D", interactPositions[0].transform, true);
		}
		else
		{
			UI_NPCChatBubbles.instance.AddChatBubbleNoName("You add "+ inventoryCount + " oak logs to the pile. " + (totalWood-availableWood) + " logs still needed", interactPositions[0].transform, true);
		}

		// The half pile shows from 10 logs on; at 20 the full pile replaces it, the stage is saved
		// as 2 and the main variable is raised once.
		if(availableWood >= 10)
		{
			halfPile.SetActive(true);
			zeroPile.SetActive(false);
			Variables.instance.SetVarInt("HarshwindHeroAchWinterWoodWoodPile", 1);
			if(availableWood == 20)
			{
				fullPile.SetActive(true);
				halfPile.SetActive(false);
				Variables.instance.IncreaseVarInt("HarshwindHeroAchWinterWood");
				Variables.instance.SetVarInt("HarshwindHeroAchWinterWoodWoodPile", 2);
			}
		}
	}
}
