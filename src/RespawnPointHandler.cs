/*
 * Keeps the respawn points read from XML files and picks where the player comes back after death.
 * Start loads the points, samples the player's outdoor position every two seconds and starts a
 * one-second tick that counts down the death marker and the dropped-items multiplier. The first
 * Update puts each searchable point on the minimap. GetRespawnPoint tries fixed quest and map
 * cases by list index first, and otherwise takes the nearest point whose checks pass.
 */
using Assets.Scripts.UI;
using System.Collections.Generic;
using System;
using System.Xml;
using System.IO;
using UnityEngine;

public class RespawnPointHandler : MonoBehaviour
{
	public static RespawnPointHandler instance; // Singleton
	public List<RespawnPoint> respawnPoints = new List<RespawnPoint>();
	public Vector3 lastWorldPosition; // Last known "overworld" position
	public int showDeathLocationTimer;
	public Vector3 showDeathLocationPosition;
	public int itemsDroppedOnDeathMultiplier;
	public int itemsDroppedOnDeathMultiplierTimer;

	private void Awake()
	{
		instance = this;
	}

	private void SaveLastGroundPosition()
	{
		// Indoor maps are skipped, so the stored value stays the last outdoor position, which
		// GetRespawnPoint falls back on.
		if (!MapsHandler.instance.GetMap().indoors)
		{
			lastWorldPosition = Utils.PlayerPosition();
		}
	}

	private bool latestart;

	private void Start()
	{
		InvokeRepeating("SaveLastGroundPosition", 0f, 2f);
		LoadRespawnPoints();

		InvokeRepeating("Tick1000", 2f, 1f);
	}

	/// <summary>
	/// Restores the death marker countdown and position from the current save, so call it once the
	/// save is loaded; the HUD icon is recreated only if time was left.
	/// </summary>
	public void Load()
	{
		showDeathLocationTimer = SaveHandler.instance.currentSave.deathLocationTimer;
		showDeathLocationPosition = SaveHandler.instance.currentSave.deathLocationPosition;
		if (showDeathLocationTimer > 0)
		{
			CreateDeathLocationIcon();
		}
	}

	private void Tick1000()
	{
		// The multiplier drops by one every 600 one-second ticks: multiplier 2 with timer 600
		// reaches 1 after 600 s and 0 after another 600 s, after which nothing changes.
		if (itemsDroppedOnDeathMultiplier > 0)
		{
			itemsDroppedOnDeathMultiplierTimer -= 1;
			if (itemsDroppedOnDeathMultiplierTimer <= 0)
			{
				itemsDroppedOnDeathMultiplier -= 1;
				itemsDroppedOnDeathMultiplierTimer = 600;
			}
		}

		if (showDeathLocationTimer > 0)
		{
			showDeathLocationTimer -= 1;
			if (showDeathLocationTimer <= 0)
			{
				UI_HUDIcons.instance.RemoveAllIconsByName("DeathLocation");
			}
		}
	}

	internal void CreateDeathLocationIcon()
	{
		// The empty GameObject serves only as the HUD icon's anchor at the saved death position.
		GameObject deathMarker = new GameObject("DeathLocation");
		deathMarker.transform.position = showDeathLocationPosition;
		UI_HUDIcons.Icon icon = UI_HUDIcons.instance.Add("DeathLocation", "Death location", deathMarker.transform, Vector3.zero);
		icon.viewDistance = 150f;
		icon.image_icon.SetMaterial("Blinking");
		icon.image_icon.AddRightClickDown(UI_RightClickMenu.instance.Activate, new object[] { new RightClickPacket() });
	}

	public void LoadRespawnPoints()
	{
		// Loop through files starting with "RespawnPoints"
		string[] filesInDir = Directory.GetFiles(Path.Combine(Application.dataPath, "Data/XMLs/RespawnPoints"), "RespawnPoints*.xml");
		foreach (string filePath in filesInDir)
		{
			TextAsset textAsset = new TextAsset(File.ReadAllText(filePath));
			XmlDocument xmldoc = new XmlDocument();
			xmldoc.LoadXml(textAsset.text);
			foreach (XmlNode node in xmldoc["locations"].ChildNodes)
			{
				RespawnPoint loc = new RespawnPoint();
				loc.name = Utils.GetXmlString(node, "name");
				loc.pos = Utils.StringToVector3(Utils.GetXmlString(node, "pos"));
				loc.generatedChecks = CBActions.instance.CreateCBChecks(Utils.GetXmlString(node, "checks"));
				// The tag only needs to be present. Such points are skipped by the distance search
				// and get no minimap icon, so they are reached only by index.
				if (Utils.hasXml(node, "disabledistancecheck"))
				{
					loc.disableDistanceCheck = true;
				}
				respawnPoints.Add(loc);
			}
		}
	}

	public RespawnPoint GetRespawnPoint()
	{
		if (QuestHandler.instance.getQuestPhase(56) != 999)
		{
			return respawnPoints[0];
		}
		else if (QuestHandler.instance.getQuestPhase(73) == 1 || QuestHandler.instance.getQuestPhase(73) == 2)
		{
			return respawnPoints[1];
		}
		else if (QuestHandler.instance.getQuestPhase(1) == 0)
		{
			return respawnPoints[3]; // Hiergard
		}

		// Bucky stock inside Carrot Rebalance residence
		Vector2 playerMapPos = Utils.GetMapPos(Player.instance.transform.position);
		if (playerMapPos.x >= 20 && playerMapPos.x <= 27 && playerMapPos.y >= 6 && playerMapPos.y <= 10)
		{
			if (QuestHandler.instance.getQuestPhase(112) < 8)
				return respawnPoints[5];
			return respawnPoints[17];
		}

		// Find closest respawn point
		Vector3 playerPosition;
		if (MapsHandler.instance.GetMap(Utils.GetMapPos(Player.instance.transform.position)).respawnPointMap.HasValue)
		{
			Vector2 respawnMap = MapsHandler.instance.GetMap(Utils.GetMapPos(Player.instance.transform.position)).respawnPointMap.Value;
			// Maps with a set respawn map search from the centre of that map cell instead of from
			// the player: respawn map (3, 4) gives (350, 0, 450).
			playerPosition = new Vector3(respawnMap.x * 100f + 50f, 0f, respawnMap.y * 100f + 50f);
		}
		else
		{
			playerPosition = lastWorldPosition;
		}

		float shortestDistance = float.MaxValue;
		RespawnPoint closestPoint = null;
		foreach (RespawnPoint point in respawnPoints)
		{
			if (CBActions.instance.CheckCBChecks(point.generatedChecks, this) && !point.disableDistanceCheck)
			{
				float distance = Vector3.Distance(playerPosition, point.pos);
				if (distance < shortestDistance)
				{
					shortestDistance = distance;
					closestPoint = point;
				}
			}
		}

		// Stays null when no point both passes its checks and allows the distance search.
		return closestPoint;
	}

	private void Update()
	{
		// Create map markers
		if (!latestart)
		{
			// Icons are created once, on the first frame, after Start has loaded the points.
			latestart = true;
			foreach (RespawnPoint point in respawnPoints)
			{
				if (!point.disableDistanceCheck)
				{
					GameObject pointObj = new GameObject("respawnpoint");
					pointObj.transform.position = point.pos;
					UI_Minimap.instance.AddMapIcon(pointObj.transform, UI_Minimap.MapIconType.custom, "MinimapIcons/Graveyard", 32, "Respawn point: " + point.name);
				}
			}
		}
	}

	[Serializable]
	public class RespawnPoint
	{
		public Vector3 pos;
		public string name;
		public bool disableDistanceCheck;

		public string checks;
		public List<CBActions.CBCheck> generatedChecks = new List<CBActions.CBCheck>();
	}

	public class RightClickPacket
	{

	}
}
