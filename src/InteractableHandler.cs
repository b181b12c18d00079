/*
 * Keeps a scene-wide list of interactables and picks the one the player should act on. Objects are
 * added through Add and stay in the list. The searches skip entries that are null or whose
 * GameObject is gone, but they do not remove them. GetNearest and GetNearestLoot each walk the
 * whole list and measure from the player's position to each object's interact position. Each keeps
 * the closest object under 5 units. InteractNearest passes GetNearest's pick to the player's
 * interact component.
 */
using System.Collections.Generic;
using UnityEngine;

public class InteractableHandler : MonoBehaviour
{
    /// <summary>
    /// Awake sets this with no check for an existing value, so the handler that woke most recently
    /// is the one other code reaches.
    /// </summary>
    public static InteractableHandler instance;


    private void Awake()
    {
        instance = this;

    }

    /// <summary>
    /// There is no duplicate check. A repeated entry is only measured twice, and with the strict
    /// less-than test it cannot change which object wins.
    /// </summary>
    internal void Add(Interactable Interactable)
    {
        interactables.Add(Interactable);
    }

    public List<Interactable> interactables = new List<Interactable>();

    /// <summary>
    /// This checks distance again, measured to the object's transform position rather than its
    /// interact position. An object that GetNearest picked can still be dropped here if its origin
    /// is 5 or more units from the player.
    /// </summary>
    public void InteractNearest()
    {
        Interactable closest = GetNearest();
        if(closest != null)
        {
            if(JalvetraRuntimeUtils.DistanceToPlayer(closest.transform.position) < 5f)
            {
                Player.instance.interact.StartInteractCommand(closest);

            }
        }
    }

    /// <summary>
    /// Example: objects at 3, 6 and 2 units, in list order. The first takes dist 3, the second
    /// fails d &lt; dist, and the third wins at 2. With none under 5 units the result is null.
    /// </summary>
    public Interactable GetNearest()
    {
        Vector3 playerpos = JalvetraRuntimeUtils.PlayerPosition();
        Interactable closest = null;
        float dist = float.MaxValue;
        foreach(var i in interactables)
        {
            if(i != null && i.gameObject != null)
            {
                float d = Vector3.Distance(playerpos, i.GetInteractPosition(Player.instance.transform));
                if (d < dist)
                {
                    if(d < 5f)
                    {
                        // A resource with health 0 or less is passed over even when it is closer,
                        // and the search goes on to the next entry.
                        if(i is Interactable_Resource)
                        {
                            Interactable_Resource _r = (Interactable_Resource)i;
                            if (_r.health > 0)
                            {
                                dist = d;
                                closest = i;
                            }
                        }
                        else
                        {
                            dist = d;
                            closest = i;
                        }
                    }
                }

            }
        }
        return closest;
    }
    /// <summary>
    /// This works the same as GetNearest, but it only considers Interactable_Loot entries and has
    /// no health test.
    /// </summary>
    public Interactable GetNearestLoot()
    {
        Vector3 playerpos = JalvetraRuntimeUtils.PlayerPosition();
        Interactable closest = null;
        float dist = float.MaxValue;
        foreach (var i in interactables)
        {
            if (i != null && i.gameObject != null)
            {
                if (i is Interactable_Loot)
                {
                    float d = Vector3.Distance(playerpos, i.GetInteractPosition(Player.instance.transform));
                    if (d < dist)
                    {
                        if (d < 5f)
                        {
                            dist = d;
                            closest = i;
                        }
                    }
                }

            }
        }
        return closest;
    }
}
