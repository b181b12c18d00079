/*
 * Spawns floating combat numbers and text above targets. It fades them out and destroys them after
 * one second. Each new splat on a target bumps the existing splats on that target up one step.
 * Update then moves every active splat upward and sizes it from sizeCurve. Finished splats stay in
 * hitSplats with active false until ClearAll destroys their objects and empties the list.
 */
using System;
using System.Collections.Generic;
using LUI;
using UnityEngine;

public class UI_HitSplashes : MonoBehaviour
{
	[Serializable]
	public class HitSplat
	{
		public LUIRect container;

		public LUI_Image healthbarContainer;

		public Transform target;

		public LUI_Text playerNameText;

		public float deathTimer;

		public bool active;

		public float mover;

		public float sizeTimer;

		public float x;

		public int damage;
	}

	public static UI_HitSplashes instance;

	public LUIRect container;

	public List<HitSplat> hitSplats = new List<HitSplat>();

	public AnimationCurve sizeCurve;

	public Font font;

	private void Awake()
	{
		UI_HitSplashes.instance = this;
	}

	private void Start()
	{
		LUI_Core.instance.Setup();
		this.container = LUI_Core.instance.AddEmptyContainer("Hitsplats");
		this.container.SendToBack();
	}

	/// <summary>
	/// Skipped during cinematics. It has no distance check, and its first placement happens in
	/// Update. With damage 0, its text uses half the curve size.
	/// </summary>
	public void AddSpecialHitsplat(Transform target, string text, Color c)
	{
		if (CinematicMaster3000.instance.CinematicActive())
		{
			return;
		}
		HitSplat hitSplat = new HitSplat();
		hitSplat.deathTimer = 1f;
		hitSplat.active = true;
		hitSplat.container = LUI_Core.instance.AddEmptyContainer("Hitsplash " + text, this.container.GetParentTransform());
		hitSplat.healthbarContainer = LUI_Core.instance.AddImage(null, Position.center, Position.center, new Vector2(0f, 0f), new Vector2(50f, 50f), hitSplat.container.GetParentTransform());
		hitSplat.target = target;
		// The integer overload picks from -50 to 49, which spreads stacked splats sideways.
		hitSplat.x = UnityEngine.Random.Range(-50, 50);
		hitSplat.damage = 0;
		hitSplat.mover = 2f;
		// Older splats on the same target move up 1 step of 35 units. A new splat starts at 2 (y
		// 70), and an older one becomes 3 (y 105).
		foreach (HitSplat item in this.hitSplats)
		{
			if (item != null && item.target.Equals(target))
			{
				item.mover += 1f;
			}
		}
		hitSplat.playerNameText = LUI_Core.AddText(0, TextAnchor.LowerCenter, Position.center, Position.topMiddle, new Vector2(0f, 25f), new Vector2(500f, 500f), hitSplat.healthbarContainer.GetParentTransform(), text ?? "");
		hitSplat.playerNameText.SetFont(this.font);
		hitSplat.playerNameText.SetTextColor(c);
		hitSplat.playerNameText.SetScale(0.5f, 0.5f);
		this.hitSplats.Add(hitSplat);
	}

	public void AddHitsplat(Transform target, int dmg, Color c)
	{
		// Hits more than 25 units from the player or during a cinematic get no splat.
		if (!CinematicMaster3000.instance.CinematicActive() && !(Vector3.Distance(target.position, Player.instance.transform.position) > 25f))
		{
			HitSplat hitSplat = new HitSplat();
			hitSplat.deathTimer = 1f;
			hitSplat.active = true;
			hitSplat.container = LUI_Core.instance.AddEmptyContainer("Hitsplash", this.container.GetParentTransform());
			hitSplat.healthbarContainer = LUI_Core.instance.AddImage(null, Position.center, Position.center, new Vector2(0f, 0f), new Vector2(50f, 50f), hitSplat.container.GetParentTransform());
			hitSplat.target = target;
			hitSplat.x = UnityEngine.Random.Range(-50, 50);
			hitSplat.damage = dmg;
			hitSplat.mover = 2f;
			foreach (HitSplat item in this.hitSplats)
			{
				if (item != null && item.target.Equals(target))
				{
					item.mover += 1f;
				}
			}
			if (dmg > 0)
			{
				hitSplat.playerNameText = LUI_Core.AddText(0, TextAnchor.LowerCenter, Position.center, Position.topMiddle, new Vector2(0f, 25f), new Vector2(500f, 500f), hitSplat.healthbarContainer.GetParentTransform(), dmg.ToString() ?? "");
			}
			else if (dmg < 0)
			{
				// Negative values show their magnitude, so -12 displays as "12". The color passed
				// in is the only difference from a positive hit.
				hitSplat.playerNameText = LUI_Core.AddText(0, TextAnchor.LowerCenter, Position.center, Position.topMiddle, new Vector2(0f, 25f), new Vector2(500f, 500f), hitSplat.healthbarContainer.GetParentTransform(), (dmg * -1).ToString() ?? "");
			}
			else
			{
				hitSplat.playerNameText = LUI_Core.AddText(0, TextAnchor.LowerCenter, Position.center, Position.topMiddle, new Vector2(0f, 25f), new Vector2(500f, 500f), hitSplat.healthbarContainer.GetParentTransform(), "Miss!");
			}
			hitSplat.playerNameText.SetFont(this.font);
			hitSplat.playerNameText.SetTextColor(c);
			hitSplat.playerNameText.SetScale(0.5f, 0.5f);
			hitSplat.healthbarContainer.DrawAtWorldPosition(hitSplat.target.position + new Vector3(0f, 1.5f));
			this.hitSplats.Add(hitSplat);
		}
	}

	public void ClearAll()
	{
		foreach (HitSplat hitSplat in this.hitSplats)
		{
			UnityEngine.Object.Destroy(hitSplat.container.spawnedObject);
		}
		this.hitSplats.Clear();
	}

	private void Update()
	{
		foreach (HitSplat hitSplat in this.hitSplats)
		{
			if (hitSplat == null || !hitSplat.active)
			{
				continue;
			}
			if (hitSplat.target != null)
			{
				hitSplat.healthbarContainer.DrawAtWorldPosition(hitSplat.target.position + new Vector3(0f, 1.5f));
				hitSplat.playerNameText.SetPosition(hitSplat.x, hitSplat.mover * 35f);
			}
			// Rises 1 step per second, which is 35 units per second on screen.
			hitSplat.mover += 1f * Time.deltaTime;
			hitSplat.deathTimer -= 1f * Time.deltaTime;
			// Alpha is deathTimer times 5, which drops below 1 only in the last 0.2 s. With 0.1 s
			// left, alpha is 0.5.
			hitSplat.playerNameText.SetTextAlpha(hitSplat.deathTimer * 5f);
			if (hitSplat.deathTimer <= 0f)
			{
				UnityEngine.Object.Destroy(hitSplat.container.spawnedObject);
				// The entry stays in the list with active false and is skipped in later frames.
				hitSplat.active = false;
			}
			hitSplat.sizeTimer += 1f * Time.deltaTime;
			if (hitSplat.damage == 0)
			{
				// Zero-damage splats ("Miss!" and special text) read the same curve at half size.
				hitSplat.playerNameText.SetTextSize((int)(this.sizeCurve.Evaluate(hitSplat.sizeTimer) * 0.5f));
			}
			else
			{
				hitSplat.playerNameText.SetTextSize((int)this.sizeCurve.Evaluate(hitSplat.sizeTimer));
			}
		}
	}
}
