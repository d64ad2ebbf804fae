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
        // connect string. Posts it to every registered Callback<GameRichPresenceJoinRequested_t> handler.
        public static void PostJoinRequest(string connect)
        {
            Callback<GameRichPresenceJoinRequested_t>.Post(new GameRichPresenceJoinRequested_t { m_rgchConnect = connect });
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

    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);

        static readonly List<DispatchDelegate> handlers = new List<DispatchDelegate>();

        public static Callback<T> Create(DispatchDelegate func)
        {
            handlers.Add(func);
            return new Callback<T>();
        }

        internal static void Post(T param)
        {
            foreach (DispatchDelegate handler in handlers.ToArray())
                if (!(handler.Target is UnityEngine.Object owner) || owner)
                {
                    // Steam runs callbacks from the game's frame, where Unity logs what they throw.
                    try { handler(param); }
                    catch (Exception ex) { UnityEngine.Debug.LogException(ex); }
                }
        }
    }
}
