	/*
	 * Runs a dungeon's lever puzzle, mace trap and crystal encounter from Unity callbacks. Start
	 * finds child interactables and anchors by name, hooks lever, chest and grimoire handlers, and
	 * polls the boss room every 0.25 s; Update drives the encounter, the trap and the rays each
	 * frame. Levers move two rays between six anchors, and two seconds after the last pull,
	 * matching rays open one of two doors. Taking the grimoire sets a variable that lets the boss
	 * room start when the player enters it during quest 14 phase 2. The crystals there shoot,
	 * trade shields and are joined by spawned mobs, and PortalDeath advances the quest once none
	 * is alive.
	 */
	using System.Collections.Generic;
	using FenreTo;
	using UnityEngine;
	using UnityEngine.AI;
	using UnityEngine.Rendering.PostProcessing;
	public class RuinsOfEtherlightDungeon : MonoBehaviour
	{ public static RuinsOfEtherlightDungeon instance;

			/// <summary>
			/// CheckBossRoom enables this collider just long enough to read its world bounds, then
			/// disables it again.
			/// </summary>
			public BoxCollider bossroomBounds;
		public bool bossActive;
		/// <summary>
		/// One crystal NPC of type 89 and one shield are created at each of these anchors when the
		/// room activates.
		/// </summary>
		public List<Transform> crystalPositions = new List<Transform>();
		/// <summary>
		/// Filled by ActivateBossRoom; UpdateBossRoom fires from these and PortalDeath counts the
		/// living ones.
		/// </summary>
		public List<NPC> crystals = new List<NPC>();
		/// <summary>
		/// Rebuilt on every shield swap: all living crystals except one picked at random.
		/// </summary>
		public List<NPC> shieldedCrystals = new List<NPC>();
		public GameObject prefab_shield;
		/// <summary>
		/// Shields currently guarding crystals; on a swap they move to destroyingShields to shrink
		/// and fade out.
		/// </summary>
		public List<GameObject> shields = new List<GameObject>();

		public GameObject maces;
		/// <summary>
		/// Runs from 0 to 10 seconds and then wraps; UpdateMaceTrap picks its phase from this
		/// value.
		/// </summary>
		public float startMacesTimer;

		void Awake() {
			instance = this;
		}

		public Transform spawnMobPosition;
		/// <summary>
		/// Counts down to the next mob spawn; forced to zero whenever no spawned mob is tracked.
		/// </summary>
		public float spawnMobTimer;
		// spawnar bichos dentro da sala quando ativo

		public float changeShieldedCrystalTimer;
		/// <summary>
		/// Mobs spawned during the fight; DeactivateBossRoom kills them all and clears the list.
		/// </summary>
		public List<NPC> spawnedNpcs = new List<NPC>();

		public Interactable treasureChest;
		public Transform door1Blocker;
		public Transform door1;
		public Transform door1Up, door1Down;
		/// <summary>
		/// Target state for the door's movement each frame; only RayPositionEffect changes it.
		/// </summary>
		public bool door1Open;
		public Transform door2Blocker;
		public Transform door2;
		public Transform door2Up, door2Down;
		public bool door2Open;


		public Transform ray1, ray2;
		public List<Transform> rayPositions = new List<Transform>();
		/// <summary>
		/// Indices into rayPositions (0..5). Starting at 5 and 4 means the rays differ, so no door
		/// opens until the levers align them.
		/// </summary>
		public int ray1Position, ray2Position;
		/// <summary>
		/// Restarted at 2 by every lever; when it drops to zero the doors are re-evaluated once.
		/// </summary>
		public float rayPositionEffectDelayTimer;

		void Start() {
			// Checks immediately, then four times a second instead of every frame.
			InvokeRepeating("CheckBossRoom", 0f, 0.25f);

			grimoire = transform.Find("Grimoire").GetComponentInChildren<Interactable>();
			grimoire.OnInteract += TakeGrimoire;

			treasureChest = transform.Find("TreasureChest").GetComponentInChildren<Interactable>();
			treasureChest.OnInteract += LootTreasureChest;

			leverRay1 = transform.Find("LeverRay1").GetComponent<Interactable>();
			leverRay1.OnInteract += ChangeRay1;
			leverRay2 = transform.Find("LeverRay2").GetComponent<Interactable>();
			leverRay2.OnInteract += ChangeRay2;
			Interactable leverOtherSide = transform.Find("LeverOtherSide").GetComponent<Interactable>();
			leverOtherSide.OnInteract += LeverOtherSide;

			// Added in index order, so ray position n aims at anchor RayPos n.
			rayPositions.Add(transform.Find("RayPos0"));
			rayPositions.Add(transform.Find("RayPos1"));
			rayPositions.Add(transform.Find("RayPos2"));
			rayPositions.Add(transform.Find("RayPos3"));
			rayPositions.Add(transform.Find("RayPos4"));
			rayPositions.Add(transform.Find("RayPos5"));
			ray1 = transform.Find("Ray1");
			ray2 = transform.Find("Ray2");
			door1 = transform.Find("Door1");
			door1Blocker = transform.Find("Door1Blocker");
			door1Up = transform.Find("Door1Up");
			door1Down = transform.Find("Door1Down");
			door2 = transform.Find("Door2");
			door2Blocker = transform.Find("Door2Blocker");
			door2Up = transform.Find("Door2Up");
			door2Down = transform.Find("Door2Down");
			ray1Position = 5;
			ray2Position = 4;
		}

		Interactable leverRay1, leverRay2, grimoire;
		public Transform laser;
		/// <summary>
		/// Puts both rays on anchor 0, which two seconds later is the matching pair that opens door
		/// 1.
		/// </summary>
		void LeverOtherSide(Interactable i) {
			ray1Position = 0; ray2Position = 0;
			rayPositionEffectDelayTimer = 2f;
		}

		void LootTreasureChest(Interactable i) {
			// The variable makes the chest a one-time find: the first use sets it to 1 and every
			// later use reports empty.
			if(Variables.instance.GetVarIntValue("EtherlightDungeonChest") == 0) {
				Variables.instance.SetVarInt("EtherlightDungeonChest", 1);
				UI_Chatbox.instance.AddChatMessage("u find something cool", UI_Chatbox.MessageType.gameplay);
			} else {
				UI_Chatbox.instance.AddChatMessage("It's empty.", UI_Chatbox.MessageType.gameplay);
			}
		}

		/// <summary>
		/// Steps ray 1 forward, wrapping 5 to 0. From the start (5 and 4), four pulls here give
		/// 0,1,2,3 and one pull of lever 2 gives 3, so both rest on 3 and door 2 opens.
		/// </summary>
		void ChangeRay1(Interactable i) {
			Debug.Log("ray1");
			ray1Position += 1;
			if(ray1Position > rayPositions.Count-1) {
				ray1Position = 0;
			}
			rayPositionEffectDelayTimer = 2f;
		}
		/// <summary>
		/// Steps ray 2 backward, wrapping 0 to 5; each pull restarts the delay, so only the final
		/// pull's positions count.
		/// </summary>
		void ChangeRay2(Interactable i) {
			Debug.Log("ray2");
			ray2Position -= 1;
			if(ray2Position < 0) {
				ray2Position = rayPositions.Count-1;
			}
			rayPositionEffectDelayTimer = 2f;
		}

		/// <summary>
		/// Rays turn gradually toward their anchors, and doors slide at 5 units per second toward
		/// their Down anchor when open or their Up anchor when closed.
		/// </summary>
		void UpdateRays() {
			RotateRay(ray1, ray1Position);
			RotateRay(ray2, ray2Position);
			if(rayPositionEffectDelayTimer > 0) {
				rayPositionEffectDelayTimer -= Time.deltaTime;
				if(rayPositionEffectDelayTimer <= 0) {
					RayPositionEffect();
				}
			}
			if(door1Open) {
				door1.position = Vector3.MoveTowards(door1.position, door1Down.position, 5 * Time.deltaTime);
			} else {
				door1.position = Vector3.MoveTowards(door1.position, door1Up.position, 5 * Time.deltaTime);
			}
			if(door2Open) {
				door2.position = Vector3.MoveTowards(door2.position, door2Down.position, 5 * Time.deltaTime);
			} else {
				door2.position = Vector3.MoveTowards(door2.position, door2Up.position, 5 * Time.deltaTime);
			}
		}

		/// <summary>
		/// Both doors are closed and their blockers enabled first, so any mismatch re-closes a door
		/// that was open; only a match on 0 or on 3 reopens one.
		/// </summary>
		void RayPositionEffect() {
			door1Open = false;
			door1Blocker.gameObject.SetActive(true);
			door2Open = false;
			door2Blocker.gameObject.SetActive(true);
			if(ray1Position == ray2Position) {
				if(ray1Position == 0) {
					door1Open = true;
					door1Blocker.gameObject.SetActive(false);
				}
				if(ray1Position == 3) {
					door2Open = true;
					door2Blocker.gameObject.SetActive(false);
				}
			}
			// Runs after the blockers are toggled, so the grid rebuilds its map with the new
			// blocker state.
			FenreTo.RayCasterGrid.instance.ForceUpdateMap();
		}

		/// <summary>
		/// LookAt snaps the ray to find the target rotation, then the ray is put back a step of at
		/// most 50 degrees per second from where it was.
		/// </summary>
		void RotateRay(Transform t, int posIndex) {
			Transform rp = rayPositions[posIndex];
			Quaternion from = t.rotation;
			t.LookAt(rp);
			Quaternion to = t.rotation;
			t.rotation = Quaternion.RotateTowards(from, to, 50 * Time.deltaTime);
		}

		/// <summary>
		/// The grimoire is not removed. Interacting plays the laser, sets the variable
		/// CheckBossRoom waits for, and knocks the player back from the grimoire's position with 2
		/// damage.
		/// </summary>
		void TakeGrimoire(Interactable i) {
			laser.GetComponentInChildren<LaserLine>().Play();
			GameObject grimoireObject = grimoire.gameObject;
			Variables.instance.SetVarInt("DungeonOfEtherlightActivated", 1);
			UI_Chatbox.instance.AddChatMessage("magical thingy prevents you from doing that", UI_Chatbox.MessageType.gameplay);
			Player.instance.TakeDamage(new DamageHandler.Damage() {
						damage = 2,
							damageEffects = new List<DamageHandler.DamageEffect>() { new DamageHandler.DamageEffect() {
									effectType = DamageHandler.DamageEffectType.knockback,
									time = 1,
									amount = 2,
									damageDealerPosition = grimoireObject.transform.position
								}
							},
							attackerAccuracy = 100,
							});

		}

		/// <summary>
		/// Only the spawned mobs are killed, each with effect 41 just above its feet; with
		/// bossActive false, UpdateBossRoom then fades the shields out.
		/// </summary>
		void DeactivateBossRoom() {
			bossActive = false;
			foreach(NPC n in spawnedNpcs) {
				if(n != null) {
					GFXHandler.instance.PlayEffect(41, n.transform.position + new Vector3(0, 0.1f, 0));
					NPCHandler.instance.KillNpc(n.uniqueId);
				}
			}
			spawnedNpcs.Clear();
		}

		/// <summary>
		/// Does nothing unless quest 14 is in phase 2, so CheckBossRoom keeps retrying on every
		/// poll while the player stays inside. Old crystals are removed and fresh ones spawn immune
		/// to damage.
		/// </summary>
		void ActivateBossRoom() {
			if(QuestHandler.instance.getQuestPhase(14) == 2) {
				foreach(NPC n in crystals) {
					if(n != null) {
						NPCHandler.instance.RemoveNpc(n.uniqueId);
					}
				}
				crystals.Clear();
				foreach(Transform t in crystalPositions) {
					NPC n = NPCHandler.instance.SpawnNpc(89, t.position);
					n.immuneToDamage = true;
					crystals.Add(n);
					shields.Add(Instantiate(prefab_shield, t.position, Quaternion.identity));
				}
				spawnMobTimer = 3;
				changeShieldedCrystalTimer = 6;
				bossActive = true;
				// Existing shield objects are destroyed and a new shield is placed at each crystal
				// position.
				foreach(GameObject g in shields) {
					if(g != null) {
						Destroy(g);
					}
				}
				foreach(Transform t in crystalPositions) {
					shields.Add(Instantiate(prefab_shield, t.position, Quaternion.identity));
				}
			}
		}

		/// <summary>
		/// Entering the bounds starts the room only if it is idle and the grimoire variable is 1;
		/// leaving while active shuts it down.
		/// </summary>
		void CheckBossRoom() {
			if(Player.instance == null) { return; }
				bossroomBounds.enabled = true;
			Bounds bounds = bossroomBounds.bounds;
			bool playerInside = bounds.Contains(Player.instance.transform.position);
			bool shouldActivate = playerInside;
			if(shouldActivate == true) {
				if(bossActive == false) {
					if(Variables.instance.GetVarIntValue("DungeonOfEtherlightActivated") == 1) {
						ActivateBossRoom();
					}
				}
			} else {
				if(bossActive == true) {
					DeactivateBossRoom();
				}
			}
			bossroomBounds.enabled = false;
		}

		/// <summary>
		/// Runs the encounter first, then the mace trap, then the rays and doors, once per frame.
		/// </summary>
		void Update() {
			UpdateBossRoom();
			UpdateMaceTrap();
			UpdateRays();
		}
		/// <summary>
		/// Units per second at which the maces travel toward x = 1318.
		/// </summary>
		public float macesSpeed = 3;

		public GameObject macesDragPosition;
		public float maceDamageCooldown;
		public bool maceTrapDraggingPlayer;
		/// <summary>
		/// Each frame follows exactly one branch. From 0 to 5 s the maces advance and can grab the
		/// player; after 5 s a grabbed player is thrown out; from 8 to 10 s the maces are hidden;
		/// past 10 s they reset to their start and reappear.
		/// </summary>
		void UpdateMaceTrap() {
			startMacesTimer += 1 * Time.deltaTime;
			if(startMacesTimer > 10) {
				startMacesTimer = 0;
				maces.transform.position = new Vector3(1364.5f, 10, 1135.83f);
				maces.SetActive(true);
				maces.GetComponent<Animator>().enabled = true;
				return;
			}
			if(startMacesTimer > 8) {
				maces.GetComponent<Animator>().enabled = false;
				maces.SetActive(false);
				return;
			}
			// The release puts the player at a fixed spot, deals 1 damage with knockback and
			// removes buff 2.
			if(startMacesTimer > 5 && maceTrapDraggingPlayer == true) {
				Player.instance.transform.position = new Vector3(1334, 10, 1137.9f);
				Player.instance.TakeDamage(new DamageHandler.Damage() {
					damage = 1,
					attackerAccuracy = 100,
					damageType = DamageHandler.DamageType.physical,
					damageEffects = new List<DamageHandler.DamageEffect> { new DamageHandler.DamageEffect() {effectType = DamageHandler.DamageEffectType.knockback, amount = 2, time = 1, damageDealerPosition = macesDragPosition.transform.position } }
				});
				Player.instance.buffs.RemoveBuffs(2);
				maceTrapDraggingPlayer = false;
				return;
			}
			maces.transform.position = Vector3.MoveTowards(maces.transform.position, new Vector3(1318, 10, 1135.83f), macesSpeed * Time.deltaTime);
			// A grab needs the player within 2 units of the drag point while the maces are still
			// past x = 1334.
			if(Vector3.Distance(macesDragPosition.transform.position, Player.instance.transform.position) < 2 && maces.transform.position.x > 1334) { // player foi pego pelas maces
				if(maceTrapDraggingPlayer == false) {
					maceTrapDraggingPlayer = true;
					Player.instance.pfinder.Stop();
				}
				maceDamageCooldown -= 1 * Time.deltaTime;
				if(maceDamageCooldown <= 0) {
					maceDamageCooldown = 1;
					// The hit applies buff 2, and players who already have it are skipped, so the
					// next hit waits until that buff ends.
					if(Player.instance.buffs.HasBuff(2) == false) {
						Player.instance.TakeDamage(new DamageHandler.Damage() {
									damage = 1,
										damageType = DamageHandler.DamageType.physical,
										attackerAccuracy = 100,
										damageEffects = new List<DamageHandler.DamageEffect>() { new DamageHandler.DamageEffect() { effectType = DamageHandler.DamageEffectType.buff, id = 2 }
									}
								});

					}
				} // cada 1 sec da 1 dmg e da um frost no player pra deixar mais lento
				// The player is pinned to the drag point on every frame while caught.
				Player.instance.transform.position = macesDragPosition.transform.position;
			}
		}

		/// <summary>
		/// Quest 14 moves to phase 3 and cinematic 13 starts once no crystal is alive, and only
		/// while the quest is still in phase 2.
		/// </summary>
		public void PortalDeath(NPC n) {
			// (89): unerium_spitfire_portal,
			if(n.npcTypeId == 89) {
				// check how many have died
				int portalsAlive = 0;
				foreach(NPC p in crystals) {
					if(p != null && p.dead == false) {
						portalsAlive += 1;
					}
				}
				if(portalsAlive == 0 && QuestHandler.instance.getQuestPhase(14) == 2) {
					QuestHandler.instance.UpdateQuest(14, 3);
					CinematicMaster3000.instance.StartCinematic(13);
				}
			}
		}

		private float shootCrystalProjectileTimer;
		/// <summary>
		/// Three timers run while the fight is active; the shield visuals below update on every
		/// frame regardless.
		/// </summary>
		void UpdateBossRoom() {
			if(bossActive == true) {
				shootCrystalProjectileTimer -= 1 * Time.deltaTime;
				if(shootCrystalProjectileTimer <= 0) {
					// Every 2 seconds, each living crystal without a shield fires projectile 25 at
					// a fixed point.
					shootCrystalProjectileTimer = 2;
					foreach(NPC n in crystals) {
						if(n.immuneToDamage == false) { // so shoot the ones without shield
							if(n.dead == false) {
								ProjectileHandler.instance.CreateSimpleProjectile(25, n.transform.position, new Vector3(1389.000f, 11.746f, 1109.989f), 78, 0, 5);
							}
						}
					}
				}
				changeShieldedCrystalTimer -= 1 * Time.deltaTime;
				if(changeShieldedCrystalTimer <= 0) {
					// With int arguments the next swap comes after a whole 5 to 14 seconds.
					changeShieldedCrystalTimer = Random.Range(5, 15);
					shieldedCrystals.Clear();
					// Every crystal loses immunity, then all but one random living crystal get it
					// back. With four alive, three are shielded and one is exposed; dead crystals
					// stay unshielded.
					foreach(NPC n in crystals) {
						if(n != null) {
							n.immuneToDamage = false;
							if(n.dead == false) {
								shieldedCrystals.Add(n);
							}
						}
					}
					if(shieldedCrystals.Count > 0) {
						shieldedCrystals.RemoveAt(Random.Range(0, shieldedCrystals.Count));
					}
					foreach(GameObject g in shields) {
						destroyingShields.Add(g);
					}
					shields.Clear();
					foreach(NPC n in shieldedCrystals) {
						n.immuneToDamage = true;
						shields.Add(Instantiate(prefab_shield, n.transform.position, Quaternion.identity));
					}
				}
				spawnMobTimer -= 1 * Time.deltaTime;
				// An empty list forces an immediate spawn, so the first mob appears as soon as the
				// fight starts.
				if(spawnedNpcs.Count == 0) { spawnMobTimer = 0; }
				if(spawnMobTimer <= 0) {
					spawnMobTimer = Random.Range(2.5f, 5);
					// At most one mob spawns per tick, and only while fewer than five are tracked.
					if(spawnedNpcs.Count < 5) {
						bool hasDamagedPortal = false;
						foreach(NPC c in instance.crystals) {
							if(c != null && c.currentHealth < c.stats.GetStatValue(StatsHandler.StatType.health)) { hasDamagedPortal = true; }
						}
						NPC n = null;
						// Random.Range(0, 101) yields 0..100, so each roll passes 25 or 50 of 101
						// values. Phaselings only appear once some crystal is below its health
						// stat.
						if(hasDamagedPortal && Random.Range(0, 101) > 75) {
							n = NPCHandler.instance.SpawnNpc(91, spawnMobPosition.position); //phaseling
						} else if(Random.Range(0, 101) > 50) {
							n = NPCHandler.instance.SpawnNpc(90, spawnMobPosition.position); //unreal mage
							n.buffs.AddBuff(12, 10);
						} else {
							n = NPCHandler.instance.SpawnNpc(92, spawnMobPosition.position); // portal imp
						}
						GFXHandler.instance.PlayFollowingEffect(24, n.transform);
						spawnedNpcs.Add(n);

					}
					// Dead or destroyed mobs are pruned so they stop counting toward the cap.
					for(int i = 0; i < spawnedNpcs.Count; i++) {
						NPC n = spawnedNpcs[i];
						if(n == null || n.dead == true) {
							spawnedNpcs.Remove(n);
						}
					}
				}
			}


			// Lerp with deltaTime eases intensity exponentially. When the fight is off, shields
			// dim and close, and are destroyed once their progress reaches -2; while it is on,
			// their lights approach 5.
			if(shields.Count > 0) {
				if(bossActive == false) {
					foreach(GameObject g in shields) {
						if(g != null) {
							Light l = g.GetComponentInChildren<Light>();
							l.intensity = Mathf.Lerp(l.intensity, 0, 1 * Time.deltaTime);
							ForceFieldController af = g.GetComponent<ForceFieldController>();
							af.openAutoAnimation = false;
							af.openCloseProgress -= 0.5f * Time.deltaTime;
							if(af.openCloseProgress <= -2) {
								Destroy(g);
							}
						}
					}
				} else {
					foreach(GameObject g in shields) {
						if(g != null) {
							Light l = g.GetComponentInChildren<Light>();
							l.intensity = Mathf.Lerp(l.intensity, 5, 1 * Time.deltaTime);
						}
					}
				}
			}
			// Retired shields shrink at 0.1 per second toward 0.01 scale while fading and closing;
			// destroyed entries compare as null and are skipped.
			foreach(GameObject g in destroyingShields) {
				if(g != null) {
					g.transform.localScale = Vector3.MoveTowards(g.transform.localScale, new Vector3(0.01f, 0.01f, 0.01f), 0.1f * Time.deltaTime);
					Light l = g.GetComponentInChildren<Light>();
					l.intensity = Mathf.Lerp(l.intensity, 0, 1 * Time.deltaTime);
					ForceFieldController af = g.GetComponent<ForceFieldController>();
					af.openAutoAnimation = false;
					af.openCloseProgress -= 0.5f * Time.deltaTime;
					if(af.openCloseProgress <= -2) {
						Destroy(g);
					}
				}
			}
		}

		/// <summary>
		/// Shields swapped out of shields, retired over several frames by UpdateBossRoom.
		/// </summary>
		public List<GameObject> destroyingShields = new List<GameObject>();
	}
