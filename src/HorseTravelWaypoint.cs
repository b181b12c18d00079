/*
 * Registers itself with the fast-travel horse system on Start, carrying the location ids and route
 * name list set in the inspector.
 */
using System.Collections.Generic;
using UnityEngine;

public class HorseTravelWaypoint : MonoBehaviour
{
    public List<int> locationIds = new List<int>();
    public bool debug = false;
    public List<string> excludedRoutesOmg = new List<string>();
    void Start()
    {
        FastTravelHorse.instance.AddWaypoint(this);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
