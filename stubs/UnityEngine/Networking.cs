// Stand-in for Unity's old networking (UNet), in one process: host mode (a server plus its local client)
// works fully; a client started toward another address cannot reach a game here and times out after a second.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine.Networking
{
    [AttributeUsage(AttributeTargets.Field)] public class SyncVarAttribute : Attribute { public string hook; }
    [AttributeUsage(AttributeTargets.Method)] public class CommandAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ClientRpcAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ServerAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method)] public class ClientAttribute : Attribute { }

    public struct NetworkInstanceId
    {
        public uint Value;
        public NetworkInstanceId(uint value) { Value = value; }
    }

    public class MsgType { public const short Highest = 47; }

    public class MessageBase { }

    public class NetworkMessage
    {
        public NetworkConnection conn;
        internal MessageBase message;
        public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new() { return (TMsg)message; }
    }

    public delegate void NetworkMessageDelegate(NetworkMessage netMsg);

    public class PlayerController { public GameObject gameObject; }

    /// <summary>One end of a connection; Send hands the message to the handler registered on the other end.</summary>
    public class NetworkConnection
    {
        public List<PlayerController> playerControllers = new List<PlayerController>();
        internal Dictionary<short, NetworkMessageDelegate> remoteHandlers = new Dictionary<short, NetworkMessageDelegate>();
        internal NetworkConnection remote;

        public virtual bool Send(short msgType, MessageBase msg)
        {
            if (remote == null || !remoteHandlers.TryGetValue(msgType, out var handler)) return false;
            handler(new NetworkMessage { conn = remote, message = msg });
            return true;
        }
    }

    public class NetworkClient
    {
        internal Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
        public NetworkConnection connection;
        public void RegisterHandler(short msgType, NetworkMessageDelegate handler) { handlers[msgType] = handler; }
        public bool Send(short msgType, MessageBase msg) { return connection != null && connection.Send(msgType, msg); }
    }

    public static class ClientScene
    {
        public static GameObject FindLocalObject(NetworkInstanceId netId) { return NetworkServer.FindLocalObject(netId); }
    }

    public static class NetworkServer
    {
        public static bool active, dontListen;
        public static List<NetworkConnection> connections = new List<NetworkConnection>();
        internal static Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
        internal static Dictionary<uint, GameObject> spawned = new Dictionary<uint, GameObject>();
        static Dictionary<(NetworkBehaviour, FieldInfo), object> syncVars = new Dictionary<(NetworkBehaviour, FieldInfo), object>();
        static uint nextId;

        public static void RegisterHandler(short msgType, NetworkMessageDelegate handler) { handlers[msgType] = handler; }
        public static void SendToAll(short msgType, MessageBase msg)
        {
            foreach (var conn in connections.ToList()) conn.Send(msgType, msg);
        }
        public static void SendToClientOfPlayer(GameObject player, short msgType, MessageBase msg)
        {
            connections.FirstOrDefault(c => c.playerControllers.Any(p => p.gameObject == player))?.Send(msgType, msg);
        }
        public static GameObject FindLocalObject(NetworkInstanceId netId)
        {
            return spawned.TryGetValue(netId.Value, out var go) && go ? go : null;
        }

        public static void Spawn(GameObject obj) { Spawn(obj, null, false); }
        public static bool SpawnWithClientAuthority(GameObject obj, NetworkConnection conn)
        {
            Spawn(obj, conn, false);
            return true;
        }
        public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId = 0)
        {
            conn.playerControllers.Add(new PlayerController { gameObject = player });
            Spawn(player, conn, true);
            return true;
        }

        static void Spawn(GameObject obj, NetworkConnection owner, bool isPlayer)
        {
            var identity = obj.GetComponent<NetworkIdentity>() ?? obj.AddComponent<NetworkIdentity>();
            identity.netId = new NetworkInstanceId(++nextId);
            identity.isLocalPlayer = isPlayer;
            identity.hasAuthority = owner != null;
            identity.connectionToClient = owner;
            spawned[nextId] = obj;
            obj.SetActive(true);
            var behaviours = obj.GetComponents<NetworkBehaviour>();
            foreach (var nb in behaviours) Watch(nb);
            foreach (var nb in behaviours) Engine.Run(nb.OnStartServer);
            foreach (var nb in behaviours) Engine.Run(nb.OnStartClient);
            if (isPlayer) foreach (var nb in behaviours) Engine.Run(nb.OnStartLocalPlayer);
            if (owner != null) foreach (var nb in behaviours) Engine.Run(nb.OnStartAuthority);
        }

        public static void Destroy(GameObject obj)
        {
            foreach (var nb in obj.GetComponents<NetworkBehaviour>()) Engine.Run(nb.OnNetworkDestroy);
            var identity = obj.GetComponent<NetworkIdentity>();
            if (identity != null) spawned.Remove(identity.netId.Value);
            Object.Destroy(obj);
        }

        public static void DestroyPlayersForConnection(NetworkConnection conn)
        {
            foreach (var pc in conn.playerControllers) if (pc.gameObject) Destroy(pc.gameObject);
            conn.playerControllers.Clear();
        }

        static IEnumerable<FieldInfo> SyncFields(NetworkBehaviour nb)
        {
            return nb.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(f => f.IsDefined(typeof(SyncVarAttribute)));
        }
        static void Watch(NetworkBehaviour nb)
        {
            foreach (var f in SyncFields(nb)) syncVars[(nb, f)] = f.GetValue(nb);
        }

        /// <summary>Each frame: a SyncVar whose value changed calls its hook with the new value.</summary>
        internal static void Tick()
        {
            foreach (var key in syncVars.Keys.ToList())
            {
                if (!key.Item1) { syncVars.Remove(key); continue; }
                object value = key.Item2.GetValue(key.Item1);
                if (Equals(value, syncVars[key])) continue;
                syncVars[key] = value;
                string hook = key.Item2.GetCustomAttribute<SyncVarAttribute>().hook;
                if (!string.IsNullOrEmpty(hook)) Engine.Call(key.Item1, hook, value);
            }
        }

        /// <summary>Destroys the spawned objects at once (the client's view of them goes with the host).</summary>
        internal static void DestroySpawned()
        {
            foreach (var go in spawned.Values.ToList()) Engine.DestroyNow(go);
            spawned.Clear();
        }

        public static void Shutdown()
        {
            active = false;
            handlers.Clear();
            connections.Clear();
        }

        internal static void Reset()
        {
            Shutdown();
            dontListen = false;
            spawned.Clear();
            syncVars.Clear();
        }
    }

    public class NetworkIdentity : MonoBehaviour
    {
        public NetworkInstanceId netId;
        public bool isLocalPlayer, hasAuthority;
        public NetworkConnection connectionToClient;
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        NetworkIdentity identity { get { return GetComponent<NetworkIdentity>(); } }
        public bool isLocalPlayer { get { return identity != null && identity.isLocalPlayer; } }
        public bool hasAuthority { get { return identity != null && identity.hasAuthority; } }
        public NetworkInstanceId netId { get { return identity != null ? identity.netId : new NetworkInstanceId(0); } }
        public NetworkConnection connectionToClient { get { return identity?.connectionToClient; } }
        public virtual void OnStartServer() { }
        public virtual void OnStartClient() { }
        public virtual void OnStartLocalPlayer() { }
        public virtual void OnStartAuthority() { }
        public virtual void OnNetworkDestroy() { }
    }

    public class NetworkTransform : NetworkBehaviour { public float sendInterval = 0.1f; }

    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton;
        public string networkAddress = "localhost";
        public int networkPort = 7777;
        public string onlineScene = string.Empty, offlineScene = string.Empty;
        public GameObject playerPrefab;
        public NetworkClient client;
        NetworkConnection serverToClient;

        public bool isNetworkActive { get { return client != null || NetworkServer.active; } }

        void Awake()
        {
            singleton = this;
            DontDestroyOnLoad(gameObject);
        }

        public NetworkClient StartHost()
        {
            NetworkServer.active = true;
            OnStartServer();
            OnStartHost();
            client = new NetworkClient();
            var local = new NetworkConnection();
            serverToClient = new NetworkConnection { remote = local, remoteHandlers = client.handlers };
            local.remote = serverToClient;
            local.remoteHandlers = NetworkServer.handlers;
            client.connection = local;
            NetworkServer.connections.Add(serverToClient);
            OnStartClient(client);
            OnServerConnect(serverToClient);
            OnClientConnect(local);
            if (!string.IsNullOrEmpty(onlineScene)) ServerChangeScene(onlineScene);
            return client;
        }

        /// <summary>No game can be reached from here: the connection times out after a second.</summary>
        public NetworkClient StartClient()
        {
            var attempt = client = new NetworkClient();
            Debug.Log("Connecting to " + networkAddress + ":" + networkPort);
            OnStartClient(attempt);
            Engine.timers.Add((Time.time + 1f, () =>
            {
                if (client != attempt) return;
                Debug.Log("Failed to connect to " + networkAddress + ":" + networkPort);
                OnClientDisconnect(new NetworkConnection());
            }));
            return attempt;
        }

        public void StopHost()
        {
            StopServer();
            StopClient();
        }

        public void StopServer()
        {
            if (!NetworkServer.active) return;
            OnStopServer();
            NetworkServer.DestroySpawned();
            NetworkServer.Shutdown();
            serverToClient = null;
            if (client == null) LoadOffline();
        }

        public void StopClient()
        {
            if (client == null) return;
            OnStopClient();
            NetworkServer.DestroySpawned();
            client = null;
            LoadOffline();
        }

        void LoadOffline()
        {
            if (!string.IsNullOrEmpty(offlineScene)) SceneManager.LoadScene(offlineScene);
        }

        /// <summary>Loads the scene; on the next frame spawns its networked objects and lets the local client make its player.</summary>
        public virtual void ServerChangeScene(string newSceneName)
        {
            if (string.IsNullOrEmpty(newSceneName))
            {
                Debug.LogError("ServerChangeScene empty scene name");
                return;
            }
            SceneManager.LoadScene(newSceneName);
            Engine.nextFrame.Add(() =>
            {
                foreach (var identity in Object.FindObjectsOfType<NetworkIdentity>()) NetworkServer.Spawn(identity.gameObject);
                OnServerSceneChanged(newSceneName);
                if (client != null && serverToClient != null) OnClientSceneChanged(client.connection);
            });
        }

        public virtual void OnStartServer() { }
        public virtual void OnStartHost() { }
        public virtual void OnStopServer() { }
        public virtual void OnServerConnect(NetworkConnection conn) { }
        public virtual void OnServerDisconnect(NetworkConnection conn) { NetworkServer.DestroyPlayersForConnection(conn); }
        public virtual void OnServerSceneChanged(string sceneName) { }
        public virtual void OnStartClient(NetworkClient client) { }
        public virtual void OnStopClient() { }
        public virtual void OnClientConnect(NetworkConnection conn) { }
        public virtual void OnClientDisconnect(NetworkConnection conn) { StopClient(); }

        /// <summary>Makes the connection's player from playerPrefab at the start position (the origin).</summary>
        public virtual void OnClientSceneChanged(NetworkConnection conn)
        {
            serverToClient.playerControllers.RemoveAll(p => !p.gameObject);
            if (playerPrefab == null || serverToClient.playerControllers.Count > 0) return;
            NetworkServer.AddPlayerForConnection(serverToClient, Instantiate(playerPrefab, Vector3.zero, Quaternion.identity));
        }
    }
}

namespace UnityEngine.Networking.NetworkSystem
{
    public class StringMessage : MessageBase
    {
        public string value;
        public StringMessage() { }
        public StringMessage(string v) { value = v; }
    }
}
