// Stand-in for Photon PUN 2 (Photon.Pun): a single local client with an in-process server.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    public static class PhotonNetwork
    {
        // The client.
        static ClientState _state;
        static Player _localPlayer;
        static Room _currentRoom;
        static int _lastViewId;
        static readonly List<GameObject> _instantiated = new List<GameObject>();
        static readonly List<MonoBehaviourPunCallbacks> _callbackTargets = new List<MonoBehaviourPunCallbacks>();

        // The server: its open rooms, oldest first.
        static readonly List<Room> _rooms = new List<Room>();

        // Work that the server answers on a later frame.
        static readonly List<(int frame, Action action)> _pending = new List<(int, Action)>();
        static PhotonRunner _runner;

        static PhotonNetwork()
        {
            Host.Resetting += Clear;
            Clear();
        }

        static void Clear()
        {
            _state = ClientState.PeerCreated;
            _localPlayer = new Player(isLocal: true);
            _currentRoom = null;
            _lastViewId = 0;
            _instantiated.Clear();
            _callbackTargets.Clear();
            _rooms.Clear();
            _pending.Clear();
            _runner = null;
            GameVersion = null;
        }

        public static string GameVersion { get; set; }

        public static string NickName
        {
            get => _localPlayer.NickName;
            set => _localPlayer.NickName = value ?? "";
        }

        public static Player LocalPlayer => _localPlayer;
        public static ClientState NetworkClientState => _state;
        public static bool IsConnected => _state != ClientState.PeerCreated && _state != ClientState.Disconnected;
        public static bool IsConnectedAndReady => _state == ClientState.ConnectedToMasterServer || _state == ClientState.Joined;
        public static bool InRoom => _state == ClientState.Joined;
        public static Room CurrentRoom => _currentRoom;

        public static bool ConnectUsingSettings()
        {
            if (IsConnected)
            {
                Debug.LogWarning($"ConnectUsingSettings() failed: the client is already connected ({_state}).");
                return false;
            }
            _state = ClientState.ConnectingToMasterServer;
            Later(ArriveAtMaster);
            return true;
        }

        /// <summary>
        /// Values change in the local table at once and no OnPlayerPropertiesUpdate is raised,
        /// while PUN, in a room, sends them to the server and raises that callback when the change
        /// comes back.
        /// </summary>
        public static bool SetPlayerCustomProperties(Hashtable customProperties)
        {
            if (customProperties == null)
                return false;
            foreach (var pair in customProperties)
            {
                if (pair.Value == null)
                    _localPlayer.CustomProperties.Remove(pair.Key);
                else
                    _localPlayer.CustomProperties[pair.Key] = pair.Value;
            }
            return true;
        }

        /// <summary>
        /// matchingType, sqlLobbyFilter and expectedUsers are ignored here, while PUN passes them
        /// to the server, which honours the matchmaking mode and the SQL lobby filter.
        /// </summary>
        public static bool JoinRandomOrCreateRoom(Hashtable expectedCustomRoomProperties = null, byte expectedMaxPlayers = 0,
            MatchmakingMode matchingType = MatchmakingMode.FillRoom, TypedLobby typedLobby = null, string sqlLobbyFilter = null,
            string roomName = null, RoomOptions roomOptions = null, string[] expectedUsers = null)
        {
            if (_state != ClientState.ConnectedToMasterServer)
            {
                Debug.LogError($"JoinRandomOrCreateRoom failed: the client must be on the master server, not {_state}.");
                return false;
            }
            _state = ClientState.Joining;
            string lobby = typedLobby?.Name ?? "";
            // Copied now, as the request would be sent now.
            var expected = expectedCustomRoomProperties == null ? null : Copy(expectedCustomRoomProperties);
            Later(() =>
            {
                // Every matching room would do; this server always fills the oldest one first.
                var room = _rooms.FirstOrDefault(r => r.LobbyName == lobby && r.IsOpen && !r.IsFull
                    && (expectedMaxPlayers == 0 || r.MaxPlayers == expectedMaxPlayers)
                    && r.LobbyPropertiesMatch(expected));
                // A room made here raises only OnJoinedRoom, while PUN first raises OnCreatedRoom
                // on the client that created the room.
                if (room == null)
                {
                    room = new Room(roomName ?? Guid.NewGuid().ToString(), roomOptions, lobby);
                    _rooms.Add(room);
                }
                room.Players.Add(_localPlayer);
                _localPlayer.ActorNumber = ++room.LastActorNumber;
                _currentRoom = room;
                _state = ClientState.Joined;
                Raise(t => t.OnJoinedRoom());
            });
            return true;
        }

        public static bool LeaveRoom()
        {
            if (!InRoom)
            {
                Debug.LogWarning($"LeaveRoom failed: the client is not in a room ({_state}).");
                return false;
            }
            _state = ClientState.Leaving;
            Later(() =>
            {
                var room = _currentRoom;
                room.Players.Remove(_localPlayer);
                if (room.Players.Count == 0)
                    _rooms.Remove(room);
                _currentRoom = null;
                _localPlayer.ActorNumber = -1;
                // What this client instantiated in the room goes with it.
                foreach (var go in _instantiated)
                    if (go != null)
                        UnityEngine.Object.Destroy(go);
                _instantiated.Clear();
                _state = ClientState.ConnectingToMasterServer;
                Raise(t => t.OnLeftRoom());
                Later(ArriveAtMaster);
            });
            return true;
        }

        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation)
        {
            if (!InRoom)
            {
                Debug.LogError($"Failed to Instantiate prefab: {prefabName}. The client should be in a room (state {_state}).");
                return null;
            }
            var go = Host.InstantiatePrefab(prefabName, position, rotation, made =>
            {
                var views = made.GetComponentsInChildren<PhotonView>(true);
                if (views.Length == 0)
                    Debug.LogError($"Prefab '{prefabName}' has no PhotonView; PhotonNetwork.Instantiate needs one.");
                foreach (var view in views)
                {
                    view.Owner = _localPlayer;
                    view.ViewID = _localPlayer.ActorNumber * 1000 + ++_lastViewId;
                }
            });
            _instantiated.Add(go);
            return go;
        }

        internal static void AddCallbackTarget(MonoBehaviourPunCallbacks target)
        {
            if (!_callbackTargets.Contains(target))
                _callbackTargets.Add(target);
        }

        internal static void RemoveCallbackTarget(MonoBehaviourPunCallbacks target) => _callbackTargets.Remove(target);

        static void ArriveAtMaster()
        {
            _state = ClientState.ConnectedToMasterServer;
            Raise(t => t.OnConnectedToMaster());
        }

        static void Raise(Action<MonoBehaviourPunCallbacks> callback)
        {
            foreach (var target in _callbackTargets.ToList())
            {
                // One callback may disable or destroy another target.
                if (target == null || !_callbackTargets.Contains(target))
                    continue;
                try
                {
                    callback(target);
                }
                catch (Exception e)
                {
                    Debug.LogError($"{e.GetType().Name}: {e.Message} (Photon callback on {target.GetType().Name})\n{e.StackTrace}");
                }
            }
        }

        static Hashtable Copy(Hashtable table)
        {
            var copy = new Hashtable();
            foreach (var pair in table)
                copy[pair.Key] = pair.Value;
            return copy;
        }

        // Runs the action on a later frame than this one, from the runner's Update.
        static void Later(Action action)
        {
            // Every answer here comes exactly one frame later, whereas real Photon answers when
            // the network round trip completes, often several frames on.
            _pending.Add((Time.frameCount, action));
            if (_runner == null)
            {
                var go = new GameObject("[PhotonNetwork]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                _runner = go.AddComponent<PhotonRunner>();
            }
        }

        internal static void RunPending()
        {
            int now = Time.frameCount;
            var due = _pending.Where(p => p.frame < now).ToList();
            _pending.RemoveAll(p => p.frame < now);
            foreach (var item in due)
                item.action();
        }
    }

    // The hidden object that lets the server stand-in answer on later frames.
    internal sealed class PhotonRunner : MonoBehaviour
    {
        void Update() => PhotonNetwork.RunPending();
    }
}
