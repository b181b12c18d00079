using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Ambush room: while the player is inside the trigger, an assassin and a spear NPC may appear near
/// the player, and each is removed 10 seconds later.
/// </summary>
public class GOGRoom2Handler : MonoBehaviour
{
    public TriggerBox tb;

    public bool active;

    public List<Transform> spawnPositions = new List<Transform>();
    public List<NPC> spawnedNpcs = new List<NPC>();
    public float deleteAssassinTimer;
    public float deleteSpearguyTimer;
    public NPC assassin;
    public NPC spearguy;
    public float assassinSpawnTimer;

    private void Start() {
        InvokeRepeating("Check", 1f, 1f);
        // Collects the direct children whose names start with "SpawnPos" as the places the spear
        // NPC can spawn.
        foreach (Transform t in this.transform) {
            if (t.name.StartsWith("SpawnPos")) {
                spawnPositions.Add(t);
            }
        }
    }

    private void Check() {
        if (JalvetraRuntimeUtils.ColliderContainsPoint(tb.transform)) {
            active = true;
        }
        else {
            active = false;
        }
        if (active) {
            if (assassinSpawnTimer <= 0) {
                // Each roll is made once per second while the shared cooldown has run out; the
                // chance depends on the range of JalvetraRuntimeUtils.Random.
                if (JalvetraRuntimeUtils.Random() > 70) {
                    if (assassin == null) {
                        // Spawns 5 units behind the player, snapped to the nearest pathfinding
                        // node.
                        assassin = NPCHandler.instance.SpawnNpc(1293, FenreTo.RayCasterGrid.instance.FindNearestNodePosition(Player.instance.transform.position - Player.instance.transform.forward * 5));
                        GFXHandler.instance.PlayEffect(221, assassin.transform.position);
                        AudioHandler.instance.PlaySound(1002, assassin.transform.position);
                        assassinSpawnTimer = 10;
                        deleteAssassinTimer = 10f;
                    }
                }
                if (JalvetraRuntimeUtils.Random() > 70) {
                    if (spearguy == null) {
                        // Uses the first spawn position within 10 units of the player; if there is
                        // none, nothing spawns and the cooldown is not reset.
                        foreach (var t in spawnPositions) {
                            if (Vector3.Distance(t.position, Player.instance.transform.position) < 10) {
                                spearguy = NPCHandler.instance.SpawnNpc(1304, t.position);
                                GFXHandler.instance.PlayEffect(221, spearguy.transform.position);
                                AudioHandler.instance.PlaySound(1002, spearguy.transform.position);
                                // Both spawns share assassinSpawnTimer as their cooldown.
                                assassinSpawnTimer = 10;
                                deleteSpearguyTimer = 10f;
                                break;
                            }
                        }
                    }
                }
            }
        }
    }

    void Update() {
        if (deleteSpearguyTimer > 0f) {
            deleteSpearguyTimer -= Time.deltaTime;
            if (deleteSpearguyTimer <= 0f) {
                if (spearguy != null) {
                    GFXHandler.instance.PlayEffect(221, spearguy.transform.position);
                    NPCHandler.instance.RemoveNpc(spearguy.uniqueId);
                    AudioHandler.instance.PlaySound(1003, spearguy.transform.position);
                }
            }
        }
        if (deleteAssassinTimer > 0f) {
            deleteAssassinTimer -= Time.deltaTime;
            if (deleteAssassinTimer <= 0f) {
                if (assassin != null) {
                    GFXHandler.instance.PlayEffect(221, assassin.transform.position);
                    NPCHandler.instance.RemoveNpc(assassin.uniqueId);
                    AudioHandler.instance.PlaySound(1003, assassin.transform.position);
                }
            }
        }
        // Keeps decreasing without a floor, so the check at or below 0 stays true after the
        // cooldown ends.
        assassinSpawnTimer -= Time.deltaTime;
    }
}
