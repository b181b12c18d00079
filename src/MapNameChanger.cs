/*
 * Replaces the minimap area name with mapName while Utils.ColliderContainsPoint holds for this
 * transform and the checks pass, and restores the current map's name once it stops holding. Check
 * polls every half second, does nothing during dialogue or cinematics, and uses active so each
 * change is applied once.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

public class MapNameChanger : MonoBehaviour
{
	public string mapName;

	public List<CBActions.CBCheck> xmlChecks = new List<CBActions.CBCheck>();

	public string checks;

	private bool active;

	private void Start()
	{
		this.xmlChecks = CBActions.instance.CreateCBChecks(this.checks);
		base.InvokeRepeating("Check", 0f, 0.5f);
	}

	private void Check()
	{
		if (!DialogueHandler.instance.dialogueActive && !CinematicMaster3000.instance.CinematicActive())
		{
			if (Utils.ColliderContainsPoint(base.transform))
			{
				if (!this.active && CBActions.instance.CheckCBChecks(this.xmlChecks, this))
				{
					UI_Minimap.instance.text_area.SetText(this.mapName);
					UI_Minimap.instance.customMapName = true;
					this.active = true;
					return;
				}
			}
			else if (this.active)
			{
				this.active = false;
				UI_Minimap.instance.customMapName = false;
				UI_Minimap.instance.text_area.SetText(EnvironmentAreaHandler.instance.currentMap.name);
			}
		}
	}

	private void Update()
	{
	}
}
