/*
 * Holds the fast-travel locations loaded from XML and the set of unlocked ids. ManualStart loads
 * the locations and gives each one a minimap icon anchor. ActivateWayshrinesUI unlocks and selects
 * the location nearest the player before opening the travel UI. Unlocks stay in unlockedLocations
 * across reloads, because the loader clears only the location list.
 */
using System.Collections.Generic;
using UnityEngine;

public class FastTravel : MonoBehaviour
{
    public static FastTravel instance;
    public List<int> unlockedLocations = new List<int>();
    public List<FastTravelLocation> locations = new List<FastTravelLocation>();

    public int homeWayshrine;
    public FastTravelLocation selectedTargetWayshrine;
    public FastTravelLocation activeLocation;


    public void UnlockClosestWayshrine()
    {
        // -1 means nothing has been found yet. Ties keep the earlier location, and an empty list
        // unlocks nothing.
        float closest = -1f;
        FastTravelLocation val = null;
        foreach(FastTravelLocation f in locations)
        {
            float dist = Vector3.Distance(Player.instance.transform.position, f.position);
            if(closest == -1f || dist < closest)
            {
                val = f;
                closest = dist;
            }
        }

        if(val != null)
        {
            UnlockWayshrine(val.id);
        }
    }

    public void SetClosestWayshrineActive()
    {
        // Same nearest-location search as above, but the result is only stored as activeLocation.
        float closest = -1f;
        FastTravelLocation val = null;
        foreach(FastTravelLocation f in locations)
        {
            float dist = Vector3.Distance(Player.instance.transform.position, f.position);
            if(closest == -1f || dist < closest)
            {
                val = f;
                closest = dist;
            }
        }

        if(val != null)
        {
            activeLocation = val;
        }
    }

    public void UnlockWayshrine(int wayshrineId)
    {
        if(!unlockedLocations.Contains(wayshrineId))
        {
            // GetWayshrine returns null for an unknown id, so wayshrineId must exist in locations.
            // The notification appears only on the first unlock.
            UI_Notifications.instance.ShowNotification("Unlocked new location '" + GetWayshrine(wayshrineId).name + "'!");
            unlockedLocations.Add(wayshrineId);
        }
    }

    void Awake()
    {
        instance = this;
    }

    public void ManualStart()
    {
        LoadFastTravelLocations();

        foreach(FastTravelLocation f in locations)
        {
            // A bare GameObject per location gives the minimap a transform to place the icon on.
            GameObject g = new GameObject("FastTravelPoint " + f.name);
            g.transform.position = f.position;
            UI_Minimap.instance.AddMapIcon(g.transform, UI_Minimap.MapIconType.fastTravel, "Fast travel: " + f.name);
        }
    }

    public FastTravelLocation GetWayshrine(int id)
    {
        foreach(FastTravelLocation f in locations)
        {
            if(f.id == id)
            {
                return f;
            }
        }

        return null;
    }

    public class FastTravelLocation
    {
        public int id;
        public int scene;
        public string name;
        public Vector3 position;
        public Vector2 mapPosition;
        public List<int> connections = new List<int>();
    }

    public void LoadFastTravelLocations()
    {
        locations.Clear();

        foreach(string filePath in System.IO.Directory.GetFiles(System.IO.Path.Combine(Application.dataPath, "Data/XMLs/FastTravelLocations"), "FastTravelLocations*.xml"))
        {
            TextAsset file = new TextAsset(System.IO.File.ReadAllText(filePath));
            
            System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
            // A null resolver keeps XmlDocument from fetching external DTDs or entities.
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(file.text);

            foreach(System.Xml.XmlNode node in xmlDoc["locations"].ChildNodes)
            {
                FastTravelLocation loc = new FastTravelLocation();
                // id, name, pos and connections are required; for a missing one, Attributes
                // returns null and .Value throws.
                loc.id = Utils.StringToInt(node.Attributes["id"].Value);
                loc.name = node.Attributes["name"].Value;
                loc.position = Utils.StringToVector3(node.Attributes["pos"].Value);
                loc.connections = Utils.StringToListInt(node.Attributes["connections"].Value);

                // An unlocked attribute with any value unlocks the location at load time, without
                // a notification.
                if(node.Attributes["unlocked"] != null && !unlockedLocations.Contains(loc.id))
                {
                    unlockedLocations.Add(loc.id);
                }
                
                locations.Add(loc);
            }
        }
    }

    internal void ActivateWayshrinesUI()
    {
        // The order matters: the UI opens only after the nearest location is unlocked and set
        // active, so it shows both.
        UnlockClosestWayshrine();
        SetClosestWayshrineActive();
        UI_FastTravel.instance.Activate();
    }
}
