/*
 * Tracks bonus-star counters tied to fixed world positions. Tick10sec ages every counter by 10
 * and, by a small random chance, adds a counter for a fighting NPC or resource whose map cell has
 * none. A counter's age converts to 0–5 stars. ShowStar hands that rating and the object's
 * transform to the UI, and AddXpBuff turns it into a chance of an XP boost.
 */
using System.Collections; using System.Collections.Generic;
using UnityEngine;

public class BonusStars : MonoBehaviour {

    public static BonusStars instance;

    [System.Serializable]
    public class StarCounter {
        /// <summary>
        /// Compared for exact equality with GetPos to find an object's counter; timer grows by 10
        /// on each Tick10sec call.
        /// </summary>
        public Vector3 pos;
        public int timer;
    }
    public List<StarCounter> starCounters = new List<StarCounter>();

    void Awake() {
        instance = this;
    }
    void Start() {

    }

    public void ShowStar(object o) {
        UI_BonusStars.instance.ShowStar(GetTransform(o), GetStarValue(o));
    }

    Transform GetTransform(object o) {
        if (o is Interactable_Resource) {
            return ((Interactable_Resource) o).transform;
        } else if (o is NPC) {
            return ((NPC) o).transform;
        }
        return null;
    }
    Vector3 GetPos(object o) {
        if (o is Interactable_Resource) {
            return ((Interactable_Resource) o).transform.position;
        } else if (o is NPC) {
            // NPCs are keyed by startingPosition rather than where they stand, so wandering does
            // not lose their counter.
            return ((NPC) o).startingPosition;
        }
        return Vector3.zero;
    }

    public void RemoveStar(object r) {
        StarCounter s = GetStarCounterObject(r);
        if (s != null) {
            starCounters.Remove(s);
        }
    }
    public int GetStarValue(object r) {
        StarCounter s = GetStarCounterObject(r);
        if (s != null) {
            // One star per 3600 timer units, truncated and capped at 5. Example: timer 7200 gives
            // 2, and 20000 gives 5.55, clamped to 5. At 10 per Tick10sec call, each star takes 360
            // calls.
            return (int) Mathf.Clamp(s.timer / 3600f, 0, 5);
        }
        return 0;
    }

    StarCounter GetStarCounterObject(object r) {
        if (r != null) {
            for (int i = 0; i < starCounters.Count; i++) {
                StarCounter starCounter = starCounters[i];
                if (starCounter != null) {
                    if (starCounter.pos == GetPos(r)) {
                        return starCounter;
                    }
                }
            }
        }
        return null;
    }
    /// <summary>
    /// Matches by map cell instead of exact position, so Tick10sec creates at most one counter per
    /// cell.
    /// </summary>
    StarCounter GetStarCounterObjectInMap(object r) {
        if (r != null) {
            for (int i = 0; i < starCounters.Count; i++) {
                StarCounter starCounter = starCounters[i];
                if (starCounter != null) {
                    if (Utils.GetMapPos(starCounter.pos) == Utils.GetMapPos(GetPos(r))) {
                        return starCounter;
                    }
                }
            }
        }
        return null;
    }

    void Tick10sec() {
        for (int i = 0; i < starCounters.Count; i++) {
            StarCounter starCounter = starCounters[i];
            if (starCounter != null) {
                starCounter.timer += 10;
            }
        }

        for (int i = 0; i < NPCHandler.instance.activeNpcs.Count; i++) {
            NPC n = NPCHandler.instance.activeNpcs[i];
            if (n != null) {
                if (n.canFight && !n.noBonusStars) {
                    if (GetStarCounterObjectInMap(n) == null) {
                        if (GetStarCounterObject(n) == null) {
                            // Random.Range(0, 101) yields 0–100, so only 91–100 pass: a 10-in-101
                            // chance per eligible object per call.
                            if (UnityEngine.Random.Range(0, 101) > 90) {
                                StarCounter starCounter = new StarCounter();
                                starCounter.pos = n.startingPosition;
                                starCounter.timer = 0;

                                starCounters.Add(starCounter);
                            }
                        }
                    }
                }
            }
        }

        for (int i = 0; i < HarvestablesHandler.instance.resources.Count; i++) {
            Interactable_Resource r = HarvestablesHandler.instance.resources[i];
            if (r != null) {
                if (GetStarCounterObjectInMap(r) == null) {
                    if (GetStarCounterObject(r) == null) {
                        if (UnityEngine.Random.Range(0, 101) > 90) {
                            StarCounter starCounter = new StarCounter();
                            starCounter.pos = r.transform.position;
                            starCounter.timer = 0;

                            starCounters.Add(starCounter);
                        }
                    }
                }
            }
        }
    }

    void Update() {

    }

    internal void AddXpBuff(int level, int star) {
        // The chance rises by 15 per star. With 2 stars the roll must exceed 70, so 30 of 101
        // values pass; with 0 stars the boost never triggers.
        if (UnityEngine.Random.Range(0, 101) > 100 - star * 15) {

            // Multiplier is 0.05 + 0.004 per level, capped at 0.3: level 30 gives 0.17, and from
            // level 63 up the cap applies.
            float multi = Mathf.Clamp(0.05f + level * 0.004f, 0f, 0.3f);
            AudioHandler.instance.Play2DSound(832);
            if (!Player.instance.buffs.HasBuff(BuffIds.XPBoost)) {
                Player.instance.buffs.AddBuff(BuffIds.XPBoost, 5 * 60, multi);
                return;
            }
            // An existing boost is replaced by one with a fresh 5 * 60 duration at the larger of
            // the old and new multipliers.
            float oldMulti = Player.instance.buffs.GetBuff(BuffIds.XPBoost).amount;
            Player.instance.buffs.RemoveBuffs(BuffIds.XPBoost);
            if (multi > oldMulti) {
                Player.instance.buffs.AddBuff(BuffIds.XPBoost, 5 * 60, multi);
            } else {
                Player.instance.buffs.AddBuff(BuffIds.XPBoost, 5 * 60, oldMulti);
            }
        }
    }
}
