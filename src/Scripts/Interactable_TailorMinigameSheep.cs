/*
 * A sheep that gives one wool item for each interaction while woolLeft is above zero, and only
 * lets players wearing shears interact. When its wool runs out it swaps to the no-wool model and
 * starts a countdown. The countdown ticks once per second until the wool refills with a new random
 * amount.
 */
using UnityEngine;

namespace Scripts
{
	public class Interactable_TailorMinigameSheep : Interactable
	{
		public int woolLeft;
		public int woolRespawnTimer;
		public GameObject yesWool;
		public GameObject noWool;
		private const int MinWool = 2;
		private const int MaxWool = 6;
		private const int WoolRespawnMin = 30;
		private const int WoolRespawnMax = 60;

		public override void Start()
		{
			base.Start();
			OnInteract += Interactable_TailorMinigameSheep_OnInteract;
			yesWool.SetActive(true);
			noWool.SetActive(false);
			woolLeft = Utils.Random(MinWool, MaxWool);
			// Ticks every second after a random 1 to 2 second delay, so sheep created together do
			// not tick in step.
			InvokeRepeating("Tick1000", Utils.Random(1f, 2f), 1);
		}



		private void Tick1000()
		{
			// A timer of zero means the sheep has wool or has already respawned it, so ticks do
			// nothing.
			if (woolRespawnTimer > 0)
			{
				woolRespawnTimer--;

				if (woolRespawnTimer <= 0)
				{
					woolLeft = Utils.Random(MinWool, MaxWool);
					yesWool.SetActive(true);
					noWool.SetActive(false);
				}
			}
		}

		public override bool CanInteract()
		{
			if(!Player.instance.equipment.HasItemCategoryEquipped(ItemHandler.ItemCategory.shears))
			{
				// The bubble is shown on each failed check, before the base checks run.
				UI_NPCChatBubbles.instance.AddChatBubbleNoName("You need Shears to do that.", transform);
				return false;
			}

			return base.CanInteract();
		}

		private void Interactable_TailorMinigameSheep_OnInteract(Interactable i)
		{

			if (woolLeft > 0)
			{
				woolLeft--;
				UI_Inventory.instance.AddItem(DataLists.Items._125, 1, true, true);

				if (woolLeft <= 0)
				{
					yesWool.SetActive(false);
					noWool.SetActive(true);
					woolRespawnTimer = Utils.Random(WoolRespawnMin, WoolRespawnMax);

					// Cancels the ongoing interaction once the sheep is empty, so the player stops
					// shearing.
					Player.instance.interact.CancelInteract();
				}
			}
		}
	}
}
