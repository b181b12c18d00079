/*
 * Mirrors the other players in the room as NetworkPlayer objects, each matched by its Photon actor
 * number. Coroutines started in Start send the local player's state through RPCSender, at
 * intervals that shorten during combat. The Receive methods look up the sender with GetPlayer and
 * write the values onto its NetworkPlayer, dropping updates for actors that AddNewPlayer has not
 * created yet. Every frame, Update smooths each remote model toward its synced position and yaw.
 * Once a second, players that have left PhotonNetwork.PlayerList are destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using Steamworks;

public class NetworkPlayersHandler : MonoBehaviour
{
    public string localPlayerName;

    public static NetworkPlayersHandler instance;

    private void Awake()
    {
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        // Every loop reads Player.instance before its first wait, so the local Player must exist
        // by the time this Start runs.
        StartCoroutine(SendUpdateMyPositionToOthers());
        InvokeRepeating(nameof(DisconnectedPlayersCheck), 1f, 1f);

        StartCoroutine(SendFrequentUpdatesToNearbyPlayers());
        StartCoroutine(SendLessFrequentUpdatesToNearbyPlayers());
        StartCoroutine(SendNotAtAllFrequentUpdatesToNearbyPlayers());

        if (SteamManager.Initialized)
        {
            SteamFriends.GetPersonaName();
        }
    }

    IEnumerator SendFrequentUpdatesToNearbyPlayers()
    {
        // The interval is chosen again before every send: 0.25s while in combat, 2s otherwise.
        yield return new WaitForSeconds(Player.instance.IsInCombat() ? 0.25f : 2f);
        while (true)
        {
            RPCSender.instance.UpdateEquipment();
            RPCSender.instance.UpdateRotation();
            RPCSender.instance.UpdateHealthManaPower();
            yield return new WaitForSeconds(Player.instance.IsInCombat() ? 0.25f : 2f);
        }
    }

    IEnumerator SendLessFrequentUpdatesToNearbyPlayers()
    {
        // Name and combat timer are sent every 0.5s in combat and every 2s outside it.
        yield return new WaitForSeconds(Player.instance.IsInCombat() ? 0.5f : 2f);
        while (true)
        {
            RPCSender.instance.UpdateName(localPlayerName);
            RPCSender.instance.UpdateCombatTimer();
            yield return new WaitForSeconds(Player.instance.IsInCombat() ? 0.5f : 2f);
        }
    }

    IEnumerator SendNotAtAllFrequentUpdatesToNearbyPlayers()
    {
        // Appearance is sent every 2s, whether or not the player is in combat.
        yield return new WaitForSeconds(2f);
        while (true)
        {
            RPCSender.instance.UpdateCharacterAppearance();
            yield return new WaitForSeconds(2f);
        }
    }

    /// <summary>
    /// Stores the yaw in whole degrees. UpdateOtherPlayers turns toward it once the player has
    /// stopped moving.
    /// </summary>
    internal void ReceiveRotation(int v, int actorId)
    {
        NetworkPlayer networkPlayer = GetPlayer(actorId);
        if (networkPlayer != null)
        {
            networkPlayer.syncRotation = v;
        }
    }

    /// <summary>
    /// h, m and pw are current values. mh, mm and mpw become the unit's maximum stats before the
    /// health bars redraw.
    /// </summary>
    internal void ReceiveHealthManaPower(float h, float m, int pw, float mh, float mm, int mpw, int actorId)
    {
        NetworkPlayer networkPlayer = GetPlayer(actorId);
        if (networkPlayer != null)
        {
            networkPlayer.unit.currentHealth = h;
            networkPlayer.unit.currentMana = m;
            networkPlayer.unit.currentSpecialPower = pw;

            networkPlayer.unit.stats.SetStat(StatsHandler.StatType.health, mh);
            networkPlayer.unit.stats.SetStat(StatsHandler.StatType.mana, mm);
            networkPlayer.unit.stats.SetStat(StatsHandler.StatType.power, (float)mpw);

            UI_Healthbars.instance.UpdateUnitHealth(networkPlayer.unit);
            UI_Healthbars.instance.UpdateUnitMana(networkPlayer.unit);
            UI_Healthbars.instance.UpdateUnitSpecial(networkPlayer.unit);
        }
    }

    public void ReceiveUpdateName(string s, int actorId)
    {
        NetworkPlayer networkPlayer = GetPlayer(actorId);
        if (networkPlayer != null)
        {
            networkPlayer.playerName = s;
        }
    }

    /// <summary>
    /// models must hold at least seven IDs, in slot order: mainhand, outfit, offhand, head, hair,
    /// beard, headgear. Unloading first clears any items the new set does not fill.
    /// </summary>
    public void ReceiveUpdateEquipment(int[] models, int actorId)
    {
        NetworkPlayer networkPlayer = GetPlayer(actorId);
        if (networkPlayer != null)
        {
            //equip
            CBNPCEQ cbnpceq = networkPlayer.playerModel.GetComponentInChildren<CBNPCEQ>();

            cbnpceq.fadeItems = false; //dont fade in items
            cbnpceq.UnloadAll();
            cbnpceq.Load(models[0], CBEQLoader.SlotType.Mainhand);
            cbnpceq.Load(models[1], CBEQLoader.SlotType.Outfit);
            cbnpceq.Load(models[2], CBEQLoader.SlotType.Offhand);
            cbnpceq.Load(models[3], CBEQLoader.SlotType.Head);
            cbnpceq.Load(models[4], CBEQLoader.SlotType.Hair);
            cbnpceq.Load(models[5], CBEQLoader.SlotType.Beard);
            cbnpceq.Load(models[6], CBEQLoader.SlotType.Headgear);
        }
    }

    /// <summary>
    /// Sets skin and hair colour and hair and beard style on the model's equipment component, and
    /// fixes the default head and outfit to 1.
    /// </summary>
    internal void UpdateCharacterAppearance(int actorId, Color color1, Color color2, int v1, int v2)
    {
        NetworkPlayer networkPlayer = GetPlayer(actorId);
        if (networkPlayer != null)
        {
            //equip
            CBNPCEQ cbnpceq = networkPlayer.playerModel.GetComponentInChildren<CBNPCEQ>();

            cbnpceq.skinColor = color1;
            cbnpceq.hairColor = color2;
            cbnpceq.hairStyle = v1;
            cbnpceq.beardStyle = v2;
            cbnpceq.defaultHead = 1;
            cbnpceq.defaultOutfit = 1;
        }
    }

    /// <summary>
    /// Builds the local player's data in answer to an inspect request. Empty slots (item ID 0) are
    /// left out, and every stat in the stats table is added.
    /// </summary>
    public InspectPlayerPacket CreateInspectPacket()
    {
        Player p = Player.instance;
        InspectPlayerPacket packet = new InspectPlayerPacket();

        packet.skills = p.levels.skills;

        packet.name = localPlayerName;
        packet.combatLevel = p.GetCombatLevel();
        packet.totalLevel = p.GetTotalLevel();

        foreach(PlayerEquipment.EquipmentSlot e in p.equipment.equipmentSlots)
        {
            if(e.itemId != 0)
            {
                packet.equippedItems.Add(e.itemId);
            }
        }

        foreach(StatsHandler.Stat s in p.stats.stats.Values)
        {
            packet.stats.Add(s);
        }

        return packet;
    }

    public void PlayMusic(int tempo, string sheet, int instrument, int actorId)
    {
        NetworkPlayer networkPlayer = GetPlayer(actorId);
        if (networkPlayer != null)
        {
            networkPlayer.musicPlayer.loadMusicRPC(tempo, sheet, instrument);
        }
    }

    public void StopPlayMusic(int actorId)
    {
        NetworkPlayer networkPlayer = GetPlayer(actorId);
        if (networkPlayer != null)
        {
            networkPlayer.musicPlayer.stopMusicRPC();
        }
    }

    public List<NetworkPlayer> players = new List<NetworkPlayer>();

    /// <summary>
    /// Keeps a player only while its actor number is in PhotonNetwork.PlayerList, and destroys the
    /// GameObject of any player no longer listed. Entries that were already destroyed drop out
    /// without a second Destroy. A new list is built rather than editing the one being iterated.
    /// </summary>
    void DisconnectedPlayersCheck()
    {
        List<NetworkPlayer> newList = new List<NetworkPlayer>();
        foreach (NetworkPlayer n in players)
        {
            bool found = false;
            if(n != null)
            {
                foreach (Photon.Realtime.Player p in PhotonNetwork.PlayerList)
                {
                    if (n.actorId == p.ActorNumber)
                    {
                        found = true;
                        newList.Add(n);
                    }
                }
            }
            if (!found && n != null)
            {
                Destroy(n.gameObject);
            }
        }
        players = newList;
    }

    /// <summary>
    /// Returns the first match by actor number, skipping destroyed entries. Returns null for an
    /// actor that has not been added, and every Receive method then ignores the update.
    /// </summary>
    public NetworkPlayer GetPlayer(int actorId)
    {
        foreach(NetworkPlayer p in players)
        {
            if (p != null && p.actorId == actorId)
            {
                return p;
            }
        }
        return null;
    }

    /// <summary>
    /// Uses the last synced position, not the smoothed one, and a strict distance test: with radius
    /// 10, a player exactly 10 away is left out.
    /// </summary>
    public List<int> GetPlayerIdsAroundArea(Vector3 pos, float radius)
    {
        List<int> ids = new List<int>();
        foreach (NetworkPlayer p in players)
        {
            if(p != null && Vector3.Distance(pos, p.syncPosition) < radius)
            {
                ids.Add(p.actorId);
            }
        }
        return ids;
    }

    public void ReceiveCombatTimer(int combatTimer, int actorId)
    {
        NetworkPlayer networkPlayer = GetPlayer(actorId);
        if (networkPlayer != null)
        {
            networkPlayer.unit.inCombatTimer = combatTimer;
        }
    }
    /// <summary>
    /// Moves the local player onto the remote model's current, smoothed position.
    /// </summary>
    internal void TeleportTo(int actorId)
    {
        NetworkPlayer networkPlayer = GetPlayer(actorId);
        if (networkPlayer != null)
        {
            Player.instance.transform.position = networkPlayer.gameObject.transform.position;
        }
    }

    /// <summary>
    /// Starts with 20 health, 20 mana and 100 power, which stand until ReceiveHealthManaPower sends
    /// the real maxima.
    /// </summary>
    public void AddNewPlayer(int actorId)
    {
        Debug.Log("Adding networkplayer " + actorId.ToString());
        GameObject g = new GameObject("NetworkPlayer " + actorId.ToString());

        NetworkPlayer networkPlayer = g.AddComponent<NetworkPlayer>();
        networkPlayer.unit = g.AddComponent<Unit>();
        networkPlayer.unit.stats = new UnitStats();
        networkPlayer.unit.stats.SetStat(StatsHandler.StatType.health, 20f);
        networkPlayer.unit.stats.SetStat(StatsHandler.StatType.mana, 20f);
        networkPlayer.unit.stats.SetStat(StatsHandler.StatType.power, 100f);
        networkPlayer.unit.isNetworkPlayer = true;

        UI_Healthbars.instance.AddUnitTag(networkPlayer.unit, g, "Player");

        networkPlayer.playerModel = Instantiate(Resources.Load<GameObject>("NetworkPlayer"), g.transform);
        networkPlayer.playerModel.transform.localPosition = new Vector3(0, 0.05f, 0);
        networkPlayer.easyAnimator = networkPlayer.playerModel.GetComponent<EasyAnimator>();
        networkPlayer.unit.unitModel = networkPlayer.playerModel;
        networkPlayer.easyAnimator.PlayAnimation(42);
        networkPlayer.actorId = actorId;

        players.Add(networkPlayer);
    }

    /// <summary>
    /// The local player's name, levels, equipped item IDs and stats, as filled by
    /// CreateInspectPacket.
    /// </summary>
    public class InspectPlayerPacket
    {
        public string name;
        public int combatLevel;
        public int totalLevel;
        public List<UnitSkills.Skill> skills = new List<UnitSkills.Skill>();
        public List<int> equippedItems = new List<int>();
        public List<StatsHandler.Stat> stats = new List<StatsHandler.Stat>();
    }

    public void InspectPlayer(object[] vars = null)
    {
        // vars[0] must be the NetworkPlayer to inspect. The menu is closed before the request is
        // sent.
        NetworkPlayer networkPlayer = (NetworkPlayer)vars[0];
        UI_Chatbox.instance.AddChatMessage("Inspecting " + networkPlayer.playerName + "...", UI_Chatbox.MessageType.system);

        UI_RightClickMenu.instance.Deactivate();
        RPCSender.instance.RequestInspectString(networkPlayer.actorId);
    }

    public void RequestSteamId(object[] vars = null)
    {
        NetworkPlayer networkPlayer = (NetworkPlayer)vars[0];
        UI_Chatbox.instance.AddChatMessage("Requesting ID " + networkPlayer.playerName + "...", UI_Chatbox.MessageType.system);

        UI_RightClickMenu.instance.Deactivate();
        RPCSender.instance.RequestSteamId(networkPlayer.actorId);
    }

    public void AddChatBubble(string v, int senderActorId)
    {
        // Messages from the local actor are anchored on the local player and all others on the
        // sender's model. Unknown senders get no bubble.
        if(senderActorId == PhotonNetwork.LocalPlayer.ActorNumber)
        {
            UI_NPCChatBubbles.instance.AddChatBubble(v, Player.instance.transform, 2f);
            return;
        }
        NetworkPlayer np = GetPlayer(senderActorId);
        if (np != null)
        {
            UI_NPCChatBubbles.instance.AddChatBubble(v, np.gameObject.transform, 1.5f);
        }
    }

    internal void SendPlayAnimation(int id)
    {
        RPCSender.instance.PlayAnimation(id);
    }

    internal void ReceivePlayAnimation(int v, int actorId)
    {
        NetworkPlayer np = GetPlayer(actorId);
        if (np != null)
        {
            np.easyAnimator.PlayAnimation(v);
        }
    }

    internal void ReceiveUpdateMyPositionToOthers(Vector3 pos, int actorId)
    {
        NetworkPlayer np = GetPlayer(actorId);
        if (np != null)
        {
            np.syncPosition = pos;
        }
    }

    /// <summary>
    /// Each remote player has its own send schedule. After a send, its timer is set to distance/50
    /// seconds, clamped to between 0.25 and 2. At 10 units the wait is 0.25s, at 50 units it is 1s,
    /// and beyond 100 units it is 2s, so nearby players receive updates more often.
    /// </summary>
    IEnumerator SendUpdateMyPositionToOthers()
    {
        yield return new WaitForSeconds(Player.instance.IsInCombat() ? 0.125f : 0.25f);
        while (true)
        {
            foreach(NetworkPlayer np in players)
            {
                // The fixed 0.25 step is taken on every pass, even when the pass waits only 0.125s
                // in combat, so in combat the schedules run twice as fast in real time.
                np.updateToTimer -= 0.25f;
                if(np.updateToTimer <= 0f)
                {
                    np.updateToTimer = Mathf.Clamp(Vector3.Distance(np.syncPosition, Player.instance.transform.position) / 50f, 0.25f, 2f);
                    RPCSender.instance.UpdateMyPositionToOthers(Player.instance.transform.position, np.actorId);
                }
            }
            yield return new WaitForSeconds(Player.instance.IsInCombat() ? 0.125f : 0.25f);
        }
    }

    // Update is called once per frame
    void Update()
    {
        UpdateOtherPlayers();
    }

    float movingTimer = 0f;

    /// <summary>
    /// A model more than 5 units from its synced position snaps there. Between 0.1 and 5 units it
    /// moves 4×deltaTime of the remaining distance each frame, about 7% at 60 fps. Within 0.1 it
    /// stays where it is.
    /// </summary>
    void UpdateOtherPlayers()
    {
        foreach(NetworkPlayer p in players)
        {
            //updating players location

            float dist = Vector3.Distance(p.syncPosition, p.transform.position);

            if(dist > 5f)
            {
                p.transform.position = p.syncPosition;
            } else
            {
                if (dist > 0.1f)
                {
                    // While movingTimer runs, the model faces its direction of travel. Once 0.25s
                    // pass without movement, it turns to the synced yaw instead. Both turns are
                    // capped at 500 degrees per second.
                    movingTimer = 0.25f;
                    p.transform.position = Vector3.Slerp(p.transform.position, p.syncPosition, 4f * Time.deltaTime);
                }
            }

            if (movingTimer > 0f)
            {
                movingTimer -= Time.deltaTime;
                Quaternion initialRotation = p.transform.rotation;
                p.transform.LookAt(p.syncPosition);
                Quaternion targetRotation = Quaternion.Euler(0f, p.transform.localEulerAngles.y, 0f);
                p.transform.rotation = Quaternion.RotateTowards(initialRotation, targetRotation, 500f * Time.deltaTime);
                // Rebuilding the rotation from the yaw alone removes the pitch that LookAt adds
                // when the target is higher or lower.
                p.transform.rotation = Quaternion.Euler(0f, p.transform.localEulerAngles.y, 0f);
            }
            else
            {
                //now lets rotate based on where they face
                Quaternion initialRotation = p.transform.rotation;
                Quaternion targetRotation = Quaternion.Euler(0f, (float)p.syncRotation, 0f);
                p.transform.rotation = Quaternion.RotateTowards(initialRotation, targetRotation, 500f * Time.deltaTime);
                p.transform.rotation = Quaternion.Euler(0f, p.transform.localEulerAngles.y, 0f);
            }

            
            //in disabled house floor? if so, apply deactivated visual
            if (HouseHandler.instance.PositionIsInDisabledHouseFloor(p.syncPosition))
            {
                p.playerModel.SetActive(false);
            } else
            {
                p.playerModel.SetActive(true);
            }
        }
    }

    internal void ApplyOptions()
    {
        // The new name goes out with the next pass of the less frequent send loop.
        localPlayerName = UI_Options.instance.online_inputField_onlineName.GetText();
    }
}
