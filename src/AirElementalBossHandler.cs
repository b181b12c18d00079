/*
 * Runs a boss encounter around the NPC of type 9074. Two repeating ticks look up the boss, roll
 * storm starts and a single caster spawn, and damage a player standing outside the storm ring,
 * while Update moves and resizes the ring and ages ground explosions. The boss reference is
 * refreshed only in Tick500, so Update and CreateExplosion act on the last value found. A storm
 * runs StartStorm, a shrink to scale 2, a 20 second hold, a regrowth to 6, then EndStorm, which
 * also resets the 15 second cooldown.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class AirElementalBossHandler : MonoBehaviour
{
	public Transform stormRing;
	public float stormcd;
	public float explosionTimer;

	public List<Explosion> explosions = new List<Explosion>();
	public float stormSpeed = 1;
	/// <summary>
	/// One pending blast: it deals ground damage once when its timer falls below 2 and goes
	/// inactive when the timer reaches 0.
	/// </summary>
	public class Explosion
	{
		public bool active;
		public float timer;
		public Vector3 pos;
		internal bool addedDamage;
	}

	NPC boss;

	public bool casterSpawned;

	public bool stormActive;
	public bool stormClosing;
	public float stormStartClosingTimer;

	private void Start()
	{
		// Both ticks first fire after 2 seconds; Tick500 then repeats every half second and
		// Tick2000 every 2 seconds.
		InvokeRepeating("Tick500", 2, 0.5f);
		InvokeRepeating("Tick2000", 2, 2);
	}

	void Tick2000()
	{
		if(boss != null)
		{
			// casterSpawned stays true until Tick500 finds no boss, so only one caster spawns
			// while the boss is present.
			if (Utils.Random() > 90 && JalvetraRuntimeUtils.DistanceToPlayer(boss.transform.position) < 15 && !casterSpawned)
			{
				casterSpawned = true;
				NPCHandler.instance.SpawnNpc(9106, Utils.RandomPositionOnPathMap(Utils.PlayerPosition(), 10));
			}


			// The safe radius grows with the ring: at scale 2 the player is hit beyond 7.4 units,
			// at scale 6 beyond 22.2, and never at 35 or more.
			if (stormActive && JalvetraRuntimeUtils.DistanceToPlayer(boss.transform.position) < 35 && JalvetraRuntimeUtils.DistanceToPlayer(boss.transform.position) >= stormRing.transform.localScale.x * 3.7f)
			{
				DamageHandler.Damage d = boss.attacks.DefaultMagicDamage();
				d.damageEffects = new List<DamageHandler.DamageEffect>() { new DamageHandler.DamageEffect() { effectType = DamageHandler.DamageEffectType.buff, id = 42, amount = 2, time = 2 } };
				Player.instance.TakeDamage(d);
				GFXHandler.instance.PlayEffect(239, Player.instance.transform.position);

				DamageHandler.Damage d2 = boss.attacks.DefaultMagicDamage(); d2.damageFlags = new DamageHandler.DamageFlags() { heal = true };
				AudioHandler.instance.PlaySound(1000, Player.instance.transform.position);
				ProjectileHandler.instance.CreateProjectile(58, Player.instance.transform.position, boss, d2, 238, 1000, 10, Player.instance);
			}
		} else
		{
			EndStorm();
		}
	}
	void Tick500()
	{
		boss = NPCHandler.instance.GetNpcByTypeId(9074);
		if (boss != null)
		{
			if (stormcd <= 0)
			{
				if (JalvetraRuntimeUtils.Random() > 75)
				{
					StartStorm();
				}
			}
			else
			{
				// Each tick stands for half a second, so a cooldown of 15 takes 30 ticks before
				// storm rolls begin.
				stormcd -= 0.5f;
			}
		}
		else
		{
			casterSpawned = false;
		}
	}

	public void CreateExplosion()
	{
		if(boss != null)
		{
			if (JalvetraRuntimeUtils.DistanceToPlayer(boss.transform.position) < 35) {

				// The target is a random spot within 10 of the boss, or the player's position when
				// the roll exceeds 50, then snapped to the nearest grid node.
				Vector3 p = Utils.RandomPosition(boss.transform.position, 10);
				if (Utils.Random() > 50)
				{
					p = Utils.PlayerPosition();
				}

				p = FenreTo.RayCasterGrid.instance.FindNearestNodePosition(p);
				AudioHandler.instance.PlaySound(906, p);
				GFXHandler.instance.PlayEffect(166, p);
				explosions.Add(new Explosion() { timer = 4, active = true, pos = p });
			}
		}
	}

	public void StartStorm()
	{
		if (!stormActive)
		{
			stormcd = 15;
			stormRing.gameObject.SetActive(true);
			UI_NPCChatBubbles.instance.AddChatBubbleNoName("The wind rises...", Player.instance.transform);
			stormActive = true;
			stormClosing = true;
			stormStartClosingTimer = 20;
			// Starting at 6 matches the open target in Update, so the ring shrinks from full size;
			// with stormSpeed 1 it reaches 2 in about 4 seconds.
			stormRing.transform.localScale = new Vector3(6, 6, stormRing.localScale.z);
		}
	}
	public void EndStorm()
	{
		stormcd = 15;
		stormRing.gameObject.SetActive(false);
		stormActive = false;
	}

	private void Update()
	{
		if (boss != null)
		{
			if (stormActive)
			{
				stormRing.transform.position = boss.transform.position + new Vector3(0, 3.7f, 0);

				float target = (stormClosing == true) ? 2 : 6;

				Vector3 scale = stormRing.transform.localScale;

				float x = Mathf.MoveTowards(scale.x, target, stormSpeed * Time.deltaTime);
				float y = Mathf.MoveTowards(scale.y, target, stormSpeed * Time.deltaTime);

				stormRing.transform.localScale = new Vector3(x, y, scale.z);

				if (stormClosing)
				{
					// The thresholds 2.10 and 5.90 leave slack around the targets 2 and 6, and the
					// hold timer counts down only once the ring is nearly closed.
					if(scale.x < 2.10f)
					{
						if(stormStartClosingTimer <= 0)
						{
							stormClosing = false;
						} else
						{
							stormStartClosingTimer -= Time.deltaTime;
						}
					}
				} else
				{
					if(scale.x > 5.90f)
					{
						EndStorm();
					}
				}
			}
			else
			{
				// Between storms the ring sinks toward a point 5 units below the boss at 5 units
				// per second.
				stormRing.transform.position = Vector3.MoveTowards(stormRing.transform.position, boss.transform.position - new Vector3(0, 5, 0), 5 * Time.deltaTime);
			}
		}

		if(explosionTimer <= 0)
		{
			CreateExplosion();
			explosionTimer = Utils.Random(1, 4);
		}
		else
		{
			explosionTimer -= Time.deltaTime;
		}
        foreach (Explosion item in explosions)
        {
			if (item.active)
			{
				item.timer -= Time.deltaTime;

				// With the starting timer of 4, damage lands 2 seconds after the warning effect
				// and the end effect plays 2 seconds after that.
				if (item.timer < 2 && !item.addedDamage)
				{
					item.addedDamage = true;
					DamageHandler.Damage d = new DamageHandler.Damage() { damage = Utils.Random(20, 40), damageType = DamageHandler.DamageType.trueDamage, damageFlags = new DamageHandler.DamageFlags() { npcsToIgnoreInAoe = new List<int>() { DataLists.Npcs._908 } } };
					// Only d2 reaches the ground damage call, with NPC type 9074 in its ignore
					// list.
					DamageHandler.Damage d2 = d; d2.damageFlags = new DamageHandler.DamageFlags() { npcsToIgnoreInAoe = new List<int>() { 9074 } };
					DamageHandler.instance.AddGroundDamage(d2, 2.5f, item.pos, 2, 0, 0);
				}

				if (item.timer <= 0)
				{
					item.active = false;
					AudioHandler.instance.PlaySound(907, item.pos);
					GFXHandler.instance.PlayEffect(167, item.pos);
				}
			}
        }
	}
}
