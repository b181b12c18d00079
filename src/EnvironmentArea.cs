/*
 * Registers itself with EnvironmentAreaHandler and builds CB checks from the checks string.
 * EnvironmentAreaHandler calls CBChecks before deciding whether this area's map settings apply.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnvironmentArea : MonoBehaviour
{
    [Header("MusicArea script for music/ambience")]
    [Header("Use this to add environmental effects")]
    public MapsHandler.Map map;

    private void Start()
    {
        EnvironmentAreaHandler.instance.environmentAreas.Add(this);
        generatedChecks = CBActions.instance.CreateCBChecks(checks);
    }

    private void Update()
    {

    }

    public bool active = true;

    public List<CBActions.CBCheck> generatedChecks = new List<CBActions.CBCheck>();
    public string checks;

    /// <summary>
    /// active simply mirrors the result of the checks, re-evaluated each time the handler scans
    /// areas.
    /// </summary>
    public void CBChecks()
    {
        if(CBActions.instance.CheckCBChecks(generatedChecks, this))
        {
            active = true;
        }
        else
        {
            active = false;
        }
    }
}
