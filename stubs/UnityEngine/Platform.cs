// Stand-in for Unity's platform bridges: AndroidJavaClass/AndroidJavaObject (these only run on Android; here every
// call answers the default value) and the legacy Network/MasterServer/NetworkView API (offline: this host can start a
// lone server and register it with an in-process master server, no peer is ever reached, RPCs run locally).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { this.className = className; }
        internal readonly string className;
        /// <summary>
        /// Each Call, CallStatic and GetStatic here returns default(T) and reaches no Java code,
        /// whereas Unity runs the named Java method on Android.
        /// </summary>
        public T Call<T>(string methodName, params object[] args) { return default(T); }
        public void Call(string methodName, params object[] args) { }
        public T CallStatic<T>(string methodName, params object[] args) { return default(T); }
        public void CallStatic(string methodName, params object[] args) { }
        public T GetStatic<T>(string fieldName) { return default(T); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public enum RPCMode { Server = 0, Others = 1, OthersBuffered = 5, All = 2, AllBuffered = 6 }
    public enum NetworkPeerType { Disconnected = 0, Server = 1, Client = 2, Connecting = 3 }
    public enum MasterServerEvent { RegistrationFailedGameName = 0, RegistrationFailedGameType = 1, RegistrationFailedNoServer = 2, RegistrationSucceeded = 3, HostListReceived = 4 }
    public enum NetworkConnectionError { NoError = 0, RSAPublicKeyMismatch = 21, CreateSocketOrThreadFailure = -2, IncorrectParameters = -3, ConnectionFailed = 15, AlreadyConnectedToAnotherServer = -1, TooManyConnectedPlayers = 18, NATPunchthroughFailed = 73 }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RPC : Attribute { }

    public struct NetworkPlayer
    {
        public string ipAddress { get; }
        public int port { get; }
    }

    public sealed class HostData
    {
        public string gameType { get; set; }
        public string gameName { get; set; }
    }

    public static class Network
    {
        public static NetworkPeerType peerType { get; private set; }
        public static bool isServer { get { return peerType == NetworkPeerType.Server; } }
        public static bool isClient { get { return peerType == NetworkPeerType.Client; } }
        /// <summary>
        /// Always an empty array here, since no client ever connects; Unity lists the connected
        /// players.
        /// </summary>
        public static NetworkPlayer[] connections { get { return new NetworkPlayer[0]; } }
        internal static int serverPort;

        /// <summary>
        /// Opens no socket: connections and useNat are ignored, and only the peer type and the port
        /// are kept.
        /// </summary>
        public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
        {
            if (peerType != NetworkPeerType.Disconnected) return NetworkConnectionError.AlreadyConnectedToAnotherServer;
            peerType = NetworkPeerType.Server;
            serverPort = listenPort;
            return NetworkConnectionError.NoError;
        }

        /// <summary>No peer can be reached from this host.</summary>
        public static NetworkConnectionError Connect(string IP, int remotePort, string password) { return NetworkConnectionError.ConnectionFailed; }
        public static NetworkConnectionError Connect(HostData hostData) { return NetworkConnectionError.ConnectionFailed; }

        public static Object Instantiate(Object prefab, Vector3 position, Quaternion rotation, int group) { return Object.Instantiate(prefab, position, rotation); }
    }

    public static class MasterServer
    {
        static readonly List<HostData> registered = new List<HostData>();
        static HostData[] polled = new HostData[0];

        public static void RegisterHost(string gameTypeName, string gameName, string comment)
        {
            if (!Network.isServer) { Debug.LogError("It's not possible to register a host until it is running."); return; }
            registered.RemoveAll(h => h.gameType == gameTypeName && h.gameName == gameName);
            registered.Add(new HostData { gameType = gameTypeName, gameName = gameName });
        }
        /// <summary>
        /// Fills the list at once from hosts registered in this process; Unity asks the master
        /// server and reports HostListReceived later.
        /// </summary>
        public static void RequestHostList(string gameTypeName) { polled = registered.FindAll(h => h.gameType == gameTypeName).ToArray(); }
        public static HostData[] PollHostList() { return polled; }
    }

    public sealed class NetworkView : Behaviour
    {
        /// <summary>Calls the [RPC] method of that name on this object's scripts (there are no remote peers to call).</summary>
        public void RPC(string name, RPCMode mode, params object[] args)
        {
            if (mode == RPCMode.Others || mode == RPCMode.OthersBuffered || (mode == RPCMode.Server && !Network.isServer)) return;
            foreach (MonoBehaviour mb in gameObject.GetComponents<MonoBehaviour>())
                for (Type t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.Name == name && m.GetCustomAttribute<RPC>() != null && m.GetParameters().Length == args.Length)
                            UnityHost.Guard(() => m.Invoke(mb, args));
        }
    }
}
