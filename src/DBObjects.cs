	/*
	 * Holds plain serializable record classes for stat boosts, placed house furniture, item slots,
	 * respawning NPCs and loot, and saved position states, all as public fields with no behavior.
	 */
	using System;
	using UnityEngine;
	using UnityEngine.UI;

	public class DBObjects
	{
		/// <summary>
		/// Marking each nested class Serializable lets Unity serialize its public fields.
		/// </summary>
		[Serializable]
		public class PermanentStatBoost
		{
			public string stat;
			public float value;
		}

		[Serializable]
		public class DBSavedPOHFurniture
		{
			public int uniqueHouseId; // who owns this object
			public int itemId; // uniqueItemId
			public Vector3 pos;
			public int rot;
			public string uniqueId;
		}

		[Serializable]
		public class DBItemSlot
		{
			public int itemId;
			public int itemAmount;
			public int slotId;
		}
		[Serializable]
		public class DBRespawningNpc
		{
			public int typeId;
			public int time;
			public Vector3 pos;
		}

		[Serializable]
		public class RespawningLoot
		{
			public int itemId;
			public int amount;
			public int time;
			public Vector3 pos;
		}

		[Serializable]
		public class SavedPositionState
		{
			public string state;
			public Vector3 pos;
		}
	}
