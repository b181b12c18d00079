/*
 * Keeps the Animator off until the player first comes within 15 units, then plays sound 688, turns
 * it on and stores state "1" at this position, so later loads enable it straight away without
 * polling.
 */
using UnityEngine;

public class Interactable_WordWallLol : MonoBehaviour
{
	private void Start()
	{
		if (PositionStatesHandler.instance.GetState(base.transform.position) == "1")
		{
			base.GetComponent<Animator>().enabled = true;
			return;
		}
		base.GetComponent<Animator>().enabled = false;
		this.active = true;
		base.InvokeRepeating("Tick1000", 1f, 1f);
	}

	private void Tick1000()
	{
		if (this.active && JalvetraRuntimeUtils.DistanceToPlayer(base.transform.position) < 15f)
		{
			PositionStatesHandler.instance.SetState(base.transform.position, "1");
			AudioHandler.instance.PlaySound(688, base.transform.position);
			base.GetComponent<Animator>().enabled = true;
			this.active = false;
		}
	}

	private void Update()
	{
	}

	public bool active;
}
