/*
 * Once per second after a two-second delay, starts cinematic id when the collider test and
 * condition checks pass, or resets it if already running and its current phase begins with a
 * ResetCinematic action.
 */
using System.Collections.Generic;
using UnityEngine;

public class LoopingCinematicPlayer : MonoBehaviour
{

    public int id;
    public string checks;

    public List<CBActions.CBCheck> generatedChecks = new List<CBActions.CBCheck>();

    void Check()
    {
        if (Utils.ColliderContainsPoint(transform) && CBActions.instance.CheckCBChecks(generatedChecks, this))
        {
            CinematicMaster3000.ActiveCinematic a = CinematicMaster3000.instance.GetCinematic(id);
            if (a == null)
            {
                CinematicMaster3000.instance.StartCinematic(id);
            }
            else if (a.phases[a.currentPhaseIndex].actions[0].actionType == CinematicMaster3000.ActionTypes.ResetCinematic)
            {
                CinematicMaster3000.instance.ResetCinematic(a);
            }
        }

    }

    void Start()
    {
        generatedChecks = CBActions.instance.CreateCBChecks(checks);

        InvokeRepeating("Check",2,1);
    }

    void Update()
    {
        
    }
}
