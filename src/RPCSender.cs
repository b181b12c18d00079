/*
 * Builds and sends the game's custom network events through PUN. EventIds fixes the numeric code
 * for each message, and each RPCSender method packs its payload into an object array that the
 * receiver's OnEvent reads back by index. Every send goes through one of the private helpers at
 * the end, which do nothing unless the client is connected and ready, and which always send
 * reliably. The helpers differ only in addressing: one actor, an explicit list, every other
 * player, or the players near a point as reported by NetworkPlayersHandler.
 */
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Event codes shared by sender and receiver. The values form the wire protocol, so both ends must
/// agree on them, and because they are passed where a byte is expected, each must stay within 0 to
/// 255.
/// </summary>
public class EventIds
{
    public const int SendDebugLog1 = 1;
    public const int UpdateMyPositionToOthers2 = 2;
    public const int JoinRoomInitialSetup3 = 3;
    public const int RegisterPlayerToPlayer4 = 4;
    public const int PlayAnimation5 = 5;
    public const int UpdatePushTrapState6 = 6;
    public const int CreateSimpleProjectile7 = 7;
    public const int ProjectileHitPlayer8 = 8;
    public const int DestroyProjectile9 = 9;
    public const int PlayGfx = 10;
    public const int SendChatMessage = 11;
    public const int UpdateEquipment = 12;
    public const int UpdateName = 13;
    public const int UpdateRotation = 14;
    public const int UpdateHpManaPower = 15;
    public const int RequestInspectPlayer = 16;
    public const int InspectPlayer = 17;
    public const int TakeDamage = 18;
    public const int AddHitSplat = 19;
    public const int CreateProjectile = 20;
    public const int UpdateCombatTimer = 21;
    public const int PlaySound = 22;
    public const int UpdateCharacterAppearance = 23;
    public const int UpdateFootballPosition = 24;
    public const int RequestSteamId = 25;
    public const int SendSteamId = 26;
    public const int PlayMusic = 27;
    public const int StopPlayMusic = 28;
}

public class RPCSender : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; other code, including RPCReceiver, sends through this static reference.
    /// </summary>
    public static RPCSender instance;

    #region setup

    internal void ProjectileHitPlayer(int actorId)
    {
        RaiseEventToPlayer(EventIds.ProjectileHitPlayer8, new object[] { }, actorId);
    }

    internal void DestroyProjectile(string uniqueId)
    {
        RaiseEvent(EventIds.DestroyProjectile9, new object[] { uniqueId });
    }

    private void Awake()
    {
        instance = this;
    }

    #endregion setup

    #region update

    public void SendDebug(string s)
    {
        RaiseEvent(EventIds.SendDebugLog1, new object[] { s }, ReceiverGroup.Others);
    }

    public void UpdateName(string s)
    {
        // Names and equipment reach players within 50 units of the local player, which is wider
        // than the 30 used for most updates.
        RaiseEventToPlayersAroundArea(EventIds.UpdateName, new object[] { s }, Player.instance.transform.position, 50);
    }

    internal void CreateSimpleProjectile(int id, Vector3 start, Vector3 end, float speed)
    {
        // The radius is centred on the projectile's start rather than the local player, so
        // observers near the launch point see it.
        RaiseEventToPlayersAroundArea(EventIds.CreateSimpleProjectile7, new object[] { id, start, end, speed }, start, 30f);
    }

    internal void CreateProjectile(int id, Vector3 start, int targetActorId, float speed)
    {
        RaiseEventToPlayersAroundArea(EventIds.CreateProjectile, new object[] { id, start, targetActorId, speed }, start, 30f);
    }

    internal void AddHitSplat(int dmg)
    {
        RaiseEventToPlayersAroundArea(EventIds.AddHitSplat, new object[] { dmg }, Player.instance.transform.position, 30f);
    }

    public void UpdateMyPositionToOthers(Vector3 v, int actorId)
    {
        // Unlike most state updates, position goes to one actor chosen by the caller rather than
        // to everyone nearby.
        RaiseEventToPlayer(EventIds.UpdateMyPositionToOthers2, new object[] { v }, actorId);
    }

    internal void UpdateSyncObjectState(Vector2 vector2, int state)
    {
        RaiseEvent(EventIds.UpdatePushTrapState6, new object[] { vector2, state });
    }

    public void JoinRoomInitialSetup()
    {
        // Starts the join handshake by addressing every other player in the room; each one answers
        // with RegisterPlayerToPlayer.
        RaiseEvent(EventIds.JoinRoomInitialSetup3, new object[] { }, ReceiverGroup.Others);
    }

    public void RegisterPlayerToPlayer(int pid)
    {
        RaiseEventToPlayer(EventIds.RegisterPlayerToPlayer4, new object[] { }, pid);
    }

    public void PlayAnimation(int id)
    {
        // Animation events ignore distance and go to every other player, who apply them to the
        // sender's avatar.
        RaiseEvent(EventIds.PlayAnimation5, new object[] { id });
    }

    public void SendChatMessage(string s, Vector3 pos)
    {
        RaiseEventToPlayersAroundArea(EventIds.SendChatMessage, new object[] { s }, pos, 30f);
    }

    #endregion update

    #region joindroplist

    public void PlayGfx(int id, Vector3 pos)
    {
        RaiseEventToPlayersAroundArea(EventIds.PlayGfx, new object[] { id, pos }, pos, 20f);
    }

    public void RequestInspectString(int actorId)
    {
        RaiseEventToPlayer(EventIds.RequestInspectPlayer, new object[] { }, actorId);
    }

    public void SendInspectPacket(int actorId)
    {
        // Reply to a RequestInspectPlayer; JsonUtility serializes the packet so it travels as a
        // single string.
        RaiseEventToPlayer(EventIds.InspectPlayer, new object[] { JsonUtility.ToJson(NetworkPlayersHandler.instance.CreateInspectPacket()) }, actorId);
    }

    internal void UpdateCombatTimer()
    {
        // The timer is cast to int, so the fraction is dropped: 4.8 is sent as 4.
        RaiseEventToPlayersAroundArea(EventIds.UpdateCombatTimer, new object[] { (int)Player.instance.inCombatTimer }, Player.instance.transform.position, 30);
    }

    internal void UpdateRotation()
    {
        // Only the yaw angle is sent, truncated to whole degrees, so 123.7 becomes 123.
        RaiseEventToPlayersAroundArea(EventIds.UpdateRotation, new object[] { (int)Player.instance.transform.localEulerAngles.y }, Player.instance.transform.position, 30);
    }

    #endregion joindroplist

    #region fashion

    public void TakeDamage(DamageHandler.Damage damage, int actorId)
    {
        // The damage travels as JSON to the target actor only, and that client applies it to its
        // own player.
        RaiseEventToPlayer(EventIds.TakeDamage, new object[] { JsonUtility.ToJson(damage) }, actorId);
    }

    public void UpdateCharacterAppearance()
    {
        CBEQLoader cB = Player.instance.GetComponentInChildren<CBEQLoader>();
        // Colors are converted to Vector3 with ColorToV3 before sending, and the receiver rebuilds
        // them with V3ToColor.
        RaiseEventToPlayersAroundArea(EventIds.UpdateCharacterAppearance, new object[] { Utils.ColorToV3(cB.skinColor), Utils.ColorToV3(cB.hairColor), cB.hairStyle, cB.beardStyle }, Player.instance.transform.position, 30f);
    }

    #endregion fashion

    public void PlaySound(int id, Vector3 pos)
    {
        RaiseEventToPlayersAroundArea(EventIds.PlaySound, new object[] { id, pos }, pos, 30f);
    }

    public void UpdateHealthManaPower()
    {
        // Receivers read these six values by position: current health, mana and special power,
        // then the health, mana and power stat values.
        RaiseEventToPlayersAroundArea(EventIds.UpdateHpManaPower, new object[] { Player.instance.currentHealth, Player.instance.currentMana, Player.instance.currentSpecialPower, Player.instance.stats.GetStatValue(StatsHandler.StatType.health), Player.instance.stats.GetStatValue(StatsHandler.StatType.mana), Player.instance.stats.GetStatValue(StatsHandler.StatType.power) }, Player.instance.transform.position, 30f);
    }

    internal void UpdateEquipment()
    {
        List<int> equipmentIds = new List<int>();
        // Slot order is fixed: mainhand, outfit, offhand, head, hair, beard, headgear. The payload
        // carries only the ids, so a receiver can tell the slots apart only by their position.
        equipmentIds.Add(Player.instance.equipment.equipmentLoader.GetSlot(CBEQLoader.SlotType.Mainhand).id);
        equipmentIds.Add(Player.instance.equipment.equipmentLoader.GetSlot(CBEQLoader.SlotType.Outfit).id);
        equipmentIds.Add(Player.instance.equipment.equipmentLoader.GetSlot(CBEQLoader.SlotType.Offhand).id);
        equipmentIds.Add(Player.instance.equipment.equipmentLoader.GetSlot(CBEQLoader.SlotType.Head).id);
        equipmentIds.Add(Player.instance.equipment.equipmentLoader.GetSlot(CBEQLoader.SlotType.Hair).id);
        equipmentIds.Add(Player.instance.equipment.equipmentLoader.GetSlot(CBEQLoader.SlotType.Beard).id);
        equipmentIds.Add(Player.instance.equipment.equipmentLoader.GetSlot(CBEQLoader.SlotType.Headgear).id);

        string data = "";
        foreach (int id in equipmentIds)
        {
            data += id.ToString() + ", ";
        }

        RaiseEventToPlayersAroundArea(EventIds.UpdateEquipment, new object[] { equipmentIds.ToArray() }, Player.instance.transform.position, 50);
    }

    internal void SendBallPosition(Vector3 startPos, Vector3 newPos, int speed)
    {
        // The radius is centred on the local player rather than on the ball. On arrival, a ball
        // moves only if its floored start position equals startPos.
        RaiseEventToPlayersAroundArea(EventIds.UpdateFootballPosition, new object[] { startPos, newPos, speed }, Player.instance.transform.position, 40);
    }

    internal void RequestSteamId(int v)
    {
        RaiseEventToPlayer(EventIds.RequestSteamId, new object[] { }, v);
    }

    internal void SendSteamId(string v, int actorId)
    {
        RaiseEventToPlayer(EventIds.SendSteamId, new object[] { v }, actorId);
    }

    internal void PlayMusic(int tempo, string sheet, int instrument)
    {
        // Music events reach players within 40 units of the local player, and StopPlayingMusic
        // uses the same centre and radius.
        RaiseEventToPlayersAroundArea(EventIds.PlayMusic, new object[] { tempo, sheet, instrument }, Player.instance.transform.position, 40);
    }

    internal void StopPlayingMusic()
    {
        RaiseEventToPlayersAroundArea(EventIds.StopPlayMusic, new object[] { }, Player.instance.transform.position, 40);
    }

    //helper methods

    private void RaiseEventToPlayer(byte eventId, object[] content, int actorNumber)
    {
        // Each helper returns silently when the client is not connected and ready, so a send made
        // offline or while connecting is dropped, not queued.
        if (!PhotonNetwork.IsConnectedAndReady)
        {
            return;
        }
        List<int> list = new List<int>();
        list.Add(actorNumber);
        // Receivers stays Others while TargetActors narrows delivery to the single named actor.
        RaiseEventOptions options = new RaiseEventOptions { Receivers = ReceiverGroup.Others, TargetActors = list.ToArray() };
        PhotonNetwork.RaiseEvent(eventId, content, options, SendOptions.SendReliable);
    }

    private void RaiseEventToPlayers(byte eventId, object[] content, List<int> actorNumbers)
    {
        if (!PhotonNetwork.IsConnectedAndReady)
        {
            return;
        }
        RaiseEventOptions options = new RaiseEventOptions { Receivers = ReceiverGroup.Others, TargetActors = actorNumbers.ToArray() };
        PhotonNetwork.RaiseEvent(eventId, content, options, SendOptions.SendReliable);
    }

    private void RaiseEventToPlayersAroundArea(byte eventId, object[] content, Vector3 pos, float radius)
    {
        if (!PhotonNetwork.IsConnectedAndReady)
        {
            return;
        }
        // Candidate targets come from NetworkPlayersHandler's distance check around pos.
        List<int> ids = NetworkPlayersHandler.instance.GetPlayerIdsAroundArea(pos, radius);
        // Adding -1 keeps the target array non-empty even when no player is inside the radius.
        ids.Add(-1);
        RaiseEventOptions options = new RaiseEventOptions { Receivers = ReceiverGroup.Others, TargetActors = ids.ToArray() };
        // Every helper sends reliably, so frequent updates such as position and rotation are
        // resent until acknowledged.
        PhotonNetwork.RaiseEvent(eventId, content, options, SendOptions.SendReliable);
    }

    private void RaiseEvent(byte eventId, object[] content)
    {
        if (!PhotonNetwork.IsConnectedAndReady)
        {
            return;
        }
        RaiseEventOptions options = new RaiseEventOptions { Receivers = ReceiverGroup.Others };
        PhotonNetwork.RaiseEvent(eventId, content, options, SendOptions.SendReliable);
    }

    /// <summary>
    /// Overload that lets the caller choose the receiver group; every call in this class passes
    /// Others.
    /// </summary>
    private void RaiseEvent(byte eventId, object[] content, ReceiverGroup receivers)
    {
        if (!PhotonNetwork.IsConnectedAndReady)
        {
            return;
        }
        RaiseEventOptions options = new RaiseEventOptions { Receivers = receivers };
        PhotonNetwork.RaiseEvent(eventId, content, options, SendOptions.SendReliable);
    }
}
