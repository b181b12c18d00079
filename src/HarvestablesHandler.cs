using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

/// <summary>
/// Loads resource templates from XML and tracks respawn timers. Resources are matched to timers by
/// exact world position.
/// </summary>
public class HarvestablesHandler : MonoBehaviour
{
    public static HarvestablesHandler instance;

    public List<Interactable_Resource> resources = new List<Interactable_Resource>();
    public List<Respawning> respawning = new List<Respawning>();
    public List<HarvestableTemplate> harvestablesList = new List<HarvestableTemplate>();

    void Awake() {
        instance = this;
    }

    public void RefreshRespawningResources() {
        foreach (var r in resources) {

            // refresh unfinished respawns
            if (r != null) {
                // Re-exhausts resources whose respawn is still pending, for example after they
                // were re-created.
                if (IsRespawning(r.transform.position)) {
                    r.Exhausted();
                }
            }
        }
    }

    private void Start() {
        InvokeRepeating("Tick1000", 0f, 1f);
    }

    public void ManualStart() {
        LoadHarvestables();
    }

    private void Tick1000() {
        // Time is counted in whole ticks, one per second. A time of -1 is a pending state that
        // IsRespawning turns into 1.
        for (int i = 0; i < respawning.Count; i++) {

            Respawning respawn = respawning[i];

            if (respawn != null && respawn.time > 0) {
                respawn.time--;
                if (respawn.time <= 0) {
                    respawning.Remove(respawn);
                    // Steps back after removing so the next entry is not skipped.
                    i--;

                    foreach (var r in resources) {
                        if (r != null)
                            if (r.transform.position == respawn.pos) {
                                r.Respawn();
                            }
                    }
                }
            }
        }
    }

    public bool IsRespawning(Vector3 startingPos) {
        foreach (var r in respawning) {
            var template = GetTemplate(r.id);
            // refresh unfinished respawns
            if (r != null && template != null) {
                // Turns a pending -1 entry into a one-tick timer when the template can respawn;
                // with respawnTime 0 it stays -1 and keeps counting as respawning.
                if (r.time == -1 && template.respawnTime > 0) {
                    r.time = 1;
                }

                if (r.time > 0 || r.time == -1) {
                    if (r.pos == startingPos) {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    public enum Tool {
        hatchet, pickaxe, broom, fishingrod, none
    }

    public class HarvestableTemplate {

        internal int typeId;

        internal string name;

        internal int level;

        internal SkillsHandler.SkillType skill;

        internal List<Tool> tools = new List<Tool>();

        internal int endGfx;
        public int endSfx;
        public float customInteractDistance;

        internal int minHealth;

        internal int maxHealth;

        internal int respawnTime;

        internal int takehitSfx;

        public string actionName;
        public float harvestTime;
        public float hitTime;

        public List<HarvestingItem> harvestingItems;

        public int animation;
        public bool noLeftClickInteract;
        public int receiveItemSfx;
        public bool hideMinimap;
        public int takehitanimation;
        public bool noHighlight;
        public bool hideMilestone;
        internal string visibilityChecks;
    }

    [Serializable]
    public class Respawning {

        public int id;
        public int time;
        public Vector3 pos;
    }

    public void AddRespawning() {
    }

    private void Update() {
    }

    internal string GetHarvestingActionName(HarvestableTemplate temp) {
        if (temp.skill == SkillsHandler.SkillType.fishing) {
            return "Fishing...";
        }
        else if (temp.skill == SkillsHandler.SkillType.mining) {
            return "Mining...";
        }
        else if (temp.skill == SkillsHandler.SkillType.woodcutting) {
            return "Chopping...";
        }
        return "Interacting";
    }

    public string GetToolName(Tool t) {

        if (t == Tool.fishingrod) {
            return "Fishing rod";
        }

        var str = t.ToString();
        // Capitalises the first letter, for example "pickaxe" becomes "Pickaxe".
        return (str.Remove(1).ToUpper() + str.Substring(1));
    }

    public static Tool GetToolFromString(string s) {

        foreach (var tool in Enum.GetValues(typeof(Tool))) {
            // The match ignores case but not spaces, so "hatchet, pickaxe" gives "hatchet" and
            // then none for " pickaxe".
            if (tool.ToString().ToLower() == s.ToLower()) {
                return (Tool) tool;
            }
        }

        return Tool.none;
    }

    public HarvestableTemplate GetTemplate(int id) {
        foreach (var r in harvestablesList) {
            if (r.typeId == id) {
                return r;
            }
        }
        Debug.Log("Resource template " + id + " not found");
        return null;
    }

    public void LoadHarvestables() {
        harvestablesList.Clear();


        var watch = System.Diagnostics.Stopwatch.StartNew(); // start a new stopwatch

        int count = 0;

        // Searches the Data/XMLs/Harvestables folder under the application data path.
        var files = Directory.GetFiles(Path.Combine(Application.dataPath, "Data/XMLs/Harvestables"), "HarvestableInfo*.xml");


        var filesOrdered = new List<string>();
        var finalFile = new List<string>();

        foreach (var file in files) {

            if (Path.GetFileName(file).Equals("HarvestableInfo.xml", StringComparison.OrdinalIgnoreCase)) {
                finalFile.Add(file);
            }
            else {
                filesOrdered.Add(file);
            }
        }
        // The base file is read last, so for each typeid the extra files win because the first one
        // loaded is kept.
        filesOrdered.AddRange(finalFile); //final one goes last


        var filearr = filesOrdered.ToArray();



        // the ids that have already been loaded. Used to dodge duplicate ids.
        List<int> loadedIds = new List<int>();

        foreach (var f in filearr) {

            TextAsset txtAsset = new TextAsset(File.ReadAllText(f));
            XmlDocument doc = new XmlDocument();
            // With no resolver, external entities and DTDs are not fetched.
            doc.XmlResolver = null;
            doc.LoadXml(txtAsset.text);

            XmlNode rootNode = doc["harvestables"];
            foreach (XmlNode t in rootNode.ChildNodes) {
                HarvestableTemplate temp = new HarvestableTemplate();
                temp.typeId = Convert.ToInt32(t.Attributes["typeid"].Value);

                if (loadedIds.Contains(temp.typeId)) continue; // id was already loaded

                loadedIds.Add(temp.typeId);

                temp.name = t.Attributes["name"].Value;
                temp.level = Convert.ToInt32(t.Attributes["level"].Value);

                temp.skill = SkillsHandler.GetSkillTypeFromString(t.Attributes["skill"].Value);

                if (t.Attributes["tool"] != null) {
                    foreach (var s in t.Attributes["tool"].Value.Split(',')) {
                        temp.tools.Add(GetToolFromString(s));
                    }
                }
                if (t.Attributes["endgfx"] != null) {
                    temp.endGfx = Convert.ToInt32(t.Attributes["endgfx"].Value);
                }
                if (t.Attributes["nohighlight"] != null) {
                    temp.noHighlight = true;
                }
                if (t.Attributes["hidemilestone"] != null) {
                    temp.hideMilestone = true;
                }
                if (t.Attributes["takehitanimation"] != null) {
                    temp.takehitanimation = Convert.ToInt32(t.Attributes["takehitanimation"].Value);
                }
                if (t.Attributes["actionname"] != null) {
                    temp.actionName = t.Attributes["actionname"].Value;
                }
                if (t.Attributes["visibilitychecks"] != null) {
                    temp.visibilityChecks = t.Attributes["visibilitychecks"].Value;
                }
                if (t.Attributes["noLeftClickInteract"] != null) {
                    temp.noLeftClickInteract = true;
                }
                if (t.Attributes["hideMinimap"] != null) {
                    temp.hideMinimap = true;
                }
                // health must be written as "min-max", for example "3-8"; a value without a dash
                // throws.
                temp.minHealth = Convert.ToInt32(t.Attributes["health"].Value.Split('-')[0]);
                temp.maxHealth = Convert.ToInt32(t.Attributes["health"].Value.Split('-')[1]);

                temp.respawnTime = Convert.ToInt32(t.Attributes["respawntime"].Value);
                if (t.Attributes["animation"] != null) {
                    temp.animation = Convert.ToInt32(t.Attributes["animation"].Value);
                }

                if (t.Attributes["interactDistance"] != null) {
                    temp.customInteractDistance = t.Attributes["interactDistance"].Value.ConvertStringToFloat();
                }
                temp.takehitSfx = 0;
                if (t.Attributes["harvestSfx"] != null) {
                    temp.takehitSfx = Convert.ToInt32(t.Attributes["harvestSfx"].Value);
                }
                if (t.Attributes["receiveItemSfx"] != null) {
                    temp.receiveItemSfx = Convert.ToInt32(t.Attributes["receiveItemSfx"].Value);
                }
                if (t.Attributes["endSfx"] != null) {
                    temp.endSfx = Convert.ToInt32(t.Attributes["endSfx"].Value);
                }
                // Given in milliseconds, for example 2500 becomes 2.5 s. harvesttime and
                // respawntime are required attributes.
                temp.harvestTime = (Convert.ToInt32(t.Attributes["harvesttime"].Value) / 1000f);

                if (t.Attributes["hittime"] != null) {
                    temp.hitTime = (Convert.ToInt32(t.Attributes["hittime"].Value) / 1000f);
                }

                temp.harvestingItems = new List<HarvestingItem>();

                foreach (XmlNode item in t.ChildNodes) {
                    HarvestingItem hi = new HarvestingItem();
                    hi.itemTypeId = Convert.ToInt32(item.Attributes["id"].Value);
                    hi.dropRate = Convert.ToInt32(item.Attributes["droprate"].Value);
                    hi.minAmount = Convert.ToInt32(item.Attributes["minamount"].Value);
                    hi.maxAmount = Convert.ToInt32(item.Attributes["maxamount"].Value);
                    // Checks are skipped when CBActions has not been created yet at load time.
                    if (item.Attributes["checks"] != null && CBActions.instance != null) {
                        hi.generatedChecks = CBActions.instance.CreateCBChecks(item.Attributes["checks"].Value);
                    }
                    if (item.Attributes["dontconsumehealth"] != null) {
                        hi.consumehealth = false;
                    }
                    else {
                        hi.consumehealth = true;
                    }
                    temp.harvestingItems.Add(hi);
                }

                harvestablesList.Add(temp);
                count++;
            }
        }
        watch.Stop(); // stop the stopwatch
    }

    public int GetHarvestingXp(SkillsHandler.SkillType s, int level) {
        // For example, level 20 gives 10 + 0.15·400 = 70, and fishing triples that to 210. The
        // result is cut down to a whole number.
        int skillExp = (int) (10f + 0.15f * Mathf.Pow(level, 2));

        if (s == SkillsHandler.SkillType.fishing) {
            skillExp = skillExp * 3;
        }

        return skillExp;
    }
}
