/*
 * Builds a list of map settings from an XML file at startup and answers lookups by scene
 * coordinate. Awake publishes the component through the static instance, and Start then fills maps
 * by calling loadMaps, so a lookup made before Start finds no entry. Each child of the root
 * element becomes one Map; optional attributes override the field defaults, and flag attributes
 * switch a setting on. GetMap returns the entry whose sceneId matches, or a new all-default Map
 * when none does.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MapsHandler : MonoBehaviour
{
    /// <summary>
    /// Overwritten by whichever MapsHandler runs Awake last.
    /// </summary>
    public static MapsHandler instance;
    public List<Map> maps = new List<Map>();

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        loadMaps();
    }

    void Update()
    {

    }

    /// <summary>
    /// One map's settings, keyed by sceneId; the field initializers are the values that lookups for
    /// unlisted maps get.
    /// </summary>
    [Serializable]
    public class Map
    {
        public string name;
        public Vector2 sceneId;
        public int music;
        public int ambience;
        public int combatMusic;
        /// <summary>
        /// A grid coordinate for each map reachable from this one, parsed from entries such as
        /// "4-7".
        /// </summary>
        public List<Vector2> connectedMaps = new List<Vector2>();
        public float fogginess = 0.6f;
        /// <summary>
        /// The same default fog colour is applied again in loadMaps when fogcolor is missing.
        /// </summary>
        public Color fogColor = new Color(0.24705882352941178f, 0.3843137254901961f, 0.41568627450980394f);
        public Color ambientColor = new Color(0.5019607843137255f, 0.5019607843137255f, 0.5019607843137255f);
        public Color sunColor = new Color(1, 0.9843137254901961f, 0.9019607843137255f);
        public bool hasWaterColor = false;
        public Color waterColor;
        public bool indoors = false;
        public int maxCameraZoom;
        public int maxMinimapZoom;
        /// <summary>
        /// Being internal, Unity does not serialize this field, so it shows only what loadMaps set.
        /// </summary>
        internal float pfNodeSize;
        public float sunlight = 1f, indoorSunlight = 0.2f;
        public int viewdistance = 90;
        public bool dontLoadNearbyScenes = false;
        /// <summary>
        /// Null means no respawnmap attribute was given.
        /// </summary>
        public Vector2? respawnPointMap = null;
        public int npcviewdistance;
        public bool noWorldMap = false;
        public bool noMiniMap = false;

        public bool borderLeft = false,
            borderRight = false,
            borderUp = false,
            borderDown = false,
            borderAll = false,
            noBorder = false;

        public bool teleportsdisabled;
    }

    /// <summary>
    /// Looks up the map that Utils.GetMapPos reports for the player's current position.
    /// </summary>
    public Map GetMap()
    {
        Vector2 sceneId = Utils.GetMapPos(Utils.PlayerPosition());
        return GetMap(sceneId);
    }


    /// <summary>
    /// Compares with Vector2 equality and returns the first match in list order; on no match, the
    /// default Map it returns is not added to maps, so changes to it are lost.
    /// </summary>
    public Map GetMap(Vector2 map)
    {
        foreach (MapsHandler.Map M in maps)
        {
            if (M.sceneId == map)
            {
                return M;
            }
        }

        return new Map();
    }


    public void loadMaps()
    {
        // Clearing first lets this be called again to reload without duplicating entries.
        maps.Clear();
        // The path is relative to Application.dataPath, so the XML must ship under Data/XMLs/Maps
        // inside the data folder.
        string filePath = Path.Combine(Application.dataPath, "Data/XMLs/Maps/Maps.xml");
        XmlDocument doc = new XmlDocument();
        doc.Load(filePath);
        // Every child node is read as a map; a node without a name, sceneid, music or ambience
        // attribute throws when that attribute's Value is read.
        foreach (XmlNode mapNode in doc["maps"].ChildNodes)
        {
            Map newMap = new Map();

            newMap.name = mapNode.Attributes["name"].Value;

            //----------------------lighting

            if (mapNode.Attributes["fogginess"] != null)
            {
                newMap.fogginess = Utils.ConvertStringToFloat(mapNode.Attributes["fogginess"].Value);
            }
            else
            {
                newMap.fogginess = 0.6f; //default value
            }

            // A list such as "4-7,5-7" gives (4, 7) and (5, 7); entries split on commas, and each
            // one on a dash.
            if (mapNode.Attributes["connectedmaps"] != null) //gets all the maps this map is connected to
            {
                // Having an explicit connection list also turns on dontLoadNearbyScenes.
                newMap.dontLoadNearbyScenes = true;
                newMap.connectedMaps = new List<Vector2>();
                foreach (string splittedstr in mapNode.Attributes["connectedmaps"].Value.Split(','))
                {
                    newMap.connectedMaps.Add(new Vector2(Utils.StringToInt(splittedstr.Split('-')[0]), Utils.StringToInt(splittedstr.Split('-')[1])));
                }
            }

            // When absent, maxCameraZoom stays 0, as do maxMinimapZoom and combatMusic further
            // down.
            if (mapNode.Attributes["maxcamerazoom"] != null)
            {
                newMap.maxCameraZoom = Convert.ToInt32(mapNode.Attributes["maxcamerazoom"].Value);
            }

            if (mapNode.Attributes["pfnodesize"] != null)
            {
                newMap.pfNodeSize = Utils.ConvertStringToFloat(mapNode.Attributes["pfnodesize"].Value);
            }

            if (mapNode.Attributes["npcviewdistance"] != null)
            {
                newMap.npcviewdistance = Utils.StringToInt(mapNode.Attributes["npcviewdistance"].Value);
            }
            else
            {
                newMap.npcviewdistance = 50;
            }

            if (mapNode.Attributes["maxminimapzoom"] != null)
            {
                newMap.maxMinimapZoom = Convert.ToInt32(mapNode.Attributes["maxminimapzoom"].Value);
            }

            // Colours are written as "r,g,b" in 0-255, so "255,128,0" becomes (1, 0.502, 0); fewer
            // than three parts or a non-integer part throws.
            if (mapNode.Attributes["fogcolor"] != null)
            {
                string[] spColor = mapNode.Attributes["fogcolor"].Value.Split(',');
                int r = Convert.ToInt32(spColor[0]);
                int g = Convert.ToInt32(spColor[1]);
                int b = Convert.ToInt32(spColor[2]);
                newMap.fogColor = new Color(r / 255f, g / 255f, b / 255f);
            }
            else
            {
                newMap.fogColor = new Color(0.24705882352941178f, 0.3843137254901961f, 0.41568627450980394f);
            }
            if (mapNode.Attributes["suncolor"] != null)
            {

                string[] spColor = mapNode.Attributes["suncolor"].Value.Split(',');
                int r = Convert.ToInt32(spColor[0]);
                int g = Convert.ToInt32(spColor[1]);
                int b = Convert.ToInt32(spColor[2]);
                newMap.sunColor = new Color(r / 255f, g / 255f, b / 255f);
            }
            else
            {
                newMap.sunColor = new Color(1, 0.9843137254901961f, 0.9019607843137255f);
            }

            // hasWaterColor marks whether waterColor was set, since a missing attribute leaves
            // waterColor at its default.
            if (mapNode.Attributes["watercolor"] != null)
            {
                newMap.hasWaterColor = true;
                string[] spColor = mapNode.Attributes["watercolor"].Value.Split(',');
                int r = Convert.ToInt32(spColor[0]);
                int g = Convert.ToInt32(spColor[1]);
                int b = Convert.ToInt32(spColor[2]);
                newMap.waterColor = new Color(r / 255f, g / 255f, b / 255f);
            }

            //-----------------------lighting
          
            
            if (mapNode.Attributes["tpdisabled"] != null)
            {
                newMap.teleportsdisabled = true;
            }

            if (mapNode.Attributes["indoors"] != null)
            {
                newMap.indoors = true;
            }

            if (mapNode.Attributes["noworldmap"] != null)
            {
                newMap.noWorldMap = true;
            }

            if (mapNode.Attributes["nominimap"] != null)
            {
                newMap.noMiniMap = true;
            }

            if (mapNode.Attributes["sunlight"] != null)
            {
                newMap.sunlight = Utils.ConvertStringToFloat(mapNode.Attributes["sunlight"].Value);
            }
            else { newMap.sunlight = 1f; } //default value

            if (mapNode.Attributes["viewdistance"] != null)
            {
                newMap.viewdistance = Utils.StringToInt(mapNode.Attributes["viewdistance"].Value);
            }
            else { newMap.viewdistance = 90; } //default value

            if (mapNode.Attributes["indoorsunlight"] != null)
            {
                newMap.indoorSunlight = Utils.ConvertStringToFloat(mapNode.Attributes["indoorsunlight"].Value);
            }
            else { newMap.indoorSunlight = 0.2f; } //default value

            if (mapNode.Attributes["ambientcolor"] != null)
            {
                string[] spColor = mapNode.Attributes["ambientcolor"].Value.Split(',');
                int r = Convert.ToInt32(spColor[0]);
                int g = Convert.ToInt32(spColor[1]);
                int b = Convert.ToInt32(spColor[2]);
                newMap.ambientColor = new Color(r / 255f, g / 255f, b / 255f);
            }
            else
            {
                newMap.ambientColor = new Color(0.5019607843137255f, 0.5019607843137255f, 0.5019607843137255f);
            }

            // The sceneid "x,y" uses commas, unlike the dashes in connectedmaps; "3,5" becomes (3,
            // 5).
            newMap.sceneId = new Vector2(Convert.ToInt32(mapNode.Attributes["sceneid"].Value.Split(',')[0]), Convert.ToInt32(mapNode.Attributes["sceneid"].Value.Split(',')[1]));
            newMap.music = Convert.ToInt32(mapNode.Attributes["music"].Value);

            if (mapNode.Attributes["combatmusic"] != null)
            {
                newMap.combatMusic = Convert.ToInt32(mapNode.Attributes["combatmusic"].Value);
            }

            if (mapNode.Attributes["respawnmap"] != null)
            {
                // Uses the same "x,y" format as sceneid.
                newMap.respawnPointMap = new Vector2(Convert.ToInt32(mapNode.Attributes["respawnmap"].Value.Split(',')[0]), Convert.ToInt32(mapNode.Attributes["respawnmap"].Value.Split(',')[1]));
            }

            // Either this flag or a connectedmaps attribute can turn dontLoadNearbyScenes on.
            if (mapNode.Attributes["dontloadnearbyscenes"] != null)
            {
                newMap.dontLoadNearbyScenes = true;
            }

            if (mapNode.Attributes["borderup"] != null)
            {
                newMap.borderUp = true;
            }

            if (mapNode.Attributes["borderdown"] != null)
            {
                newMap.borderDown = true;
            }

            if (mapNode.Attributes["borderleft"] != null)
            {
                newMap.borderLeft = true;
            }

            if (mapNode.Attributes["borderright"] != null)
            {
                newMap.borderRight = true;
            }

            if (mapNode.Attributes["borderall"] != null)
            {
                newMap.borderAll = true;
            }

            if (mapNode.Attributes["noborder"] != null)
            {
                newMap.noBorder = true;
            }

            newMap.ambience = Convert.ToInt32(mapNode.Attributes["ambience"].Value);

            maps.Add(newMap);
        }
    }
}
