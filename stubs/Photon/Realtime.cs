// Stand-in for Photon Realtime (Photon.Realtime): client states, players, rooms and matchmaking options.
using System.Collections.Generic;
using ExitGames.Client.Photon;

namespace Photon.Realtime
{
    public enum ClientState
    {
        PeerCreated,
        ConnectingToMasterServer,
        ConnectedToMasterServer,
        Joining,
        Joined,
        Leaving,
        Disconnected
    }

    public enum MatchmakingMode
    {
        FillRoom,
        SerialMatching,
        RandomMatching
    }

    public enum DisconnectCause
    {
        None,
        DisconnectByClientLogic,
        DisconnectByServerLogic
    }

    public class TypedLobby
    {
        public string Name = "";
    }

    public class RoomOptions
    {
        public byte MaxPlayers;
        public bool IsOpen = true;
        public Hashtable CustomRoomProperties;
        public string[] CustomRoomPropertiesForLobby;
    }

    public class Player
    {
        public string NickName { get; set; } = "";
        public Hashtable CustomProperties { get; } = new Hashtable();
        public int ActorNumber { get; internal set; } = -1;
        public bool IsLocal { get; }

        internal Player(bool isLocal) { IsLocal = isLocal; }

        public override string ToString() => $"#{ActorNumber} '{NickName}'";
    }

    public class Room
    {
        public string Name { get; }
        public byte MaxPlayers { get; }
        /// <summary>
        /// IsOpen is fixed when the room is made here, while Photon's Room.IsOpen can also be set
        /// later to close a room to new joins.
        /// </summary>
        public bool IsOpen { get; }
        public Hashtable CustomProperties { get; } = new Hashtable();
        public int PlayerCount => Players.Count;

        internal readonly List<Player> Players = new List<Player>();
        internal readonly string[] PropsListedInLobby;
        internal readonly string LobbyName;
        internal int LastActorNumber;

        internal Room(string name, RoomOptions options, string lobbyName)
        {
            Name = name;
            LobbyName = lobbyName;
            options = options ?? new RoomOptions();
            MaxPlayers = options.MaxPlayers;
            IsOpen = options.IsOpen;
            if (options.CustomRoomProperties != null)
                foreach (var pair in options.CustomRoomProperties)
                    CustomProperties[pair.Key] = pair.Value;
            PropsListedInLobby = options.CustomRoomPropertiesForLobby ?? new string[0];
        }

        internal bool IsFull => MaxPlayers != 0 && Players.Count >= MaxPlayers;

        // What a random join can see and filter on: only the properties listed for the lobby.
        internal bool LobbyPropertiesMatch(Hashtable expected)
        {
            if (expected == null)
                return true;
            foreach (var pair in expected)
            {
                bool listed = System.Array.IndexOf(PropsListedInLobby, pair.Key as string) >= 0;
                if (!listed || !CustomProperties.TryGetValue(pair.Key, out var value) || !Equals(value, pair.Value))
                    return false;
            }
            return true;
        }

        public override string ToString() => $"Room '{Name}' {PlayerCount}/{MaxPlayers}";
    }
}
