/*
 * Singleton that loads house templates from XML files, tracks owned houses and placed furniture,
 * and buys or sells houses for coins. Templates load in Start, while owned houses and furniture
 * come from save data and LoadFurniture. Each save load adds one minimap icon per template. Houses
 * are found by a raycast onto house terrain or by straight-line distance to template positions.
 */
using Assets.Scripts.Handlers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using UnityEngine;

public class PlayerHouseHandler : MonoBehaviour {
    public static PlayerHouseHandler instance;
    public List<int> unlockedHouses = new List<int>();
    public List<Furniture> furniture = new List<Furniture>();
    public List<PlayerHouseTemplate> playerHouseTemplates = new List<PlayerHouseTemplate>();

    /// <summary>
    /// Returns null when no template has this id.
    /// </summary>
    internal PlayerHouseTemplate GetHouseTemplate(int houseId) {
        return playerHouseTemplates.SingleOrDefault(x => x.houseId == houseId);
    }

    [Serializable]
    public class Furniture {
        public int houseId;
        public string uniqueId;
        public int itemId;
        public Vector3 pos;
        public int rot;
    }

    [Serializable]
    public class PlayerHouseTemplate {
        public int houseId;
        public Vector3 position;
        public string name;
        public int price;
        public string description;
        internal bool hidden;
    }

    private void Awake() {
        // Set in Awake so other components can use the instance during their own Start.
        instance = this;
    }

    void Start() {
        LoadPlayerHouses();
        SaveHandler.onSaveLoaded += SaveHandler_onSaveLoaded;
    }

    private void SaveHandler_onSaveLoaded(SaveHandler.Save obj) {
        AddHouseMapIcons();
    }

    public PlayerHouseTemplate GetPlayerHouseAtPosition() {
        return GetPlayerHouseAtPosition(Player.instance.transform.position);
    }

    public PlayerHouseTemplate GetPlayerHouseAtPosition(Vector3 pos) {
        Vector3? hit;
        // Casts down from above the position and returns null when no house terrain lies below.
        var groundPart = RaycastsHandler.instance.RaycastHouseTerrainFromTop(pos, out hit);
        if (groundPart == null)
            return null;
        return GetHouseTemplate(groundPart.playerHouse.uniqueId);
    }

    /// <summary>
    /// Returns null when there are no templates, and the first of equally near houses wins.
    /// </summary>
    public PlayerHouseTemplate GetNearestPlayerHouse() {
        Vector3 playerPos = JalvetraRuntimeUtils.PlayerPosition();
        PlayerHouseTemplate nearestHouse = null;
        float minDistance = float.MaxValue;

        foreach (var house in playerHouseTemplates) {
            float distance = Vector3.Distance(playerPos, house.position);
            if (distance < minDistance) {
                minDistance = distance;
                nearestHouse = house;
            }
        }

        return nearestHouse;
    }

    public int GetDistanceToNearestPlayerHouse() {
        Vector3 playerPos = JalvetraRuntimeUtils.PlayerPosition();
        // Distances are rounded to whole units; returns int.MaxValue when there are no templates.
        int minDistance = int.MaxValue;

        foreach (var house in playerHouseTemplates) {
            int distance = Mathf.RoundToInt(Vector3.Distance(playerPos, house.position));
            if (distance < minDistance) {
                minDistance = distance;
            }
        }

        return minDistance;
    }

    /// <summary>
    /// Ownership is added only when the inventory holds at least the template price in coins, and
    /// already owned houses are ignored.
    /// </summary>
    internal void BuyHouse(int houseId) {
        if (!unlockedHouses.Contains(houseId)) {
            if (UI_Inventory.instance.HasItem(DataLists.Items.Coins, GetHouseTemplate(houseId).price)) {
                unlockedHouses.Add(houseId);
                UI_Inventory.instance.RemoveItem(DataLists.Items.Coins, GetHouseTemplate(houseId).price);
            }
        }
    }

    /// <summary>
    /// Selling refunds the full template price in coins.
    /// </summary>
    internal void SellHouse(int houseId) {
        if (unlockedHouses.Contains(houseId)) {
            unlockedHouses.Remove(houseId);
            UI_Inventory.instance.AddItem(DataLists.Items.Coins, GetHouseTemplate(houseId).price);
        }
    }

    public List<DBObjects.DBSavedPOHFurniture> SaveFurniture() {
        List<DBObjects.DBSavedPOHFurniture> list = new List<DBObjects.DBSavedPOHFurniture>();
        foreach (var furn in furniture) {
            list.Add(new DBObjects.DBSavedPOHFurniture { itemId = furn.itemId, uniqueId = furn.uniqueId, uniqueHouseId = furn.houseId, pos = furn.pos, rot = furn.rot });
        }
        return list;
    }

    public void LoadFurniture(List<DBObjects.DBSavedPOHFurniture> list) {
        foreach (var furn in list)
            furniture.Add(new Furniture() { itemId = furn.itemId, houseId = furn.uniqueHouseId, uniqueId = furn.uniqueId, pos = furn.pos, rot = furn.rot });
    }

    /// <summary>
    /// Reads every PlayerHouses*.xml under Data/XMLs/PlayerHouses in the data path and replaces all
    /// templates. The id, name, price and pos attributes are read directly, and an empty
    /// description gets a placeholder text.
    /// </summary>
    public void LoadPlayerHouses() {
        playerHouseTemplates.Clear();
        var files = Directory.GetFiles(Path.Combine(Application.dataPath, "Data/XMLs/PlayerHouses"), "PlayerHouses*.xml");
        foreach (string file in files) {
            TextAsset t = new TextAsset(File.ReadAllText(file));
            XmlDocument s = new XmlDocument();
            // A null XmlResolver stops the parser from resolving external resources referenced by
            // the file.
            s.XmlResolver = null;
            s.LoadXml(t.text);
            var root = s.SelectSingleNode("playerhouses");
            foreach (XmlNode node in root.ChildNodes) {
                PlayerHouseTemplate house = new PlayerHouseTemplate();
                house.houseId = Utils.StringToInt(node.Attributes["id"].Value);
                house.name = node.Attributes["name"].Value;
                house.hidden = Utils.GetXmlBool(node, "hidden");
                house.price = Utils.StringToInt(node.Attributes["price"].Value);
                house.position = Utils.StringToVector3(node.Attributes["pos"].Value);
                house.description = Utils.GetXmlString(node, "description");
                if (house.description == "")
                    house.description = "description missing!!!! add in playerHouses pls ty";
                playerHouseTemplates.Add(house);
            }
        }
    }

    /// <summary>
    /// Creates one GameObject per template at its position as the icon anchor, labelled as owned or
    /// for sale.
    /// </summary>
    public void AddHouseMapIcons() {
        foreach (var house in playerHouseTemplates) {
            GameObject gameObject = new GameObject("PlayerHouse " + house.name);
            gameObject.transform.position = house.position;
            if (unlockedHouses.Contains(house.houseId)) {
                UI_Minimap.instance.AddMapIcon(gameObject.transform, UI_Minimap.MapIconType.playerHouse, "House: " + house.name);
            }
            else {
                UI_Minimap.instance.AddMapIcon(gameObject.transform, UI_Minimap.MapIconType.playerHouse, "House for sale: " + house.name);
            }
        }
    }

    internal List<Furniture> GetFurnitureForHouse(int houseId) {
        var furnitureList = new List<Furniture>();
        foreach (var furn in furniture) {
            if (furn.houseId == houseId) {
                furnitureList.Add(furn);
            }
        }
        return furnitureList;
    }

    /// <summary>
    /// The y angle is stored as rot, and one specific house and item pair unlocks an achievement.
    /// </summary>
    internal void AddFurniture(string uniqueId, int houseId, int itemId, Vector3 position, int y) {
        furniture.Add(new Furniture() { houseId = houseId, itemId = itemId, pos = position, rot = y, uniqueId = uniqueId });

        if (houseId == 18 && itemId == 9298) {
            AchievementHandler.instance.UnlockAchievement("house_own_castle");
        }
    }

    internal void RemoveFurniture(int houseId, string uniqueId) {
        // Removes every furniture entry with this uniqueId, whatever house it is in.
        furniture.RemoveAll(item => item.uniqueId == uniqueId);
    }
}
