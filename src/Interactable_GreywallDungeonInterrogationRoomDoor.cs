/*
 * Opens a door only when item _644 is used on it; plain clicks start dialogue 600. Opening sets
 * open, turns off this collider and the blocker, and forces RayCasterGrid to rebuild its map so
 * the change is picked up. Update eases the door toward the open or closed rotation every frame.
 */
using System;
using FenreTo;
using UnityEngine;

public class Interactable_GreywallDungeonInterrogationRoomDoor : Interactable
{
	private void Interact(Interactable i)
	{
		DialogueHandler.instance.StartDialogue("Dialogue_GreywallDungeon", 600, base.gameObject);
	}

	private void UseItem(Interactable i, int itemId)
	{
		// Reads the inventory's active use slot rather than the itemId parameter.
		if (UI_Inventory.instance.usingItem && UI_Inventory.instance.usingItemSlot.itemId == DataLists.Items._644)
		{
			this.open = true;
			base.GetComponent<Collider>().enabled = false;
			this.blocker.SetActive(false);
			RayCasterGrid.instance.ForceUpdateMap();
		}
	}

	public override void Update()
	{
		if (this.open)
		{
			// Slerp by 5 * deltaTime covers a fixed share of the remaining angle, about 8% per
			// frame at 60 fps, so the swing slows as it closes.
			this.door.transform.rotation = Quaternion.Slerp(this.door.transform.rotation, this.doorOpen.transform.rotation, 5f * Time.deltaTime);
			return;
		}
		this.door.transform.rotation = Quaternion.Slerp(this.door.transform.rotation, this.doorClosed.transform.rotation, 5f * Time.deltaTime);
	}

	public override void Start()
	{
		base.Start();
		this.OnInteract = (Interactable.Deleg)Delegate.Combine(this.OnInteract, new Interactable.Deleg(this.Interact));
		this.OnUseItemInteract = (Interactable.UseItemDeleg)Delegate.Combine(this.OnUseItemInteract, new Interactable.UseItemDeleg(this.UseItem));
	}

	public GameObject blocker;

	public Transform doorOpen;

	public Transform doorClosed;

	public bool open;

	public Transform door;
}
