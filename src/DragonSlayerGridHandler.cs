/*
 * Spawns a gridSize by gridSize field of cells at Start and picks one safe cell per x column,
 * reading that path from the current save or generating and storing it. Each frame, Update maps
 * the player's horizontal position to a cell and accumulates time while the player stands on a
 * cell off the path. Once that time reaches timeOnWrongCellToFall, the cell's break effect plays.
 * A chain of uncancellable player commands then fades out, drops the player, teleports them to
 * fallDestination, restores the cells and applies damage.
 */
using UnityEngine;

public class DragonSlayerGridHandler : MonoBehaviour
{
	[SerializeField] [Header("Grid Settings")] private int gridSize = 5;
	[SerializeField] private float cellSize = 2f;
	[SerializeField] [Header("Fail Rule")] private float timeOnWrongCellToFall = 1f;
	[SerializeField] [Header("Fall Sequence")] private int cellBreakAnimId = 770;
	[SerializeField] private int cellBreakSfxId = 835;
	[SerializeField] private int playerFallAnimId = 768;
	[SerializeField] private float fallDownDistance = 5f;
	[SerializeField] private float fallDownSpeed = 12f;
	[SerializeField] private int hitSfxId = 676;
	[SerializeField] private int coughAnimId = 536;
	[SerializeField] private float coughDuration = 0.5f;
	[SerializeField] private int reviveAnimId = 116;
	[SerializeField] private float reviveDuration = 1f;
	[SerializeField] private string fallNotification = "You fall into a cave!";
	[SerializeField] [Header("References")] private GameObject gridCellPrefab;
	[SerializeField] private Transform fallDestination;

	/// <summary>
	/// Indexed [x, z]; stays null when no prefab is assigned.
	/// </summary>
	private GridCell[,] gridCells;
	/// <summary>
	/// One safe z per x column; the player is safe on cell (x, z) only when safePathZByX[x] == z.
	/// </summary>
	private int[] safePathZByX;
	private float wrongCellTimer;
	private GridCell lastWrongCell;

	private Vector3 Origin => base.transform.position;

	private void Start()
	{
		SpawnGridCells();
		GenerateSafePath();
	}

	private void Update()
	{
		if (Player.instance == null)
		{
			return;
		}

		Vector3 playerPosition = Player.instance.transform.position;
		if (TryGetCellIndexFromWorld(playerPosition, out int x, out int z) == false)
		{
			ResetWrongCellState();
			return;
		}

		if (IsCellSafe(x, z))
		{
			ResetWrongCellState();
			return;
		}

		// The timer keeps running while the player moves between wrong cells; it resets only off
		// the grid or on a safe cell.
		wrongCellTimer += Time.deltaTime;
		lastWrongCell = gridCells[x, z];

		if (wrongCellTimer >= timeOnWrongCellToFall)
		{
			TriggerFallSequenceFromCell(lastWrongCell);
		}
	}

	private void TriggerFallSequenceFromCell(GridCell cell)
	{
		if (cell == null)
		{
			return;
		}

		if (Player.instance == null)
		{
			return;
		}

		PlayerCommands playerCommands = Player.instance.commands;
		// If the player is neither moving nor idle, nothing is queued and the timer is not reset,
		// so Update retries on later frames.
		if (!playerCommands.IsMoving() && !playerCommands.IsIdle())
		{
			return;
		}

		// Resetting first means any further fall needs a full timeOnWrongCellToFall of fresh time
		// on a wrong cell.
		ResetWrongCellState();

		AudioHandler.instance.Play2DSound(1128);
		cell.PlayBreak(cellBreakAnimId, cellBreakSfxId);
		cell.CellObject.GetComponent<EasyAnimator>().PlayAnimation(9205);

		// The target is straight below the player's position at trigger time, fallDownDistance
		// units down.
		Vector3 fallDown = Player.instance.transform.position + new Vector3(0f, -fallDownDistance, 0f);

		// Only this first command overrides the queue. The rest run in order after it: fade, fall
		// animation, drop, fade, teleport, cell reset, fade out, revive, idle pose, then damage.
		playerCommands.AddCommand(new PlayerCommands.Command_CallMethod
		{
			overrideQueue = true,
			canBeCancelled = false,
			method = UI_FadeToBlack.instance.FadeToBlack
		});

		playerCommands.AddCommand(new PlayerCommands.Command_PlayAnimation
		{
			canBeCancelled = false,
			animationId = playerFallAnimId,
			timer = 0.15f
		});

		playerCommands.AddCommand(new PlayerCommands.Command_ForceMove
		{
			canBeCancelled = false,
			pos = fallDown,
			speed = fallDownSpeed
		});

		playerCommands.AddCommand(new PlayerCommands.Command_CallMethod
		{
			canBeCancelled = false,
			method = UI_FadeToBlack.instance.FadeToBlack,
			delayTimer = 0.5f
		});

		playerCommands.AddCommand(new PlayerCommands.Command_CallMethod
		{
			canBeCancelled = false,
			method = TeleportPlayerToFallDestination
		});

		playerCommands.AddCommand(new PlayerCommands.Command_CallMethod
		{
			canBeCancelled = false,
			method = ReenableAllCells
		});

		playerCommands.AddCommand(new PlayerCommands.Command_CallMethod
		{
			canBeCancelled = false,
			method = UI_FadeToBlack.instance.FadeOutOfBlack
		});

		playerCommands.AddCommand(new PlayerCommands.Command_PlayAnimation
		{
			canBeCancelled = false,
			animationId = reviveAnimId,
			timer = reviveDuration
		});

		playerCommands.AddCommand(new PlayerCommands.Command_PlayAnimation
		{
			canBeCancelled = false,
			animationId = Player.instance.animations.GetIdleAnimation(),
			timer = 0.05f
		});

		playerCommands.AddCommand(new PlayerCommands.Command_CallMethod
		{
			method = DamagePlayer
		});
	}

	private void DamagePlayer()
	{
		// For example, combat level 40 gives 120 times 0.7 to 1.3, so 84 to 156 after truncation.
		// The next line caps this at 80 percent of the health stat, so with health 100 the damage
		// is at most 80.
		int damage = (int)(Player.instance.GetCombatLevel() * 3f * JalvetraRuntimeUtils.Random(0.7f, 1.3f));
		damage = (int)Mathf.Min((float)damage, Player.instance.stats.GetStatValue(StatsHandler.StatType.health) * 0.8f);

		Player.instance.TakeDamage(new DamageHandler.Damage
		{
			damage = damage,
			damageType = DamageHandler.DamageType.trueDamage
		});
	}

	private void TeleportPlayerToFallDestination()
	{
		if (fallDestination == null)
		{
			return;
		}

		Player.instance.Teleport(fallDestination.position);
	}

	private void ReenableAllCells()
	{
		if (gridCells == null)
		{
			return;
		}

		for (int x = 0; x < gridSize; x++)
		{
			for (int z = 0; z < gridSize; z++)
			{
				// Disabling then enabling each cell object makes Unity run its OnDisable and
				// OnEnable again, leaving every cell active after the fall.
				gridCells[x, z]?.SetActive(false);
				gridCells[x, z]?.SetActive(true);
			}
		}
	}

	private void ResetWrongCellState()
	{
		wrongCellTimer = 0f;
		lastWrongCell = null;
	}

	private void SpawnGridCells()
	{
		if (gridCellPrefab == null)
		{
			Debug.LogWarning(name + ": Grid Cell Prefab is not assigned.");
			return;
		}

		gridCells = new GridCell[gridSize, gridSize];

		for (int x = 0; x < gridSize; x++)
		{
			for (int z = 0; z < gridSize; z++)
			{
				Vector3 worldCenter = GetCellCenterWorld(x, z);

				GameObject cellObject = Instantiate(gridCellPrefab, worldCenter, Quaternion.identity, base.transform);
				cellObject.name = $"GridCell_{x}_{z}";
				gridCells[x, z] = new GridCell(x, z, cellObject);
			}
		}
	}

	private void GenerateSafePath()
	{
		string savedValue = SaveHandler.instance.currentSave.dragonSlayerGridSafePath;
		safePathZByX = new int[gridSize];

		// A saved path is reused so it survives reloads. Entries that fail to parse, or are
		// missing when the string is shorter than gridSize, stay 0.
		if (!string.IsNullOrEmpty(savedValue))
		{
			string[] parts = savedValue.Split(',');
			for (int x = 0; x < gridSize && x < parts.Length; x++)
			{
				int.TryParse(parts[x], out safePathZByX[x]);
			}
			return;
		}

		// Random walk: each column's z differs from the previous one by at most one, clamped to
		// the grid. For example, currentZ 0 gives Random.Range(0, 2), so 0 or 1, since the int
		// upper bound is exclusive.
		int currentZ = Random.Range(0, gridSize);
		safePathZByX[0] = currentZ;

		for (int x = 1; x < gridSize; x++)
		{
			int minZ = Mathf.Max(0, currentZ - 1);
			int maxZ = Mathf.Min(gridSize - 1, currentZ + 1);
			currentZ = Random.Range(minZ, maxZ + 1);
			safePathZByX[x] = currentZ;
		}
		
		// Stored as comma-separated integers, the format the parse branch above reads back.
		SaveHandler.instance.currentSave.dragonSlayerGridSafePath = string.Join(",", safePathZByX);
	}

	private bool IsCellSafe(int x, int z)
	{
		if (safePathZByX == null)
		{
			return false;
		}

		// x must already be in range; Update passes indices from TryGetCellIndexFromWorld.
		return safePathZByX[x] == z;
	}

	private Vector3 GetCellCenterWorld(int x, int z)
	{
		// The grid spans from the origin toward +x and +z. With cellSize 2, cell (0, 0) centers at
		// origin + (1, 0, 1).
		return Origin + new Vector3((x + 0.5f) * cellSize, 0f, (z + 0.5f) * cellSize);
	}

	private bool TryGetCellIndexFromWorld(Vector3 worldPos, out int x, out int z)
	{
		x = -1;
		z = -1;

		// Height is ignored; only the horizontal offset from the origin decides the cell.
		float localX = worldPos.x - Origin.x;
		float localZ = worldPos.z - Origin.z;
		float total = gridSize * cellSize;

		// Upper bounds are exclusive: with gridSize 5 and cellSize 2, local 10 is off the grid and
		// local 3.9 maps to index 1.
		if (localX < 0f || localZ < 0f || localX >= total || localZ >= total)
		{
			return false;
		}

		x = Mathf.FloorToInt(localX / cellSize);
		z = Mathf.FloorToInt(localZ / cellSize);

		return x >= 0 && z >= 0 && x < gridSize && z < gridSize;
	}

	[System.Serializable]
	private class GridCell
	{
		public int X { get; }
		public int Z { get; }
		public GameObject CellObject { get; }

		public GridCell(int x, int z, GameObject cellObject)
		{
			X = x;
			Z = z;
			CellObject = cellObject;
		}

		public void SetActive(bool active)
		{
			if (CellObject != null)
			{
				CellObject.SetActive(active);
			}
		}

		/// <summary>
		/// A missing animator or audio handler skips only that part of the effect.
		/// </summary>
		public void PlayBreak(int animId, int sfxId)
		{
			if (CellObject == null)
			{
				return;
			}

			EasyAnimator anim = CellObject.GetComponent<EasyAnimator>();
			if (anim != null)
			{
				anim.PlayAnimation(animId);
			}

			if (AudioHandler.instance != null)
			{
				AudioHandler.instance.Play2DSound(sfxId);
			}
		}
	}
}
