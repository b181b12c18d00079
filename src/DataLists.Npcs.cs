using UnityEngine;

public static partial class DataLists {
	public partial class Npcs {
	}
}
