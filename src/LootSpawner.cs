/*
 * Holds item, amount, respawn time and visibility check settings, and deactivates its own
 * GameObject when it starts.
 */
using UnityEngine;

public class LootSpawner : MonoBehaviour
{
	public int itemId;
	public int amount;
	public int respawnTime = 60;
	public string visibilityChecks = "";

	private void Start()
	{
		base.gameObject.SetActive(false);
	}

	private void Update()
	{
	}
}
