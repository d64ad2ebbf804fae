// Stand-in for Steamworks.NET and its SteamManager script: a "Steam client" that is running while a SteamManager is alive.
using System;
using System.Collections.Generic;

public class SteamManager : UnityEngine.MonoBehaviour
{
    static SteamManager instance;

    // True while a SteamManager is alive in the scene.
    public static bool Initialized => instance != null;

    // Called by name by the engine stand-in, as Unity does.
    void Awake() { instance = this; }
    void OnDestroy() { if (instance == this) instance = null; }
}

namespace Steamworks
{
    public static class SteamFriends
    {
        static readonly Dictionary<string, string> richPresence = new Dictionary<string, string>();

        public static string GetPersonaName() => Environment.UserName;

        public static void SetRichPresence(string pchKey, string pchValue)
        {
            richPresence[pchKey] = pchValue;
            UnityEngine.Debug.Log("[Steam] rich presence " + pchKey + " = " + pchValue);
        }

        public static void ClearRichPresence()
        {
            richPresence.Clear();
            UnityEngine.Debug.Log("[Steam] rich presence cleared");
        }

        // Host-side only (not in the real API): what the Steam overlay's "Join game" does on a friend's
        // connect string. Posts it to every registered CallResult<GameRichPresenceJoinRequested_t> handler.
        public static void PostJoinRequest(string connect)
        {
            CallResult<GameRichPresenceJoinRequested_t>.Post(new GameRichPresenceJoinRequested_t { m_rgchConnect = connect });
        }
    }

    public static class SteamUserStats
    {
        public static bool RequestCurrentStats() => true;
    }

    public struct GameRichPresenceJoinRequested_t
    {
        public string m_rgchConnect;
    }

    public sealed class CallResult<T>
    {
        public delegate void APIDispatchDelegate(T param, bool bIOFailure);

        static readonly List<APIDispatchDelegate> handlers = new List<APIDispatchDelegate>();

        public CallResult(APIDispatchDelegate func)
        {
            if (func != null) handlers.Add(func);
        }

        internal static void Post(T param)
        {
            foreach (APIDispatchDelegate handler in handlers.ToArray())
                if (!(handler.Target is UnityEngine.Object owner) || owner)
                {
                    // Steam runs callbacks from the game's frame, where Unity logs what they throw.
                    try { handler(param, false); }
                    catch (Exception ex) { UnityEngine.Debug.LogException(ex); }
                }
        }
    }
}
