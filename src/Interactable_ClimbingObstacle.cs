/*
 * A climbable obstacle whose interaction passes its obstacleChecks string and itself to
 * CBActions.CheckCBChecks, which decides what happens.
 */
using System.Collections.Generic;
using UnityEngine;


public class Interactable_ClimbingObstacle : Interactable
{
    public List<Transform> positions = new List<Transform>();

    public string obstacleChecks;

    public override void Start()
    {
        base.Start();
        OnInteract += Interactable_ClimbingObstacle_OnInteract;

    }

    private void Interactable_ClimbingObstacle_OnInteract(Interactable i)
    {
        CBActions.instance.CheckCBChecks(obstacleChecks, this);
    }
}
