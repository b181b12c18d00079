/*
 * Polls once a second for the NPC of type 489 and runs a one-time phase change when it falls below
 * half health. During that change the boss is made immune and held in an animation while a
 * countdown runs over the following ticks. Two adds then spawn near it, and the boss is buffed,
 * healed and released. Losing the boss, or a fresh activation, removes any adds still listed.
 */
using System.Collections.Generic;
using UnityEngine;

public class DrawynSpearBossHandler : MonoBehaviour
{
    public bool active = false;
    public List<NPC> spawnedNpcs = new List<NPC>();
    public NPC boss;
    public Transform[] addSpawnLocations;
    public bool spawnedAdds = false;

    public float changePhaseTimer = 0f;


    private float spawnTimer = 0f;

    private void Start()
    {
        InvokeRepeating("Tick1000", 1f, 1f);
    }

    private void Tick1000()
    {
        // Looked up every tick; while the boss is missing, Deactivate runs on each tick.
        boss = NPCHandler.instance.GetNpcByTypeId(489);
        if (boss != null)
        {
            if (!active)
                Activate();
        }

        else
        {
            Deactivate();
        }

        if (active)
        {

            // Check for add spawn
            if (!spawnedAdds && Utils.GetHealthPercent(boss) < 0.5f)
            {
                spawnedAdds = true;

				boss.immuneToDamage = true;
				boss.customBehaviour = true;

				GFXHandler.instance.PlayEffect(117, boss.transform.position);
                AudioHandler.instance.PlaySound(1031, boss.transform.position);

                // Counted in one-second ticks: it is set to 4, the block below lowers it to 3 in
                // this same tick, and the adds spawn on the third tick after this one, when it
                // reaches 0.
                changePhaseTimer = 4f;
                UI_NPCChatBubbles.instance.AddChatBubble("Seems I'm being too lenient on you...!", boss.transform);

                boss.animations.PlayAnimation(1024);
                // With disableAnimations set, the phase animation is held; the countdown briefly
                // lifts the lock to play animation 491, then locks it again.
                boss.animations.disableAnimations = true;
            }

            if (changePhaseTimer > 0f)
            {
                changePhaseTimer -= 1f;
                if (changePhaseTimer < 1f)
                {
                    boss.animations.disableAnimations = false;
                    boss.animations.PlayAnimation(491);
                    boss.animations.disableAnimations = true;
                }

                if (changePhaseTimer <= 0f)
                {

                    List<int> npcTypeIds = new List<int>();
                    npcTypeIds.Add(1285);
                    npcTypeIds.Add(1286);

                    foreach (int type in npcTypeIds)
                    {
                        // Each add spawns at the grid node nearest a random point around the boss.
                        Vector3 spawnPos = FenreTo.RayCasterGrid.instance.FindNearestNodePosition(Utils.RandomPosition(boss.transform.position, 4f));
                        GFXHandler.instance.PlayEffect(77, spawnPos);
                        spawnedNpcs.Add(NPCHandler.instance.SpawnNpc(type, spawnPos));
                    }

                    // Sets the aggro range of every add in the list.
                    foreach(NPC adds in spawnedNpcs)
                    {
                        adds.aggroDistance = 30;
                    }

                    AudioHandler.instance.PlaySound(683, boss.transform.position);

                    boss.buffs.AddBuff(32, 20f, 20f);
                    boss.AddHealth(50f);

                    GFXHandler.instance.PlayEffect(61, boss.transform.position);
                    AudioHandler.instance.PlaySound(52, boss.transform.position);

					// Restores normal animation, damage taking and behaviour once the adds are
					// out.
					boss.animations.disableAnimations = false;
					boss.immuneToDamage = false;
					boss.customBehaviour = false;
				}


			}
        }
    }

    private void Activate()
    {
        active = true;

        spawnTimer = 0f;
        spawnedAdds = false;

        // Cleanup adds spawned by previous event/wave
        foreach (NPC add in spawnedNpcs)
        {
            if (add != null)
                NPCHandler.instance.RemoveNpc(add.uniqueId);
        }
        spawnedNpcs.Clear();

    }

    private void Deactivate()
    {
        active = false;

        // Each listed add gets an effect and is removed; null entries are skipped.
        foreach (NPC npc in spawnedNpcs)
        {
            if(npc != null)
            {
                GFXHandler.instance.PlayEffect(41, npc.transform.position);
                NPCHandler.instance.RemoveNpc(npc.uniqueId);
            }
        }

        spawnedNpcs.Clear();

    }

    private void Update()
    {
        
    }
}
