/*
 * Lets the player shoot a bird with a bow. The click queues facing the bird, a 0.4 s shooting
 * animation and a projectile aimed at it. When the projectile arrives, Explode plays an effect and
 * sound at the bird and destroys its GameObject. Without a bow equipped, only a notification is
 * shown.
 */
using System;
using UnityEngine;

public class Interactable_FlyingBird : Interactable
{
	public override void Start()
	{
		base.Start();
		this.OnInteract = (Interactable.Deleg)Delegate.Combine(this.OnInteract, new Interactable.Deleg(this.Interact));
	}

	private void Interact(Interactable i)
	{
		if (Player.instance.equipment.HasItemCategoryEquipped(ItemHandler.ItemCategory.bow))
		{
			Player.instance.commands.AddCommand(new PlayerCommands.Command_LookAtPosition
			{
				canBeCancelled = false,
				pos = base.transform.position
			});
			Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation
			{
				canBeCancelled = false,
				animationId = 53,
				timer = 0.4f
			});
			Player.instance.commands.AddCommand(new PlayerCommands.Command_CreateSimpleProjectile
			{
				canBeCancelled = false,
				projectileId = 2,
				endGfx = 6,
				endSfx = 37,
				startSfx = 36,
				startTransform = Player.instance.transform,
				targetTransform = base.transform,
				speed = 25,
				methodToCallWhenReachedTarget = new Action<ProjectileHandler.Projectile>(this.Explode)
			});
			return;
		}
		UI_Notifications.instance.ShowNotification("You need a bow to do that.");
	}

	/// <summary>
	/// Called by the projectile on arrival, so the bird is removed only on impact, together with
	/// this component.
	/// </summary>
	private void Explode(ProjectileHandler.Projectile p)
	{
		GFXHandler.instance.PlayEffect(42, base.transform.position);
		AudioHandler.instance.PlaySound(657, base.transform.position);
		UnityEngine.Object.Destroy(base.gameObject);
	}
}
