/*
 * Tracks loot spawners, both runtime drops from CreateLoot and static ones read per map by
 * LoadLootSpawners, and keeps a world bag object in step with each. Tick1000 runs every second,
 * counting down disappear and respawn timers and starting the CheckVisible coroutine, which shows
 * or hides bags through ShowLootBag and HideLootBag. Player.instance.visibleLootIds records which
 * spawner ids currently have a bag, and every pass relies on it to avoid duplicates. CollectLoot
 * grants the item and either removes the spawner or holds it in respawningLoot until its timer
 * ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

public class LootHandler : MonoBehaviour
{
	/// <summary>
	/// Set in Awake to the latest instance; other code reaches the handler through it.
	/// </summary>
	public static LootHandler instance;

	/// <summary>
	/// All spawners, dynamic and static. An entry stays while its bag is hidden, respawning or out
	/// of range, and leaves only when collected without respawn or when its disappear timer
	/// expires.
	/// </summary>
	public List<LootHandler.LootSpawner> lootSpawners = new List<LootHandler.LootSpawner>();

	/// <summary>
	/// Live bag components; a destroyed bag compares equal to null in Unity, which is why the loops
	/// test for null.
	/// </summary>
	public List<Interactable_Loot> lootBags = new List<Interactable_Loot>();

	/// <summary>
	/// Collected static loot waiting to return; IsRespawning matches spawners to these by exact
	/// position.
	/// </summary>
	public List<LootHandler.RespawningLoot> respawningLoot = new List<LootHandler.RespawningLoot>();

	/// <summary>
	/// Maps whose static spawners are already loaded, so each map's data is read once.
	/// </summary>
	public List<Vector2> loadedMaps = new List<Vector2>();

	public GameObject prefab_lootBag;
	/// <summary>
	/// Next id to hand out, shared by dynamic and static spawners so their ids stay distinct.
	/// </summary>
	public int uniqueIdCounter;
	/// <summary>
	/// True while a CheckVisible pass runs, so overlapping passes exit at once.
	/// </summary>
	public bool checkInProgress;

	public List<LootHandler.DropTable> dropTables = new List<LootHandler.DropTable>();

	private void Awake()
	{
		LootHandler.instance = this;
	}
	/// <summary>
	/// Default disappear time is 120; Tick1000 decrements it once a second, so the bag lasts about
	/// two minutes.
	/// </summary>
	public LootSpawner CreateLoot(int itemId, int amount, Vector3 pos)
	{
		return this.CreateLoot(itemId, amount, pos, 120);
	}

	public LootSpawner CreateLoot(int itemId, int amount, Vector3 pos, int disappearTime)
	{
		return this.CreateLoot(itemId, amount, pos, disappearTime, false);
	}

	public LootSpawner CreateLoot(int itemId, int amount, Vector3 pos, int disappearTime, bool showGfx)
	{
		return this.CreateLoot(itemId, amount, pos, disappearTime, showGfx, false);
	}

	public LootSpawner CreateLoot(int itemId, int amount, Vector3 pos, int disappearTime, bool showGfx, bool droppedByPlayer)
	{
		return this.CreateLoot(itemId, amount, pos, disappearTime, showGfx, droppedByPlayer, -1);
	}

	public LootSpawner CreateLoot(int itemId, int amount, Vector3 pos, int disappearTime, bool showGfx, bool droppedByPlayer, int originalInventorySlotId)
	{
		return this.CreateLoot(itemId, amount, pos, disappearTime, showGfx, droppedByPlayer, originalInventorySlotId, false, -1);
	}

	/// <summary>
	/// Returns null with no side effects when the item id is unknown. Each call takes the next
	/// uniqueId, so two drops of the same item at the same spot still get separate spawners and
	/// bags.
	/// </summary>
	public LootSpawner CreateLoot(int itemId, int amount, Vector3 pos, int disappearTime, bool showGfx, bool droppedByPlayer, int originalInventorySlotId, bool deathDroppedEquipment, int originalEquipmentSlotId)
	{
		ItemHandler.Item item = ItemHandler.instance.GetItem(itemId);
		if (item != null)
		{
			LootSpawner lootSpawner = new LootSpawner();
			lootSpawner.droppedByPlayer = droppedByPlayer;
			lootSpawner.originalInventorySlotId = originalInventorySlotId;
			lootSpawner.deathDroppedEquipment = deathDroppedEquipment;
			lootSpawner.originalEquipmentSlotId = originalEquipmentSlotId;
			lootSpawner.uniqueId = this.uniqueIdCounter;
			this.uniqueIdCounter++;
			lootSpawner.itemId = itemId;
			lootSpawner.amount = amount;
			lootSpawner.pos = pos;
			lootSpawner.respawnTime = 0;
			lootSpawner.deathTimer = disappearTime;
			// Loot inside an unlocked player house gets deathTimer -1, which Tick1000 never counts
			// down, so it stays until picked up. A disappearTime of 0 also never expires, since
			// only positive timers are decremented.
			PlayerHouseHandler.PlayerHouseTemplate playerHouseAtPosition = PlayerHouseHandler.instance.GetPlayerHouseAtPosition(pos);
			if (playerHouseAtPosition != null && PlayerHouseHandler.instance.unlockedHouses.Contains(playerHouseAtPosition.houseId))
			{
				lootSpawner.deathTimer = -1;
			}
			lootSpawner.scene = Utils.GetMapPos(pos);
			this.lootSpawners.Add(lootSpawner);
			// The bag appears at once; the next CheckVisible pass skips it because ShowLootBag has
			// already recorded its id as visible.
			lootSpawner.lootbag = this.ShowLootBag(lootSpawner);
			ItemHandler.Item item2 = ItemHandler.instance.GetItem(itemId);
			// Quest-category items get effect 120 and all others 112; the effect is parented to
			// the bag so destroying the bag destroys it too.
			if (showGfx)
			{
				if (item2.itemCategory.Contains(ItemHandler.ItemCategory.questitem))
				{
					GFXHandler.instance.PlayEffect(120, lootSpawner.lootbag.transform.position, 999999f).transform.SetParent(lootSpawner.lootbag.transform);
				}
				else
				{
					GFXHandler.instance.PlayEffect(112, lootSpawner.lootbag.transform.position, 999999f).transform.SetParent(lootSpawner.lootbag.transform);
				}
			}
			return lootSpawner;
		}
		return null;
	}

	/// <summary>
	/// Builds the bag, copies the spawner's fields onto its Interactable_Loot, records the id as
	/// visible, adds a minimap icon labelled with the item name and registers the bag. The item
	/// must exist, since its name is read here.
	/// </summary>
	private GameObject ShowLootBag(LootHandler.LootSpawner w)
	{
		GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.prefab_lootBag);
		gameObject.transform.position = w.pos;
		gameObject.name = string.Concat(new string[]
		{
			"Lootbag ",
			w.itemId.ToString(),
			"(",
			w.uniqueId.ToString(),
			")"
		});
		Interactable_Loot component = gameObject.GetComponent<Interactable_Loot>();
		component.droppedByPlayer = w.droppedByPlayer;
		component.uniqueLootId = w.uniqueId;
		component.itemId = w.itemId;
		component.amount = w.amount;
		component.respawnTime = w.respawnTime;
		component.isStaticLootSpawner = w.isStaticLootSpawner;
		component.originalInventorySlotId = w.originalInventorySlotId;
		component.deathDroppedEquipment = w.deathDroppedEquipment;
		component.originalEquipmentSlotId = w.originalEquipmentSlotId;
		Player.instance.visibleLootIds.Add(w.uniqueId);
		UI_Minimap.instance.AddMapIcon(gameObject.transform, UI_Minimap.MapIconType.loot, ItemHandler.instance.GetItem(w.itemId).GetItemName() ?? "");
		this.lootBags.Add(component);
		return gameObject;
	}

	/// <summary>
	/// Clears the visible id and destroys every bag with that id, walking backwards so RemoveAt
	/// does not skip entries. The spawner itself stays in lootSpawners, so a later pass can show it
	/// again.
	/// </summary>
	public void HideLootBag(int uniqueId)
	{
		Player.instance.visibleLootIds.Remove(uniqueId);
		for (int i = this.lootBags.Count - 1; i >= 0; i--)
		{
			Interactable_Loot interactable_Loot = this.lootBags[i];
			if (interactable_Loot != null && interactable_Loot.uniqueLootId == uniqueId)
			{
				if (interactable_Loot.gameObject != null)
				{
					UI_Minimap.instance.RemoveMapIcon(interactable_Loot.gameObject.transform, UI_Minimap.MapIconType.loot);
					UnityEngine.Object.Destroy(interactable_Loot.gameObject);
				}
				JalvetraEventLogger.Instance.AddEvent("LootDisappear", interactable_Loot.itemId.ToString() ?? "");
				this.lootBags.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// Bags are checked first, then spawners; static spawners are ignored, so only runtime drops
	/// count.
	/// </summary>
	internal bool ItemIsInDroppedLootBag(int itemTypeId)
	{
		foreach (Interactable_Loot interactable_Loot in this.lootBags)
		{
			if (interactable_Loot != null && !interactable_Loot.isStaticLootSpawner && interactable_Loot.itemId == itemTypeId)
			{
				return true;
			}
		}
		foreach (LootSpawner lootSpawner in this.lootSpawners)
		{
			if (!lootSpawner.isStaticLootSpawner && lootSpawner.itemId == itemTypeId)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Adds amounts from live bags, then from spawners with no visible bag, so each drop counts
	/// once. Example: a shown 2-stack and a hidden 3-stack of one item give 2 from bags plus 3 from
	/// spawners, 5 in all.
	/// </summary>
	internal int CountItemInDroppedLootBags(int itemTypeId)
	{
		int num = 0;
		foreach (Interactable_Loot interactable_Loot in this.lootBags)
		{
			if (!interactable_Loot.isStaticLootSpawner && interactable_Loot.itemId == itemTypeId)
			{
				num += interactable_Loot.amount;
			}
		}
		foreach (LootSpawner lootSpawner in this.lootSpawners)
		{
			if (!lootSpawner.isStaticLootSpawner && lootSpawner.itemId == itemTypeId && !Player.instance.visibleLootIds.Contains(lootSpawner.uniqueId))
			{
				num += lootSpawner.amount;
			}
		}
		return num;
	}

	/// <summary>
	/// A time of -1 counts as respawning indefinitely, since Tick1000 only decrements positive
	/// times.
	/// </summary>
	public bool IsRespawning(LootSpawner w)
	{
		foreach (RespawningLoot respawningLoot in this.respawningLoot)
		{
			if (respawningLoot != null && (respawningLoot.time > 0 || respawningLoot.time == -1) && respawningLoot.pos == w.pos)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Item 146 is collectable only once quest 4 is past phase 2; otherwise a notification explains
	/// the refusal. Every other item is always collectable.
	/// </summary>
	public bool CanCollectLoot(Interactable_Loot l)
	{
		if (l.itemId == 146)
		{
			if (QuestHandler.instance.getQuestPhase(4) > 2)
			{
				return true;
			}
			UI_Notifications.instance.ShowNotification("You must defeat the Wolf first!");
			return false;
		}
		else return true;
	}

	/// <summary>
	/// Allows auto-equip only for loot flagged deathDroppedEquipment whose item type, as an
	/// integer, equals originalEquipmentSlotId, into an empty slot, with no two-handed weapon and
	/// shield clash, and when the equipment system permits it. Example: a two-handed weapon is
	/// refused while a shield is worn, and a shield while the weapon is two-handed.
	/// </summary>
	public bool CanAutoEquipDeathDroppedLoot(Interactable_Loot l)
	{
		if (l == null || !l.deathDroppedEquipment)
		{
			return false;
		}
		ItemHandler.Item item = ItemHandler.instance.GetItem(l.itemId);
		if (item == null || !item.IsEquippable())
		{
			return false;
		}
		if ((int)item.itemType != l.originalEquipmentSlotId)
		{
			return false;
		}
		PlayerEquipment.EquipmentSlot slot = Player.instance.equipment.GetSlot(item.itemType);
		if (slot == null || slot.itemId != 0)
		{
			return false;
		}
		if (item.twoHanded && Player.instance.equipment.GetEquippedItemId(ItemHandler.ItemType.shield) != 0)
		{
			return false;
		}
		if (item.itemType == ItemHandler.ItemType.shield && Player.instance.equipment.GetEquippedItem(ItemHandler.ItemType.weapon).twoHanded)
		{
			return false;
		}
		return Player.instance.equipment.CanEquipItem(l.itemId);
	}

	private bool TryAutoEquipDeathDroppedLoot(Interactable_Loot l)
	{
		if (!this.CanAutoEquipDeathDroppedLoot(l))
		{
			return false;
		}
		// When equipping succeeds, CollectLoot skips adding the item to the inventory.
		Player.instance.equipment.EquipItem(l.itemId, true);
		return true;
	}

	/// <summary>
	/// Matches the bag to its spawner by both exact position and unique id, then fires the loot
	/// event, plays a sound, hides the bag and grants the item by auto-equip or by inventory,
	/// preferring its original slot. Only the first match is handled.
	/// </summary>
	public void CollectLoot(Interactable_Loot l)
	{
		for (int i = 0; i < this.lootSpawners.Count; i++)
		{
			LootSpawner lootSpawner = this.lootSpawners[i];
			if (lootSpawner != null && l.transform.position == lootSpawner.pos && l.uniqueLootId == lootSpawner.uniqueId && this.CanCollectLoot(l))
			{
				Events.instance.TriggerLootItem(l.itemId);
				ItemHandler.Item item = ItemHandler.instance.GetItem(l.itemId);
				// Items without their own pickup sound play 479 only if they are trinkets; others
				// stay silent.
				if (item.pickupSfx != 0)
				{
					AudioHandler.instance.Play2DSound(item.pickupSfx);
				}
				else if (item.itemType == ItemHandler.ItemType.trinket)
				{
					AudioHandler.instance.Play2DSound(479);
				}
				UI_DebugTab.instance.AddItem(l.itemId, l.amount);
				this.HideLootBag(l.uniqueLootId);
				if (!this.TryAutoEquipDeathDroppedLoot(l))
				{
					UI_Inventory.instance.AddItemToPreferredSlotIfEmpty(l.itemId, l.amount, l.originalInventorySlotId);
				}
				global::Scripts.AutoMinerProV4.instance.TriggerCondition(global::Scripts.AutoMinerProV4.ConditionType.LootItem, new object[] { l.itemId });
				UI_Notifications.instance.ShowItemReceivedNotification(l.itemId, Player.instance.transform, l.transform.position);
				// Respawning loot keeps its spawner; the new entry at the same position makes
				// IsRespawning true, so CheckVisible will not redraw the bag until Tick1000 runs
				// the timer down. Example: respawnTime 60 keeps it hidden for about 60 seconds.
				if (l.respawnTime != 0)
				{
					LootHandler.instance.respawningLoot.Add(new LootHandler.RespawningLoot
					{
						itemId = l.itemId,
						pos = lootSpawner.pos,
						time = l.respawnTime,
						amount = l.amount
					});
					return;
				}
				// Loot with respawnTime 0, which includes every CreateLoot drop, is removed for
				// good.
				this.lootSpawners.Remove(lootSpawner);
				return;
			}
		}
	}

	private void Start()
	{
		// Tick1000 drives both the visibility passes and all timers, once per second from the
		// start.
		base.InvokeRepeating("Tick1000", 0f, 1f);
		this.loadLoot();
	}

	/// <summary>
	/// Linear search; returns null when no spawner has the id.
	/// </summary>
	public LootHandler.LootSpawner GetLoot(int uniqueId)
	{
		foreach (LootHandler.LootSpawner lootSpawner in this.lootSpawners)
		{
			if (lootSpawner.uniqueId == uniqueId)
			{
				return lootSpawner;
			}
		}
		return null;
	}

	/// <summary>
	/// Destroys every bag and clears the visible ids but keeps all spawners, so bags in range
	/// reappear on the next CheckVisible pass.
	/// </summary>
	public void RemoveAllLoot()
	{
		foreach (Interactable_Loot interactable_Loot in this.lootBags)
		{
			if (interactable_Loot != null)
			{
				UI_Minimap.instance.RemoveMapIcon(interactable_Loot.gameObject.transform, UI_Minimap.MapIconType.loot);
				UnityEngine.Object.Destroy(interactable_Loot.gameObject);
			}
		}
		this.lootBags.Clear();
		Player.instance.visibleLootIds.Clear();
	}

	/// <summary>
	/// Each line is item id, amount, x, y, z, respawn time and optional checks with '&amp;' in
	/// place of commas, since commas split the fields. Example: '5,2,10.5,0,3,60' gives two of item
	/// 5 at (10.5, 0, 3) returning 60 seconds after collection. Static spawners never disappear
	/// (deathTimer -1).
	/// </summary>
	public void LoadLootSpawners(Vector2 map)
	{
		if (!this.loadedMaps.Contains(map))
		{
			this.loadedMaps.Add(map);
			string[] array = FileReader.instance.ReadLootSpawners(map);

			if (array != null)
			{
				foreach (string text in array)
				{
					string[] array3 = text.Split(',', StringSplitOptions.None);
					int num = Convert.ToInt32(array3[0]);
					int num2 = Convert.ToInt32(array3[1]);
					float num3 = Utils.ConvertStringToFloat(array3[2]);
					float num4 = Utils.ConvertStringToFloat(array3[3]);
					float num5 = Utils.ConvertStringToFloat(array3[4]);
					int num6 = Convert.ToInt32(array3[5]);
					List<CBActions.CBCheck> list = new List<CBActions.CBCheck>();
					if (array3.Length > 6)
					{
						list = CBActions.instance.CreateCBChecks(array3[6].Replace('&', ','));
					}
					Vector3 position = new Vector3(num3, num4, num5);
					// Inserted at the front, so static spawners precede the drops already in the
					// list.
					this.lootSpawners.Insert(0, new LootSpawner
					{
						isStaticLootSpawner = true,
						pos = position,
						itemId = num,
						deathTimer = -1,
						scene = map,
						amount = num2,
						uniqueId = this.uniqueIdCounter,
						respawnTime = num6,
						xmlChecks = list,
						isInHouse = HouseHandler.instance.PositionIsInDisabledHouseFloor(position)
				});
					this.uniqueIdCounter++;
				}

			}
		}
	}

	/// <summary>
	/// Tests in order: within 50 units of the player, not on a disabled house floor, not a storage
	/// item reported as existing globally, the item's visibility checks for static spawners, the
	/// spawner's own checks, then quest rules for items 146 and 371. The first failing test returns
	/// false.
	/// </summary>
	public bool LootIsVisible(LootHandler.LootSpawner w)
	{
		if (!(JalvetraRuntimeUtils.DistanceToPlayer(w.pos) <= 50f))
		{
			return false;
		}
		else if (w.isInHouse && HouseHandler.instance.PositionIsInDisabledHouseFloor(w.pos))
		{
			return false;
		}
		else
		{
			ItemHandler.Item item = ItemHandler.instance.GetItem(w.itemId);
			if (w.isStaticLootSpawner && item.storageItem.Count > 0 && ItemHandler.instance.ItemExistsGlobal(item.typeId))
			{
				return false;
			}
			else
			{
				// The checks read selectedPosition, so it is set to the spawner's position first;
				// it goes back to zero only after both checks pass.
				CBActions.instance.selectedPosition = w.pos;
				if (w.isStaticLootSpawner && !CBActions.instance.CheckCBChecks(item.visibilityXmlChecks, item))
				{
					return false;
				}
				else if (!CBActions.instance.CheckCBChecks(w.xmlChecks, w))
				{
					return false;
				}
				else
				{
					CBActions.instance.selectedPosition = Vector3.zero;

					// Item 146 shows only while quest 4 is in phases 2 to 998; item 371 hides once
					// quest 41 has started and is not at 999 while the player holds one in
					// inventory or bank.
					if (w.itemId == 146)
					{
						int questPhase = QuestHandler.instance.getQuestPhase(4);
						if (questPhase <= 1 || questPhase >= 999)
						{
							return false;
						}
					}
					else if (w.itemId == 371)
					{
						int questPhase2 = QuestHandler.instance.getQuestPhase(41);
						if (questPhase2 > 0 && questPhase2 != 999 && (UI_Inventory.instance.HasItem(371) || UI_Bank.instance.HasItem(371)))
						{
							return false;
						}
					}
					return true;
				}
			}
		}
	}

	/// <summary>
	/// Shows a bag for each visible, loaded, non-respawning spawner that lacks one, and hides bags
	/// of spawners that fail. It waits 0.1 seconds per spawner, so 30 spawners take about three
	/// seconds; Count is re-read each step because the list can change during the waits.
	/// </summary>
	public IEnumerator CheckVisible()
	{
		// Tick1000 starts a pass every second; while one is still running, new ones end here.
		if (!this.checkInProgress)
		{
			this.checkInProgress = true;
			Player myC = Player.instance;
			for (int i = 0; i < this.lootSpawners.Count; i++)
			{
				LootHandler.LootSpawner x = this.lootSpawners[i];
				if (ItemHandler.instance.GetItem(x.itemId) != null)
				{
					if (this.LootIsVisible(x) && OpenWorldLoader.instance.SceneLoaded(Utils.GetMapPos(x.pos)))
					{
						if (!myC.visibleLootIds.Contains(x.uniqueId) && !this.IsRespawning(x))
						{
							this.ShowLootBag(x);
						}
					}
					else if (myC.visibleLootIds.Contains(x.uniqueId))
					{
						this.HideLootBag(x.uniqueId);
					}
				}
				yield return new WaitForSeconds(0.1f);
			}
			this.checkInProgress = false;
		}
		yield break;
	}

	/// <summary>
	/// Expired spawners are only flagged inside the loop and removed afterwards with RemoveAll, so
	/// the index loop stays valid; HideLootBag removes their bags first.
	/// </summary>
	private void Tick1000()
	{
		base.StartCoroutine(this.CheckVisible());
		for (int i = 0; i < this.lootSpawners.Count; i++)
		{
			LootHandler.LootSpawner lootSpawner = this.lootSpawners[i];
			if (lootSpawner != null && lootSpawner.deathTimer > 0)
			{
				lootSpawner.deathTimer--;
				if (lootSpawner.deathTimer <= 0)
				{
					lootSpawner.removed = true;
					this.HideLootBag(lootSpawner.uniqueId);
				}
			}
		}
		this.lootSpawners.RemoveAll((LootHandler.LootSpawner x) => x.removed);
		for (int j = 0; j < this.respawningLoot.Count; j++)
		{
			LootHandler.RespawningLoot respawningLoot = this.respawningLoot[j];
			if (respawningLoot != null && respawningLoot.time > 0)
			{
				respawningLoot.time--;
				if (respawningLoot.time <= 0)
				{
					this.respawningLoot.Remove(respawningLoot);
					// Stepping j back after Remove keeps the next entry from being skipped.
					// Negative times such as -1 are never decremented and stay in the list.
					j--;
				}
			}
		}
	}

	private void Update()
	{
	}

	/// <summary>
	/// Destroys bags lying on the given map and forgets their visible ids, leaving the spawners so
	/// the bags return when the map is loaded and in range again.
	/// </summary>
	public void UnloadScene(Vector2 scene)
	{
		for (int i = this.lootBags.Count - 1; i >= 0; i--)
		{
			Interactable_Loot interactable_Loot = this.lootBags[i];
			if (interactable_Loot != null && interactable_Loot.gameObject != null && Utils.GetMapPos(interactable_Loot.transform.position) == scene)
			{
				Player.instance.visibleLootIds.Remove(interactable_Loot.uniqueLootId);
				UI_Minimap.instance.RemoveMapIcon(interactable_Loot.gameObject.transform, UI_Minimap.MapIconType.loot);
				UnityEngine.Object.Destroy(interactable_Loot.gameObject);
				this.lootBags.RemoveAt(i);
			}
		}
	}

	/// <summary>
	/// Rebuilds dropTables from every Loot*.xml in Data/XMLs/Loot. Each element under the root loot
	/// node is a table with optional name, comma lists npcid and tags, and maps as x-y pairs, e.g.
	/// '3-4,5-6' gives maps (3,4) and (5,6).
	/// </summary>
	public void loadLoot()
	{
		this.dropTables.Clear();
		foreach (string text in Directory.GetFiles(Path.Combine(Application.dataPath, "Data/XMLs/Loot"), "Loot*.xml"))
		{
			TextAsset textAsset = new TextAsset(File.ReadAllText(text));
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.LoadXml(textAsset.text);
			foreach (object obj in ((XmlNode)xmlDocument["loot"]).ChildNodes)
			{
				XmlNode xmlNode = (XmlNode)obj;
				if (xmlNode.NodeType != XmlNodeType.Element)
				{
					continue;
				}
				LootHandler.DropTable dropTable = new LootHandler.DropTable();
				if (xmlNode.Attributes["name"] != null)
				{
					dropTable.name = xmlNode.Attributes["name"].Value;
				}
				if (xmlNode.Attributes["npcid"] != null)
				{
					foreach (string s in xmlNode.Attributes["npcid"].Value.Split(',', StringSplitOptions.None))
					{
						dropTable.npcIds.Add(Convert.ToInt32(s));
					}
				}
				if (xmlNode.Attributes["tags"] != null)
				{
					foreach (string s2 in xmlNode.Attributes["tags"].Value.Split(',', StringSplitOptions.None))
					{
						dropTable.tags.Add(Convert.ToInt32(s2));
					}
				}
				if (xmlNode.Attributes["maps"] != null)
				{
					foreach (string text2 in xmlNode.Attributes["maps"].Value.Split(',', StringSplitOptions.None))
					{
						Vector2 item = new Vector2((float)Utils.StringToInt(text2.Split('-', StringSplitOptions.None)[0]), (float)Utils.StringToInt(text2.Split('-', StringSplitOptions.None)[1]));
						dropTable.maps.Add(item);
					}
				}
				// Each child is a drop needing item and rate; minamount and maxamount default to 1
				// and checks to an empty list. A drop that fails to parse is logged and skipped,
				// but its table is still added.
				foreach (object obj2 in xmlNode.ChildNodes)
				{
					XmlNode xmlNode2 = (XmlNode)obj2;
					LootHandler.DropTableItem dropTableItem = new LootHandler.DropTableItem();
					try
					{
						dropTableItem.itemTypeId = Convert.ToInt32(xmlNode2.Attributes["item"].Value);
						dropTableItem.dropRate = Convert.ToInt32(xmlNode2.Attributes["rate"].Value);
						if (xmlNode2.Attributes["minamount"] != null)
						{
							dropTableItem.minAmount = Convert.ToInt32(xmlNode2.Attributes["minamount"].Value);
						}
						else
						{
							dropTableItem.minAmount = 1;
						}
						if (xmlNode2.Attributes["checks"] != null)
						{
							dropTableItem.checks = CBActions.instance.CreateCBChecks(xmlNode2.Attributes["checks"].Value);
						}
						else
						{
							dropTableItem.checks = new List<CBActions.CBCheck>();
						}
						if (xmlNode2.Attributes["maxamount"] != null)
						{
							dropTableItem.maxAmount = Convert.ToInt32(xmlNode2.Attributes["maxamount"].Value);
						}
						else
						{
							dropTableItem.maxAmount = 1;
						}
						dropTable.drops.Add(dropTableItem);
					}
					catch
					{
						Debug.Log("ERROR LOADING LOOT!!!!!!!! " + xmlNode2.Value);
					}
				}
				this.dropTables.Add(dropTable);
			}
		}
	}

	public List<DBObjects.RespawningLoot> SaveRespawningLoot()
	{
		List<DBObjects.RespawningLoot> list = new List<DBObjects.RespawningLoot>();
		foreach (LootHandler.RespawningLoot respawningLoot in this.respawningLoot)
		{
			list.Add(new DBObjects.RespawningLoot
			{
				pos = respawningLoot.pos,
				time = respawningLoot.time,
				itemId = respawningLoot.itemId,
				amount = respawningLoot.amount
			});
		}
		return list;
	}

	/// <summary>
	/// Entries with time 0 are skipped; the rest are appended to existing ones.
	/// </summary>
	public void LoadRespawningLoot(List<DBObjects.RespawningLoot> list)
	{
		foreach (DBObjects.RespawningLoot respawningLoot in list)
		{
			if (respawningLoot.time != 0)
			{
				LootHandler.RespawningLoot item = new LootHandler.RespawningLoot
				{
					itemId = respawningLoot.itemId,
					amount = respawningLoot.amount,
					pos = respawningLoot.pos,
					time = respawningLoot.time
				};
				this.respawningLoot.Add(item);
			}
		}
	}

	/// <summary>
	/// deathTimer holds seconds before a drop vanishes, -1 meaning never; respawnTime is the wait
	/// before collected loot reappears, 0 meaning removal on collection. NonSerialized keeps the
	/// scene object out of serialized data.
	/// </summary>
	[Serializable]
	public class LootSpawner
	{
		public Vector2 scene;
		public int uniqueId;
		public int itemId;
		public int amount;
		public Vector3 pos;
		public int deathTimer;
		public int respawnTime;
		[NonSerialized]
		public GameObject lootbag;
		public bool isStaticLootSpawner;
		/// <summary>
		/// Set when the spawner loads; LootIsVisible still rechecks the floor's current state.
		/// </summary>
		public bool isInHouse;
		internal bool removed;
		internal bool droppedByPlayer;
		public bool deathDroppedEquipment;
		public List<CBActions.CBCheck> xmlChecks = new List<CBActions.CBCheck>();
		/// <summary>
		/// -1 is the default when no original slot is given.
		/// </summary>
		public int originalInventorySlotId = -1;
		public int originalEquipmentSlotId = -1;
	}

	/// <summary>
	/// time holds seconds left, -1 for an indefinite hold; pos must equal the spawner's position
	/// exactly for IsRespawning to match.
	/// </summary>
	[Serializable]
	public class RespawningLoot
	{
		public int itemId;
		public int amount;
		public int time;
		public Vector3 pos;
	}

	/// <summary>
	/// npcIds, tags and maps stay empty when their attribute is absent.
	/// </summary>
	public class DropTable
	{
		public string name;
		internal List<int> npcIds = new List<int>();

		internal List<int> tags = new List<int>();

		public List<Vector2> maps = new List<Vector2>();

		internal List<LootHandler.DropTableItem> drops = new List<LootHandler.DropTableItem>();
	}

	public class DropTableItem
	{
		internal int itemTypeId;

		internal int dropRate;

		internal int minAmount;

		internal int maxAmount;

		public List<CBActions.CBCheck> checks = new List<CBActions.CBCheck>();
	}
}
