/*
 * Gives back the quest weapon, shield and armor bases while quest 125 is at phase 999 and the
 * "Sidequests_dragoncrafter" achievement is missing. Each public Try method checks that gate first
 * and returns false with no side effects if it fails. Otherwise it teaches recipes where needed
 * and adds a base item only when no copy or later stage is found. It then shows a chat bubble at
 * source saying whether anything was added, and returns true.
 */
using UnityEngine;

public static class DragonSlayerAchievementRetry
{
	private const int ReturnOfTheDragonSlayerQuestId = 125;
	private const string DragonCrafterAchievementId = "Sidequests_dragoncrafter";

	/// <summary>
	/// True only when quest 125's phase equals 999 and the achievement is not yet held.
	/// </summary>
	public static bool CanRecoverAchievementMaterials()
	{
		return QuestHandler.instance.getQuestPhase(125) == 999 && AchievementHandler.instance.HasAchievement("Sidequests_dragoncrafter") == false;
	}

	public static bool TryRecoverWeapons(Transform source)
	{
		if (!CanRecoverAchievementMaterials())
		{
			return false;
		}

		// Recipes are taught before the item check, so they are learned even when no weapon base
		// is added.
		LearnRecipes(new int[]
		{
			1353,
			1354,
			1356,
			1357
		});

		bool swordAdded = AddCraftingBaseIfNeeded(1352, 1353, 1354, "DragonCrafterSword", "DragonCrafterSwordEnc");
		bool bowAdded = AddCraftingBaseIfNeeded(1355, 1356, 1357, "DragonCrafterCrossbow", "DragonCrafterCrossbowEnc");

		if (swordAdded || bowAdded)
		{
			UI_NPCChatBubbles.instance.AddChatBubble("You reclaim what remains of the Dragon Slayer's weapons.", source, true);
		}
		else
		{
			UI_NPCChatBubbles.instance.AddChatBubble("You already have the Dragon Slayer's weapon fragments needed for restoration.", source, true);
		}

		return true;
	}

	public static bool TryRecoverShield(Transform source)
	{
		if (!CanRecoverAchievementMaterials())
		{
			return false;
		}

		// The chain holds only the shield itself, so a shield is added only when ItemExistsGlobal
		// finds no copy.
		if (AddIfMissing(1350, new int[]
		{
			1350
		}))
		{
			UI_NPCChatBubbles.instance.AddChatBubble("You reclaim the Dragon Slayer's shield again.", source, true);
		}
		else
		{
			UI_NPCChatBubbles.instance.AddChatBubble("You already have the Dragon Slayer's shield.", source, true);
		}

		return true;
	}

	public static bool TryRecoverArmor(Transform source)
	{
		if (!CanRecoverAchievementMaterials())
		{
			return false;
		}

		LearnRecipes(new int[]
		{
			1359,
			1360
		});

		if (AddCraftingBaseIfNeeded(1358, 1359, 1360, "DragonCrafterArmor", "DragonCrafterArmorEnc"))
		{
			UI_NPCChatBubbles.instance.AddChatBubble("You reclaim what remains of the Dragon Slayer's armor.", source, true);
		}
		else
		{
			UI_NPCChatBubbles.instance.AddChatBubble("You already have the Dragon Slayer's armor fragments needed for restoration.", source, true);
		}

		return true;
	}

	/// <summary>
	/// Returns true only after adding one base item. It skips when both flags are 1, when the base
	/// exists, or when only the crafted flag is 1 and the restored item exists. For example,
	/// crafted 1, enchanted 0 and no restored item means the base is added again.
	/// </summary>
	private static bool AddCraftingBaseIfNeeded(int baseItemId, int restoredItemId, int enchantedItemId, string craftedVar, string enchantedVar)
	{
		bool craftedDone = Variables.instance.GetVarIntValue(craftedVar) == 1;
		bool enchantedDone = Variables.instance.GetVarIntValue(enchantedVar) == 1;

		if (craftedDone && enchantedDone)
		{
			return false;
		}

		if (ItemHandler.instance.ItemExistsGlobal(baseItemId))
		{
			return false;
		}

		if (craftedDone && !enchantedDone && ItemHandler.instance.ItemExistsGlobal(restoredItemId))
		{
			return false;
		}

		UI_Inventory.instance.AddItem(baseItemId, 1, true, true);
		return true;
	}

	private static bool AddIfMissing(int itemIdToAdd, params int[] chainItemIds)
	{
		foreach (int itemId in chainItemIds)
		{
			if (ItemHandler.instance.ItemExistsGlobal(itemId))
			{
				return false;
			}
		}

		UI_Inventory.instance.AddItem(itemIdToAdd, 1, true, true);
		return true;
	}

	private static void LearnRecipes(params int[] recipeIds)
	{
		foreach (int recipeId in recipeIds)
		{
			CraftingHandler.instance.LearnCraftingRecipe(recipeId);
		}
	}
}
