// Stand-in of Netcode for GameObjects (Unity.Netcode) in host mode inside one process, and of the one
// Unity.Collections type it sends. An Rpc method is simply called: the host is both server and client.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Unity.Netcode
{
    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager Singleton { get; private set; }
        public NetworkConfig NetworkConfig = new NetworkConfig();
        public NetworkSpawnManager SpawnManager { get; } = new NetworkSpawnManager();
        public bool IsHost { get; private set; }
        public bool IsConnectedClient { get; private set; }
        public ulong LocalClientId => 0;
        public const ulong ServerClientId = 0;

        void Awake() => Singleton = this;

        // Spawns the player prefab as the local player, client 0.
        public bool StartHost()
        {
            IsHost = IsConnectedClient = true;
            GameObject player = (GameObject)Instantiate(NetworkConfig.PlayerPrefab);
            player.GetComponent<NetworkObject>().SpawnAsPlayerObject(LocalClientId);
            return true;
        }
    }

    public class NetworkConfig { public GameObject PlayerPrefab; }

    public class NetworkSpawnManager
    {
        public readonly Dictionary<ulong, NetworkObject> SpawnedObjects = new Dictionary<ulong, NetworkObject>();
        internal ulong lastId;

        public NetworkObject GetPlayerNetworkObject(ulong clientId) =>
            SpawnedObjects.Values.FirstOrDefault(o => o.IsPlayerObject && o.OwnerClientId == clientId);
    }

    public class NetworkObject : MonoBehaviour
    {
        public ulong NetworkObjectId { get; private set; }
        public ulong OwnerClientId { get; private set; }
        public bool IsSpawned { get; private set; }
        public bool IsPlayerObject { get; private set; }
        public bool IsLocalPlayer => IsPlayerObject && OwnerClientId == NetworkManager.Singleton.LocalClientId;

        /// <summary>
        /// Nothing is checked here, unlike Netcode, which refuses a Spawn from a client or of an
        /// object already spawned.
        /// </summary>
        public void Spawn()
        {
            NetworkSpawnManager spawns = NetworkManager.Singleton.SpawnManager;
            NetworkObjectId = ++spawns.lastId;
            spawns.SpawnedObjects[NetworkObjectId] = this;
            IsSpawned = true;
        }

        public void SpawnAsPlayerObject(ulong clientId)
        {
            OwnerClientId = clientId;
            IsPlayerObject = true;
            Spawn();
        }

        public void Despawn(bool destroy = true)
        {
            NetworkManager.Singleton.SpawnManager.SpawnedObjects.Remove(NetworkObjectId);
            IsSpawned = false;
            if (destroy) Destroy(gameObject);
        }
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public NetworkObject NetworkObject => GetComponent<NetworkObject>();
        public ulong NetworkObjectId => NetworkObject.NetworkObjectId;
        public ulong OwnerClientId => NetworkObject.OwnerClientId;
        public bool IsHost => NetworkManager.Singleton != null && NetworkManager.Singleton.IsHost;
        public bool IsLocalPlayer => NetworkObject.IsLocalPlayer;
    }

    public class NetworkVariable<T>
    {
        /// <summary>
        /// Here any caller can set Value, with no write check and nothing sent; in Netcode only the
        /// server writes it by default and clients receive the change.
        /// </summary>
        public T Value { get; set; }
        public NetworkVariable(T value = default) { Value = value; }
    }

    public class ServerRpcAttribute : Attribute { public bool RequireOwnership = true; }
    public class ClientRpcAttribute : Attribute { }
    // The sender is the host's own client: a ServerRpc called in this process comes from the server.
    public struct ServerRpcParams { public ServerRpcReceiveParams Receive; }
    public struct ServerRpcReceiveParams { public ulong SenderClientId; }
    public struct ClientRpcParams { public ClientRpcSendParams Send; }
    public struct ClientRpcSendParams { public IReadOnlyList<ulong> TargetClientIds; }
}

namespace Unity.Collections
{
    public struct FixedString64Bytes
    {
        readonly string text;
        public FixedString64Bytes(string source) { text = source; }
        public override string ToString() => text ?? "";
    }
}
