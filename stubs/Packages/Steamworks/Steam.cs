// Plain stand-in for the Steam client and its Steamworks API, a sign-in service that is not
// rebuilt here. It records the achievements that were set. It counts as signed in unless the
// STEAM_OFFLINE environment variable is set; a test may set Initialized.
using System.Collections.Generic;

public class SteamManager
{
    public static bool Initialized { get; set; } = System.Environment.GetEnvironmentVariable("STEAM_OFFLINE") == null;
}

namespace Steamworks
{
    public static class SteamUserStats
    {
        /// <summary>Every achievement set, in order.</summary>
        public static readonly List<string> achievements = new List<string>();

        public static bool SetAchievement(string name)
        {
            achievements.Add(name);
            return true;
        }

        public static bool StoreStats()
        {
            return true;
        }
    }
}
