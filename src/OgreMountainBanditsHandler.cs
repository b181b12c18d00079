/*
 * Runs a roaming raider encounter in one map region. Gangs are built at Start from child objects,
 * each a position that walks a back-and-forth waypoint path, and a squad of NPCs is spawned there
 * only while the player is near, the raids variable equals 1 and the gang's checks pass. Tick10s
 * polls the region and starts FightCheck and the one-second Tick1000 loop, which moves gangs
 * through Wandering, Aggro and Returning, spawns or despawns squads and redraws the panel. The
 * kill tally in Variables scales squads and loot; a killed squad raises it and a lost or fled
 * fight resets it.
 */
using LUI;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static LootHandler;

public class OgreMountainBanditsHandler : MonoBehaviour
{
    /// <summary>
    /// Keys into the Variables store. The active key is compared against 1 everywhere it gates
    /// raids, and FailFight writes 0 to both the active key and the tally key.
    /// </summary>
    public static string BanditsActiveVarName = "OgreMountainBanditsActive";
    public static string SquadsKilledVarName = "OgreMountainBanditSquadsKilled";
    /// <summary>
    /// Separate counter read by Tick10s to scale gatherer levels, health and drop amounts; this
    /// class only reads it.
    /// </summary>
    public static string GatherersKilledVarName = "OgreMountainGatherersKilled";

    /// <summary>
    /// Filled once in Start from the children of the "Gangs" object; every tick method iterates
    /// this list.
    /// </summary>
    [SerializeField]
    public List<Gang> gangs = new List<Gang>();
    /// <summary>
    /// Positions of "loc" children under "EscapeLocations", searched by
    /// GetNearestPreyEscapeLocation.
    /// </summary>
    [SerializeField]
    public List<Vector3> escapeLocations = new List<Vector3>();

    /// <summary>
    /// True while Tick1000 is scheduled; Tick10s sets it on entering the region and clears it on
    /// leaving, so the one-second loop is started once per visit.
    /// </summary>
    public bool active = false;
    /// <summary>
    /// Set when the player attacks a squad unit; cleared by a won fight in OnSquadDead or a lost
    /// one in FailFight.
    /// </summary>
    public bool fightStarted = false;
    /// <summary>
    /// Static handle assigned in Awake; if more than one handler exists, the last one to wake is
    /// kept.
    /// </summary>
    public static OgreMountainBanditsHandler instance;

    private LUIRect container;
    /// <summary>
    /// Guards FightCheck so it is scheduled only on the first region entry and then keeps running
    /// for the object's lifetime.
    /// </summary>
    private bool oneTimeSetup;
    /// <summary>
    /// Object toggled on and off to switch combat music; Tick10s also moves it to the player.
    /// </summary>
    public MusicArea combatMusicArea;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Runs every 3 seconds after the first region entry. It uses only gang positions, dead gangs
    /// included, so a started fight fails once every gang position is 80 or more units from the
    /// player.
    /// </summary>
    private void FightCheck()
    {
        if(fightStarted)
        {
            bool inCombat = false;
            foreach(Gang g in gangs)
            {
                if(JalvetraRuntimeUtils.DistanceToPlayer(g.pos) < 80) //allowed combat range
                {
                    inCombat = true;
                    break;
                }
            }

            if (!inCombat)
            {
                FailFight();
            }
        }
    }

    /// <summary>
    /// Called every second from Tick1000. It rebuilds the status panel from scratch, red when a
    /// fight is running and cyan with the current tally otherwise.
    /// </summary>
    public void CheckUI()
    {
        if (Variables.instance.GetVarIntValue(BanditsActiveVarName) == 1)
        {
            // The old container is destroyed before a new one is added, so repeated calls do not
            // stack panels.
            if (container != null) { container.Destroy(); }
            container = LUI_Core.instance.AddEmptyContainer("AmbusherHunt");

            if (fightStarted)
            {
                LUI_Core.instance.AddImage("Glow", Position.topLeft, Position.topLeft, new Vector2(0, -12F),
                new Vector2(160, 26), container)
                .SetImageColor(Color.red);

                LUI_Core.AddText(22, TextAnchor.MiddleLeft, Position.topLeft, Position.topLeft, new Vector2(10, 0),
                 new Vector2(500, 50), container, "Barbarian Raids")
                 .SetTextColor(Color.red);

                LUI_Core.AddText(18, TextAnchor.MiddleLeft, Position.topLeft, Position.topLeft, new Vector2(25, -25),
                 new Vector2(500, 50), container, "Fight started!")
                 .SetTextColor(Color.red);
            }
            else
            {
                LUI_Core.instance.AddImage("Glow", Position.topLeft, Position.topLeft, new Vector2(0, -10F),
                new Vector2(160, 26), container)
                .SetImageColor(Color.cyan);

                LUI_Core.AddText(22, TextAnchor.MiddleLeft, Position.topLeft, Position.topLeft, new Vector2(10, 0),
                 new Vector2(500, 50), container, "Barbarian Raids");

                LUI_Core.AddText(18, TextAnchor.MiddleLeft, Position.topLeft, Position.topLeft, new Vector2(10, -25),
                 new Vector2(500, 50), container, "The raids are active, barbarians will ambush you in the wilds!");

                LUI_Core.AddText(16, TextAnchor.MiddleLeft, Position.topLeft, Position.topLeft, new Vector2(20, -50),
                 new Vector2(500, 50), container, "Current tally: " + Variables.instance.GetVarIntValue(SquadsKilledVarName));
            }
            // Returning here skips the teardown below, which only applies when raids are off.
            return;          
        }
        
        if(container != null)
        {
            container.Destroy();
        }

    }

    private void Start()
    {
        // Tick10s first fires after 3 seconds and then every 5 seconds; Tick60s first fires after
        // 10 seconds and then every 60.
        InvokeRepeating("Tick10s", 3, 5);
        InvokeRepeating("Tick60s", 10, 60);

        // Requires a child named "EscapeLocations"; Transform.Find returns null without it, and
        // iterating null throws.
        foreach(Transform child in transform.Find("EscapeLocations"))
        {
            GameObject path = child.gameObject;
            if (path.name.StartsWith("loc"))
            {
                escapeLocations.Add(child.transform.position);
            }
        }

        // Each child of "Gangs" becomes one gang. Its object name is parsed into npcIds, and its
        // children prefixed "wp" give the path in child order.
        foreach(Transform child in transform.Find("Gangs"))
        {
            GameObject path = child.gameObject;
            List<Vector3> wayPoints = new List<Vector3>();

            foreach (Transform point in child)
            {
                GameObject wp = point.gameObject;
                if (wp.name.StartsWith("wp"))
                {
                    wayPoints.Add(point.transform.position);
                }
            }
            // The start index is drawn before the reversed copy is appended below, so a gang
            // begins somewhere on the forward half of its path.
            Gang g = new Gang()
            {
                npcIds = JalvetraRuntimeUtils.StringToListInt(path.name),
                waypoints = wayPoints,
                currentWaypointIndex = JalvetraRuntimeUtils.Random(0, wayPoints.Count - 1),
            };

            foreach (Transform point in child)
            {
                GameObject chc = point.gameObject;
                if (chc.name.StartsWith("checks"))
                {
                    // Split with a count of 2 keeps everything after the first '=' as the checks
                    // string, even if it contains more '=' signs.
                    g.checks = chc.name.Split('=', 2)[1];
                }
            }


            g.pos = g.waypoints[g.currentWaypointIndex];
            // Appends the path in reverse so the gang walks out and back. For waypoints A, B, C
            // the list becomes A, B, C, C, B, A.
            g.waypoints.AddRange(wayPoints.Select(x => x).Reverse());

            gangs.Add(g);
        }
    }

    /// <summary>
    /// Re-rolls the gatherer rotation variable only when none of the three gatherer types is within
    /// 30 units of the player, so the value stays fixed while the player is near one.
    /// </summary>
    private void Tick60s()
    {
        bool shouldResetVariable = true;
        foreach(NPC n in NPCHandler.instance.GetNearbyNpcs(Player.instance, 30f))
        {
            if(n.npcTypeId == 1580 || n.npcTypeId == 1581 || n.npcTypeId == 1582)
            {
                shouldResetVariable = false;
                break;
            }
        }

        if(shouldResetVariable)
        {
            Variables.instance.SetVarInt("MountainGathererRotation", JalvetraRuntimeUtils.Random(1,5));
        }

    }

    /// <summary>
    /// Advances a gang's position one step along its path. It is used for both Wandering and
    /// Returning, and it drags a spawned leader along.
    /// </summary>
    private void MoveState(Gang g)
    {
        // Each call moves at most Random(2,5) units toward the target waypoint, so a gang advances
        // about that far per one-second tick.
        g.pos = Vector3.MoveTowards(g.pos, g.GetTargetWaypoint(), JalvetraRuntimeUtils.Random(2,5));

        // The minimap marker is removed and recreated on every call, so it follows the moving
        // position. A new marker appears only for a live gang within 100 units whose checks pass
        // while raids are on.
        if(g.minimapIconTarget != null)
        {
            UI_Minimap.instance.RemoveMapIcon(g.minimapIconTarget.transform, UI_Minimap.MapIconType.custom);
            Destroy(g.minimapIconTarget);
        }

        if(!g.dead && Vector3.Distance(g.pos, Utils.PlayerPosition()) < 100 && Variables.instance.GetVarIntValue(BanditsActiveVarName) == 1 && CBActions.instance.CheckCBChecks(g.checks, this))
        {
            g.minimapIconTarget = new GameObject("MinimapIconTarget");
            g.minimapIconTarget.transform.position = g.pos;
            UI_Minimap.instance.AddMapIcon(g.minimapIconTarget.transform, UI_Minimap.MapIconType.custom, "AmarienFoothills/Group", 16, "Raider Group");
        }

        // The waypoint counts as reached within 1 unit. With six path entries, the index runs 0 to
        // 4 and then wraps to 0, because the reset triggers at Count - 1.
        if (Vector3.Distance(g.pos, g.GetTargetWaypoint()) < 1)
        {
            g.currentWaypointIndex++;
            if (g.currentWaypointIndex >= g.waypoints.Count - 1)
            {
                g.currentWaypointIndex = 0;
            }
        }

        // The leader's starting position and pathfinder target are pinned to the gang position,
        // and its custom behaviour is set, so the spawned NPC trails the path.
        if(g.spawnedSquad != null && g.spawnedSquad.GetLeaderNpc() != null)
        {
            g.spawnedSquad.GetLeaderNpc().startingPosition = g.pos;
            g.spawnedSquad.GetLeaderNpc().customBehaviour = true;
            g.spawnedSquad.GetLeaderNpc().pfinder.MoveTo(g.pos, false);
        }
    }

    /// <summary>
    /// Switches a gang to Aggro when its leader exists and the player is within 25 units
    /// horizontally. Because this runs every tick, ChangeState is called again on each tick while
    /// the player stays close.
    /// </summary>
    private void AggroCheck(Gang g)
    {
        if(g.spawnedSquad != null && g.spawnedSquad.GetLeaderNpc() != null)
        {
            if (!g.dead && JalvetraRuntimeUtils.V3DistanceWithoutYAxis(JalvetraRuntimeUtils.PlayerPosition(), g.pos) < 25)
            {
                g.ChangeState(GangState.Aggro);
                if (g.aggroed && g.spawned)
                {
                    combatMusicArea.gameObject.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Routed to FailFight, so dying only resets anything if a fight had started.
    /// </summary>
    public void PlayerDeath()
    {        
        FailFight();
    }

    /// <summary>
    /// Guarded by fightStarted, so the message and the reset of the active flag and tally happen
    /// once per fight. After this, SpawnCheck despawns squads on its next run because raids read as
    /// off.
    /// </summary>
    void FailFight()
    {
        if(fightStarted)
        {
            fightStarted = false;
            UI_Chatbox.instance.AddChatMessage("<color=red>You have been defeated by the raiders and your tally has been reset. Visit the Tally Board when you wish to start hunting for raiders again.</color>", UI_Chatbox.MessageType.gameplay);
            Variables.instance.SetVarInt(OgreMountainBanditsHandler.BanditsActiveVarName, 0);
            Variables.instance.SetVarInt(OgreMountainBanditsHandler.SquadsKilledVarName, 0);
        }
    }

    /// <summary>
    /// Runs every second while the player is in the region. It refreshes the panel and then
    /// processes each gang: dead gangs count down to respawn, live ones spawn or despawn, detect
    /// fight start and run their state step.
    /// </summary>
    private void Tick1000()
    {
        CheckUI();

        foreach(Gang g in gangs)
        {
            if(g.dead)
            {
                // OnSquadDead sets this to 10, so a gang respawns about ten ticks, roughly ten
                // seconds, after its squad dies.
                g.respawnTimer--;
                if(g.respawnTimer <= 0)
                {
                    RespawnGang(g);
                }
            }
            else
            {
                SpawnCheck(g);

                //check if combat has started
                if(Variables.instance.GetVarIntValue(BanditsActiveVarName) == 1 && g.spawnedSquad != null && g.spawnedSquad.units != null && g.spawnedSquad.units.Count > 0)
                {
                    foreach(NPC n in g.spawnedSquad.units)
                    {
                        if(n != null)
                        {
                            // A fight starts when the player's current attack target is one of
                            // this squad's units and the attack timer is above zero; the start
                            // message is sent only on the first detection.
                            if (Player.instance.attacks.attackTarget != null && Player.instance.attacks.attackTarget.Equals(n) && Player.instance.attacks.attackTimer > 0)
                            {
                                if(!fightStarted)
                                {
                                    fightStarted = true;
                                    UI_Chatbox.instance.AddChatMessage("<color=red>You have started a fight against a group of raiders! You must emerge victorious - if you lose or run away, your tally will be reset.</color>", UI_Chatbox.MessageType.gameplay);
                                }
                            }
                        }
                    }
                }

                // Returning gangs are not aggro-checked, so they cannot re-engage until their
                // return timer puts them back in Wandering.
                if(g.state != GangState.Returning)
                {
                    AggroCheck(g);
                }

                if (g.state == GangState.Wandering)
                {
                    MoveState(g);
                    continue;
                }
                else if (g.state == GangState.Aggro)
                {
                    AggroState(g);
                    continue;
                }
                else if (g.state == GangState.Returning)
                {
                    // While Returning, the gang walks its path as in Wandering, and
                    // returnToPathTimer counts down once per tick from the 10 set by ChangeState.
                    MoveState(g);
                    g.returnToPathTimer--;
                    if(g.returnToPathTimer <= 0)
                    {
                        g.returnToPathTimer = 0;
                        g.ChangeState(GangState.Wandering);
                    }
                    continue;
                }
            }
        }
    }

    /// <summary>
    /// Clears all per-life state and moves the gang to the path entry farthest from the player, so
    /// a new squad does not appear on top of them.
    /// </summary>
    private void RespawnGang(Gang g)
    {
        g.dead = false;
        g.spawned = false;
        g.state = GangState.Wandering;
        g.returnToPathTimer = 0;
        g.aggroed = false;
        g.disableAggroTimer = 0;

        // Only strictly larger distances win, so on ties the earliest index is kept. If every
        // distance is 0, the previous index and position stay unchanged.
        float distance = 0;
        for (int i = 0; i < g.waypoints.Count; i++)
        {
            float d = Vector3.Distance(g.waypoints[i], JalvetraRuntimeUtils.PlayerPosition());
            if (d > distance)
            {
                distance = d;
                g.currentWaypointIndex = i;
                g.pos = g.waypoints[i];
            }
        }
    }

    /// <summary>
    /// Spawns a squad when the gang position is within the map's NPC view distance minus 5, its
    /// checks pass and raids are on; any failure despawns instead. The spawn branch does nothing
    /// when a squad is already spawned.
    /// </summary>
    private void SpawnCheck(Gang g)
    {
        //spawn
        if (JalvetraRuntimeUtils.V3DistanceWithoutYAxis(JalvetraRuntimeUtils.PlayerPosition(), g.pos) < MapsHandler.instance.GetMap().npcviewdistance - 5  && CBActions.instance.CheckCBChecks(g.checks, this) && Variables.instance.GetVarIntValue(BanditsActiveVarName) == 1)
        {
            if (!g.spawned)
            {
                int tally = Variables.instance.GetVarIntValue(SquadsKilledVarName);
                g.spawned = true;
                // Passes max + 1 as the upper argument to Random. The bounds come from
                // GetBanditLevelMin and GetBanditLevelMax, both driven by the tally.
                int level = JalvetraRuntimeUtils.Random(GetBanditLevelMin(), GetBanditLevelMax() + 1);

                GameObject npcChosenPosition = new GameObject("Gang");
                var mask = LayerMask.GetMask("pf_walkable");
                // Casts down from 200 units above the gang onto the "pf_walkable" layer so the
                // squad stands on walkable ground. It falls back to the raw position if nothing is
                // hit.
                if (Physics.Raycast(g.pos + new Vector3(0, 200, 0), Vector3.down, out RaycastHit hit, Mathf.Infinity, mask))
                    npcChosenPosition.transform.position = hit.point;
                else
                    npcChosenPosition.transform.position = g.pos;

                OgreMountainBanditSquad squad = npcChosenPosition.AddComponent<OgreMountainBanditSquad>();
                // Type 1593 is always in the list and is also the type used below to find the
                // squad's drop table.
                squad.unitList = new List<int>
                {
                    1593
                };

                if(tally > 0)
                {
                    if(JalvetraRuntimeUtils.Random() > 66)
                    {
                        squad.unitList.Add(1591);
                    }

                    if (JalvetraRuntimeUtils.Random() > 66)
                    {
                        squad.unitList.Add(1595);
                    }
                }

                // Guarantees at least two units. On tally 0 the random adds are skipped, so this
                // always adds 1591.
                if(squad.unitList.Count < 2)
                {
                    squad.unitList.Add(1591);
                }

                if(tally > 6)
                {
                    if (JalvetraRuntimeUtils.Random() > 50)
                    {
                        squad.unitList.Add(1592);
                    }
                }

                if (tally > 8)
                {
                    if (JalvetraRuntimeUtils.Random() > 50)
                    {
                        squad.unitList.Add(1596);
                    }
                }

                if (tally > 10)
                {
                    if (JalvetraRuntimeUtils.Random() > 50)
                    {
                        squad.unitList.Add(1590);
                    }
                }
                // Above tally 10 this block always adds exactly one unit, either 1594 when
                // Random() exceeds 70 or 1597 otherwise. That choice also decides which extra
                // drops are added further down.
                if (tally > 10)
                {
                    if (JalvetraRuntimeUtils.Random() > 70)
                    {
                        squad.unitList.Add(1594);
                    }
                    else
                    {
                        squad.unitList.Add(1597);
                    }
                }

                // At exactly tally 29, every earlier pick is discarded and replaced with this
                // fixed pair.
                if(tally == 29)
                {
                    squad.unitList.Clear();
                    squad.unitList.Add(9178);
                    squad.unitList.Add(1595);
                }

                // Scale factor for the template stats below. At level 70 multi is 1, giving health
                // 250 and resistances 50; at level 35 it is 0.5, giving health 125 and resistances
                // 25.
                float multi = ((float)level / 70);

                foreach (int id in squad.unitList)
                {
                    // Type 9178 keeps its own template values; every other type is overwritten.
                    if (id != 9178)
                    {
                        var map = NPCHandler.instance.getNpcTemplate(id);
                        map.level = level;
                        map.stats.SetStat(StatsHandler.StatType.health, 250 * multi);
                        map.stats.SetStat(StatsHandler.StatType.resistanceMagical, 50 * multi);
                        map.stats.SetStat(StatsHandler.StatType.resistancePhysical, 50 * multi);
                        map.stats.SetStat(StatsHandler.StatType.resistanceRanged, 50 * multi);
                        map.stats.SetStat(StatsHandler.StatType.accuracyMagical, 70 * multi);
                        map.stats.SetStat(StatsHandler.StatType.accuracyPhysical, 70 * multi);
                        map.stats.SetStat(StatsHandler.StatType.accuracyRanged, 70 * multi);
                        map.stats.SetStat(StatsHandler.StatType.damageMagical, 4 * multi);
                        map.stats.SetStat(StatsHandler.StatType.damagePhysical, 4 * multi);
                        map.stats.SetStat(StatsHandler.StatType.damageRanged, 4 * multi);
                        map.stats.SetStat(StatsHandler.StatType.mana, (250 * multi));
                        map.stats.SetStat(StatsHandler.StatType.manaregen, (30 * multi));
                        map.skills.Clear();
                        // Skill xp is set to the threshold for level 50 * multi, rounded by
                        // Convert.ToInt32. At level 49, multi is 0.7, so every skill gets the xp
                        // for level 35.
                        map.skills.Add(new UnitSkills.Skill() { skillType = SkillsHandler.SkillType.defence, xp = SkillsHandler.GetXpRequiredForLevel(System.Convert.ToInt32(50 * multi)) });
                        map.skills.Add(new UnitSkills.Skill() { skillType = SkillsHandler.SkillType.magic, xp = SkillsHandler.GetXpRequiredForLevel(System.Convert.ToInt32(50 * multi)) });
                        map.skills.Add(new UnitSkills.Skill() { skillType = SkillsHandler.SkillType.archery, xp = SkillsHandler.GetXpRequiredForLevel(System.Convert.ToInt32(50 * multi)) });
                        map.skills.Add(new UnitSkills.Skill() { skillType = SkillsHandler.SkillType.swordsmanship, xp = SkillsHandler.GetXpRequiredForLevel(System.Convert.ToInt32(50 * multi)) });
                    }
                }

                // The templates are written before Setup, and the death and aggro handlers are
                // attached only after Setup has produced the leader.
                g.spawnedSquad = squad;
                squad.Setup();
                squad.OnSquadDead += OnSquadDead;
                squad.GetLeaderNpc().OnNpcAggro += OnNpcAggro;
                // A very large return distance for the leader.
                squad.GetLeaderNpc().returnDistance = 1000;
                 
                // Every drop table that lists type 1593 has its NPC ids reset to 1593 plus this
                // squad's types, and its drops rebuilt for this spawn. Loot therefore reflects the
                // composition and tally of the most recent spawn.
                foreach (var table in LootHandler.instance.dropTables)
                {
                    if(table.npcIds.Contains(1593))
                    {
                        table.npcIds.Clear();
                        table.npcIds.Add(1593);
                        foreach(int i in squad.unitList)
                        {
                            if(!table.npcIds.Contains(i))
                            {
                                table.npcIds.Add(i);
                            }
                        }

                        // Drops are cleared first, so the adds below replace the previous spawn's
                        // list instead of appending to it.
                        table.drops.Clear();

                        if (squad.unitList.Contains(1597) || squad.unitList.Contains(1594))
                        {
                            if(QuestHandler.instance.getQuestPhase(117) == 999)
                            {
                                 table.drops.Add(new DropTableItem() { dropRate = 50, itemTypeId = DataLists.Items._2047, minAmount = 1, maxAmount = 1 });
                            }
                           

                            table.drops.Add(new DropTableItem() { dropRate = 10, itemTypeId = DataLists.Items._1048, minAmount = 1, maxAmount = 1 });
                            table.drops.Add(new DropTableItem() { dropRate = 10, itemTypeId = DataLists.Items._1049, minAmount = 1, maxAmount = 1 });
                            table.drops.Add(new DropTableItem() { dropRate = 10, itemTypeId = DataLists.Items._1050, minAmount = 1, maxAmount = 1 });
                            table.drops.Add(new DropTableItem() { dropRate = 10, itemTypeId = DataLists.Items._1051, minAmount = 1, maxAmount = 1 });
                        }
                        if (squad.unitList.Contains(1597))
                        {
                            table.drops.Add(new DropTableItem() { dropRate = 20, itemTypeId = DataLists.Items._1047, minAmount = 1, maxAmount = 1 });
                            if(QuestHandler.instance.getQuestPhase(115) == 1 || QuestHandler.instance.getQuestPhase(115) == 2)
                            {
                                if (!ItemHandler.instance.ItemExistsGlobal(1324))
                                {
                                    // Added only while quest 115 is at phase 1 or 2 and item 1324
                                    // does not exist anywhere. The drop also carries its own
                                    // checks, which are evaluated with the condition string given
                                    // here.
                                    table.drops.Add(new DropTableItem() { dropRate = 1, itemTypeId = 1324, minAmount = 1, maxAmount = 1, checks = CBActions.instance.CreateCBChecks("Quest=115-1-2,!ItemExistsGlobal=1324") });
                                }
                            }
                        }
                        if (squad.unitList.Contains(1594))
                        {
                            table.drops.Add(new DropTableItem() { dropRate = 20, itemTypeId = DataLists.Items._1047, minAmount = 1, maxAmount = 1 });
                        }
                        table.drops.Add(new DropTableItem() { dropRate = 10, itemTypeId = 2111, minAmount = 1, maxAmount = 1 });
                        // The amount scales with squad level. At level 40 the drop gives between
                        // 20 and 40.
                        table.drops.Add(new DropTableItem() { dropRate = 5, itemTypeId = DataLists.Items._131, minAmount = (int)(level * 0.5f), maxAmount = level });
                        table.drops.Add(new DropTableItem() { dropRate = 10, itemTypeId = 1000349, minAmount = 5, maxAmount = 10 });
                        table.drops.Add(new DropTableItem() { dropRate = 8, itemTypeId = 1000034, minAmount = 8, maxAmount = 15 });
                        table.drops.Add(new DropTableItem() { dropRate = 12, itemTypeId = 1000227, minAmount = 5, maxAmount = 10 });
                        table.drops.Add(new DropTableItem() { dropRate = 8, itemTypeId = 1000747, minAmount = 10, maxAmount = 20 });

                        table.drops.Add(new DropTableItem() { dropRate = 20, itemTypeId = 9066, minAmount = 1, maxAmount = 2 });
                        table.drops.Add(new DropTableItem() { dropRate = 30, itemTypeId = DataLists.Items._749, minAmount = 1, maxAmount = 1 });
                        table.drops.Add(new DropTableItem() { dropRate = 30, itemTypeId = DataLists.Items._687, minAmount = 1, maxAmount = 1 });
                        table.drops.Add(new DropTableItem() { dropRate = 30, itemTypeId = DataLists.Items._354, minAmount = 1, maxAmount = 1 });
                        table.drops.Add(new DropTableItem() { dropRate = 30, itemTypeId = DataLists.Items._254, minAmount = 1, maxAmount = 1 });
                        table.drops.Add(new DropTableItem() { dropRate = 30, itemTypeId = DataLists.Items._610, minAmount = 1, maxAmount = 1 });
                        table.drops.Add(new DropTableItem() { dropRate = 30, itemTypeId = DataLists.Items._614, minAmount = 1, maxAmount = 1 });
                        table.drops.Add(new DropTableItem() { dropRate = 30, itemTypeId = DataLists.Items._253, minAmount = 1, maxAmount = 1 });
                        table.drops.Add(new DropTableItem() { dropRate = 30, itemTypeId = DataLists.Items._613, minAmount = 1, maxAmount = 1 });
                        table.drops.Add(new DropTableItem() { dropRate = 30, itemTypeId = DataLists.Items._609, minAmount = 1, maxAmount = 1 });

                        table.drops.Add(new DropTableItem() { dropRate = 10, itemTypeId = DataLists.Items._2046, minAmount = 1, maxAmount = 1 });

                        // Extra drops once the tally is above 5.
                        if (tally > 5)
                        {
                            table.drops.Add(new DropTableItem() { dropRate = 50, itemTypeId = DataLists.Items._2041, minAmount = 1, maxAmount = 1 });
                            table.drops.Add(new DropTableItem() { dropRate = 50, itemTypeId = DataLists.Items._2043, minAmount = 1, maxAmount = 1 });
                        }
                    }
                }
            }
        }
        else
        {
            //despawn
            if (g.spawnedSquad != null)
            {
                // Despawning removes every live unit through NPCHandler and destroys the squad
                // component. Unity's null comparison then treats spawnedSquad as null, which the
                // null checks elsewhere rely on.
                foreach (NPC n in g.spawnedSquad.units)
                {
                    if (n != null)
                    {
                        NPCHandler.instance.RemoveNpc(n.uniqueId);
                    }
                }
                Destroy(g.spawnedSquad);
            }
            // Cleared on every despawn pass, so the next time the spawn conditions hold, a fresh
            // squad is built.
            g.spawned = false;
        }
    }

    /// <summary>
    /// Player combat level plus 4 per tally. At combat level 60 and tally 2 this gives 68.
    /// </summary>
    public int GetBanditLevelMax()
    {
        int tally = Variables.instance.GetVarIntValue(SquadsKilledVarName);
        int ulevel = Player.instance.GetCombatLevel() + (tally * 4);
        return ulevel;
    }

    /// <summary>
    /// Half the combat level plus 5 per tally, truncated. At combat level 60 and tally 2 this gives
    /// 40, so the roll in SpawnCheck covers 40 to 68.
    /// </summary>
    public int GetBanditLevelMin()
    {
        int tally = Variables.instance.GetVarIntValue(SquadsKilledVarName);
        int ulevel = (int)(Player.instance.GetCombatLevel() * 0.5f + (tally * 5));
        return ulevel;
    }

    /// <summary>
    /// Per-tick step while engaged. It tracks how long the player has stayed away, moves the gang
    /// position onto its units and steers distant units toward the player.
    /// </summary>
    private void AggroState(Gang g)
    {
        if(g.spawnedSquad != null)
        {
            combatMusicArea.gameObject.SetActive(true);

            // The timer grows by 1 per tick while the player is more than 7 units away
            // horizontally. After 61 such ticks in a row the gang switches to Returning; coming
            // within 7 units resets the count.
            if (JalvetraRuntimeUtils.V3DistanceWithoutYAxis(JalvetraRuntimeUtils.PlayerPosition(), g.pos) > 7)
            {
                g.disableAggroTimer += 1;
                if(g.disableAggroTimer > 60f)
                {
                    g.disableAggroTimer = 0;
                    g.ChangeState(GangState.Returning);
                    return;
                }
            }
            else
            {
                g.disableAggroTimer = 0;
            }

            // The gang position is overwritten with each live unit's position in turn, so it ends
            // at the last live unit. Units within 20 units of the player have their custom
            // behaviour cleared; farther units are pathed toward the player.
            foreach (NPC n in g.spawnedSquad.units)
            {
                if (n != null)
                {
                    g.pos = n.transform.position;
                    n.startingPosition = g.pos;

                    if (JalvetraRuntimeUtils.V3DistanceWithoutYAxis(JalvetraRuntimeUtils.PlayerPosition(), g.pos) < 20)
                    {
                        n.customBehaviour = false;
                    }
                    else
                    {
                        n.customBehaviour = true;
                        n.pfinder.MoveTo(JalvetraRuntimeUtils.PlayerPosition(), false);
                    }
                }
            }

            if(g.minimapIconTarget != null)
            {
                UI_Minimap.instance.RemoveMapIcon(g.minimapIconTarget.transform, UI_Minimap.MapIconType.custom);
                Destroy(g.minimapIconTarget);
            }
            // Rebuilds the minimap marker at the updated position. Unlike in MoveState, there is
            // no 100-unit distance check.
            if(Variables.instance.GetVarIntValue(BanditsActiveVarName) == 1 && CBActions.instance.CheckCBChecks(g.checks, this))
            {
                g.minimapIconTarget = new GameObject("MinimapIconTarget");
                g.minimapIconTarget.transform.position = g.pos;
                UI_Minimap.instance.AddMapIcon(g.minimapIconTarget.transform, UI_Minimap.MapIconType.custom, "AmarienFoothills/Group", 16, "Ambusher group");
            }

        }
        else
        {
            // A gang left in Aggro without a squad, such as after a despawn, drops back to
            // Wandering.
            g.ChangeState(GangState.Wandering);
        }
    }

    /// <summary>
    /// Subscribed in SpawnCheck. It marks the gang dead for a 10-tick respawn, raises the tally,
    /// ends the fight and announces the new tally.
    /// </summary>
    private void OnSquadDead(OgreMountainBanditSquad obj)
    {
        Debug.Log("OnSquadKilled");

        Gang g = GetGangFromSquad(obj);
        g.dead = true;
        g.respawnTimer = 10;
        combatMusicArea.gameObject.SetActive(false);
        // The tally is raised before the messages, so the chat text and the milestone check below
        // both see the new value.
        Variables.instance.IncreaseVarInt(SquadsKilledVarName);
        fightStarted = false;

        if (g.minimapIconTarget != null)
        {
            UI_Minimap.instance.RemoveMapIcon(g.minimapIconTarget.transform, UI_Minimap.MapIconType.custom);
            Destroy(g.minimapIconTarget);
        }

        UI_Chatbox.instance.AddChatMessage("<color=green>You have successfully defeated a group of raiders, your tally is now " + Variables.instance.GetVarIntValue(SquadsKilledVarName) + ".</color>", UI_Chatbox.MessageType.gameplay);
        // A milestone message is sent for each reward that is not yet unlocked and whose cost
        // equals the new tally exactly, so it fires only on the kill that reaches that cost.
        foreach(var v in UI_AmbusherRewards.instance.rewards)
        {
            if(!UI_AmbusherRewards.instance.unlockedRewards.Contains(v.id) && Variables.instance.GetVarIntValue(SquadsKilledVarName) == v.cost)
            {
                UI_Chatbox.instance.AddChatMessage("<color=green>Your barbarian tally has reached a new milestone. Head over to the tally board to claim your reward!</color>", UI_Chatbox.MessageType.gameplay);
            }
        }
    }

    /// <summary>
    /// Matches by squad reference; returns null when no gang owns the squad.
    /// </summary>
    private Gang GetGangFromSquad(OgreMountainBanditSquad obj)
    {
        foreach(Gang g in gangs)
        {
            if(g.spawnedSquad != null && g.spawnedSquad.Equals(obj))
            {
                return g;
            }
        }
        return null;
    }

    /// <summary>
    /// Matches by leader uniqueId and skips gangs already flagged as aggroed.
    /// </summary>
    private Gang GetGangFromNpc(NPC obj)
    {
        foreach (Gang g in gangs)
        {
            if (!g.aggroed && g.spawnedSquad != null && g.spawnedSquad.GetLeaderNpc() != null && g.spawnedSquad.GetLeaderNpc().uniqueId == obj.uniqueId)
            {
                return g;
            }
        }
        return null;
    }

    private void OnNpcAggro(NPC obj)
    {
    }

    /// <summary>
    /// Serializable state for one roaming gang. It pairs a path position with the squad spawned for
    /// it and the timers that drive its state changes.
    /// </summary>
    [Serializable]
    public class Gang
    {
        [SerializeField]
        public bool spawned;
        [SerializeField]
        public bool aggroed;
        [SerializeField]
        public List<Vector3> waypoints = new List<Vector3>();
        [SerializeField]
        public Vector3 pos;
        [SerializeField]
        public OgreMountainBanditSquad spawnedSquad;
        [SerializeField]
        public int currentWaypointIndex;
        [SerializeField]
        public bool dead;
        [SerializeField]
        public float disableAggroTimer = 0;
        [SerializeField]
        public int returnToPathTimer;
        [SerializeField]
        public int respawnTimer;
        [SerializeField]
        public List<int> npcIds = new List<int>();
        [SerializeField]
        public GangState state;
        [SerializeField]
        public string checks;

        /// <summary>
        /// Internal and not serialized, so the marker object exists only at runtime.
        /// </summary>
        internal GameObject minimapIconTarget;

        /// <summary>
        /// Indexes waypoints directly, so currentWaypointIndex must stay within the list's bounds.
        /// </summary>
        internal Vector3 GetTargetWaypoint()
        {
            return waypoints[currentWaypointIndex];
        }

        /// <summary>
        /// Sets the state and adjusts the leader to match. The Aggro and Returning branches
        /// dereference the leader without a null check, so callers need a spawned squad with a
        /// leader.
        /// </summary>
        internal void ChangeState(GangState s)
        {
            Debug.Log("Changing state to " + s.ToString());
            state = s;
            if (state == GangState.Aggro)
            {
                spawnedSquad.GetLeaderNpc().customBehaviour = false;
            }
            else if (state == GangState.Wandering)
            {
                if (spawnedSquad != null && spawnedSquad.GetLeaderNpc() != null)
                {
                    spawnedSquad.GetLeaderNpc().customBehaviour = true;
                }
            }
            else if (state == GangState.Returning)
            {                
                spawnedSquad.GetLeaderNpc().attacks.SetTarget(null);
                spawnedSquad.GetLeaderNpc().customBehaviour = true;
                // Counted down once per tick in Tick1000 before the gang resumes Wandering.
                returnToPathTimer = 10;
            }
        }
    }

    /// <summary>
    /// Wandering walks the path, Aggro follows and engages the player, and Returning walks the path
    /// for a short timed spell before going back to Wandering.
    /// </summary>
    public enum GangState
    {
        Wandering,
        Aggro,
        Returning
    }

    /// <summary>
    /// Despite its name, this is scheduled every 5 seconds. Inside map cells 20 to 25 by 7 to 10,
    /// it starts the loops, rescales gatherers and syncs music; outside, it stops Tick1000 and
    /// clears the panel once.
    /// </summary>
    private void Tick10s()
    {
        Vector2 pos = JalvetraRuntimeUtils.GetMapPos(JalvetraRuntimeUtils.PlayerPosition());
        if (pos.x >= 20 && pos.x <= 25 && pos.y >= 7 && pos.y <= 10)
        {
            if (!oneTimeSetup)
            {
                oneTimeSetup = true;
                InvokeRepeating("FightCheck", 0, 3);
            }


            // The active check keeps Tick1000 from being scheduled twice, since active only
            // becomes true later in this same call.
            if (!active)
            {
                InvokeRepeating("Tick1000", 1, 1);
            }

            int addGatherersMulti = Variables.instance.GetVarIntValue(GatherersKilledVarName);

            List<int> triballMountainGatherers = new List<int> { 1580, 1581, 1582 };

            foreach (int npcId in triballMountainGatherers)
            {

                // Health and level grow with the gatherer kill count. At 15 kills multi is 1.5, so
                // health becomes 375 and level 65.
                float multi = (1 + ((float)addGatherersMulti / 30));

                var map = NPCHandler.instance.getNpcTemplate(npcId);
                map.level = 50 + addGatherersMulti;
                map.stats.SetStat(StatsHandler.StatType.health, (250 * multi));
            }


            //update all spawns
            //mountain prey
            List<int> mountainPrey = new List<int> { 1580, 1581, 1582 };
            foreach (int npcId in mountainPrey)
            {
                // Only the NPC found for each type id gets its level updated and its drop tables
                // rebuilt; the loop is skipped when none is found.
                NPC spawn = NPCHandler.instance.GetNpcByTypeId(npcId);
                if (spawn != null)
                {
                    spawn.level = 50 + addGatherersMulti;

                    foreach (LootHandler.DropTable table in LootHandler.instance.dropTables)
                    {
                        if (table.npcIds.Contains(npcId))
                        {
                            // Cleared before refilling, so repeated calls every 5 seconds do not
                            // pile up entries.
                            table.drops.Clear();

                            table.drops.Add(new DropTableItem() { dropRate = 20, itemTypeId = 2030, minAmount = 1, maxAmount = 1 });
                            table.drops.Add(new DropTableItem() { dropRate = 20, itemTypeId = 2031, minAmount = 1, maxAmount = 1 });
                            table.drops.Add(new DropTableItem() { dropRate = 20, itemTypeId = 2032, minAmount = 1, maxAmount = 1 });
                            table.drops.Add(new DropTableItem() { dropRate = 5, itemTypeId = 2111, minAmount = 1, maxAmount = 1 });
                            table.drops.Add(new DropTableItem() { dropRate = 50, itemTypeId = 1052, minAmount = 1, maxAmount = 1 });

                            // Maximum amounts grow with the gatherer kill count up to the caps
                            // shown. At 4 kills, the 0.75 rows give Min(3, 10), so a maximum of 3.
                            table.drops.Add(new DropTableItem() { dropRate = 8, itemTypeId = 1000033, minAmount = 1, maxAmount = Mathf.Min(addGatherersMulti, 30) });
                            table.drops.Add(new DropTableItem() { dropRate = 8, itemTypeId = 1000034, minAmount = 1, maxAmount = (int)Mathf.Min(addGatherersMulti * 0.75f, 10f) });
                            table.drops.Add(new DropTableItem() { dropRate = 10, itemTypeId = 1000349, minAmount = 1, maxAmount = (int)Mathf.Min(addGatherersMulti * 0.5f, 10f) });
                            table.drops.Add(new DropTableItem() { dropRate = 10, itemTypeId = 1002000, minAmount = 1, maxAmount = (int)Mathf.Min(addGatherersMulti * 0.5f, 10f) });
                            table.drops.Add(new DropTableItem() { dropRate = 8, itemTypeId = 1002003, minAmount = 1, maxAmount = Mathf.Min(addGatherersMulti, 10) });
                            table.drops.Add(new DropTableItem() { dropRate = 8, itemTypeId = 1000061, minAmount = 1, maxAmount = Mathf.Min(addGatherersMulti, 30) });
                            table.drops.Add(new DropTableItem() { dropRate = 8, itemTypeId = 1000062, minAmount = 1, maxAmount = (int)Mathf.Min(addGatherersMulti * 0.75f, 10f) });
                            table.drops.Add(new DropTableItem() { dropRate = 10, itemTypeId = 1002009, minAmount = 1, maxAmount = (int)Mathf.Min(addGatherersMulti * 0.5f, 10f) });
                        }
                    }
                }
            }


            // Set after the scheduling check above, so the next poll inside the region does not
            // schedule Tick1000 again.
            active = true;
            //update combat musics
            combatMusicArea.transform.position = JalvetraRuntimeUtils.PlayerPosition();

            // Runs on every poll inside the region, so music follows the player's combat state
            // here and overrides what AggroState or OnSquadDead last set.
            if (Player.instance.IsInCombat())
            {
                combatMusicArea.gameObject.SetActive(true);
            }
            else
            {
                combatMusicArea.gameObject.SetActive(false);
            }
        }
        else
        {
            // The teardown runs only on the first poll after leaving. FightCheck keeps running, so
            // a started fight can still fail from distance.
            if (active)
            {
                CancelInvoke("Tick1000");
                combatMusicArea.gameObject.SetActive(false);

                active = false;

                if (container != null) { container.Destroy(); }
            }
        }
    }

    private void Update()
    {

    }

    /// <summary>
    /// Returns the closest escape point by straight-line distance, or Vector3.zero when the list is
    /// empty. On ties, the earlier point is kept.
    /// </summary>
    internal Vector3 GetNearestPreyEscapeLocation(Vector3 position)
    {
        Vector3 eLoc = Vector3.zero;
        float distance = float.MaxValue;
        foreach (Vector3 point in escapeLocations)
        {
            float d = Vector3.Distance(position, point);
            if (d < distance)
            {
                distance = d;
                eLoc = point;
            }
        }
        return eLoc;
    }
}
