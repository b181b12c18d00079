/*
 * Runs a timed survival event around the NPC of type 100 while quest 15 is at phase 2. Every two
 * seconds, if the player is within 40 units, it applies buff 43, turns on the environment area and
 * the spell screen effect, spawns growing waves of NPCs at random spawn points and counts
 * gabriusSpellTimer up. Past 40 ticks it advances the quest. Whenever the player is out of range
 * or the phase differs, it kills the spawned NPCs and resets the state.
 */
using System.Collections.Generic;
using UnityEngine;

public class RuinsOfEtherlightBallFightThing : MonoBehaviour
{
	public static RuinsOfEtherlightBallFightThing instance;
	public List<GameObject> npcSpawnPositions = new List<GameObject>();
	public GameObject environmentArea;
	public List<NPC> spawnedNpcs = new List<NPC>();
	public int gabriusSpellTimer;
	public GameObject specialGFX;
	public bool tankSpawned;

	private void Awake()
	{
		instance = this;
		// The area starts hidden and is shown only while the event runs.
		environmentArea.SetActive(false);
	}

	public void Start()
	{
		InvokeRepeating("Tick", 3f, 2f);
	}

	private void Tick()
	{
		// If close enough
		int q15phase = QuestHandler.instance.getQuestPhase(15);
		NPC gabrius = NPCHandler.instance.GetNpcByTypeId(100);
		// Without that NPC loaded, neither branch runs, so nothing is reset either.
		if (gabrius != null)
		{
			if (q15phase == 2 && Vector3.Distance(Player.instance.transform.position, gabrius.transform.position) < 40f)
			{
				if (!Player.instance.buffs.HasBuff(43))
				{
					Player.instance.buffs.AddBuff(43, 120f);
				}
				environmentArea.SetActive(true);
				EnvironmentAreaHandler.instance.SpeedUpTransition();

				// Activate the world shader => fog + slight sepia filter
				if (!UI_GabriusSpell.instance.active)
				{
					UI_GabriusSpell.instance.Activate();
				}

				// Gabrius spell casting
				gabrius.animations.PlayAnimation(507);
				GFXHandler.instance.PlayEffect(46, gabrius.transform.position);
				GFXHandler.instance.PlayEffect(131, gabrius.transform.position);
				AudioHandler.instance.PlaySound(786, gabrius.transform.position); // Ice cast

				// Give player items + talk
				if (gabriusSpellTimer == 5 && !Player.instance.equipment.HasItemEquipped(752))
					UI_NPCChatBubbles.instance.AddChatBubble("I've given you a staff and orbs - use them!", gabrius.transform, true);

				// GFX + SFX - Special
				if (gabriusSpellTimer == 20)
				{
					specialGFX = GFXHandler.instance.PlayEffect(48, gabrius.transform.position + new Vector3(0, 4, 0), 9999);
					AudioHandler.instance.PlaySound(788, gabrius.transform.position); // Teleport OUT
				}

				// Spawn between 1-4
				int count = 1;
				if (gabriusSpellTimer > 30)
					count = 4;
				else if (gabriusSpellTimer > 20)
					count = 3;
				else if (gabriusSpellTimer > 15)
					count = 2;

				if (Variables.instance.GetVarIntValue("Q15ScryingEventFailCounter") >= 4)
				{
					count = Mathf.Clamp(count, 1, 2);
				}
				else if (Variables.instance.GetVarIntValue("Q15ScryingEventFailCounter") >= 2)
				{
					count = Mathf.Clamp(count, 1, 3);
				}

				for (int i = 0; i < count; i++)
				{
					// Random checker
					if (Random.Range(0, 101) > 50)
					{
						Vector3 npcSpawnPos = npcSpawnPositions[Random.Range(0, npcSpawnPositions.Count)].transform.position;

						npcSpawnPos = FenreTo.RayCasterGrid.instance.FindNearestNode(npcSpawnPos).Value;

						// The NPC type depends on the timer: only 101 below 20, a mix of 101 and
						// 726 from 20 to 29, and from 30 on the same mix plus at most one 725 per
						// run, guarded by tankSpawned.
						if (gabriusSpellTimer < 20)
						{
							// Ships
							spawnedNpcs.Add(NPCHandler.instance.SpawnNpc(101, npcSpawnPos));
						}
						else if (gabriusSpellTimer < 30)
						{
							// Ships + Sparks
							if (Utils.Random(0, 101) > 50)
							{
								spawnedNpcs.Add(NPCHandler.instance.SpawnNpc(101, npcSpawnPos));
							}
							else
							{
								spawnedNpcs.Add(NPCHandler.instance.SpawnNpc(726, npcSpawnPos));
							}
						}
						else
						{
							if (Utils.Random(0, 101) > 50 || tankSpawned)
							{
								// Ships + Sparks
								if (Utils.Random(0, 101) > 50)
								{
									spawnedNpcs.Add(NPCHandler.instance.SpawnNpc(101, npcSpawnPos));
								}
								else
								{
									spawnedNpcs.Add(NPCHandler.instance.SpawnNpc(726, npcSpawnPos));
								}
							}
							else
							{
								tankSpawned = true;
								// Tank - only one allowed to spawn
								spawnedNpcs.Add(NPCHandler.instance.SpawnNpc(725, npcSpawnPos));
							}
						}

						// Projectile in
						ProjectileHandler.instance.CreateSimpleProjectile(24, gabrius.transform.position + new Vector3(0, 3, 0), npcSpawnPos + new Vector3(0, 1.5f, 0), 77, 791, 20);
					}
				}

				// Timer
				gabriusSpellTimer += 1;

				// The 41st active tick, about 80 seconds after the first, ends the event. After
				// the quest update, once the phase is no longer 2, the next tick takes the reset
				// branch.
				if (gabriusSpellTimer > 40)
				{
					tankSpawned = false;
					Player.instance.buffs.RemoveBuffs(43);

					// SFX + GFX + HIDE
					AudioHandler.instance.Play2DSound(790); // Ball hit
					AudioHandler.instance.Play2DSound(793); // Ball hit buzzing
					GFXHandler.instance.PlayEffect(132, gabrius.transform.position + new Vector3(0, 1f, 0));

					// Gabrius animation
					QuestHandler.instance.UpdateQuest(15, 3);
					NPC npcData = NPCHandler.instance.GetNpcByTypeId(100);
					if (npcData != null)
					{
						npcData.animations.PlayAnimation(67);
					}
				}
			}
			else
			{
				// Runs on every tick while the player is away or the phase is not 2, so these
				// calls repeat while the event is idle.
				Player.instance.buffs.RemoveBuffs(43);
				gabriusSpellTimer = 0;
				tankSpawned = false;
				foreach (NPC npc in spawnedNpcs)
				{
					if (npc != null)
					{
						npc.Death(null);
					}
				}
				environmentArea.SetActive(false);

				// Deactivate the world shader
				UI_GabriusSpell.instance.Deactivate();

				spawnedNpcs.Clear();
				if (specialGFX != null)
				{
					Destroy(specialGFX);
				}
			}
		}
	}

	private void Update()
	{

	}
}
