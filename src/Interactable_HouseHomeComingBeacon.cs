/*
 * Finds the nearest placed homecoming beacon within 100 units of the player by scanning the house
 * furniture. It returns null when none is in range. Each instance also adds itself to a static
 * list in Start, but Get reads the furniture rather than that list.
 */
using System.Collections.Generic;
using UnityEngine;

public class Interactable_HouseHomeComingBeacon : MonoBehaviour
{
	public static List<Interactable_HouseHomeComingBeacon> list = new List<Interactable_HouseHomeComingBeacon>();
	public void Start()
	{
		list.Add(this);
	}

	public static Vector3? Get()
	{
		Vector3? closestPos = null;
		float closestDist = float.MaxValue;
		Vector3 pos = Player.instance.transform.position;
		foreach(PlayerHouseHandler.Furniture furniture in PlayerHouseHandler.instance.furniture)
		{
			if(furniture == null)
			{
				continue;
			}
			if(furniture.itemId == DataLists.Interactable.houseHomeComingBeacon)
			{
				float dist = Vector3.Distance(pos, furniture.pos);
				// The distance limit and the nearest-so-far test both apply, so a beacon 120 units
				// away is never returned even if it is the only one.
				if(dist < 100 && dist < closestDist)
				{
					closestDist = dist;
					closestPos = furniture.pos;
				}
			}
		}
		return closestPos;
	}
}
