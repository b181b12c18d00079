/*
 * Keeps a scene-wide registry of units and answers queries over it: which are still alive, which
 * lie within a radius, which lie inside a ground-plane rectangle, and whether one unit counts as
 * friendly to another. Awake publishes the component through the static instance. Units enter the
 * registry through RegisterUnit, and every query walks that list while skipping entries that Unity
 * now reports as null.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitHandler : MonoBehaviour
{
    public static UnitHandler instance;

    private void Awake()
    {
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        // Calls Tick250 by name every quarter second, starting at once.
        InvokeRepeating("Tick250", 0f, 0.25f);
    }

    public List<Unit> units = new List<Unit>();

    void Tick250()
    {

    }

    public List<Unit> GetUnits()
    {
        // Builds a new list, so callers can change the result without touching the registry.
        List<Unit> _units = new List<Unit>();
        foreach (Unit u in units)
        {
            if (u != null)
            {
                _units.Add(u);
            }
        }
        return _units;
    }
    
    public List<Unit> GetUnitsInArea(Vector3 pos, float range)
    {
        List<Unit> _units = new List<Unit>();
        foreach (Unit u in units)
        {
            if (u != null)
            {
                // Uses a strict, full 3D distance, so a unit exactly at range is left out.
                if (Vector3.Distance(pos, u.transform.position) < range)
                {
                    _units.Add(u);
                }
            }
        }
        return _units;
    }
    public List<Unit> GetUnitsInArea(Rect rect)
    {
        List<Unit> _units = new List<Unit>();
        foreach (Unit u in units)
        {
            if (u != null)
            {
                // The position's x and z go into the vector's x and y, so the rectangle is tested
                // on the ground plane and height is ignored.
                if (rect.Contains( new Vector3(u.transform.position.x, u.transform.position.z)))
                {
                    _units.Add(u);
                }
            }
        }
        return _units;
    }

    public void RegisterUnit(Unit u)
    {
        // Nothing stops a duplicate: registering the same unit twice lists it twice and gives it a
        // fresh UnitBuffs again.
        units.Add(u);
        u.buffs = new UnitBuffs(u);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    internal bool UnitIsFriendly(Unit self, Unit target)
    {
        //if same team, or target is the player and self is allied to all => is friendly
        if (target.GetTeam() == self.GetTeam() || (target.IsPlayer() && self.unitTags.Contains(UnitTags.Friendly)))
        {
            return true;
        }
        return false;
    }
}
