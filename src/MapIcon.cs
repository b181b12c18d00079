/*
 * Places a marker on the minimap, the world map or both, as an icon or a text label, depending on
 * iconType. Start parses the checks string; with no checks the marker is added once and never
 * removed, otherwise Check runs every three seconds after a one-second delay, adding the marker
 * while the checks pass and removing it from both maps while they fail.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Assets._GameAssets.Scripts.UI;
using UnityEngine;

public class MapIcon : MonoBehaviour
{
	/// <summary>
	/// Chooses the route: mapText goes to the minimap, worldMapText to both maps, worldMapIcon to
	/// the world map as an icon, any other type to the minimap as an icon.
	/// </summary>
	public UI_Minimap.MapIconType iconType = UI_Minimap.MapIconType.custom;

	public int iconSize = 24;

	public string icon = "MinimapIcons/";

	public string text;

	public string hoverText;

	public int fontSize = 24;

	public List<CBActions.CBCheck> generatedChecks = new List<CBActions.CBCheck>();

	public string checks;

	private void Start()
	{
		this.generatedChecks = CBActions.instance.CreateCBChecks(this.checks);
		if (this.generatedChecks.Count == 0)
		{
			if (this.iconType == UI_Minimap.MapIconType.mapText)
			{
				UI_Minimap.instance.AddMapText(base.transform, this.fontSize, this.text);
				return;
			}
			if (this.iconType == UI_Minimap.MapIconType.worldMapText)
			{
				UI_Minimap.instance.AddWorldMapText(base.transform, this.fontSize, this.text);
				UI_WorldMap.instance.AddWorldMapText(base.transform, this.fontSize, this.text);
				return;
			}
			if (this.iconType == UI_Minimap.MapIconType.worldMapIcon)
			{
				UI_WorldMap.instance.AddWorldMapIcon(base.transform, this.icon, this.iconSize, this.text);
				return;
			}
			UI_Minimap.instance.AddMapIcon(base.transform, this.iconType, this.icon, this.iconSize, this.hoverText);
			return;
		}
		else
		{
			base.InvokeRepeating("Check", 1f, 3f);
			return;
		}
	}

	private void Check()
	{
		// The checks receive this component as their context object.
		if (CBActions.instance.CheckCBChecks(this.generatedChecks, this))
		{
			if (this.iconType == UI_Minimap.MapIconType.mapText)
			{
				UI_Minimap.instance.AddMapText(base.transform, this.fontSize, this.text);
				return;
			}
			if (this.iconType == UI_Minimap.MapIconType.worldMapText)
			{
				UI_Minimap.instance.AddWorldMapText(base.transform, this.fontSize, this.text);
				UI_WorldMap.instance.AddWorldMapText(base.transform, this.fontSize, this.text);
				return;
			}
			if (this.iconType == UI_Minimap.MapIconType.worldMapIcon)
			{
				UI_WorldMap.instance.AddWorldMapIcon(base.transform, this.icon, this.iconSize, this.text);
				return;
			}
			UI_Minimap.instance.AddMapIcon(base.transform, this.iconType, this.icon, this.iconSize, this.hoverText);
			return;
		}
		else
		{
			UI_Minimap.instance.RemoveMapIcon(base.transform, this.iconType);
			UI_WorldMap.instance.RemoveMapIcon(base.transform, this.iconType);
			return;
		}
	}

	private void Update()
	{
	}

	private void OnDrawGizmos()
	{
	}
}
