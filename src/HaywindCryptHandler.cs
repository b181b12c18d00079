using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Crypt boss with type id 598: below 40% health it summons three NPCs of type 599 once per
/// activation, and they are cleared when the boss appears or is gone.
/// </summary>
public class HaywindCryptHandler : MonoBehaviour
{
    public bool active;
    public List<NPC> spawnedNpcs = new List<NPC>();
    public NPC boss;

    public Collider spawnBounds;

    public bool spawnedHealers;
    public float changePhaseTimer;
    private float spawnTimer;
    private void Start() {
        InvokeRepeating("Tick1000", 1f, 1f);
    }
    private void Tick1000() {

        boss = NPCHandler.instance.GetNpcByTypeId(598);

        if (boss != null) {
            if (!active) {
                Activate();
            }
        }
        else {
            Deactivate();
        }

        if (active) {

            if (!spawnedHealers && Utils.GetHealthPercent(boss) < 0.4f) {
                spawnedHealers = true;

                boss.immuneToDamage = true;
                boss.customBehaviour = true;

                GFXHandler.instance.PlayEffect(117, boss.transform.position);

                changePhaseTimer = 4f;

                // Switches the boss AI to behaviour 55 for this phase, and nothing shown here
                // switches it back.
                NPCAI.instance.ChangeNpcAiBehavior(boss, 55);

                boss.animations.PlayAnimation(847);
                boss.animations.disableAnimations = true;
            }

            if (changePhaseTimer > 0f) {
                // Counts one per tick, so the summon comes about four seconds after the trigger.
                changePhaseTimer -= 1;

                if (changePhaseTimer < 1f) {
                    boss.animations.disableAnimations = false;
                    boss.animations.PlayAnimation(491);
                    boss.animations.disableAnimations = true;
                }
                if (changePhaseTimer <= 0f) {
                    for (int i = 0; i < 3; i++) {
                        // Each helper lands at a random point within 7 units of the boss, snapped
                        // to a pathfinding node, with a projectile showing it arriving.
                        var location = FenreTo.RayCasterGrid.instance.FindNearestNodePosition(Utils.RandomPosition(boss.transform.position, 7));
                        GFXHandler.instance.PlayEffect(77, location);
                        ProjectileHandler.instance.CreateSimpleProjectile(24, boss.transform.position + new Vector3(0, 1, 0), location, 0, 791, 15);
                        spawnedNpcs.Add(NPCHandler.instance.SpawnNpc(599, location));
                    }
                    AudioHandler.instance.PlaySound(683, boss.transform.position); // yell
                    boss.buffs.AddBuff(16, 20, 20);
                    boss.AddHealth(50);
                    GFXHandler.instance.PlayEffect(61, boss.transform.position);
                    AudioHandler.instance.PlaySound(52, boss.transform.position);
                    boss.animations.disableAnimations = false;
                    boss.immuneToDamage = false;
                    boss.customBehaviour = false;
                }
            }
        }
    }

    private void Activate() {
        active = true;
        spawnTimer = 0;
        spawnedHealers = false;

        foreach (var npc in spawnedNpcs) {
            if (npc != null)
                NPCHandler.instance.RemoveNpc(npc.uniqueId);
        }
        spawnedNpcs.Clear();
    }

    private void Deactivate() {
        active = false;
        foreach (var npc in spawnedNpcs) {
            if (npc != null) {
                GFXHandler.instance.PlayEffect(41, npc.transform.position);
                NPCHandler.instance.RemoveNpc(npc.uniqueId);
            }
        }
        spawnedNpcs.Clear();
    }

    void Update() {
    }
}
