/*
 * Runs the jail: guards that patrol, chase and catch the player, the player's cell door, and the
 * cell door of another prisoner. In quest 16 phase 4, Start builds a Guard from each child named
 * "Guard…", then spawns an NPC of type 123 for every guard and hooks the door events. Each frame,
 * Update ranks every guard by distance to the player. Within 2 units it catches the player, within
 * 10 it chases, and otherwise it patrols. A catch sets playerCaughtTimer, and when that runs out
 * the player is returned to the cell, hurt and loses a follower. Phase 5 of quest 16 removes every
 * guard, and the cell door is picked from inside or simply walked through from outside, the side
 * judged by the player's z.
 */
using System.Collections.Generic;
using UnityEngine;

public class ThornhillJailHandler : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; the door handlers reach OpenPlayerJailDoor through it.
    /// </summary>
    public static ThornhillJailHandler instance;

    /// <summary>
    /// One patrolling guard: its spawned NPC, its ordered waypoints and two countdowns in seconds,
    /// used as in the citizen patrol.
    /// </summary>
    [System.Serializable]
    public class Guard
    {
        public NPC npc;
        
        /// <summary>
        /// The first waypoint is both the spawn point and the point a guard is reset to.
        /// </summary>
        public List<Transform> guardPositions = new List<Transform>();
        public int currentTargetIndex;
        public float stuckTimer;
        public float updateMovementTimer;

        public Vector3 GetCurrentTargetPosition()
        {
            return guardPositions[currentTargetIndex].position;
        }
    }
    /// <summary>
    /// May already hold entries set in the inspector. Start appends guards built from children, and
    /// every entry gets an NPC.
    /// </summary>
    public List<Guard> guards = new List<Guard>();

    /// <summary>
    /// Seconds left in the caught sequence. While it is above zero, no new catch can start, and the
    /// moment it reaches zero the player is jailed.
    /// </summary>
    public float playerCaughtTimer;

    /// <summary>
    /// Where the player is teleported after being caught.
    /// </summary>
    public GameObject playerCellPosition;
    public Interactable playerCellDoor;

    public Interactable arrenCellDoor;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        // Guards are built from children only when quest 16 is exactly in phase 4.
        if (QuestHandler.instance.getQuestPhase(16) == 4)
        {
            //spawn guards
            foreach(Transform t in this.transform)
            {
                if (t.gameObject.name.StartsWith("Guard"))
                {
                    Guard g = new Guard();
                    // The guard object's direct children, in hierarchy order, become its
                    // waypoints, so each "Guard" object needs at least one child.
                    foreach(Transform t2 in t)
                    {
                        if(t2 != t)
                            g.guardPositions.Add(t2);
                    }

                    guards.Add(g);
                }
            }
        }

        foreach (Guard g in guards)
        {
            // A guard in the list with no waypoints would throw here, because index 0 is read.
            g.npc = NPCHandler.instance.SpawnNpc(123, g.guardPositions[0].transform.position);
            g.npc.customBehaviour = true;
        }

        playerCellDoor.OnInteract += PlayerCellDoorInteract;
        // The plain and the use-item events both end up in OpenPlayerJailDoor when the door is
        // allowed to open.
        playerCellDoor.OnUseItemInteract += PlayerCellDoorInteractUseItem;

        arrenCellDoor.OnInteract += ArrenCellDoorInteract;
        arrenCellDoor.OnUseItemInteract += ArrenCellDoorInteractUseItem;

        // Calls ArrenFollowerTalk by name at once and then every 15 seconds.
        InvokeRepeating("ArrenFollowerTalk", 0, 15);

        // Subscribes to a static event so that phase changes of quest 16 reach this handler.
        QuestHandler.OnQuestUpdate += QuestUpdate;
    }

    void QuestUpdate(QuestHandler.Quest q)
    {
        if(q.questId == 16)
        {
            if(q.currentPhase == 5)
            {
                foreach(Guard g in guards)
                {
                    // Guards are despawned by unique id, and the list is then cleared so Update
                    // has nothing left to chase or catch with.
                    NPCHandler.instance.RemoveNpc(g.npc.uniqueId);
                }
                guards.Clear();
            }
        }
    }

    /// <summary>
    /// In phases 4 and 5, clicking this door opens a dialog with the NPC of type _120 if one
    /// exists; in other phases nothing happens.
    /// </summary>
    void ArrenCellDoorInteract(Interactable i)
    {
        if(QuestHandler.instance.getQuestPhase(DataLists.Quests._16) == 4 || QuestHandler.instance.getQuestPhase(DataLists.Quests._16) == 5)
        {
            if(NPCHandler.instance.GetNpcByTypeId(DataLists.Npcs._120) != null)
            {
                NPCHandler.instance.InteractWithNpc(NPCHandler.instance.GetNpcByTypeId(DataLists.Npcs._120));
            }
        }
    }
    /// <summary>
    /// Acts exactly like ArrenCellDoorInteract and ignores which item was used.
    /// </summary>
    public void ArrenCellDoorInteractUseItem(Interactable i, int itemId)
    {
        if (QuestHandler.instance.getQuestPhase(DataLists.Quests._16) == 4 || QuestHandler.instance.getQuestPhase(DataLists.Quests._16) == 5)
        {
            if (NPCHandler.instance.GetNpcByTypeId(DataLists.Npcs._120) != null)
            {
                NPCHandler.instance.InteractWithNpc(NPCHandler.instance.GetNpcByTypeId(DataLists.Npcs._120));
            }
        }
    }

    /// <summary>
    /// The side of the door is judged by z: above 685.5 counts as inside the cell, and exactly
    /// 685.5 counts as outside.
    /// </summary>
    void PlayerCellDoorInteractUseItem(Interactable i, int itemId)
    {
        Debug.Log("cell door useitem interact");

        //Inside -> open doors from inside
        if (Player.instance.transform.position.z > 685.5f)
        {
            //remembers theare lockpick which can also become a key
            if (itemId == DataLists.Items._321 || itemId == DataLists.Items._320)
            {
                // OpenPlayerJailDoor checks the position again and plays the lockpicking sequence,
                // with sound 604.
                instance.OpenPlayerJailDoor();
                AudioHandler.instance.Play2DSound(604);
            }
            else
            {
                // Items _319 and _323 get a "not the right key" bubble, while any other item gets
                // the locked bubble and sound 603.
                List<int> keyIds = new List<int>();
                keyIds.Add(DataLists.Items._319);
                keyIds.Add(DataLists.Items._323);
                if (keyIds.Contains(itemId))
                {
                    UI_NPCChatBubbles.instance.AddChatBubble("This is not the right key.", i.transform);
                }
                else
                {
                    UI_NPCChatBubbles.instance.AddChatBubble("It's locked.", i.transform);
                    AudioHandler.instance.Play2DSound(603);
                }
            }
            
        }
        else
        {
            // From outside, any item opens the door, the same as a plain click.
            instance.OpenPlayerJailDoor();
            AudioHandler.instance.Play2DSound(607);
        }

        
    }

    /// <summary>
    /// With no item, the door can't be opened from inside, but from outside it opens.
    /// </summary>
    void PlayerCellDoorInteract(Interactable i)
    {
        Debug.Log("cell door interact");

        //Inside -> cant open from inside
        if (Player.instance.transform.position.z > 685.5f)
        {
            UI_NPCChatBubbles.instance.AddChatBubble("It's locked.", playerCellDoor.transform);
            AudioHandler.instance.Play2DSound(603);
        }
        else
        {
            instance.OpenPlayerJailDoor();
            AudioHandler.instance.Play2DSound(607);
        }
    }

    /// <summary>
    /// The branch is chosen by the player's own z, not by the caller, using the same 685.5 boundary
    /// as the door handlers.
    /// </summary>
    public void OpenPlayerJailDoor()
    {
        Debug.Log("Jail door");

        if (Player.instance.transform.position.z > 685.5f)
        {
            playerCellDoor.GetComponent<EasyAnimator>().PlayAnimation(521);
            Player.instance.ShowTemporaryHandItem("Lockpick", 5);



            // Clearing first puts the lockpicking steps at the front of the queue. None of the
            // steps can be cancelled, so the player can't break out of the sequence midway.
            Player.instance.commands.ForceClearCommands();
            Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation()
            {
                canBeCancelled = false,
                animationId = Player.instance.animations.GetIdleAnimation(),
                timer = 0.1f
            });
            // The player walks to a spot just inside the door and turns to face it.
            Player.instance.commands.AddCommand(new PlayerCommands.Command_Move()
            {
                canBeCancelled = false,
                inputPosition = new Vector3(1782.502f, 32.59486f, 686.5998f),
            });
            Player.instance.commands.AddCommand(new PlayerCommands.Command_LookAtPosition()
            {
                canBeCancelled = false,
                pos = new Vector3(1782.005f, 32.59486f, 685.3391f),
                timer = 0.1f
            });
            Player.instance.commands.AddCommand(new PlayerCommands.Command_ShowChatBubble()
            {
                canBeCancelled = false,
                target = playerCellDoor.transform,
                text = "You start picking the lock..."
            });

            // The picking animation 520 is held for 2 seconds between the two bubbles.
            Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation()
            {
                canBeCancelled = false,
                animationId = 520,
                timer = 2f
            });

            Player.instance.commands.AddCommand(new PlayerCommands.Command_ShowChatBubble()
            {
                canBeCancelled = false,
                target = playerCellDoor.transform,
                text = "The door opens!"
            });

            // The forced move ends at z 683.42, below 685.5, so afterwards the player counts as
            // outside.
            Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove()
            {
                canBeCancelled = false,
                pos = new Vector3(1781.25f, 32.59486f, 683.4216f),
                speed = 4f,
                animationId = 14
            });
            Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation()
            {
                canBeCancelled = false,
                animationId = Player.instance.animations.GetIdleAnimation(),
                timer = 0.1f
            });
        }
        else
        {
            // From outside, the door plays animation 519. The steps are added after any commands
            // already queued, and the player walks to z 687.9, inside the cell.
            playerCellDoor.GetComponent<EasyAnimator>().PlayAnimation(519);

            Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation()
            {
                canBeCancelled = false,
                animationId = Player.instance.animations.GetIdleAnimation(),
                timer = 0.1f
            });
            Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove()
            {
                canBeCancelled = false,
                pos = new Vector3(1782.24f, 32.6f, 687.9f),
                speed = 4f,
                lookAtTarget = true,
                animationId = 14
            });
            Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation()
            {
                canBeCancelled = false,
                animationId = Player.instance.animations.GetIdleAnimation(),
                timer = 0.5f
            });
        }

        
    }

    /// <summary>
    /// Activated by OpenPlayerJailEscapeDoor.
    /// </summary>
    public GameObject playerJailEscapeRoutePath;
    public GameObject playerJailEscapeRouteDoor;

    /// <summary>
    /// Shared by all guards, so the "!" bubble and sound 481 play at most once every 5 seconds in
    /// total.
    /// </summary>
    private float guardChatTimer;

    /// <summary>
    /// True only when the player and this handler fall on the same map position according to
    /// Utils.GetMapPos. Guards neither chase nor catch without it.
    /// </summary>
    public bool ActiveCheck()
    {
        return Utils.GetMapPos(Player.instance.transform.position) == Utils.GetMapPos(transform.position);
    }

    void Update()
    {
        // During a cinematic every timer and guard is frozen, since the whole update is skipped.
        if (CinematicMaster3000.instance.CinematicActive())
            return;

        if(guardChatTimer > 0)
        {
            guardChatTimer -= Time.deltaTime;
        }

        if (playerCaughtTimer > 0f)
        {
            playerCaughtTimer -= 1 * Time.deltaTime;

            if(playerCaughtTimer <= 0f)
            {
                // When the timer runs out, the guards go back to their first waypoints so they
                // don't start on top of the player.
                foreach (Guard g in guards)
                {
                    g.npc.transform.position = g.guardPositions[0].position;
                    g.currentTargetIndex = 0;
                }

                // The caught sequence faded to black twice. Here the screen fades back in with the
                // player already in the cell.
                UI_FadeToBlack.instance.FadeOutOfBlack();
                Player.instance.Teleport(playerCellPosition.transform.position);
                CBCameraController.instance.SetCameraRotation(250, 50f);
                Player.instance.commands.ForceClearCommands();
                Player.instance.commands.AddCommand(new PlayerCommands.Command_LookAtPosition()
                {
                    canBeCancelled = false,
                    pos = playerCellPosition.transform.position - new Vector3(2, 0, 5)
                });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation()
                {
                    canBeCancelled = false,
                    animationId = Player.instance.animations.GetIdleAnimation(),
                    timer = 0.5f
                });
                // The player is forced 5 units along z from the cell point with animation 518.
                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove()
                {
                    canBeCancelled = false,
                    pos = playerCellPosition.transform.position + new Vector3(0.5f, 0f, 5),
                    speed = 6,
                    animationId = 518
                });

                // Example: with 37 health, 37 × 0.25 = 9.25, which is truncated to 9 damage; at 3
                // health or less the damage is 0.
                Player.instance.TakeDamage(new DamageHandler.Damage()
                {
                    attackerAccuracy = 100f,
                    damageType = DamageHandler.DamageType.physical,
                    damage = (int)(Player.instance.currentHealth * 0.25f)
                });

                playerCellDoor.GetComponent<EasyAnimator>().PlayAnimation(519);
                AudioHandler.instance.Play2DSound(608);


                // Removes follower 121 from the player's group.
                Player.instance.followers.RemoveFollower(121);
            }
        }

        // Each guard takes one tier per frame, checked in order: catch within 2 units, chase
        // within 10, then patrol.
        foreach(Guard g in guards)
        {
            if (g != null)
            {
                if (g.npc != null)
                {
                    // Buff 13 on the player stops both catching and chasing.
                    if (Vector3.Distance(g.npc.transform.position, Player.instance.transform.position) < 2f
                        && ActiveCheck() && !Player.instance.buffs.HasBuff(13))
                    {
                        // Only the first guard to reach the player starts the sequence; the
                        // 4-second timer blocks any further catch until the jailing runs.
                        if (playerCaughtTimer <= 0f)
                        {
                            playerCaughtTimer = 4f;
                            g.stuckTimer = 20;
                            // Adds buff 2 for 2 seconds. The guard halts, turns to the player and
                            // plays animation 34.
                            Player.instance.buffs.AddBuff(2, 2f);

                            g.npc.pfinder.Stop();
                            g.npc.LookAtPositionSmooth(Player.instance.transform.position);
                            g.npc.animations.PlayAnimation(34);

                            Player.instance.commands.ForceClearCommands();
                            Player.instance.commands.AddCommand(new PlayerCommands.Command_PlaySfx()
                            {
                                canBeCancelled = false,
                                pos = g.npc.transform.position,
                                sfxId = 452
                            });
                            Player.instance.commands.AddCommand(new PlayerCommands.Command_LookAtPosition()
                            {
                                canBeCancelled = false,
                                pos = g.npc.transform.position,
                                timer = 0.5f
                            });
                            Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation()
                            {
                                canBeCancelled = false,
                                animationId = 518,
                                timer = 0.5f
                            });
                            // The queued steps play sound 452, face the guard, play animation 518,
                            // fade to black after 1 second, post a notification, then fade again
                            // over 3 seconds. The 4-second timer then takes over.
                            Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod()
                            {
                                canBeCancelled = false,
                                method = UI_FadeToBlack.instance.FadeToBlack,
                                timer = 1f
                            });
                            Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod()
                            {
                                canBeCancelled = false,
                                method2IdkWhyTheOtherOneDoesntWorkSomeoneTeachMePlsTy = (x) =>
                                {
                                    UI_Notifications.instance.ShowNotification("The guard escorts you to a jail cell");
                                }
                            });
                            Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod()
                            {
                                canBeCancelled = false,
                                method = UI_FadeToBlack.instance.FadeToBlack,
                                timer = 3f
                            });
                        }
                    }
                    else if(Vector3.Distance(g.npc.transform.position, Player.instance.transform.position) < 10f
                        && ActiveCheck() && !Player.instance.buffs.HasBuff(13))
                    {
                        //chase player
                        g.updateMovementTimer -= 1 * Time.deltaTime;
                        // A chasing guard repaths to the player's current position once a second.
                        // Each repath also resets its 20-second stuck budget, so a guard that
                        // keeps chasing is never teleported back.
                        if (g.updateMovementTimer <= 0)
                        {
                            g.updateMovementTimer = 1f;
                            g.stuckTimer = 20f;
                            NPCAI.instance.SetNpcWalking(g.npc, false);
                            g.npc.pfinder.MoveTo(Player.instance.transform.position);

                            // Shares the single guardChatTimer with every other guard.
                            if(guardChatTimer <= 0)
                            {
                                guardChatTimer = 5f;
                                AudioHandler.instance.Play2DSound(481);
                                UI_NPCChatBubbles.instance.AddChatBubble("!", g.npc.transform);
                            }
                        }

                    }
                    else if (Vector3.Distance(g.npc.transform.position, g.GetCurrentTargetPosition()) < 2f || !g.npc.pfinder.moving || g.updateMovementTimer <= 0)
                    {
                        // The patrol works like the town citizens: a new move order on arrival, on
                        // stopping, or every second, with the index wrapped past the last
                        // waypoint.
                        if(Vector3.Distance(g.npc.transform.position, g.GetCurrentTargetPosition()) < 2f)
                        {
                            g.currentTargetIndex++;
                            g.stuckTimer = 20f;
                        }

                        
                        g.updateMovementTimer = 1f;
                        if (g.currentTargetIndex > g.guardPositions.Count-1)
                        {
                            g.currentTargetIndex = 0;
                        }
                        NPCAI.instance.SetNpcWalking(g.npc, true);
                        g.npc.pfinder.MoveTo(g.GetCurrentTargetPosition());
                    }
                    else
                    {
                        g.updateMovementTimer -= 1 * Time.deltaTime;
                        
                    }

                    // Runs down in every tier. After 20 seconds without reaching a waypoint or
                    // repathing, the guard is reset to its first waypoint.
                    g.stuckTimer -= 1 * Time.deltaTime;
                    if (g.stuckTimer <= 0)
                    {
                        g.npc.transform.position = g.guardPositions[0].transform.position;
                        g.currentTargetIndex = 0;
                    }
                }
            }
            
        }
    }

    /// <summary>
    /// Reveals the escape route object and rebuilds the map so the new path is taken into account.
    /// </summary>
    internal void OpenPlayerJailEscapeDoor()
    {
        playerJailEscapeRoutePath.SetActive(true);
        //updates visual path in the level
        FenreTo.RayCasterGrid.instance.ForceUpdateMap();
    }
}
