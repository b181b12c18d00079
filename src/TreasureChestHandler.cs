/*
 * Tracks which world chests are empty and refills them over time, identifying each chest by its
 * position. Collect asks IsOpen, and on success SetCooldown stores a countdown record in
 * respawningChests while rewards are handed out. Tick1000 runs once a second from Start and counts
 * each record down. At zero it drops the record and animates every registered chest at that spot.
 * emptiedBefore keeps positions after their records are gone, so a repeat emptying gets the longer
 * wait.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TreasureChestHandler : MonoBehaviour
{
    public static TreasureChestHandler instance;

    [Serializable]
    public class RespawningChest
    {
        public Vector3 pos;
        public int respawnTimer;
    }

    public List<RespawningChest> respawningChests = new List<RespawningChest>();
    public List<Interactable> chests = new List<Interactable>();
    /// <summary>
    /// Holds positions emptied at least once. It is never cleared, so it outlives the respawn
    /// records.
    /// </summary>
    private HashSet<Vector3> emptiedBefore = new HashSet<Vector3>();

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// A chest counts as holding loot unless a record at its position still has time left, so a
    /// chest with no record is open.
    /// </summary>
    public bool IsOpen(Interactable i)
    {
        foreach (var c in respawningChests)
        {
            if (c != null)
            {
                // Vector3 == is an approximate comparison, so the chest must stay where it was
                // when its record was created.
                if (c.pos == i.transform.position)
                {
                    if (c.respawnTimer > 0)
                    {
                        return false;
                    }
                }
            }
        }

        return true;
    }

    /// <summary>
    /// The first emptying of a chest starts a 900-second wait (15 minutes); later ones set its
    /// record to 7200 seconds (2 hours).
    /// </summary>
    void SetCooldown(Interactable i)
    {
        bool found = false;
        foreach (var c in respawningChests)
        {
            if (c != null)
            {
                if (c.pos == i.transform.position)
                {
                    c.respawnTimer = 7200; // 7200
                    found = true;
                }
            }
        }

        if (!found)
        {
            var newC = new RespawningChest();
            newC.pos = i.transform.position;
            // Example: a first emptying gets 900, so at one tick per second the chest refills
            // after 15 minutes and its record is removed. emptiedBefore still holds the position,
            // so the next emptying gets 7200.
            newC.respawnTimer = emptiedBefore.Contains(newC.pos) ? 7200 : 900; // 900
            emptiedBefore.Add(newC.pos);
            respawningChests.Add(newC);
        }
    }

    public void Collect(Interactable i)
    {
        if (IsOpen(i))
        {
            SetCooldown(i);
            AudioHandler.instance.Play2DSound(72);
            GFXHandler.instance.PlayEffect(26, i.transform.position);

            // Only chests with uniqueInteractableId 11 give items. Other chests still get the
            // cooldown, sound and effect.
            if (i.uniqueInteractableId == 11)
            {
                UI_Inventory.instance.AddItem(131, UnityEngine.Random.Range(1, 20));

                ExtraItems(i);
            }
        }
        else
        {
            UI_Chatbox.instance.AddChatMessage("It's empty.", UI_Chatbox.MessageType.gameplay);
        }
    }

    void ExtraItems(Interactable interactable)
    {
        Vector2 mapPos = Utils.GetMapPos(interactable.transform.position);
        List<(int, int)> itemsToAdd = new List<(int, int)>();
        itemsToAdd.Add((410, 1));
        itemsToAdd.Add((411, 1));
        itemsToAdd.Add((412, 1));
        itemsToAdd.Add((413, 1));
        itemsToAdd.Add((414, 1));
        itemsToAdd.Add((415, 1));
        itemsToAdd.Add((416, 1));
        itemsToAdd.Add((417, 1));
        itemsToAdd.Add((418, 1));
        itemsToAdd.Add((419, 1));
        itemsToAdd.Add((420, 1));
        itemsToAdd.Add((421, 1));
        itemsToAdd.Add((145, 5));
        itemsToAdd.Add((169, 1));
        itemsToAdd.Add((356, 1));
        itemsToAdd.Add((236, 1));
        itemsToAdd.Add((164, 1));

        // The loop runs once, so exactly one of the 17 id/amount pairs is drawn uniformly. Integer
        // Random.Range excludes its upper bound, so every index from 0 to 16 can come up.
        for (int i = 0; i < 1; i++)
        {
            int rnd = UnityEngine.Random.Range(0, itemsToAdd.Count);
            UI_Inventory.instance.AddItem(itemsToAdd[rnd].Item1, itemsToAdd[rnd].Item2);
        }

        // The chest whose map position is exactly (14, 1) also adds item 154.
        if (mapPos == new Vector2(14, 1))
        {
            UI_Inventory.instance.AddItem(154, 1);
        }
    }

    void Start()
    {
        InvokeRepeating("Tick1000", 0f, 1f);
    }

    public void RegisterChest(Interactable Interactable)
    {
        chests.Add(Interactable);
    }

    /// <summary>
    /// Runs once per second through InvokeRepeating, so each respawnTimer is measured in whole
    /// seconds.
    /// </summary>
    void Tick1000()
    {
        for (int i = 0; i < respawningChests.Count; i++)
        {
            var chest = respawningChests[i];
            if (chest != null)
            {
                if (chest.respawnTimer > 0)
                {
                    chest.respawnTimer--;
                    if (chest.respawnTimer <= 0)
                    {
                        // Removing during a forward index loop shifts the next record into slot i,
                        // so that record is skipped this pass and counted down on the next tick.
                        respawningChests.Remove(chest);

                        for (int c = 0; c < chests.Count; c++)
                        {
                            if (chests[c] != null)
                            {
                                if (chests[c].transform.position == chest.pos)
                                {
                                    // Every registered chest at the refilled position plays
                                    // animation 113.
                                    chests[c].eAnimator.PlayAnimation(113);
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    void Update()
    {
    }
}
