/*
 * Holds the houses that register themselves in play mode and answers position queries against
 * their floor bounds. PositionIsInDisabledHouseFloor reports a point inside a bound of an
 * accessible house when that house is inactive or that floor's paths are off, skipping colliders
 * the house excludes. PositionIsInHouse ignores accessibility, state and exclusions.
 * CheckAllHouses runs CheckActive on every house at once instead of waiting for each house's
 * half-second poll.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HouseHandler : MonoBehaviour
{
    public static HouseHandler instance;
    public List<House> houses = new List<House>();

    void Awake()
    {
        instance = this;
    }
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
   
    }
    /// <summary>
    /// Returns true at the first matching bound; a point outside every bound gives false.
    /// </summary>
    public bool PositionIsInDisabledHouseFloor(Vector3 startingPosition)
    {
        foreach (House h in houses)
        {
            if (h != null && h.accessible)
            {
                foreach (House.Floor f in h.floors)
                {
                    foreach (Transform collider in f.bounds)
                    {

                        if (!h.collidersExcludedFromNpcVisiblityCheck.Contains(collider))
                        {
                            if (Utils.ColliderContainsPoint(collider.transform, startingPosition))
                            {
                                if (!h.active || !f.pathsActive)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
        }

        return false;
    }

    public void CheckAllHouses()
    {
        foreach (House h in houses)
        {
            if(h != null)
            {
                h.CheckActive();
            }
        }
    }

    /// <summary>
    /// Unlike the check above, accessible, active, paths state and the excluded-collider list are
    /// all ignored.
    /// </summary>
    public bool PositionIsInHouse(Vector3 startingPosition)
    {
        foreach (House h in houses)
        {
            if(h != null)
            {
                foreach (House.Floor f in h.floors)
                {
                    foreach (Transform collider in f.bounds)
                    {

                     
                            if (Utils.ColliderContainsPoint(collider.transform, startingPosition))
                            {
                       
                                    return true;
                                
                            }
             
                    }

                }
            }
        }

        return false;
    }
}
