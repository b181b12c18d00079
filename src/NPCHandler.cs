/*
 * Manages non-player characters. It parses NPC templates from XML files and spawner records from
 * JSON lines, then works out each second which spawners near the player should have a live NPC,
 * creating or destroying NPC objects to match. Awake publishes the singleton, and ManualStart must
 * then run once: it loads templates and starts repeating timers for the quarter-second AI tick,
 * the one-second respawn countdown and the one-second visibility pass. Spawners accumulate per map
 * through the LoadNpcSpawners coroutine. Live NPCs sit in activeNpcs, mirrored by ids in
 * Player.visibleNpcIds. Interaction routes a click to events, a default dialogue or a long
 * per-type branch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Assets.Scripts.Handlers;
using Scripts;
using UnityEngine;

public class NPCHandler : MonoBehaviour
{
	/// <summary>
	/// Sets the static instance in Awake, before any Start runs. Several methods here, such as
	/// GetNearbyNpcs and RespawnNpcsInMap, read through NPCHandler.instance rather than this, so
	/// they rely on it being set.
	/// </summary>
	private void Awake()
	{
		NPCHandler.instance = this;
	}

	/// <summary>
	/// Must run after NPCAI.instance exists, because behaviour cycles are loaded first and template
	/// parsing asks NPCAI for behaviours. Templates load synchronously here, before any timer can
	/// fire. The first visibility pass is at 2.1 seconds, the AI tick at 5 and the respawn
	/// countdown at 5.1.
	/// </summary>
	public void ManualStart()
	{
		NPCAI.instance.LoadCycles();
		this.LoadNpcTemplates();
		// InvokeRepeating looks the methods up by name string, so renaming Tick250, Tick1000 or
		// CheckVisibleNpcs silently stops the timer that calls it.
		base.InvokeRepeating("Tick250", 5f, 0.25f);
		base.InvokeRepeating("Tick1000", 5.1f, 1f);
		base.InvokeRepeating("CheckVisibleNpcs", 2.1f, 1f);
		// Only the id list is rebuilt from scratch. npcSpawnerPositions is not cleared, so
		// positions from an earlier call stay and only type ids not yet present are added.
		this.npcSpawnerIds.Clear();
		// Every line of every .txt file in Data/Spawners is taken as one JSON spawner record. The
		// lines of all files are concatenated, so which file a line came from does not matter.
		foreach (string text in this.ReadFileLines(Application.dataPath + "/Data/Spawners"))
		{
			// A line that fails to parse, or yields no object, ends in the empty catch and is
			// skipped with no record of the failure.
			try
			{
				CBNPCSpawner.Spawner spawner = JsonUtility.FromJson<CBNPCSpawner.Spawner>(text);
				// The id list keeps duplicates when several spawners share a type. The dictionary
				// keeps only the first position seen for each type, and FindNpcSpawnerPosition
				// returns that position.
				this.npcSpawnerIds.Add(spawner.npcId);
				if (!this.npcSpawnerPositions.ContainsKey(spawner.npcId))
				{
					this.npcSpawnerPositions.Add(spawner.npcId, spawner.pos);
				}
			}
			catch
			{
			}
		}
	}
	/// <summary>
	/// Collects the lines of the top-level .txt files in the directory, in the file order
	/// Directory.GetFiles returns; subdirectories are not searched. A missing directory makes
	/// GetFiles throw, and ManualStart does not catch that.
	/// </summary>
	private List<string> ReadFileLines(string directoryPath)
	{
		List<string> allLines = new List<string>();

		// Iterate through all .txt files in the specified directory
		foreach (string filePath in Directory.GetFiles(directoryPath, "*.txt"))
		{
			// Read all lines from the current file and add them to the list
			string[] linesInFile = File.ReadAllLines(filePath);
			allLines.AddRange(linesInFile);
		}

		return allLines;
	}

	/// <summary>
	/// A respawn entry blocks its type while its countdown is positive. When time is -1 it blocks
	/// permanently, because Tick1000 only decrements positive values. An entry at 0 no longer
	/// counts, even if it is still listed.
	/// </summary>
	public bool IsRespawning(int typeId)
	{
		foreach (NPCHandler.RespawningNpc respawningNpc in this.respawningNpcs)
		{
			if (typeId == respawningNpc.npcTypeId && (respawningNpc.time > 0 || respawningNpc.time == -1))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Narrows the test to one spawn point. Vector3 == is approximate, so the stored pos must match
	/// the spawner's startingPosition to within floating-point error. CheckVisibleNpcs uses this
	/// overload, so one spawner can stay empty while the same type appears at other spawners.
	/// </summary>
	public bool IsRespawning(int typeId, Vector3 pos)
	{
		foreach (NPCHandler.RespawningNpc respawningNpc in this.respawningNpcs)
		{
			if (typeId == respawningNpc.npcTypeId && (respawningNpc.time > 0 || respawningNpc.time == -1) && respawningNpc.pos == pos)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Takes the next id from the shared counter, which LoadNpcSpawners also advances, so ad hoc
	/// NPCs and spawner NPCs draw from one sequence. The result is marked instantiated. The final
	/// loop of CheckVisibleNpcs therefore removes it once its scene unloads or its starting point
	/// is out of range.
	/// </summary>
	public NPC SpawnNpc(int typeId, Vector3 pos)
	{
		int num = this.uniqueIdCounter;
		this.uniqueIdCounter++;
		return this.SpawnNpc(num, typeId, pos, 0f, true, 0, "");
	}

	/// <summary>
	/// Same as above, but the caller picks the instantiated flag. With false, the NPC is exempt
	/// from the removal loop at the end of CheckVisibleNpcs.
	/// </summary>
	public NPC SpawnNpc(int typeId, Vector3 pos, bool instantiated)
	{
		int num = this.uniqueIdCounter;
		this.uniqueIdCounter++;
		return this.SpawnNpc(num, typeId, pos, 0f, instantiated, 0, "");
	}

	/// <summary>
	/// Creates a bare GameObject, places it, adds the NPC component, and registers the NPC in both
	/// Player.visibleNpcIds and activeNpcs. Nothing here checks whether uniqueId is already in use,
	/// so callers must supply an id that is not live.
	/// </summary>
	public NPC SpawnNpc(int uniqueId, int typeId, Vector3 pos, float rot = 0f, bool instantiated = false, int levelOverride = 0, string npcName = "")
	{
		GameObject gameObject = new GameObject("NPC_" + typeId.ToString());
		// Casts down from 2 units above the requested point to find walkable ground. If the hit is
		// within 1.5 units the NPC snaps to it; otherwise the raw position stays. Example: for pos
		// at height 10, a hit at 9.2 is 0.8 away and is used, while a hit at 5 is 5 away and is
		// ignored.
		Vector3 v = RaycastsHandler.instance.RaycastWalkableTerrainDown(pos + new Vector3(0f, 2f, 0f));
		if (Vector3.Distance(pos, v) > 1.5f)
		{
			gameObject.transform.position = pos;
		}
		else
		{
			gameObject.transform.position = v;
		}
		// A rotation of exactly 0 means unset and gets a random whole-degree yaw from 0 to 359,
		// because integer Random.Range excludes its upper bound. A spawner that really wants 0
		// degrees therefore gets a random yaw.
		gameObject.transform.rotation = Quaternion.Euler(0f, (rot == 0f) ? ((float)UnityEngine.Random.Range(0, 360)) : rot, 0f);
		Player.instance.visibleNpcIds.Add(uniqueId);
		NPC npc = gameObject.AddComponent<NPC>();
		// startingPosition keeps the requested point, not the snapped one. The distance checks in
		// CheckVisibleNpcs measure from this value.
		npc.startingPosition = pos;
		npc.uniqueId = uniqueId;
		npc.npcTypeId = typeId;
		npc.instantiated = instantiated;
		npc.level = levelOverride;
		npc.npcName = npcName;
		// Component.name writes through to the GameObject, replacing the NPC_ name given at
		// creation with npcName.
		npc.name = npcName;
		// SetupNpc runs after every field above is assigned. The NPC joins activeNpcs only
		// afterwards, and Tick250 also checks npc.setup before ticking it.
		npc.SetupNpc();
		this.activeNpcs.Add(npc);
		return npc;
	}

	/// <summary>
	/// Goes through NPC.Death with a null argument instead of destroying the object, so the NPC's
	/// own death handling decides what happens next. An unknown id does nothing.
	/// </summary>
	public void KillNpc(int uniqueId)
	{
		NPC npc = this.GetNpc(uniqueId);
		if (npc != null)
		{
			npc.Death(null);
		}
	}

	/// <summary>
	/// Destroy takes effect at the end of the frame, so the list and the visible-id set are cleared
	/// straight away. Afterwards, the next visibility pass may spawn any in-range spawner again.
	/// </summary>
	public void RemoveAllNpcs()
	{
		foreach (NPC npc in this.activeNpcs)
		{
			UnityEngine.Object.Destroy(npc.gameObject);
		}
		Player.instance.visibleNpcIds.Clear();
		this.activeNpcs.Clear();
	}

	/// <summary>
	/// Removes the id from the visible set before the lookup, so even an id with no live NPC is
	/// cleared. Its spawner then becomes eligible to spawn on the next pass.
	/// </summary>
	public void RemoveNpc(int uniqueId)
	{
		// Because the spawner loop in CheckVisibleNpcs only spawns ids missing from this set, this
		// line is what allows a later respawn.
		Player.instance.visibleNpcIds.Remove(uniqueId);
		NPC npc = this.GetNpc(uniqueId);
		if (npc != null)
		{
			this.activeNpcs.Remove(npc);
			UnityEngine.Object.Destroy(npc.gameObject);
			return;
		}
		Debug.Log("NPC " + uniqueId.ToString() + " not found");
	}

	/// <summary>
	/// A linear scan that returns the first NPC with the uniqueId, or null. The cost grows with the
	/// number of live NPCs, and RemoveNpc and KillNpc both call it.
	/// </summary>
	public NPC GetNpc(int uniqueId)
	{
		foreach (NPC npc in this.activeNpcs)
		{
			if (npc.uniqueId == uniqueId)
			{
				return npc;
			}
		}
		return null;
	}

	/// <summary>
	/// Uses strict less-than, so an NPC exactly at range is excluded. Entries whose objects were
	/// destroyed compare equal to null under Unity's overloaded ==, and are skipped.
	/// </summary>
	public List<Unit> GetNearbyNpcs(Vector3 from, float range)
	{
		List<Unit> list = new List<Unit>();
		foreach (NPC npc in NPCHandler.instance.activeNpcs)
		{
			if (npc != null && Vector3.Distance(from, npc.transform.position) < range)
			{
				list.Add(npc);
			}
		}
		return list;
	}

	/// <summary>
	/// Measures from the given unit's position. If that unit is itself a listed NPC, it is
	/// included, because its distance of 0 is below any positive range.
	/// </summary>
	public List<Unit> GetNearbyNpcs(Unit n, float range)
	{
		List<Unit> list = new List<Unit>();
		foreach (NPC npc in NPCHandler.instance.activeNpcs)
		{
			if (npc != null && Vector3.Distance(n.transform.position, npc.transform.position) < range)
			{
				list.Add(npc);
			}
		}
		return list;
	}

	/// <summary>
	/// Unlike GetNpc, this skips destroyed entries, so it returns false for an NPC whose object is
	/// gone even while it is still listed.
	/// </summary>
	public bool NpcIsActive(int uniqueId)
	{
		foreach (NPC npc in this.activeNpcs)
		{
			if (npc != null && npc.uniqueId == uniqueId)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the first spawner whose startingPosition equals the point under Vector3's
	/// approximate equality. RespawnNpc calls it with the stored respawn position.
	/// </summary>
	private NPCHandler.NPCSpawner GetNpcSpawner(Vector3 startingPos)
	{
		foreach (NPCHandler.NPCSpawner npcspawner in this.npcSpawners)
		{
			if (npcspawner.startingPosition == startingPos)
			{
				return npcspawner;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the first spawner of the type in list order. Because LoadNpcSpawners inserts at the
	/// front, that is the spawner from the most recently loaded map.
	/// </summary>
	private NPCHandler.NPCSpawner GetNpcSpawner(int npcTypeId)
	{
		foreach (NPCHandler.NPCSpawner npcspawner in this.npcSpawners)
		{
			if (npcspawner.typeId == npcTypeId)
			{
				return npcspawner;
			}
		}
		return null;
	}

	/// <summary>
	/// A spawner is visible only if every gate passes, in this order: the template's visibility
	/// checks, the quality and background-NPC options, the spawner's own checks, its map scene
	/// being loaded, and, for spawners in a house, the floor not being disabled. A type with no
	/// template skips the template gates.
	/// </summary>
	public bool NpcSpawnerIsVisible(NPCHandler.NPCSpawner n)
	{
		if (n == null)
		{
			Debug.LogError("Npc spawner null?");
		}
		int typeId = n.typeId;
		NPCHandler.NPCTemplate npcTemplate = this.getNpcTemplate(typeId);
		if (npcTemplate != null)
		{
			// Template checks run first, so a type hidden by its template is hidden at every one
			// of its spawners.
			if (!CBActions.instance.CheckCBChecks(npcTemplate.visibilityChecks, npcTemplate))
			{
				return false;
			}
			// In low quality mode, NPCs that can neither fight nor be interacted with count as
			// background and are not shown.
			if (CBDebug.instance.lowQuality && !npcTemplate.canFight && !npcTemplate.interactable)
			{
				return false;
			}
			// The background-NPC option hides the same kind of NPC, unless the template sets
			// donthide or a cinematic is active.
			if (VideoOptions.instance.options.disableBackgroundNpcs && !npcTemplate.canFight && !npcTemplate.interactable && !npcTemplate.dontHideBgCharacter && !CinematicMaster3000.instance.CinematicActive())
			{
				return false;
			}
		}
		// The house floor test runs last, and only for spawners flagged at load time as inside a
		// house.
		return CBActions.instance.CheckCBChecks(n.visibilityChecks, n) && OpenWorldLoader.instance.SceneLoaded(Utils.GetMapPos(n.startingPosition)) && (!n.isInHouse || !HouseHandler.instance.PositionIsInDisabledHouseFloor(n.startingPosition));
	}

	/// <summary>
	/// A parameterless overload exists because InvokeRepeating cannot pass arguments. The timer
	/// therefore always runs the pass with the load limit applied.
	/// </summary>
	public void CheckVisibleNpcs()
	{
		this.CheckVisibleNpcs(false);
	}

	/// <summary>
	/// Reconciles spawners with live NPCs. Spawners that are in range and visible get an NPC;
	/// spawners that fail their checks or are too far lose theirs. Finally, instantiated NPCs whose
	/// scene unloaded or whose starting point is out of range are removed. Spawns and
	/// spawner-driven removals together count against one per-pass limit, which spreads a large
	/// batch of changes over several seconds.
	/// </summary>
	public void CheckVisibleNpcs(bool ignoreNpcLoadLimit)
	{
		if (EnvironmentAreaHandler.instance.currentMap == null)
		{
			return;
		}
		// While the open world is loading, the pass is skipped. A caller passing
		// ignoreNpcLoadLimit runs it anyway.
		if (OpenWorldLoader.instance.IsLoading() && !ignoreNpcLoadLimit)
		{
			return;
		}
		// A map view distance of 0 means unset and falls back to 50 units. Low quality then caps
		// the distance at 10. For example, a map set to 80 gives 80 normally and 10 in low
		// quality.
		this.npcVisibilityDistance = ((EnvironmentAreaHandler.instance.currentMap.npcviewdistance == 0) ? 50 : EnvironmentAreaHandler.instance.currentMap.npcviewdistance);
		if (CBDebug.instance.lowQuality)
		{
			this.npcVisibilityDistance = Mathf.Clamp(this.npcVisibilityDistance, 0, 10);
		}
		Player instance = Player.instance;
		Transform transform = OpenWorldLoader.instance.player.transform;
		// Development builds can turn spawning off with a saved preference set to 1. This check
		// comes after npcVisibilityDistance is computed, so that field is still refreshed.
		if (GameHandler.devBuild && PlayerPrefs.GetInt("DontLoadNpcs") == 1)
		{
			return;
		}
		int num = 0;
		// ignoreNpcLoadLimit substitutes a limit so large that the loop never stops early. The
		// loop breaks only once the count exceeds the limit, so a limit of 5 allows 6 spawns or
		// removals in one pass.
		int num2 = ignoreNpcLoadLimit ? 420691337 : VideoOptions.instance.options.npcLoadLimit;
		foreach (NPCHandler.NPCSpawner npcspawner in this.npcSpawners)
		{
			bool flag = false;
			// A template's nonzero viewdistance overrides the map distance for that type. Distance
			// is measured from the player to the spawner's starting point, not to where the NPC
			// has since walked.
			if (this.npcViewDistances.ContainsKey(npcspawner.typeId) && this.npcViewDistances[npcspawner.typeId] != 0)
			{
				if (Vector3.Distance(transform.position, npcspawner.startingPosition) < (float)this.npcViewDistances[npcspawner.typeId])
				{
					flag = true;
				}
			}
			else if (Vector3.Distance(transform.position, npcspawner.startingPosition) < (float)this.npcVisibilityDistance)
			{
				flag = true;
			}
			if (flag)
			{
				if (this.NpcSpawnerIsVisible(npcspawner))
				{
					// Spawns only if the spawner's own checks pass, its uniqueId is not already
					// visible, and no respawn timer runs for that type at this exact position. The
					// visible-id test is what stops a second copy from being created each second.
					if (CBActions.instance.CheckCBChecks(npcspawner.spawnerChecks, npcspawner) && !instance.visibleNpcIds.Contains(npcspawner.uniqueId) && !this.IsRespawning(npcspawner.typeId, npcspawner.startingPosition))
					{
						ErrorLogger.Instance.HandleLog("NpcSpawn " + npcspawner.typeId.ToString() + " (" + npcspawner.uniqueId.ToString() + ")", "", LogType.Log);
						// Passes instantiated as false, so the final drift loop skips this NPC and
						// only the spawner branches below remove it.
						NPC npc = this.SpawnNpc(npcspawner.uniqueId, npcspawner.typeId, npcspawner.startingPosition, npcspawner.rotation, false, npcspawner.level, npcspawner.npcName);
						// A nonzero idle animation on the spawner overrides the template's, and is
						// applied after setup has run.
						if (npcspawner.anim_idle != 0)
						{
							npc.animations.anim_idle = npcspawner.anim_idle;
						}
						num++;
						if (num > num2)
						{
							break;
						}
					}
				}
				else if (instance.visibleNpcIds.Contains(npcspawner.uniqueId))
				{
					// A spawner that is in range but fails its checks loses its NPC at once. This
					// lets changes in checked state hide an NPC that is already standing in the
					// world.
					Debug.Log(string.Concat(new string[]
					{
						"Hiding npc ",
						npcspawner.typeId.ToString(),
						" ",
						npcspawner.uniqueId.ToString(),
						", checks failed"
					}));
					this.RemoveNpc(npcspawner.uniqueId);
					num++;
					if (num > num2)
					{
						break;
					}
				}
			}
			else if (instance.visibleNpcIds.Contains(npcspawner.uniqueId))
			{
				// An out-of-range spawner with a live NPC has it removed, and the removal counts
				// against the same per-pass limit as spawns.
				Debug.Log(string.Concat(new string[]
				{
					"Hiding npc ",
					npcspawner.typeId.ToString(),
					" ",
					npcspawner.uniqueId.ToString(),
					", too far"
				}));
				this.RemoveNpc(npcspawner.uniqueId);
				num++;
				if (num > num2)
				{
					break;
				}
			}
		}
		// Only NPCs created with instantiated true are examined here. This covers those made by
		// SpawnNpc(typeId, pos), which no spawner branch above tracks.
		for (int i = 0; i < this.activeNpcs.Count; i++)
		{
			NPC npc2 = this.activeNpcs[i];
			// The scene test uses the NPC's current position, but the distance test uses its
			// starting point, and only when disableDistanceVisibilityCheck is off. This uses the
			// map distance, not any per-type viewdistance.
			if (npc2 != null && npc2.instantiated && (!OpenWorldLoader.instance.SceneLoaded(Utils.GetMapPos(npc2.transform.position)) || (!npc2.disableDistanceVisibilityCheck && Vector3.Distance(transform.position, npc2.startingPosition) > (float)this.npcVisibilityDistance)))
			{
				this.RemoveNpc(npc2.uniqueId);
			}
		}
	}

	/// <summary>
	/// A coroutine that waits 2 seconds and then adds a map's spawners, once per map. Each parsed
	/// line becomes an NPCSpawner whose checks are compiled here rather than on every visibility
	/// pass.
	/// </summary>
	public IEnumerator LoadNpcSpawners(Vector2 map)
	{
		yield return new WaitForSeconds(2f);
		// The map is marked loaded before the file is read, so a later call for the same map,
		// including one already waiting, adds nothing.
		if (!this.loadedMaps.Contains(map))
		{
			this.loadedMaps.Add(map);
			Debug.Log("Loading npcs for map " + map.ToString());
			// A null result adds no spawners, but the map still stays in loadedMaps.
			string[] array = FileReader.instance.ReadNpcSpawners(map);
			if (array != null)
			{
				string[] array2 = array;
				for (int i = 0; i < array2.Length; i++)
				{
					try
					{
						CBNPCSpawner.Spawner spawner = JsonUtility.FromJson<CBNPCSpawner.Spawner>(array2[i]);
						// House membership is computed once here and cached on the spawner.
						// NpcSpawnerIsVisible reads the flag to decide whether to run the floor
						// check.
						bool isInHouse = HouseHandler.instance.PositionIsInHouse(spawner.pos);
						// Inserting at index 0 puts the latest map's spawners first in every later
						// scan, including GetNpcSpawner and FindNpcSpawnerById.
						this.npcSpawners.Insert(0, new NPCHandler.NPCSpawner
						{
							typeId = spawner.npcId,
							rotation = spawner.rot,
							startingPosition = spawner.pos,
							uniqueId = this.uniqueIdCounter,
							level = spawner.level,
							anim_idle = spawner.anim_idle,
							npcName = spawner.npcName,
							visibilityChecks = CBActions.instance.CreateCBChecks(spawner.visibilityChecks),
							spawnerChecks = CBActions.instance.CreateCBChecks(spawner.spawnerChecks),
							isInHouse = isInHouse
						});
						Debug.Log(string.Concat(new string[]
						{
							"added npc spawner ",
							spawner.npcId.ToString(),
							" at ",
							map.ToString()
						}));
					}
					catch (Exception ex)
					{
						Debug.Log(string.Concat(new string[]
						{
							"Failed to load npc in map ",
							map.ToString(),
							"!!!!!!!!!!11 plz build npc spawners again. ",
							ex.ToString()
						}));
					}
					// The counter advances for every line, whether or not it parsed. Each line
					// therefore uses up one id, and spawner ids do not collide with ids that
					// SpawnNpc later draws from the same counter.
					this.uniqueIdCounter++;
				}
			}
		}
		yield break;
	}

	/// <summary>
	/// Passes an expired countdown to the quest handler only when a spawner still sits at that
	/// position and is visible. Otherwise nothing happens here; because IsRespawning ignores
	/// entries at 0, the normal visibility pass can then spawn that spawner again.
	/// </summary>
	private void RespawnNpc(NPCHandler.RespawningNpc n)
	{
		NPCHandler.NPCSpawner npcSpawner = this.GetNpcSpawner(n.pos);
		if (npcSpawner != null && this.NpcSpawnerIsVisible(npcSpawner))
		{
			QuestHandler.instance.NpcRespawn(n);
		}
	}

	/// <summary>
	/// Copies the delegate to a local before the null check, so the invoked value is the one that
	/// was tested. With no listeners, nothing happens.
	/// </summary>
	public void NpcDeath(NPC NPC)
	{
		Action<NPC> onNpcDeath = this.OnNpcDeath;
		if (onNpcDeath == null)
		{
			return;
		}
		onNpcDeath(NPC);
	}

	/// <summary>
	/// Stops pathfinding on every live NPC and returns it to idle.
	/// </summary>
	public void StopAllNpcs()
	{
		foreach (NPC npc in this.activeNpcs)
		{
			if (npc != null)
			{
				npc.pfinder.Stop();
				// Idle is replayed only when a different animation is playing, so NPCs that are
				// already idle do not restart their idle from the first frame.
				if (npc.animations.easyAnimator.currentanimationId != npc.animations.GetIdleAnimation())
				{
					npc.animations.PlayAnimation(npc.animations.GetIdleAnimation());
				}
			}
		}
	}

	/// <summary>
	/// Runs once per second, so time is a countdown in seconds. Example: an entry loaded with time
	/// 3 reaches 0 and respawns on the third tick.
	/// </summary>
	private void Tick1000()
	{
		for (int i = 0; i < this.respawningNpcs.Count; i++)
		{
			NPCHandler.RespawningNpc respawningNpc = this.respawningNpcs[i];
			// Entries at 0 or -1 are left untouched, which is why -1 holds a type back
			// indefinitely.
			if (respawningNpc != null && respawningNpc.time > 0)
			{
				respawningNpc.time--;
				// Reaching 0 triggers RespawnNpc and then removes the entry from the list.
				if (respawningNpc.time <= 0)
				{
					this.RespawnNpc(respawningNpc);
					this.respawningNpcs.Remove(respawningNpc);
				}
			}
		}
	}

	/// <summary>
	/// The quarter-second AI tick. It is paused during dialogue or a cinematic unless that system
	/// enables NPC AI.
	/// </summary>
	private void Tick250()
	{
		if (DialogueHandler.instance.dialogueActive && !DialogueHandler.instance.npcAIEnabled)
		{
			return;
		}
		if (CinematicMaster3000.instance.CinematicActive() && !CinematicMaster3000.instance.npcAIEnabled)
		{
			return;
		}
		// The AI tick is also paused while the crafting or book window is open. Static NPCs and
		// NPCs not yet set up are skipped.
		if (!UI_Crafting.instance.active && !UI_Book.instance.active)
		{
			for (int i = 0; i < this.activeNpcs.Count; i++)
			{
				NPC npc = this.activeNpcs[i];
				if (npc != null && npc.setup && !npc.staticNpc)
				{
					npc.Tick250();
				}
			}
		}
	}

	/// <summary>
	/// Sets every pending entry whose position lies in the given map to 1 second, so the next
	/// Tick1000 drops it to 0 and respawns it.
	/// </summary>
	public void RespawnNpcsInMap(Vector2 map)
	{
		foreach (NPCHandler.RespawningNpc respawningNpc in NPCHandler.instance.respawningNpcs)
		{
			if (JalvetraRuntimeUtils.GetMapPos(respawningNpc.pos) == map)
			{
				// Entries at -1 are set to 1 as well, so this also releases types that were held
				// indefinitely.
				respawningNpc.time = 1;
			}
		}
	}

	/// <summary>
	/// Matches on typeId, not on uniqueId, and returns the first match in list order. It logs both
	/// on success and on failure.
	/// </summary>
	public NPCHandler.NPCSpawner FindNpcSpawnerById(int id)
	{
		foreach (NPCHandler.NPCSpawner npcspawner in this.npcSpawners)
		{
			if (npcspawner != null && npcspawner.typeId == id)
			{
				Debug.Log("NPC " + id.ToString() + " found!");
				return npcspawner;
			}
		}
		Debug.Log("NPC " + id.ToString() + " not found!");
		return null;
	}

	/// <summary>
	/// Answers from the table ManualStart builds from Data/Spawners, so it works even for spawners
	/// of maps not yet loaded. Returns null when no spawner line names the type.
	/// </summary>
	public Vector3? FindNpcSpawnerPosition(int id)
	{
		if (this.npcSpawnerPositions.ContainsKey(id))
		{
			return new Vector3?(this.npcSpawnerPositions[id]);
		}
		return null;
	}

	/// <summary>
	/// Returns the first NPC of the type that is not null, still has a transform, and is not dead.
	/// Returns null when none exists. InteractWithNpc uses this to reach or test NPCs of other
	/// types.
	/// </summary>
	public NPC GetNpcByTypeId(int id)
	{
		foreach (NPC npc in this.activeNpcs)
		{
			if (npc != null && npc.transform != null && npc.npcTypeId == id && !npc.dead)
			{
				return npc;
			}
		}
		return null;
	}

	/// <summary>
	/// Applies the same filter as GetNpcByTypeId, but collects every match. The result is empty
	/// when none qualify.
	/// </summary>
	public List<NPC> GetNpcsByTypeId(int id)
	{
		List<NPC> list = new List<NPC>();
		foreach (NPC npc in this.activeNpcs)
		{
			if (npc != null && npc.transform != null && npc.npcTypeId == id && !npc.dead)
			{
				list.Add(npc);
			}
		}
		return list;
	}

	/// <summary>
	/// Saves a field-by-field snapshot of the respawn list, including entries at 0 or -1.
	/// LoadRespawningNpcs later drops the zeros.
	/// </summary>
	public List<DBObjects.DBRespawningNpc> SaveRespawningNpcs()
	{
		List<DBObjects.DBRespawningNpc> list = new List<DBObjects.DBRespawningNpc>();
		using (List<NPCHandler.RespawningNpc>.Enumerator enumerator = this.respawningNpcs.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				NPCHandler.RespawningNpc respawningNpc = enumerator.Current;
				list.Add(new DBObjects.DBRespawningNpc
				{
					pos = respawningNpc.pos,
					time = respawningNpc.time,
					typeId = respawningNpc.npcTypeId
				});
			}
		}
		return list;
	}

	/// <summary>
	/// Appends rather than replaces, so loading twice, or into a list that is not empty, adds
	/// duplicate entries.
	/// </summary>
	public void LoadRespawningNpcs(List<DBObjects.DBRespawningNpc> list)
	{
		foreach (DBObjects.DBRespawningNpc dbrespawningNpc in list)
		{
			// Entries at 0 are already due and are skipped. Entries at -1 are kept and keep
			// blocking their type.
			if (dbrespawningNpc.time != 0)
			{
				NPCHandler.RespawningNpc item = new NPCHandler.RespawningNpc
				{
					npcTypeId = dbrespawningNpc.typeId,
					pos = dbrespawningNpc.pos,
					time = dbrespawningNpc.time
				};
				this.respawningNpcs.Add(item);
			}
		}
	}

	/// <summary>
	/// Combat NPCs skip all dialogue routing and go only to the combat interaction event.
	/// </summary>
	public void InteractWithCombatNpc(NPC n, string customOption)
	{
		Events.instance.TriggerNpcCombatInteract(n, customOption);
	}

	/// <summary>
	/// Interacts with the first live, non-dead NPC of the given type.
	/// </summary>
	public void InteractWithNpc(int typeId)
	{
		this.InteractWithNpc(this.GetNpcByTypeId(typeId));
	}

	public void InteractWithNpc(NPC n)
	{
		this.InteractWithNpc(n, "");
	}

	/// <summary>
	/// Order matters. First come the combat check, the condition trigger and the counter. Then, for
	/// interactable NPCs, the physical response and the event hook. Then the default dialogue, and
	/// only then the per-type branches. An event returning true, or a nonzero defaultDialogue, ends
	/// the call, so per-type branches run only when neither applies.
	/// </summary>
	public void InteractWithNpc(NPC n, string customOption)
	{
		if (n.IsInCombat())
		{
			this.InteractWithCombatNpc(n, customOption);
			return;
		}
		// Fires the InteractNpc condition with the type id for every interaction that is not in
		// combat, whatever happens afterwards.
		AutoMinerProV4.instance.TriggerCondition(AutoMinerProV4.ConditionType.InteractNpc, new object[]
		{
			n.npcTypeId
		});
		// The interaction counter is stored per type, so it is shared by every NPC of that type.
		NPCVariables.instance.IncreaseVarInt(n.npcTypeId, "interactedWithCounter");
		if (n.interactable)
		{
			n.Interact();
			// Applies when the player is closer than 0.75 units to an NPC that can move, meaning
			// its movement speed is above 0.
			if (Vector3.Distance(n.transform.position, Player.instance.transform.position) < 0.75f && n.stats.GetStatValue(StatsHandler.StatType.movementSpeed) > 0f)
			{
				// Finds the grid node nearest a point 1 unit in front of the player. The NPC moves
				// there only if that node is within 2 units of it, so the nudge stays short.
				Vector3? b = FenreTo.RayCasterGrid.instance.FindNearestNode(Player.instance.transform.position + Player.instance.transform.forward * 1f);
				if (b != null)
				{
					Vector3 value = b.Value;
					if (Vector3.Distance(n.transform.position, value) < 2f)
					{
						n.transform.position = value;
					}
				}
			}
			// Stops the pathfinder so the NPC stays put and, unless dontRotateOnInteract is set,
			// turns smoothly toward the player.
			n.pfinder.Stop();
			if (!n.dontRotateOnInteract)
			{
				n.LookAtPositionSmooth(Player.instance.transform.position);
			}
			// A true return means an event has claimed the interaction. The call ends there,
			// before any default dialogue or per-type branch.
			if (Events.instance.TriggerNpcInteract(n, customOption))
			{
				return;
			}
			// On one type, a specific right-click option opens a fixed storage bag. This runs only
			// when no event claimed the interaction, and processing then continues below.
			if (n.npcTypeId == 1080 && customOption == "Open bag")
			{
				UI_StorageBagHandler.instance.OpenBag(9055);
			}
		}
		// A nonzero default dialogue takes precedence over every per-type branch below.
		if (n.defaultDialogue != 0)
		{
			DialogueHandler.instance.StartDialogue(n.defaultDialogue, n);
			return;
		}
		// Type 0 has no per-type behaviour.
		if (n.npcTypeId == 0)
		{
			return;
		}
		// From here on, each branch picks a dialogue, a chat bubble or a shop by type id, mostly
		// from one quest's phase. A phase or value with no matching case falls out of the chain,
		// and the interaction does nothing further.
		if (n.npcTypeId == 226)
		{
			// Only phase 1 is handled. A quest variable of 8 or more selects the second dialogue;
			// for example, a value of 7 gives the first dialogue and 8 gives the second.
			int questPhase = QuestHandler.instance.getQuestPhase(46);
			int questIntVar = QuestHandler.instance.GetQuestIntVar(46, 1);
			if (questPhase == 1)
			{
				if (questIntVar >= 8)
				{
					DialogueHandler.instance.StartDialogue(366, n);
					return;
				}
				DialogueHandler.instance.StartDialogue(362, n);
				return;
			}
		}
		else if (n.npcTypeId == 210)
		{
			// A stored value of 0 selects one dialogue. Any other value, not only 1, selects the
			// other.
			if (Variables.instance.GetVarIntValue("CemeteryCaretakerPrayer") == 0)
			{
				DialogueHandler.instance.StartDialogue(844, n);
				return;
			}
			DialogueHandler.instance.StartDialogue(846, n);
			return;
		}
		else
		{
			if (n.npcTypeId == 107)
			{
				UI_NPCChatBubbles.instance.AddChatBubble("Nice day, innit?", n.transform);
				return;
			}
			if (n.npcTypeId == 240)
			{
				// Phase 0, phases 1 and 2, and phase -1 each map to a dialogue. Any other phase
				// falls back to a chat bubble.
				int questPhase = QuestHandler.instance.getQuestPhase(43);
				if (questPhase == 0)
				{
					DialogueHandler.instance.StartDialogue(1926, n);
					return;
				}
				if (questPhase == 1 || questPhase == 2)
				{
					DialogueHandler.instance.StartDialogue(1958, n);
					return;
				}
				if (questPhase == -1)
				{
					DialogueHandler.instance.StartDialogue(1968, n);
					return;
				}
				UI_NPCChatBubbles.instance.AddChatBubble("Mmm, haniii!", n.transform);
				return;
			}
			else if (n.npcTypeId == 241)
			{
				int questPhase = QuestHandler.instance.getQuestPhase(43);
				if (questPhase == 1)
				{
					DialogueHandler.instance.StartDialogue(1955, n);
					return;
				}
				if (questPhase == -1)
				{
					UI_NPCChatBubbles.instance.AddChatBubble("Murderer! Criminal!", n.transform);
					return;
				}
				UI_NPCChatBubbles.instance.AddChatBubble("Questions?", n.transform);
				return;
			}
			else if (n.npcTypeId == 242)
			{
				int questPhase = QuestHandler.instance.getQuestPhase(43);
				if (questPhase == 1)
				{
					DialogueHandler.instance.StartDialogue(1950, n);
					return;
				}
				if (questPhase == -1)
				{
					UI_NPCChatBubbles.instance.AddChatBubble("Murderer! Criminal!", n.transform);
					return;
				}
				UI_NPCChatBubbles.instance.AddChatBubble("Questions?", n.transform);
				return;
			}
			else if (n.npcTypeId == 243)
			{
				int questPhase = QuestHandler.instance.getQuestPhase(43);
				if (questPhase == 1)
				{
					List<int> list = new List<int>
					{
						1938,
						1941,
						1945
					};
					int npcTypeId = 243;
					// A rotating dialogue: the stored index picks an entry, then advances and
					// wraps. With three entries, successive talks give indexes 0, 1, 2, 0. This
					// call passes no NPC to StartDialogue.
					int num = NPCVariables.instance.GetNpcVarIntValue(npcTypeId, "RandomDialogue");
					DialogueHandler.instance.StartDialogue(list[num]);
					num++;
					// The wrap resets the index to 0 once it passes the last valid index, so the
					// stored value always stays within the list.
					if (num > list.Count - 1)
					{
						num = 0;
					}
					NPCVariables.instance.SetVarInt(npcTypeId, "RandomDialogue", num);
					return;
				}
				if (questPhase == -1)
				{
					UI_NPCChatBubbles.instance.AddChatBubble("Murderer! Criminal!", n.transform);
					return;
				}
				UI_NPCChatBubbles.instance.AddChatBubble("Questions?", n.transform);
				return;
			}
			else if (n.npcTypeId == 250 || n.npcTypeId == 251 || n.npcTypeId == 252 || n.npcTypeId == 253)
			{
				UI_NPCChatBubbles.instance.AddChatBubble("Hi!", n.transform);
				return;
			}
			else if (n.npcTypeId == 254)
			{
				if (NPCVariables.instance.GetNpcVarIntValue(n.npcTypeId, "MagicTrickReply") == 1)
				{
					UI_NPCChatBubbles.instance.AddChatBubble("With great power comes great responsibility... I'll think on that, sir...", n.transform);
					return;
				}
				if (NPCVariables.instance.GetNpcVarIntValue(n.npcTypeId, "MagicTrickReply") == 2)
				{
					UI_NPCChatBubbles.instance.AddChatBubble("Anyone dares call me a dumb wizard again, I'll burn them...", n.transform);
					return;
				}
				if (NPCVariables.instance.GetNpcVarIntValue(n.npcTypeId, "Butthurt") == 1)
				{
					DialogueHandler.instance.StartDialogue(2060, n);
					return;
				}
				if (NPCVariables.instance.GetNpcVarIntValue(n.npcTypeId, "SeenIt") == 1)
				{
					DialogueHandler.instance.StartDialogue(2063, n);
					return;
				}
				DialogueHandler.instance.StartDialogue(2050, n);
				return;
			}
			else if (n.npcTypeId == 205 || n.npcTypeId == 206)
			{
				// Phase 0 refuses entry. After that, a variable stepping through 0, 1 and 2
				// selects the reply, and any other value falls through with no response.
				if (QuestHandler.instance.getQuestPhase(41) == 0)
				{
					UI_NPCChatBubbles.instance.AddChatBubble("Private event, no entry.", n.transform);
					return;
				}
				if (Variables.instance.GetVarIntValue("GettingSausagesForLibraryGuards") == 0)
				{
					DialogueHandler.instance.StartDialogue(1351, n);
					return;
				}
				if (Variables.instance.GetVarIntValue("GettingSausagesForLibraryGuards") == 1)
				{
					DialogueHandler.instance.StartDialogue(1356, n);
					return;
				}
				if (Variables.instance.GetVarIntValue("GettingSausagesForLibraryGuards") == 2)
				{
					UI_NPCChatBubbles.instance.AddChatBubble("ye ye, go in", n.transform);
					return;
				}
			}
			else
			{
				if (n.npcTypeId == 204)
				{
					if (QuestHandler.instance.getQuestPhase(41) == 1)
					{
						DialogueHandler.instance.StartDialogue(1376, n);
						return;
					}
					DialogueHandler.instance.StartDialogue(1426, n);
					return;
				}
				else if (n.npcTypeId == 202)
				{
					// These types open fixed shop ids directly, with no dialogue.
					ShopHandler.instance.OpenShop(18);
					return;
				}
				else if (n.npcTypeId == 203)
				{
					ShopHandler.instance.OpenShop(19);
					return;
				}
				else if (n.npcTypeId == 195)
				{
					ShopHandler.instance.OpenShop(17);
					return;
				}
				else if (n.npcTypeId == 185)
				{
					ShopHandler.instance.OpenShop(16);
					return;
				}
				else if (n.npcTypeId == 404)
				{
					DialogueHandler.instance.StartDialogue(4071, n);
					return;
				}
				else if (n.npcTypeId == 2)
				{
					// Phases 0, 1 and -1 each have a dialogue. Any other phase falls through with
					// no response.
					int questPhase = QuestHandler.instance.getQuestPhase(73);
					if (questPhase == 0)
					{
						DialogueHandler.instance.StartDialogue(1, n);
						return;
					}
					if (questPhase == 1)
					{
						DialogueHandler.instance.StartDialogue(9, n);
						return;
					}
					if (questPhase == -1)
					{
						DialogueHandler.instance.StartDialogue(8, n);
						return;
					}
				}
				else if (n.npcTypeId == 5)
				{
					DialogueHandler.instance.StartDialogue(10, n);
					return;
				}
				else if (n.npcTypeId == 11)
				{
					// Phases 0 and 1 share a dialogue. Phases 2 and 3 each branch on whether the
					// player carries a particular item. Phase 999 reuses the phase 3 dialogue for
					// when the item is missing.
					int questPhase = QuestHandler.instance.getQuestPhase(9);
					if (questPhase == 1 || questPhase == 0)
					{
						DialogueHandler.instance.StartDialogue(101, n);
						return;
					}
					if (questPhase == 2)
					{
						if (UI_Inventory.instance.HasItem(105, 1))
						{
							DialogueHandler.instance.StartDialogue(115, n);
							return;
						}
						DialogueHandler.instance.StartDialogue(114, n);
						return;
					}
					else if (questPhase == 3)
					{
						if (UI_Inventory.instance.HasItem(142, 1))
						{
							DialogueHandler.instance.StartDialogue(118, n);
							return;
						}
						DialogueHandler.instance.StartDialogue(117, n);
						return;
					}
					else if (questPhase == 999)
					{
						DialogueHandler.instance.StartDialogue(117, n);
						return;
					}
				}
				else if (n.npcTypeId == 13)
				{
					int questPhase = QuestHandler.instance.getQuestPhase(2);
					if (questPhase == 0)
					{
						DialogueHandler.instance.StartDialogue(151, n);
						return;
					}
					if (questPhase == 1)
					{
						// Phase 1 unlocks the follow-up dialogue only when two other quests are
						// both at 999. Any phase other than 0 or 1 gives the last dialogue.
						int questPhase2 = QuestHandler.instance.getQuestPhase(4);
						int questPhase3 = QuestHandler.instance.getQuestPhase(6);
						if (questPhase2 == 999 && questPhase3 == 999)
						{
							DialogueHandler.instance.StartDialogue(168, n);
							return;
						}
						DialogueHandler.instance.StartDialogue(162, n);
						return;
					}
					else
					{
						DialogueHandler.instance.StartDialogue(195, n);
						return;
					}
				}
				else if (n.npcTypeId == 17 || n.npcTypeId == 18 || n.npcTypeId == 20)
				{
					int questPhase = QuestHandler.instance.getQuestPhase(6);
					// The variable check comes before the phase check, so for type 20 a stored
					// value of 1 overrides every phase.
					if (n.npcTypeId == 20 && Variables.instance.GetVarIntValue("WonBodevarPostQuestDuel") == 1)
					{
						DialogueHandler.instance.StartDialogue(246, n);
						return;
					}
					if (questPhase == 1 || questPhase == 0)
					{
						DialogueHandler.instance.StartDialogue(201, n);
						return;
					}
					if (questPhase == 2)
					{
						DialogueHandler.instance.StartDialogue(240, n);
						return;
					}
					if (questPhase == 3)
					{
						DialogueHandler.instance.StartDialogue(209, n);
						return;
					}
					if (questPhase == 4)
					{
						DialogueHandler.instance.StartDialogue(241, n);
						return;
					}
					if (questPhase == 5)
					{
						DialogueHandler.instance.StartDialogue(217, n);
						return;
					}
					if (questPhase == 6)
					{
						// At phase 6, the bubble appears over type 18's NPC whichever of the three
						// was clicked, so a live type 18 NPC must exist.
						UI_NPCChatBubbles.instance.AddChatBubble("Fight! Fight!", NPCHandler.instance.GetNpcByTypeId(18).transform);
						return;
					}
					if (questPhase == 7)
					{
						DialogueHandler.instance.StartDialogue(227, n);
						return;
					}
					if (questPhase == 8)
					{
						if (UI_Inventory.instance.HasItem(238, 1))
						{
							DialogueHandler.instance.StartDialogue(235, n);
							return;
						}
						DialogueHandler.instance.StartDialogue(234, n);
						return;
					}
					else if (questPhase == 999)
					{
						DialogueHandler.instance.StartDialogue(239, n);
						return;
					}
				}
				else if (n.npcTypeId == 21)
				{
					DialogueHandler.instance.StartDialogue(280, n);
					return;
				}
				else if (n.npcTypeId == 22)
				{
					DialogueHandler.instance.StartDialogue(251, n);
					return;
				}
				else if (n.npcTypeId == 23)
				{
					// Phases 0 and 999 choose dialogues first. For any other phase, a quest
					// variable of 8 or more gives the completion dialogue; otherwise a companion
					// of type 226 is spawned. Later talks with that companion go through the type
					// 226 branch near the top.
					int questPhase4 = QuestHandler.instance.getQuestPhase(46);
					if (questPhase4 == 0)
					{
						DialogueHandler.instance.StartDialogue(351, n);
						return;
					}
					if (questPhase4 == 999)
					{
						DialogueHandler.instance.StartDialogue(370, n);
						return;
					}
					if (QuestHandler.instance.GetQuestIntVar(46, 1) >= 8)
					{
						DialogueHandler.instance.StartDialogue(366, n);
						return;
					}
					// SpawnNpc(typeId, pos) marks the companion instantiated and gives it a fresh
					// unique id at this NPC's position. CheckVisibleNpcs then runs immediately,
					// and the bubble attaches to the new NPC's transform.
					NPC npc = this.SpawnNpc(226, n.transform.position);
					this.CheckVisibleNpcs();
					UI_QuestTracker.instance.TrackQuest(46);
					UI_NPCChatBubbles.instance.AddChatBubble("Remember what I said - hide and wait for them to come close. I'll be right behind you, sir.", npc.transform, true);
					return;
				}
				else if (n.npcTypeId == 24)
				{
					int questPhase = QuestHandler.instance.getQuestPhase(4);
					if (questPhase == 1 || questPhase == 0)
					{
						DialogueHandler.instance.StartDialogue(401, n);
						return;
					}
					if (questPhase == 2)
					{
						DialogueHandler.instance.StartDialogue(415, n);
						return;
					}
					if (questPhase == 3)
					{
						// Phase 3 requires at least 4 of the item. With fewer, it repeats the
						// phase 2 dialogue.
						if (UI_Inventory.instance.HasItem(146, 4))
						{
							DialogueHandler.instance.StartDialogue(409, n);
							return;
						}
						DialogueHandler.instance.StartDialogue(415, n);
						return;
					}
				}
				else if (n.npcTypeId == 25)
				{
					int questPhase = QuestHandler.instance.getQuestPhase(5);
					if (questPhase == 1 || questPhase == 0)
					{
						DialogueHandler.instance.StartDialogue(451, n);
						return;
					}
					if (questPhase == 2)
					{
						if (UI_Inventory.instance.HasItem(162, 1))
						{
							DialogueHandler.instance.StartDialogue(460, n);
							return;
						}
						DialogueHandler.instance.StartDialogue(457, n);
						return;
					}
					else if (questPhase == 3)
					{
						if (UI_Inventory.instance.HasItem(163, 1))
						{
							DialogueHandler.instance.StartDialogue(464, n);
							return;
						}
						DialogueHandler.instance.StartDialogue(464, n);
						return;
					}
					else if (questPhase == 999)
					{
						DialogueHandler.instance.StartDialogue(468, n);
						return;
					}
				}
				else if (n.npcTypeId == 26)
				{
					int questPhase = QuestHandler.instance.getQuestPhase(3);
					if (questPhase == 1 || questPhase == 0)
					{
						if (UI_Inventory.instance.HasItem(164, 1))
						{
							DialogueHandler.instance.StartDialogue(508, n);
							return;
						}
						DialogueHandler.instance.StartDialogue(501, n);
						return;
					}
					else if (questPhase == 2)
					{
						// A per-type NPC variable holding an earlier choice switches the phase 2
						// dialogue.
						if (NPCVariables.instance.GetNpcVarIntValue(n.npcTypeId, "OfferedWhisky") == 1)
						{
							DialogueHandler.instance.StartDialogue(507, n);
							return;
						}
						DialogueHandler.instance.StartDialogue(504, n);
						return;
					}
					else if (questPhase == 3)
					{
						DialogueHandler.instance.StartDialogue(521, n);
						return;
					}
					else if (questPhase == 4)
					{
						DialogueHandler.instance.StartDialogue(522, n);
						return;
					}
					else if (questPhase == 5)
					{
						if (UI_Inventory.instance.HasItem(145, 1))
						{
							DialogueHandler.instance.StartDialogue(528, n);
							return;
						}
						DialogueHandler.instance.StartDialogue(527, n);
						return;
					}
					else if (questPhase == 6)
					{
						DialogueHandler.instance.StartDialogue(532, n);
						return;
					}
					else if (questPhase == 7)
					{
						DialogueHandler.instance.StartDialogue(533, n);
						return;
					}
					else if (questPhase == 999)
					{
						DialogueHandler.instance.StartDialogue(536, n);
						return;
					}
				}
				else if (n.npcTypeId == 230)
				{
					DialogueHandler.instance.StartDialogue(301, n);
					return;
				}
				else if (n.npcTypeId == 231)
				{
					DialogueHandler.instance.StartDialogue(312, n);
					return;
				}
				else if (n.npcTypeId == 232 || n.npcTypeId == 233 || n.npcTypeId == 234)
				{
					List<string> list2 = new List<string>
					{
						"M'am Housekeeper seemed distressed, m'lord. See if she's all right?",
						"G'day m'lord!",
						"This a snap inspection, m'lord?",
						"I'm working very hard, m'lord. Tonight will be perfect."
					};
					// These three types share one rotation of chat lines stored under type 232, so
					// talking to any of them advances the same index.
					int npcTypeId2 = 232;
					int num2 = NPCVariables.instance.GetNpcVarIntValue(npcTypeId2, "RandomDialogue");
					// In debug mode, the index is appended in brackets; for index 2 the bubble
					// ends with " (2)".
					UI_NPCChatBubbles.instance.AddChatBubble(list2[num2] + (CBDebug.instance.debug ? (" (" + num2.ToString() + ")") : ""), n.transform, true);
					num2++;
					if (num2 > list2.Count - 1)
					{
						num2 = 0;
					}
					NPCVariables.instance.SetVarInt(npcTypeId2, "RandomDialogue", num2);
					return;
				}
				else if (n.npcTypeId == 28)
				{
					DialogueHandler.instance.StartDialogue(576, n);
					return;
				}
				else if (n.npcTypeId == 37)
				{
					int questPhase = QuestHandler.instance.getQuestPhase(11);
					if (questPhase == 0)
					{
						DialogueHandler.instance.StartDialogue(2360, n);
						return;
					}
					if (questPhase == 1)
					{
						if (UI_Inventory.instance.HasItem(223, 3) && UI_Inventory.instance.HasItem(224, 1))
						{
							if (UI_Inventory.instance.HasItem(131, 20))
							{
								DialogueHandler.instance.StartDialogue(672, n);
								return;
							}
							DialogueHandler.instance.StartDialogue(672, n);
							return;
						}
						DialogueHandler.instance.StartDialogue(672, n);
						return;
					}
					DialogueHandler.instance.StartDialogue(2360, n);
					return;
				}
				else if (n.npcTypeId == 43)
				{
					int questPhase = QuestHandler.instance.getQuestPhase(48);
					// A failed quest is checked before the phase, and the phase at which it failed
					// chooses the dialogue. Failure at phase 1 splits further on a variable,
					// phases 3 and 5 have their own dialogues, and anything else goes back to the
					// opening dialogue.
					if (QuestHandler.instance.GetQuest(48).failed)
					{
						int failedAtPhase = QuestHandler.instance.GetQuest(48).failedAtPhase;
						if (failedAtPhase == 1)
						{
							if (NPCVariables.instance.GetNpcVarIntValue(n.npcTypeId, "Threatened") == 1)
							{
								DialogueHandler.instance.StartDialogue(2033, n);
								return;
							}
							DialogueHandler.instance.StartDialogue(2028, n);
							return;
						}
						else
						{
							if (failedAtPhase == 3)
							{
								DialogueHandler.instance.StartDialogue(2041, n);
								return;
							}
							if (failedAtPhase == 5)
							{
								DialogueHandler.instance.StartDialogue(2047, n);
								return;
							}
							DialogueHandler.instance.StartDialogue(2015, n);
							return;
						}
					}
					else if (questPhase == 0)
					{
						if (NPCVariables.instance.GetNpcVarIntValue(n.npcTypeId, "Chickiiin") == 1)
						{
							DialogueHandler.instance.StartDialogue(2025, n);
							return;
						}
						DialogueHandler.instance.StartDialogue(2015, n);
						return;
					}
					else if (questPhase == 1)
					{
						UI_NPCChatBubbles.instance.AddChatBubble("Come on, stop trying to kill the rabbits and kill the rabbits!", n.transform);
						return;
					}
					else if (questPhase == 2)
					{
						if (NPCVariables.instance.GetNpcVarIntValue(n.npcTypeId, "RabbitGold") == 1)
						{
							DialogueHandler.instance.StartDialogue(2040, n);
							return;
						}
						DialogueHandler.instance.StartDialogue(2036, n);
						return;
					}
					else if (questPhase == 3)
					{
						UI_NPCChatBubbles.instance.AddChatBubble("Are you trying to kill the wolves, or are you actually killing the wolves?", n.transform);
						return;
					}
					else if (questPhase == 4)
					{
						if (NPCVariables.instance.GetNpcVarIntValue(n.npcTypeId, "HuntingKnife") == 1)
						{
							DialogueHandler.instance.StartDialogue(2046, n);
							return;
						}
						DialogueHandler.instance.StartDialogue(2042, n);
						return;
					}
					else if (questPhase == 5)
					{
						UI_NPCChatBubbles.instance.AddChatBubble("If you're trying to kill the bears, you should just kill the bears instead!", n.transform);
						return;
					}
					else if (questPhase == 6)
					{
						DialogueHandler.instance.StartDialogue(2230, n);
						return;
					}
					else if (questPhase == 999)
					{
						UI_NPCChatBubbles.instance.AddChatBubble("Kids these days don't know what real hun'ing looks like, but you and I... we know better.", n.transform);
						return;
					}
				}
				else if (n.npcTypeId == 44)
				{
					int questPhase = QuestHandler.instance.getQuestPhase(52);
					if (questPhase == 1)
					{
						DialogueHandler.instance.StartDialogue(870, n);
						return;
					}
					if (questPhase == 999)
					{
						UI_NPCChatBubbles.instance.AddChatBubble("I'll stay here and rest for a while. Thanks again for saving my life!", n.transform);
						// Plays an animation and schedules a return to idle after 2 seconds.
						n.animations.PlayAnimation(574);
						n.animations.ResetAnimationToIdle(2f, 574);
						return;
					}
					// When this quest is at neither 1 nor 999, the reply depends on a different
					// quest's phase and on an introductions variable.
					questPhase = QuestHandler.instance.getQuestPhase(1);
					if (questPhase == 1)
					{
						if (NPCVariables.instance.GetNpcVarIntValue(n.npcTypeId, "Introductions") == 0)
						{
							DialogueHandler.instance.StartDialogue(851, n);
							return;
						}
						UI_NPCChatBubbles.instance.AddChatBubble("Please... Let the healer know... Might not have long...", n.transform);
						n.animations.PlayAnimation(574);
						n.animations.ResetAnimationToIdle(2f, 574);
						return;
					}
					else
					{
						if (NPCVariables.instance.GetNpcVarIntValue(n.npcTypeId, "Introductions") == 0)
						{
							DialogueHandler.instance.StartDialogue(851, n);
							return;
						}
						if (NPCVariables.instance.GetNpcVarIntValue(n.npcTypeId, "Introductions") == 2)
						{
							DialogueHandler.instance.StartDialogue(837, n);
							return;
						}
						DialogueHandler.instance.StartDialogue(869, n);
						return;
					}
				}
				else if (n.npcTypeId == 47)
				{
					GemShop.instance.Activate(n);
					return;
				}
				else if (n.npcTypeId == 52)
				{
					ShopHandler.instance.OpenShop(3);
					return;
				}
				else if (n.npcTypeId == 62)
				{
					int questPhase = QuestHandler.instance.getQuestPhase(10);
					if (questPhase == 0)
					{
						// This type uses the overload that names a dialogue file plus an entry id.
						// Phases 0, 4, 5 and 999 have their own entries.
						DialogueHandler.instance.StartDialogue("Dialogue_BarnsmillBarley", 100, n);
						return;
					}
					if (questPhase == 4)
					{
						DialogueHandler.instance.StartDialogue("Dialogue_BarnsmillBarley", 150, n);
						return;
					}
					if (questPhase == 5)
					{
						DialogueHandler.instance.StartDialogue("Dialogue_BarnsmillBarley", 200, n);
						return;
					}
					if (questPhase == 999)
					{
						DialogueHandler.instance.StartDialogue("Dialogue_BarnsmillBarley", 210, n);
						return;
					}
					// Any phase not listed above, phases 1 to 3 included, uses this entry.
					DialogueHandler.instance.StartDialogue("Dialogue_BarnsmillBarley", 120, n);
					return;
				}
				else if (n.npcTypeId == 64)
				{
					if (n.IsInCombat())
					{
						UI_NPCChatBubbles.instance.AddChatBubble("Hngh!", n.transform);
						return;
					}
					DialogueHandler.instance.StartDialogue(740, n);
					return;
				}
				else if (n.npcTypeId == 213)
				{
					UI_NPCChatBubbles.instance.AddChatBubble("Don't bother us, talk to the Marshal.", n.transform);
					return;
				}
				else if (n.npcTypeId == 65)
				{
					if (n.IsInCombat())
					{
						UI_NPCChatBubbles.instance.AddChatBubble("Hngh!", n.transform);
						return;
					}
					DialogueHandler.instance.StartDialogue(740, n);
					return;
				}
				else if (n.npcTypeId == 220)
				{
					int questPhase = QuestHandler.instance.getQuestPhase(40);
					// Phases 0 to 3 give the first bubble. Any other phase, including 999 and -1,
					// gives the second.
					if (questPhase == 0 || questPhase == 1 || questPhase == 2 || questPhase == 3)
					{
						UI_NPCChatBubbles.instance.AddChatBubble("What a mess...", n.transform);
						return;
					}
					UI_NPCChatBubbles.instance.AddChatBubble("Proper job, stranger!", n.transform);
					return;
				}
				else if (n.npcTypeId == 221)
				{
					int questPhase = QuestHandler.instance.getQuestPhase(40);
					if (questPhase == 0 || questPhase == 1 || questPhase == 2 || questPhase == 3)
					{
						UI_NPCChatBubbles.instance.AddChatBubble("What a mess...", n.transform);
						return;
					}
					UI_NPCChatBubbles.instance.AddChatBubble("Proper job, stranger!", n.transform);
					return;
				}
				else if (n.npcTypeId == 67)
				{
					if (NPCVariables.instance.GetNpcVarIntValue(n.npcTypeId, "Gentleman") == 1)
					{
						DialogueHandler.instance.StartDialogue(2096, n);
						return;
					}
					DialogueHandler.instance.StartDialogue(2086, n);
					return;
				}
				else
				{
					if (n.npcTypeId == 80)
					{
						int questPhase = QuestHandler.instance.getQuestPhase(13);
						if (questPhase == 4)
						{
							// At phase 4, the click is forwarded to type 82's NPC, whose own
							// branch starts a dialogue at that phase.
							NPCHandler.instance.InteractWithNpc(NPCHandler.instance.GetNpcByTypeId(82));
							return;
						}
						if (questPhase == 5)
						{
							NPC npcByTypeId = NPCHandler.instance.GetNpcByTypeId(83);
							NPC npcByTypeId2 = NPCHandler.instance.GetNpcByTypeId(86);
							NPC npcByTypeId3 = NPCHandler.instance.GetNpcByTypeId(88);
							// At phase 5, a help bubble is shown while any of three other types
							// still has a live, non-dead NPC.
							if ((npcByTypeId != null && !npcByTypeId.dead) || (npcByTypeId2 != null && !npcByTypeId2.dead) || (npcByTypeId3 != null && !npcByTypeId3.dead))
							{
								UI_NPCChatBubbles.instance.AddChatBubble("HEEEEELP!", n.transform);
								return;
							}
							// Once none of those NPCs remain, a cinematic plays the first time and
							// a variable records that it ran. Every later talk starts the dialogue
							// instead.
							if (NPCVariables.instance.GetNpcVarIntValue(n.npcTypeId, "CinematicDone") == 0)
							{
								CinematicMaster3000.instance.StartCinematic(54);
								NPCVariables.instance.SetVarInt(n.npcTypeId, "CinematicDone", 1);
								return;
							}
							DialogueHandler.instance.StartDialogue(709, n);
							return;
						}
					}
					else if (n.npcTypeId == 81)
					{
						DialogueHandler.instance.StartDialogue(957, n);
						return;
					}
					else if (n.npcTypeId == 82)
					{
						if (QuestHandler.instance.getQuestPhase(13) == 4)
						{
							DialogueHandler.instance.StartDialogue(706, n);
							return;
						}
					}
					else
					{
						if (n.npcTypeId == 84)
						{
							if (QuestHandler.instance.getQuestPhase(13) == 6)
							{
								DialogueHandler.instance.StartDialogue(726, n);
								return;
							}
							if (NPCVariables.instance.GetNpcVarIntValue(n.npcTypeId, "aercrest") == 1)
							{
								DialogueHandler.instance.StartDialogue(735, n);
								return;
							}
							DialogueHandler.instance.StartDialogue(736, n);
							return;
						}
						else if (n.npcTypeId == 212)
						{
							DialogueHandler.instance.StartDialogue(630, n);
							return;
						}
						else if (n.npcTypeId == 246)
						{
							if (NPCVariables.instance.GetNpcVarIntValue(n.npcTypeId, "Insulted") == 1)
							{
								DialogueHandler.instance.StartDialogue(2097, n);
								return;
							}
							DialogueHandler.instance.StartDialogue(2066, n);
							return;
						}
						else if (n.npcTypeId == 266 || n.npcTypeId == 267)
						{
							UI_NPCChatBubbles.instance.AddChatBubble("Spare a coin, friend?", n.transform);
							return;
						}
						else if (n.npcTypeId == 275 || n.npcTypeId == 276)
						{
							List<int> list3 = new List<int>
							{
								2241,
								2254,
								2258,
								2261
							};
							int npcTypeId3 = 275;
							// A rotation of four dialogues, shared by types 275 and 276 and stored
							// under 275. The index wraps from 3 back to 0.
							int num3 = NPCVariables.instance.GetNpcVarIntValue(npcTypeId3, "RandomDialogue");
							DialogueHandler.instance.StartDialogue(list3[num3], n);
							num3++;
							if (num3 > list3.Count - 1)
							{
								num3 = 0;
							}
							NPCVariables.instance.SetVarInt(npcTypeId3, "RandomDialogue", num3);
							return;
						}
						else
						{
							if (n.npcTypeId == 108)
							{
								if (NPCVariables.instance.GetNpcVarIntValue(n.npcTypeId, "NormalShop") == 1)
								{
									DialogueHandler.instance.StartDialogue(2083, n);
									return;
								}
								if (NPCVariables.instance.GetNpcVarIntValue(n.npcTypeId, "DiscountShop") == 1)
								{
									DialogueHandler.instance.StartDialogue(2084, n);
									return;
								}
								DialogueHandler.instance.StartDialogue(2076, n);
								return;
							}
							else if (n.npcTypeId == 109)
							{
								DialogueHandler.instance.StartDialogue(2072, n);
								return;
							}
							else if (n.npcTypeId == 110)
							{
								DialogueHandler.instance.StartDialogue(2070, n);
								return;
							}
							else if (n.npcTypeId == 434)
							{
								DialogueHandler.instance.StartDialogue(2210, n);
								return;
							}
							else if (n.npcTypeId == 111 || n.npcTypeId == 112 || n.npcTypeId == 113)
							{
								UI_NPCChatBubbles.instance.AddChatBubble("Meow!", n.transform, false);
								List<int> list4 = new List<int>
								{
									334,
									335,
									336,
									337,
									338,
									339
								};
								// Chooses one of the six sounds uniformly, because integer
								// Random.Range excludes the list count.
								AudioHandler.instance.PlaySound(list4[global::UnityEngine.Random.Range(0, list4.Count)], n.transform.position);
								return;
							}
							else if (n.npcTypeId == 408)
							{
								int questPhase = QuestHandler.instance.getQuestPhase(50);
								if (questPhase == 0)
								{
									UI_NPCChatBubbles.instance.AddChatBubble("Please do not bother me unless you have very important business to discuss.", n.transform);
									return;
								}
								if (questPhase == 1)
								{
									if (Variables.instance.GetVarIntValue("GilbertsDebt") == 0)
									{
										DialogueHandler.instance.StartDialogue(2158, n);
										return;
									}
									if (Variables.instance.GetVarIntValue("GilbertsDebt") == 1)
									{
										UI_NPCChatBubbles.instance.AddChatBubble("Don't you dare take my stuff, hear me?!", n.transform);
										return;
									}
									if (Variables.instance.GetVarIntValue("GilbertsDebt") == 2)
									{
										// The item is granted only when no copy of it exists
										// anywhere, so repeated talks in this state do not hand
										// out more copies.
										if (!ItemHandler.instance.ItemExistsGlobal(462))
										{
											UI_Inventory.instance.AddItem(462);
										}
										UI_NPCChatBubbles.instance.AddChatBubble("Okay, you've taken more than enough, now get out!", n.transform);
										return;
									}
									if (Variables.instance.GetVarIntValue("GilbertsDebt") == 3)
									{
										UI_NPCChatBubbles.instance.AddChatBubble("How dare you show your face here again?! Get out!", n.transform);
										return;
									}
								}
								else if (questPhase == 999)
								{
									UI_NPCChatBubbles.instance.AddChatBubble("How dare you show your face here again?! Get out!", n.transform);
									return;
								}
							}
							else if (n.npcTypeId == 410)
							{
								int questPhase = QuestHandler.instance.getQuestPhase(50);
								if (questPhase == 0)
								{
									UI_NPCChatBubbles.instance.AddChatBubble("Hey, you're trespassing! I have a right to privacy!", n.transform);
									return;
								}
								if (questPhase == 1)
								{
									if (Variables.instance.GetVarIntValue("RobertsDebt") == 0)
									{
										DialogueHandler.instance.StartDialogue(2133, n);
										return;
									}
									if (Variables.instance.GetVarIntValue("RobertsDebt") == 1)
									{
										UI_NPCChatBubbles.instance.AddChatBubble("You like working for the 'big man'? Well I'm not gonna bend over for you!", n.transform);
										return;
									}
									if (Variables.instance.GetVarIntValue("RobertsDebt") == 2)
									{
										if (!ItemHandler.instance.ItemExistsGlobal(464))
										{
											UI_Inventory.instance.AddItem(464);
										}
										UI_NPCChatBubbles.instance.AddChatBubble("Okay you win, happy now?! Now go back to licking the big man's boots!", n.transform);
										return;
									}
									if (Variables.instance.GetVarIntValue("RobertsDebt") == 3)
									{
										UI_NPCChatBubbles.instance.AddChatBubble("How do you like serving the system? You oughta wake up, you blind sheep!", n.transform);
										return;
									}
								}
								else if (questPhase == 999)
								{
									UI_NPCChatBubbles.instance.AddChatBubble("How do you like serving the system? You oughta wake up, you blind sheep!", n.transform);
									return;
								}
							}
							else
							{
								if (n.npcTypeId == 119)
								{
									DialogueHandler.instance.StartDialogue(1265, n);
									return;
								}
								if (n.npcTypeId == 126)
								{
									int questPhase = QuestHandler.instance.getQuestPhase(18);
									if (questPhase == 0)
									{
										DialogueHandler.instance.StartDialogue(1410, n);
										return;
									}
									if (questPhase == 1)
									{
										// Needs at least 5 each of two items. Otherwise the
										// reminder dialogue plays.
										if (UI_Inventory.instance.HasItem(33, 5) && UI_Inventory.instance.HasItem(61, 5))
										{
											DialogueHandler.instance.StartDialogue(1421, n);
											return;
										}
										DialogueHandler.instance.StartDialogue(1414, n);
										return;
									}
									else if (questPhase == 999)
									{
										DialogueHandler.instance.StartDialogue(1420, n);
										return;
									}
								}
								else if (n.npcTypeId == 125)
								{
									int questPhase = QuestHandler.instance.getQuestPhase(19);
									if (questPhase == 0)
									{
										DialogueHandler.instance.StartDialogue(1476, n);
										return;
									}
									if (questPhase == 1)
									{
										DialogueHandler.instance.StartDialogue(1480, n);
										return;
									}
									if (questPhase == 2)
									{
										DialogueHandler.instance.StartDialogue(1491, n);
										return;
									}
									if (questPhase == 999)
									{
										DialogueHandler.instance.StartDialogue(1493, n);
										return;
									}
								}
								else
								{
									if (n.npcTypeId == 124)
									{
										if (QuestHandler.instance.getQuestPhase(30) == 3)
										{
											DialogueHandler.instance.StartDialogue(4050, n);
											return;
										}
										DialogueHandler.instance.StartDialogue(4059, n);
										return;
									}
									else if (n.npcTypeId == 140)
									{
										int questPhase = QuestHandler.instance.getQuestPhase(21);
										if (questPhase == 0)
										{
											DialogueHandler.instance.StartDialogue(1544, n);
											return;
										}
										if (questPhase == 1)
										{
											DialogueHandler.instance.StartDialogue(1548, n);
											return;
										}
										if (questPhase == 999)
										{
											DialogueHandler.instance.StartDialogue(1552, n);
											return;
										}
									}
									else if (n.npcTypeId == 141)
									{
										int questPhase = QuestHandler.instance.getQuestPhase(22);
										if (questPhase == 0)
										{
											DialogueHandler.instance.StartDialogue(1576, n);
											return;
										}
										if (questPhase == 1)
										{
											if (UI_Inventory.instance.HasItem(150, 1))
											{
												DialogueHandler.instance.StartDialogue(1584, n);
												return;
											}
											DialogueHandler.instance.StartDialogue(1578, n);
											return;
										}
										else if (questPhase == 999)
										{
											DialogueHandler.instance.StartDialogue(1586, n);
											return;
										}
									}
									else if (n.npcTypeId == 142)
									{
										int questPhase = QuestHandler.instance.getQuestPhase(23);
										if (questPhase == 0)
										{
											DialogueHandler.instance.StartDialogue(1587, n);
											return;
										}
										if (questPhase == 1)
										{
											DialogueHandler.instance.StartDialogue(1590, n);
											return;
										}
										if (questPhase == 2)
										{
											DialogueHandler.instance.StartDialogue(1590, n);
											return;
										}
										if (questPhase == 999)
										{
											DialogueHandler.instance.StartDialogue(1599, n);
											return;
										}
									}
									else if (n.npcTypeId == 143)
									{
										int questPhase = QuestHandler.instance.getQuestPhase(23);
										if (questPhase == 0)
										{
											DialogueHandler.instance.StartDialogue(1596, n);
											return;
										}
										if (questPhase == 1)
										{
											DialogueHandler.instance.StartDialogue(1592, n);
											return;
										}
										if (questPhase == 2)
										{
											DialogueHandler.instance.StartDialogue(1597, n);
											return;
										}
										if (questPhase == 999)
										{
											DialogueHandler.instance.StartDialogue(1596, n);
											return;
										}
									}
									else if (n.npcTypeId == 144)
									{
										int questPhase = QuestHandler.instance.getQuestPhase(24);
										if (questPhase == 0)
										{
											DialogueHandler.instance.StartDialogue(1600, n);
											return;
										}
										if (questPhase == 1)
										{
											DialogueHandler.instance.StartDialogue(1601, n);
											return;
										}
										if (questPhase == 999)
										{
											DialogueHandler.instance.StartDialogue(1605, n);
											return;
										}
									}
									else
									{
										if (n.npcTypeId == 116)
										{
											DialogueHandler.instance.StartDialogue(1606, n);
											return;
										}
										if (n.npcTypeId == 114)
										{
											DialogueHandler.instance.StartDialogue(1607, n);
											return;
										}
										if (n.npcTypeId == 155)
										{
											int questPhase = QuestHandler.instance.getQuestPhase(25);
											if (questPhase == 0)
											{
												DialogueHandler.instance.StartDialogue(1624, n);
												return;
											}
											if (questPhase == 1)
											{
												DialogueHandler.instance.StartDialogue(1627, n);
												return;
											}
											if (questPhase == 2)
											{
												DialogueHandler.instance.StartDialogue(1627, n);
												return;
											}
											if (questPhase == 999)
											{
												DialogueHandler.instance.StartDialogue(1628, n);
												return;
											}
										}
										else if (n.npcTypeId == 156)
										{
											int questPhase = QuestHandler.instance.getQuestPhase(25);
											if (questPhase == 0)
											{
												DialogueHandler.instance.StartDialogue(1629, n);
												return;
											}
											if (questPhase == 1)
											{
												DialogueHandler.instance.StartDialogue(1609, n);
												return;
											}
											if (questPhase == 2)
											{
												DialogueHandler.instance.StartDialogue(1631, n);
												return;
											}
											if (questPhase == 999)
											{
												DialogueHandler.instance.StartDialogue(1630, n);
												return;
											}
										}
										else if (n.npcTypeId == 157)
										{
											int questPhase = QuestHandler.instance.getQuestPhase(25);
											if (questPhase == 0)
											{
												DialogueHandler.instance.StartDialogue(1632, n);
												return;
											}
											if (questPhase == 1)
											{
												DialogueHandler.instance.StartDialogue(1632, n);
												return;
											}
											if (questPhase == 2)
											{
												DialogueHandler.instance.StartDialogue(1619, n);
												return;
											}
											if (questPhase == 999)
											{
												DialogueHandler.instance.StartDialogue(1632, n);
												return;
											}
										}
										else if (n.npcTypeId == 400)
										{
											int questPhase = QuestHandler.instance.getQuestPhase(29);
											if (questPhase == 0)
											{
												DialogueHandler.instance.StartDialogue(4000, n);
												return;
											}
											if (questPhase == 1)
											{
												DialogueHandler.instance.StartDialogue(4005, n);
												return;
											}
											if (questPhase == 999)
											{
												DialogueHandler.instance.StartDialogue(4011, n);
												return;
											}
										}
										else if (n.npcTypeId == 161)
										{
											int questPhase = QuestHandler.instance.getQuestPhase(26);
											if (questPhase == 0)
											{
												DialogueHandler.instance.StartDialogue(1743, n);
												return;
											}
											if (questPhase == 1)
											{
												DialogueHandler.instance.StartDialogue(1748, n);
												return;
											}
											if (questPhase == 999)
											{
												DialogueHandler.instance.StartDialogue(1752, n);
												return;
											}
										}
										else if (n.npcTypeId == 184)
										{
											// Phases 1 to 5 share one dialogue. Phase 0 and phase
											// 999 each have their own.
											int questPhase = QuestHandler.instance.getQuestPhase(30);
											if (questPhase == 0)
											{
												DialogueHandler.instance.StartDialogue(4012, n);
												return;
											}
											if (questPhase == 1)
											{
												DialogueHandler.instance.StartDialogue(4022, n);
												return;
											}
											if (questPhase == 2)
											{
												DialogueHandler.instance.StartDialogue(4022, n);
												return;
											}
											if (questPhase == 3)
											{
												DialogueHandler.instance.StartDialogue(4022, n);
												return;
											}
											if (questPhase == 4)
											{
												DialogueHandler.instance.StartDialogue(4022, n);
												return;
											}
											if (questPhase == 5)
											{
												DialogueHandler.instance.StartDialogue(4022, n);
												return;
											}
											if (questPhase == 999)
											{
												DialogueHandler.instance.StartDialogue(4024, n);
												return;
											}
										}
										else if (n.npcTypeId == 401)
										{
											int questPhase = QuestHandler.instance.getQuestPhase(30);
											if (questPhase == 0)
											{
												DialogueHandler.instance.StartDialogue(4025, n);
												return;
											}
											if (questPhase == 1)
											{
												DialogueHandler.instance.StartDialogue(4026, n);
												return;
											}
											if (questPhase == 2)
											{
												DialogueHandler.instance.StartDialogue(4029, n);
												return;
											}
											if (questPhase == 3)
											{
												DialogueHandler.instance.StartDialogue(4049, n);
												return;
											}
											if (questPhase == 4)
											{
												DialogueHandler.instance.StartDialogue(4025, n);
												return;
											}
											if (questPhase == 999)
											{
												DialogueHandler.instance.StartDialogue(4027, n);
												return;
											}
										}
										else
										{
											if (n.npcTypeId == 178)
											{
												int questPhase = QuestHandler.instance.getQuestPhase(28);
												if (questPhase == 0)
												{
													DialogueHandler.instance.StartDialogue(1711, n);
													return;
												}
												// Every phase other than 0 and 999 gives the middle
												// dialogue. At 999, control falls through to the
												// bubble.
												if (questPhase != 999)
												{
													DialogueHandler.instance.StartDialogue(1770, n);
													return;
												}
												UI_NPCChatBubbles.instance.AddChatBubble("Hail champion!", n.transform);
												return;
											}
											else if (n.npcTypeId == 179)
											{
												// Types 179 to 182 each unlock a dialogue past a
												// different phase threshold of the same quest: 3, 1,
												// 2 and 4 respectively. Until then the click is
												// forwarded to type 178's NPC.
												if (QuestHandler.instance.getQuestPhase(28) > 3)
												{
													DialogueHandler.instance.StartDialogue(1738, n);
													return;
												}
												NPCHandler.instance.InteractWithNpc(NPCHandler.instance.GetNpcByTypeId(178));
												return;
											}
											else if (n.npcTypeId == 180)
											{
												if (QuestHandler.instance.getQuestPhase(28) > 1)
												{
													DialogueHandler.instance.StartDialogue(1736, n);
													return;
												}
												NPCHandler.instance.InteractWithNpc(NPCHandler.instance.GetNpcByTypeId(178));
												return;
											}
											else if (n.npcTypeId == 181)
											{
												if (QuestHandler.instance.getQuestPhase(28) > 2)
												{
													DialogueHandler.instance.StartDialogue(1737, n);
													return;
												}
												NPCHandler.instance.InteractWithNpc(NPCHandler.instance.GetNpcByTypeId(178));
												return;
											}
											else if (n.npcTypeId == 182)
											{
												if (QuestHandler.instance.getQuestPhase(28) > 4)
												{
													DialogueHandler.instance.StartDialogue(1739, n);
												}
												else
												{
													NPCHandler.instance.InteractWithNpc(NPCHandler.instance.GetNpcByTypeId(178));
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Rebuilds the template list and the per-type view distances from every NPCInfo*.xml file.
	/// Each npc node fills a template from attributes with defaults, then from child elements.
	/// Derived defaults then fill gaps in damage, stats and animations before the template is
	/// added.
	/// </summary>
	public void LoadNpcTemplates()
	{
		npcTemplates.Clear();
		npcViewDistances.Clear();

		string[] npcFiles = System.IO.Directory.GetFiles(Path.Combine(Application.dataPath, "Data/XMLs/Npcs"), "NPCInfo*.xml");
		var npcFilesList = new List<string>();
		var npcFilesLastList = new List<string>();

		foreach (string s in npcFiles)
		{
			// The base NPCInfo.xml, matched without regard to case, is moved to the end. The other
			// files keep the order GetFiles returns.
			if (Path.GetFileName(s).Equals("NPCInfo.xml", StringComparison.OrdinalIgnoreCase))
			{
				npcFilesLastList.Add(s);
			}
			else
			{
				npcFilesList.Add(s);
			}
		}
		// Because the first definition of a type id wins, entries in the other files override base
		// entries that use the same id.
		npcFilesList.AddRange(npcFilesLastList);

		npcFiles = npcFilesList.ToArray();

		var addedNpcIds = new List<int>();

		for (int j = 0; j < npcFiles.Length; j++)
		{
			// The file text is read from disk and wrapped in a TextAsset, and its text is then
			// parsed.
			TextAsset textAsset = new TextAsset(System.IO.File.ReadAllText(npcFiles[j]));
			XmlDocument xml = new XmlDocument();
			// With XmlResolver set to null, external entities or DTDs referenced by a file are not
			// fetched during parsing.
			xml.XmlResolver = null;
			xml.LoadXml(textAsset.text);
			// A root element named npcs is required. Every child node under it is read as one NPC
			// definition.
			foreach (XmlNode xmlnode in xml["npcs"].ChildNodes)
			{
				NPCHandler.NPCTemplate template = new NPCHandler.NPCTemplate();
				template.typeId = this.getXmlInt(xmlnode, "id");
				// Duplicate ids are skipped before anything else is read. This also keeps
				// npcViewDistances.Add below from throwing on a repeated key.
				if (addedNpcIds.Contains(template.typeId))
				{
					continue;
				}
				addedNpcIds.Add(template.typeId);

				template.level = this.getXmlInt(xmlnode, "level", 1);
				template.team = this.getXmlInt(xmlnode, "team", 1);
				template.modelId = this.getXmlInt(xmlnode, "model", 0);
				// Stored per type for CheckVisibleNpcs. A value of 0 means the map's distance is
				// used.
				this.npcViewDistances.Add(template.typeId, this.getXmlInt(xmlnode, "viewdistance", 0));
				template.staticNpc = this.getXmlBool(xmlnode, "static");
				// name has no default and must be present. Unlike the other attributes, it is read
				// directly.
				template.npcName = xmlnode.Attributes["name"].Value;
				template.description = Utils.getXmlString(xmlnode, "description");
				template.defaultDialogue = this.getXmlInt(xmlnode, "defaultdialogue");
				template.damage = this.getXmlInt(xmlnode, "damage");
				template.abilityId = this.getXmlInt(xmlnode, "ability");
				template.aggressive = this.getXmlBool(xmlnode, "aggressive");
				if (CBActions.instance != null)
				{
					template.aggroChecks = CBActions.instance.CreateCBChecks(Utils.getXmlString(xmlnode, "aggrochecks"));
				}
				template.noLeftClickAttack = this.getXmlBool(xmlnode, "noleftclickattack");
				template.canFight = this.getXmlBool(xmlnode, "canfight");
				template.disableAttackOption = this.getXmlBool(xmlnode, "disableattackoption");
				template.aggroDistance = this.getXmlInt(xmlnode, "aggrodistance");
				// Aggressive NPCs without an explicit aggro distance get 3.
				if (template.aggressive && template.aggroDistance == 0)
				{
					template.aggroDistance = 3;
				}
				template.height = JalvetraRuntimeUtils.GetXmlInt(xmlnode, "height");
				template.droplootatplayer = this.getXmlBool(xmlnode, "droplootatplayer");
				template.bossLoot = this.getXmlBool(xmlnode, "boss");
				template.dontRotateOnInteract = this.getXmlBool(xmlnode, "dontrotateoninteract");
				template.hasInventory = this.getXmlBool(xmlnode, "hasinventory");
				template.inventorySize = this.getXmlInt(xmlnode, "inventorysize");
				template.interactable = this.getXmlBool(xmlnode, "interactable");
				template.noBestiary = this.getXmlBool(xmlnode, "nobestiary");
				template.canFight = this.getXmlBool(xmlnode, "canfight");
				template.delayedAttackSound = this.getXmlBool(xmlnode, "delayedattacksound");
				template.canWalkOnWater = this.getXmlBool(xmlnode, "canwalkonwater");
				template.showFarAway = this.getXmlBool(xmlnode, "showfaraway");
				template.noBonusStars = this.getXmlBool(xmlnode, "nobonusstars");
				template.wandering = Utils.GetXmlBool(xmlnode, "wandering", false);
				template.dontHideBgCharacter = Utils.GetXmlBool(xmlnode, "donthide", false);
				template.wanderingDistance = this.getXmlInt(xmlnode, "wanderingdistance", 10);
				template.wanderingFrequency = this.getXmlInt(xmlnode, "wanderingfrequency", 5);
				template.movementSpeed = this.getXmlInt(xmlnode, "movementspeed", 4);
				template.rotationSpeed = this.getXmlInt(xmlnode, "rotationspeed", 500);
				template.controlImmune = this.getXmlBool(xmlnode, "controlimmune");
				template.comment = Utils.GetXmlString(xmlnode, "comment");
				// walkspeed defaults to 2 when the attribute is absent.
				if (Utils.hasXml(xmlnode, "walkspeed"))
				{
					template.walkspeed = Utils.getXmlFloat(xmlnode, "walkspeed");
				}
				else
				{
					template.walkspeed = 2f;
				}
				// Visibility checks are compiled only when the action system exists. Otherwise the
				// template keeps the field's initial empty list.
				if (CBActions.instance != null)
				{
					if (Utils.hasXml(xmlnode, "visibilitychecks"))
					{
						template.visibilityChecks = CBActions.instance.CreateCBChecks(Utils.GetXmlString(xmlnode, "visibilitychecks"));
					}
					else
					{
						template.visibilityChecks = new List<CBActions.CBCheck>();
					}
				}
				template.mana = this.getXmlInt(xmlnode, "mana");
				template.attackDistance = this.getXmlInt(xmlnode, "attackdistance", 3);
				template.interactDistance = this.getXmlInt(xmlnode, "interactdistance");
				// maxWalkableSlope is applied only when present. Otherwise the field's initial
				// value of 45 stays.
				int? xmlIntNull = this.getXmlIntNull(xmlnode, "maxWalkableSlope");
				if (xmlIntNull != null)
				{
					template.maxSlope = xmlIntNull.Value;
				}
				template.bestiaryAbilities = Utils.GetXmlListInt(xmlnode, "bestiaryabilities");
				template.attackMissDistance = this.getXmlInt(xmlnode, "attackmissdistance");
				template.damageType = this.getXmlInt(xmlnode, "damagetype");
				template.startAnim = this.getXmlInt(xmlnode, "startanim");
				// Attack timings are written in milliseconds and stored in seconds. The defaults
				// of 3500 and 500 become 3.5 and 0.5.
				template.attackSpeed = (float)this.getXmlInt(xmlnode, "attackspeed", 3500) / 1000f;
				template.attackDelay = (float)this.getXmlInt(xmlnode, "attackdelay", 500) / 1000f;
				if (NPCAI.instance != null)
				{
					// The aibehaviour attribute selects a behaviour by id. A behaviour child
					// element, read later, replaces this selection.
					template.AIBehaviour = NPCAI.instance.GetBehaviour(this.getXmlInt(xmlnode, "aibehaviour"));
				}
				// These default animation ids apply unless an attribute sets them, and an anim
				// child element can override them later. The final idle id also decides the
				// take-hit, knockback and stun fallbacks near the end.
				template.anim_idle = this.getXmlInt(xmlnode, "anim_idle", 42);
				template.anim_run = this.getXmlInt(xmlnode, "anim_run", 14);
				template.anim_attack = Utils.GetXmlListInt(xmlnode, "anim_attack");
				template.anim_death = this.getXmlInt(xmlnode, "anim_death", 44);
				template.anim_walk = this.getXmlInt(xmlnode, "anim_walk", 43);
				template.anim_stun = this.getXmlInt(xmlnode, "anim_stun");
				template.anim_knockback = this.getXmlInt(xmlnode, "anim_knockback");
				template.anim_takeHit = this.getXmlInt(xmlnode, "anim_takehit");
				// The return distance defaults to 30 for NPCs that can fight and 60 for others.
				template.returnDistance = this.getXmlInt(xmlnode, "returndistance", template.canFight ? 30 : 60);
				template.projectileEndGfx = this.getXmlInt(xmlnode, "projectileendgfx");
				template.shopId = this.getXmlInt(xmlnode, "shop");
				if (Events.instance != null)
				{
					// importantNpc is set from whether the event system reports a dialogue trigger
					// for this type.
					template.importantNpc = Events.instance.NpcHasDialogueTrigger(template.typeId);
				}
				if (xmlnode.Attributes["tags"] != null)
				{
					// Each tag is either a numeric id or a name. A name is looked up among tag ids
					// 0 to 99; an unmatched name is logged and skipped.
					string[] array = xmlnode.Attributes["tags"].Value.Split(',', StringSplitOptions.None);
					for (int i = 0; i < array.Length; i++)
					{
						if (Utils.IsInt(array[i]))
						{
							template.unitTags.Add(Utils.StringToInt(array[i]));
						}
						else
						{
							bool flag = false;
							// The bound of 100 means a tag name whose id is 100 or more is not
							// found by name. Such a tag can still be given numerically.
							for (int k = 0; k < 100; k++)
							{
								if (UnitTags.GetName(k) == array[i])
								{
									template.unitTags.Add(k);
									flag = true;
									break;
								}
							}
							if (!flag)
							{
								Debug.LogError("UNIT TAG " + array[i] + " NOT FOUND!!!!!!!!!!!! fix!!!!");
							}
						}
					}
				}
				if (xmlnode.Attributes["projectile"] != null)
				{
					// Each of these attributes is a comma list of integers. A non-numeric entry
					// makes Convert.ToInt32 throw outside the try below, which aborts the load of
					// this and every later NPC.
					foreach (string value in xmlnode.Attributes["projectile"].Value.Split(',', StringSplitOptions.None))
					{
						template.projectiles.Add(Convert.ToInt32(value));
					}
				}
				if (xmlnode.Attributes["aggroteams"] != null)
				{
					foreach (string value2 in xmlnode.Attributes["aggroteams"].Value.Split(',', StringSplitOptions.None))
					{
						template.aggroTeams.Add(Convert.ToInt32(value2));
					}
				}
				if (xmlnode.Attributes["aggronpcs"] != null)
				{
					foreach (string value3 in xmlnode.Attributes["aggronpcs"].Value.Split(',', StringSplitOptions.None))
					{
						template.aggroNpcTypes.Add(Convert.ToInt32(value3));
					}
				}
				// The respawn time defaults to 120 when absent.
				template.respawnTime = this.getXmlInt(xmlnode, "respawntime", 120);
				if (xmlnode.Attributes["idlesoundtext"] != null)
				{
					template.idleSoundText = xmlnode.Attributes["idlesoundtext"].Value;
				}
				else
				{
					template.idleSoundText = "";
				}
				// When damage is not given and level is nonzero, damage is derived from the square
				// of the level. A level 10 boss gets 10 + 100 = 110, and a normal level 10 NPC
				// gets 10 + 0.65 × 100 = 75. The cast truncates, so a normal level 3 NPC gets 10 +
				// 5.85, which becomes 15.
				if (template.damage == 0 && template.level != 0)
				{
					if (this.getXmlBool(xmlnode, "boss"))
					{
						template.damage = (int)(10f + Mathf.Pow((float)template.level, 2f));
					}
					else
					{
						template.damage = (int)(10f + 0.65f * Mathf.Pow((float)template.level, 2f));
					}
				}
				template.projectileRate = this.getXmlInt(xmlnode, "projectilerate");
				template.projectileAttackDistance = this.getXmlInt(xmlnode, "projectileattackdistance");
				template.gfxAttack = this.getXmlInt(xmlnode, "gfxattack");
				template.sfxAttack = Utils.GetXmlListInt(xmlnode, "sfxattack");
				template.sfxDeath = Utils.GetXmlListInt(xmlnode, "sfxdeath");
				template.sfxIdle = Utils.GetXmlListInt(xmlnode, "sfxidle");
				template.sfxTakehit = Utils.GetXmlListInt(xmlnode, "sfxtakehit");
				template.stats = new UnitStats();
				template.skills = new List<UnitSkills.Skill>();
				// Three talk animations are the default. An anim element with a talk attribute
				// replaces the whole list.
				template.anim_talk = new List<int>
				{
					9050,
					9052,
					9053
				};
				// Child elements are parsed inside one try. An exception logs the error and stops
				// reading this NPC's remaining children, but the template is still completed and
				// added with whatever was read.
				try
				{
					foreach (XmlNode xmlnode2 in xmlnode.ChildNodes)
					{
						if (xmlnode2.Name == "stat")
						{
							foreach (object obj in xmlnode2.Attributes)
							{
								XmlAttribute xmlAttribute = (XmlAttribute)obj;
								// Stat attribute names match enum names without regard to case,
								// and unmatched names are ignored. A stat given twice throws on
								// the duplicate dictionary key, which ends child parsing for this
								// NPC.
								foreach (StatsHandler.StatType statType in Enum.GetValues(typeof(StatsHandler.StatType)))
								{
									if (xmlAttribute.Name.ToLower() == statType.ToString().ToLower())
									{
										template.stats.stats.Add(statType, new StatsHandler.Stat
										{
											type = statType,
											value = Convert.ToInt32(xmlAttribute.Value)
										});
									}
								}
							}
						}
						else if (xmlnode2.Name == "level")
						{
							IEnumerator enumerator2 = xmlnode2.Attributes.GetEnumerator();
							{
								while (enumerator2.MoveNext())
								{
									object obj2 = enumerator2.Current;
									XmlAttribute xmlAttribute2 = (XmlAttribute)obj2;
									// Skill levels are stored as the experience required for that
									// level, not as the level number.
									foreach (SkillsHandler.SkillType skillType in Enum.GetValues(typeof(SkillsHandler.SkillType)))
									{
										if (xmlAttribute2.Name.ToLower() == skillType.ToString().ToLower())
										{
											UnitSkills.Skill item = new UnitSkills.Skill
											{
												skillType = skillType,
												xp = SkillsHandler.GetXpRequiredForLevel(Convert.ToInt32(xmlAttribute2.Value))
											};
											template.skills.Add(item);
										}
									}
								}
								// Each handled child ends with continue, so the later name tests
								// are skipped for it.
								continue;
							}
						}
						if (xmlnode2.Name == "anim")
						{
							IEnumerator enumerator2 = xmlnode2.Attributes.GetEnumerator();
							{
								while (enumerator2.MoveNext())
								{
									object obj3 = enumerator2.Current;
									XmlAttribute xmlAttribute3 = (XmlAttribute)obj3;
									if (xmlAttribute3.Name == "idle")
									{
										template.anim_idle = Utils.StringToInt(xmlAttribute3.Value);
									}
									if (xmlAttribute3.Name == "combatidle")
									{
										template.anim_combatidle = Utils.StringToInt(xmlAttribute3.Value);
									}
									if (xmlAttribute3.Name == "walk")
									{
										template.anim_walk = Utils.StringToInt(xmlAttribute3.Value);
									}
									if (xmlAttribute3.Name == "run")
									{
										template.anim_run = Utils.StringToInt(xmlAttribute3.Value);
									}
									if (xmlAttribute3.Name == "attack")
									{
										template.anim_attack = Utils.StringToListInt(xmlAttribute3.Value);
									}
									if (xmlAttribute3.Name == "death")
									{
										template.anim_death = Utils.StringToInt(xmlAttribute3.Value);
									}
									if (xmlAttribute3.Name == "talk")
									{
										template.anim_talk = Utils.StringToListInt(xmlAttribute3.Value);
									}
									if (xmlAttribute3.Name == "takehit")
									{
										template.anim_takeHit = Utils.StringToInt(xmlAttribute3.Value);
									}
									if (xmlAttribute3.Name == "stun")
									{
										template.anim_stun = Utils.StringToInt(xmlAttribute3.Value);
									}
									if (xmlAttribute3.Name == "knockback")
									{
										template.anim_knockback = Utils.StringToInt(xmlAttribute3.Value);
									}
								}
								continue;
							}
						}
						if (xmlnode2.Name == "sfx")
						{
							IEnumerator enumerator2 = xmlnode2.Attributes.GetEnumerator();
							{
								while (enumerator2.MoveNext())
								{
									object obj4 = enumerator2.Current;
									XmlAttribute xmlAttribute4 = (XmlAttribute)obj4;
									if (xmlAttribute4.Name == "idle")
									{
										template.sfxIdle = Utils.StringToListInt(xmlAttribute4.Value);
									}
									if (xmlAttribute4.Name == "death")
									{
										template.sfxDeath = Utils.StringToListInt(xmlAttribute4.Value);
									}
									if (xmlAttribute4.Name == "attack")
									{
										template.sfxAttack = Utils.StringToListInt(xmlAttribute4.Value);
									}
									if (xmlAttribute4.Name == "attackgrunt")
									{
										template.sfxAttackGrunt = Utils.StringToListInt(xmlAttribute4.Value);
									}
									if (xmlAttribute4.Name == "takehit")
									{
										template.sfxTakehit = Utils.StringToListInt(xmlAttribute4.Value);
									}
									if (xmlAttribute4.Name == "footsteps")
									{
										template.sfxFootsteps = Utils.StringToListInt(xmlAttribute4.Value);
									}
								}
								continue;
							}
						}
						if (xmlnode2.Name == "gfx")
						{
							IEnumerator enumerator2 = xmlnode2.Attributes.GetEnumerator();
							{
								while (enumerator2.MoveNext())
								{
									object obj5 = enumerator2.Current;
									XmlAttribute xmlAttribute5 = (XmlAttribute)obj5;
									if (xmlAttribute5.Name == "death")
									{
										template.gfxDeath = Utils.StringToListInt(xmlAttribute5.Value);
									}
								}
								continue;
							}
						}
						if (xmlnode2.Name == "questmarker")
						{
							NPCHandler.NPCTemplate.QuestMarker questMarker = new NPCHandler.NPCTemplate.QuestMarker();
							IEnumerator enumerator2 = xmlnode2.Attributes.GetEnumerator();
							{
								while (enumerator2.MoveNext())
								{
									object obj6 = enumerator2.Current;
									XmlAttribute xmlAttribute6 = (XmlAttribute)obj6;
									if (xmlAttribute6.Name == "id")
									{
										questMarker.id = Utils.StringToInt(xmlAttribute6.Value);
									}
									if (xmlAttribute6.Name == "phase")
									{
										questMarker.phase = Utils.StringToInt(xmlAttribute6.Value);
									}
									if (xmlAttribute6.Name == "height")
									{
										questMarker.height = Utils.StringToInt(xmlAttribute6.Value);
									}
									if (xmlAttribute6.Name == "checks")
									{
										questMarker.checks = xmlAttribute6.Value;
									}
									if (xmlAttribute6.Name == "noworldmap")
									{
										// noworldmap is a presence flag; its value is ignored.
										questMarker.noWorldmap = true;
									}
								}
							}
							template.questMarkers.Add(questMarker);
							continue;
						}
						if (xmlnode2.Name == "rightclick")
						{
							UI_RightClickMenu.RightClickOption item2 = new UI_RightClickMenu.RightClickOption
							{
								optionName = Utils.GetXmlString(xmlnode2, "option"),
								checks = Utils.GetXmlString(xmlnode2, "checks")
							};
							template.rightClickOptions.Add(item2);
							continue;
						}
						if (xmlnode2.Name == "overheadicon")
						{
							NPCHandler.OverheadIcon item3 = new NPCHandler.OverheadIcon
							{
								icon = Utils.GetXmlString(xmlnode2, "icon"),
								text = Utils.GetXmlString(xmlnode2, "text"),
								checks = Utils.GetXmlString(xmlnode2, "checks")
							};
							template.overheadIcons.Add(item3);
							continue;
						}
						if (xmlnode2.Name == "behaviour")
						{
							if (NPCAI.instance != null)
							{
								// An inline behaviour element defines the AI and replaces any
								// behaviour chosen by the aibehaviour attribute.
								template.AIBehaviour = NPCAI.instance.LoadBehaviour(xmlnode2);
								continue;
							}
							continue;
						}
						else
						{
							if (xmlnode2.Name == "randomizeappearance")
							{
								foreach (object obj7 in xmlnode2.ChildNodes)
								{
									XmlNode xmlnode3 = (XmlNode)obj7;
									if (xmlnode3.Name == "outfit")
									{
										template.randomizedApperanceOutfit = Utils.StringToListInt(xmlnode3.InnerText);
									}
									else if (xmlnode3.Name == "hairstyle")
									{
										template.randomizedApperanceHairstyle = Utils.StringToListInt(xmlnode3.InnerText);
									}
									else if (xmlnode3.Name == "mainhand")
									{
										template.randomizedApperanceMainhand = Utils.StringToListInt(xmlnode3.InnerText);
									}
									else if (xmlnode3.Name == "headgear")
									{
										template.randomizedApperanceHeadgear = Utils.StringToListInt(xmlnode3.InnerText);
									}
									else if (xmlnode3.Name == "beardstyle")
									{
										template.randomizedApperanceBeardstyle = Utils.StringToListInt(xmlnode3.InnerText);
									}
									else if (xmlnode3.Name == "gender")
									{
										template.randomizedApperanceGender = Utils.StringToListInt(xmlnode3.InnerText);
									}
								}
								continue;
							}
							// Barks are not stored on the template. They are appended to
							// RandomNpcInteractions' shared list, which clearing npcTemplates does
							// not empty, so loading templates again adds them a second time.
							if (xmlnode2.Name == "barks")
							{
								if (CBActions.instance != null)
								{
									List<RandomNpcInteractions.NPCChatLine> list = new List<RandomNpcInteractions.NPCChatLine>();
									foreach (object obj8 in xmlnode2.ChildNodes)
									{
										XmlNode xmlnode4 = (XmlNode)obj8;
										list.Add(new RandomNpcInteractions.NPCChatLine
										{
											text = xmlnode4.InnerText,
											anim = Utils.GetXmlInt(xmlnode4, "anim"),
											dontShowChatMessage = Utils.GetXmlBool(xmlnode4, "dontshowchat", true),
											npcTypeId = Utils.GetXmlInt(xmlnode4, "npc", template.typeId),
											dontResetAnimation = Utils.GetXmlBool(xmlnode4, "dontresetanimation", false),
											dontRotateOtherNpcsToLookAtTalkerLol = Utils.GetXmlBool(xmlnode4, "dontrotateothers", false),
											lookAtNpcTypeId = Utils.GetXmlInt(xmlnode4, "lookat"),
											dontRotateTalkerNpc = Utils.GetXmlBool(xmlnode4, "dontrotate", false),
											pauseTime = Utils.GetXmlInt(xmlnode4, "pausetime"),
											actions = Utils.GetXmlString(xmlnode4, "actions"),
											actionchecks = Utils.GetXmlString(xmlnode4, "actionchecks"),
											visibilitychecks = Utils.GetXmlString(xmlnode4, "visibilitychecks")
										});
									}
									List<int> npcs;
									if (Utils.hasXml(xmlnode2, "npcs"))
									{
										npcs = Utils.GetXmlListInt(xmlnode2, "npcs");
									}
									else
									{
										// Without an npcs attribute, the participant list defaults
										// to -1 followed by this type id.
										npcs = new List<int>
										{
											-1,
											template.typeId
										};
									}
									// The cooldown defaults to 60. The checks are kept both as
									// text and in compiled form.
									RandomNpcInteractions.instance.simpleChats.Add(new RandomNpcInteractions.SimpleNpcChat
									{
										chat = list,
										cooldown = Utils.GetXmlInt(xmlnode2, "cooldown", 60),
										dontMoveNpcs = Utils.GetXmlBool(xmlnode2, "dontmovenpcs"),
										rate = Utils.GetXmlInt(xmlnode2, "rate"),
										checks = Utils.GetXmlString(xmlnode2, "checks"),
										generatedChecks = CBActions.instance.CreateCBChecks(Utils.GetXmlString(xmlnode2, "checks")),
										interactRange = Utils.GetXmlInt(xmlnode2, "range"),
										npcs = npcs
									});
									continue;
								}
								continue;
							}
							else if (xmlnode2.Name == "aggrobarks")
							{
								if (CBActions.instance != null)
								{
									foreach (object obj9 in xmlnode2.ChildNodes)
									{
										XmlNode xmlnode5 = (XmlNode)obj9;
										// Aggro, death, combat and exit-dialogue barks each
										// default to a rate of 100 per line.
										template.aggroBarks.Add(new NPCHandler.Bark
										{
											text = xmlnode5.InnerText,
											checks = Utils.GetXmlString(xmlnode5, "checks"),
											rate = Utils.GetXmlInt(xmlnode5, "rate", 100)
										});
									}
									continue;
								}
								continue;
							}
							else if (xmlnode2.Name == "deathbarks")
							{
								if (CBActions.instance != null)
								{
									foreach (object obj10 in xmlnode2.ChildNodes)
									{
										XmlNode xmlnode6 = (XmlNode)obj10;
										template.deathBarks.Add(new NPCHandler.Bark
										{
											text = xmlnode6.InnerText,
											checks = Utils.GetXmlString(xmlnode6, "checks"),
											rate = Utils.GetXmlInt(xmlnode6, "rate", 100)
										});
									}
									continue;
								}
								continue;
							}
							else if (xmlnode2.Name == "combatbarks")
							{
								// The combat bark frequency defaults to 10. It is read even when
								// the action system is missing and the bark lines themselves are
								// skipped.
								template.combatBarkFrequency = JalvetraRuntimeUtils.GetXmlInt(xmlnode2, "frequency", 10);
								if (CBActions.instance != null)
								{
									foreach (object obj11 in xmlnode2.ChildNodes)
									{
										XmlNode xmlnode7 = (XmlNode)obj11;
										template.combatBarks.Add(new NPCHandler.Bark
										{
											text = xmlnode7.InnerText,
											checks = Utils.GetXmlString(xmlnode7, "checks"),
											rate = Utils.GetXmlInt(xmlnode7, "rate", 100)
										});
									}
									continue;
								}
								continue;
							}
							else
							{
								if (xmlnode2.Name == "bestiarynotes")
								{
									IEnumerator enumerator2 = xmlnode2.ChildNodes.GetEnumerator();
									{
										while (enumerator2.MoveNext())
										{
											object obj12 = enumerator2.Current;
											XmlNode xmlnode8 = (XmlNode)obj12;
											template.bestiaryNotes.Add(new NPCHandler.BestiaryNote
											{
												note = xmlnode8.InnerText,
												abilityId = Utils.GetXmlInt(xmlnode8, "ability", 0)
											});
										}
										continue;
									}
								}
								// Exit-dialogue barks are the only bark kind that also carries an
								// animation id, which defaults to 0.
								if (xmlnode2.Name == "exitdialoguebarks" && CBActions.instance != null)
								{
									foreach (object obj13 in xmlnode2.ChildNodes)
									{
										XmlNode xmlnode9 = (XmlNode)obj13;
										template.exitDialogueBarks.Add(new NPCHandler.Bark
										{
											text = xmlnode9.InnerText,
											checks = Utils.GetXmlString(xmlnode9, "checks"),
											rate = Utils.GetXmlInt(xmlnode9, "rate", 100),
											anim = Utils.GetXmlInt(xmlnode9, "anim", 0)
										});
									}
								}
							}
						}
					}
				}
				catch (Exception ex)
				{
					// After logging, the fallbacks below still run, so a partly parsed NPC ends up
					// with default health and movement speed.
					Debug.LogError("Failed to load stats for NPC " + template.typeId.ToString() + "(" + ex.ToString() + ")");
				}
				// Health defaults to 6 per level when no stat element set it; level 5 gives 30.
				// Movement speed defaults to the movementspeed attribute, which itself defaults to
				// 4.
				if (!template.stats.stats.ContainsKey(StatsHandler.StatType.health))
				{
					template.stats.stats.Add(StatsHandler.StatType.health, new StatsHandler.Stat
					{
						type = StatsHandler.StatType.health,
						value = template.level * 6
					});
				}
				if (!template.stats.stats.ContainsKey(StatsHandler.StatType.movementSpeed))
				{
					template.stats.stats.Add(StatsHandler.StatType.movementSpeed, new StatsHandler.Stat
					{
						type = StatsHandler.StatType.movementSpeed,
						value = template.movementSpeed
					});
				}
				// When the idle id is the default one, missing take-hit, knockback and stun
				// animations get their own fixed defaults.
				if (template.anim_takeHit == 0 && template.anim_idle == 42)
				{
					template.anim_takeHit = 48;
				}
				if (template.anim_knockback == 0 && template.anim_idle == 42)
				{
					template.anim_knockback = 117;
				}
				if (template.anim_stun == 0 && template.anim_idle == 42)
				{
					template.anim_stun = 69;
				}
				// An empty attack list, from neither attribute nor anim element, gets a single
				// default attack animation.
				if (template.anim_attack.Count == 0)
				{
					template.anim_attack = new List<int>
					{
						32
					};
				}
				// Anything still unset after those defaults falls back to the idle animation,
				// which is the case when a non-default idle is used.
				if (template.anim_takeHit == 0)
				{
					template.anim_takeHit = template.anim_idle;
				}
				if (template.anim_knockback == 0)
				{
					template.anim_knockback = template.anim_idle;
				}
				if (template.anim_stun == 0)
				{
					template.anim_stun = template.anim_idle;
				}
				// Registers a per-sound cooldown with the audio handler: 5 seconds for grunts,
				// hits, idles and deaths, and 0.5 for footsteps. A sound used by several types is
				// registered once for each type.
				if (AudioHandler.instance != null)
				{
					foreach (int num in template.sfxAttackGrunt)
					{
						AudioHandler.instance.AddSoundCooldown(num, 5f);
					}
					foreach (int num2 in template.sfxTakehit)
					{
						AudioHandler.instance.AddSoundCooldown(num2, 5f);
					}
					foreach (int num3 in template.sfxIdle)
					{
						AudioHandler.instance.AddSoundCooldown(num3, 5f);
					}
					foreach (int num4 in template.sfxDeath)
					{
						AudioHandler.instance.AddSoundCooldown(num4, 5f);
					}
					foreach (int num5 in template.sfxFootsteps)
					{
						AudioHandler.instance.AddSoundCooldown(num5, 0.5f);
					}
				}
				// An NPC with no accuracy of any kind and no ability gets default physical
				// accuracy of 1.5 per level and physical damage of 0.2 per level, both truncated.
				// Level 10 gives 15 and 2; level 4 gives 6 and 0.
				if (template.stats.GetStatValue(StatsHandler.StatType.accuracyPhysical) == 0f && template.stats.GetStatValue(StatsHandler.StatType.accuracyMagical) == 0f && template.stats.GetStatValue(StatsHandler.StatType.accuracyRanged) == 0f && template.abilityId == 0)
				{
					template.stats.SetStat(StatsHandler.StatType.accuracyPhysical, (int)((float)template.level * 1.5f));
					template.stats.SetStat(StatsHandler.StatType.damagePhysical, (int)((float)template.level * 0.2f));
				}
				this.npcTemplates.Add(template);
			}
		}
	}

	/// <summary>
	/// A linear search by type id. For an unknown type it logs and returns null, which
	/// NpcSpawnerIsVisible treats as having no template gates.
	/// </summary>
	public NPCHandler.NPCTemplate getNpcTemplate(int typeid)
	{
		NPCHandler.NPCTemplate npcTemplate = this.npcTemplates.Find((NPCHandler.NPCTemplate n) => n.typeId == typeid);
		if (npcTemplate != null)
		{
			return npcTemplate;
		}
		Debug.Log("Could not find npc type " + typeid.ToString());
		return null;
	}

	/// <summary>
	/// Returns null when the attribute is absent, so the caller can keep a field's initial value. A
	/// value that is present but not numeric throws.
	/// </summary>
	private int? getXmlIntNull(XmlNode node, string value)
	{
		if (node.Attributes[value] != null)
		{
			return new int?(Convert.ToInt32(node.Attributes[value].Value));
		}
		return null;
	}

	private int getXmlInt(XmlNode node, string value)
	{
		return this.getXmlInt(node, value, 0);
	}

	/// <summary>
	/// An absent attribute returns the default. A present value must be an integer, because
	/// Convert.ToInt32 throws on text such as "abc".
	/// </summary>
	private int getXmlInt(XmlNode node, string value, int defaultValue)
	{
		if (node.Attributes[value] != null)
		{
			return Convert.ToInt32(node.Attributes[value].Value);
		}
		return defaultValue;
	}

	/// <summary>
	/// Only an integer value of 1 is true. An absent attribute or any other integer is false, and
	/// text such as "true" throws.
	/// </summary>
	private bool getXmlBool(XmlNode node, string value)
	{
		return node.Attributes[value] != null && Convert.ToInt32(node.Attributes[value].Value) == 1;
	}

	private void Update()
	{
	}

	/// <summary>
	/// Set in Awake. Every cross-component call in this class goes through it.
	/// </summary>
	public static NPCHandler instance;

	public List<GameObject> npcPrefabs = new List<GameObject>();

	/// <summary>
	/// Type ids of every spawner line in Data/Spawners, duplicates kept. Rebuilt on each
	/// ManualStart.
	/// </summary>
	[HideInInspector]
	public List<int> npcSpawnerIds = new List<int>();

	/// <summary>
	/// The first position seen for each type in Data/Spawners, used by FindNpcSpawnerPosition.
	/// </summary>
	public Dictionary<int, Vector3> npcSpawnerPositions = new Dictionary<int, Vector3>();

	/// <summary>
	/// Pending respawns. time counts down in seconds; -1 holds a type indefinitely and 0 means due.
	/// Persisted through SaveRespawningNpcs and LoadRespawningNpcs.
	/// </summary>
	public List<NPCHandler.RespawningNpc> respawningNpcs = new List<NPCHandler.RespawningNpc>();

	/// <summary>
	/// Every spawner from every loaded map, with the newest map first because of front insertion.
	/// </summary>
	public List<NPCHandler.NPCSpawner> npcSpawners = new List<NPCHandler.NPCSpawner>();

	/// <summary>
	/// Recomputed at the start of each visibility pass from the current map, with 50 as the
	/// fallback.
	/// </summary>
	public int npcVisibilityDistance = 50;

	/// <summary>
	/// The single source of unique ids for both spawners and ad hoc NPCs. Nothing in this class
	/// resets it.
	/// </summary>
	public int uniqueIdCounter;

	/// <summary>
	/// Maps whose spawners have already been read, so LoadNpcSpawners adds each map only once.
	/// </summary>
	public List<Vector2> loadedMaps = new List<Vector2>();

	/// <summary>
	/// Filled by LoadNpcTemplates and searched linearly by getNpcTemplate.
	/// </summary>
	public List<NPCHandler.NPCTemplate> npcTemplates = new List<NPCHandler.NPCTemplate>();

	/// <summary>
	/// Live NPCs in spawn order. Scans null-check entries because a destroyed NPC compares equal to
	/// null.
	/// </summary>
	public List<NPC> activeNpcs = new List<NPC>();

	/// <summary>
	/// Per-type viewdistance from the templates. A value of 0 defers to the map distance.
	/// </summary>
	public Dictionary<int, int> npcViewDistances = new Dictionary<int, int>();

	/// <summary>
	/// Listeners invoked by NpcDeath. A null value means there are none.
	/// </summary>
	public Action<NPC> OnNpcDeath;

	/// <summary>
	/// A pending respawn, identified by type and exact position; IsRespawning and GetNpcSpawner
	/// both match on that position.
	/// </summary>
	[Serializable]
	public class RespawningNpc
	{
		public int npcTypeId;

		/// <summary>
		/// Seconds left. -1 holds the type indefinitely, and 0 means already due.
		/// </summary>
		public int time;

		/// <summary>
		/// Compared with a spawner's startingPosition using approximate equality.
		/// </summary>
		public Vector3 pos;
	}

	/// <summary>
	/// One spawn point read from a map's spawner file, with its checks compiled at load time.
	/// </summary>
	[Serializable]
	public class NPCSpawner
	{
		public List<CBActions.CBCheck> visibilityChecks = new List<CBActions.CBCheck>();

		public List<CBActions.CBCheck> spawnerChecks = new List<CBActions.CBCheck>();

		public int typeId;

		/// <summary>
		/// Drawn from uniqueIdCounter at load, and reused as the NPC's uniqueId every time this
		/// spawner spawns.
		/// </summary>
		public int uniqueId;

		public int level;

		public string npcName;

		/// <summary>
		/// The spawn point. Distance, scene and house tests all measure from this point, not from
		/// the NPC's current position.
		/// </summary>
		public Vector3 startingPosition;

		public GameObject spawnedNpc;

		/// <summary>
		/// A value of 0 makes SpawnNpc choose a random yaw.
		/// </summary>
		public float rotation;

		/// <summary>
		/// Set once at load. It selects whether the house floor test runs.
		/// </summary>
		public bool isInHouse;

		internal int anim_idle;

		internal bool isInHouseCheckDone;
	}

	/// <summary>
	/// Per-type NPC definition built from the XML, with defaults and derived values already
	/// applied.
	/// </summary>
	[Serializable]
	public class NPCTemplate
	{
		public List<NPCHandler.NPCTemplate.QuestMarker> questMarkers = new List<NPCHandler.NPCTemplate.QuestMarker>();

		public int typeId;

		public int level;

		public int team;

		public int abilityId;

		public int modelId;

		public int combatBarkFrequency;

		public UnitStats stats;

		public string idleSoundText;

		public int defaultDialogue;

		public string description;

		public int movementSpeed;

		public bool canFight;

		public bool noBestiary;

		public bool bossLoot;

		public bool showFarAway;

		/// <summary>
		/// Defaults to 120 when the XML omits it.
		/// </summary>
		public int respawnTime;

		public int damage;

		public int damageType;

		public int mana;

		public bool delayedAttackSound;

		/// <summary>
		/// Defaults to 2 when the XML omits it.
		/// </summary>
		public float walkspeed;

		/// <summary>
		/// In seconds, converted from milliseconds in the XML.
		/// </summary>
		public float attackSpeed;

		public float attackDelay;

		public int resistanceFire;

		public int resistanceEarth;

		public int resistanceWind;

		public int resistanceElectric;

		public int resistancePsychic;

		public int resistanceIce;

		public int resistanceSlash;

		public int resistanceBlunt;

		public int resistancePiercing;

		public int resistancePoison;

		public int resistanceArcane;

		public bool wandering;

		public int wanderingDistance;

		public int wanderingFrequency;

		public int damageBlock;

		public int projectileAttackDistance;

		public int projectileRate;

		public bool aggressive;

		public int followingDistance;

		public int attackDistance;

		public int attackMissDistance;

		/// <summary>
		/// Defaults to 3 for aggressive NPCs that do not set it.
		/// </summary>
		public int aggroDistance;

		public bool canWalkOnWater;

		public string npcName = "";

		public bool droplootatplayer;

		public bool dontRotateOnInteract;

		public bool hasInventory;

		public int inventorySize;

		public NPCAI.AIBehaviour AIBehaviour;

		public List<int> projectiles = new List<int>();

		public int projectileEndGfx;

		/// <summary>
		/// Stays 45 unless maxWalkableSlope is given.
		/// </summary>
		public int maxSlope = 45;

		public int interactDistance;

		public string comment;

		/// <summary>
		/// Defaults to 30 for fighters and 60 for others.
		/// </summary>
		public int returnDistance;

		public List<int> sfxAttack = new List<int>();

		public List<int> sfxAttackGrunt = new List<int>();

		public List<int> sfxDeath = new List<int>();

		public List<int> sfxTakehit = new List<int>();

		public List<int> sfxIdle = new List<int>();

		public List<int> sfxFootsteps = new List<int>();

		public List<UnitSkills.Skill> skills = new List<UnitSkills.Skill>();

		public List<int> anim_attack = new List<int>();

		/// <summary>
		/// Also decides the take-hit, knockback and stun fallbacks.
		/// </summary>
		public int anim_idle;

		public int anim_combatidle;

		public int anim_run;

		public int anim_death;

		public int anim_walk;

		public int anim_stun;

		internal bool interactable;

		internal int anim_takeHit;

		internal int gfxAttack;

		internal int startAnim;

		public int anim_knockback;

		internal List<int> gfxDeath = new List<int>();

		public bool noLeftClickAttack;

		public bool noBonusStars;

		public int shopId;

		public bool disableAttackOption;

		/// <summary>
		/// Tag ids, given in the XML either numerically or by name.
		/// </summary>
		public List<int> unitTags = new List<int>();

		/// <summary>
		/// True when the event system reports a dialogue trigger for this type.
		/// </summary>
		public bool importantNpc;

		public bool staticNpc;

		internal bool dontHideBgCharacter;

		public int rotationSpeed;

		internal int height;

		public bool controlImmune;

		public List<int> anim_talk = new List<int>();

		public List<int> randomizedApperanceOutfit = new List<int>();

		public List<int> randomizedApperanceHairstyle = new List<int>();

		internal List<int> randomizedApperanceBeardstyle = new List<int>();

		internal List<int> randomizedApperanceGender = new List<int>();

		public List<int> randomizedApperanceMainhand = new List<int>();

		public List<int> randomizedApperanceHeadgear = new List<int>();

		public List<int> bestiaryAbilities = new List<int>();

		public List<NPCHandler.BestiaryNote> bestiaryNotes = new List<NPCHandler.BestiaryNote>();

		public List<UI_RightClickMenu.RightClickOption> rightClickOptions = new List<UI_RightClickMenu.RightClickOption>();

		public List<NPCHandler.OverheadIcon> overheadIcons = new List<NPCHandler.OverheadIcon>();

		public List<CBActions.CBCheck> visibilityChecks = new List<CBActions.CBCheck>();

		public List<NPCHandler.Bark> aggroBarks = new List<NPCHandler.Bark>();

		public List<NPCHandler.Bark> deathBarks = new List<NPCHandler.Bark>();

		public List<NPCHandler.Bark> exitDialogueBarks = new List<NPCHandler.Bark>();

		public List<NPCHandler.Bark> combatBarks = new List<NPCHandler.Bark>();

		public List<int> aggroTeams = new List<int>();

		public List<int> aggroNpcTypes = new List<int>();

		public List<CBActions.CBCheck> aggroChecks = new List<CBActions.CBCheck>();

		/// <summary>
		/// A quest marker parsed from a questmarker element. checks stays as unparsed text.
		/// </summary>
		public class QuestMarker
		{
			public int phase;

			public int id;

			public int height;

			public string checks;

			internal bool noWorldmap;
		}
	}

	/// <summary>
	/// A bestiary line, optionally tied to an ability id, which defaults to 0.
	/// </summary>
	public class BestiaryNote
	{
		public int abilityId;

		public string note;
	}

	/// <summary>
	/// A bark line; checks stays as text and is not compiled here.
	/// </summary>
	public class Bark
	{
		internal string text;

		internal string checks;

		/// <summary>
		/// Defaults to 100 when the XML omits it.
		/// </summary>
		internal int rate;

		internal int anim;
	}

	/// <summary>
	/// An overhead icon parsed from an overheadicon element; its checks stay as text.
	/// </summary>
	public class OverheadIcon
	{
		public string icon;

		public string checks;

		internal string text;
	}
}
