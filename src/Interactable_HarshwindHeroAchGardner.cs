/*
 * Lets the player restore one flower bed once the shared "HarshwindHeroAchGardner" counter is at
 * least 1. Interacting hides the stone patch, shows flowers and border, raises the shared counter
 * and sets a per-bed done flag. Start reapplies the restored look from that flag and disables the
 * bed so it can't be used twice.
 */
using UnityEngine;

public class Interactable_HarshwindHeroAchGardner : Interactable
{
	[SerializeField] public GameObject flowerBed;
	public GameObject stonePatch;
	public GameObject bedBorder;
	public GameObject flowers;

	public override void Start()
	{
		base.Start();
		OnInteract += OverrideInteract;
		OnUseItemInteract += OverrideUseItemInteract;
		// The per-bed key joins the shared name with flowerBed's string form, so each bed object
		// keeps its own done flag separate from the shared counter.
		if (Variables.instance.GetVarIntValue("HarshwindHeroAchGardner"+flowerBed) == 1)
		{
			stonePatch.SetActive(false);
			flowers.SetActive(true);
			bedBorder.SetActive(true);
			DisableInteractable();
		}
	}

	void OverrideInteract(Interactable i)
	{
		// The shared counter acts as both permission (0 means none) and progress, since each
		// restored bed raises it by one.
		if(Variables.instance.GetVarIntValue("HarshwindHeroAchGardner") >= 1)
		{
			stonePatch.SetActive(false);
			flowers.SetActive(true);
			bedBorder.SetActive(true);
			Variables.instance.IncreaseVarInt("HarshwindHeroAchGardner");
			Variables.instance.SetVarInt("HarshwindHeroAchGardner"+flowerBed, 1);
			DisableInteractable();
			if(Variables.instance.GetVarIntValue("HarshwindHeroAchGardner") >= 4)
			{
				DisableInteractable();
			}
		}
		else
		{
			UI_NPCChatBubbles.instance.AddChatBubble("You dont have permission...", transform, true);
		}
	}

	void OverrideUseItemInteract(Interactable i, int itemId)
	{
	}
}
