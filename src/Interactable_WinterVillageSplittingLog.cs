/*
 * Turns a carried item 9118 into one split log, item 9144, which the winter village fireplace
 * accepts, and awards woodcutting XP. CanInteract refuses with a chat bubble at the first failing
 * gate, in order: woodcutting level 40, holding 9118, no 9144 existing anywhere, and the shared
 * firewood counter below 5. StartInteract plays the facing, effect, hand item and sound before the
 * base interaction, and OverrideInteract, subscribed to OnInteract, does the item swap.
 */
using UnityEngine;

public class Interactable_WinterVillageSplittingLog : Interactable
{
	public override void Start()
	{
		base.Start();
		this.OnInteract += this.OverrideInteract;
		this.anim = 935;
	}

	public override bool CanInteract()
	{
		int requiredLevel = 40;
		if (Player.instance.levels.GetSkill(SkillsHandler.SkillType.woodcutting).GetLevel() < requiredLevel)
		{
			UI_NPCChatBubbles.instance.AddChatBubble("You need level " + requiredLevel.ToString() + " in " + SkillsHandler.instance.GetSkillName(SkillsHandler.SkillType.woodcutting) + " to do that.", base.transform, true);
			return false;
		}
		if (!UI_Inventory.instance.HasItem(9118))
		{
			UI_NPCChatBubbles.instance.AddChatBubble("You need " + ItemHandler.instance.GetItem(9118).itemName + " to do that.", base.transform);
			return false;
		}
		if (!UI_Inventory.instance.HasItem(9118))
		{
			UI_NPCChatBubbles.instance.AddChatBubble("You need " + ItemHandler.instance.GetItem(9118).itemName + " to do that.", base.transform);
			return false;
		}
		// ItemExistsGlobal reporting 9144 blocks splitting, so a split log must be used at the
		// fireplace before another is made.
		if (ItemHandler.instance.ItemExistsGlobal(9144))
		{
			UI_NPCChatBubbles.instance.AddChatBubble("You have already split some logs, they should be taken to the fireplace right away.", base.transform);
			return false;
		}
		// Same cap and time text as the fireplace, checked here so no log is split for a full
		// fireplace.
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
			UI_NPCChatBubbles.instance.AddChatBubble("The fireplace is already full, you can add more wood in " + timeText + ".", base.transform);
			return false;
		}
		return base.CanInteract();
	}

	public override void StartInteract()
	{
		Player.instance.LookAtPosition(this.GetLookAtPosition());
		GFXHandler.instance.PlayEffectLookAt(164, Utils.PlayerPosition(), Utils.PlayerPosition() + ((Component)Player.instance).transform.forward, 4f);
		Player.instance.ShowTemporaryHandItem("942", 4.25f);
		AudioHandler.instance.Play2DSound(900);
		base.StartInteract();
	}

	private void OverrideInteract(Interactable i)
	{
		UI_Inventory.instance.RemoveItem(9118);
		UI_Inventory.instance.AddItem(9144, 1, true, true);
		// The XP input is level times 7, so a level 40 player passes 280 to GetHarvestingXp.
		Player.instance.levels.AddXp(SkillsHandler.SkillType.woodcutting, HarvestablesHandler.instance.GetHarvestingXp(SkillsHandler.SkillType.woodcutting, Player.instance.levels.GetSkill(SkillsHandler.SkillType.woodcutting).GetLevel() * 7));
	}
}
