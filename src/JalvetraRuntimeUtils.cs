/*
 * Static helpers shared by gameplay code: flat-plane vector math, nearest-object searches, random
 * picks, scene and GameObject lookups, player-relative checks, and string, number and XML
 * attribute parsing. The methods keep no state. The player-based overloads read positions from the
 * Player and OpenWorldLoader singletons, so those must exist before the calls. StringToInt,
 * StringToVector2 and StringToVector3 log bad input and return zero. The other converters let
 * exceptions from Convert escape.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using UnityEngine;
using UnityEngine.SceneManagement;

public class JalvetraRuntimeUtils : MonoBehaviour
{
	public static void SpawnDebugCube(Vector3 pos)
	{
		GameObject gameObject = GameObject.CreatePrimitive(PrimitiveType.Cube);
		// Destruction is scheduled one second ahead, so the cube shows briefly and needs no
		// cleanup.
		UnityEngine.Object.Destroy(gameObject, 1f);
		gameObject.transform.position = pos;
		gameObject.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
	}

	internal static Scene GetActiveScene()
	{
		return SceneManager.GetActiveScene();
	}

	internal static Vector3 RandomPosition(Vector3 position, int maxDistance)
	{
		// The integer Range excludes its upper bound, so with maxDistance 2 each of x and z shifts
		// by -2 to 1, and y is kept.
		return new Vector3(position.x + (float)UnityEngine.Random.Range(-maxDistance, maxDistance), position.y, position.z + (float)UnityEngine.Random.Range(-maxDistance, maxDistance));
	}

	internal static float V3DistanceWithoutYAxis(Vector3 position, Vector3 pos)
	{
		// The first point takes pos.y, so only the horizontal x/z gap counts.
		return Vector3.Distance(pos, new Vector3(position.x, pos.y, position.z));
	}

	public static Vector3 FloorV3(Vector3 position)
	{
		// The int casts truncate toward zero, so (1.7, -1.7, 0.2) becomes (1, -1, 0).
		return new Vector3((int)position.x, (int)position.y, (int)position.z);
	}

	public static bool IsInt(string x)
	{
		if (int.TryParse(x, out var _))
		{
			return true;
		}
		return false;
	}

	public static bool NumberIsInt(float f)
	{
		// Checks to two decimals. 3.004 gives 300, remainder 0, so true. 2.5 gives 250, remainder
		// 50, so false.
		if (Mathf.RoundToInt(f * 100f) % 100 == 0)
		{
			Debug.Log("int: " + f);
			return true;
		}
		Debug.Log("not int: " + f);
		return false;
	}

	internal static Vector3 PlayerPosition()
	{
		return Player.instance.transform.position;
	}

	public static Vector2 GetMapPos(Vector3 pos)
	{
		// Map cells are 100 units wide on x and z. The cast truncates toward zero, so x 250 gives
		// 2 and x -50 gives 0.
		return new Vector2((int)(pos.x / 100f), (int)(pos.z / 100f));
	}

	public static Vector2 GetMapPos()
	{
		Vector3 position = Player.instance.transform.position;
		return new Vector2((int)(position.x / 100f), (int)(position.z / 100f));
	}

	public static Transform GetClosestTransform(Transform[] positions, Vector3 position)
	{
		Transform result = null;
		// Compares squared distances, which avoids square roots. Null or destroyed entries are
		// skipped, and ties keep the earliest entry. Null comes back when no usable entry exists.
		float num = float.PositiveInfinity;
		Vector3 vector = position;
		foreach (Transform transform in positions)
		{
			if ((bool)transform)
			{
				Vector3 vector2 = transform.position - vector;
				float sqrMagnitude = vector2.sqrMagnitude;
				if (sqrMagnitude < num)
				{
					num = sqrMagnitude;
					result = transform;
				}
			}
		}
		return result;
	}

	public static Vector3 GetClosestVector3(List<Vector3> positions, Vector3 fromPos)
	{
		// Starts from fromPos, so an empty list returns fromPos itself.
		Vector3 result = fromPos;
		float num = float.PositiveInfinity;
		Vector3 vector = fromPos;
		foreach (Vector3 position in positions)
		{
			Vector3 vector2 = position - vector;
			float sqrMagnitude = vector2.sqrMagnitude;
			if (sqrMagnitude < num)
			{
				num = sqrMagnitude;
				result = position;
			}
		}
		return result;
	}

	public static Unit GetClosestUnit(List<Unit> units, Vector3 fromPos)
	{
		Unit result = null;
		float num = float.PositiveInfinity;
		Vector3 vector = fromPos;
		foreach (Unit unit in units)
		{
			if ((bool)unit)
			{
				Vector3 vector2 = unit.transform.position - vector;
				float sqrMagnitude = vector2.sqrMagnitude;
				if (sqrMagnitude < num)
				{
					num = sqrMagnitude;
					result = unit;
				}
			}
		}
		return result;
	}

	public static bool UnitIsBehindTarget(Unit unit, Unit target)
	{
		// A negative dot product between the target-to-unit offset and the target's facing places
		// the unit in the half-space behind the target.
		return Vector3.Dot(unit.transform.position - target.transform.position, target.transform.forward) < 0f;
	}

	public static float DistanceToPlayer(Vector3 p)
	{
		return Vector3.Distance(Player.instance.transform.position, p);
	}

	public static bool ColliderContainsPoint(TriggerBox tb)
	{
		return ColliderContainsPoint(tb.transform, OpenWorldLoader.instance.player.position);
	}

	public static bool ColliderContainsPoint(Transform collider)
	{
		return ColliderContainsPoint(collider, OpenWorldLoader.instance.player.position);
	}

	public static bool ColliderContainsPoint(Transform collider, Vector3 Point)
	{
		// With a SphereCollider, the radius is localScale.x around the transform's position.
		// Otherwise the shape is treated as a unit cube scaled by the transform: the point is
		// mapped into local space and each axis is tested against ±0.5.
		SphereCollider component = collider.GetComponent<SphereCollider>();
		if (component == null)
		{
			Vector3 vector = collider.InverseTransformPoint(Point);
			if (Mathf.Abs(vector.x) < 0.5f && Mathf.Abs(vector.y) < 0.5f && Mathf.Abs(vector.z) < 0.5f)
			{
				return true;
			}
		}
		else if (Vector3.Distance(collider.transform.position, Point) <= component.transform.localScale.x)
		{
			return true;
		}
		return false;
	}

	internal static int Random(int v1, int v2)
	{
		return UnityEngine.Random.Range(v1, v2);
	}

	internal static float Random(float v1, float v2)
	{
		return UnityEngine.Random.Range(v1, v2);
	}

	internal static int Random()
	{
		// The integer Range excludes the maximum, so this yields 0 to 100 inclusive.
		return UnityEngine.Random.Range(0, 101);
	}

	internal static T PickRandomItemFromList<T>(List<T> list)
	{
		// An empty list yields default(T), which is null for reference types.
		if (list.Count > 0)
		{
			return list[UnityEngine.Random.Range(0, list.Count)];
		}
		return default(T);
	}

	public static List<GameObject> GetRootGameObjectsInScene(string sceneName)
	{
		return SceneManager.GetSceneByName(sceneName).GetRootGameObjects().ToList();
	}

	public static List<GameObject> GetRootGameObjectsInScene()
	{
		return SceneManager.GetActiveScene().GetRootGameObjects().ToList();
	}

	public static List<GameObject> GetAllGameObjectsInScene()
	{
		List<GameObject> list = new List<GameObject>();
		GameObject[] rootGameObjects = SceneManager.GetActiveScene().GetRootGameObjects();
		foreach (GameObject gameObject in rootGameObjects)
		{
			// The result includes the root's own Transform, so each root and its descendants are
			// collected.
			Transform[] componentsInChildren = gameObject.transform.GetComponentsInChildren<Transform>();
			for (int j = 0; j < componentsInChildren.Length; j++)
			{
				list.Add(componentsInChildren[j].gameObject);
			}
		}
		return list;
	}

	public static GameObject GetGameObjectInScene(string sceneName, string gameobjectName)
	{
		Scene sceneByName = SceneManager.GetSceneByName(sceneName);
		List<GameObject> list = sceneByName.GetRootGameObjects().ToList();
		// Only root objects are compared, and the first name match wins. A miss is logged and
		// returns null.
		foreach (GameObject item in list)
		{
			if (item.name == gameobjectName)
			{
				return item;
			}
		}
		Debug.Log(gameobjectName + " not found in scene " + sceneName);
		return null;
	}

	internal static MapTileHandler GetMapTileHandler(Vector3Int v)
	{
		// Scene names follow the pattern x_y_z, so (1, 0, -2) is looked up in scene 1_0_-2.
		GameObject gameObjectInScene = GetGameObjectInScene(v.x + "_" + v.y + "_" + v.z, "_MapTileHandler");
		if (gameObjectInScene == null)
		{
			Debug.LogError("maptilehandler not found in " + v);
			return null;
		}
		return gameObjectInScene.GetComponent<MapTileHandler>();
	}

	public static GameObject GetGameObjectInActiveScene(string objectName)
	{
		Scene activeScene = SceneManager.GetActiveScene();
		GameObject[] rootGameObjects = activeScene.GetRootGameObjects();
		foreach (GameObject gameObject in rootGameObjects)
		{
			if (gameObject.name == objectName)
			{
				return gameObject;
			}
			// With a plain name, Transform.Find checks only the direct children of each root.
			Transform transform = gameObject.transform.Find(objectName);
			if (transform != null)
			{
				return transform.gameObject;
			}
		}
		return null;
	}

	public static List<int> StringToListInt(string s)
	{
		List<int> list = new List<int>();
		// Each piece goes through StringToInt, so a bad piece becomes 0 without failing the whole
		// list.
		string[] array = s.Split(',');
		foreach (string s2 in array)
		{
			list.Add(StringToInt(s2));
		}
		return list;
	}

	public static List<string> StringToListString(string s)
	{
		List<string> list = new List<string>();
		string[] array = s.Split(',');
		foreach (string item in array)
		{
			list.Add(item);
		}
		return list;
	}

	public static Vector3 StringToVector3(string s)
	{
		// Strips spaces, brackets and float suffixes, so "(1.5f, 2f, -3f)" becomes "1.5,2,-3".
		s = s.Replace(" ", "");
		s = s.Replace("(", "");
		s = s.Replace(")", "");
		s = s.Replace("f", "");
		try
		{
			// Fewer than three parts, or an unparsable part, throws inside the try. The catch logs
			// it and the method returns Vector3.zero.
			string[] array = s.Split(',');
			Vector3 zero = Vector3.zero;
			zero.x = ConvertStringToFloat(array[0]);
			zero.y = ConvertStringToFloat(array[1]);
			zero.z = ConvertStringToFloat(array[2]);
			return zero;
		}
		catch
		{
			Debug.Log("Couldn't convert string '" + s + "' to vector3");
		}
		return Vector3.zero;
	}

	public static Vector2 StringToVector2(string s)
	{
		try
		{
			// Nothing is stripped here, so the input must be bare "x,y". Text such as "(1,2)"
			// fails and gives Vector2.zero.
			string[] array = s.Split(',');
			Vector2 zero = Vector2.zero;
			zero.x = ConvertStringToFloat(array[0]);
			zero.y = ConvertStringToFloat(array[1]);
			return zero;
		}
		catch
		{
			Debug.Log("Couldn't convert string '" + s + "' to vector2");
		}
		return Vector2.zero;
	}

	public static string ConvertFloatToString(float f)
	{
		// Turns a comma decimal separator from the current culture into a dot, so the text matches
		// what ConvertStringToFloat reads back.
		return (f.ToString() ?? "").Replace(',', '.');
	}

	public static bool StringToBool(string s)
	{
		// Only the exact strings "1" and "true" count. "True" or "yes" return false.
		if (s == "1" || s == "true")
		{
			return true;
		}
		return false;
	}

	public static int StringToInt(string s)
	{
		try
		{
			// A failed conversion is logged and mapped to 0.
			return Convert.ToInt32(s);
		}
		catch
		{
			Debug.Log("StringToInt fail " + s);
			return 0;
		}
	}

	public static float ObjectToFloat(object s)
	{
		return (float)Convert.ToDouble(s);
	}

	public static float ConvertStringToFloat(string s)
	{
		// Parses by hand around the dot, whatever the culture. For "-0.5" the whole part is 0 and
		// the fraction is 5 / 10^1 = 0.5. The leading minus then restores -0.5, which the integer
		// part alone would lose. For "1.05" the fraction is 5 / 100 = 0.05, giving 1.05.
		if (s.Contains("."))
		{
			int num = Convert.ToInt32(s.Split('.')[0]);
			float num2 = Convert.ToInt32(s.Split('.')[1]);
			int length = s.Split('.')[1].Length;
			num2 /= Mathf.Pow(10f, length);
			float num3 = (float)Mathf.Abs(num) + num2;
			return s.StartsWith("-") ? (0f - num3) : num3;
		}
		// Without a dot, the text must be an integer. Otherwise Convert throws and nothing here
		// catches it.
		return Convert.ToInt32(s);
	}

	public static int GetXmlInt(XmlNode node, string value)
	{
		// A present but non-numeric attribute makes Convert.ToInt32 throw. Only a missing
		// attribute falls back to 0.
		if (node.Attributes[value] != null)
		{
			return Convert.ToInt32(node.Attributes[value].Value);
		}
		return 0;
	}

	public static int GetXmlInt(XmlNode node, string value, int defaultValue)
	{
		if (node.Attributes[value] != null)
		{
			return Convert.ToInt32(node.Attributes[value].Value);
		}
		return defaultValue;
	}

	public static string GetXmlString(XmlNode node, string value)
	{
		// The attribute name is lowercased before lookup. A missing attribute gives an empty
		// string.
		if (node.Attributes[value.ToLower()] != null)
		{
			return node.Attributes[value.ToLower()].Value;
		}
		return "";
	}
}
