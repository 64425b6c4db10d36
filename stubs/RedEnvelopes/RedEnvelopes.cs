// Stand-in for the red-envelope module (its own server and page): envelopes are handed out from in-memory state, no network.
using System;
using System.Collections.Generic;

namespace RedEnvelopes
{
    public enum NetCode
    {
        SUCCESS = 0,
        PARAM_ERROR = 1,
    }

    public static class RedEnvelopesManager
    {
        private static readonly Dictionary<int, List<string>> s_cdksByUser = new Dictionary<int, List<string>>();

        // The envelope that Show displays: its redeem code (CDK).
        internal static string Current { get; private set; }

        // Hands the user a new envelope with its own CDK; the callback runs at once with SUCCESS,
        // or PARAM_ERROR (and no envelope) for a user id below 1 or an empty game key.
        public static void Load(int userId, string channelId, string gameKey, Action<NetCode, string> callback)
        {
            if (userId < 1 || string.IsNullOrEmpty(gameKey))
            {
                if (callback != null) callback(NetCode.PARAM_ERROR, "bad parameters");
                return;
            }
            if (!s_cdksByUser.TryGetValue(userId, out List<string> cdks)) s_cdksByUser[userId] = cdks = new List<string>();
            Current = gameKey.ToUpperInvariant() + "-" + userId + "-" + (cdks.Count + 1);
            cdks.Add(Current);
            Console.WriteLine("[RedEnvelopes stand-in] Load user " + userId + " channel " + channelId + ": " + Current);
            if (callback != null) callback(NetCode.SUCCESS, "");
        }

        public static void Show() { Console.WriteLine("[RedEnvelopes stand-in] page shows envelope " + Current); }

        public static void ShowTips(string tips) { Console.WriteLine("[RedEnvelopes stand-in] tips: " + tips); }
    }

    public static class RedEnvelopesPage
    {
        public static event Action<string> OnSave;

        // The page's save button: hands the shown envelope's CDK to OnSave.
        public static void Save()
        {
            if (RedEnvelopesManager.Current != null && OnSave != null) OnSave(RedEnvelopesManager.Current);
        }
    }
}
