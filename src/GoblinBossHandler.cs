using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Drives the boss with type id 624 from a once-per-second tick: one summon phase below 40% health,
/// and all summoned adds are cleared when the boss appears or disappears.
/// </summary>
public class GoblinBossHandler : MonoBehaviour
{
    public bool active;
    public List<NPC> spawnedNpcs = new List<NPC>();
    public NPC boss;

    public Transform[] addSpawnLocations;

    public bool spawnedAdds;
    public float changePhaseTimer;
    private float spawnTimer;
    private void Start() {
        InvokeRepeating("Tick1000", 1f, 1f);
    }
    private void Tick1000() {

        // Looked up again every tick, so a respawned boss instance is picked up without a
        // reference being handed over.
        boss = NPCHandler.instance.GetNpcByTypeId(624);

        if (boss != null) {
            if (!active) {
                Activate();
            }
        }
        else {
            // Runs every tick while no boss exists; it is harmless because the list is already
            // empty after the first call.
            Deactivate();
        }

        if (active) {

            // spawnedAdds keeps this a one-shot per activation; it is reset only in Activate.
            if (!spawnedAdds && Utils.GetHealthPercent(boss) < 0.4f) {
                spawnedAdds = true;

                boss.immuneToDamage = true;
                boss.customBehaviour = true;

                GFXHandler.instance.PlayEffect(117, boss.transform.position);
                // Counts down once per tick, so 4 gives about four seconds of immunity before the
                // adds appear.
                changePhaseTimer = 4f;
                UI_NPCChatBubbles.instance.AddChatBubble("Rarrrghhh!", boss.transform);
                boss.animations.PlayAnimation(847);
                boss.animations.disableAnimations = true;
            }

            if (changePhaseTimer > 0f) {
                changePhaseTimer -= 1;

                // With a start of 4 and steps of 1, this branch and the spawn branch below both
                // run on the same tick when the timer reaches 0.
                if (changePhaseTimer < 1f) {
                    boss.animations.disableAnimations = false;
                    boss.animations.PlayAnimation(491); // summon weak goblin
                    boss.animations.disableAnimations = true;
                }
                if (changePhaseTimer <= 0f) {
                    // Needs at least four entries in addSpawnLocations; the first two spots get
                    // type 494 and the other two get type 495.
                    for (int i = 0; i < 4; i++) {
                        var location = FenreTo.RayCasterGrid.instance.FindNearestNodePosition(addSpawnLocations[i].position);
                        GFXHandler.instance.PlayEffect(77, location);
                        if (i < 2) {
                            spawnedNpcs.Add(NPCHandler.instance.SpawnNpc(494, location));
                        }
                        else {
                            spawnedNpcs.Add(NPCHandler.instance.SpawnNpc(495, location));
                        }
                    }

                    // Also touches adds from an earlier phase, and it assumes no entry has been
                    // destroyed, because there is no null check here.
                    foreach (var npc in spawnedNpcs) {
                        npc.aggroDistance = 30;
                    }
                    AudioHandler.instance.PlaySound(683, boss.transform.position); // yell
                    boss.buffs.AddBuff(32, 20, 20);
                    boss.AddHealth(50);
                    GFXHandler.instance.PlayEffect(61, boss.transform.position);
                    AudioHandler.instance.PlaySound(52, boss.transform.position);
                    boss.animations.disableAnimations = false;
                    boss.immuneToDamage = false;
                    // Restores normal behaviour; skipping these lines would leave the boss immune
                    // and frozen.
                    boss.customBehaviour = false;
                }
            }
        }
    }

    private void Activate() {
        active = true;
        spawnTimer = 0;
        spawnedAdds = false;
        changePhaseTimer = 0f;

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
