/*
 * Runs a well-clearing step of a small quest driven by the "HarshwindHeroAchWaterWell" variable.
 * At value 1, if the player holds item 485, it queues a crouch animation, three chat bubbles, a
 * method that clears the stink, takes the item and raises the variable to 2, and finally a thanks
 * bubble from the well NPC. Start hides the stink cloud when the variable is already 2. Any other
 * value only gives a flavour bubble.
 */
using static PlayerCommands;
using UnityEngine;

public class Interactable_HarshwindHeroAchWaterWell : Interactable
{
	[SerializeField] public GameObject stinkyCloud;

	public override void Start()
	{
		base.Start();
		OnInteract += OverrideInteract;
		OnUseItemInteract += OverrideUseItemInteract;
		// Value 2 is only reached through the queued method in OverrideInteract, so this restores
		// the cleared state on load.
		if(Variables.instance.GetVarIntValue("HarshwindHeroAchWaterWell") == 2)
		{
			stinkyCloud.SetActive(false);
		}
	}

	void OverrideInteract(Interactable i)
	{
		// Only value 1 starts the clearing; at 0, and after clearing at 2, the stinky message is
		// shown instead.
		if (Variables.instance.GetVarIntValue("HarshwindHeroAchWaterWell") == 1)
		{        
			if(UI_Inventory.instance.HasItem(485))
			{
        		// overrideQueue on the first command replaces whatever the player was doing, and
        		// the later commands then run in order, each waiting its timer, so the bubbles
        		// read as a short sequence.
        		Player.instance.commands.AddCommand(new Command_PlayAnimation()
				{
					overrideQueue = true, 
					canBeCancelled = false, 
					animationId = DataLists.Animations.sit_to_crouch_settle_loop_0_3s, 
					timer = 1f,
				});

				Player.instance.commands.AddCommand(new Command_ShowChatBubble()
				{
					canBeCancelled = false,
					target = transform,
					text = "You throw a rope in the well...",
					timer = 1.5f,
				});

				Player.instance.commands.AddCommand(new Command_ShowChatBubble()
				{
					canBeCancelled = false,
					target = transform,
					text = "it catches something...",
					timer = 1.5f,
				});

				Player.instance.commands.AddCommand(new Command_ShowChatBubble()
				{
					canBeCancelled = false,
					target = transform,
					text = "you pull it out and throw it away...",
					timer = 1.5f,
				});

				// The state change runs here, after the bubbles, so the item is only taken and the
				// variable only raised if the queue reaches this step.
				Player.instance.commands.AddCommand(new Command_CallMethod()
				{
					canBeCancelled = false,
					method2IdkWhyTheOtherOneDoesntWorkSomeoneTeachMePlsTy = delegate(object[] x)
					{
						stinkyCloud.SetActive(false);
						UI_Inventory.instance.RemoveItem(485);
						GFXHandler.instance.PlayEffect(DataLists.Particle.sweetPaw, transform.position+new Vector3(0,1,0));
						Variables.instance.IncreaseVarInt("HarshwindHeroAchWaterWell");
						DisableInteractable();
					},
					timer = 0.1f,
				});

				
				// The NPC is looked up when this command is built, at interaction time, not when
				// the bubble shows.
				Player.instance.commands.AddCommand(new Command_ShowChatBubble()
				{
					canBeCancelled = false,
					target = NPCHandler.instance.GetNpcByTypeId(DataLists.NPCs.harshwindHeroAchWaterWellNpc).transform,
					text = "Amazing, thank you!",
					timer = 0.1f,
				});
			}
			else
			{
				UI_NPCChatBubbles.instance.AddChatBubble("need rope and get out whatever is stuck there...", transform, true);
			}
		}
		else
		{
			UI_NPCChatBubbles.instance.AddChatBubble("Yikes! its stinky...", transform, true);
		}
	}

	void OverrideUseItemInteract(Interactable i, int itemId)
	{

	}
}
