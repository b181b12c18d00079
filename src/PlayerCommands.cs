/*
 * Keeps a per-frame queue of player commands (moves, forced moves, teleports, interactions,
 * attacks, timed effects and callbacks) and runs only the head of the queue each frame. Callers
 * add work through AddCommand, which can replace the whole queue, and Update lazily calls Start on
 * the head, then Update, and removes it once its ended flag is set. Every command reaches the
 * player through the static player field and through the DistanceToTarget helpers at the bottom.
 * The base Command timer gives most simple commands their lifetime: a positive timer counts down
 * and ends the command at zero, while zero means the command ends only on its own condition.
 */
using System;
using System.Collections.Generic;

using FenreTo;

using UnityEngine;

using Scripts;

public class PlayerCommands : MonoBehaviour
{
    /// <summary>
    /// Static, so every nested command reads it without a reference to this component; it is
    /// assigned in Start, and with several PlayerCommands components the last one to run Start
    /// decides which player all commands use.
    /// </summary>
    public static Player player;
    /// <summary>
    /// Index 0 is the running command; the rest wait in order. Both the Update loop and
    /// ClearCommands rely on this.
    /// </summary>
    public List<Command> commandList = new List<Command>();

    void Start()
    {
        player = GetComponent<Player>();
    }

    /// <summary>
    /// Scans the whole queue, not only the head, so a forced move still waiting behind other
    /// commands also counts.
    /// </summary>
    public bool IsForceMoving()
    {
        if (commandList.Count > 0)
            foreach (var c in commandList)
                if (c is Command_ForceMove)
                    return true;

        return false;
    }

    /// <summary>
    /// Unlike IsForceMoving, only the head is checked, so a queued but not yet running move returns
    /// false.
    /// </summary>
    public bool IsMoving()
    {
        if (commandList.Count > 0 && commandList[0] is Command_Move)
            return true;

        return false;
    }

    public bool IsIdle()
    {
        if (commandList.Count == 0)
            return true;

        return false;
    }

    /// <summary>
    /// Sets the flag on the running move, so its next Update calls Start again and requests a fresh
    /// path.
    /// </summary>
    internal void PathMapUpdated()
    {
        if (IsMoving())
        {
            Command_Move move = (Command_Move)commandList[0];
            move.recalculate = true;
        }
    }

    public void AddCommand(Command cmd)
    {
        // The runtime type name, for example the name of Command_Move, is what ends up in cmdName.
        cmd.cmdName = cmd.GetType().ToString();
        if (cmd.overrideQueue)
        {
            // If any queued command has canBeCancelled false, the clear fails and the new command
            // is dropped, not appended.
            if (!ClearCommands(cmd))
                return;
        }
        commandList.Add(cmd);
    }

    public bool QueueCanBeCancelled()
    {
        foreach (Command cmd in commandList)
        {
            if (!cmd.canBeCancelled)
                return false;
        }
        return true;
    }

    /// <summary>
    /// Either ends every queued command or, if one of them refuses cancellation, leaves the whole
    /// queue untouched and returns false. Each command's End receives the command that is replacing
    /// it, and some End overrides act on that, such as Command_Move skipping its idle animation and
    /// autosave.
    /// </summary>
    public bool ClearCommands(Command overridingCommand = null)
    {
        bool canClear = true;

        if (!QueueCanBeCancelled())
            canClear = false;

        if (!canClear)
            return false;

        // Queued commands that never started also get End.
        foreach (Command cmd in commandList)
        {
            cmd.End(overridingCommand);
        }

        // The list is emptied even if an End override returned early to repeat itself, as
        // Command_Interact can.
        commandList.Clear();

        return true;
    }

    internal Command GetCurrentCommand()
    {
        if (commandList.Count > 0)
            return commandList[0];

        return null;
    }

    /// <summary>
    /// Ignores canBeCancelled and passes null to every End, so each command behaves as if it ended
    /// on its own.
    /// </summary>
    public void ForceClearCommands()
    {
        Debug.Log("Clearing commands");
        foreach (Command cmd in commandList)
        {
            cmd.End(null);
        }

        commandList.Clear();
    }

    [System.Serializable]
    public class Command
    {
        public string cmdName;

        public bool started;
        public bool ended;

        public bool overrideQueue;

        /// <summary>
        /// Checked by QueueCanBeCancelled; one false value anywhere in the queue blocks every
        /// overriding AddCommand.
        /// </summary>
        public bool canBeCancelled = true;

        /// <summary>
        /// Seconds until the command ends automatically; zero or below means no automatic end.
        /// </summary>
        public float timer;
        /// <summary>
        /// Counted down by subclasses that delay their action; the base class never reads it.
        /// </summary>
        public float delayTimer;

        /// <summary>
        /// Set once the delayed action has run, so it fires only once while the command lingers
        /// until its timer expires.
        /// </summary>
        public bool actionDone;

        public virtual void Start()
        {
            started = true;
        }

        public virtual void Update()
        {
            // Example: timer 0.6 with a 0.02 s frame takes 30 frames to reach zero, after which
            // End(null) sets ended and the loop removes the command.
            if (timer > 0f)
            {
                timer -= Time.deltaTime;
                if (timer <= 0f)
                {
                    End(null);
                }
            }
        }

        public virtual void ReachedPathEnd()
        {
        }

        public virtual void End(Command overridingCommand)
        {
            ended = true;
        }
    }

    [System.Serializable]
    public class Command_Move : Command
    {
        /// <summary>
        /// The point the caller asked for; exactTargetPosition and targetNodePosition are both
        /// derived from it in Start.
        /// </summary>
        public Vector3 inputPosition;

        public bool disableMarkers;

        public bool alwaysRun;

        public Vector3 exactTargetPosition;
        public Vector3 targetNodePosition;

        /// <summary>
        /// Arrival radius; Start also skips path requests when the player is already this close to
        /// the exact target.
        /// </summary>
        public float customDistance;

        public Transform targetToFollow;

        public float recalculatePathTimer;
        public bool recalculate = false;

        /// <summary>
        /// Animation id captured in Start; End only switches to idle if this is still playing.
        /// </summary>
        public int runAnimation;

        public override void Start()
        {
            base.Start();

            // Start can run again during a move, and alwaysRun is never reset to false here, so
            // once running it stays running.
            if (player.IsInCombat())
            {
                alwaysRun = true;
            }

            exactTargetPosition = inputPosition;

            if (player.buffs.HasBuff(UnitBuffs.BuffType.Dizzy))
            {
                UnitBuffs.Buff b = player.buffs.GetBuff(UnitBuffs.BuffType.Dizzy);

                // Dizzy moves the arrival point up to b.amount on x and z, for example amount 1
                // gives an offset in [-1, 1] on each axis, while the path still heads for the node
                // nearest the real input.
                exactTargetPosition += new Vector3(UnityEngine.Random.Range(-b.amount, b.amount), 0f, UnityEngine.Random.Range(-b.amount, b.amount));
            }

            targetNodePosition = inputPosition;

            Vector3? nearestNode = RayCasterGrid.instance.FindNearestNode(targetNodePosition);
            if (nearestNode != null)
            {
                targetNodePosition = nearestNode.Value;
            }
            else
            {
                // With no grid node near the input, the node target becomes the player's own
                // position, which makes the node-distance check in Update end the move on its next
                // frame.
                targetNodePosition = player.transform.position;
            }

            // Starting or restarting a move closes the shop, bank, crafting, trainer and
            // fast-travel windows, and removes the Stealth, Chilled and Frozen buffs.
            if (ShopHandler.instance.selectedShopId != 0)
            {
                ShopHandler.instance.CloseShop();
            }
            if (UI_Bank.instance.active)
            {
                UI_Bank.instance.Deactivate(null);
            }
            if (UI_Crafting.instance.active)
            {
                UI_Crafting.instance.Close();
            }
            if (UI_Trainer.instance.active)
            {
                UI_Trainer.instance.Deactivate(null);
            }
            if (UI_FastTravel.instance.IsActive())
            {
                UI_FastTravel.instance.Deactivate(null);
            }
            if (player.buffs.HasBuff(UnitBuffs.BuffType.Stealth))
            {
                player.buffs.RemoveBuffs(UnitBuffs.BuffType.Stealth);
            }
            if (player.buffs.HasBuff(UnitBuffs.BuffType.Chilled))
            {
                player.buffs.RemoveBuffs(UnitBuffs.BuffType.Chilled);
            }
            if (player.buffs.HasBuff(UnitBuffs.BuffType.Frozen))
            {
                player.buffs.RemoveBuffs(UnitBuffs.BuffType.Frozen);
            }

            player.musicPlayer.stopPlaying();

            player.CancelLookAt();

            player.attacks.AttemptCancelAttack();
            player.attacks.SetTarget(null);

            player.interact.CancelMoveToInteract();
            player.interact.CancelInteract();

            // A rooted player requests no path and gets only a notification; the move then usually
            // ends on the next Update because the pathfinder is not moving towards a target.
            if (!player.buffs.HasBuff(UnitBuffs.BuffType.Rooted))
            {
                if (Vector3.Distance(player.transform.position, exactTargetPosition) > customDistance)
                {
                    var path = player.pfinder.MoveTo(targetNodePosition);
                    if (!disableMarkers)
                        player.movement.CreatePathIndicator(path);
                    // From here on, arrival is measured against the position the pathfinder
                    // actually chose.
                    targetNodePosition = player.pfinder.targetPos;
                }
            }
            else
            {
                UI_Notifications.instance.ShowNotification("Rooted!");
            }

            // An Interact command anywhere in the queue keeps the item-use state alive, so moving
            // toward a target does not cancel the item being used on it.
            bool keepLooting = false;
            foreach (Command cmd in player.commands.commandList)
            {
                if (cmd is Command_Interact)
                {
                    keepLooting = true;
                    break;
                }
            }

            if (!keepLooting)
            {
                UI_Inventory.instance.CancelUsingItem();
            }

            runAnimation = player.animations.easyAnimator.currentanimationId;

            // When the reachable node ends more than 2 units from the requested point, the path is
            // retried after 2 seconds, in case the map has changed.
            if(Vector3.Distance(inputPosition, targetNodePosition) > 2f)
            {
                recalculatePathTimer = 2f;
            }
        }

        public override void ReachedPathEnd()
        {
            base.ReachedPathEnd();

            End(null);
        }

        public override void Update()
        {
            base.Update();

            if (recalculatePathTimer > 0f)
            {
                recalculatePathTimer -= Time.deltaTime;
                // The retry only happens if the gap is still larger than 2 units when the timer
                // runs out, and the next Start may arm the timer again.
                if(recalculatePathTimer <= 0f && Vector3.Distance(inputPosition, targetNodePosition) > 2f)
                {
                    recalculate = true;
                }
            }

            // Distances ignore height, so slopes do not block arrival; a customDistance of 0 still
            // finishes within 0.1.
            if (DistanceToTargetWithoutHeight(exactTargetPosition) < customDistance
                || DistanceToTargetWithoutHeight(exactTargetPosition) < 0.1f)
            {
                End(null);
                return;
            }
            if (DistanceToTargetWithoutHeight(targetNodePosition) < 0.1f)
            {
                End(null);
                return;
            }

            // A followed transform that drifts more than 0.5 units from the last input position,
            // or a pending recalculation, makes Start run again with the new input.
            if((targetToFollow != null && Vector3.Distance(inputPosition, targetToFollow.position) > 0.5f) || recalculate)
            {
                // Start does not change disableMarkers; the value is saved and written back after
                // Start, around the restart.
                bool disableMarkers = this.disableMarkers;

                if (targetToFollow != null)
                {
                    inputPosition = targetToFollow.position;
                }

                alwaysRun = true;
                recalculate = false;

                Start();

                this.disableMarkers = disableMarkers;
            }

            // Covers blocked, rooted and finished paths: once the pathfinder stops advancing, the
            // move ends.
            if (!player.pfinder.IsMovingTowardsTarget())
            {
                End(null);
            }
        }

        public override void End(Command overridingCommand)
        {
            // Passes null to the base on purpose; the base only sets ended, and the overriding
            // command is still read below.
            base.End(null);
            // Another move taking over keeps the run animation playing, and so does an animation
            // changed since Start, such as an attack or interaction animation; otherwise idle
            // plays, or animation 515 while the Cold buff is on.
            if (!(overridingCommand is Command_Move) && runAnimation == player.animations.easyAnimator.currentanimationId) 
            {
                if (player.buffs.HasBuff(UnitBuffs.BuffType.Cold))
                {
                    player.animations.PlayAnimation(515);
                }
                else
                {
                    player.animations.PlayAnimation(player.animations.GetIdleAnimation());
                }
            }
            player.movement.RemovePathIndicator();
            player.pfinder.Stop();
            // Only a move that ends on its own or through ForceClearCommands triggers an autosave;
            // being replaced by another command does not.
            if (overridingCommand == null)
                SaveHandler.instance.AutoSave(false);
        }
    }

    [System.Serializable]
    public class Command_ForceMove : Command
    {
        public Vector3 pos;
        public float speed;
        public int animationId;
        public int endAnimationId;

        public bool lookAtTarget;
        public Vector3 lookAtPosition;

        public bool fixHeight;

        public override void Start()
        {
            base.Start();

            if (animationId != 0)
            {
                player.animations.PlayAnimation(animationId);
            }
        }

        public override void Update()
        {
            base.Update();

            // Nothing moves until delayTimer has run out; the delay counts down in the else
            // branch.
            if (delayTimer <= 0f)
            {
                if (Vector3.Distance(pos, player.transform.position) < 0.1f)
                {
                    End(null);

                    return;
                }

                // MoveTowards does not overshoot, so with speed 5 and a 0.02 s frame the player
                // moves at most 0.1 units per frame.
                player.transform.position = Vector3.MoveTowards(player.transform.position, pos, speed * Time.deltaTime);

                // After FixHeight changes the player's height, the check on the x-z plane lets the
                // command end even if the 3D distance stays above 0.1.
                if (fixHeight)
                {
                    player.pfinder.FixHeight();
                    if(Utils.V3DistanceWithoutYAxis(pos, player.transform.position) < 0.1f)
                    {
                        End(null);
                    }
                }

                if (lookAtTarget)
                {
                    player.LookAtPositionSmooth(pos);
                }
                else
                {
                    // Vector3.zero means no look direction, so the player cannot be made to face
                    // the world origin this way.
                    if (lookAtPosition != Vector3.zero)
                    {
                        player.LookAtPositionSmooth(lookAtPosition);
                    }
                }

            }
            else
            {
                delayTimer -= (1f * Time.deltaTime);
            }
        }

        public override void End(Command overridingCommand)
        {
            // The end animation plays whatever way the command ends, including timer expiry and
            // being cleared.
            if (endAnimationId != 0)
            {
                player.animations.PlayAnimation(endAnimationId);
            }

            base.End(overridingCommand);
        }
    }

    [System.Serializable]
    public class Command_Teleport : Command
    {
        public Vector3 pos;
        public int animation;

        public override void Start()
        {
            base.Start();

            if (animation != 0)
            {
                player.animations.PlayAnimation(animation);
            }

            if(timer == 0f)
            {
                // A timer left at zero defaults to delay plus 0.1 s, so the teleport happens just
                // before the command ends. Example: delay 1 gives timer 1.1.
                timer = delayTimer + 0.1f;
            }
        }

        public override void Update()
        {
            base.Update();

            if (delayTimer <= 0f && !actionDone)
            {
                actionDone = true;

                // A player already within 0.1 of pos is not teleported, but the action still
                // counts as done.
                if (Vector3.Distance(pos, player.transform.position) > 0.1f)
                {
                    player.Teleport(pos);
                }
            }
            else
            {
                delayTimer -= (1f * Time.deltaTime);
            }
        }
    }

    [System.Serializable]
    public class Command_Interact : Command
    {
        public object target;
        public float customDistance;
        public string customOption;
        public System.Action methodToCall;

        public bool tryRepeat;

        public override void Start()
        {
            base.Start();

            // tryRepeat is taken from the target's repeatOnFinish each time Start runs, including
            // restarts from End.
            if (target is Interactable)
            {
                Interactable i = (Interactable)target;
                if (i.repeatOnFinish)
                {
                    tryRepeat = true;
                }
                else
                {
                    tryRepeat = false;
                }
            }
        }

        public override void Update()
        {
            base.Update();

            if(target is NPC)
            {
                NPC npc = (NPC)target;
                if (!NPCHandler.instance.NpcIsActive(npc.uniqueId))
                {
                    // An inactive NPC is dropped as target; the command then ends only through the
                    // interact-timer check below.
                    target = null;
                }
            }

            if (target != null)
            {
                // Doors use the full 3D distance, while every other target ignores height.
                if (target is Interactable && target is Interactable_Door)
                {
                    float distanceToTarget = DistanceToTarget(target, Player.instance.transform);

                    // The range is at least 1 unit; a larger customDistance widens it.
                    if (distanceToTarget < 1f || distanceToTarget <= customDistance)
                    {
                        if (methodToCall != null)
                        {
                            player.interact.AttemptStartInteract(target, methodToCall, customOption);
                        }
                        else
                        {
                            player.interact.AttemptStartInteract(target, null, customOption);
                        }
                    }

                    player.interact.UpdateInteract();
                }
                else
                {
                    float distanceToTarget = DistanceToTargetWithoutHeight(target, Player.instance.transform);

                    if (distanceToTarget < 1f || distanceToTarget <= customDistance)
                    {
                        if (methodToCall != null)
                        {
                            player.interact.AttemptStartInteract(target, methodToCall, customOption);
                        }
                        else
                        {
                            player.interact.AttemptStartInteract(target, null, customOption);
                        }
                    }

                    player.interact.UpdateInteract();
                }
            }

            // Once the interaction has no target, repeating is turned off, so End finishes
            // normally.
            if(player.interact.interactingTarget == null)
            {
                tryRepeat = false;
            }

            if (player.interact.interactTimer <= 0f)
            {
                End(null);
            }
        }

        public override void End(Command overridingCommand)
        {
            // Returning after Start skips base.End, so ended stays false and the command stays at
            // the head of the queue; a resource repeats only while its health is above 0 and it
            // still accepts interaction.
            if (target is Interactable_Resource)
            {
                Interactable_Resource resource = (Interactable_Resource)target;
                AutoMinerProV4.instance.TriggerCondition(AutoMinerProV4.ConditionType.InteractObject, new object[] { resource.transform.position });
                if (tryRepeat && resource.health > 0 && resource.CanInteract())
                {
                    Start();
                    return;
                }
                player.animations.PlayAnimation(player.animations.GetIdleAnimation());
            }
            else if (target is Interactable)
            {
                Interactable interactable = (Interactable)target;
                if (interactable != null)
                {
                    AutoMinerProV4.instance.TriggerCondition(AutoMinerProV4.ConditionType.InteractObject, new object[] { interactable.transform.position });
                }
                if(tryRepeat && interactable.CanInteract())
                {
                    Start();
                    return;
                }
            }

            // Reached only when no repeat happened; ending the command also cancels any item being
            // used and the interaction itself.
            base.End(null);

            UI_Inventory.instance.CancelUsingItem();
            player.interact.CancelInteract();
        }
    }

    [System.Serializable]
    public class Command_Attack : Command
    {
        public object target;

        public override void Start()
        {
            base.Start();

            // The direct cast throws InvalidCastException if target is not a Unit; a null target
            // passes through as null.
            player.attacks.SetTarget((Unit)target);
        }

        public override void Update()
        {
            base.Update();


            player.attacks.Chase(Time.deltaTime);

            if (player.attacks.attackTarget == null)
            {
                End(null);
            }
        }

        public override void End(Command overridingCommand)
        {
            base.End(null);

            // While an attack swing is still timing out, the reset to idle is scheduled for when
            // attackTimer finishes; otherwise idle plays at once.
            if (player.attacks.attackTimer > 0f)
            {
                player.animations.ResetAnimationToIdle(player.attacks.attackTimer, player.animations.easyAnimator.currentanimationId);
            }
            else
            {
                player.animations.PlayAnimation(player.animations.GetIdleAnimation());
            }
            player.attacks.AttemptCancelAttack();
            player.movement.RemovePathIndicator();
            player.pfinder.Stop();
        }
    }


    [System.Serializable]
    public class Command_ShowNotification : Command
    {
        public string text;

        public override void Start()
        {
            base.Start();

            // Always 0.1 s, overwriting any preset timer, so the notification command takes only a
            // few frames of the queue.
            timer = 0.1f;

            UI_Notifications.instance.ShowNotification(text ?? "");
        }

        public override void Update()
        {
            base.Update();
        }
    }

    [System.Serializable]
    public class Command_ShowChatBubble : Command
    {
        public string text;
        public Transform target;

        public override void Start()
        {
            base.Start();

            // Unlike the notification command, a preset timer is kept here, so callers can hold
            // the queue while the bubble shows.
            if (timer == 0f)
            {
                timer = 0.1f;
            }

            UI_NPCChatBubbles.instance.AddChatBubble(text ?? "", target);
        }

        public override void Update()
        {
            base.Update();
        }
    }

    [System.Serializable]
    public class Command_PlayAnimation : Command
    {
        public int animationId;

        public override void Start()
        {
            base.Start();

            player.animations.PlayAnimation(animationId);

            // delayTimer is not counted down in this class; it only makes the command last longer,
            // for example delay 0.5 holds the queue for 0.6 s after the animation starts.
            if (timer == 0f)
            {
                timer = delayTimer + 0.1f;
            }
        }

        public override void Update()
        {
            base.Update();
        }
    }

    [System.Serializable]
    public class Command_PlayGfx : Command
    {
        public int gfxId;
        public Vector3 pos;

        public override void Start()
        {
            base.Start();

            if (timer == 0f)
            {
                // Timer is delay plus 0.1 s, so the effect fires after the delay and the command
                // ends about 0.1 s later.
                timer = delayTimer + 0.1f;
            }
        }

        public override void Update()
        {
            base.Update();

            // This countdown runs after base.Update, which may already have ended the command on
            // this frame.
            delayTimer -= (1f * Time.deltaTime);
            if (delayTimer <= 0f && !actionDone)
            {
                actionDone = true;
                GFXHandler.instance.PlayEffect(gfxId, pos);
            }
        }
    }

    [System.Serializable]
    public class Command_PlaySfx : Command
    {
        public int sfxId;
        public Vector3 pos;

        public override void Start()
        {
            base.Start();

            if (timer == 0f)
            {
                timer = delayTimer + 0.1f;
            }
        }

        public override void Update()
        {
            base.Update();

            delayTimer -= (1f * Time.deltaTime);
            if (delayTimer <= 0f && !actionDone)
            {
                actionDone = true;

                // A zero position plays the sound without a location.
                if (pos == Vector3.zero)
                {
                    AudioHandler.instance.Play2DSound(sfxId);
                }
                else
                {
                    AudioHandler.instance.PlaySound(sfxId, pos);
                }
            }
        }
    }

    [System.Serializable]
    public class Command_LookAtPosition : Command
    {
        public Vector3 pos;

        public override void Start()
        {
            base.Start();

            if (timer == 0f)
            {
                timer = 1f;
            }

            player.LookAtPositionSmooth(pos);
        }

        public override void Update()
        {
            base.Update();
        }
    }

    [System.Serializable]
    public class Command_CallMethod : Command
    {
        public Vector3 pos;
        public Action method;
        public Action<object[]> method2IdkWhyTheOtherOneDoesntWorkSomeoneTeachMePlsTy;
        
        public override void Start()
        {
            base.Start();

            if (timer == 0f)
            {
                timer = delayTimer + 0.1f;
            }
        }

        public override void Update()
        {
            base.Update();

            delayTimer -= (1f * Time.deltaTime);
            if (delayTimer <= 0f && !actionDone)
            {
                actionDone = true;
                if (method != null)
                {
                    method();
                }
                if (method2IdkWhyTheOtherOneDoesntWorkSomeoneTeachMePlsTy != null)
                {
                    // The second callback is always called with a null argument, after the plain
                    // Action if both are set.
                    method2IdkWhyTheOtherOneDoesntWorkSomeoneTeachMePlsTy(null);
                }
            }
        }
    }

    [System.Serializable]
    public class Command_CreateSimpleProjectile : Command
    {
        public int projectileId;
        public int endGfx;
        public Transform startTransform;
        public Vector3 startPos;
        public Vector3 endPos;
        public int speed;
        public int endSfx;
        public int startSfx;
        public Transform targetTransform;

        public System.Action<ProjectileHandler.Projectile> methodToCallWhenReachedTarget;

        public override void Start()
        {
            base.Start();

            ProjectileHandler.Projectile p = null;

            // With a start transform, the projectile starts 1 unit above it and the start sound
            // plays; the start sound is not played when startPos is used.
            if (startTransform != null)
            {
                if (startSfx != 0)
                {
                    AudioHandler.instance.Play2DSound(startSfx);
                }

                // A target transform takes priority over endPos.
                if (targetTransform != null)
                {
                    p = ProjectileHandler.instance.CreateSimpleProjectile(projectileId, startTransform.position + new Vector3(0f, 1f, 0f), targetTransform, endGfx, endSfx, speed);
                }
                else
                {
                    p = ProjectileHandler.instance.CreateSimpleProjectile(projectileId, startTransform.position + new Vector3(0f, 1f, 0f), endPos, endGfx, endSfx, speed);
                }
            }
            else
            {
                if (targetTransform != null)
                {
                    p = ProjectileHandler.instance.CreateSimpleProjectile(projectileId, startPos, targetTransform, endGfx, endSfx, speed);
                }
                else
                {
                    p = ProjectileHandler.instance.CreateSimpleProjectile(projectileId, startPos, endPos, endGfx, endSfx, speed);
                }
            }
            if(p != null)
            {
                p.methodToCallWhenReachedTarget = methodToCallWhenReachedTarget;
            }

            // The command ends in Start, so the Update loop removes it in the same frame, after
            // one Update call.
            End(null);
        }

        public override void Update()
        {
            base.Update();
        }

    }


    /// <summary>
    /// The from argument is not used; distances are always measured from the static player.
    /// </summary>
    public static float DistanceToTargetWithoutHeight(object o)
    {
        return DistanceToTargetWithoutHeight(o, null);
    }

    public static float DistanceToTargetWithoutHeight(object o, Transform from)
    {
        Vector3 pos = Utils.GetPositionFromObject(o);

        // The player's y is replaced by the target's, so only horizontal distance counts. Example:
        // player (0,5,0) and target (3,0,4) give 5.
        return Vector3.Distance(new Vector3(player.transform.position.x, pos.y, player.transform.position.z), pos);
    }

    public static float DistanceToTarget(object o, Transform from)
    {
        Vector3 pos = Utils.GetPositionFromObject(o);

        return Vector3.Distance(player.transform.position, pos);
    }

    /// <summary>
    /// One command runs per frame. A command that ends during Start or Update is removed in the
    /// same frame, and the next one starts on the next frame.
    /// </summary>
    void Update()
    {
        if (commandList.Count > 0)
        {
            PlayerCommands.Command curCmd = commandList[0];

            if (!curCmd.started)
                curCmd.Start();

            curCmd.Update();

            // Start or Update may have cleared or replaced the queue, so the head is read again
            // before checking ended; this keeps a removed command from taking a new command out of
            // the queue.
            if (commandList.Count > 0)
            {
                curCmd = commandList[0];
            }

            if (curCmd.ended)
            {
                if (commandList.Count > 0)
                {
                    commandList.RemoveAt(0);
                }
            }
        }
    }
}
