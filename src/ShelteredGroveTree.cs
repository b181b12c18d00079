/*
 * Keeps a static list of every live tree's transform, added in Start and removed in OnDestroy, so
 * other code can ask how far the player is from the nearest one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;

public class ShelteredGroveTree : MonoBehaviour
{
    public static List<Transform> list = new List<Transform>();

    // Use this for initialization
    void Start()
    {
        list.Add(transform);
    }

    private void OnDestroy()
    {
        list.Remove(transform);
    }

    public static float GetDistanceToClosest()
    {        
        Transform t = Utils.GetClosestTransform(list.ToArray(), Utils.PlayerPosition());
        if (t != null)
        {
            return Utils.DistanceToPlayer(t.position);
        }

        // Returned when no closest transform is found, for example when the list is empty.
        return 1.3376942e+08f;
    }

    // Update is called once per frame
    void Update()
    {

    }
}
