// Stand-in for Photon Realtime and the ExitGames Photon client (the game's multiplayer server): plain data types and callback interfaces.
using System.Collections.Generic;

namespace Photon.Realtime
{
    public enum ClientState { PeerCreated, ConnectedToMasterServer, JoinedLobby, Joined, Disconnected }
    public enum ReceiverGroup { Others, All, MasterClient }

    public class Player
    {
        public int ActorNumber;
        public Player(int actorNumber) { ActorNumber = actorNumber; }
    }

    public class RoomInfo
    {
        public string Name;
        public int MaxPlayers;
        public bool RemovedFromList;
        /// <summary>
        /// A RoomInfo that is not a Room always reports 0 players in this stub, unlike Photon,
        /// where a listed room's count comes from the server's room list updates.
        /// </summary>
        public virtual int PlayerCount { get { return 0; } }
    }

    public class Room : RoomInfo
    {
        public readonly List<Player> Players = new List<Player>();
        public override int PlayerCount { get { return Players.Count; } }
    }

    public class RoomOptions
    {
        public int MaxPlayers;
        public bool IsVisible = true;
    }

    public class TypedLobby { }

    public class RaiseEventOptions
    {
        public ReceiverGroup Receivers;
        public int[] TargetActors;
    }

    public interface IConnectionCallbacks { void OnConnectedToMaster(); }
    public interface IMatchmakingCallbacks { void OnJoinedRoom(); }
    public interface ILobbyCallbacks { void OnRoomListUpdate(List<RoomInfo> roomList); }
    public interface IOnEventCallback { void OnEvent(ExitGames.Client.Photon.EventData photonEvent); }
}

namespace ExitGames.Client.Photon
{
    public class EventData
    {
        public byte Code;
        public int Sender;
        public object CustomData;
    }

    public struct SendOptions
    {
        public bool Reliability;
        public static readonly SendOptions SendReliable = new SendOptions { Reliability = true };
    }
}
