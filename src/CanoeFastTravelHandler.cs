/*
 * Loads canoe travel points from XML, tracks which ones are unlocked, and opens the travel UI when
 * the player builds a canoe near water. Other code must call ManualStart to load the points and
 * hook save loading; Unity's Start only hooks dialogue. Picking an option at dialogue node 7701
 * runs UseCanoe. UseCanoe probes the ground near the player for water and, on success, unlocks the
 * closest location and marks it active before showing UI_CanoeFastTravel.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using System.Linq;
using System.Xml;

public class CanoeFastTravelHandler : MonoBehaviour
{
    public static CanoeFastTravelHandler instance;

    /// <summary>
    /// Holds location ids, not list indexes. LoadFastTravelLocations and UnlockWayshrine add to it,
    /// and nothing in this class clears it.
    /// </summary>
    public List<int> unlockedLocations = new List<int>();
    public List<FastTravelLocation> locations = new List<FastTravelLocation>();

    public int homeWayshrine = 0;

    public Vector3 nearestWaterPosition;

    public FastTravelLocation selectedTargetWayshrine;

    public void Awake()
    {
        instance = this;
    }

    void Start ()
    {
        DialogueHandler.instance.OnPlayerPickOption += OnPlayerPickOption;
    }

    void OnDestroy()
    {
        DialogueHandler.instance.OnPlayerPickOption -= OnPlayerPickOption;
    }

    void OnPlayerPickOption(string dialogueId, int nodeId, int optionId)
    {
        // optionId is ignored, so every option at that node runs UseCanoe.
        if(dialogueId == "" && nodeId == 7701)
        {
            instance.UseCanoe();
        }
    }

    public void UseCanoe()
    {

        Vector3 playerPosition = JalvetraRuntimeUtils.PlayerPosition();

        bool found = false;
        nearestWaterPosition = Vector3.zero;
        float nearestWaterDistance = 0;
        // Casts 49 rays in a 7 by 7 grid at one-unit spacing, x and z offsets from -3 to +3. Each
        // ray starts 1 unit above the player and reaches 10 units down, so water more than 9 units
        // below the player is missed.
        for (int x = -3; x <= 3; x++)
        {
            for (int y = -3; y <= 3; y++)
            {
                RaycastHit hit;
                if (Physics.Raycast(new Vector3(playerPosition.x + x,playerPosition.y+1,playerPosition.z+ y), Vector3.down,out hit, 10))
                {
                    // Water is recognised only by object name: a collider named "Aquas", or one
                    // whose parent's name starts with "TileWaterPlane".
                    if (hit.collider.gameObject.name == "Aquas" || (hit.collider.gameObject.transform.parent != null && hit.collider.gameObject.transform.parent.name.StartsWith("TileWaterPlane")))
                    {
                        float distance = Vector3.Distance(playerPosition, hit.point);
                        // The distance starts at 0 and a hit replaces it only when it is farther,
                        // so the stored point ends as the farthest water hit among the rays.
                        if (distance > nearestWaterDistance)
                        {
                            nearestWaterDistance = distance;
                            nearestWaterPosition = hit.point;
                            found = true;
                        }
                    }
                }

            }
        }

        if (found)
        {
            ActivateWayshrinesUI();
        }
        else
        {
            UI_Chatbox.instance.AddChatMessage("You must be near water to build a canoe.", UI_Chatbox.MessageType.gameplay);
        }
    }

    public void UnlockClosestWayshrine()
    {
        // A distance of -1 means no candidate yet, so the first location is always taken. Ties
        // keep the earlier location because the test is strict, and an empty list unlocks nothing.
        float dist = -1;
        FastTravelLocation nearestWayshrine = null;
        foreach (FastTravelLocation location in locations)
        {
            float d = Vector3.Distance(Player.instance.transform.position, location.position);
            if(dist == -1 || d < dist)
            {
                nearestWayshrine = location;
                dist = d;
            }
        }

        if (nearestWayshrine != null)
        {
            UnlockWayshrine(nearestWayshrine.id);
        }
    }

    public FastTravelLocation activeLocation;

    /// <summary>
    /// Same nearest search as UnlockClosestWayshrine. An empty list leaves activeLocation
    /// unchanged.
    /// </summary>
    public void SetClosestWayshrineActive()
    {
        float dist = -1;
        FastTravelLocation nearestWayshrine = null;
        foreach (FastTravelLocation location in locations)
        {
            float d = Vector3.Distance(Player.instance.transform.position, location.position);
            if (dist == -1 || d < dist)
            {
                nearestWayshrine = location;
                dist = d;
            }
        }

        if (nearestWayshrine != null)
        {
            activeLocation = nearestWayshrine;
        }
    }

    public void UnlockWayshrine(int wayshrineId)
    {
        // The id must be in locations, since the notification reads GetLocation(id).name before
        // the id is stored. An id that is already unlocked does nothing, so the notice appears
        // once.
        if (!unlockedLocations.Contains(wayshrineId))
        {
            UI_Notifications.instance.ShowNotification("Unlocked new location '" + GetLocation(wayshrineId).name + "'!");
            unlockedLocations.Add(wayshrineId);
        }
    }

    /// <summary>
    /// Not a Unity callback. Locations must be loaded here before a save loads, because
    /// AddMapMarkers iterates them.
    /// </summary>
    public void ManualStart()
    {
        LoadFastTravelLocations();
        
        SaveHandler.onSaveLoaded += SaveHandler_onSaveLoaded;
    }

    private void SaveHandler_onSaveLoaded(SaveHandler.Save obj)
    {
        AddMapMarkers();
    }

    /// <summary>
    /// Runs on every save load. With trait 272, each run creates a new marker GameObject per
    /// location and subscribes QuestUpdate again.
    /// </summary>
    public void AddMapMarkers()
    {
        if (Traits.instance.HasTrait(272)) //travellers trail
        {
            foreach (FastTravelLocation location in locations)
            {
                GameObject marker = new GameObject("CanoeFastTravelPoint "+location.name);
                marker.transform.position = location.position;

                UI_Minimap.instance.AddMapIcon(marker.transform, UI_Minimap.MapIconType.fastTravel, "Canoe Fast travel: " + location.name);
            }

            QuestHandler.OnQuestUpdate += QuestUpdate;
        }
    }

    private void QuestUpdate(QuestHandler.Quest obj)
    {
        
    }

    public FastTravelLocation GetLocation(int id)
    {
        foreach (FastTravelLocation l in locations)
        {
            if (l.id == id) return l;
        }
        return null;
    }

    public void LoadFastTravelLocations()
    {
        // Only locations is cleared. unlockedLocations keeps its earlier entries, so a reload can
        // add ids but never remove them.
        locations.Clear();

        string[] fastravelFiles = Directory.GetFiles(Path.Combine(Application.dataPath, "Data/XMLs/FastTravelCanoe"), "FastTravelCanoe*.xml");

        foreach (string filePath in fastravelFiles)
        {
            TextAsset textAsset = new TextAsset(File.ReadAllText(filePath));
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.XmlResolver = null;
            xmlDocument.LoadXml(textAsset.text);
            XmlNode locationsNode = xmlDocument["locations"];

            foreach (XmlNode node in locationsNode.ChildNodes)
            {
                FastTravelLocation f = new FastTravelLocation();
                // Every child of the locations root needs id, name and pos attributes; reading
                // .Value on a missing one throws.
                f.id = Utils.StringToInt(node.Attributes["id"].Value);
                f.name = node.Attributes["name"].Value;
                f.checks = JalvetraRuntimeUtils.GetXmlString(node, "checks");

                f.position = Utils.StringToVector3(node.Attributes["pos"].Value);

                // A missing unlocked attribute, or the value "1", unlocks the location at load.
                // Any other value leaves the location locked unless its id is already listed.
                if(node.Attributes["unlocked"] == null)
                {
                    if(!unlockedLocations.Contains(f.id)) unlockedLocations.Add(f.id);
                }
                else if (node.Attributes["unlocked"].Value == "1")
                {
                    if(!unlockedLocations.Contains(f.id)) unlockedLocations.Add(f.id);
                }

                locations.Add(f);
            }
        }
    }

    public void ActivateWayshrinesUI()
    {
        // Both steps run before Activate, so the UI opens with the nearest location already
        // unlocked and active.
        UnlockClosestWayshrine();
        SetClosestWayshrineActive();
        UI_CanoeFastTravel.instance.Activate();
    }

    /// <summary>
    /// LoadFastTravelLocations never sets scene, mapPosition or connections, so they keep their
    /// defaults.
    /// </summary>
    public class FastTravelLocation
    {
        public int id;
        public int scene;
        public string name;
        public Vector3 position;
        public Vector2 mapPosition;
        public List<int> connections = new List<int>();
        internal string checks;
    }

}
