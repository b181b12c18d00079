/*
 * Lets the player walk through a gate to its far side. CanInteract checks by level: level 1
 * accepts item 1170 or 1171, level 2 only 1171, and any other level defers to the base check. A
 * failed check shows a bubble naming the required item. On interaction, the player is sent to
 * whichever Pos child is not nearest, while the gate plays its animation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Interactable_GOGKeyringGate : Interactable
{
	public override void Start()
	{
		// These fields are zeroed before base.Start, so the base setup runs with no interact time,
		// delay or animation.
		this.interactTime = 0f;
		this.interactDelay = 0f;
		this.anim = 0;
		base.Start();
		this.OnInteract = (Interactable.Deleg)Delegate.Combine(this.OnInteract, new Interactable.Deleg(this.OverrideInteract));
	}

	public override bool CanInteract()
	{
		if (this.level == 1)
		{
			if (UI_Inventory.instance.HasItem(1170, 1) || UI_Inventory.instance.HasItem(1171, 1))
			{
				return true;
			}
			UI_NPCChatBubbles.instance.AddChatBubble(ItemHandler.instance.GetItem(1170).itemName + " are required to open this gate.", base.transform, false);
			return false;
		}
		else if (this.level == 2)
		{
			if (UI_Inventory.instance.HasItem(1171, 1))
			{
				return true;
			}
			UI_NPCChatBubbles.instance.AddChatBubble(ItemHandler.instance.GetItem(1171).itemName + " are required to open this gate.", base.transform, false);
			return false;
		}
		else
		{
			return base.CanInteract();
		}
	}

	public void OverrideInteract(Interactable i)
	{
		// The Pos1, Pos2 and Middle children are found on the first interaction only, with setup
		// keeping positions from being filled twice. Pos1 and Pos2 must exist.
		if (!this.setup)
		{
			this.setup = true;
			this.positions.Add(base.transform.Find("Pos1"));
			this.positions.Add(base.transform.Find("Pos2"));
			this.middle = base.transform.Find("Middle");
		}
		Transform closest = Utils.GetClosestTransform(this.positions.ToArray(), Utils.PlayerPosition());
		Transform target;
		// The target is the opposite side: if Pos1 is nearest the player goes to Pos2, otherwise
		// to Pos1.
		if (closest.Equals(this.positions[0]))
		{
			target = this.positions[1];
		}
		else
		{
			target = this.positions[0];
		}
		// The sequence is idle (overriding the queue), the gate animation after 0.1 s, a forced
		// walk at speed 4 facing the target, then idle again. Only the final idle can be
		// cancelled.
		Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation
		{
			overrideQueue = true,
			canBeCancelled = false,
			animationId = Player.instance.animations.GetIdleAnimation()
		});
		Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod
		{
			canBeCancelled = false,
			method2IdkWhyTheOtherOneDoesntWorkSomeoneTeachMePlsTy = delegate(object[] x)
			{
				base.GetComponent<EasyAnimator>().PlayAnimation(929);
			},
			timer = 0.1f
		});
		Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove
		{
			canBeCancelled = false,
			pos = target.position,
			fixHeight = true,
			animationId = Player.instance.animations.GetWalkAnimation(),
			speed = 4f,
			lookAtTarget = true
		});
		Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation
		{
			canBeCancelled = true,
			animationId = Player.instance.animations.GetIdleAnimation()
		});
	}

	public List<Transform> positions = new List<Transform>();

	public Transform middle;

	public int level;

	public bool setup;
}
