/*
 * Runs the game's online session. Once a second, ConnectionCheck decides whether the Photon client
 * should be connected, using the options, the Steam state, the downloaded ban list and the
 * server's online switch. When it should be, each check moves the client through connect, lobby
 * and room join, and picks or creates a shard room from the rooms list that OnRoomListUpdate
 * keeps. Start launches coroutines that fetch plain-text files for the server status, banned Steam
 * IDs and the online switch, and it schedules a periodic version check. A separate flow keeps the
 * GUIDs of submitted bug reports in PlayerPrefs and polls a response endpoint for each one. It
 * shows an answer only when the local player exists and is out of combat.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Photon.Pun;
using Photon.Realtime;
using ExitGames.Client.Photon;
using Steamworks;

public class NetworkHandler : MonoBehaviourPunCallbacks
{
    /// <summary>
    /// Set in Awake, so the last instance to wake is the one that other code reaches.
    /// </summary>
    public static NetworkHandler instance;

    private const string BugReportResponseUrl = "https://game-services.example/CB/BugReportResponses/check_response.php";
    /// <summary>
    /// PlayerPrefs key under which the pending GUIDs are stored as one string joined with '|'.
    /// </summary>
    private const string PendingBugReportGuidsPrefsKey = "BugReportResponseGuids";

    /// <summary>
    /// GUIDs that have a request in flight. CheckBugReportResponses skips these, so a slow reply
    /// never gets a second request started beside it.
    /// </summary>
    private readonly List<string> bugReportGuidsBeingChecked = new List<string>();

    private void Awake()
    {
        instance = this;
    }

    //dev shard switch
    public string selectedShardName = "1";

    /// <summary>
    /// The shard defaults to "1", or to "devshard1" in dev builds, so dev builds first try their
    /// own room. Connection checks start after 2s and repeat every second. Version checks start
    /// after 60s and repeat every 900s. Bug-report polls start after 2s and repeat every 60s.
    /// </summary>
    private void Start() {
        selectedShardName = "1";
        if (GameHandler.devBuild)
        {
            selectedShardName = "devshard1";
        }
        InvokeRepeating(nameof(ConnectionCheck), 2f, 1f);

        // Online starts enabled so the early connection checks are not blocked while LoadOnline
        // waits. That coroutine later turns it off on a fetch error or on any answer other than
        // "1".
        onlineEnabled = true;

        InvokeRepeating(nameof(UpdateCheck), 60f, 900f);
        InvokeRepeating(nameof(CheckBugReportResponses), 2f, 60f);

        // Must be assigned before LoadThings, because LoadServerStatus reads it when it builds its
        // request.
        serverStatusAddress = "https://game-services.example/CB/status.txt";
        LoadThings();
    }

    string serverStatusAddress = "";

    public string serverStatus;

    //load things online
    void LoadThings()
    {
        // The three fetches run side by side and may finish in any order. Each one writes only its
        // own field.
        StartCoroutine(LoadServerStatus());
        StartCoroutine(LoadBannedIds());
        StartCoroutine(LoadOnline());
    }

    /// <summary>
    /// If the fetch fails, serverStatus keeps whatever it held before.
    /// </summary>
    IEnumerator LoadServerStatus()
    {
        // Same fixed header set as every other fetch in this class, including a fixed User-Agent.
        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers["Accept"] = "*/*";
        headers["Accept-Encoding"] = "gzip, deflate";
        headers["User-Agent"] = "runscope/0.1";

        // Yielding the WWW object suspends the coroutine until the download ends or fails.
        WWW www = new WWW(serverStatusAddress, null, headers);
        yield return www;

        if (www.error != null)
        {
            Debug.Log("Error .. " + www.error);
        }
        else
        {
            serverStatus = www.text;
        }
    }

    /// <summary>
    /// Maps each group of GUIDs to one response text. Keys are List instances, so a lookup with a
    /// newly built list will not match; the entries have to be walked instead.
    /// </summary>
    public System.Collections.Generic.Dictionary<List<string>, string> bugreportResponses = new System.Collections.Generic.Dictionary<List<string>, string>
{
};

    public List<string> bannedSteamIds = new List<string>
    {
    };

    IEnumerator LoadBannedIds()
    {
        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers["Accept"] = "*/*";
        headers["Accept-Encoding"] = "gzip, deflate";
        headers["User-Agent"] = "runscope/0.1";

        WWW www = new WWW("https://game-services.example/CB/bl.txt", null, headers);
        yield return www;

        if (www.error != null)
        {
            Debug.Log("Error .. " + www.error);
        }
        else
        {
            // The list is replaced only after a successful fetch, so a failed fetch keeps the last
            // known IDs. Entries are split on commas without trimming, so each must match the
            // Steam ID string exactly. For example, "1,2" gives two entries, "1" and "2".
            bannedSteamIds.Clear();
            foreach (string s in www.text.Split(','))
            {
                bannedSteamIds.Add(s);
            }
        }
    }

    IEnumerator LoadOnline()
    {
        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers["Accept"] = "*/*";
        headers["Accept-Encoding"] = "gzip, deflate";
        headers["User-Agent"] = "runscope/0.1";

        WWW www = new WWW("https://game-services.example/CB/online.txt", null, headers);
        yield return www;

        // Only the exact body "1" enables online. A trailing newline or space counts as off, and
        // so does any fetch error.
        if (www.error != null)
        {
            Debug.Log("Error .. " + www.error);
            // A failed fetch turns online off, so an unreachable server blocks connecting instead
            // of allowing it.
            onlineEnabled = false;
        }
        else
        {
            //if server says 1 here, its enabled

            if (www.text == "1")
            {
                onlineEnabled = true;
            }
            else
            {
                onlineEnabled = false;
            }
        }
    }

    public int updateNotificationCooldown = 0;

    /// <summary>
    /// Runs every 900s from Start. Demo builds never check.
    /// </summary>
    public void UpdateCheck()
    {
        if (!GameHandler.demo)
        {
            StartCoroutine(UpdateCheckCoroutine());
        }
    }

    public IEnumerator UpdateCheckCoroutine()
    {
        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers["Accept"] = "*/*";
        headers["Accept-Encoding"] = "gzip, deflate";
        headers["User-Agent"] = "runscope/0.1";

        WWW www = new WWW("https://game-services.example/CB/ver.txt", null, headers);
        yield return www;

        if (www.error != null)
        {
            Debug.Log("Error .. " + www.error);
        }
        else
        {
            // Any difference from the local version string, newer or older, posts the notice. The
            // body is compared without trimming.
            if (www.text != GameHandler.GameVersion)
            {
                //game is not updated
                UI_Chatbox.instance.AddChatMessage("<color=red>A game update is available! Please restart Steam to update the game and get all the latest features and bugfixes.</color>", UI_Chatbox.MessageType.forceShow);
            }
        }
    }

    /// <summary>
    /// Records the GUID of a submitted report so its answer can be fetched later. Whitespace is
    /// trimmed, null or blank GUIDs and ones already pending are ignored, and the list is written
    /// back at once. The '|' separator must not occur inside a GUID, because reading splits on it.
    /// </summary>
    public void RegisterBugReportGuid(string guid)
    {
        guid = CleanBugReportGuid(guid);
        if (guid == "")
        {
            return;
        }

        List<string> pendingGuids = GetPendingBugReportGuids();
        if (pendingGuids.Contains(guid))
        {
            return;
        }

        pendingGuids.Add(guid);
        SavePendingBugReportGuids(pendingGuids);
    }

    /// <summary>
    /// Starts one request for each pending GUID that has none in flight. Nothing starts while the
    /// player is missing or in combat, so answers wait for a quiet moment.
    /// </summary>
    private void CheckBugReportResponses()
    {
        if (!CanShowBugReportResponse())
        {
            return;
        }

        List<string> pendingGuids = GetPendingBugReportGuids();
        foreach (string guid in pendingGuids)
        {
            if (bugReportGuidsBeingChecked.Contains(guid))
            {
                continue;
            }

            StartCoroutine(CheckBugReportResponseCoroutine(guid));
        }
    }

    private IEnumerator CheckBugReportResponseCoroutine(string guid)
    {
        // The GUID is marked as in flight before the request and cleared when it ends, whether it
        // succeeded or not, so the next minute's poll can try again.
        bugReportGuidsBeingChecked.Add(guid);
        UnityEngine.Networking.UnityWebRequest request = UnityEngine.Networking.UnityWebRequest.Get(BugReportResponseUrl + "?guid=" + UnityEngine.Networking.UnityWebRequest.EscapeURL(guid));
        yield return request.SendWebRequest();
        bugReportGuidsBeingChecked.Remove(guid);

        if (request.isNetworkError || request.isHttpError)
        {
            Debug.Log("Bug report response check failed: " + request.error);
            yield break;
        }

        // An empty trimmed body means there is no answer yet. The GUID stays pending and is asked
        // about again at the next poll.
        string responseText = request.downloadHandler.text.Trim();
        if (responseText == "")
        {
            yield break;
        }

        // Combat may have started during the request. In that case the answer is dropped and the
        // GUID kept, so the same answer is fetched again later.
        if (!CanShowBugReportResponse())
        {
            yield break;
        }

        // Removed from storage before the popup shows, so an answer that has been shown is not
        // fetched again.
        ForgetBugReportGuid(guid);
        UI_BugReportResponsePopup.Show(responseText);
    }

    private bool CanShowBugReportResponse()
    {
        return Player.instance != null && !Player.instance.IsInCombat();
    }

    /// <summary>
    /// Rebuilds the list from PlayerPrefs, trimming entries and dropping blanks and repeats. A
    /// stored "a| b|a" gives [a, b]. An unset key gives an empty list, because its single empty
    /// piece is dropped.
    /// </summary>
    private List<string> GetPendingBugReportGuids()
    {
        List<string> pendingGuids = new List<string>();
        string[] savedGuids = PlayerPrefs.GetString(PendingBugReportGuidsPrefsKey, "").Split('|');
        foreach (string savedGuid in savedGuids)
        {
            string guid = CleanBugReportGuid(savedGuid);
            if (guid != "" && !pendingGuids.Contains(guid))
            {
                pendingGuids.Add(guid);
            }
        }

        return pendingGuids;
    }

    private void ForgetBugReportGuid(string guid)
    {
        List<string> pendingGuids = GetPendingBugReportGuids();
        // Removes every copy of the GUID, although GetPendingBugReportGuids already keeps each one
        // only once.
        pendingGuids.RemoveAll(delegate(string pendingGuid)
        {
            return pendingGuid == guid;
        });
        SavePendingBugReportGuids(pendingGuids);
    }

    private void SavePendingBugReportGuids(List<string> pendingGuids)
    {
        PlayerPrefs.SetString(PendingBugReportGuidsPrefsKey, string.Join("|", pendingGuids.ToArray()));
        // Save writes the prefs to disk straight away, so pending GUIDs are kept even if the game
        // does not quit normally.
        PlayerPrefs.Save();
    }

    private string CleanBugReportGuid(string guid)
    {
        if (string.IsNullOrEmpty(guid))
        {
            return "";
        }
        return guid.Trim();
    }

    /// <summary>
    /// Runs only when the local player exists. It clears the response table, resets
    /// updateNotificationCooldown to 0, and fetches both the version file and the response table
    /// again.
    /// </summary>
    public void LoadBugreportResponses()
    {
        if (Player.instance != null)
        {
            bugreportResponses.Clear();
            updateNotificationCooldown = 0;

            StartCoroutine(UpdateCheckCoroutine());
            StartCoroutine(LoadBugreportResponsesCoroutine());
        }
    }

    IEnumerator LoadBugreportResponsesCoroutine()
    {
        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers["Accept"] = "*/*";
        headers["Accept-Encoding"] = "gzip, deflate";
        headers["User-Agent"] = "runscope/0.1";

        WWW www = new WWW("https://game-services.example/CB/bugreportresponses.txt", null, headers);
        yield return www;

        if (www.error != null)
        {
            Debug.Log("Error .. " + www.error);
        }
        else
        {
            // Each line of the form "guid1,guid2=response" adds one entry, and lines without '='
            // are skipped. Only the text between the first and second '=' becomes the response,
            // and nothing is trimmed.
            string[] vars = www.text.Split('\n');

            foreach (string s in vars)
            {
                if (s.Contains("="))
                {
                    string[] v1 = s.Split('=');
                    List<string> guids = v1[0].Split(',').ToList();
                    string response = v1[1];
                    // Add cannot hit a repeated key here, because each key is a new List. Without
                    // the Clear in LoadBugreportResponses, refetching would add the same entries
                    // again.
                    bugreportResponses.Add(guids, response);

                    Debug.Log("loaded:");
                    foreach (string s2 in guids)
                    {
                        Debug.Log(s2);
                    }
                    Debug.Log(response);
                }
            }
        }
    }

    /// <summary>
    /// Runs every second. Going online needs all of these: enableOnline above 0, Steam initialized
    /// or disableSteamCheck set, the local Steam ID absent from the ban list, onlineEnabled from
    /// the server, and either a passing area check or enableOnline above 1. If any of these fails,
    /// or character creation is open, a connected client disconnects. Otherwise each tick moves the
    /// client one step (connect, wait, join the lobby, pick a room), so a full join takes several
    /// ticks.
    /// </summary>
    private void ConnectionCheck()
    {
        bool isBanned = false;
        // The ban list is consulted only when Steam is initialized, because the ID comes from
        // SteamUser.
        if (SteamManager.Initialized)
        {
            if (bannedSteamIds.Contains(SteamUser.GetSteamID().ToString()))
            {
                isBanned = true;
            }
        }

        bool onlinePossible = false;

        if (OnlineAreasChecker.instance.Check())
        {
            onlinePossible = true;
        }

        if (OnlineOptions.instance.options.enableOnline > 0)
        {
            if (SteamManager.Initialized || disableSteamCheck)
            {
                if (!isBanned)
                {

                    if (onlineEnabled)
                    {
                        bool onlineAllowed = false;
                        if (onlinePossible)
                        {
                            onlineAllowed = true;
                        }
                        // An enableOnline value of 2 or more goes online even where the area check
                        // fails.
                        if (OnlineOptions.instance.options.enableOnline > 1)
                        {
                            onlineAllowed = true;
                        }

                        if (onlineAllowed)
                        {
                            if (!UI_CharacterCreation.instance.active)
                            {
                                // Only one Photon step is taken per tick. Each branch waits for
                                // the state that the previous step leads to.
                                if (!PhotonNetwork.IsConnected)
                                {
                                    //connect to main server

                                    PhotonNetwork.ConnectUsingSettings();

                                    AddLog("Start connection");
                                }
                                else if (!PhotonNetwork.IsConnectedAndReady)
                                {
                                    AddLog("Connecting...");
                                }
                                else if (PhotonNetwork.InRoom)
                                {
                                    //everything is fine
                                }
                                else if (!PhotonNetwork.InLobby)
                                {
                                    // The room list is cleared before joining the lobby, so rooms
                                    // from an earlier lobby visit are not kept.
                                    rooms.Clear();
                                    PhotonNetwork.JoinLobby();
                                    AddLog("Joining lobby...");
                                }
                                else
                                {
                                    RoomInfo r;
                                    bool roomInPlace = false;

                                    //first try the selected servername
                                    r = GetRoom(selectedShardName);
                                    if (r != null)
                                    {
                                        if (!RoomIsFull(r))
                                        {
                                            PhotonNetwork.JoinRoom(r.Name);
                                            roomInPlace = true;
                                        }
                                    }
                                    else
                                    {
                                        //create selected shard
                                        PhotonNetwork.CreateRoom(selectedShardName, new RoomOptions { MaxPlayers = 15, IsVisible = true }, null);
                                        // Rooms made here hold up to 15 players and are visible in
                                        // the lobby, so other clients' GetRoom can find them.
                                        roomInPlace = true;
                                    }

                                    if (!roomInPlace)
                                    {
                                        //if that didnt work, start trying the default rooms?

                                        for(int i = 1; i <= 40; i++)
                                        {
                                            string s = i.ToString();
                                            
                                            r = GetRoom(s);
                                            if (r != null)
                                            {
                                                Debug.Log("Found default shard " + s);
                                                if (!RoomIsFull(r))
                                                {
                                                    PhotonNetwork.JoinRoom(r.Name);
                                                    roomInPlace = true;
                                                    break;
                                                } else
                                                {
                                                    Debug.Log("default shard " + s + " is full");
                                                }
                                            } else
                                            {
                                                Debug.Log("creating default shard " + s);
                                                //create it
                                                PhotonNetwork.CreateRoom(s, new RoomOptions { MaxPlayers = 15, IsVisible = true }, null);
                                                roomInPlace = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                            } else
                            {
                                // While character creation is open the client stays off the
                                // network. The first tick after it closes starts a new connection.
                                if (PhotonNetwork.IsConnected)
                                {
                                    PhotonNetwork.Disconnect();
                                }
                            }
                        }
                        else
                        {
                            //online not possible
                            if (PhotonNetwork.IsConnected)
                            {
                                PhotonNetwork.Disconnect();
                            }
                        }
                    }
                    else
                    {
                        //disconnect if connected
                        if (PhotonNetwork.IsConnected)
                        {
                            PhotonNetwork.Disconnect();
                        }
                    }
                }
                else
                {
                    //disconnect if connected
                    if (PhotonNetwork.IsConnected)
                    {
                        PhotonNetwork.Disconnect();
                    }
                }
            }
            else
            {
                //disconnect if connected
                if (PhotonNetwork.IsConnected)
                {
                    PhotonNetwork.Disconnect();
                }
            }
        }
        else
        {
            //disconnect if connected
            if (PhotonNetwork.IsConnected)
            {
                PhotonNetwork.Disconnect();
            }
        }
    }

    /// <summary>
    /// Server-side switch set by LoadOnline. ConnectionCheck disconnects while it is false.
    /// </summary>
    public bool onlineEnabled;

    /// <summary>
    /// A room counts as full once PlayerCount reaches MaxPlayers. With the limit of 15 used here,
    /// 15 of 15 is full and 14 of 15 is not.
    /// </summary>
    bool RoomIsFull(RoomInfo r)
    {
        if (r.PlayerCount < r.MaxPlayers)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Linear search of the lobby list by exact name. Returns null when the lobby has not listed
    /// that name.
    /// </summary>
    RoomInfo GetRoom(string s)
    {
        foreach(RoomInfo r in rooms)
        {
            if (r.Name == s)
            {
                return r;
            }
        }
        return null;
    }

    //rooms status
    public List<RoomInfo> rooms = new List<RoomInfo>();

    /// <summary>
    /// An update lists only the rooms that changed: each replaces the room of its name, and a room
    /// marked removed leaves the list.
    /// </summary>
    public override void OnRoomListUpdate(List<RoomInfo> roomList)
    {
        base.OnRoomListUpdate(roomList);

        foreach (RoomInfo room in roomList)
        {
            // For a new name GetRoom returns null, and removing null finds nothing, so new rooms
            // are simply added.
            rooms.Remove(GetRoom(room.Name));
            if (!room.RemovedFromList) { rooms.Add(room); }
        }
    }

    private void Update()
    {
        
    }

    //logging
    public string log = "";

    /// <summary>
    /// The newest entry goes first, so the debug label shows the latest steps at the top.
    /// </summary>
    public void AddLog(string s)
    {
        log = s + "\n" + log;
    }

    /// <summary>
    /// Lets ConnectionCheck go online without an initialized Steam client. The ban check is then
    /// skipped, because it needs the Steam ID.
    /// </summary>
    public bool disableSteamCheck;
    private void OnGUI()
    {
        // Debug overlay, drawn only when debug mode is on and the main canvas is active. The
        // player count is added only inside a room, because CurrentRoom is null elsewhere.
        if (CBDebug.instance.debug && LUI.CBUI.instance.canvas.gameObject.activeInHierarchy)
        {
            GUI.Label(new Rect(600, 0, 300, 500), log);
            if (PhotonNetwork.CurrentRoom == null)
            {
                GUI.Label(new Rect(900, 0, 300, 500), "Photonstate: " + PhotonNetwork.NetworkClientState.ToString() + "\nMaster: " + PhotonNetwork.IsMasterClient.ToString() + "\n" + PhotonNetwork.CloudRegion + "\n");
            }
            else
            {
                GUI.Label(new Rect(900, 0, 300, 500), "Photonstate: " + PhotonNetwork.NetworkClientState.ToString() + "\nMaster: " + PhotonNetwork.IsMasterClient.ToString() + "\n" + PhotonNetwork.CloudRegion + "\nPlayercount: " + PhotonNetwork.CurrentRoom.PlayerCount.ToString() + "/" + PhotonNetwork.CurrentRoom.MaxPlayers.ToString());
            }
            
        }
    }

    public override void OnConnectedToMaster()
    {
    }

    public override void OnJoinedRoom()
    {
        // RPCSender sets up the new room before the greeting and the player log lines are sent.
        AddLog("Joined room");

        RPCSender.instance.JoinRoomInitialSetup();


        RPCSender.instance.SendDebug("Hello, joined!");

        foreach (Photon.Realtime.Player p in PhotonNetwork.PlayerList)
        {
            AddLog("Player found: " + p.ActorNumber.ToString());
        }
        AddLog("Master? " + PhotonNetwork.IsMasterClient.ToString());
    }
}
