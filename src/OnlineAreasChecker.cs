/*
 * Marks zones with child TriggerBox volumes and reports whether the player is inside one. Start
 * disables every child collider and renderer. Check tests the player's position against each
 * TriggerBox transform and returns true at the first match.
 */
using UnityEngine;

public class OnlineAreasChecker : MonoBehaviour
{
	public static OnlineAreasChecker instance;

	private void Awake()
	{
		instance = this;
	}

	private void Start()
	{
		Collider[] componentsInChildren = GetComponentsInChildren<Collider>();
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			componentsInChildren[i].enabled = false;
		}
		Renderer[] componentsInChildren2 = GetComponentsInChildren<Renderer>();
		for (int i = 0; i < componentsInChildren2.Length; i++)
		{
			componentsInChildren2[i].enabled = false;
		}
	}

	public bool Check()
	{
		TriggerBox[] componentsInChildren = GetComponentsInChildren<TriggerBox>();
		foreach (TriggerBox triggerBox in componentsInChildren)
		{
			if (Utils.ColliderContainsPoint(triggerBox.transform, Player.instance.transform.position))
			{
				return true;
			}
		}
		return false;
	}

	private void Update()
	{
	}
}
