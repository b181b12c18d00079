/*
 * Lets the player build a cart when the FriendOfFenwaterOutJobCart variable is 1 and item 322 is
 * in the inventory, and hands any other stage to NPC 1175. Start chains the handler onto
 * OnInteract and disables the object when the variable already reads 2. BuildCart consumes one
 * item, raises the variable from 1 to 2 and disables the object, so a later Start also finds it
 * switched off.
 */
using System;
using UnityEngine;

public class Interactable_FenwaterAchCart : Interactable
{
	public override void Start()
	{
		base.Start();
		// Delegate.Combine appends to the existing multicast delegate, so handlers already on
		// OnInteract still run first.
		this.OnInteract = (Interactable.Deleg)Delegate.Combine(this.OnInteract, new Interactable.Deleg(this.OverrideInteract));
		if (Variables.instance.GetVarIntValue("FriendOfFenwaterOutJobCart") == 2)
		{
			this.DisableInteractable();
		}
	}

	private void OverrideInteract(Interactable i)
	{
		if (Variables.instance.GetVarIntValue("FriendOfFenwaterOutJobCart") == 1)
		{
			if (UI_Inventory.instance.HasItem(322, 1))
			{
				// Queued in order: the build animation, then BuildCart, then a return to idle.
				// None of them can be cancelled, so the player can't break off between the
				// animation and the item being spent.
				Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod
				{
					canBeCancelled = false,
					method = new Action(this.PlayAnim),
					timer = 2f
				});
				Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod
				{
					canBeCancelled = false,
					method = new Action(this.BuildCart),
					timer = 0.6f
				});
				Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation
				{
					canBeCancelled = false,
					animationId = Player.instance.animations.GetIdleAnimation(),
					timer = 0.15f
				});
				return;
			}
			UI_NPCChatBubbles.instance.AddChatBubble("You need nails!", base.transform, true);
			return;
		}
		else
		{
			NPCHandler.instance.InteractWithNpc(1175);
		}
	}

	private void PlayAnim()
	{
		Player.instance.animations.PlayAnimation(582, 0.3f);
	}

	private void BuildCart()
	{
		GFXHandler.instance.PlayEffect(34, base.transform.position + new Vector3(0f, 1f, 0f));
		UI_Inventory.instance.RemoveItem(322, 1, true);
		Variables.instance.IncreaseVarInt("FriendOfFenwaterOutJobCart");
		this.DisableInteractable();
	}

	[SerializeField]
	public GameObject cart;

	public GameObject pile;
}
