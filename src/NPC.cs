/*
 * Turns an NPC template, looked up by npcTypeId, into a live unit and runs it through its life.
 * SetupNpc copies template data, spawns the model, scales stats and adds the attack, skill and
 * animation components, then hides the model. A short random delay in Update then completes the
 * late start and schedules DelayedSetup. After that, Tick250 (called from outside) drives combat
 * ticks, buffs and the AI cycle. TakeDamage filters hits and may push the AI into combat, while
 * Death runs the ordered teardown, loot, respawn queueing and removal after the death timer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.UI;
using HighlightPlus;
using UnityEngine;

public class NPC : Unit
{
    /// <summary>
    /// Raised by Interact with this NPC as the argument; nothing happens when no listener is
    /// subscribed.
    /// </summary>
    public event Deleg OnInteract;
    public delegate void Deleg(NPC i);
    /// <summary>
    /// Raised by UseItem with this NPC and the item id that was used on it.
    /// </summary>
    public event DelegUseItem OnUseItem;
    public delegate void DelegUseItem(NPC i, int itemId);

    /// <summary>
    /// Serializable item drop entry: an item id, an inclusive amount range and a chance value.
    /// </summary>
    [Serializable]
    public class Drop
    {
        public int itemId;
        public int minAmount;
        public int maxAmount;
        public float dropChance;
    }

    [Header("NPC Variables")]
    public int uniqueId;
    /// <summary>
    /// Key for the template lookup in SetupNpc, the model resource path, kill counters and the
    /// respawn entry queued on death.
    /// </summary>
    public int npcTypeId;
    public NPCAI.AIActionType currentActionType;
    public bool aggressive;
    public float checkAggroTimer;
    public float customInteractDistance;
    public bool noLeftClickAttack;
    public float AIActionTimer;
    public NPCAI.AIBehaviour AIBehaviour;
    public int currentActionIndex;
    public bool walking;
    public int defaultDialogue;
    /// <summary>
    /// Position stored in the respawn entry that Death queues.
    /// </summary>
    public Vector3 startingPosition;
    public float returnDistance;
    public NPCAI.AIAction currentAction;
    /// <summary>
    /// Name of the active AI cycle; TakeDamage treats the value "idle" as always willing to
    /// retarget and switch to combat.
    /// </summary>
    public string currentAICycleType = "";
    public float chaseTargetTimer;
    public float attackTime;
    public float attackSpeedMultiplier;
    public float attackDelayTime;
    public float projectileAttackDistance;
    public int projectileRate;
    public int wanderingDistance;
    public int patrolWaypointIndex;
    public List<Vector3> patrolWaypoints = new List<Vector3>();
    public List<int> projectile = new List<int>();
    public float tooCloseToAttackDistance;
    public int rotation;
    public float pathTravelDistance;
    public float walkspeed;
    public float pathNotFoundResetTimer;
    public float recalculatePathTimer;
    public bool customBehaviour;
    public int aggroDistance;
    /// <summary>
    /// Counts down in Update while alive and is reset to 0.25 whenever it reaches zero.
    /// </summary>
    public float tickTimer250;
    public string npcName;
    public int respawnTime;
    public bool hasInventory;
    /// <summary>
    /// Set to 5 by Death; Update sinks the body during the last 2 seconds and removes the NPC at
    /// zero.
    /// </summary>
    public float deathTimer;
    public List<int> sfxAttack = new List<int>();
    public List<int> sfxAttackGrunt = new List<int>();
    public List<int> sfxFootsteps = new List<int>();
    public List<int> gfxDeath = new List<int>();
    public List<int> sfxDeath = new List<int>();
    public List<int> sfxTakeHit = new List<int>();
    public List<int> aggroTeams = new List<int>();
    public List<int> aggroNpcTypes = new List<int>();
    public List<int> sfxIdle = new List<int>();
    public bool interactable;
    public int level;
    public List<UI_RightClickMenu.RightClickOption> rightClickOptions = new List<UI_RightClickMenu.RightClickOption>();
    public int gfxAttack;
    public int projectileEndGfx;
    public List<CBActions.CBCheck> aggroChecks = new List<CBActions.CBCheck>();
    /// <summary>
    /// Becomes true once the late-start delay in Update has finished, so that block runs only once.
    /// </summary>
    private bool lateStart;
    public List<NPCHandler.Bark> aggroBarks = new List<NPCHandler.Bark>();
    public List<NPCHandler.Bark> exitDialogueBarks = new List<NPCHandler.Bark>();
    public List<NPCHandler.Bark> combatBarks = new List<NPCHandler.Bark>();
    public List<NPCHandler.Bark> deathBarks = new List<NPCHandler.Bark>();
    public bool wandering;
    public int wanderingFrequency;
    public bool staticNpc;
    public int wanderingTimer;
    public string idleSoundText;

    /// <summary>
    /// Checked by SetupNpc to skip repeat setup; it is set only when the late start completes in
    /// Update.
    /// </summary>
    public bool setup;

    public int ability;
    public string description;
    public GameObject spawnedModel;
    /// <summary>
    /// Random 0.1 to 0.5 second delay set at the end of SetupNpc and counted down in Update.
    /// </summary>
    private float lateStartTimer;
    /// <summary>
    /// When true, Death does not queue a respawn entry for this NPC.
    /// </summary>
    public bool instantiated;
    public Vector3 previousAggroTargetPosition;
    public bool debugModeLog;
    public bool debugModeChat;
    public bool canFight;
    public bool dontRotateOnInteract;
    public bool controlImmune;
    public bool noBonusStars;
    public int shopId;

    /// <summary>
    /// Invoked by Death for every death; OnNpcKilledByPlayer fires only when the player took part
    /// in the kill.
    /// </summary>
    public Action<NPC> OnNpcDeath;
    public Action<NPC> OnNpcAggro;
    public Action<NPC, DamageHandler.Damage> OnNpcKilledByPlayer;
    internal bool disableAttackOption;
    public bool disableDistanceVisibilityCheck;
    public bool importantNpc;
    public float combatBarkFrequency;
    public float combatBarkTimer;

    /// <summary>
    /// Reset to zero at the start of every Update.
    /// </summary>
    public int loopCounter;

    private void Start()
    {
    }

    public void Interact()
    {
        if (OnInteract != null)
            OnInteract(this);
    }

    public void UseItem(int itemId)
    {
        if (OnUseItem != null)
            OnUseItem(this, itemId);
    }

    /// <summary>
    /// Builds the NPC from its template. Later steps read fields set earlier: the model must exist
    /// before markers, pathfinder offset and animations are set, and the stats must be set before
    /// mana, power and health are filled.
    /// </summary>
    public void SetupNpc()
    {
        if (setup)
            return;

        // Base unit setup runs before any template data is copied in.
        SetupUnit();

        NPCHandler.NPCTemplate npc = NPCHandler.instance.getNpcTemplate(npcTypeId);

        AIBehaviour = npc.AIBehaviour.Clone();
        SetTeam(npc.team);
        UnitHandler.instance.RegisterUnit(this);

        defaultDialogue = npc.defaultDialogue;
        returnDistance = npc.returnDistance;

        wanderingDistance = npc.wanderingDistance;
        wandering = npc.wandering;

        // Lists such as sfxIdle, barks and right-click options are assigned by reference, so they
        // are shared with the template rather than copied.
        sfxIdle = npc.sfxIdle;
        idleSoundText = npc.idleSoundText;

        interactable = npc.interactable;
        disableAttackOption = npc.disableAttackOption;

        canFight = npc.canFight;
        controlImmune = npc.controlImmune;
        importantNpc = npc.importantNpc;
        wanderingFrequency = npc.wanderingFrequency;
        staticNpc = npc.staticNpc;

        // Starts the wander countdown at a random point, which staggers NPCs of the same type.
        wanderingTimer = Utils.Random(0, wanderingFrequency + 1);

        // A name or level already set on this instance is kept; only an empty name or a level of 0
        // is filled from the template. Filling the name also renames the GameObject.
        if (npcName == null || npcName == "")
        {
            npcName = npc.npcName;
            name = npc.npcName;
        }

        if (level == 0)
        {
            level = npc.level;
        }

        respawnTime = npc.respawnTime;
        ability = npc.abilityId;
        description = npc.description;
        noBonusStars = npc.noBonusStars;
        dontRotateOnInteract = npc.dontRotateOnInteract;


        rightClickOptions = npc.rightClickOptions;

        // The template height becomes a vertical offset vector on the unit.
        height = new Vector3(0, npc.height, 0);

        // Each overhead icon is added to the HUD with its checks. A "Task" icon also gets a
        // minimap icon, but only if its checks pass at this moment.
        foreach (NPCHandler.OverheadIcon overheadIcon in npc.overheadIcons)
        {
            Assets.Scripts.UI.UI_HUDIcons.instance.Add(overheadIcon.icon, overheadIcon.text, transform, new Vector3(0, 2.5f, 0), overheadIcon.checks);
            if (overheadIcon.icon == "Task" && CBActions.instance.CheckCBChecks(overheadIcon.checks, this))
            {
                UI_Minimap.instance.AddMapIcon(transform, UI_Minimap.MapIconType.task, null, 0, "Task", overheadIcon.checks);
            }
        }

        // Any right-click option named "Trade" adds a shopkeeper HUD icon that uses that option's
        // checks.
        foreach (UI_RightClickMenu.RightClickOption opt in rightClickOptions)
        {
            if (opt.optionName == "Trade")
                Assets.Scripts.UI.UI_HUDIcons.instance.Add("NpcShop", "Shopkeeper", transform, new Vector3(0, 2.5f, 0), opt.checks);
        }

        deathBarks = npc.deathBarks;
        aggroBarks = npc.aggroBarks;

        combatBarkFrequency = npc.combatBarkFrequency;
        // Random starting point between 0 and the bark frequency, so the first combat bark is not
        // in step with other NPCs.
        combatBarkTimer = JalvetraRuntimeUtils.Random(0, combatBarkFrequency);
        combatBarks = npc.combatBarks;
        exitDialogueBarks = npc.exitDialogueBarks;

        shopId = npc.shopId;

        unitTags = npc.unitTags;
        hasInventory = npc.hasInventory;

        spawnedModel = null;

        // A modelId of 0 means the model is named by the type id. For example, type 12 with
        // modelId 0 loads "NPCs/npc_12", and with modelId 40 it loads "NPCs/npc_40". A missing
        // resource falls back to "NPCs/npc_0", and an exception during loading or instantiation
        // produces a cube instead.
        try
        {
            var z = Resources.Load<GameObject>("NPCs/npc_" + (npc.modelId == 0 ? npc.typeId : npc.modelId));
            if (z == null) z = Resources.Load<GameObject>("NPCs/npc_0");
            spawnedModel = Instantiate(z, transform);

            // Outside a cinematic the model gets a FadeInMesh, and matching materials with a
            // _Color property start at alpha 0. Reading renderer.materials gives per-renderer
            // material instances, so only this NPC's model turns transparent.
            if (!CinematicMaster3000.instance.CinematicActive())
            {
                var model = spawnedModel;
                model.AddComponent<FadeInMesh>();
                foreach (Renderer renderer in model.GetComponentsInChildren<Renderer>())
                {
                    foreach (Material material in renderer.materials)
                    {
                        if (material.shader.name == "Jalvetra/Standard" && material.HasProperty("_Color"))
                        {
                            material.color = new Color(material.color.r, material.color.g, material.color.b, 0);
                        }
                    }
                }
            }
        }
        catch
        {
            Debug.Log("Failed to spawn npc " + npc.typeId + ", missing model");
            spawnedModel = GameObject.CreatePrimitive(PrimitiveType.Cube);
        }


        // Adds one QuestMarker component per template marker. A marker height of 0 leaves the
        // component's default offset in place.
        foreach (NPCHandler.NPCTemplate.QuestMarker questMarker in npc.questMarkers)
        {
            QuestMarker c = spawnedModel.AddComponent<QuestMarker>();
            c.questId = questMarker.id;
            c.questPhase = questMarker.phase;
            c.checks = questMarker.checks;
            if (questMarker.height != 0)
            {
                c.offset = new Vector3(0, questMarker.height, 0);
            }
        }

        unitModel = spawnedModel;
        // The pathfinder learns where the model sits relative to the unit's transform.
        pfinder.modelOffset = spawnedModel.transform.localPosition;
        aggroDistance = npc.aggroDistance;
        aggressive = npc.aggressive;
        aggroChecks = npc.aggroChecks;
        attackTime = npc.attackSpeed;
        attackDelayTime = npc.attackDelay;
        sfxAttack = npc.sfxAttack;
        sfxAttackGrunt = npc.sfxAttackGrunt;
        gfxAttack = npc.gfxAttack;
        gfxDeath = npc.gfxDeath;
        sfxTakeHit = npc.sfxTakehit;
        sfxDeath = npc.sfxDeath;
        sfxFootsteps = npc.sfxFootsteps;
        projectileEndGfx = npc.projectileEndGfx;

        // These two values are fixed defaults and do not come from the template.
        tooCloseToAttackDistance = 2;
        attackSpeedMultiplier = 1;

        unitNpc = this;


        aggroTeams = npc.aggroTeams;
        aggroNpcTypes = npc.aggroNpcTypes;
        customInteractDistance = npc.interactDistance;
        noLeftClickAttack = npc.noLeftClickAttack;
        projectile = npc.projectiles;

        projectileAttackDistance = npc.projectileAttackDistance;
        projectileRate = npc.projectileRate;
        // This single type id also gets a DPSDummy component.
        if (npcTypeId == 999)
            gameObject.AddComponent<DPSDummy>();

        // At the template's own level the stats are copied as they are. Otherwise each stat except
        // movement speed is scaled by level / template level and truncated to an int. For example,
        // 200 health on a level 10 template becomes 200 * 15 / 10 = 300 for a level 15 NPC.
        if (level == npc.level)
        {
            foreach (KeyValuePair<StatsHandler.StatType, StatsHandler.Stat> entry in npc.stats.stats)
            {
                stats.SetStat(entry.Key, entry.Value.value);
            }
        }
        else
        {
            foreach (KeyValuePair<StatsHandler.StatType, StatsHandler.Stat> entry in npc.stats.stats)
            {
                if (entry.Key == StatsHandler.StatType.movementSpeed)
                {
                    stats.SetStat(entry.Key, entry.Value.value);
                    continue;
                }

                stats.SetStat(entry.Key, (int) (entry.Value.value * level / npc.level));
            }
        }

        // Mana and special power start full, read from the stats that were just set.
        currentMana = stats.GetStatValue(StatsHandler.StatType.mana);
        currentSpecialPower = stats.GetStatValue(StatsHandler.StatType.power);

        attacks = gameObject.AddComponent<UnitAttacks>();
        attacks.unit = this;
        attacks.defaultAttackDistance = npc.attackDistance;

        // The skill component is set up before the template's levels are applied to it. Health is
        // filled only after that step.
        levels = gameObject.AddComponent<UnitSkills>();
        levels.Setup();

        levels.SetNpcLevels(npc);

        walkspeed = npc.walkspeed;
        pfinder.walkspeed = walkspeed;
        pfinder.rotationSpeed = npc.rotationSpeed;

        currentHealth = stats.GetStatValue(StatsHandler.StatType.health);

        animations = gameObject.AddComponent<UnitAnimations>();
        animations.unit = this;
        animations.startAnim = npc.startAnim;
        animations.anim_attack = npc.anim_attack;
        animations.anim_idle = npc.anim_idle;
        animations.anim_combatidle = npc.anim_combatidle;
        animations.anim_run = npc.anim_run;
        animations.anim_walk = npc.anim_walk;
        animations.anim_stun = npc.anim_stun;
        animations.anim_death = npc.anim_death;
        animations.anim_takeHit = npc.anim_takeHit;
        animations.anim_knockback = npc.anim_knockback;
        animations.anim_talk = npc.anim_talk;

        // Either equipment component on the model switches on humanoid animations.
        if (spawnedModel.GetComponent<CBNPCEQ>() != null || spawnedModel.GetComponent<NpcEquipment>() != null)
            animations.humanoidAnimations = true;
        animations.easyAnimator = GetComponentInChildren<EasyAnimator>();
        // Footsteps go on the animator's object, or on the equipment armature when the model has
        // NpcEquipment. Both paths share the same sound list and unit.
        if (spawnedModel.GetComponent<NpcEquipment>() == null)
        {
            var footsteps = animations.easyAnimator.gameObject.AddComponent<Footsteps>();
            footsteps.footStepSounds = sfxFootsteps;
            footsteps.unit = this;
        }
        else
        {
            var footsteps = spawnedModel.GetComponent<NpcEquipment>().armature.AddComponent<Footsteps>();
            footsteps.footStepSounds = sfxFootsteps;
            footsteps.unit = this;
        }

        // Each appearance slot is randomized only when the template lists options for it; empty
        // lists leave the model's own value.
        var eq = spawnedModel.GetComponent<CBNPCEQ>();
        if (eq != null)
        {
            if (npc.randomizedApperanceGender.Count > 0)
                eq.gender = Utils.PickRandomItemFromList(npc.randomizedApperanceGender);
            if (npc.randomizedApperanceOutfit.Count > 0)
                eq.outfit = Utils.PickRandomItemFromList(npc.randomizedApperanceOutfit);
            if (npc.randomizedApperanceHairstyle.Count > 0)
                eq.hair = Utils.PickRandomItemFromList(npc.randomizedApperanceHairstyle);
            if (npc.randomizedApperanceBeardstyle.Count > 0)
                eq.beard = Utils.PickRandomItemFromList(npc.randomizedApperanceBeardstyle);
            if (npc.randomizedApperanceHeadgear.Count > 0)
                eq.headgear = Utils.PickRandomItemFromList(npc.randomizedApperanceHeadgear);
            if (npc.randomizedApperanceMainhand.Count > 0)
                eq.mainhand = Utils.PickRandomItemFromList(npc.randomizedApperanceMainhand);

            animations.humanoidAnimations = true;
        }

        // The AI starts in the first cycle of the cloned behaviour, so the behaviour needs at
        // least one cycle.
        NPCAI.instance.ChangeCycleType(this, AIBehaviour.cycles[0].cycleName);

        // The model stays hidden here, and Update finishes the setup once this random delay has
        // elapsed.
        lateStartTimer = UnityEngine.Random.Range(0.1f, 0.5f);
        spawnedModel.SetActive(false);
    }

    private void NPCDeath()
    {
    }

    public override void Death(DamageHandler.Damage damage)
    {
        animations.disableAnimations = false;

        // When the dying NPC carries buff 96, it fires projectiles at nearby fighting NPCs.
        // Targets that are tagged 21 or already have buff 97 are skipped. Each target gets buff 97
        // for 10 so it is not hit twice. The projectile's damage applies buff 96 again, so a
        // target that dies under it can pass the effect on.
        if (buffs.HasBuff(96))
        {
            List<NPC> npcs = NPCHandler.instance.GetNearbyNpcs(this, 20).ConvertAll(u => (NPC)u);

            foreach (var npc in npcs)
            {
                if (!npc.Equals(this) && npc.canFight && !npc.unitTags.Contains(21) && !npc.buffs.HasBuff(97))
                {
                    npc.buffs.AddBuff(97, 10);
                    DamageHandler.Damage damage2 = new DamageHandler.Damage
                    {
                        damage = JalvetraRuntimeUtils.Random(50, 100),
                        attackerAccuracy = 500,
                        damageType = DamageHandler.DamageType.magic,
                        attackerUnit = buffs.GetBuff(96).damageDealerUnit,
                        damageEffects = new List<DamageHandler.DamageEffect>
                        {
                            new DamageHandler.DamageEffect
                            {
                                effectType = DamageHandler.DamageEffectType.buff,
                                id = 96,
                                time = 0.5f
                            },
                            new DamageHandler.DamageEffect
                            {
                                effectType = DamageHandler.DamageEffectType.buff,
                                id = 2,
                                time = 2
                            },
                        }
                    };

                    AudioHandler.instance.PlaySound(1098, transform.position);
                    ProjectileHandler.instance.CreateProjectile(58, transform.position + new Vector3(0, 1, 0), npc, damage2, 238, 1097, 10, this);
                    // After each shot, a roll above 70 ends the loop, so the number of targets hit
                    // varies from death to death.
                    if (JalvetraRuntimeUtils.Random() > 70) break;
                }
            }
        }


        // The base unit death runs before all NPC-specific handling.
        base.Death(damage);

        var h = GetComponent<HighlightEffect>();
        if (h != null) h.enabled = false;
        NPC d = this;

        Events.instance.TriggerNpcDeath(d);

        if (spawnedModel.GetComponent<AudioSource>() != null)
            spawnedModel.GetComponent<AudioSource>().enabled = false;

        // Setting the emission rates to zero stops new particles while the existing ones play out.
        foreach (var ps in spawnedModel.GetComponentsInChildren<ParticleSystem>(true))
        {
            var em = ps.emission;
            em.rateOverTime = 0;
            em.rateOverDistance = 0;
        }

        OnNpcDeath?.Invoke(this);

        NPCHandler.instance.NpcDeath(this);
        // Buffs are cleared only after the handler and the death listeners have been notified.
        d.buffs.ForceRemoveAll();

        // Drops the player's attack if it was aimed at this NPC, so the player does not keep
        // targeting a corpse.
        if (Player.instance.attacks.attackTarget != null && Player.instance.attacks.attackTarget.Equals(this))
        {
            Player.instance.attacks.AttemptCancelAttack();
            Player.instance.attacks.SetTarget(null);
        }

        // Picks one death bark at random. It shows only if its checks pass and Utils.Random() is
        // below its rate, and then appears as a chat bubble 0.5 to 1 second later.
        if (d.deathBarks.Count > 0)
        {
            NPCHandler.Bark bark = Utils.PickRandomItemFromList(d.deathBarks);

            if (CBActions.instance.CheckCBChecks(bark.checks, this))
            {
                if (Utils.Random() < bark.rate)
                {
                    DelayedActions.instance.AddAction(new DelayedActions.DelayedAction
                        {actionType = DelayedActions.ActionType.ChatBubble, chat = bark.text, transform = d.transform, timer = JalvetraRuntimeUtils.Random(0.5f, 1f)});
                }
            }
        }

        // The kill counts for the player when the killing unit is a player unit or the player is
        // in attackerUnits. This means a finishing blow from another unit still drops loot if the
        // player hit the NPC earlier.
        if (damage != null && damage.attackerUnit != null)
        {
            bool isPlayer = false;
            if (attackerUnits.Contains(Player.instance))
                isPlayer = true;
            if (damage.attackerUnit.unitPlayer != null || isPlayer)
            {
                DropNpcLoot(damage);

                Events.instance.TriggerNpcKilledByPlayer(d);
                // Records the kill and fires an NpcKilled condition keyed by the type id.
                Scripts.AutoMinerProV4.RecordLine("c NpcKilled id=" + d.npcTypeId);
                Scripts.AutoMinerProV4.instance.TriggerCondition(Scripts.AutoMinerProV4.ConditionType.NpcKilled, d.npcTypeId);

                // Counter names append the id to the prefix. For example, type 12 increments
                // "NpcKillCount12", and a tag 5 increments "NpcTagKillCount5".
                Variables.instance.IncreaseVarInt("NpcKillCount" + npcTypeId);
                foreach (var tag in unitTags)
                {
                    Variables.instance.IncreaseVarInt("NpcTagKillCount" + tag);
                }

                OnNpcKilledByPlayer?.Invoke(this, damage);

                AbilityHandler.instance.NpcKilledByPlayer(this, damage);
                UI_Bestiary.instance.UnlockNpc(d.npcTypeId);

                QuestHandler.instance.NpcDeath(d);
                Traits.instance.NpcKilledByPlayer(d, damage);

                // Range(0, 101) yields 0 to 100, so the roll succeeds on 76 to 100, which is 25 of
                // 101 values. It grants 15 special power only while the player is below 100.
                if (Traits.instance.HasTrait(27) && Player.instance.currentSpecialPower < 100 && UnityEngine.Random.Range(0, 101) > 75)
                {
                    Player.instance.AddSpecialPower(15);
                    GFXHandler.instance.PlayFollowingEffect(32, Player.instance.transform);
                }

                // An attacker with buff 18 gains buff 5 on each kill.
                if (damage.attackerUnit.buffs.HasBuff(18))
                {
                    damage.attackerUnit.buffs.AddBuff(5, 3, 2);
                }
            }
        }


        UI_Healthbars.instance.RemoveUnitHealthBar(this);

        if (RuinsOfEtherlightDungeon.instance != null) RuinsOfEtherlightDungeon.instance.PortalDeath(d);
        // Death ends with the AI set to idle, the collider disabled and a 5 second timer, which
        // Update then counts down.
        NPCAI.instance.ChangeCycleType(d, "idle");
        d.GetComponentInChildren<Collider>().enabled = false;
        d.deathTimer = 5;


        // Only NPCs that are not flagged as instantiated are queued to respawn at their starting
        // position. A respawnTime of 0 or less is stored as -1.
        if (!d.instantiated)
        {
            NPCHandler.instance.respawningNpcs.Add(new NPCHandler.RespawningNpc
            {
                npcTypeId = d.npcTypeId, pos = d.startingPosition, time = d.respawnTime > 0 ? d.respawnTime : -1
            });
            if (npcTypeId == 58)
            {
                Debug.Log("adding respawn " + d.startingPosition.y);
            }
        }

        if (d.sfxDeath.Count != 0)
        {
            AudioHandler.instance.PlaySound(Utils.PickRandomIntFromList(d.sfxDeath), transform.position, 20);
        }
        if (d.gfxDeath.Count != 0)
        {
            GFXHandler.instance.PlayEffect(Utils.PickRandomIntFromList(d.gfxDeath), transform.position);
        }


        // This counter rises on every death, whether or not the player was involved, unlike the
        // NpcKillCount counters.
        Variables.instance.IncreaseVarInt("KC-" + d.npcTypeId);
        NPCAI.instance.SetNpcAnimation(d, d.animations.anim_death, true);


        // Removes the minimap icon in the same priority order DelayedSetup used to add it:
        // aggressive, then fighting, then plain.
        if (aggressive)
            UI_Minimap.instance.RemoveMapIcon(transform, UI_Minimap.MapIconType.aggressiveNpc);
        else if (canFight)
            UI_Minimap.instance.RemoveMapIcon(transform, UI_Minimap.MapIconType.fightingNpc);
        else if (!staticNpc)
            UI_Minimap.instance.RemoveMapIcon(transform, UI_Minimap.MapIconType.npc);
    }

    /// <summary>
    /// Rolls every matching drop table for this NPC, then runs quest loot. It is only called from
    /// Death when the player took part in the kill.
    /// </summary>
    private void DropNpcLoot(DamageHandler.Damage damage)
    {
        if (npcTypeId == DataLists.Npcs._482)
            return;
        // Each bonus star lowers the drop denominator by 15% and is consumed, granting an XP buff,
        // but only when a player unit landed the kill.
        int starValue = BonusStars.instance.GetStarValue(this);
        float starMultiplier = 1;

        if (starValue > 0 && damage.attackerUnit != null && damage.attackerUnit.unitPlayer != null)
        {
            starMultiplier = 1 - starValue * 0.15f;
            BonusStars.instance.AddXpBuff(level, starValue);
            BonusStars.instance.RemoveStar(this);
        }

        // The NPC is exposed as the selected NPC while drop checks run, and cleared afterwards.
        CBActions.instance.selectedNpc = this;

        // A table applies if it names this type id, shares any unit tag, or lists the map cell at
        // the NPC's position. A table that matches in several ways is still rolled only once.
        foreach (LootHandler.DropTable dropTable in LootHandler.instance.dropTables)
        {
            bool tagMatch = false;
            bool mapMatch = false;
            foreach (var tag in unitTags)
            {
                if (dropTable.tags.Contains(tag))
                    tagMatch = true;
            }

            if (dropTable.maps.Contains(Utils.GetMapPos(transform.position)))
                mapMatch = true;

            if (dropTable.npcIds.Contains(npcTypeId) || tagMatch || mapMatch)
            {
                if (CBDebug.instance.debugLootDrops)
                    UI_NPCChatBubbles.instance.AddChatBubble("Droptable: " + dropTable.name, transform, true);

                foreach (LootHandler.DropTableItem drop in dropTable.drops)
                {
                    if (!CBActions.instance.CheckCBChecks(drop.checks, drop))
                    {
                        if (CBDebug.instance.debugLootDrops)
                            UI_NPCChatBubbles.instance.AddChatBubble("Checks failed: " + ItemHandler.instance.GetItem(drop.itemTypeId).itemName, transform, true);
                        continue;
                    }

                    // dropRate acts as a "one in N" value: an item drops when Range(0, chance)
                    // returns 0. For example, dropRate 100 with 2 stars gives a multiplier of 0.7
                    // and a chance of 70, so the odds are 1 in 70. A chance of 0 or 1 always
                    // drops, and a negative product is clamped to 0.
                    int chance = Mathf.Clamp((int) (drop.dropRate * starMultiplier), 0, int.MaxValue);

                    var result = UnityEngine.Random.Range(0, chance);

                    if (result == 0)
                    {
                        // The +1 makes maxAmount inclusive, because the integer Range excludes its
                        // upper bound. The loot lands within 0.25 of the NPC on x and z.
                        LootHandler.instance.CreateLoot(drop.itemTypeId, UnityEngine.Random.Range(drop.minAmount, drop.maxAmount + 1), transform.position + new Vector3(UnityEngine.Random.Range(-0.25f, 0.25f), 0, UnityEngine.Random.Range(-0.25f, 0.25f)), 90, true);

                        var item = ItemHandler.instance.GetItem(drop.itemTypeId);
                        if (item.dropSfx != 0)
                            AudioHandler.instance.PlaySound(item.dropSfx, transform.position);

                        if (CBDebug.instance.debugLootDrops)
                            UI_NPCChatBubbles.instance.AddChatBubble("Drop: " + ItemHandler.instance.GetItem(drop.itemTypeId).itemName + " (" + result + "/" + chance + ")", transform,
                                true);
                    }
                    else
                    {
                        if (CBDebug.instance.debugLootDrops)
                            UI_NPCChatBubbles.instance.AddChatBubble("No Drop: " + ItemHandler.instance.GetItem(drop.itemTypeId).itemName + " (" + result + "/" + chance + ")", transform, true);
                    }
                }
            }
        }

        CBActions.instance.selectedNpc = null;
        QuestHandler.instance.NPCQuestLoot(this);
    }

    private void OnNpcTakeDamage(DamageHandler.Damage damagePacket)
    {
    }

    /// <summary>
    /// NPCs that cannot fight ignore damage entirely. After the base handling, dead NPCs and heals
    /// stop here, so the reactions below apply only to real hits on a living NPC.
    /// </summary>
    public override void TakeDamage(DamageHandler.Damage damagePacket)
    {
        if (!canFight)
            return;
        base.TakeDamage(damagePacket);
        if (dead)
            return;
        NPC a = this;
        if (damagePacket.damageFlags != null && damagePacket.damageFlags.heal)
            return;
        if (damagePacket.attackerUnit != null && damagePacket.attackerUnit.unitPlayer != null)
        {
            NPCVariables.instance.IncreaseVarInt(a.npcTypeId, "playerAttackedCounter");
        }

        // Plays a hit sound on roughly half of hits (a roll of 51 to 100) while the cooldown is at
        // or below zero, then sets the cooldown to 2.
        if (canPlayTakehitSfx <= 0 && UnityEngine.Random.Range(0, 101) > 50 && damagePacket.damage > 0)
        {
            if (damagePacket.damageFlags == null || !damagePacket.damageFlags.heal)
            {
                if (a.sfxTakeHit.Count > 0)
                {
                    canPlayTakehitSfx = 2;
                    AudioHandler.instance.PlaySound(a.sfxTakeHit[UnityEngine.Random.Range(0, a.sfxTakeHit.Count)], transform.position, 10);
                }
            }
        }

        if (damagePacket.modifiedDamage > 0)
        {
            // The take-hit animation plays only when the packet allows one and the NPC is standing
            // still and not in an attack delay. It also needs none of buffs 2, 7 or 82 active, so
            // the animation does not interrupt movement or attacks.
            if (damagePacket.takeHitAnimation != -1)
            {
                if (!a.pfinder.moving && a.attacks.attackDelayTimer <= 0 && !a.buffs.HasBuff(2) && !a.buffs.HasBuff(7) && !a.buffs.HasBuff(82))
                {
                    if (a.animations.GetTakeHitAnimation() != 0)
                        NPCAI.instance.SetNpcAnimation(a, a.animations.GetTakeHitAnimation(), true);
                }
            }
        }

        OnNpcTakeDamage(damagePacket);
        if (a.currentHealth < 1)
            return;
        if (damagePacket.attackerUnit != null && !damagePacket.attackerUnit.Equals(this))
        {
            if (damagePacket.damageFlags != null && damagePacket.damageFlags.heal)
                return;
            // An idle NPC always retargets the attacker, and a busy one does so on a 50/50 roll.
            // It never retargets while its current action is itself choosing a target or using an
            // ability.
            if (a.currentAICycleType == "idle" || Utils.Random() > 50)
            {
                List<NPCAI.AIActionType> a2 = new List<NPCAI.AIActionType>()
                {
                    NPCAI.AIActionType.SelectClosestTarget, NPCAI.AIActionType.SelectRandomTarget,
                    NPCAI.AIActionType.SelectLowestHealthAlly, NPCAI.AIActionType.SelectNearestAlly, NPCAI.AIActionType.SelectPlayer, NPCAI.AIActionType.SelectSelf,
                    NPCAI.AIActionType.SelectRandomAlly, NPCAI.AIActionType.UseAbility
                };

                if (!a2.Contains(a.currentActionType))
                {
                    Debug.Log("Setting target on attack " + a.currentActionType);
                    a.attacks.SetTarget(damagePacket.attackerUnit);
                }
            }

            // Because && binds tighter than ||, an idle NPC always switches to combat. A non-idle
            // NPC switches only on a roll above 50 and only if its cycle can be cancelled. Buff 2
            // blocks the switch in both cases.
            if (a.currentAICycleType == "idle" || Utils.Random() > 50 && NPCAI.instance.GetCurrentCycle(a).canBeCancelled)
            {
                if (!a.buffs.HasBuff(2))
                {
                    NPCAI.instance.ChangeCycleType(a, "combat");
                }
            }
        }
    }

    /// <summary>
    /// Meant to run four times a second from outside: combat and buff ticks for fighting NPCs, then
    /// the AI cycle for a living, active NPC without custom behaviour.
    /// </summary>
    public void Tick250()
    {
        if (canFight)
        {
            BaseCombatTick250();
            buffs.Tick250(0.25f);
        }

        if (!dead)
        {
            if (gameObject.activeInHierarchy)
            {
                if (!customBehaviour)
                {
                    NPCAI.instance.UpdateCycle(this);
                }
            }
        }
    }

    /// <summary>
    /// Runs a few seconds after the late start. It adds a minimap icon (aggressive takes priority
    /// over fighting, then plain) and an outline for interactable or fighting NPCs.
    /// </summary>
    public void DelayedSetup()
    {
        if (aggressive)
            UI_Minimap.instance.AddMapIcon(transform, UI_Minimap.MapIconType.aggressiveNpc, npcName);
        else if (canFight)
            UI_Minimap.instance.AddMapIcon(transform, UI_Minimap.MapIconType.fightingNpc, npcName);
        else if (interactable || canFight)
            UI_Minimap.instance.AddMapIcon(transform, UI_Minimap.MapIconType.npc, npcName);

        if (interactable || canFight)
        {
            UI_HighlightInteractables.instance.AddOutline(this.gameObject);
        }
    }

    /// <summary>
    /// Finishes the late start once, handles the death countdown, and records the current yaw every
    /// frame.
    /// </summary>
    private void Update()
    {
        loopCounter = 0;
        UnitUpdate();

        if (!lateStart)
        {
            if (lateStartTimer > 0)
            {
                lateStartTimer -= Time.deltaTime;
                if (lateStartTimer <= 0)
                {
                    setup = true;
                    lateStart = true;

                    if (canFight)
                    {
                        UI_Healthbars.instance.AddUnitTag(this, gameObject, npcName);
                    }

                    // DelayedSetup is scheduled by name, 2.5 to 4 seconds after the late start.
                    Invoke("DelayedSetup", Utils.Random(2.5f, 4f));

                    // NPCs that are neither interactable nor able to fight get their model
                    // collider turned off.
                    if (!interactable && !canFight)
                    {
                        if (spawnedModel.GetComponent<Collider>() != null)
                        {
                            spawnedModel.GetComponent<Collider>().enabled = false;
                        }
                    }
                }
            }
        }

        if (dead)
        {
            deathTimer -= 1 * Time.deltaTime;

            // With the timer starting at 5, the body stays still for 3 seconds and then sinks 1
            // unit per second. That is about 2 units down before removal.
            if (deathTimer < 2)
            {
                transform.position += new Vector3(0, -1 * Time.deltaTime, 0);
            }

            if (deathTimer <= 0)
            {
                NPCHandler.instance.RemoveNpc(uniqueId);
            }
        }
        else
        {
            tickTimer250 -= 1 * Time.deltaTime;

            if (tickTimer250 <= 0)
            {
                tickTimer250 = 0.25f;
            }
        }

        // The local yaw is stored as a whole number of degrees.
        rotation = (int) transform.localEulerAngles.y;
    }

    /// <summary>
    /// Casts each coordinate to int and then divides by 100, truncating toward zero. For example, x
    /// = 250.7 gives cell 2. Positions from -99 to 99 all fall in cell 0.
    /// </summary>
    internal Vector2 GetMap()
    {
        Vector3 pos = transform.position;

        int x = (int) pos.x / 100;
        int z = (int) pos.z / 100;

        return new Vector2(x, z);
    }
}
