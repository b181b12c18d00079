/*
 * Gives Interactable a wayshrineId field; Interact just defers to the base.
 */
using UnityEngine;

public class Interactable_Wayshrine : Interactable
{
	public override bool Interact()
	{
		return base.Interact();
	}

	public int wayshrineId;
}
