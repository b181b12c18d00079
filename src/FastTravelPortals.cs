/*
 * Keeps the fast-travel locations loaded from XML and the set of unlocked location ids.
 * ManualStart loads the locations, adds a minimap icon for each one through a plain GameObject at
 * its position, and subscribes to quest updates. ActivateWayshrinesUI unlocks the location nearest
 * the player and marks it active before opening the fast-travel UI.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class FastTravelPortals : MonoBehaviour
{
    public static FastTravelPortals instance;
    /// <summary>
    /// Location ids, not objects; UnlockWayshrine and the XML loader add an id only when it is not
    /// already present.
    /// </summary>
    public List<int> unlockedLocations = new List<int>();
    public List<FastTravelLocation> locations = new List<FastTravelLocation>();
    public int homeWayshrine;

    public FastTravelLocation selectedTargetWayshrine;
    public FastTravelLocation activeLocation;

    /// <summary>
    /// The XML loader fills only id, name and position.
    /// </summary>
    public class FastTravelLocation
    {
        public int id;
        public int scene;
        public string name;
        public Vector3 position;
        public Vector2 mapPosition;
        public List<int> connections = new List<int>();
    }

    /// <summary>
    /// Finds the location nearest the player by straight-line distance; -1 means no candidate yet,
    /// and an empty list unlocks nothing.
    /// </summary>
    public void UnlockClosestWayshrine()
    {
        float closestDist = -1;
        FastTravelLocation closestLocation = null;

        foreach(var location in locations)
        {
            var dist = Vector3.Distance(Player.instance.transform.position, location.position);
            if(closestDist == -1 || dist < closestDist)
            {
                closestLocation = location;
                closestDist = dist; ;
            }
        }

        if(closestLocation != null)
        {
            UnlockWayshrine(closestLocation.id);
        }
    }

    /// <summary>
    /// Same nearest-location search as UnlockClosestWayshrine, but the result becomes
    /// activeLocation.
    /// </summary>
    public void SetClosestWayshrineActive()
    {
        float closestDist = -1;
        FastTravelLocation closestLocation = null;

        foreach (var location in locations)
        {
            var dist = Vector3.Distance(Player.instance.transform.position, location.position);
            if (closestDist == -1 || dist < closestDist)
            {
                closestLocation = location;
                closestDist = dist; ;
            }
        }

        if(closestLocation != null)
        {
            activeLocation = closestLocation;
        }
    }

    public void UnlockWayshrine(int wayshrineId)
    {
        // The notification appears only the first time an id is unlocked.
        if (!unlockedLocations.Contains(wayshrineId))
        {
            UI_Notifications.instance.ShowNotification("Unlocked new location '" + GetWayshrine(wayshrineId).name + "'!");
            unlockedLocations.Add(wayshrineId);
        }
    }

    private void Awake()
    {
        instance = this;
    }

    public void ManualStart()
    {
        LoadFastTravelLocations();
        foreach (var location in locations)
        {
            GameObject go = new GameObject("FastTravelPoint " + location.name);
            go.transform.position = location.position;

            UI_Minimap.instance.AddMapIcon(go.transform, UI_Minimap.MapIconType.fastTravel, "Fast travel: " + location.name);
        }

        // Subscribes in ManualStart, so quest-driven unlocks only apply after it has run.
        QuestHandler.OnQuestUpdate += QuestUpdate;
    }

    void QuestUpdate(QuestHandler.Quest q)
    {
        // Quest 15 at phase 999 unlocks location ids 1 and 2.
        if(q.questId == 15 && q.currentPhase == 999)
        {
            unlockedLocations.Add(1);
            unlockedLocations.Add(2);
        }
    }

    /// <summary>
    /// Linear search by id; returns null when no location has that id.
    /// </summary>
    public FastTravelLocation GetWayshrine(int id)
    {
        foreach(var location in locations)
        {
            if (location.id == id) return location;
        }

        return null;
    }

    /// <summary>
    /// Clears locations but not unlockedLocations, so a reload keeps earlier unlocks. Reads every
    /// FastTravelPortals*.xml file under Data/XMLs/FastTravelPortals below the data path, whose
    /// root element is "locations".
    /// </summary>
    public void LoadFastTravelLocations()
    {
        locations.Clear();

        foreach (var file in System.IO.Directory.GetFiles(System.IO.Path.Combine(Application.dataPath, "Data/XMLs/FastTravelPortals"), "FastTravelPortals*.xml"))
        {
            TextAsset text = new TextAsset(System.IO.File.ReadAllText(file));

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(text.text);

            var rootNode = doc["locations"];

            // Each child element needs id, name and pos attributes.
            foreach (XmlNode node in rootNode.ChildNodes)
            {
                FastTravelLocation newItem = new FastTravelLocation
                {
                    id = Utils.StringToInt(node.Attributes["id"].Value),
                    name = node.Attributes["name"].Value,
                    position = Utils.StringToVector3(node.Attributes["pos"].Value)
                };

                // Any "unlocked" attribute, whatever its value, unlocks the location at load.
                if(node.Attributes["unlocked"] != null)
                {
                    if(!unlockedLocations.Contains(newItem.id))
                        unlockedLocations.Add(newItem.id);
                }

                locations.Add(newItem);
            }
        }
    }

    public void ActivateWayshrinesUI()
    {
        // Unlocking before the UI opens means the location the player stands at already shows as
        // unlocked.
        UnlockClosestWayshrine();
        SetClosestWayshrineActive();
        UI_FastTravelPortals.instance.Activate();
    }
}
