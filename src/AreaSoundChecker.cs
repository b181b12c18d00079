/*
 * Hides the object's renderer and registers each instance in a static list shared by all
 * instances, removing it again when the object is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

public class AreaSoundChecker : MonoBehaviour
{
	public static List<AreaSoundChecker> list;
	public int sound;
    private void Start()
    {
        if(GetComponent<Renderer>() != null)
        {
			GetComponent<Renderer>().enabled = false;
        }

		if(list == null)
        {
			list = new List<AreaSoundChecker>();
        }
		list.Add(this);
    }

    private void OnDestroy()
    {
		if(list != null)
        {
			list.Remove(this);
        }
    }

    private void Update()
    {
        
    }
}
