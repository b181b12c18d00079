/*
 * Runs a shared firewood counter for a fireplace: adding a split log (item 9144) increments
 * WinterVillageFirewood, resets WinterVillageFirewoodTimer to 300 and pays 20 of item 9116, and
 * the fire object shows while the counter is above zero.
 */
using UnityEngine;

public class Interactable_WinterVillageFireplace : Interactable
{
	public override void Start()
	{
		base.Start();
		this.OnInteract += this.OverrideInteract;
	}

	public override void Update()
	{
		// fireTimer starts at 0, so the first frame already rechecks the counter; afterwards it is
		// polled every 2 seconds.
		this.fireTimer -= Time.deltaTime;
		if (this.fireTimer < 0f)
		{
			this.fireTimer = 2f;
			if (Variables.instance.GetVarIntValue("WinterVillageFirewood") > 0)
			{
				this.fire.SetActive(true);
				return;
			}
			this.fire.SetActive(false);
		}
	}

	public override bool CanInteract()
	{
		if (!UI_Inventory.instance.HasItem(9144))
		{
			UI_NPCChatBubbles.instance.AddChatBubble("You need " + ItemHandler.instance.GetItem(9144).itemName + " to do that.", base.transform);
			return false;
		}
		// Five logs is the cap; the refusal reports the timer value, e.g. 125 becomes 2 minutes
		// and 5 seconds.
		if (Variables.instance.GetVarIntValue("WinterVillageFirewood") >= 5)
		{
			int remainingSeconds = Variables.instance.GetVarIntValue("WinterVillageFirewoodTimer");
			int minutes = remainingSeconds / 60;
			int seconds = remainingSeconds % 60;
			string timeText = (minutes > 0) ? string.Format("{0} minute{1} and {2} second{3}", new object[]
			{
				minutes,
				(minutes > 1) ? "s" : "",
				seconds,
				(seconds > 1) ? "s" : ""
			}) : string.Format("{0} second{1}", seconds, (seconds > 1) ? "s" : "");
			UI_NPCChatBubbles.instance.AddChatBubble("The fireplace is full, you can add more wood in " + timeText + ".", base.transform);
			return false;
		}
		return base.CanInteract();
	}

	public override void StartInteract()
	{
		base.StartInteract();
	}

	private void OverrideInteract(Interactable i)
	{
		// The timer is reset on every added log, not only the first.
		Variables.instance.SetVarInt("WinterVillageFirewoodTimer", 300, true);
		Variables.instance.IncreaseVarInt("WinterVillageFirewood");
		UI_NPCChatBubbles.instance.AddChatBubble("You add logs to the fireplace.", base.transform);
		UI_Inventory.instance.RemoveItem(9144, 1);
		UI_Inventory.instance.AddItem(9116, 20, true);
	}

	public GameObject fire;

	public float fireTimer;
}
