/*
 * Drives NPCs from cycle data. LoadCycles fills a table of behaviour templates (a built-in default
 * plus XML), and each NPC gets its own cloned AIBehaviour. On each call, UpdateCycle picks a cycle
 * if none is set and runs the idle or combat duties. It then counts the step timer down and asks
 * ActionDone whether the step is over; NextAction advances the index, and StartAction applies the
 * new step. Progress lives on NPC fields (currentAICycleType, currentActionIndex, currentAction,
 * AIActionTimer), while the running cycle object and a wander clock sit in a weak table keyed by
 * NPC. Checks, barks and scripted actions go through CBActions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using UnityEngine;

/// <summary>
/// Runs the NPCs' behaviour. A behaviour is a set of named cycles ("idle", "combat", "custom",
/// ...); a cycle is a list of actions, run one after another and over again. NPC.Tick250 calls
/// UpdateCycle every quarter second. Besides its actions, the idle cycle looks for targets to
/// aggro and wanders; a combat cycle drops a lost target and leads the NPC back home when it
/// strays past its return distance.
/// </summary>
public class NPCAI
{
    /// <summary>
    /// Created with the class and shared by every caller. Until LoadCycles runs, the table is empty
    /// and GetBehaviour answers with its built-in idle fallback.
    /// </summary>
    public static NPCAI instance = new NPCAI();

    /// <summary>
    /// Seconds per UpdateCycle call. Every countdown here (step, aggro, bark, wander) drops by this
    /// much per call, so they only track real seconds while calls come every quarter second.
    /// </summary>
    const float Tick = 0.25f;

    /// <summary>
    /// LoadBehaviour matches the XML type attribute to these names ignoring case, so renaming a
    /// member breaks data that uses the old name.
    /// </summary>
    public enum AIActionType
    {
        Idle,
        Chat,
        PlayAnimation,
        Action,
        LookAtTransform,
        LookAtPosition,
        WalkToLocation,
        MoveToLocation,
        ReturnToStart,
        RemoveCycle,
        ChangeCycleType,
        SelectSelf,
        SelectPlayer,
        SelectClosestTarget,
        SelectRandomTarget,
        SelectNearestAlly,
        SelectLowestHealthAlly,
        SelectRandomAlly,
        AttackTarget,
        MeleeAttack,
        UseAbility,
        MoveBack,
        MoveRandomIfStacked,
        RunToRandomLocationAroundTargetIfStacked
    }

    /// <summary>
    /// One step of a cycle; it lasts time seconds. Its vars carry what the type needs:
    /// "chat", "animation", "lookat", "actions" (run through CBActions when "actionchecks" pass),
    /// "ability", "DontShowChat". With checks that fail, the step is skipped.
    /// </summary>
    public class AIAction
    {
        /// <summary>
        /// A named value of a step. Values loaded from XML are always strings and SetVarInt stores
        /// an int; any other object, such as a Transform, can only be set from code.
        /// </summary>
        public class Var
        {
            public string id;
            public object value;
        }

        public AIActionType actionType;
        public float time;
        public List<Var> vars = new List<Var>();
        public List<CBActions.CBCheck> checks = new List<CBActions.CBCheck>();
        public Transform actionTransform;
        /// <summary>
        /// actionPosition stays at Vector3.zero unless the XML gives a position, so a move step
        /// without one heads to the world origin.
        /// </summary>
        public Vector3 actionPosition;
        /// <summary>
        /// cycleType names the cycle that a ChangeCycleType or RemoveCycle step acts on.
        /// </summary>
        public string cycleType = "";

        public object GetVar(string id)
        {
            // The first var whose id matches, ignoring case, wins; null when none does.
            var v = vars.FirstOrDefault(x => string.Equals(x.id, id, StringComparison.OrdinalIgnoreCase));
            return v != null ? v.value : null;
        }

        public string GetVarString(string id)
        {
            object v = GetVar(id);
            // An absent var gives an empty string, which callers here treat as not set.
            return v != null ? v.ToString() : "";
        }

        public int GetVarInt(string id)
        {
            object v = GetVar(id);
            // An int is returned as is, a string is parsed, and anything else gives 0. For
            // example, "12" gives 12, "abc" gives 0, and a float 3f gives 0. Callers read 0 as no
            // animation or no ability.
            return v is int i ? i : int.TryParse(v as string, out int p) ? p : 0;
        }

        public void SetVarInt(string id, int value)
        {
            // Matches ids exactly, with case, unlike GetVar. Setting "Ability" beside an existing
            // "ability" adds a second var, and GetVar keeps returning the first one.
            var v = vars.FirstOrDefault(x => x.id == id);
            if (v == null)
            {
                vars.Add(new Var { id = id, value = value });
            }
            else
            {
                v.value = value;
            }
        }
    }

    public class AICycle
    {
        public string cycleName = "";
        public bool canBeCancelled;
        public List<AIAction> actions = new List<AIAction>();

        public AICycle Clone()
        {
            // Copies the list but not its AIAction objects. Adding or removing steps touches only
            // this copy, while changing a step's vars changes it in every copy and in the loaded
            // template.
            return new AICycle { cycleName = cycleName, canBeCancelled = canBeCancelled, actions = new List<AIAction>(actions) };
        }
    }

    public class AIBehaviour
    {
        public int id;
        public List<AICycle> cycles = new List<AICycle>();

        /// <summary>
        /// Each NPC gets its own copy, so the cycles it is given at run time stay its own.
        /// </summary>
        public AIBehaviour Clone()
        {
            // Cycles are cloned one by one, so RemoveCycle on this NPC's list leaves the template
            // and other NPCs untouched.
            return new AIBehaviour { id = id, cycles = cycles.Select(c => c.Clone()).ToList() };
        }
    }

    // What an NPC runs now; kept here so a cycle removed while running can still finish its step.
    class State
    {
        /// <summary>
        /// Holds the cycle object itself, which ChangeCycleType compares by reference. After
        /// RemoveCycle it may no longer be in the NPC's cycle list.
        /// </summary>
        public AICycle cycle;
        /// <summary>
        /// The fraction of a second built up by IdleDuties; each full second is taken off
        /// npc.wanderingTimer.
        /// </summary>
        public float wanderClock;
    }

    /// <summary>
    /// Keys are held weakly, so an NPC's State goes away with the NPC. GetOrCreateValue makes a
    /// blank State, with no cycle, on first access.
    /// </summary>
    readonly ConditionalWeakTable<NPC, State> states = new ConditionalWeakTable<NPC, State>();
    /// <summary>
    /// Behaviour templates by id. GetBehaviour returns these objects themselves, and
    /// ChangeNpcAiBehavior clones one before giving it to an NPC.
    /// </summary>
    readonly Dictionary<int, AIBehaviour> behaviours = new Dictionary<int, AIBehaviour>();
    /// <summary>
    /// A shared one-second Idle step that stands in while no real step runs. Every NPC may point at
    /// it, so changing it affects all of them.
    /// </summary>
    static readonly AIAction idleAction = new AIAction { actionType = AIActionType.Idle, time = 1f };
    /// <summary>
    /// Returned by GetCurrentCycle instead of null; it has no actions.
    /// </summary>
    static readonly AICycle noCycle = new AICycle();

    #region Loading

    /// <summary>
    /// Behaviour 0 is the default: an idle cycle that stands by and a combat cycle that chases
    /// and attacks. More come from Data/XMLs/AIBehaviours.xml when it exists, as behaviour nodes
    /// with an id (the same form an NPC's own behaviour node has).
    /// </summary>
    public void LoadCycles()
    {
        // Clearing and re-adding the default makes a reload replace everything. An XML behaviour
        // with id 0 replaces this default because it is stored afterwards.
        behaviours.Clear();
        behaviours[0] = new AIBehaviour
        {
            cycles = new List<AICycle>
            {
                new AICycle { cycleName = "idle", canBeCancelled = true, actions = { new AIAction { actionType = AIActionType.Idle, time = 1f } } },
                new AICycle { cycleName = "combat", canBeCancelled = true, actions = { new AIAction { actionType = AIActionType.AttackTarget, time = 1f } } }
            }
        };
        string path = Path.Combine(Application.dataPath, "Data/XMLs/AIBehaviours.xml");
        // Without the file, only behaviour 0 exists.
        if (!File.Exists(path))
        {
            return;
        }
        XmlDocument doc = new XmlDocument();
        // With no resolver, DTDs and external entities in the file are not fetched.
        doc.XmlResolver = null;
        // Malformed XML throws here, after the default is stored, so behaviour 0 stays available.
        doc.LoadXml(File.ReadAllText(path));
        // Only direct children named behaviour count; of two with the same id, the later one is
        // kept.
        foreach (XmlNode node in doc.DocumentElement.ChildNodes)
        {
            if (node.Name == "behaviour")
            {
                AIBehaviour b = LoadBehaviour(node);
                behaviours[b.id] = b;
            }
        }
    }

    /// <summary>
    /// An unknown id gives the default behaviour.
    /// </summary>
    public AIBehaviour GetBehaviour(int id)
    {
        // Falls back from the asked id to 0, then, with an empty table, to a fresh behaviour whose
        // one idle cycle holds idleAction. For example, an id 7 that was never loaded gives
        // behaviour 0.
        return behaviours.TryGetValue(id, out var b) ? b : behaviours.TryGetValue(0, out b) ? b : new AIBehaviour { cycles = { new AICycle { cycleName = "idle", actions = { idleAction } } } };
    }

    /// <summary>
    /// Reads &lt;behaviour id&gt; with &lt;cycle name canbecancelled&gt; children, each holding
    /// &lt;action type time cycletype position checks&gt; nodes with &lt;var id value&gt; children.
    /// </summary>
    public AIBehaviour LoadBehaviour(XmlNode node)
    {
        AIBehaviour b = new AIBehaviour { id = Utils.GetXmlInt(node, "id") };
        foreach (XmlNode cycleNode in node.ChildNodes)
        {
            if (cycleNode.Name != "cycle")
            {
                continue;
            }
            // A cycle node is kept even without actions; NextAction then runs the NPC on
            // idleAction.
            AICycle cycle = new AICycle { cycleName = Utils.GetXmlString(cycleNode, "name"), canBeCancelled = Utils.GetXmlBool(cycleNode, "canbecancelled") };
            foreach (XmlNode actionNode in cycleNode.ChildNodes)
            {
                if (actionNode.Name != "action")
                {
                    continue;
                }
                // An unknown type drops only that action; the rest of the cycle still loads.
                if (!Enum.TryParse(Utils.GetXmlString(actionNode, "type"), true, out AIActionType type))
                {
                    Debug.LogWarning("Unknown AI action type " + Utils.GetXmlString(actionNode, "type"));
                    continue;
                }
                AIAction a = new AIAction
                {
                    actionType = type,
                    time = Utils.getXmlFloat(actionNode, "time"),
                    cycleType = Utils.GetXmlString(actionNode, "cycletype") ?? ""
                };
                if (Utils.hasXml(actionNode, "position"))
                {
                    a.actionPosition = Utils.StringToVector3(Utils.GetXmlString(actionNode, "position"));
                }
                // Checks are parsed only if CBActions exists at load time; otherwise the list
                // stays empty and the step always runs.
                if (Utils.hasXml(actionNode, "checks") && CBActions.instance != null)
                {
                    a.checks = CBActions.instance.CreateCBChecks(Utils.GetXmlString(actionNode, "checks"));
                }
                foreach (XmlNode varNode in actionNode.ChildNodes)
                {
                    if (varNode.Name == "var")
                    {
                        a.vars.Add(new AIAction.Var { id = Utils.GetXmlString(varNode, "id"), value = Utils.GetXmlString(varNode, "value") });
                    }
                }
                cycle.actions.Add(a);
            }
            b.cycles.Add(cycle);
        }
        return b;
    }

    #endregion

    #region Control

    State GetState(NPC npc)
    {
        return states.GetOrCreateValue(npc);
    }

    public AICycle GetCurrentCycle(NPC npc)
    {
        return GetState(npc).cycle ?? noCycle;
    }

    /// <summary>
    /// Switches to the last added cycle of that name and starts it from its first step on the
    /// next tick. Asking for the cycle already running changes nothing.
    /// </summary>
    public void ChangeCycleType(NPC npc, string cycleType)
    {
        if (npc == null || npc.AIBehaviour == null)
        {
            return;
        }
        // With several cycles of the same name, the last one is used.
        AICycle cycle = npc.AIBehaviour.cycles.LastOrDefault(c => c.cycleName == cycleType);
        if (cycle == null)
        {
            Debug.Log(npc.name + " has no AI cycle " + cycleType);
            return;
        }
        State st = GetState(npc);
        // Nothing changes only when both the cycle object and the name match. A same-named but
        // different cycle, as after a behaviour change, restarts.
        if (st.cycle == cycle && npc.currentAICycleType == cycleType)
        {
            return;
        }
        st.cycle = cycle;
        npc.currentAICycleType = cycleType;
        // Setting -1 makes the next UpdateCycle call NextAction, which steps to index 0. The
        // placeholder idle step and a zero timer stand in until then.
        npc.currentActionIndex = -1;
        npc.currentAction = idleAction;
        npc.currentActionType = AIActionType.Idle;
        npc.AIActionTimer = 0;
    }

    /// <summary>
    /// Gives the NPC another behaviour, keeping the kind of cycle it is in.
    /// </summary>
    public void ChangeNpcAiBehavior(NPC npc, int behaviourId)
    {
        // Read before the swap, since the new behaviour may lack this cycle.
        string cycleType = npc.currentAICycleType;
        npc.AIBehaviour = GetBehaviour(behaviourId).Clone();
        // Cleared so that State drops the old behaviour's cycle. If the new behaviour has no
        // cycles, it stays null and UpdateCycle does nothing.
        GetState(npc).cycle = null;
        if (npc.AIBehaviour.cycles.Any(c => c.cycleName == cycleType))
        {
            ChangeCycleType(npc, cycleType);
        }
        else if (npc.AIBehaviour.cycles.Count > 0)
        {
            // Otherwise the new behaviour's first cycle is used.
            ChangeCycleType(npc, npc.AIBehaviour.cycles[0].cycleName);
        }
    }

    /// <summary>
    /// Starts the current cycle over on the next tick (after a stun or a knockback).
    /// </summary>
    public void ResetCycle(NPC npc)
    {
        // currentAction is kept; only the index and timer change, so the next update calls
        // NextAction and starts again from step 0.
        npc.currentActionIndex = -1;
        npc.AIActionTimer = 0;
    }

    public void SetNpcWalking(NPC npc, bool walking)
    {
        npc.walking = walking;
        npc.pfinder.SetWalking(walking);
    }

    public void SetNpcAnimation(NPC npc, int animationId)
    {
        SetNpcAnimation(npc, animationId, false);
    }

    public void SetNpcAnimation(NPC npc, int animationId, bool forceChange)
    {
        // Id 0 means no animation, matching what GetVarInt gives for a missing var.
        if (npc != null && npc.animations != null && animationId != 0)
        {
            npc.animations.PlayAnimation(animationId, 1f, forceChange);
        }
    }

    /// <summary>
    /// Starts the cycle's next step, after its last the first again.
    /// </summary>
    public void NextAction(NPC npc)
    {
        AICycle cycle = GetState(npc).cycle;
        // With no cycle or an empty one, the NPC idles for idleAction.time. Using index 0 rather
        // than -1 makes UpdateCycle wait out that timer before trying again.
        if (cycle == null || cycle.actions.Count == 0)
        {
            npc.currentActionIndex = 0;
            npc.currentAction = idleAction;
            npc.currentActionType = AIActionType.Idle;
            npc.AIActionTimer = idleAction.time;
            return;
        }
        // Wraps past the end: with 3 actions, index 2 goes to 0, and -1 also goes to 0. An index
        // left too large after steps were removed wraps too.
        npc.currentActionIndex = (npc.currentActionIndex + 1) % cycle.actions.Count;
        StartAction(npc, cycle.actions[npc.currentActionIndex]);
    }

    #endregion

    #region Update

    public void UpdateCycle(NPC npc)
    {
        if (npc.dead || npc.AIBehaviour == null || npc.AIBehaviour.cycles.Count == 0)
        {
            return;
        }
        State st = GetState(npc);
        if (st.cycle == null)
        {
            // On the first update, or after ChangeNpcAiBehavior found no cycle, this keeps the
            // current cycle name if the behaviour has it and otherwise takes its first cycle.
            ChangeCycleType(npc, npc.AIBehaviour.cycles.Any(c => c.cycleName == npc.currentAICycleType) ? npc.currentAICycleType : npc.AIBehaviour.cycles[0].cycleName);
        }
        // Stunned or knocked back: nothing runs until it ends.
        if (npc.buffs.HasBuff(2) || npc.buffs.HasBuff(7))
        {
            return;
        }

        // Idle duties run only for a cycle named exactly "idle", and combat duties for any name
        // containing "combat", such as "combat2".
        if (npc.currentAICycleType == "idle")
        {
            if (IdleDuties(npc, st))
            {
                // A switch into combat ends this update; the combat cycle starts on the next one.
                return;
            }
        }
        else if (npc.currentAICycleType.Contains("combat"))
        {
            if (CombatDuties(npc))
            {
                return;
            }
        }

        // The timer drops before the step is checked, so a step with time 1 ends on the fourth
        // update after it starts.
        npc.AIActionTimer -= Tick;
        if (npc.currentActionIndex < 0)
        {
            NextAction(npc);
            return;
        }
        if (ActionDone(npc))
        {
            NextAction(npc);
        }
    }

    // True when the NPC went into combat.
    bool IdleDuties(NPC npc, State st)
    {
        // Only NPCs that can fight and have something to aggro on look for targets, every 0.5 s,
        // which is every second update.
        if (npc.canFight && (npc.aggressive || npc.aggroTeams.Count > 0 || npc.aggroNpcTypes.Count > 0))
        {
            npc.checkAggroTimer -= Tick;
            if (npc.checkAggroTimer <= 0)
            {
                npc.checkAggroTimer = 0.5f;
                Unit target = FindAggroTarget(npc);
                if (target != null)
                {
                    // The target is set before switching so that CombatDuties finds it on the next
                    // update instead of leaving combat at once.
                    npc.attacks.SetTarget(target);
                    Bark(npc, npc.aggroBarks);
                    npc.OnNpcAggro?.Invoke(npc);
                    ChangeCycleType(npc, "combat");
                    return true;
                }
            }
        }
        // Wandering runs only while the NPC stands on an idle step.
        if (npc.wandering && npc.wanderingDistance > 0 && !npc.pfinder.moving && npc.currentActionType == AIActionType.Idle)
        {
            st.wanderClock += Tick;
            if (st.wanderClock >= 1f)
            {
                st.wanderClock -= 1f;
                // wanderingTimer counts whole seconds. With wanderingFrequency 5, a new point is
                // picked about every 5 s of standing idle, and frequencies below 1 count as 1.
                npc.wanderingTimer--;
            }
            if (npc.wanderingTimer <= 0)
            {
                npc.wanderingTimer = Mathf.Max(1, npc.wanderingFrequency);
                SetNpcWalking(npc, true);
                // The point is drawn around the start position rather than the current one, so
                // wandering stays near home.
                npc.pfinder.MoveTo(Utils.RandomPosition(npc.startingPosition, npc.wanderingDistance));
            }
        }
        return false;
    }

    // True when the NPC left combat.
    bool CombatDuties(NPC npc)
    {
        Unit target = npc.attacks.attackTarget;
        if (target == null || target.dead)
        {
            // A missing or dead target is replaced by the nearest hostile in aggro range; an NPC
            // that can't fight simply leaves combat.
            target = npc.canFight ? FindAggroTarget(npc) : null;
            if (target == null)
            {
                LeaveCombat(npc);
                return true;
            }
            npc.attacks.SetTarget(target);
        }
        // This acts as a leash: a returnDistance of 0 or below disables it, and otherwise straying
        // farther than that from the start ends combat.
        if (npc.returnDistance > 0 && Vector3.Distance(npc.transform.position, npc.startingPosition) > npc.returnDistance)
        {
            LeaveCombat(npc);
            return true;
        }
        if (npc.combatBarks.Count > 0)
        {
            npc.combatBarkTimer -= Tick;
            if (npc.combatBarkTimer <= 0)
            {
                // Frequencies under 1 s count as 1 s, so 0.3 gives at most one bark chance per
                // second.
                npc.combatBarkTimer = Mathf.Max(1f, npc.combatBarkFrequency);
                Bark(npc, npc.combatBarks);
            }
        }
        return false;
    }

    /// <summary>
    /// Drops the target and switches to idle, which restarts that cycle at step 0. It then heads
    /// home with walking off when more than one unit away.
    /// </summary>
    void LeaveCombat(NPC npc)
    {
        npc.attacks.SetTarget(null);
        ChangeCycleType(npc, "idle");
        if (Vector3.Distance(npc.transform.position, npc.startingPosition) > 1f)
        {
            SetNpcWalking(npc, false);
            npc.pfinder.MoveTo(npc.startingPosition);
        }
    }

    // Whether the running step is over: steps that move end on arrival, attacks when
    // UnitAttacks finishes them (it calls NextAction), the rest when their time is up.
    bool ActionDone(NPC npc)
    {
        AIAction a = npc.currentAction;
        Unit target = npc.attacks.attackTarget;
        switch (a.actionType)
        {
            case AIActionType.AttackTarget:
                // AttackTarget chases on each update and ends when its time runs out or the target
                // is gone.
                if (target == null || target.dead)
                {
                    return true;
                }
                npc.attacks.Chase(Tick);
                return npc.AIActionTimer <= 0;
            case AIActionType.MeleeAttack:
            case AIActionType.UseAbility:
                // Once the attack timer has run out, a live target is chased. With no live target,
                // the step ends unless the selected ability works without a target.
                if (npc.attacks.attackTimer <= 0)
                {
                    if (target != null && !target.dead)
                    {
                        npc.attacks.Chase(Tick);
                    }
                    else if (npc.attacks.selectedAbility == null || npc.attacks.selectedAbility.requiresTarget)
                    {
                        return true;
                    }
                }
                // A step whose attack never lands gives way after ten seconds.
                return npc.AIActionTimer <= -10f;
            case AIActionType.WalkToLocation:
            case AIActionType.MoveToLocation:
            case AIActionType.ReturnToStart:
                // Ends on arrival or when its time runs out, whichever comes first.
                return !npc.pfinder.moving || npc.AIActionTimer <= 0;
            default:
                return npc.AIActionTimer <= 0;
        }
    }

    void StartAction(NPC npc, AIAction a)
    {
        npc.currentAction = a;
        npc.currentActionType = a.actionType;
        npc.AIActionTimer = a.time;
        if (a.checks.Count > 0 && !CBActions.instance.CheckCBChecks(a.checks, npc))
        {
            // Failing checks zero the timer and skip the step's effect. A step that ends on its
            // timer then moves on at the next update.
            npc.AIActionTimer = 0;
            return;
        }
        Unit target = npc.attacks.attackTarget;
        switch (a.actionType)
        {
            case AIActionType.Idle:
                if (!npc.pfinder.moving)
                {
                    // The idle animation is not forced while the pathfinder moves, so a wander or
                    // walk home keeps its own animation.
                    SetNpcAnimation(npc, npc.animations.GetIdleAnimation());
                }
                break;
            case AIActionType.Chat:
                // lookat must be a Transform object, so a lookat var loaded from XML, which is a
                // string, is passed over.
                if (a.GetVar("lookat") is Transform lookAt && lookAt != null)
                {
                    npc.LookAtPosition(lookAt.position);
                }
                string text = a.GetVarString("chat");
                // A DontShowChat value of 1 hides only the bubble; the animation and actions below
                // still run.
                if (text != "" && a.GetVarInt("DontShowChat") != 1)
                {
                    UI_NPCChatBubbles.instance.AddChatBubble(text, npc.transform, true);
                }
                SetNpcAnimation(npc, a.GetVarInt("animation"), true);
                RunActions(npc, a);
                break;
            case AIActionType.PlayAnimation:
                SetNpcAnimation(npc, a.GetVarInt("animation"), true);
                RunActions(npc, a);
                break;
            case AIActionType.Action:
                RunActions(npc, a);
                break;
            case AIActionType.LookAtTransform:
                if (a.actionTransform != null)
                {
                    npc.LookAtPosition(a.actionTransform.position);
                }
                break;
            case AIActionType.LookAtPosition:
                npc.LookAtPosition(a.actionPosition);
                break;
            case AIActionType.WalkToLocation:
            case AIActionType.MoveToLocation:
                // Walk and Move differ only in the walking flag handed to the pathfinder.
                SetNpcWalking(npc, a.actionType == AIActionType.WalkToLocation);
                npc.pfinder.MoveTo(a.actionPosition);
                break;
            case AIActionType.ReturnToStart:
                // The target is dropped first so that the NPC stops chasing while it heads home.
                npc.attacks.SetTarget(null);
                SetNpcWalking(npc, false);
                npc.pfinder.MoveTo(npc.startingPosition);
                break;
            case AIActionType.RemoveCycle:
                State st = GetState(npc);
                // Checked before removal, since RemoveAll takes every cycle with that name. If no
                // idle cycle remains, ChangeCycleType changes nothing and the removed cycle, still
                // held in State, keeps running.
                bool removedRunning = st.cycle != null && st.cycle.cycleName == a.cycleType;
                npc.AIBehaviour.cycles.RemoveAll(c => c.cycleName == a.cycleType);
                if (removedRunning)
                {
                    ChangeCycleType(npc, "idle");
                }
                break;
            case AIActionType.ChangeCycleType:
                ChangeCycleType(npc, a.cycleType);
                break;
            case AIActionType.SelectSelf:
                npc.attacks.SetTarget(npc);
                break;
            case AIActionType.SelectPlayer:
                npc.attacks.SetTarget(Player.instance);
                break;
            case AIActionType.SelectClosestTarget:
                // Unlike aggro, there is no distance limit here; with no hostile, the current
                // target stays.
                SelectTarget(npc, Hostiles(npc).OrderBy(u => Distance(npc, u)).FirstOrDefault());
                break;
            case AIActionType.SelectRandomTarget:
                // Units that attacked the NPC come first; only when none is alive is any hostile
                // picked.
                var hostiles = npc.attackerUnits.Where(u => u != null && !u.dead).ToList();
                if (hostiles.Count == 0)
                {
                    hostiles = Hostiles(npc).ToList();
                }
                SelectTarget(npc, hostiles.Count > 0 ? hostiles[UnityEngine.Random.Range(0, hostiles.Count)] : null);
                break;
            case AIActionType.SelectNearestAlly:
                // Excludes the NPC itself; Allies already limits the search to 15 units.
                SelectTarget(npc, Allies(npc).Where(u => u != npc).OrderBy(u => Distance(npc, u)).FirstOrDefault());
                break;
            case AIActionType.SelectLowestHealthAlly:
                // Ranks by health fraction, the NPC itself included: 30 of 120 is 0.25 and comes
                // before 50 of 100. Max(1, ...) keeps a zero health stat from dividing by zero.
                SelectTarget(npc, Allies(npc).OrderBy(u => u.currentHealth / Mathf.Max(1f, u.stats.GetStatValue(StatsHandler.StatType.health))).FirstOrDefault());
                break;
            case AIActionType.SelectRandomAlly:
                var allies = Allies(npc).ToList();
                SelectTarget(npc, allies.Count > 0 ? allies[UnityEngine.Random.Range(0, allies.Count)] : null);
                break;
            case AIActionType.AttackTarget:
                SetNpcWalking(npc, false);
                break;
            case AIActionType.MeleeAttack:
                npc.attacks.SetDefaultAbility();
                break;
            case AIActionType.UseAbility:
                int ability = a.GetVarInt("ability");
                // An ability var that is 0 or absent falls back to the NPC's own ability.
                npc.attacks.SelectAbility(ability != 0 ? ability : npc.ability);
                break;
            case AIActionType.MoveBack:
                if (target != null && Distance(npc, target) < npc.tooCloseToAttackDistance)
                {
                    // Moves 5 units straight away from the target on the ground plane. When both
                    // stand on the same spot, it backs off opposite its facing.
                    Vector3 away = npc.transform.position - target.transform.position;
                    away.y = 0;
                    SetNpcWalking(npc, false);
                    npc.pfinder.MoveTo(npc.transform.position + (away.sqrMagnitude > 0 ? away.normalized : -npc.transform.forward) * 5f);
                }
                break;
            case AIActionType.MoveRandomIfStacked:
                if (Stacked(npc))
                {
                    // The walking flag is left as it was for this shuffle.
                    npc.pfinder.MoveTo(Utils.RandomPosition(npc.transform.position, 2f));
                }
                break;
            case AIActionType.RunToRandomLocationAroundTargetIfStacked:
                if (target != null && Stacked(npc))
                {
                    SetNpcWalking(npc, false);
                    // The random point lies around the target, radius 2.5, reached with walking
                    // off.
                    npc.pfinder.MoveTo(Utils.RandomPosition(target.transform.position, 2.5f));
                }
                break;
        }
    }

    #endregion

    #region Helpers

    static float Distance(Unit a, Unit b)
    {
        return Vector3.Distance(a.transform.position, b.transform.position);
    }

    static void SelectTarget(NPC npc, Unit target)
    {
        // A null candidate leaves the current target unchanged.
        if (target != null)
        {
            npc.attacks.SetTarget(target);
        }
    }

    // Another unit stands on this one.
    static bool Stacked(NPC npc)
    {
        // Any other live unit within 0.75 of the NPC counts.
        return UnitHandler.instance.GetUnitsInArea(npc.transform.position, 0.75f).Any(u => u != null && u != npc && !u.dead);
    }

    // The units this NPC fights: the player if it is aggressive, NPCs of its aggro teams and types.
    IEnumerable<Unit> Hostiles(NPC npc)
    {
        // Evaluated lazily, so each enumeration re-reads the player and the active NPC list. The
        // aggressive flag gates only the player; NPCs are hostile through aggroTeams or
        // aggroNpcTypes alone.
        Player p = Player.instance;
        if (p != null && !p.dead && npc.aggressive && !UnitHandler.instance.UnitIsFriendly(npc, p) && !p.buffs.HasBuff(BuffIds.AggroImmunity) && !p.buffs.HasBuff(BuffIds.Hidden)
            && (npc.aggroChecks == null || npc.aggroChecks.Count == 0 || CBActions.instance.CheckCBChecks(npc.aggroChecks, npc)))
        {
            yield return p;
        }
        foreach (NPC n in NPCHandler.instance.activeNpcs)
        {
            if (n != null && n != npc && !n.dead && n.canFight && (npc.aggroTeams.Contains(n.GetTeam()) || npc.aggroNpcTypes.Contains(n.npcTypeId)))
            {
                yield return n;
            }
        }
    }

    IEnumerable<Unit> Allies(NPC npc)
    {
        // Same team within 15 units, the NPC itself included.
        return NPCHandler.instance.activeNpcs.Where(n => n != null && !n.dead && n.canFight && n.GetTeam() == npc.GetTeam() && Distance(npc, n) <= 15f);
    }

    Unit FindAggroTarget(NPC npc)
    {
        // The nearest hostile within aggroDistance, or null when there is none.
        return Hostiles(npc).Where(u => Distance(npc, u) <= npc.aggroDistance).OrderBy(u => Distance(npc, u)).FirstOrDefault();
    }

    // Says one of the barks whose checks pass, each with its rate as the percent chance.
    static void Bark(NPC npc, List<NPCHandler.Bark> barks)
    {
        // Barks are shuffled and tried in turn, so at most one is said per call, possibly none.
        // Range(0, 100) yields 0 to 99, so a rate of 100 always passes and 0 never does.
        foreach (NPCHandler.Bark b in barks.OrderBy(x => UnityEngine.Random.value))
        {
            if ((string.IsNullOrEmpty(b.checks) || CBActions.instance.CheckCBChecks(b.checks, npc)) && UnityEngine.Random.Range(0, 100) < b.rate)
            {
                UI_NPCChatBubbles.instance.AddChatBubble(b.text, npc.transform, true);
                if (b.anim != 0)
                {
                    instance.SetNpcAnimation(npc, b.anim, true);
                }
                return;
            }
        }
    }

    // Runs the step's "actions" with the NPC selected, when its "actionchecks" pass.
    static void RunActions(NPC npc, AIAction a)
    {
        string actions = a.GetVarString("actions");
        if (actions == "")
        {
            return;
        }
        string checks = a.GetVarString("actionchecks");
        // The earlier selection is restored afterwards, so a step run from within other CBActions
        // leaves the caller's selected NPC in place.
        NPC previous = CBActions.instance.selectedNpc;
        CBActions.instance.selectedNpc = npc;
        if (checks == "" || CBActions.instance.CheckCBChecks(checks, npc))
        {
            CBActions.instance.ExecuteCBActions(actions);
        }
        CBActions.instance.selectedNpc = previous;
    }

    #endregion
}
