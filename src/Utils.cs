using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using LUI;
using UnityEngine;

/// <summary>
/// Shared helpers. Where JalvetraRuntimeUtils already has the same helper, it is called.
/// </summary>
public static class Utils
{
	// XML attributes. A missing attribute (or a node without attributes, such as a comment) gives
	// the default; an attribute that is not a number gives the default too.
	private static string Attr(XmlNode node, string name)
	{
		return node?.Attributes?[name]?.Value;
	}

	public static bool hasXml(XmlNode node, string name)
	{
		return Attr(node, name) != null;
	}

	/// <summary>Present and not empty.</summary>
	public static bool hasXmlInt(XmlNode node, string name)
	{
		return !string.IsNullOrEmpty(Attr(node, name));
	}

	public static int GetXmlInt(XmlNode node, string name, int defaultValue = 0)
	{
		return int.TryParse(Attr(node, name), out int result) ? result : defaultValue;
	}

	public static int getXmlInt(XmlNode node, string name, int defaultValue = 0)
	{
		return GetXmlInt(node, name, defaultValue);
	}

	public static string GetXmlString(XmlNode node, string name)
	{
		return Attr(node, name) ?? "";
	}

	public static string getXmlString(XmlNode node, string name)
	{
		return GetXmlString(node, name);
	}

	/// <summary>"1" or "true" (any case) is true; anything else present is false.</summary>
	public static bool GetXmlBool(XmlNode node, string name, bool defaultValue = false)
	{
		string s = Attr(node, name);
		return s == null ? defaultValue : s == "1" || s.ToLower() == "true";
	}

	public static List<int> GetXmlListInt(XmlNode node, string name)
	{
		return hasXmlInt(node, name) ? StringToListInt(Attr(node, name)) : new List<int>();
	}

	public static float getXmlFloat(XmlNode node, string name)
	{
		return hasXmlInt(node, name) ? ConvertStringToFloat(Attr(node, name)) : 0f;
	}

	// Strings
	public static int StringToInt(this string s) => JalvetraRuntimeUtils.StringToInt(s);
	public static bool IsInt(string s) => JalvetraRuntimeUtils.IsInt(s);
	public static float ConvertStringToFloat(this string s) => JalvetraRuntimeUtils.ConvertStringToFloat(s);
	public static List<int> StringToListInt(string s) => JalvetraRuntimeUtils.StringToListInt(s);
	public static List<string> StringToListString(string s) => JalvetraRuntimeUtils.StringToListString(s);
	public static Vector2 StringToVector2(string s) => JalvetraRuntimeUtils.StringToVector2(s);
	public static Vector3 StringToVector3(this string s) => JalvetraRuntimeUtils.StringToVector3(s);
	public static bool StringToBool(string s) => JalvetraRuntimeUtils.StringToBool(s);

	// Random: the integer maximum is excluded, Random() gives 0 to 100 inclusive.
	public static int Random(int min, int max) => JalvetraRuntimeUtils.Random(min, max);
	public static float Random(float min, float max) => JalvetraRuntimeUtils.Random(min, max);
	public static int Random() => JalvetraRuntimeUtils.Random();
	public static T PickRandomItemFromList<T>(this List<T> list) => JalvetraRuntimeUtils.PickRandomItemFromList(list);
	/// <summary>The item at counter, then counter moves on, back to the start after the last.</summary>
	public static int LoopIntList(this List<int> list, ref int counter)
	{
		if (counter >= list.Count) counter = 0;
		return list[counter++];
	}
	public static int PickRandomIntFromList(List<int> list) => PickRandomItemFromList(list);
	public static string PickRandomStringFromList(List<string> list) => PickRandomItemFromList(list);

	/// <summary>Up to maxDistance away on x and z; the height is kept.</summary>
	public static Vector3 RandomPosition(Vector3 position, float maxDistance)
	{
		return new Vector3(position.x + Random(-maxDistance, maxDistance), position.y, position.z + Random(-maxDistance, maxDistance));
	}

	/// <summary>A random position snapped to the nearest walkable path node.</summary>
	public static Vector3 RandomPositionOnPathMap(Vector3 position, float maxDistance)
	{
		return FenreTo.RayCasterGrid.instance.FindNearestNodePosition(RandomPosition(position, maxDistance));
	}

	/// <summary>A point in the transform's box: the unit cube in its local space, as ColliderContainsPoint tests.</summary>
	public static Vector3 RandomPointInBounds(Transform t)
	{
		return t.TransformPoint(new Vector3(Random(-0.5f, 0.5f), Random(-0.5f, 0.5f), Random(-0.5f, 0.5f)));
	}

	// World
	public static Vector3 PlayerPosition() => JalvetraRuntimeUtils.PlayerPosition();
	public static float DistanceToPlayer(Vector3 p) => JalvetraRuntimeUtils.DistanceToPlayer(p);
	public static Vector2 GetMapPos() => JalvetraRuntimeUtils.GetMapPos();
	public static Vector2 GetMapPos(Vector3 pos) => JalvetraRuntimeUtils.GetMapPos(pos);
	public static bool ColliderContainsPoint(Transform collider) => JalvetraRuntimeUtils.ColliderContainsPoint(collider);
	public static bool ColliderContainsPoint(Transform collider, Vector3 point) => JalvetraRuntimeUtils.ColliderContainsPoint(collider, point);
	public static float V3DistanceWithoutYAxis(Vector3 a, Vector3 b) => JalvetraRuntimeUtils.V3DistanceWithoutYAxis(a, b);
	public static Vector3 FloorV3(Vector3 v) => JalvetraRuntimeUtils.FloorV3(v);
	public static Transform GetClosestTransform(Transform[] positions, Vector3 position) => JalvetraRuntimeUtils.GetClosestTransform(positions, position);
	public static Vector3 GetClosestVector3(List<Vector3> positions, Vector3 fromPos) => JalvetraRuntimeUtils.GetClosestVector3(positions, fromPos);
	public static GameObject GetGameObjectInScene(string sceneName, string objectName) => JalvetraRuntimeUtils.GetGameObjectInScene(sceneName, objectName);

	/// <summary>Depth first through all descendants; null if none has the name.</summary>
	public static GameObject GetChildGameObjectByName(GameObject parent, string name)
	{
		foreach (Transform child in parent.transform)
		{
			if (child.name == name)
			{
				return child.gameObject;
			}
			GameObject found = GetChildGameObjectByName(child.gameObject, name);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	/// <summary>The point distance units from position along the yaw angle (degrees).</summary>
	public static Vector3 GetForwardPosition(Vector3 position, float angle, float distance)
	{
		return position + Quaternion.Euler(0f, angle, 0f) * Vector3.forward * distance;
	}

	public static float GetHealthPercent(Unit unit)
	{
		return unit.currentHealth / unit.stats.GetStatValue(StatsHandler.StatType.health);
	}

	/// <summary>Where the player goes to reach a target: a position, an interactable's interact position, or the object's position.</summary>
	public static Vector3 GetPositionFromObject(object o)
	{
		if (o is Vector3 v)
		{
			return v;
		}
		if (o is Interactable i)
		{
			return i.GetInteractPosition(Player.instance.transform);
		}
		if (o is Component c)
		{
			return c.transform.position;
		}
		if (o is GameObject g)
		{
			return g.transform.position;
		}
		return Vector3.zero;
	}

	/// <summary>An NPC's interact distance of 0 means the default of 2.</summary>
	public static float GetInteractDistanceFromObject(object o)
	{
		if (o is NPC npc && npc.customInteractDistance != 0f)
		{
			return npc.customInteractDistance;
		}
		if (o is Interactable i)
		{
			return i.customInteractDistance;
		}
		return 2f;
	}

	// Colours
	public static Color Color255(float r, float g, float b)
	{
		return new Color(r / 255f, g / 255f, b / 255f);
	}

	public static Color GetColor(Color c) => c;
	public static Color V3ToColor(Vector3 v) => new Color(v.x, v.y, v.z);
	public static Vector3 ColorToV3(Color c) => new Vector3(c.r, c.g, c.b);

	// UI
	public static void AddUIMouseHover(string text, LUI_Image image)
	{
		image.AddMouseHover(UI_Cursor.instance.SetUIMouseHoverText, new object[] { text ?? "" }, UI_Cursor.instance.SetUIMouseHoverText, new object[] { "" });
	}

	/// <summary>Resizes the texture in place (nearest pixel).</summary>
	public static void ScaleTexture(Texture2D tex, int width, int height)
	{
		Color[] pixels = new Color[width * height];
		for (int y = 0; y < height; y++)
		{
			for (int x = 0; x < width; x++)
			{
				pixels[y * width + x] = tex.GetPixel(x * tex.width / width, y * tex.height / height);
			}
		}
		tex.Reinitialize(width, height);
		tex.SetPixels(pixels);
		tex.Apply();
	}

	/// <summary>The rect lies on the ground plane: its y is world z.</summary>
	public static void DrawGizmoRect(Rect r)
	{
		Vector3 a = new Vector3(r.xMin, 0f, r.yMin), b = new Vector3(r.xMax, 0f, r.yMin), c = new Vector3(r.xMax, 0f, r.yMax), d = new Vector3(r.xMin, 0f, r.yMax);
		Gizmos.DrawLine(a, b);
		Gizmos.DrawLine(b, c);
		Gizmos.DrawLine(c, d);
		Gizmos.DrawLine(d, a);
	}

	/// <summary>Outside the editor there is no popup; the message is logged as an error.</summary>
	public static void ShowEditorPopup(string message)
	{
		Debug.LogError(message);
	}

	public static void CopyStringToClipboard(string s)
	{
		GUIUtility.systemCopyBuffer = s;
	}

	// Save file encoding: UTF-8 text as Base64. Decrypt ignores the line break the file ends with,
	// and passes plain JSON through: backups are plain and are restored into the saves folder.
	public static string Encrypt(string s)
	{
		return Convert.ToBase64String(Encoding.UTF8.GetBytes(s));
	}

	public static string Decrypt(string s)
	{
		s = s.Trim();
		return s.StartsWith("{") ? s : Encoding.UTF8.GetString(Convert.FromBase64String(s));
	}

	public static class RichTextStripper
	{
		/// <summary>Removes rich-text tags such as &lt;b&gt;, &lt;/i&gt; and &lt;color=#fff&gt;.</summary>
		public static string StripRichTextFormat(string s)
		{
			return s == null ? null : Regex.Replace(s, "</?[A-Za-z]+(=[^>]*)?>", "");
		}
	}
}
