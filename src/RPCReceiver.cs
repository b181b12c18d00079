/*
 * Dispatches custom network events from other players in the room to local game systems. The event
 * code picks a handler, the payload array is read by position, and the sender's actor number says
 * whose remote avatar to update. It is the receiving half of the protocol whose codes live in
 * EventIds and whose payloads RPCSender builds, so the index and type of every field read here
 * must match the array the matching sender method packs. Events reach it only while the component
 * is enabled and registered for callbacks.
 */
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

public class RPCReceiver : MonoBehaviour, IOnEventCallback
{
    #region variables

    /// <summary>
    /// Set in Awake so other code can reach the receiver; if several instances run Awake, the last
    /// one wins.
    /// </summary>
    public static RPCReceiver instance;

    #endregion variables

    #region unity functions

    void Awake()
    {
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    #endregion unity functions

    /// <summary>
    /// Called for each event delivered to this client. Payload casts such as (int)data[0] are
    /// unboxing conversions, so reading a field as a different type than was sent, for example a
    /// float as an int, throws instead of converting.
    /// </summary>
    public void OnEvent(EventData photonEvent)
    {
        byte eventCode = photonEvent.Code;
        // Actor number of the sending client; most handlers use it to find that player's networked
        // representation.
        int senderActor = photonEvent.Sender;
        object[] data = (object[])photonEvent.CustomData;

        switch (eventCode)
        {
            case EventIds.SendDebugLog1:

                if (CBDebug.instance.debug)
                {
                    NetworkHandler.instance.AddLog("Debug: " + (string)data[0]);
                }
                break;

            case EventIds.UpdateMyPositionToOthers2:
                {
                    Vector3 v = (Vector3)data[0];
                    NetworkPlayersHandler.instance.ReceiveUpdateMyPositionToOthers(v, senderActor);
                    break;
                }
            case EventIds.JoinRoomInitialSetup3:
                if (CBDebug.instance.debug)
                {
                    UI_Chatbox.instance.AddChatMessage("(debug) received JoinRoomInitialSetup3", UI_Chatbox.MessageType.all);
                }
                // Join handshake: a newcomer sends code 3 to everyone else. Each receiver records
                // the newcomer and replies to that actor alone with code 4, which makes the
                // newcomer record it in turn, so both sides end up knowing each other.
                NetworkPlayersHandler.instance.AddNewPlayer(senderActor);
                RPCSender.instance.RegisterPlayerToPlayer(senderActor);

                break;

            case EventIds.RegisterPlayerToPlayer4:
                if (CBDebug.instance.debug)
                {
                    UI_Chatbox.instance.AddChatMessage("(debug) received RegisterPlayerToPlayer4", UI_Chatbox.MessageType.all);
                }
                NetworkPlayersHandler.instance.AddNewPlayer(senderActor);
                break;

            case EventIds.PlayAnimation5:
                NetworkPlayersHandler.instance.ReceivePlayAnimation((int)data[0], senderActor);
                break;

            case EventIds.UpdatePushTrapState6:
                break;

            case EventIds.CreateSimpleProjectile7:
                ProjectileHandler.instance.CreateNetworkSimpleProjectile((int)data[0], (Vector3)data[1], (Vector3)data[2], (float)data[3]);
                break;

            case EventIds.ProjectileHitPlayer8:
                break;

            case EventIds.DestroyProjectile9:
                break;

            case EventIds.PlayGfx:
                GFXHandler.instance.PlayNetworkEffect((int)data[0], (Vector3)data[1]);
                break;

            case EventIds.SendChatMessage:
                NetworkPlayersHandler.instance.AddChatBubble((string)data[0], senderActor);

                break;

            case EventIds.UpdateEquipment:
                string eqString = "";

                foreach (int eqId in (int[])data[0])
                {
                    eqString += eqId.ToString() + ", ";
                }
                NetworkPlayersHandler.instance.ReceiveUpdateEquipment((int[])data[0], senderActor);

                break;

            case EventIds.UpdateName:
                NetworkPlayersHandler.instance.ReceiveUpdateName((string)data[0], senderActor);
                break;

            case EventIds.UpdateRotation:
                NetworkPlayersHandler.instance.ReceiveRotation((int)data[0], senderActor);
                break;

            case EventIds.UpdateHpManaPower:
                // Fields are read in the order UpdateHealthManaPower packs them: current health,
                // mana and power, then the health, mana and power stat values. Power values are
                // converted and then cast to int, which truncates toward zero, so 7.9 becomes 7.
                float h = JalvetraRuntimeUtils.ObjectToFloat(data[0]);
                float m = JalvetraRuntimeUtils.ObjectToFloat(data[1]);
                int p = (int)JalvetraRuntimeUtils.ObjectToFloat(data[2]);
                float maxHp = JalvetraRuntimeUtils.ObjectToFloat(data[3]);
                float maxMana = JalvetraRuntimeUtils.ObjectToFloat(data[4]);
                int maxPower = (int)JalvetraRuntimeUtils.ObjectToFloat(data[5]);

                NetworkPlayersHandler.instance.ReceiveHealthManaPower(h, m, p, maxHp, maxMana, maxPower, senderActor);
                break;

            case EventIds.RequestInspectPlayer:
                // Second step of inspection: the requester sent code 16, and this reply carries
                // this client's inspect packet as JSON back to that actor only, where code 17
                // opens the window.
                RPCSender.instance.SendInspectPacket(senderActor);
                break;

            case EventIds.InspectPlayer:
                UI_InspectPlayer.instance.CreateInspectWindow((string)data[0]);

                break;

            case EventIds.TakeDamage:
                // The damage arrives as a JsonUtility string and is applied to the local player,
                // because the sender addresses only this actor.
                Player.instance.TakeDamage(JsonUtility.FromJson<DamageHandler.Damage>((string)data[0]));

                break;

            case EventIds.AddHitSplat:
                HitSplashHandler.instance.CreateNetworkUnitHitSplash(senderActor, (int)data[0]);
                break;

            case EventIds.CreateProjectile:
                ProjectileHandler.instance.CreateNetworkProjectile((int)data[0], (Vector3)data[1], (int)data[2], (float)data[3]);
                break;

            case EventIds.UpdateCombatTimer:
                NetworkPlayersHandler.instance.ReceiveCombatTimer((int)data[0], senderActor);
                break;

            case EventIds.PlaySound:
                AudioHandler.instance.PlaySound((int)data[0], (Vector3)data[1]);

                break;

            case EventIds.UpdateCharacterAppearance:
                // Colors travel as Vector3 because UpdateCharacterAppearance converts them with
                // ColorToV3 before sending.
                NetworkPlayersHandler.instance.UpdateCharacterAppearance(senderActor, Utils.V3ToColor((Vector3)data[0]), Utils.V3ToColor((Vector3)data[1]), (int)data[2], (int)data[3]);
                break;

            case EventIds.UpdateFootballPosition:
                Debug.Log("received ball " + (Vector3)data[0] + ", " + (Vector3)data[1]);

                foreach (Football ball in Football.balls)
                {
                    // A ball is matched only when its floored start position equals data[0], so
                    // the sent start position must already be floored. Every matching ball is
                    // moved, and null entries in the static list are skipped.
                    if (ball != null && Utils.FloorV3(ball.startPos) == (Vector3)data[0])
                    {
                        Debug.Log("found");
                        ball.bounce = false;
                        ball.speed = (int)data[2];
                        ball.MoveTo((Vector3)data[1]);
                    }
                }
                break;

            case EventIds.RequestSteamId:
                // Answers a RequestSteamId by sending this client's Steam user ID to the
                // requesting actor only.
                RPCSender.instance.SendSteamId(Steamworks.SteamUser.GetSteamID().ToString(), senderActor);
                break;

            case EventIds.SendSteamId:
                if (CBDebug.instance.debug)
                {
                    UI_Chatbox.instance.AddChatMessage("SteamID: " + (string)data[0], UI_Chatbox.MessageType.system);
                }
                break;

            case EventIds.PlayMusic:
                NetworkPlayersHandler.instance.PlayMusic((int)data[0], (string)data[1], (int)data[2], senderActor);
                break;

            case EventIds.StopPlayMusic:
                NetworkPlayersHandler.instance.StopPlayMusic(senderActor);
                break;
        }
    }

    #region event hooks

    private void OnEnable()
    {
        // Because registration is tied to OnEnable and OnDisable, events that arrive while the
        // component is disabled are never seen.
        PhotonNetwork.AddCallbackTarget(this);
    }

    private void OnDisable()
    {
        PhotonNetwork.RemoveCallbackTarget(this);
    }

    #endregion event hooks
}
