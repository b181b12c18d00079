/*
 * Shows a full-screen world map built from per-area tile images, with markers that follow scene
 * objects, and lets the mouse pan it. Activate builds the UI on its first call and only reshows it
 * later, choosing which of two tile clusters to centre on from the player's map position; Update
 * pans everything while a mouse button is held. AddWorldMapText, AddWorldMapIcon and RemoveMapIcon
 * maintain the minimapIcons list, which Activate turns into on-screen containers. All placement
 * shares one rule: a tile sits at mapPos plus cellSize times its coordinates, and a marker sits at
 * mapPos plus twice its target's world x and z.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets._GameAssets.Scripts.UI
{
    public class UI_WorldMap : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake so other scripts reach the map through instance; a second component would
        /// replace it.
        /// </summary>
        public static UI_WorldMap instance;
        public LUI.LUIRect container;
        public LUI.LUIRect container_textures;
        public LUI.LUIRect container_icons;
        LUI.LUI_ScrollView scrollview;
        public LUI.LUI_Image image_youarehere;
        /// <summary>
        /// Screen offset of tile (0,0) in pixels; every tile and marker is laid out relative to it,
        /// and panning only changes this value.
        /// </summary>
        public Vector2 mapPos;
        public bool active;
        /// <summary>
        /// Forces one layout pass in the next Update even with no mouse button held, so a reopened
        /// map shows any jump that Activate made to mapPos.
        /// </summary>
        private bool redraw;



        /// <summary>
        /// Pixel width and height of one tile, so tile (3,2) with mapPos (0,0) sits at (600,400).
        /// </summary>
        int cellSize = 200;
        public List<WorldMapTile> worldMapTiles = new List<WorldMapTile>();
        public float moveSensitivity = 25f;

        /// <summary>
        /// Markers registered for the map; each keeps its target transform and, once shown, the
        /// container drawn for it.
        /// </summary>
        public List<UI_Minimap.MinimapIcon> minimapIcons = new List<UI_Minimap.MinimapIcon>();


        void Awake()
        {
            instance = this;
            // Starting offset, used until Activate moves the view to the other cluster.
            mapPos = new Vector2(-525, -1630);
        }

        public void Activate()
        {
            AudioHandler.instance.Play2DSound(77);

            active = true;
            redraw = true;

            Vector2 pos = JalvetraRuntimeUtils.GetMapPos();
            // x 20 to 25 and y 6 to 12 is the second block of tiles loaded below; being inside it
            // moves the view there, and being outside moves the view back.
            if (pos.x >= 20 && pos.x <= 25 && pos.y >= 6 && pos.y <= 12)
            {
                // x = -2400 splits the two views, and the offset is only reset when it points at
                // the other cluster, so a panned position within the right cluster is kept. With
                // mapPos.x = -3600, tile x = 20 lands at -3600 + 200 * 20 = 400.
                if (mapPos.x > -2400)
                {
                    mapPos = new Vector2(-3600, -2200);
                }
            }
            else
            {
                if (mapPos.x < -2400)
                {
                    mapPos = new Vector2(0, -1500);
                }
            }

            // The UI is built only on the first call; later calls only reactivate it, so tiles and
            // markers without checks persist between openings.
            if (container == null)
            {
                container = LUI.LUI_Core.instance.AddEmptyContainer("WorldMap");
                container.BringToFront();

                LUI.LUI_Core.instance.AddImage("Black", LUI.Position.topLeft, LUI.Position.topLeft, Vector2.zero, Vector2.zero, container).SetStretch(0, 1, 0, 1);

                scrollview = LUI.LUI_Core.instance.AddScrollView(null, LUI.Position.topLeft, LUI.Position.topLeft, Vector2.zero, new Vector2(0, 0), container);
                container_textures = LUI.LUI_Core.instance.AddEmptyContainer("Textures", scrollview.GetContentTransform());
                container_icons = LUI.LUI_Core.instance.AddEmptyContainer("Icons", scrollview.GetContentTransform());

                LUI.LUI_Core.instance.AddButton("Common/button_close", "", LUI.Position.topRight, LUI.Position.topRight, new Vector2(-5, -5), new Vector2(35, 35), (vars) =>
                {
                    Deactivate();
                }, null, container.GetParentTransform());

                scrollview.SetStretch(0, 1, 0, 1);
                scrollview.contentContainer.SetStretch(0, 1, 0, 1);

                // The first cluster is the full 13 by 13 grid with coordinates 0 to 12, giving 169
                // tiles.
                for (int i = 0; i <= 12; i++)
                {
                    for (int q = 0; q <= 12; q++)
                    {
                        LoadWorldMapTile(new Vector2(i, q));
                    }
                }
                // The second cluster covers x 20 to 25 and y 6 to 12: 42 cells less the two
                // skipped ones, so 40 tiles, which makes 209 with the first cluster.
                for (int i = 20; i <= 25; i++)
                {
                    for (int q = 6; q <= 12; q++)
                    {
                        if (i == 25 && q == 11)
                            continue;
                        if (i == 25 && q == 12)
                            continue;

                        LoadWorldMapTile(new Vector2(i, q));
                    }
                }


                // LoadWorldMapTile creates tiles with zero size, so this pass gives them their
                // size and position; Update repeats it whenever it pans.
                foreach (WorldMapTile worldMapTile in worldMapTiles)
                {
                    if (worldMapTile != null)
                    {
                        worldMapTile.img.SetSize(cellSize, cellSize);
                        worldMapTile.img.SetPosition(mapPos.x + cellSize * worldMapTile.pos.x, mapPos.y + cellSize * worldMapTile.pos.y);
                    }
                }


                image_youarehere = LUI.LUI_Core.instance.AddImage("WorldMap/YouAreHere", LUI.Position.center, LUI.Position.bottomLeft, Vector2.zero, new Vector2(50, 50), container_icons);
                LUI.LUI_Core.AddText(TextAnchor.MiddleCenter, LUI.Position.center, LUI.Position.center, new Vector2(50, 0), new Vector2(200, 50), image_youarehere, "You are here");


                // Only markers without checks are built here, once, on the first open; markers
                // with checks are rebuilt on every open further down.
                foreach (UI_Minimap.MinimapIcon mapIcon in minimapIcons)
                {
                    if (mapIcon.hasChecks == false)
                    {

                        if (mapIcon.target != null)
                        {
                            if (mapIcon.mapIconType == UI_Minimap.MapIconType.worldMapText)
                            {
                                // Text markers get an outlined label sized to its text that
                                // overflows horizontally instead of wrapping.
                                mapIcon.container = LUI.LUI_Core.instance.AddContainer("WorldMapText," + mapIcon.target.gameObject.name, LUI.Position.center, LUI.Position.bottomLeft, Vector2.zero, new Vector2(64, 64), container_icons);
                                LUI.LUI_Text worldmapText = LUI.LUI_Core.AddText(mapIcon.fontSize, TextAnchor.MiddleCenter, LUI.Position.center, LUI.Position.center, Vector2.zero, Vector2.zero, mapIcon.container.GetParentTransform(), mapIcon.text);
                                worldmapText.AddOutline();
                                worldmapText.SetSizeToPreferred();
                                worldmapText.text.horizontalOverflow = HorizontalWrapMode.Overflow;
                            }
                            else
                            {
                                mapIcon.container = LUI.LUI_Core.instance.AddContainer("WorldMapIcon," + mapIcon.target.gameObject.name, LUI.Position.center, LUI.Position.bottomLeft, Vector2.zero, new Vector2(64, 64), container_icons);
                                LUI.LUI_Image worldmapicon = LUI.LUI_Core.instance.AddImage("MinimapIcons/" + mapIcon.icon, LUI.Position.center, LUI.Position.center, Vector2.zero, new Vector2(mapIcon.iconSize, mapIcon.iconSize), mapIcon.container.GetParentTransform());

                                // Hover text is only attached when the marker has text, which is
                                // passed as the single entry that HoverIcon reads.
                                if (mapIcon.text != "")
                                {
                                    worldmapicon.AddMouseHover(HoverIcon, new object[]
                                    {
                                    mapIcon.text
                                    }, HoverIconExit);
                                }
                                mapIcon.container.SendToBack();
                            }
                        }


                    }

                }

                foreach (UI_Minimap.MinimapIcon mapIcon in minimapIcons)
                {
                    if (mapIcon.container != null)
                    {
                        // A marker uses twice its target's world x and z, so a target at world
                        // (100, 0, 300) with mapPos (-525, -1630) is drawn at (-325, -1030).
                        mapIcon.container.SetPosition(new Vector2(mapPos.x + mapIcon.target.transform.position.x * 2, mapPos.y + mapIcon.target.transform.position.z * 2));
                    }
                }
            }
            else
            {
                container.SetActive(true);
            }


            // Markers with checks have their old containers destroyed and recreated on every open,
            // so what they show is rebuilt each time.
            foreach (UI_Minimap.MinimapIcon mapIcon in minimapIcons)
            {
                if (mapIcon.hasChecks == true)
                {
                    if (mapIcon.container != null)
                    {
                        mapIcon.container.Destroy();
                    }
                }
            }

            foreach (UI_Minimap.MinimapIcon mapIcon in minimapIcons)
            {
                if (mapIcon.hasChecks == true)
                {

                    // A marker whose target is null gets no new container.
                    if (mapIcon.target != null)
                    {
                        if (mapIcon.mapIconType == UI_Minimap.MapIconType.worldMapText)
                        {
                            mapIcon.container = LUI.LUI_Core.instance.AddContainer("WorldMapText," + mapIcon.target.gameObject.name, LUI.Position.center, LUI.Position.bottomLeft, Vector2.zero, new Vector2(64, 64), container_icons);
                            LUI.LUI_Text worldmapText = LUI.LUI_Core.AddText(mapIcon.fontSize, TextAnchor.MiddleCenter, LUI.Position.center, LUI.Position.center, Vector2.zero, Vector2.zero, mapIcon.container.GetParentTransform(), mapIcon.text);
                            worldmapText.AddOutline();
                            worldmapText.SetSizeToPreferred();
                            worldmapText.text.horizontalOverflow = HorizontalWrapMode.Overflow;
                        }
                        else
                        {
                            mapIcon.container = LUI.LUI_Core.instance.AddContainer("WorldMapIcon," + mapIcon.target.gameObject.name, LUI.Position.center, LUI.Position.bottomLeft, Vector2.zero, new Vector2(64, 64), container_icons);
                            LUI.LUI_Image worldmapicon = LUI.LUI_Core.instance.AddImage("MinimapIcons/" + mapIcon.icon, LUI.Position.center, LUI.Position.center, Vector2.zero, new Vector2(mapIcon.iconSize, mapIcon.iconSize), mapIcon.container.GetParentTransform());

                            if (mapIcon.text != "")
                            {
                                worldmapicon.AddMouseHover(HoverIcon, new object[]
                                {
                                    mapIcon.text
                                }, HoverIconExit);
                            }
                            mapIcon.container.SendToBack();
                        }

                        // Unlike in the first build, these markers are positioned as soon as they
                        // are created.
                        mapIcon.container.SetPosition(new Vector2(mapPos.x + mapIcon.target.transform.position.x * 2, mapPos.y + mapIcon.target.transform.position.z * 2));
                    }
                }

            }
        }

        /// <summary>
        /// Clears the hover text that HoverIcon set.
        /// </summary>
        public void HoverIconExit(object[] vars)
        {
            UI_Cursor.instance.SetUIMouseHoverText("");
        }

        public void HoverIcon(object[] vars)
        {
            Debug.Log("hovering " + (string)vars[0]);
            // A null first entry shows an empty hover text; vars must hold at least one entry, and
            // the registration in Activate always supplies one.
            UI_Cursor.instance.SetUIMouseHoverText((string)vars[0] ?? "");
        }



        /// <summary>
        /// Relies on Activate having built container; Toggle only calls this while active, which
        /// only Activate sets, and the close button exists only once container does.
        /// </summary>
        public void Deactivate()
        {
            AudioHandler.instance.Play2DSound(77);
            active = false;
            container.SetActive(false);
        }

        public class WorldMapTile
        {
            public Vector2 pos;
            public LUI.LUI_Image img;
        }

        /// <summary>
        /// Creates one tile image named from its coordinates, so (3, 7) loads
        /// "MinimapSquares/WorldMap/3_7", adds border overlays and appends the tile to
        /// worldMapTiles; size and position come later from the layout passes.
        /// </summary>
        public void LoadWorldMapTile(Vector2 pos)
        {
            WorldMapTile worldMapTile = new WorldMapTile();

            // The map data is read only for its four border flags below.
            MapsHandler.Map map = MapsHandler.instance.GetMap(pos);

            worldMapTile.pos = pos;
            worldMapTile.img = LUI.LUI_Core.instance.AddImage("MinimapSquares/WorldMap/" + (pos.x) + "_" + (pos.y),
                LUI.Position.bottomLeft, LUI.Position.bottomLeft, new Vector2(0, 0), new Vector2(0, 0), container_textures);

            // Edges of the first grid always get a border: x 0 gets a left one and x 12 a right
            // one, while other tiles depend on the map's flags, so (0, 12) gets left and up.
            if (pos.x == 0 || map.borderLeft == true)
            {
                LUI.LUI_Image border = LUI.LUI_Core.instance.AddImage("MinimapSquares/BorderLeft",
                    LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(0, 0), new Vector2(0, 0), worldMapTile.img);
                border.SetHorizontalStretch(0, 1, -1, -1);
                border.SetVerticalStretch(0, 1);
            }
            if (pos.x == 12 || map.borderRight == true)
            {
                LUI.LUI_Image border = LUI.LUI_Core.instance.AddImage("MinimapSquares/BorderRight",
                    LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(0, 0), new Vector2(0, 0), worldMapTile.img);
                border.SetHorizontalStretch(0, 1, -1, -1);
                border.SetVerticalStretch(0, 1);
            }

            // y 12 gets the up border and y 0 the down border, besides any tile whose map sets the
            // flag.
            if (pos.y == 12 || map.borderUp == true)
            {
                LUI.LUI_Image border = LUI.LUI_Core.instance.AddImage("MinimapSquares/BorderUp",
                    LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(0, 0), new Vector2(0, 0), worldMapTile.img);
                border.SetHorizontalStretch(0, 1, 0, 0);
                border.SetVerticalStretch(0, 1, -1, -1);
            }
            if (pos.y == 0 || map.borderDown == true)
            {
                LUI.LUI_Image border = LUI.LUI_Core.instance.AddImage("MinimapSquares/BorderDown",
                    LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(0, 0), new Vector2(0, 0), worldMapTile.img);
                border.SetHorizontalStretch(0, 1, 0, 0);
                border.SetVerticalStretch(0, 1, -1, -1);
            }
            worldMapTile.img.SetRotation(0);

            worldMapTiles.Add(worldMapTile);
        }


        /// <summary>
        /// Registers a text label for a target. If any marker of either type already has this
        /// target, nothing is added, so one target carries at most one marker.
        /// </summary>
        public void AddWorldMapText(Transform target, int fontSize, string text)
        {
            foreach (UI_Minimap.MinimapIcon mapIcon in minimapIcons)
            {
                if (mapIcon == null)
                {
                    continue;
                }
                if (mapIcon.target != null)
                {
                    if (mapIcon.target == target)
                    {
                        return;
                    }
                }
            }

            UI_Minimap.MinimapIcon data = new UI_Minimap.MinimapIcon();

            data.fontSize = fontSize;
            data.text = text;
            data.target = target;
            data.uniqueId = target;
            data.mapIconType = UI_Minimap.MapIconType.worldMapText;

            // A non-empty checks string on the target's MapIcon marks the entry to be rebuilt on
            // every open in Activate.
            if (target.GetComponent<MapIcon>().checks != "")
            {
                data.hasChecks = true;
            }

            minimapIcons.Add(data);
        }

        /// <summary>
        /// Same registration as AddWorldMapText but for an image marker; the target must carry a
        /// MapIcon component, because its checks are read.
        /// </summary>
        public void AddWorldMapIcon(Transform target, string icon, int iconSize, string text)
        {

            foreach (UI_Minimap.MinimapIcon mapIcon in minimapIcons)
            {
                if (mapIcon == null)
                {
                    continue;
                }
                if (mapIcon.target != null)
                {
                    if (mapIcon.target == target)
                    {
                        return;
                    }
                }
            }
            UI_Minimap.MinimapIcon data = new UI_Minimap.MinimapIcon();

            data.text = text;
            data.icon = icon;
            data.iconSize = iconSize;
            data.target = target;
            data.uniqueId = target;
            data.mapIconType = UI_Minimap.MapIconType.worldMapIcon;
            if (target.GetComponent<MapIcon>().checks != "")
            {
                data.hasChecks = true;
            }

            minimapIcons.Add(data);
        }

        /// <summary>
        /// Removes every marker that matches both the type and the target, destroying any container
        /// drawn for it, by building a filtered list and swapping it in; a marker of the other type
        /// on the same target is kept.
        /// </summary>
        public void RemoveMapIcon(Transform t, UI_Minimap.MapIconType mapIconType)
        {
            List<UI_Minimap.MinimapIcon> newIcons = new List<UI_Minimap.MinimapIcon>();
            for (int i = 0; i < minimapIcons.Count; i++)
            {
                UI_Minimap.MinimapIcon icon = minimapIcons[i];
                if (icon.mapIconType == mapIconType && icon.target == t)
                {
                    Debug.Log("Destroying worldmapicon " + t.gameObject.name);
                    if (icon.container != null)
                    {
                        icon.container.Destroy();
                    }
                }
                else
                {
                    newIcons.Add(icon);
                }
            }
            minimapIcons = newIcons;
        }

      

        /// <summary>
        /// Does nothing unless the map is open.
        /// </summary>
        private void Update()
        {
            if (active == true)
            {
                // Panning happens only while a mouse button is held or once after Activate. The
                // mouse delta times moveSensitivity is added to mapPos, so a Mouse X of 0.4 shifts
                // everything 10 pixels right.
                if (Input.GetMouseButton(1) || Input.GetMouseButton(0) || Input.GetMouseButton(2) || redraw == true)
                {
                    redraw = false;
                    mapPos += new Vector2(Input.GetAxis("Mouse X") * moveSensitivity, Input.GetAxis("Mouse Y") * moveSensitivity);

                    foreach (WorldMapTile worldMapTile in worldMapTiles)
                    {
                        if (worldMapTile != null)
                        {
                            worldMapTile.img.SetSize(cellSize, cellSize);
                            worldMapTile.img.SetPosition(mapPos.x + cellSize * worldMapTile.pos.x, mapPos.y + cellSize * worldMapTile.pos.y);
                        }
                    }
                    foreach (UI_Minimap.MinimapIcon mapIcon in minimapIcons)
                    {
                        // Markers without a target or a container are skipped rather than moved.
                        if (mapIcon.target != null)
                        {
                            if (mapIcon.container != null)
                            {
                                mapIcon.container.SetPosition(new Vector2(mapPos.x + mapIcon.target.transform.position.x * 2, mapPos.y + mapIcon.target.transform.position.z * 2));
                            }
                        }
                    }
                }


                // The you-are-here marker is repositioned every frame even without input, so it
                // follows the player while the map is open, using the same twice-world-position
                // scale as the markers.
                image_youarehere.SetPosition(new Vector2(mapPos.x + Utils.PlayerPosition().x * 2, mapPos.y + Utils.PlayerPosition().z * 2));
            }
        }

        /// <summary>
        /// Opens or closes the map depending on active, so a second call undoes the first.
        /// </summary>
        internal void Toggle()
        {
            if (active)
            {
                Deactivate();
            }
            else
            {
                Activate();
            }
        }
    }



}
