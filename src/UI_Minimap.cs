/*
 * Builds and runs a corner minimap with three display modes: a rotating close-up, a larger view of
 * the detailed tiles, and a world view built from separate world tiles. SetupUI must run first,
 * because it creates the masked map image, the grouped icon containers and the buttons that Update
 * and the Add methods use. Tiles and icons are placed in map pixels. Those pixels come from world
 * positions through mapWorldPosition, mapWorldSize and currentMinimapSize, and Update recomputes
 * the sizes every frame, moves tracked icons and recentres the map on the player. Zoom steps the
 * mode and switches which tiles and icon groups are visible, while timed callbacks destroy icons
 * whose target is gone or whose checks fail.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.TextCore;
using UnityEngine.TextCore.LowLevel;
using LUI;

public class UI_Minimap : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so a second instance that wakes replaces the reference.
    /// </summary>
    public static UI_Minimap instance;

    /// <summary>
    /// Every tracked icon and text label. The Add methods skip any target already in this list,
    /// RemoveMapIcon replaces the list, and the timed pruning callbacks destroy containers without
    /// removing their entries.
    /// </summary>
    public List<MinimapIcon> minimapIcons = new List<MinimapIcon>();

    /// <summary>
    /// Gates the layout work in Update; Activate and Deactivate also show or hide the whole
    /// container.
    /// </summary>
    public bool active = false;

    /// <summary>
    /// Seconds between icon position refreshes in Update. SetupUI sets it to 0, so the refresh then
    /// runs every frame.
    /// </summary>
    public float updateFrequency = 0.2f;

    /// <summary>
    /// Map pixel sizes for mode 0, indexed by currentMinimapZoomIndex and filled in SetupUI.
    /// </summary>
    public List<int> minimapZoomValues = new List<int>();

    /// <summary>
    /// Side of the visible frame in pixels: 300 in mode 0 and 800 in the larger modes. In modes 1
    /// and 2 the mask and frame sizes come from worldMapFrameSize instead.
    /// </summary>
    public float currentMapFrameSize = 0;
    public float minimapTransparency = 0;

    public LUIRect container;
    public LUIRect mapRect;
    /// <summary>
    /// World X and Z of the map's origin corner, with Y holding world Z. Together with mapWorldSize
    /// it defines the world area the map image covers in every conversion.
    /// </summary>
    public Vector2 mapWorldPosition;
    public Vector2 mapWorldSize;
    /// <summary>
    /// Side of the square map image in pixels, recomputed by Update from the mode; every
    /// world-to-map conversion scales by it.
    /// </summary>
    public float currentMinimapSize = 0;

    /// <summary>
    /// Counts down by frame time in Update; the icon refresh runs when it reaches zero.
    /// </summary>
    public float updateTimer = 0;

    public LUI_Image image_mask;
    public LUI_Image minimapFrame;

    /// <summary>
    /// Mask and frame size used in modes 1 and 2, set to 800 in SetupUI.
    /// </summary>
    public int worldMapFrameSize = 0;

    /// <summary>
    /// Detailed tiles built by LoadMinimapTile. They show in modes 0 and 1 when their indoors flag
    /// matches the player's map.
    /// </summary>
    public List<HDMapSquare> HDMapSquares = new List<HDMapSquare>();
    /// <summary>
    /// Coarser tiles used only in mode 2, built once by Zoom the first time that mode is entered.
    /// </summary>
    public List<WorldMapTile> worldMapTiles = new List<WorldMapTile>();
    /// <summary>
    /// One tracked marker: a UI container that follows target on the map. uniqueId is the key
    /// RemoveMapIcon matches, setup marks the first positioning in Update, and minimapIconChecks
    /// holds the condition string CheckChecks tests.
    /// </summary>
    [System.Serializable]
    public class MinimapIcon
    {
        public Transform uniqueId;
        public Transform target;
        public LUIRect container;
        public MapIconType mapIconType;

        public bool setup = false;

        //stored
        internal int fontSize;
        internal string text;
        internal string icon;
        internal int iconSize;
        internal bool hasChecks;
        internal string minimapIconChecks;
    }
    /// <summary>
    /// Chooses the icon, size and parent group in AddMapIcon. Zoom shows or hides whole groups by
    /// mode, so the type decides in which modes an icon appears.
    /// </summary>
    public enum MapIconType
    {
        npc, aggressiveNpc, ally, loot, self, player, buildingAlly, buildingEnemy, path, resource, questmarker, workbench, door, tree, fish, custom, mapText, worldMapText, fastTravel, fightingNpc, worldMapIcon, playerHouse, task
    }
    /// <summary>
    /// Tile cells LoadMinimapTile has already built, used to skip repeats; UnloadAllMaps clears it.
    /// </summary>
    public List<Vector2> loadedMinimapTiles = new List<Vector2>();
    /// <summary>
    /// Parent of all icon groups. It sits inside mapRect, so icons scroll and scale with the map.
    /// </summary>
    public LUIRect container_mapIcons;
    LUIRect container_mapIcon_Harvestables;
    LUIRect container_mapIcon_Npcs;
    LUIRect container_mapIcon_Players;
    LUIRect container_mapIcon_Self;
    LUIRect container_mapIcon_Questmarkers;
    LUIRect container_mapIcon_Wayshrines;
    LUIRect container_mapIcon_Other;
    LUIRect container_mapIcon_Workbenches;
    LUIRect container_mapIcon_PlayerHouses;
    LUIRect container_mapIcon_tasks;
    LUIRect container_mapIcon_Custom;
    LUIRect container_mapIcon_mapText;
    LUIRect container_mapIcon_worldMapText;
    LUI_Button button_mapZoomPlus;
    LUI_Button button_mapZoomMinus;
    LUI_Button button_toggleCoordinates;
    public LUI_Button button_worldMap;
    LUI_Text text_coordinates;
    /// <summary>
    /// Set by AddMapIcon when a self icon is added.
    /// </summary>
    public Transform player;

    /// <summary>
    /// A detailed tile: pos is its cell in the tile grid, and Update places img at pos times the
    /// square size.
    /// </summary>
    public class HDMapSquare
    {
        public Vector2 pos;
        public LUI_Image img;
    }
    /// <summary>
    /// A world-map tile, laid out like HDMapSquare but only in mode 2.
    /// </summary>
    public class WorldMapTile
    {
        public Vector2 pos;
        public LUI_Image img;
    }
    /// <summary>
    /// Reads the saved coordinates toggle. GetInt returns 0 for a missing key, so the display
    /// starts off until the player turns it on; SetupUI later applies the flag to the text and the
    /// button.
    /// </summary>
    private void Awake()
    {
        instance = this;
        coordinatesActive = PlayerPrefs.GetInt("MinimapCoordinatesActive") == 1;
    }

    /// <summary>
    /// Hides the minimap and stops the layout pass in Update. The timed callbacks started in
    /// SetupUI keep running.
    /// </summary>
    public void Deactivate()
    {
        active = false;
        container.SetActive(false);
    }

    public void Activate()
    {
        active = true;
        container.SetActive(true);
    }

    /// <summary>
    /// Runs every second from SetupUI. Destroys an icon's container when its checks string fails
    /// the CBActions test, and leaves the entry in minimapIcons. Entries whose checks are null also
    /// reach the test, because null is not equal to the empty string.
    /// </summary>
    private void CheckChecks()
    {
        foreach (var item in minimapIcons)
        {
            if(item != null && item.minimapIconChecks != "")
                if(!CBActions.instance.CheckCBChecks(item.minimapIconChecks, this) && item.container != null)
                {
                    item.container.Destroy();
                }
        }
    }

    /// <summary>
    /// Runs every second. Once a target object is destroyed, Unity's null comparison on target is
    /// true, so the icon's container is destroyed. The entry stays in the list, and Update then
    /// stops moving it.
    /// </summary>
    private void RemoveNulls()
    {
        foreach (var item in minimapIcons)
        {
            if (item != null)
                if (item.target == null && item.container != null)
                {
                    item.container.Destroy();
                }
        }
    }

    /// <summary>
    /// Builds the whole minimap hierarchy. Update and the Add methods rely on the containers made
    /// here, so this must run before them. Calling it again destroys the previous container first.
    /// </summary>
    public void SetupUI()
    {
        // Zoom steps are map pixel sizes: a larger value shows more detail over a smaller area.
        // Index 3 (5000) is the starting step, and minimapSize_minimized is set to match it.
        minimapZoomValues = new List<int>() { 2000, 3000, 4000, 5000, 7000, 10000, 15000 };
        currentMinimapZoomIndex = 3;
        minimapSize_minimized = minimapZoomValues[currentMinimapZoomIndex];

        // The three periodic tasks start two seconds after setup: the coordinate text every half
        // second, and pruning and the check tests every second.
        InvokeRepeating("UpdateCoordinates", 2f, 0.5f);
        InvokeRepeating("RemoveNulls", 2f, 1f);
        InvokeRepeating("CheckChecks", 2f, 1f);
        LUI_Core.instance.Setup();
        if (container != null)
            container.Destroy();
        active = true;
        // With a frequency of 0, the icon refresh in Update runs every frame.
        updateFrequency = 0;
        container = LUI_Core.instance.AddEmptyContainer("Minimap");

        currentMapFrameSize = 300;
        worldMapFrameSize = 800;
        currentMinimapSize = 1200;
        minimapTransparency = 0.75f;

        // The mask clips everything under it to its shape without drawing itself, so the black
        // backdrop, mapRect and the map image show only inside the frame. Update rotates this
        // mask, which turns the whole map with the camera.
        image_mask = LUI_Core.instance.AddImage(86, Position.center, Position.topRight, new Vector2(-150, -150), new Vector2(currentMapFrameSize + 0, currentMapFrameSize + 0), container.GetParentTransform());
        image_mask.spawnedObject.AddComponent<Mask>().showMaskGraphic = false;
        // Black square the size of the map, placed under the mask behind the tiles.
        LUI_Core.instance.AddImage("Common/simpleblack", Position.topRight, Position.topRight, new Vector2(0, 0), new Vector2(currentMinimapSize + 0, currentMinimapSize + 0), image_mask.GetParentTransform());

        // mapRect is the part that moves: FocusViewOnPosition shifts it so the player sits at the
        // frame centre, and the icon groups live inside it.
        mapRect = LUI_Core.instance.AddContainer("MapRect", Position.topRight, Position.topRight, new Vector2(0, 0), new Vector2(currentMinimapSize + 0, currentMinimapSize + 0), image_mask.GetParentTransform());
        // Tiles are parented to mapImage, its alpha fades them, and its click handler turns clicks
        // into move commands.
        mapImage = LUI_Core.instance.AddImage(91, Position.topRight, Position.topRight, new Vector2(0, 0), new Vector2(currentMinimapSize + 0, currentMinimapSize + 0), mapRect.GetParentTransform());
        mapImage.SetImageAlpha(minimapTransparency);
        mapImage.AddClickDown(ClickMap);

        // The frame has raycasts turned off so clicks fall through to the map beneath it.
        minimapFrame = LUI_Core.instance.AddImage("Minimap/CompassFrame", Position.topRight, Position.topRight, new Vector2(0, 0), new Vector2(currentMapFrameSize, currentMapFrameSize), container.GetParentTransform(), true);
        minimapFrame.image.raycastTarget = false;
        
        // Each category gets its own container so Zoom can show or hide it in one call.
        container_mapIcons = LUI_Core.instance.AddEmptyContainer("MapIcons", mapRect.GetParentTransform());
        container_mapIcon_Harvestables = LUI_Core.instance.AddEmptyContainer("Harvestables", container_mapIcons.GetParentTransform());
        container_mapIcon_Other = LUI_Core.instance.AddEmptyContainer("Others", container_mapIcons.GetParentTransform());
        container_mapIcon_Npcs = LUI_Core.instance.AddEmptyContainer("Npcs", container_mapIcons.GetParentTransform());
        container_mapIcon_Players = LUI_Core.instance.AddEmptyContainer("Players", container_mapIcons.GetParentTransform());
        container_mapIcon_Wayshrines = LUI_Core.instance.AddEmptyContainer("Wayshrines", container_mapIcons.GetParentTransform());
        container_mapIcon_Workbenches = LUI_Core.instance.AddEmptyContainer("Workbenches", container_mapIcons.GetParentTransform());
        container_mapIcon_tasks = LUI_Core.instance.AddEmptyContainer("Tasks", container_mapIcons.GetParentTransform());
        container_mapIcon_PlayerHouses = LUI_Core.instance.AddEmptyContainer("PlayerHouses", container_mapIcons.GetParentTransform());
        container_mapIcon_Custom = LUI_Core.instance.AddEmptyContainer("Custom", container_mapIcons.GetParentTransform());
        container_mapIcon_Questmarkers = LUI_Core.instance.AddEmptyContainer("Questmarkers", container_mapIcons.GetParentTransform());
        container_mapIcon_Self = LUI_Core.instance.AddEmptyContainer("Self", container_mapIcons.GetParentTransform());
        container_mapIcon_mapText = LUI_Core.instance.AddEmptyContainer("MapText", container_mapIcons.GetParentTransform());
        container_mapIcon_worldMapText = LUI_Core.instance.AddEmptyContainer("WorldMapText", container_mapIcons.GetParentTransform());
        // The text groups start hidden to match mode 0.
        container_mapIcon_mapText.SetActive(false);
        container_mapIcon_worldMapText.SetActive(false);
        text_area = LUI_Core.AddText(20, TextAnchor.UpperCenter, Position.bottomMiddle, Position.bottomMiddle, new Vector2(0, -50f), new Vector2(200, 50), minimapFrame.GetParentTransform(), "");


        // The compass follows the map rotation in Update; clicking its frame resets the camera
        // yaw.
        compass = LUI_Core.instance.AddImage("Minimap/Compass", Position.center, Position.topRight, new Vector2(-277, -38), new Vector2(75, 75), container.GetParentTransform());
        compassFrame = LUI_Core.instance.AddImage("Minimap/CompassFrame", Position.topRight, Position.topRight, new Vector2(-240, 0), new Vector2(75, 75), container.GetParentTransform(), true);
        compassFrame.AddClickDown(ClickCompass);

        text_coordinates = LUI_Core.AddText(18, TextAnchor.UpperRight, Position.bottomMiddle, Position.bottomMiddle, new Vector2(0, 30), new Vector2(300, 30), minimapFrame, "");
        text_coordinates.SetActive(false);

        // The zoom buttons pass +1 or -1 to MinimapZoom as the step.
        button_mapZoomPlus = LUI_Core.instance.AddButton("Minimap/ZoomPlus", "", Position.center, Position.topRight, new Vector2(-300, -150), new Vector2(40, 40), MinimapZoom, new object[] { 1 }, container.GetParentTransform());
        button_mapZoomMinus = LUI_Core.instance.AddButton("Minimap/ZoomMinus", "", Position.center, Position.topRight, new Vector2(-300, -200), new Vector2(40, 40), MinimapZoom, new object[] { -1 }, container.GetParentTransform());
        button_toggleCoordinates = LUI_Core.instance.AddButton("Minimap/ShowCoordinates", "", Position.center, Position.topRight, new Vector2(-300, -100), new Vector2(40, 40), ToggleCoordinates, new object[] { }, container.GetParentTransform());
        // Applies the toggle state that Awake loaded from PlayerPrefs.
        text_coordinates.SetActive(coordinatesActive);
        button_toggleCoordinates.image.SetImage(coordinatesActive ? "Minimap/ShowCoordinatesOn" : "Minimap/ShowCoordinates");
        button_toggleCoordinates.AddMouseHoverText("Toggle coordinates");

        // This image has hover handlers but no click handler; the hover handlers and Update set
        // highlightButtonActive.
        image_highlightInteractables = LUI_Core.instance.AddImage("Minimap/HighlightInteractables", Position.center, Position.topRight, new Vector2(-300, -250), new Vector2(40, 40), container.GetParentTransform());
        image_highlightInteractables.AddMouseHover(Button_HighlightInteractablesEnter, null, Button_HighlightInteractablesExit, null);

        // Opens the separate world map window through its singleton.
        button_worldMap = LUI_Core.instance.AddButton("Minimap/WorldMap", "", Position.center, Position.topRight, new Vector2(-17, -250), new Vector2(40, 40), (x) => { Assets._GameAssets.Scripts.UI.UI_WorldMap.instance.Activate(); }, new object[] { }, container.GetParentTransform());
        button_worldMap.AddMouseHoverText("Open world map");
    }

    public bool customMapName = false;
    /// <summary>
    /// Sets the camera controller's rotationY to 0.
    /// </summary>
    private void ClickCompass(object[] obj)
    {
        CBCameraController.instance.rotationY = 0;
    }

    /// <summary>
    /// Clears the flag, the hover text and the dimming that the enter handler set.
    /// </summary>
    private void Button_HighlightInteractablesExit(object[] obj)
    {
        highlightButtonActive = false;
        UI_Cursor.instance.SetUIMouseHoverText("");
        image_highlightInteractables.SetImageAlpha(1);
    }

    /// <summary>
    /// Raises the flag, dims the image and shows hover text that includes the name of the key bound
    /// to highlighting.
    /// </summary>
    private void Button_HighlightInteractablesEnter(object[] obj)
    {
        highlightButtonActive = true;
        image_highlightInteractables.SetImageAlpha(0.3f);

        UI_Cursor.instance.SetUIMouseHoverText("Highlight interactable objects (Shortcut " + KeyboardInputs.instance.FindInputKey(KeyboardInputs.HighlightObjects).keyCode.ToString()+")");
    }

    /// <summary>
    /// Flips the flag and stores it as 1 or 0 under the same key Awake reads.
    /// </summary>
    void ToggleCoordinates(object[] obj)
    {
        coordinatesActive = !coordinatesActive;
        text_coordinates.SetActive(coordinatesActive);
        button_toggleCoordinates.image.SetImage(coordinatesActive ? "Minimap/ShowCoordinatesOn" : "Minimap/ShowCoordinates");
        PlayerPrefs.SetInt("MinimapCoordinatesActive", coordinatesActive ? 1 : 0);
    }

    /// <summary>
    /// Casting to int truncates toward zero, so a position of (-12.7, 5, 40.2) shows as "-12,40";
    /// the second number is world Z.
    /// </summary>
    void UpdateCoordinates()
    {
        if (coordinatesActive)
            text_coordinates.SetText(((int)Player.instance.transform.position.x).ToString() + "," + ((int)Player.instance.transform.position.z).ToString());
    }

    /// <summary>
    /// Steps the zoom index and clamps it to the list, so pressing plus at index 6 leaves it at 6
    /// (15000). The chosen size is used in mode 0, where Update can still raise it to the map's
    /// maxMinimapZoom.
    /// </summary>
    void MinimapZoom(object[] vars)
    {
        int offset = (int)vars[0];

        currentMinimapZoomIndex += offset;
        if (currentMinimapZoomIndex < 0)
            currentMinimapZoomIndex = 0;
        if (currentMinimapZoomIndex > minimapZoomValues.Count - 1)
            currentMinimapZoomIndex = minimapZoomValues.Count - 1;

        minimapSize_minimized = minimapZoomValues[currentMinimapZoomIndex];
        FocusViewOnPosition(Player.instance.transform.position);
    }

    /// <summary>
    /// Display mode: 0 is the rotating minimap, 1 the large view of the detailed tiles, 2 the world
    /// tiles. Zoom cycles it and CloseMap returns it to 0.
    /// </summary>
    public int mapZoom = 0;
    public LUI_Image mapImage;
    public LUI_Text text_area;
    public LUI_Image image_highlightInteractables;
    public bool highlightButtonActive = false;
    public bool coordinatesActive = false;

    /// <summary>
    /// Creates a world-map quest icon for each NPC template with a marker that allows the world
    /// map, has phase 0, and whose quest is still at phase 0. Templates with no known spawner
    /// position are skipped through continue.
    /// </summary>
    internal void AddQuestMarkersToWorldMap()
    {
        foreach (var item in NPCHandler.instance.npcTemplates)
        {
            foreach (var item2 in item.questMarkers)
            {
                if (!item2.noWorldmap)
                    if(item2.phase == 0)
                        if (QuestHandler.instance.getQuestPhase(item2.id) == 0)
                            if (!NPCHandler.instance.npcSpawnerPositions.ContainsKey(item.typeId))
                            {
                                continue;
                            }
                            else
                            {
                                //maybe adds duplicates
                                var go = new GameObject("WorldMap QuestMarker");
                                go.transform.position = NPCHandler.instance.npcSpawnerPositions[item.typeId];
                                // The new object is placed at the template's spawner position and
                                // carries a MapIcon component with quest text, checks and icon
                                // settings; it is not added to minimapIcons here.
                                var mi = go.AddComponent<MapIcon>();
                                mi.text = "Quest: " + QuestHandler.instance.GetQuest(item2.id).questName;
                                mi.checks = item2.checks;
                                mi.iconType = MapIconType.worldMapIcon;
                                mi.iconSize = 24;
                                mi.fontSize = 16;
                                mi.icon = "NewQuest";
                            }
            }
            
        }
    }

    /// <summary>
    /// Destroys the detailed tiles and forgets their cells so LoadMinimapTile can rebuild them;
    /// world-map tiles are left alone.
    /// </summary>
    public void UnloadAllMaps()
    {
        foreach (var item in HDMapSquares)
        {
            item.img.Destroy();
        }
        HDMapSquares.Clear();
        loadedMinimapTiles.Clear();
    }
    public void LoadMinimapTile(Vector2 pos)
    {
        // Tiles are recorded by position so each one is built only once. UnloadAllMaps clears the
        // record along with HDMapSquares, so an unloaded position can be rebuilt by this method.
        if (!loadedMinimapTiles.Contains(pos))
        {
            loadedMinimapTiles.Add(pos);
            // Map data for this cell supplies the border flags and the indoors flag that Zoom
            // later compares.
            var mapData = MapsHandler.instance.GetMap(pos);

            

            var mapSquare = new HDMapSquare();
            mapSquare.pos = pos;
            // The sprite is chosen by the cell's "x_y" name. The image is created at zero size,
            // and Update sets its size and position every frame from the grid.
            mapSquare.img = LUI_Core.instance.AddImage("MinimapSquares/" + pos.x.ToString() + "_" + pos.y.ToString(), Position.bottomLeft, Position.bottomLeft, new Vector2(0, 0), new Vector2(0, 0), mapImage);
            mapSquare.img.RaycastImage(true);
            mapSquare.img.SetImageAlpha(0.6f);

            // Edge borders come from the grid limits 0 and 12 or from the map's flags, so cell
            // (0,12) gets both a left and an up border.
            if (pos.x == 0 || mapData.borderLeft)
            {
                var go = LUI_Core.instance.AddImage("MinimapSquares/BorderLeft", Position.topLeft, Position.topLeft, new Vector2(0, 0), new Vector2(0, 0), mapSquare.img);
                go.SetHorizontalStretch(0, 1, -1, -1);
                go.SetVerticalStretch();
            }
            if (pos.x == 12 || mapData.borderRight)
            {
                var go = LUI_Core.instance.AddImage("MinimapSquares/BorderRight", Position.topLeft, Position.topLeft, new Vector2(0, 0), new Vector2(0, 0), mapSquare.img);
                go.SetHorizontalStretch(0, 1, -1, -1);
                go.SetVerticalStretch();
            }
            if (pos.y == 12 || mapData.borderUp)
            {
                var go = LUI_Core.instance.AddImage("MinimapSquares/BorderUp", Position.topLeft, Position.topLeft, new Vector2(0, 0), new Vector2(0, 0), mapSquare.img);
                go.SetHorizontalStretch();
                go.SetVerticalStretch(0, 1, -1, -1);
            }
            if (pos.y == 0 || mapData.borderDown)
            {
                var go = LUI_Core.instance.AddImage("MinimapSquares/BorderDown", Position.topLeft, Position.topLeft, new Vector2(0, 0), new Vector2(0, 0), mapSquare.img);
                go.SetHorizontalStretch();
                go.SetVerticalStretch(0, 1, -1, -1);
            }

            // Maps that don't load neighbouring scenes, or that ask for a full border, get one on
            // all sides unless noBorder suppresses it.
            if ((mapData.dontLoadNearbyScenes || mapData.borderAll) )
            {
                if(!mapData.noBorder)
                {
                    var go = LUI_Core.instance.AddImage("MinimapSquares/BorderAll", Position.topLeft, Position.topLeft, new Vector2(0, 0), new Vector2(0, 0), mapSquare.img);
                    go.SetHorizontalStretch();
                    go.SetVerticalStretch(0, 1, -1, -1);
                }
            }

            mapSquare.img.SetRotation(0);
            HDMapSquares.Add(mapSquare);
        }
    }

    /// <summary>
    /// Builds one world-map tile from the WorldMap sprite folder, with the same edge borders. It
    /// keeps no record of cells, so two calls for one cell add two tiles; Zoom calls it only while
    /// worldMapTiles is empty.
    /// </summary>
    public void LoadWorldMapTile(Vector2 pos)
    {
        var mapData = MapsHandler.instance.GetMap(pos);

        var mapSquare = new WorldMapTile();
        mapSquare.pos = pos;
        mapSquare.img = LUI_Core.instance.AddImage("MinimapSquares/WorldMap/" + pos.x.ToString() + "_" + pos.y.ToString(), Position.bottomLeft, Position.bottomLeft, new Vector2(0, 0), new Vector2(0, 0), mapImage);

        if (pos.x == 0 || mapData.borderLeft)
        {
            var go = LUI_Core.instance.AddImage("MinimapSquares/BorderLeft", Position.topLeft, Position.topLeft, new Vector2(0, 0), new Vector2(0, 0), mapSquare.img);
            go.SetHorizontalStretch(0, 1, -1, -1);
            go.SetVerticalStretch();
        }
        if (pos.x == 12 || mapData.borderRight)
        {
            var go = LUI_Core.instance.AddImage("MinimapSquares/BorderRight", Position.topLeft, Position.topLeft, new Vector2(0, 0), new Vector2(0, 0), mapSquare.img);
            go.SetHorizontalStretch(0, 1, -1, -1);
            go.SetVerticalStretch();
        }
        if (pos.y == 12 || mapData.borderUp)
        {
            var go = LUI_Core.instance.AddImage("MinimapSquares/BorderUp", Position.topLeft, Position.topLeft, new Vector2(0, 0), new Vector2(0, 0), mapSquare.img);
            go.SetHorizontalStretch();
            go.SetVerticalStretch(0, 1, -1, -1);
        }
        if (pos.y == 0 || mapData.borderDown)
        {
            var go = LUI_Core.instance.AddImage("MinimapSquares/BorderDown", Position.topLeft, Position.topLeft, new Vector2(0, 0), new Vector2(0, 0), mapSquare.img);
            go.SetHorizontalStretch();
            go.SetVerticalStretch(0, 1, -1, -1);
        }
        


        mapSquare.img.SetRotation(0);
        worldMapTiles.Add(mapSquare);
    }

    /// <summary>
    /// Converts a screen point to a 0..1 position within the drawn image. It returns false, with
    /// the output left at (0,0), when the point can't be projected onto the rect. The null camera
    /// suits a screen-space overlay canvas.
    /// </summary>
    public static bool GetPositionOnImage01(Image uiImageObject, Vector2 screenPosition, out Vector2 ptLocationRelativeToImage01)
    {
        ptLocationRelativeToImage01 = default(Vector2);

        // get the UI image rectangle object
        RectTransform rectTransform = uiImageObject.GetComponent<RectTransform>();

        // Get the local position for the rect-transform that contains the position on the click event
        Vector2 localPos = Vector2.zero;

        // rect.x and rect.y are the rect's minimum corner relative to its pivot, so pt is measured
        // from the lower-left corner with Y pointing up.
        if (RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform, screenPosition, null, out localPos))
        {
            // Get the location of the local pt relative to the top left of the rectTransform
            Vector2 pt = new Vector2(localPos.x - rectTransform.rect.x, localPos.y - rectTransform.rect.y);

            // convert to full width and height 
            Vector2 ptConvert = default(Vector2);

            // With preserveAspect the sprite fills only part of the rect, so the fraction is taken
            // within the drawn area.
            if (uiImageObject.preserveAspect)
            {
                var spriteAspect = uiImageObject.sprite.rect.height / uiImageObject.sprite.rect.width;
                var rectAspect = rectTransform.rect.height / rectTransform.rect.width;

                Rect imageActualRectangle = new Rect();

                // calculate the actual rectangle of the image (with the currently defined sizes, and aspect ratios)
                if (spriteAspect > rectAspect)
                {
                    // Sprite relatively taller than the rect: it fills the height, and pivot.x
                    // shares out the unused width. Example: a 200x100 rect (aspect 0.5) with a
                    // square sprite gives width 100 and difference 100; with pivot.x 0.5 the drawn
                    // area starts at x 50.
                    var requiredWidthToMaintainAspectRatio = rectAspect / spriteAspect * rectTransform.rect.width;
                    var difference = rectTransform.rect.width - requiredWidthToMaintainAspectRatio;

                    imageActualRectangle.Set(
                        rectTransform.pivot.x * difference, 0,
                        rectTransform.rect.height / spriteAspect, rectTransform.rect.height);
                }
                else
                {
                    // Otherwise the sprite fills the width, its height is spriteAspect times that
                    // width, and pivot.y shares out the unused height.
                    var requiredHeightToMaintainAspectRatio = spriteAspect / rectAspect * rectTransform.rect.height;
                    var difference = rectTransform.rect.height - requiredHeightToMaintainAspectRatio;

                    imageActualRectangle.Set(0, rectTransform.pivot.y * (difference),
                        rectTransform.rect.width,
                        spriteAspect * rectTransform.rect.width);
                }

                // now get the relative pt inside this actualimageRect
                ptConvert.Set(pt.x - imageActualRectangle.x, pt.y - imageActualRectangle.y);

                // Now you have found the location within the actual image object.
                ptLocationRelativeToImage01.Set(ptConvert.x / imageActualRectangle.width, ptConvert.y / imageActualRectangle.height);
                return true;
            } // if (preserveAspect)
            else
            {
                // Without preserveAspect the whole rect is the image, so in a 200x100 rect pt
                // (50,25) gives (0.25,0.25).
                ptConvert.Set(pt.x, pt.y);
                ptLocationRelativeToImage01.Set(ptConvert.x / rectTransform.rect.width, ptConvert.y / rectTransform.rect.height);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Handles clicks on the map image and on every icon image. Turns the click into world X and Z
    /// and, unless input is disabled, queues a move command that overrides the queue and keeps the
    /// player's current height.
    /// </summary>
    private void ClickMap(object[] vars)
    {
        
        if (vars != null)
        {
            PointerEventData eventData = (PointerEventData)vars[0];
            Vector2 imgPos = Vector2.zero;
            // Example: with mapWorldPosition (100,200), mapWorldSize (1000,1000) and a click at
            // fraction (0.25,0.5), the target is world X 350, Z 700.
            UI_Minimap.GetPositionOnImage01(mapImage.image, eventData.position, out imgPos);
            // The click is turned into a 0..1 fraction of the map image, scaled by mapWorldSize
            // and offset by mapWorldPosition to give world coordinates.
            Vector2 mouseClickLocation2D = mapWorldPosition + imgPos * mapWorldSize;
            if (!Player.instance.inputs.disableInput)
            {
                var mc = new PlayerCommands.Command_Move() { inputPosition = new Vector3(mouseClickLocation2D.x, Player.instance.transform.position.y, mouseClickLocation2D.y), overrideQueue = true };
                Player.instance.commands.AddCommand(mc);
            }
        }
    }
    /// <summary>
    /// Offsets mapRect so worldPos lands at the frame centre, using the frame's current size, which
    /// changes while it is lerping. Example: currentMinimapSize 5000, map position (1250,2500) and
    /// a 300-pixel frame give (3600,2350).
    /// </summary>
    public void FocusViewOnPosition(Vector3 worldPos)
    {
        var mapPos = WorldPosToMapPos(worldPos);
        mapRect.SetPosition(currentMinimapSize - mapPos.x - minimapFrame.GetSize().x * 0.5f, currentMinimapSize - mapPos.y - minimapFrame.GetSize().y * 0.5f);
    }
    /// <summary>
    /// World X and Z become map pixel X and Y. Example: origin (0,0), size (1000,1000),
    /// currentMinimapSize 5000: world (250, y, 500) gives fractions (0.25,0.5) and map position
    /// (1250,2500). Points outside the covered area give values below 0 or above the map size.
    /// </summary>
    public Vector2 WorldPosToMapPos(Vector3 worldPos)
    {
        float relx = (float)(worldPos.x - mapWorldPosition.x) / (float)mapWorldSize.x;
        float rely = (float)(worldPos.z - mapWorldPosition.y) / (float)mapWorldSize.y;

        return new Vector2(relx * currentMinimapSize, rely * currentMinimapSize);
    }
    /// <summary>
    /// Inverse of WorldPosToMapPos with Y set to 0; with the same numbers, (1250,2500) gives
    /// (250,0,500).
    /// </summary>
    public Vector3 MapPosToWorldPos(Vector2 mapPos)
    {
        float relx = (float)mapWorldPosition.x + (float)mapWorldSize.x * (mapPos.x / currentMinimapSize);
        float rely = (float)mapWorldPosition.y + (float)mapWorldSize.y * (mapPos.y / currentMinimapSize);

        return new Vector3(relx, 0, rely);
    }

    /// <summary>
    /// Map size chosen by the zoom buttons for mode 0; SetupUI starts it at 5000.
    /// </summary>
    public int minimapSize_minimized = 0;

    /// <summary>
    /// Destroys each icon of this type whose uniqueId equals t and collects the rest into a new
    /// list, so the list being looped over is never changed. Icons of other types for the same
    /// transform stay.
    /// </summary>
    public void RemoveMapIcon(Transform t, MapIconType mapIconType)
    {
        List<MinimapIcon> markers = new List<MinimapIcon>();
        for (int i = 0; i < minimapIcons.Count; i++)
        {
            var marker = minimapIcons[i];
            if (marker.mapIconType == mapIconType && marker.uniqueId.Equals(t))
            {
                marker.container.Destroy();
                Debug.Log("Destroyed mapicon " + t.gameObject.name);
            }
            else
            {
                markers.Add(marker);
            }
        }
        minimapIcons = markers;
    }

    /// <summary>
    /// Adds a text label for target to the mapText group, which is shown only in mode 1. An
    /// existing entry with the same target, of any type, blocks the add. The container is made
    /// under mapRect at the target's map position and then moved into the group.
    /// </summary>
    public void AddMapText(Transform target, int fontSize, string text)
    {
        foreach (var item in minimapIcons)
        {
            if (item != null)
                if (item.target != null)
                    if (item.target.Equals(target))
                    {
                        Debug.Log("ALready has minimap icon");
                        return;
                    }
        }

        var mapIcon = new MinimapIcon();
        mapIcon.target = target;
        mapIcon.uniqueId = target;
        
        mapIcon.container = LUI_Core.instance.AddContainer("MapText,"+ target.gameObject.name, Position.center, Position.bottomLeft, WorldPosToMapPos(target.position), new Vector2(64, 64), mapRect.GetParentTransform());
        mapIcon.mapIconType = MapIconType.mapText;
        mapIcon.container.SetParent(container_mapIcon_mapText.GetParentTransform());

        var lText = LUI_Core.AddText(fontSize, TextAnchor.MiddleCenter, Position.center, Position.center, Vector2.zero, Vector2.zero, mapIcon.container.GetParentTransform(), text);
        lText.SetHorizontalOverflow(HorizontalWrapMode.Overflow);
        lText.AddOutline();
        lText.SetSizeToPreferred();
        minimapIcons.Add(mapIcon);
    }
    /// <summary>
    /// Works like AddMapText but uses the worldMapText group, which is shown only in mode 2.
    /// </summary>
    public void AddWorldMapText(Transform target, int fontSize, string text)
    {
        foreach (var item in minimapIcons)
        {
            if (item != null)
                if (item.target != null)
                    if (item.target.Equals(target))
                    {
                        Debug.Log("ALready has minimap icon");
                        return;
                    }
        }

        var mapIcon = new MinimapIcon();
        mapIcon.target = target;
        mapIcon.uniqueId = target;

        mapIcon.container = LUI_Core.instance.AddContainer("WorldMapText," + target.gameObject.name, Position.center, Position.bottomLeft, WorldPosToMapPos(target.position), new Vector2(64, 64), mapRect.GetParentTransform());
        mapIcon.mapIconType = MapIconType.worldMapText;
        mapIcon.container.SetParent(container_mapIcon_worldMapText.GetParentTransform());

        var lText = LUI_Core.AddText(fontSize, TextAnchor.MiddleCenter, Position.center, Position.center, Vector2.zero, Vector2.zero, mapIcon.container.GetParentTransform(), text);
        lText.AddOutline();
        lText.SetSizeToPreferred();
        lText.text.horizontalOverflow = HorizontalWrapMode.Overflow;
        minimapIcons.Add(mapIcon);
    }

    /// <summary>
    /// Default icon for the type, with no custom sprite and no checks.
    /// </summary>
    public void AddMapIcon(Transform target, MapIconType mapIconType, string iconHoverText)
    {
        AddMapIcon(target, mapIconType, null, 0, iconHoverText);
    }

    /// <summary>
    /// Passes empty checks, so CheckChecks skips the icon.
    /// </summary>
    public void AddMapIcon(Transform target, MapIconType mapIconType, object customIcon, int customIconSize, string iconHoverText)
    {
        AddMapIcon(target, mapIconType, customIcon, customIconSize, iconHoverText, "");
    }

    /// <summary>
    /// Refuses a target already tracked under any type. Each type picks an icon, a pixel size and a
    /// group. Types without a branch keep the default icon at size 5 under Others, and door, player
    /// and buildingAlly change only the icon or the size there.
    /// </summary>
    public void AddMapIcon(Transform target, MapIconType mapIconType, object customIcon, int customIconSize, string iconHoverText, string checks)
    {
        foreach (var item in minimapIcons)
        {
            if (item != null)
                if (item.target != null)
                    if (item.target.Equals(target))
                    {
                        return;
                    }
        }


        var mapIcon = new MinimapIcon();
        mapIcon.target = target;
        mapIcon.uniqueId = target;

        mapIcon.container = LUI_Core.instance.AddContainer("MapIcon " + mapIconType.ToString() + "," + target.gameObject.name, Position.center, Position.bottomLeft, WorldPosToMapPos(target.position), new Vector2(64, 64), mapRect.GetParentTransform());
        mapIcon.mapIconType = mapIconType;
        mapIcon.minimapIconChecks = checks;

        mapIcon.container.SetParent(container_mapIcon_Other.GetParentTransform());

        // An icon is given either as a numeric id or as a sprite path; AddImage takes both as
        // object.
        object icon = 82;
        int iconSize = 5;

        if (mapIconType == MapIconType.npc)
        {
            icon = 88;
            iconSize = 10;
            mapIcon.container.SetParent(container_mapIcon_Npcs.GetParentTransform());
        }
        else if (mapIconType == MapIconType.fightingNpc)
        {
            icon = "MinimapIcons/FightingNpc";
            iconSize = 10;
            mapIcon.container.SetParent(container_mapIcon_Npcs.GetParentTransform());
        }
        else if (mapIconType == MapIconType.path)
        {
            icon = "MinimapIcons/Path";
            iconSize = 8;
            mapIcon.container.SetParent(container_mapIcon_Npcs.GetParentTransform());
        }
        else if (mapIconType == MapIconType.questmarker)
        {
            icon = 32;
            iconSize = 30;
            mapIcon.container.SetParent(container_mapIcon_Questmarkers.GetParentTransform());
        }
        else if (mapIconType == MapIconType.fastTravel)
        {
            icon = "MinimapIcons/FastTravel";
            iconSize = 30;
            mapIcon.container.SetParent(container_mapIcon_Wayshrines.GetParentTransform());
        }
        else if (mapIconType == MapIconType.workbench)
        {
            icon = "MinimapIcons/Workbench";
            iconSize = 20;
            mapIcon.container.SetParent(container_mapIcon_Workbenches.GetParentTransform());
        }
        else if (mapIconType == MapIconType.playerHouse)
        {
            icon = "MinimapIcons/PlayerHouse";
            iconSize = 30;
            mapIcon.container.SetParent(container_mapIcon_PlayerHouses.GetParentTransform());
        }
        else if (mapIconType == MapIconType.task)
        {
            icon = "MinimapIcons/Task";
            iconSize = 16;
            mapIcon.container.SetParent(container_mapIcon_tasks.GetParentTransform());
        }
        else if (mapIconType == MapIconType.door)
        {
            icon = 124;
            iconSize = 20;
        }
        else if (mapIconType == MapIconType.tree)
        {
            // Trees get one of three icons at random; integer Random.Range excludes the upper
            // bound, so the index is 0 to 2.
            icon = new List<int>() { 125, 126, 127 }[UnityEngine.Random.Range(0, 3)];
            iconSize = 40;
            mapIcon.container.SetParent(container_mapIcon_Harvestables.GetParentTransform());
        }
        else if (mapIconType == MapIconType.player)
        {
            icon = 87;
        }
        else if (mapIconType == MapIconType.buildingAlly)
        {
            icon = 89;
            iconSize = 25;
        }
        else if (mapIconType == MapIconType.aggressiveNpc)
        {
            icon = 87;
            iconSize = 10;
            mapIcon.container.SetParent(container_mapIcon_Npcs.GetParentTransform());
        }
        else if (mapIconType == MapIconType.resource)
        {
            icon = 121;
            iconSize = 8;
            mapIcon.container.SetParent(container_mapIcon_Harvestables.GetParentTransform());
        }
        else if (mapIconType == MapIconType.fish)
        {
            icon = "MinimapIcons/FishingSpot";
            iconSize = 20;
            mapIcon.container.SetParent(container_mapIcon_Harvestables.GetParentTransform());
        }

        else if (mapIconType == MapIconType.self)
        {
            // Also records the self target in player.
            player = target;
            icon = 83;
            iconSize = 45;
            mapIcon.container.SetParent(container_mapIcon_Self.GetParentTransform());
        }
        else if (mapIconType == MapIconType.custom)
        {
            // A custom icon uses the caller's icon and size; the shorter overloads pass null and
            // 0.
            icon = customIcon;
            iconSize = customIconSize;
            mapIcon.container.SetParent(container_mapIcon_Custom.GetParentTransform());
        }
        var lImage = LUI_Core.instance.AddImage(icon, Position.center, Position.center, Vector2.zero, new Vector2(iconSize, iconSize), mapIcon.container.GetParentTransform());
        
        // Hover text is attached only when the string isn't empty. A null string also passes this
        // test, and HoverIcon then shows empty text.
        if (iconHoverText != "")
            lImage.AddMouseHover(HoverIcon, new object[] { iconHoverText }, HoverIconExit, null);
        // Clicking an icon acts like clicking the map at that point.
        lImage.AddClickDown(ClickMap);

        minimapIcons.Add(mapIcon);
    }

    /// <summary>
    /// Clears the hover text shown by HoverIcon.
    /// </summary>
    public void HoverIconExit(object[] vars)
    {
        UI_Cursor.instance.SetUIMouseHoverText("");
    }
    /// <summary>
    /// Shows the text stored when the hover was attached.
    /// </summary>
    public void HoverIcon(object[] vars)
    {
        Debug.Log("hovering " + (string)vars[0]);
        UI_Cursor.instance.SetUIMouseHoverText((string)vars[0] ?? "");
    }

    /// <summary>
    /// Setting -1 makes the increment in Zoom land on 0, the minimap mode. Sounds are disabled
    /// around the call, which covers the sound Zoom plays. While the dev console is open, Zoom
    /// skips the step and mapZoom stays -1, a value no mode branch in Update matches.
    /// </summary>
    public void CloseMap()
    {
        mapZoom = -1;
        AudioHandler.instance.DisableSounds();
        Zoom();
        AudioHandler.instance.EnableSounds();
    }
    /// <summary>
    /// Advances the mode 0 → 1 → 2 → 0, then sets tile visibility and icon groups for the new mode.
    /// While the dev console is open the step is skipped, but the sound still plays.
    /// </summary>
    public void Zoom()
    {
        AudioHandler.instance.Play2DSound(77);

        if (!UI_DevConsole.instance.active)
        {
            mapZoom++;
            Vector2 mapPos = Utils.GetMapPos(Player.instance.transform.position);

            if (mapZoom > 2)
                mapZoom = 0;

            // Maps without a minimap force mode 0 for any step. Mode 2 is also refused indoors or
            // where the world map is off, so stepping from 1 indoors lands on 0.
            if(mapZoom > 0)
            if(EnvironmentAreaHandler.instance.currentMap.noMiniMap)
                    mapZoom = 0;

            if (mapZoom > 1)
            {
                if (EnvironmentAreaHandler.instance.currentMap.indoors || EnvironmentAreaHandler.instance.currentMap.noWorldMap)
                    mapZoom = 0;
            }

            if (mapZoom == 2)
            {
                // World tiles are built once: the 13x13 cells (0..12, 0..12), plus x 20..25 by y
                // 6..12 without (25,11) and (25,12), which is 40 cells, for 209 tiles in all.
                if (worldMapTiles.Count == 0)
                {
                    for (int x = 0; x <= 12; x++)
                    {
                        for (int y = 0; y <= 12; y++)
                        {
                            LoadWorldMapTile(new Vector2(x, y));
                        }
                    }

                    for (int x = 20; x <= 25; x++)
                    {
                        for (int y = 6; y <= 12; y++)
                        {
                            if (x == 25 && y == 11)
                            {

                            }
                            else if (x == 25 && y == 12)
                            {

                            }
                            else
                            {
                                LoadWorldMapTile(new Vector2(x,y));
                            }
                            
                        }
                    }
                }

                foreach (var item in worldMapTiles)
                {
                    if (item != null)
                        item.img.SetActive(true);
                }

                foreach (var item in HDMapSquares)
                {
                    if (item != null)
                        item.img.SetActive(false);
                }
            }
            else
            {
                // In modes 0 and 1, only detailed tiles whose map shares the player's indoors flag
                // are shown, so indoor and outdoor tiles never appear together.
                var currentMapIndoors = MapsHandler.instance.GetMap(Utils.GetMapPos(OpenWorldLoader.instance.player.position)).indoors;
                foreach (var item in HDMapSquares)
                {
                    if (item != null)
                        if (MapsHandler.instance.GetMap(item.pos).indoors == currentMapIndoors)
                        {
                            item.img.SetActive(true);
                        }
                        else
                        {
                            item.img.SetActive(false);
                        }
                }

                foreach (var item in worldMapTiles)
                {
                    if (item != null)
                        item.img.SetActive(false);
                }
            }

            // Mode 0 shows the gameplay icons and the buttons. Mode 1 hides harvestables, NPCs and
            // others and shows map text. Mode 2 keeps only player houses and world-map text. The
            // questmarker, wayshrine, self and custom groups are never switched here.
            if (mapZoom == 0)
            {
                container_mapIcon_tasks.SetActive(true);
                container_mapIcon_Workbenches.SetActive(true);
                container_mapIcon_PlayerHouses.SetActive(true);
                container_mapIcon_Harvestables.SetActive(true);
                container_mapIcon_Npcs.SetActive(true);
                container_mapIcon_Other.SetActive(true);
                container_mapIcon_mapText.SetActive(false);
                container_mapIcon_worldMapText.SetActive(false);
                button_toggleCoordinates.SetActive(true);
                button_mapZoomMinus.SetActive(true);
                button_mapZoomPlus.SetActive(true);
                image_highlightInteractables.SetActive(true);
            }
            else if (mapZoom == 1)
            {
                container_mapIcon_tasks.SetActive(true);
                container_mapIcon_Workbenches.SetActive(true);
                container_mapIcon_PlayerHouses.SetActive(true);
                container_mapIcon_Harvestables.SetActive(false);
                container_mapIcon_Npcs.SetActive(false);
                container_mapIcon_Other.SetActive(false);
                container_mapIcon_mapText.SetActive(true);
                container_mapIcon_worldMapText.SetActive(false);
                button_toggleCoordinates.SetActive(false);
                button_mapZoomMinus.SetActive(false);
                button_mapZoomPlus.SetActive(false);
                image_highlightInteractables.SetActive(false);
            }
            else
            {
                container_mapIcon_tasks.SetActive(false);
                container_mapIcon_Workbenches.SetActive(false);
                container_mapIcon_PlayerHouses.SetActive(true);
                container_mapIcon_Harvestables.SetActive(false);
                container_mapIcon_Npcs.SetActive(false);
                container_mapIcon_Other.SetActive(false);
                container_mapIcon_mapText.SetActive(false);
                container_mapIcon_worldMapText.SetActive(true);
                button_toggleCoordinates.SetActive(false);
                button_mapZoomMinus.SetActive(false);
                button_mapZoomPlus.SetActive(false);
                image_highlightInteractables.SetActive(false);
            }
        }

        
    }

    /// <summary>
    /// Returns 0 when the north-lock option is on; otherwise returns 360 minus the camera yaw, so
    /// the map turns against the camera. Example: yaw 90 gives 270.
    /// </summary>
    private float GetMapRotation()
    {
        if (GameplayOptions.instance != null && GameplayOptions.instance.options != null && GameplayOptions.instance.options.lockMinimapNorth)
        {
            return 0;
        }
        
        return 360 - (CBCameraController.instance.transform.eulerAngles.y);
    }

    /// <summary>
    /// The camera yaw, which cancels the map rotation for icons inside it: 270 + 90 = 360, so the
    /// icons stay upright.
    /// </summary>
    private float GetIconRotation()
    {
        if (GameplayOptions.instance != null && GameplayOptions.instance.options != null && GameplayOptions.instance.options.lockMinimapNorth)
        {
            return 0;
        }

        return CBCameraController.instance.transform.eulerAngles.y;
    }

    /// <summary>
    /// Skipped entirely in low quality. Lays out the mask, frame and map for the current mode,
    /// resizes the tiles, refreshes icon positions on the timer and recentres on the player.
    /// </summary>
    private void Update()
    {
        if (CBDebug.instance.lowQuality)
        {
            return;
        }

        // This runs before the active check, so an active cinematic clears the highlight flag even
        // while the minimap is hidden.
        if(highlightButtonActive)
            if(CinematicMaster3000.instance.GetActiveCinematic() != null)
            {
                highlightButtonActive = false;
            }

        if (!active)
            return;

        //map size

        if (mapZoom == 0)
        {
            currentMapFrameSize = 300;
            currentMinimapSize = minimapSize_minimized;

            // maxMinimapZoom acts as a lower limit: with a chosen size of 4000 and a value of
            // 7000, the map is drawn at 7000; 0 means no limit.
            if(EnvironmentAreaHandler.instance.currentMap != null)
                if (EnvironmentAreaHandler.instance.currentMap.maxMinimapZoom != 0)
                {
                    currentMinimapSize = Mathf.Clamp(currentMinimapSize, EnvironmentAreaHandler.instance.currentMap.maxMinimapZoom, Int32.MaxValue);
                }

            image_mask.LerpSize(new Vector2(currentMapFrameSize + 0, currentMapFrameSize + 0));
            minimapFrame.LerpSize(new Vector2(currentMapFrameSize, currentMapFrameSize));

            float lMapRotation = GetMapRotation();

            compass.LerpRotation(lMapRotation);
            image_mask.SetRotation(lMapRotation);

            image_mask.LerpPosition(new Vector2(-150, -150));
            minimapFrame.LerpPosition(new Vector2(0, 0));
        }
        else if (mapZoom == 1)
        {
            currentMapFrameSize = 800;
            currentMinimapSize = 5200;
            // Mode 1 uses a fixed 5200-pixel map in an 800-pixel frame, moved further from the
            // top-right corner.
            image_mask.LerpSize(new Vector2(worldMapFrameSize + 0, worldMapFrameSize + 0));
            minimapFrame.LerpSize(new Vector2(worldMapFrameSize, worldMapFrameSize));

            float lMapRotation = GetMapRotation();
            compass.LerpRotation(lMapRotation);
            image_mask.SetRotation(lMapRotation);

            image_mask.LerpPosition(new Vector2(-600, -450));
            minimapFrame.LerpPosition(new Vector2(-200, -50));
        }
        else if (mapZoom == 2)
        {
            currentMapFrameSize = 800;
            // Mode 2 shrinks the map to 1600 pixels for the world tiles.
            currentMinimapSize = 1600;
            image_mask.LerpSize(new Vector2(worldMapFrameSize + 0, worldMapFrameSize + 0));
            minimapFrame.LerpSize(new Vector2(worldMapFrameSize, worldMapFrameSize)); 

            float lMapRotation = GetMapRotation();
            compass.LerpRotation(lMapRotation);
            image_mask.SetRotation(lMapRotation);

            image_mask.LerpPosition(new Vector2(-600, -450));
            minimapFrame.LerpPosition(new Vector2(-200, -50));
        }

        mapImage.SetSize(new Vector2(currentMinimapSize + 0, currentMinimapSize + 0));
        // Tiles are sized as a fifteenth of the map side: at 5000 each is 333.33 pixels, and tile
        // (3,4) sits at (1000, 1333.33).
        float miniMapSquareSize = currentMinimapSize / 15;
        foreach (var item in HDMapSquares)
        {
            if (item != null)
            {
                item.img.SetSize(miniMapSquareSize, miniMapSquareSize);
                item.img.SetPosition(miniMapSquareSize * item.pos.x, miniMapSquareSize * item.pos.y);
            }
        }

        // World tiles are laid out only in mode 2, using the same square size.
        if (mapZoom == 2)
        {
            foreach (var item in worldMapTiles)
            {
                if (item != null)
                {
                    item.img.SetSize(miniMapSquareSize, miniMapSquareSize);
                    item.img.SetPosition(miniMapSquareSize * item.pos.x, miniMapSquareSize * item.pos.y);
                }
                    
            }
        }

        mapRect.SetSize(new Vector2(currentMinimapSize + 0, currentMinimapSize + 0));


        // Counts down by frame time; the refresh below resets it.
        updateTimer -= 1 * Time.deltaTime;

        float iconRotation = GetIconRotation();

        // When the timer runs out it resets to updateFrequency, so a value of 0.2 refreshes icons
        // about five times a second.
        if (updateTimer <= 0)
        {
            updateTimer = updateFrequency;
            for (int i = 0; i < minimapIcons.Count; i++)
            {
                var marker = minimapIcons[i];
                // Icons whose target or container is gone keep their last position.
                if (marker.target != null)
                    if (marker.container != null)
                    {
                        if (!marker.setup)
                        {
                            //first setup
                            marker.setup = true;
                            marker.container.SetPosition(WorldPosToMapPos(marker.target.transform.position));
                        }
                        marker.container.SetPosition(WorldPosToMapPos(marker.target.transform.position));
                    }
                // The self icon follows the camera's local yaw and ignores the north lock; all
                // other icons use iconRotation.
                if (marker.mapIconType == MapIconType.self)
                {
                    marker.container.SetRotation(CBCameraController.instance.transform.localEulerAngles.y);
                }
                else
                {
                    marker.container.SetRotation(iconRotation);
                    
                }
            }
        }
        // Recentres every frame, after this frame's map size has been set.
        if(Player.instance != null)
            FocusViewOnPosition(Player.instance.transform.position);
    }

    /// <summary>
    /// Compass image and its clickable frame, created in SetupUI.
    /// </summary>
    LUI_Image compass, compassFrame;

    /// <summary>
    /// Index into minimapZoomValues; SetupUI starts it at 3 and MinimapZoom clamps it.
    /// </summary>
    public int currentMinimapZoomIndex = 0;
}
