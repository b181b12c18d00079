/*
 * Each instance adds itself to the static pathDisablers list in Start and then deactivates its own
 * GameObject.
 */
using System.Collections.Generic;
using UnityEngine;

public class PathDisabler : MonoBehaviour
{
    public GameObject target;
    void Start()
    {
        pathDisablers.Add(this);
        gameObject.SetActive(false);
    }

    void Update()
    {
   
    }

    public static List<PathDisabler> pathDisablers = new List<PathDisabler>();
}
