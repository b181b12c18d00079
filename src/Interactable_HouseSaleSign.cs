/*
 * A for-sale sign for one house. Interacting asks for confirmation of the price, and BuyHouse
 * charges through PlayerHouseHandler, plays sounds, opens tab 13 and posts notifications. The sign
 * deactivates itself once the house is in the unlocked set. Until then CheckActive shows or hides
 * it each time by evaluating visibilityChecks.
 */
using UnityEngine;

public class Interactable_HouseSaleSign : Interactable
{
	public int houseId;
	PlayerHouseHandler.PlayerHouseTemplate houseTemplate;
	public string visibilityChecks = "";

	public override void Start()
	{
		// These are set before base.Start runs, so the base setup sees an instant interaction with
		// no delay and animation 0.
		interactTime = 0f;
		interactDelay = 0f;
		anim = 0;
		base.Start();
		OnInteract += OverrideInteract;
		if(PlayerHouseHandler.instance.unlockedHouses.Contains(houseId))
		{
			gameObject.SetActive(false);
		}

		houseTemplate = PlayerHouseHandler.instance.GetHouseTemplate(houseId);
		// Checks visibility again every 2s after 5s. Failed checks only hide renderers and colliders,
		// so the check keeps running; an owned house's sign is deactivated and stays hidden.
		InvokeRepeating("CheckActive", 5f, 2f);
	}

	private void CheckActive()
	{
		if(PlayerHouseHandler.instance.unlockedHouses.Contains(houseId))
		{
			gameObject.SetActive(false);
		}
		else
		{
			// The condition string is evaluated each time against this sign, so a sign hidden
			// earlier shows again once the checks pass.
			if(!CBActions.instance.CheckCBChecks(visibilityChecks, this))
			{
				SetVisible(false);
			}
			else
			{
				SetVisible(true);
				gameObject.SetActive(true);
			}
		}
	}

	private void SetVisible(bool visible)
	{
		// The true argument also covers inactive children, so parts that are switched off are
		// hidden or shown too.
		foreach(Renderer r in GetComponentsInChildren<Renderer>(true))
			r.enabled = visible;
		foreach(Collider c in GetComponentsInChildren<Collider>(true))
			c.enabled = visible;
	}

	public void BuyHouse(object[] vars)
	{
		// The coin check only covers the price; the payment itself happens inside
		// PlayerHouseHandler.BuyHouse.
		if(UI_Inventory.instance.HasItem(DataLists.Items.Coins, houseTemplate.price))
		{
			PlayerHouseHandler.instance.BuyHouse(houseId);
			AudioHandler.instance.Play2DSound(DataLists.SoundEffect.boyOh);
			AudioHandler.instance.Play2DSound(DataLists.SoundEffect.successFanfare);
			UI_BottomRightTabs.instance.OpenTab(13);
			UI_QueuedPopups.instance.AddCustomNotification("Congratulations, you have purchased a new house '"+houseTemplate.name+"'!", "Notifications/House");
			UI_Chatbox.instance.AddChatMessage("Congratulations, you have purchased a new house '"+houseTemplate.name+"'!", UI_Chatbox.MessageType.gameplay);
			// Runs the visibility check again at once, so the sign goes away right after a
			// purchase that adds houseId to the unlocked set.
			CheckActive();
		}
		else
		{
			UI_Chatbox.instance.AddChatMessage("You don't have enough gold to purchase this house.", UI_Chatbox.MessageType.gameplay);
		}
	}

	public void OverrideInteract(Interactable i)
	{
		Debug.Log("asd "+PlayerHouseHandler.instance.unlockedHouses.Count);
		if(PlayerHouseHandler.instance.unlockedHouses.Contains(houseId))
		{
			UI_Chatbox.instance.AddChatMessage("You already own this house. ", UI_Chatbox.MessageType.gameplay);
		}
		else
		{
			// BuyHouse is passed as the Yes callback, so nothing is bought unless the player
			// confirms.
			UI_Notifications.instance.ShowTwoButtonsConfirmation(houseTemplate.name + "\n\nAre you sure you want to purchase this house for "+houseTemplate.price+" gold?", "Yes", "No", BuyHouse);
		}
	}

	private void Update()
	{
	}
}
