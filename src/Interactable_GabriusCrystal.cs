/*
 * Fully heals the player on each click, grants buff 28 with values 120 and 1, and plays effect 148
 * at the player.
 */
using System;
using UnityEngine;

public class Interactable_GabriusCrystal : Interactable
{
	public override void Start()
	{
		this.OnInteract = (Interactable.Deleg)Delegate.Combine(this.OnInteract, new Interactable.Deleg(this.OverrideInteract));
		base.Start();
	}

	private void OverrideInteract(Interactable i)
	{
		GFXHandler.instance.PlayEffect(148, Player.instance.transform.position);
		// Adds maximum health minus current health. For example, 80 of 100 adds 20, bringing the
		// player exactly to full.
		Player.instance.AddHealth(Player.instance.stats.GetStat(StatsHandler.StatType.health).value - Player.instance.currentHealth);
		Player.instance.buffs.AddBuff(28, 120f, 1f);
	}
}
