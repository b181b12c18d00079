/*
 * Guards the dungeon door on quest 54's phase. At phase 4, while Q54DungeonEntranceOpen is still
 * 0, holding item _1147 starts cinematic 187; otherwise the player remarks on a lost key. Past
 * phase 4, or once the flag is 1, the player is faded out, teleported to a fixed point, the memory
 * cleanup runs, the camera is set and the screen fades back in. Any other phase shows a
 * locked-door bubble.
 */
using System;
using UnityEngine;

public class Interactable_GOGDungeonEntrance : Interactable
{
	public override void Start()
	{
		base.Start();
		this.OnInteract = (Interactable.Deleg)Delegate.Combine(this.OnInteract, new Interactable.Deleg(this.OverrideInteract));
	}

	private void OverrideInteract(Interactable i)
	{
		if (QuestHandler.instance.getQuestPhase(54) == 4 && Variables.instance.GetVarIntValue("Q54DungeonEntranceOpen") == 0)
		{
			if (UI_Inventory.instance.HasItem(DataLists.Items._1147, 1))
			{
				CinematicMaster3000.instance.StartCinematic(187);
				return;
			}
			UI_NPCChatBubbles.instance.AddChatBubble("I believe I had a key, but what happened to it...?", Player.instance.transform, true);
			return;
		}
		else if (QuestHandler.instance.getQuestPhase(54) > 4 || Variables.instance.GetVarIntValue("Q54DungeonEntranceOpen") == 1)
		{
			// The fade to black comes before the teleport, and the camera is set before fading out
			// of black, so the jump and the camera change happen behind a black screen.
			Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod
			{
				overrideQueue = true,
				canBeCancelled = false,
				method = new Action(UI_FadeToBlack.instance.FadeToBlack),
				timer = 1f
			});
			Player.instance.commands.AddCommand(new PlayerCommands.Command_Teleport
			{
				canBeCancelled = false,
				pos = new Vector3(1750.364f, 42.05183f, 1453.07f)
			});
			Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod
			{
				canBeCancelled = false,
				method = new Action(GameHandler.CleanMemory)
			});
			Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod
			{
				canBeCancelled = false,
				method = new Action(this.SetCameraRotation),
				timer = 1f
			});
			Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod
			{
				canBeCancelled = false,
				method = new Action(UI_FadeToBlack.instance.FadeOutOfBlack),
				timer = 1f
			});
			return;
		}
		else
		{
			// The bubble is anchored to interactPositions[0], so that list needs at least one
			// entry.
			UI_NPCChatBubbles.instance.AddChatBubble("The door guarding the dungeons is locked, and I don't seem to have the key...", this.interactPositions[0], true);
			return;
		}
	}

	/// <summary>
	/// Parameterless so it fits the Action queued in the teleport sequence; it passes 270 and 45 as
	/// the two camera rotation values.
	/// </summary>
	public void SetCameraRotation()
	{
		CBCameraController.instance.SetCameraRotation(270f, 45f);
	}
}
