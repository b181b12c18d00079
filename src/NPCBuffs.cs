/*
 * Keeps a list of timed effects for one NPC, each keyed by an integer id with a timer, an amount
 * and an optional Unit. Entries added through setBuff are never duplicated, because setBuff skips
 * any id already in the list. Outside code calls updateNpcBuffs once per tick; it lowers each
 * positive timer by one and ends entries that reach zero. endBuff removes an entry and, for id 2,
 * starts id 47 for 5 ticks.
 */
using System.Collections.Generic;
using UnityEngine;

public class NPCBuffs : MonoBehaviour
{
    public class NpcBuff
    {
        public int id;
        public float timer;   // ticks remaining
        public float amount;
        public Unit player;
    }

    public NPC npc;
    public List<NpcBuff> buffs = new List<NpcBuff>();

    public NPCBuffs(NPC n)
    {
        npc = n;
    }

    // ---- Query ----

    public bool HasBuff(int id)
    {
        foreach (NpcBuff b in buffs)
            if (b.id == id) return true;
        return false;
    }

    public NpcBuff getBuff(int id)
    {
        foreach (NpcBuff b in buffs)
            if (b.id == id) return b;
        return null;
    }

    public float GetBuffTime(int id)
    {
        foreach (NpcBuff b in buffs)
            if (b.id == id) return b.timer;
        return 0f;
    }

    public bool HasBuff(NPC n, int id)
    {
        if (n != null)
        {
            for (int i = 0; i < buffs.Count; i++)
            {
                NpcBuff b = buffs[i];
                if (b != null && b.id == id) return true;
            }
        }
        return false;
    }

    // ---- Mutations ----

    public void setBuffKeepAmount(int id, float time)
    {
        // Keeps the current amount and updates the timer of an id already present.
        NpcBuff buff = getBuff(id);
        // An absent id is added with amount 0 and no Unit, so an amount survives only when the
        // entry already exists.
        if (buff != null)
            buff.timer = time;
        else
            setBuff(id, 0f, time, null);
    }

    public void SetBuffTime(int id, float time)
    {
        getBuff(id).timer = time;
    }

    public void AddBuff(int id, float amount, float time)
    {
        setBuff(id, amount, time, null);
    }

    public void setBuff(int id, float time)
    {
        setBuff(id, 0f, time, null);
    }

    /// <summary>
    /// Does nothing when the id is present: neither the timer nor the amount is refreshed.
    /// </summary>
    public void setBuff(int id, float amount, float time, Unit p)
    {
        if (getBuff(id) == null)
        {
            NpcBuff newBuff = new NpcBuff();
            newBuff.id     = id;
            newBuff.timer  = time;
            newBuff.amount = amount;
            newBuff.player = p;
            buffs.Add(newBuff);
            buffEffects(id);
        }
    }

    void buffEffects(int id) { }

    /// <summary>
    /// Sets the amount on every entry with buffId; the n argument is not read.
    /// </summary>
    public void SetBuffAmount(NPC n, int buffId, float amount)
    {
        foreach (NpcBuff b in buffs)
            if (b.id == buffId)
                b.amount = amount;
    }

    public void endBuff(NpcBuff b)
    {
        buffs.Remove(b);

        // Because setBuff skips present ids, an existing id 47 keeps its old timer here.
        if (b.id == 2)
            setBuff(47, 5f);
    }

    public void clearBuffs()
    {
        // Walks a copy because endBuff removes from buffs and may add id 47 to it, so clearing
        // with id 2 present leaves id 47 behind.
        List<NpcBuff> toEnd = new List<NpcBuff>(buffs);
        foreach (NpcBuff b in toEnd)
            endBuff(b);
    }

    // ---- Tick ----

    public void updateNpcBuffs()
    {
        // Entries are ended after the loop so removal does not shift the indices being walked.
        // Example: a timer of 1 drops to 0 and is ended; a timer of 0.5 drops to -0.5 and is ended
        // too.
        List<NpcBuff> toEnd = new List<NpcBuff>();

        for (int i = 0; i < buffs.Count; i++)
        {
            NpcBuff b = buffs[i];
            // Entries whose timer is already zero or below are skipped and never ended here.
            if (b != null && b.timer > 0f)
            {
                b.timer -= 1f;
                // The tick hook runs before the end check, so an entry still gets a tick on the
                // step its timer reaches zero.
                buffTick1000(b);
                if (b.timer <= 0f) toEnd.Add(b);
            }
        }

        foreach (NpcBuff b in toEnd)
            endBuff(b);
    }

    public void BuffTick5000()
    {
        for (int i = 0; i < buffs.Count; i++)
        {
            NpcBuff b = buffs[i];
            if (b != null && b.timer > 0f) { }
        }
    }

    void buffTick1000(NpcBuff b) { }
}
