// Stand-in for Photon PUN (the game's multiplayer server): an in-process server. Connecting, the lobby and
// rooms succeed at once and fire the registered callbacks; the local player is the master client and alone
// in the room. RaiseEvent is recorded in SentEvents; DeliverEvent hands an event to the IOnEventCallback
// targets as if another player (who then counts as in the room) had sent it; as on the real service, events
// arrive only inside a room, so with no room joined it delivers nothing. Destroyed targets are dropped.
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    public class SentEvent
    {
        public byte Code;
        public object Content;
        public RaiseEventOptions Options;
        public SendOptions SendOptions;
    }

    public static class PhotonNetwork
    {
        static readonly List<object> targets = new List<object>();
        public static readonly List<SentEvent> SentEvents = new List<SentEvent>();

        public static ClientState NetworkClientState { get; private set; } = ClientState.PeerCreated;
        public static Room CurrentRoom { get; private set; }
        public static Player LocalPlayer { get; } = new Player(-1);

        public static bool IsConnected => NetworkClientState != ClientState.PeerCreated && NetworkClientState != ClientState.Disconnected;
        public static bool IsConnectedAndReady => IsConnected;
        public static bool InLobby => NetworkClientState == ClientState.JoinedLobby;
        public static bool InRoom => CurrentRoom != null;
        public static bool IsMasterClient => InRoom;
        public static string CloudRegion => IsConnected ? "local" : null;
        public static Player[] PlayerList => InRoom ? CurrentRoom.Players.ToArray() : new Player[0];

        public static void AddCallbackTarget(object target) { if (!targets.Contains(target)) targets.Add(target); }
        public static void RemoveCallbackTarget(object target) { targets.Remove(target); }

        static void Fire<T>(Action<T> call)
        {
            foreach (object t in targets.ToArray())
            {
                if (t is UnityEngine.Object o && !o) targets.Remove(t);
                else if (t is T c) call(c);
            }
        }

        public static bool ConnectUsingSettings()
        {
            if (IsConnected) return false;
            NetworkClientState = ClientState.ConnectedToMasterServer;
            Fire<IConnectionCallbacks>(c => c.OnConnectedToMaster());
            return true;
        }

        public static bool JoinLobby()
        {
            if (NetworkClientState != ClientState.ConnectedToMasterServer) return false;
            NetworkClientState = ClientState.JoinedLobby;
            Fire<ILobbyCallbacks>(c => c.OnRoomListUpdate(new List<RoomInfo>()));
            return true;
        }

        public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
        {
            return EnterRoom(roomName, roomOptions == null ? 0 : roomOptions.MaxPlayers);
        }

        /// <summary>
        /// Joining by a name that does not exist creates that room here, with no player limit. In
        /// PUN such a join fails and OnJoinRoomFailed is called.
        /// </summary>
        public static bool JoinRoom(string roomName) { return EnterRoom(roomName, 0); }

        static bool EnterRoom(string roomName, int maxPlayers)
        {
            if (!IsConnected || InRoom) return false;
            LocalPlayer.ActorNumber = 1;
            CurrentRoom = new Room { Name = roomName, MaxPlayers = maxPlayers };
            CurrentRoom.Players.Add(LocalPlayer);
            NetworkClientState = ClientState.Joined;
            Fire<IMatchmakingCallbacks>(c => c.OnJoinedRoom());
            return true;
        }

        /// <summary>
        /// No callback fires here and the state changes at once, whereas PUN calls OnDisconnected.
        /// </summary>
        public static void Disconnect()
        {
            CurrentRoom = null;
            LocalPlayer.ActorNumber = -1;
            NetworkClientState = ClientState.Disconnected;
        }

        /// <summary>
        /// Events are only recorded, whatever the receiver group. In PUN an event sent to
        /// ReceiverGroup.All also reaches the sender's own OnEvent.
        /// </summary>
        public static bool RaiseEvent(byte eventCode, object eventContent, RaiseEventOptions raiseEventOptions, SendOptions sendOptions)
        {
            if (!InRoom) return false;
            SentEvents.Add(new SentEvent { Code = eventCode, Content = eventContent, Options = raiseEventOptions, SendOptions = sendOptions });
            return true;
        }

        public static void DeliverEvent(byte code, object content, int senderActor)
        {
            if (!InRoom) return;
            if (!CurrentRoom.Players.Exists(p => p.ActorNumber == senderActor))
                CurrentRoom.Players.Add(new Player(senderActor));
            EventData data = new EventData { Code = code, Sender = senderActor, CustomData = content };
            Fire<IOnEventCallback>(c => c.OnEvent(data));
        }
    }

    public class MonoBehaviourPunCallbacks : MonoBehaviour, IConnectionCallbacks, IMatchmakingCallbacks, ILobbyCallbacks
    {
        public virtual void OnEnable() { PhotonNetwork.AddCallbackTarget(this); }
        public virtual void OnDisable() { PhotonNetwork.RemoveCallbackTarget(this); }
        public virtual void OnConnectedToMaster() { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnRoomListUpdate(List<RoomInfo> roomList) { }
    }
}
