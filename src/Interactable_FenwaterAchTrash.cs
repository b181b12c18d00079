/*
 * Hides a piece of trash when clicked. While the FriendOfFenwaterTownWelfareTrash counter is at
 * most 3, each click also adds one to it and records state "1" for this world position with
 * PositionStatesHandler.
 */
using System;
using UnityEngine;

public class Interactable_FenwaterAchTrash : Interactable
{
	public override void Start()
	{
		base.Start();
		this.OnInteract = (Interactable.Deleg)Delegate.Combine(this.OnInteract, new Interactable.Deleg(this.OverrideInteract));
		this.OnUseItemInteract = (Interactable.UseItemDeleg)Delegate.Combine(this.OnUseItemInteract, new Interactable.UseItemDeleg(this.OverrideUseItemInteract));
	}

	private void OverrideInteract(Interactable i)
	{
		// Values 0 to 3 step up by one, so the counter stops at 4. For example, at 3 it becomes 4,
		// and at 4 the click only hides the object.
		if (Variables.instance.GetVarIntValue("FriendOfFenwaterTownWelfareTrash") <= 3)
		{
			Variables.instance.IncreaseVarInt("FriendOfFenwaterTownWelfareTrash");
			PositionStatesHandler.instance.SetState(base.transform.position, "1");
		}
		this.activeTrash.SetActive(false);
	}

	private void OverrideUseItemInteract(Interactable i, int itemId)
	{
	}

	[SerializeField]
	public GameObject activeTrash;
}
