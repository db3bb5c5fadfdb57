// Stand-in for Play Games sign-in (GooglePlayGames) and Unity's Social API: a local player signs in at
// once, leaderboards are kept in memory and printed. Nothing goes to the network.
using System;
using System.Collections.Generic;
using System.Linq;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static void Activate() => UnityEngine.Social.active = true;
    }
}

namespace GooglePlayGames.BasicApi
{
    // GameManager imports this namespace; an empty one does not reach another assembly.
    public enum SignInStatus { Success }
}

namespace UnityEngine
{
    public class LocalUser
    {
        public bool authenticated { get; private set; }

        // Only once Play Games is the social platform can the player sign in.
        public void Authenticate(Action<bool> callback)
        {
            authenticated = Social.active;
            callback(authenticated);
        }
    }

    public static class Social
    {
        internal static bool active;
        static Dictionary<string, long> boards = new Dictionary<string, long>();
        public static LocalUser localUser { get; } = new LocalUser();

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (localUser.authenticated && (!boards.TryGetValue(board, out var best) || score > best)) boards[board] = score;
            callback(localUser.authenticated);
        }

        public static void ShowLeaderboardUI()
        {
            Console.WriteLine("Leaderboards: " + string.Join(", ", boards.Select(b => b.Key + " " + b.Value)));
        }
    }
}
