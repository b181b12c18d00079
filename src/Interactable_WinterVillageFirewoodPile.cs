/*
 * MonoBehaviour whose Start and Update have empty bodies, so it does nothing.
 */
using UnityEngine;

public class Interactable_WinterVillageFirewoodPile : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}
}
