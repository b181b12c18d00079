/*
 * Keeps integer and string counters for each NPC type in a scene-wide component that other code
 * reaches through the static instance set in Awake. Lookups search linearly, first by type id and
 * then by variable id, skip null entries and return the first match. The increase, decrease and
 * set calls create a missing NPC or variable record on demand, starting at zero. GetNpcVarIntValue
 * only reads, and returns 0 when either record is absent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NPCVariables : MonoBehaviour {
	public const string interactedCounter = "interactedWithCounter";
	public const string playerAttackedCounter = "playerAttackedCounter";

	[Serializable]
	public class Npc {
		public List<NpcVariable> variables = new List<NpcVariable>();
		public int typeId;

		public List<UniqueNpcVariable> uniqueNpcVariables = new List<UniqueNpcVariable>();


		/// <summary>
		/// Returns null when no entry matches id.
		/// </summary>
		public NpcVariable GetVariable(string id) {
			foreach (var variable in variables) {
				if (variable != null && variable.id == id) {
					return variable;
				}
			}
			return null;
		}
		/// <summary>
		/// A newly created variable starts at 0 with a null valueString and is appended, so later
		/// lookups find it.
		/// </summary>
		public NpcVariable GetOrCreateVariable(string id) {
			var variable = GetVariable(id);
			if (variable == null) {
				variable = new NpcVariable();
				variable.value = 0;
				variable.id = id;
				variables.Add(variable);
			}
			return variable;
		}
	}
	[Serializable]
	public class NpcVariable {
		public string id;
		public int value;
		public string valueString;

		public int GetValueInt() {
			return value;
		}
		public string GetValueString() {
			return valueString;
		}

		public void IncreaseValueInt() {
			int temp = value;
			temp++;
			value = temp;
		}
		public void DecreaseValueInt() {
			int temp = value;
			temp--;
			value = temp;
		}
	}
	public List<Npc> npcVariables = new List<Npc>();

	public static NPCVariables instance;
	/// <summary>
	/// If several of these components wake, the last one to run Awake wins, and instance stays null
	/// until one does.
	/// </summary>
	void Awake() {
		instance = this;
	}

	/// <summary>
	/// If the NPC or the variable is missing, this reads as 0, e.g. 0 before any IncreaseVarInt(3,
	/// "x") and 1 after one such call.
	/// </summary>
	public int GetNpcVarIntValue(int npcTypeId, string varId) {
		var intValue = 0;
		var npc = GetNpc(npcTypeId);
		if (npc != null) {
			var npcVariable = npc.GetVariable(varId);
			if (npcVariable != null) {
				intValue = npcVariable.GetValueInt();
			}
		}
		return intValue;
	}
	public Npc GetNpc(int npcTypeId) {
		foreach (var npcVar in npcVariables) {
			if (npcVar != null && npcVar.typeId == npcTypeId) {
				return npcVar;
			}
		}
		return null;
	}
	public Npc GetOrCreateNpc(int npcTypeId) {
		var npcVar = GetNpc(npcTypeId);
		if (npcVar == null) {
			npcVar = new Npc();
			npcVar.typeId = npcTypeId;
			npcVariables.Add(npcVar);
		}
		return npcVar;
	}

	public class UniqueNpcVariable {
		public int uniqueId;
	}

	/// <summary>
	/// Creates both records when they are absent, so the first call on a fresh id leaves the value
	/// at 1.
	/// </summary>
	public void IncreaseVarInt(int npcTypeId, string id) {
		GetOrCreateNpc(npcTypeId).GetOrCreateVariable(id).IncreaseValueInt();
	}
	public void DecreaseVarInt(int npcTypeId, string id) {
		GetOrCreateNpc(npcTypeId).GetOrCreateVariable(id).DecreaseValueInt();
	}

	/// <summary>
	/// Overwrites the value outright, creating the records first when they are absent.
	/// </summary>
	internal void SetVarInt(int npcTypeId, string id, int value) {
		GetOrCreateNpc(npcTypeId).GetOrCreateVariable(id).value = value;
	}

	void Update() {
		
	}
}
