// Stand-in for Steamworks.NET (store and sign-in): Steam is never initialised here, so the game's Steam
// check stays in force. Only a test's own call (SteamManager.SetInitializedForTest) may switch it on.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Game.Tests")]

public static class SteamManager
{
    public static bool Initialized { get; private set; }
    internal static void SetInitializedForTest(bool value) { Initialized = value; }
}

namespace Steamworks
{
    public struct CSteamID
    {
        public ulong m_SteamID;
        public CSteamID(ulong id) { m_SteamID = id; }
        public override string ToString() { return m_SteamID.ToString(); }
    }

    public static class SteamUser
    {
        public static CSteamID GetSteamID() { return new CSteamID(SteamManager.Initialized ? 76561197960265729UL : 0UL); }
    }

    public static class SteamFriends
    {
        public static string GetPersonaName() { return SteamManager.Initialized ? "Player" : ""; }
    }

    public static class SteamUserStats
    {
        public static bool SetAchievement(string name) { return SteamManager.Initialized; }
        public static bool ClearAchievement(string name) { return SteamManager.Initialized; }
        public static bool ResetAllStats(bool achievementsToo) { return SteamManager.Initialized; }
        public static bool StoreStats() { return SteamManager.Initialized; }
    }
}
