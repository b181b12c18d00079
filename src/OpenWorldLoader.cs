/*
 * Streams additive world tiles in and out around the player on a grid where each tile spans 100
 * world units on X and Z. Start builds sceneList from build-settings scene names of the form "x_y"
 * and schedules repeating calls that do the rest. CheckAndLoad requests the player's tile and its
 * eight neighbours and queues the other loaded tiles in scenesToUnload. UnloadScenesOverTime drops
 * one queued tile per call, and CheckPlayerEnteredMap reports tile changes. loadedScenes is
 * updated when a load is requested, not when it finishes, so LoadScene checks it again afterwards.
 * Finished loads also arm a timer that refreshes the pathfinding grid.
 */
using OpenWorld;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public class OpenWorldLoader : MonoBehaviour
{
    public Transform player;

    /// <summary>
    /// Tile coordinate parsed from a scene name, mapped to that name; filled once in Start, and
    /// SceneExists, LoadScene and UnloadScene all look tiles up here.
    /// </summary>
    public Dictionary<Vector2, string> sceneList = new Dictionary<Vector2, string>();
    /// <summary>
    /// Starts at (0,0), so a player who begins on tile (0,0) gets no OnEnterMap call until they
    /// leave it.
    /// </summary>
    public Vector2 previousPos = Vector2.zero;
    /// <summary>
    /// Tiles marked for removal by CheckAndLoad; a tile is taken off again when it becomes one of
    /// the player's nine tiles before it is unloaded.
    /// </summary>
    public List<Vector2> scenesToUnload = new List<Vector2>();
    /// <summary>
    /// Tiles whose load has been requested, added before the async load completes and removed by
    /// UnloadScene.
    /// </summary>
    public List<Vector2> loadedScenes = new List<Vector2>();

    public int worldSizeX;
    public int worldSizeY;

    /// <summary>
    /// Set in Awake; if several loaders exist, the last one to wake is the one held here.
    /// </summary>
    public static OpenWorldLoader instance;

    /// <summary>
    /// Seconds left before the pathfinding grid is refreshed; every finished load sets it back to
    /// 2, so loads finishing close together cause one refresh.
    /// </summary>
    private float reloadPathmapTimer;
    /// <summary>
    /// Set to 1 each time a load starts, so isLoading turns false one second after the latest load
    /// began, whether or not that load has finished.
    /// </summary>
    public float isLoadingTimer;
    public bool isLoading;

    private void Awake()
    {
        instance = this;
    }

    void LoadNearbyScenes()
    {

    }

    private void Update()
    {
        if (isLoadingTimer > 0)
        {
            isLoadingTimer -= Time.deltaTime;
            if (isLoadingTimer <= 0)
            {
                isLoading = false;
            }
        }

        //Update path after loading
        if (reloadPathmapTimer > 0)
        {
            reloadPathmapTimer -= 1 * Time.deltaTime;

            if (reloadPathmapTimer <= 0)
            {
                // Runs once, on the frame the timer crosses zero.
                FenreTo.RayCasterGrid.instance.ForceUpdateMap();
            }
        }
    }

    void Start()
    {
        // CheckAndLoad runs every 0.2 s from the start, the tile-change check every second, and
        // the unload queue is worked every 10 s after a 2 s delay.
        InvokeRepeating("CheckAndLoad", 0f, 0.2f);
        InvokeRepeating("CheckPlayerEnteredMap", 0f, 1);
        InvokeRepeating("LoadNearbyScenes", 2f, 1);
        InvokeRepeating("UnloadScenesOverTime", 2f, 10f);

        int countInBuildSettings = SceneManager.sceneCountInBuildSettings;

        string[] scenesInBuildSettings = new string[countInBuildSettings];
        for (int i = 0; i < countInBuildSettings; i++)
        {
            string name = Path.GetFileNameWithoutExtension(SceneUtility.GetScenePathByBuildIndex(i));
            scenesInBuildSettings[i] = name;
            // These three scenes are not tiles and are never placed in sceneList.
            if (name != "Base" && name != "EmptyScene" && name != "MainMenu")
            {
                try
                {
                    // A name such as "12_7" becomes key (12,7), and "3_4_b" still gives (3,4).
                    // Names without an underscore or with non-numeric parts throw and are skipped
                    // by the empty catch. A repeated coordinate also throws in Add, so the first
                    // scene for a tile is kept.
                    int x = Convert.ToInt32(name.Split('_')[0]);
                    int y = Convert.ToInt32(name.Split('_')[1]);
                    sceneList.Add(new Vector2(x, y), name);
                }
                catch { }
            }
        }
    }

    /// <summary>
    /// Unloads every requested tile; scenesToUnload is not cleared here.
    /// </summary>
    public void UnloadAll()
    {
        // UnloadScene removes from loadedScenes, so a copy of the list is enumerated here.
        foreach (Vector2 v in new List<Vector2>(loadedScenes))
        {
            UnloadScene(v);
        }

        loadedScenes.Clear();
    }

    public void OnEnterMap(Vector2 pos)
    {
        // On a map flagged dontLoadNearbyScenes, the whole unload queue is worked at once instead
        // of one tile per call.
        if (MapsHandler.instance.GetMap(pos).dontLoadNearbyScenes)
        {
            UnloadScenes();
        }

        Events.instance.TriggerEnterMap(pos);

    }

    void CheckPlayerEnteredMap()
    {
        // The cast truncates toward zero, so world (250, 730) gives tile (2,7), and x = -50 also
        // gives tile 0.
        int playerPosXInt = (int)(player.position.x / 100);
        int playerPosZInt = (int)(player.position.z / 100);
        Vector2 playerMapPos = new Vector2(playerPosXInt, playerPosZInt);
        // OnEnterMap fires only when the tile differs from the one seen on the previous check.
        if (playerMapPos != previousPos)
        {
            OnEnterMap(playerMapPos);
            previousPos = playerMapPos;
        }
    }

    public void CheckAndLoad()
    {
        // Nothing is loaded or queued until the save data has been loaded.
        if (!SaveHandler.instance.loaded) { return; }

        // check players pos

        bool useData = true;

        int playerPosXInt = (int)(player.position.x / 100);
        int playerPosZInt = (int)(player.position.z / 100);
        Vector2 playerMapPos = new Vector2(playerPosXInt, playerPosZInt);

        MapsHandler.Map currentMap = MapsHandler.instance.GetMap(playerMapPos);

        // When useData ends up false, only the player's own tile and the current map's
        // connectedMaps are loaded.
        if (UI_CharacterCreation.instance.active)
        {
            useData = false;
        }


        if (MapsHandler.instance.GetMap(playerMapPos) != null && MapsHandler.instance.GetMap(playerMapPos).dontLoadNearbyScenes)
        {
            useData = false;
        }

        // && binds tighter than ||, so low quality mode alone turns useData off, while the
        // PlayerPrefs setting counts only in dev builds.
        if (GameHandler.devBuild && PlayerPrefs.GetInt("DontLoadNearbyScenes") == 1 || CBDebug.instance.lowQuality)
        {
            useData = false;
        }

        // Snapshot taken before any loads in this pass, so tiles requested below are not
        // considered for unloading until the next call.
        List<Vector2> loadedScenesList = new List<Vector2>();

        foreach (Vector2 pos in loadedScenes)
        {
            loadedScenesList.Add(pos);
        }

        List<Vector2> nearbyScenes = new List<Vector2>();

        // check nearby positions
        for (int i = 0; i < 9; i++)
        {
            // The nine offsets cover the 3x3 block centred on the player's tile, with the player's
            // own tile first.
            Vector2 positionToLoad = Vector2.zero;

            if (i == 0) // mid
            {
                positionToLoad = playerMapPos + new Vector2(0, 0);

            }
            else if (i == 1) // left
            {
                positionToLoad = playerMapPos + new Vector2(1, 0);
            }
            else if (i == 2) //right
            {
                positionToLoad = playerMapPos + new Vector2(-1, 0);

            }
            else if (i == 3) //up
            {
                positionToLoad = playerMapPos + new Vector2(0, 1);

            }
            else if (i == 4) // down
            {
                positionToLoad = playerMapPos + new Vector2(0, -1);
            }
            else if (i == 5) //upleft
            {
                positionToLoad = playerMapPos + new Vector2(1, 1);

            }
            else if (i == 6) //downright
            {
                positionToLoad = playerMapPos + new Vector2(-1, -1);

            }
            else if (i == 7) //upright
            {
                positionToLoad = playerMapPos + new Vector2(1, -1);

            }
            else if (i == 8) //downleft
            {
                positionToLoad = playerMapPos + new Vector2(-1, 1);

            }

            // All nine tiles are recorded, loaded or not, so that none of them is queued for
            // unloading below.
            nearbyScenes.Add(positionToLoad);

            if (!loadedScenes.Contains(positionToLoad) && SceneExists(positionToLoad))
            {
                // The player's own tile is always allowed. A neighbour is allowed when useData is
                // true or when it is listed in the current map's connectedMaps.
                if (i == 0 || useData || currentMap.connectedMaps.Contains(positionToLoad))
                {
                    //Check shortcut locations
                    if ((playerMapPos.x <= 12 && playerMapPos.y <= 12) && ((positionToLoad.x > 12 || positionToLoad.y > 12)))
                    {
                        // While the player is inside x ≤ 12 and y ≤ 12, neighbours outside that
                        // block are never loaded; from (12,5), tile (13,5) is skipped. This
                        // continue also skips the removal from scenesToUnload, so such a tile
                        // stays queued.
                        continue;
                    }

                    // While the player is inside x 20–25, y 6–10, a neighbour loads only if it
                    // lies in that same block or in x 21–23, y 11–12. From (22,10), tile (22,11)
                    // loads, but from (25,8), tile (26,8) is skipped.
                    if (playerMapPos.x >= 20 && playerMapPos.x <= 25 && playerMapPos.y >= 6 && playerMapPos.y <= 10)
                    {
                        //Hole 
                        if (positionToLoad.x >= 21 && positionToLoad.x <= 23 && positionToLoad.y >= 11 && positionToLoad.y <= 12)
                        {
                            //allowed
                        }
                        else if (positionToLoad.x >= 20 && positionToLoad.x <= 25 && positionToLoad.y >= 6 && positionToLoad.y <= 10)
                        {
                            //allowed
                        }
                        else
                        {
                            //not allowed
                            continue;
                        }

                    }

                    // The tile goes into loadedScenes before the coroutine starts, so the next 0.2
                    // s tick does not request it again while it is still loading.
                    UI_Minimap.instance.LoadMinimapTile(positionToLoad);
                    loadedScenes.Add(positionToLoad);
                    StartCoroutine(LoadScene(positionToLoad));
                }
            }

            //This removes the scene if the player backtracks and doesn't go to a nearby position.
            scenesToUnload.Remove(positionToLoad);
        }


        //Add to unload list
        foreach (Vector2 pos in loadedScenesList)
        {
            // The player's own tile is never queued for unloading.
            if (pos == playerMapPos)
            {
                continue;
            }

            // A tile is queued when it is outside the 3x3 block, or low quality mode is on, or the
            // current map is flagged dontLoadNearbyScenes and does not list the tile in
            // connectedMaps.
            if (!nearbyScenes.Contains(pos) || CBDebug.instance.lowQuality || ((currentMap.dontLoadNearbyScenes && currentMap.connectedMaps.Count == 0) || (currentMap.dontLoadNearbyScenes && !currentMap.connectedMaps.Contains(pos))))
            {
                if (!scenesToUnload.Contains(pos))
                {
                    scenesToUnload.Add(pos);
                }
            }
        }
    }

    /// <summary>
    /// Unloads at most one queued tile per call. A tile counts as far when its centre is more than
    /// 1.5 tiles from the player's fractional tile position. With the player at world (150,150),
    /// the position is (1.5,1.5): tile (3,1) has its centre at (3.5,1.5), 2 tiles away, so it is
    /// unloaded, while tile (2,1), 1 tile away, stays queued.
    /// </summary>
    private void UnloadScenesOverTime()
    {
        Vector2 mapPos = Utils.GetMapPos(player.position);
        MapsHandler.Map currentMap = MapsHandler.instance.GetMap(mapPos);

        Vector2 positionToRemove = Vector2.zero;
        bool found = false;

        foreach (Vector2 v in scenesToUnload)
        {
            if (Vector2.Distance(v + new Vector2(0.5f, 0.5f), new Vector2(player.position.x / 100, player.position.z / 100)) > 1.5f || currentMap.dontLoadNearbyScenes || CBDebug.instance.lowQuality)
            {
                found = true;
                positionToRemove = v;
                UnloadScene(v);
                // Only one tile is handled, and it is removed after the loop because the list
                // cannot change while it is being enumerated.
                break;
            }
        }

        if (found)
        {
            scenesToUnload.Remove(positionToRemove);
        }
    }

    /// <summary>
    /// Uses the same distance test without the low quality case and unloads every match. It then
    /// clears the whole queue, so queued tiles that were still near stay loaded until CheckAndLoad
    /// queues them again.
    /// </summary>
    public void UnloadScenes()
    {
        Vector2 mapPos = Utils.GetMapPos(player.position);
        MapsHandler.Map currentMap = MapsHandler.instance.GetMap(mapPos);

        foreach (Vector2 v in scenesToUnload)
        {
            if (Vector2.Distance(v + new Vector2(0.5f, 0.5f), new Vector2(player.position.x / 100, player.position.z / 100)) > 1.5f || currentMap.dontLoadNearbyScenes)
            {
                UnloadScene(v);
            }
        }

        scenesToUnload.Clear();
    }

    /// <summary>
    /// True as soon as a load has been requested, even before the scene has finished loading.
    /// </summary>
    public bool SceneLoaded(Vector2 v)
    {
        return loadedScenes.Contains(v);
    }

    public bool SceneExists(Vector2 pos)
    {
        //key value pair
        return sceneList.ContainsKey(pos);
    }

    public bool IsLoading()
    {
        return isLoading;
    }

    public IEnumerator LoadScene(Vector2 pos)
    {
        // Throws if pos has no scene; CheckAndLoad calls this only after SceneExists.
        string name = sceneList[pos];

        AsyncOperation op = SceneManager.LoadSceneAsync(OpenWorld.OpenWorld.GetPathToTiles() + name + ".unity", LoadSceneMode.Additive);
        isLoading = true;
        isLoadingTimer = 1f;
        while (!op.isDone)
        {
            yield return null;
        }

        // The pathfinding refresh happens 2 s after the most recent load finishes.
        reloadPathmapTimer = 2;

        LootHandler.instance.LoadLootSpawners(pos);
        StartCoroutine(NPCHandler.instance.LoadNpcSpawners(pos));

        //Check if it should be unloaded again?
        if (!loadedScenes.Contains(pos))
        {
            // UnloadScene removes the tile from loadedScenes even while its load is still running,
            // so a tile dropped during loading is unloaded here once the load completes.
            UnloadScene(pos);
        }
    }

    /// <summary>
    /// Removes the tile from loadedScenes and tells LootHandler before the async unload starts. Any
    /// exception from UnloadSceneAsync is swallowed, for example when the scene has not finished
    /// loading yet; in that case LoadScene's final check unloads it.
    /// </summary>
    public void UnloadScene(Vector2 pos)
    {
        string name = sceneList[pos];
        loadedScenes.Remove(pos);

        LootHandler.instance.UnloadScene(pos);

        try
        {
            SceneManager.UnloadSceneAsync(OpenWorld.OpenWorld.GetPathToTiles() + name + ".unity");
        }
        catch
        {
        }

    }

}
