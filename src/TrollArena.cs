/*
 * Runs a four-wave arena fight tied to quest 28, and keeps two trolls sparring while no fight is
 * on. Start spawns the pair and schedules Tick1000 every second and FightingTrolls every three.
 * Tick1000 switches the arena by player distance and drives the waves. Activate resumes at a stage
 * taken from the quest phase. Each wave spawns one foe after a short wait. Its death leads, after
 * a delay, to dialogue, reward and the next wave, and the fourth ends the run. Deactivate removes
 * the foe and resets stage.
 */
using System.Collections.Generic;
using UnityEngine;

public class TrollArena : MonoBehaviour
{
    public static TrollArena instance;

    public bool active;
    public Transform arenaPosition;
    public Transform endPosition;
    public Transform mobStartPos;
    public float arenaRadius;
    /// <summary>
    /// Holds the current wave, from 0 to 3. It reaches 4 only briefly at the end. It selects the
    /// foe in GetNpcId and the dialogue and reward after each wave.
    /// </summary>
    public int stage;

    public NPC currentNpc;
    /// <summary>
    /// Counts the seconds before the next foe spawns. It only counts down while no dialogue is
    /// running.
    /// </summary>
    public int spawnNpcTimer;
    /// <summary>
    /// Counts the seconds from the foe's death to the next stage. 0 means no wait is pending.
    /// </summary>
    public int endStageTimer;
    /// <summary>
    /// Counts the wait between the player's death in the arena and the revive.
    /// </summary>
    public int playerDeadTimer;

    /// <summary>
    /// The sparring pair shown while the arena is idle. Each is null once removed.
    /// </summary>
    public NPC troll1;
    public NPC troll2;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        // Both ticks start after 2 seconds.
        InvokeRepeating("Tick1000", 2f, 1f);
        InvokeRepeating("FightingTrolls", 2f, 3f);

        // Trolls 186 and 187 stand 2 units either side of the arena centre along z and face each
        // other.
        troll1 = NPCHandler.instance.SpawnNpc(186, arenaPosition.position + new Vector3(0f, 0f, 2f));
        troll2 = NPCHandler.instance.SpawnNpc(187, arenaPosition.position + new Vector3(0f, 0f, -2f));
        troll1.LookAtPositionSmooth(troll2.transform.position);
        troll2.LookAtPositionSmooth(troll1.transform.position);
        troll1.customBehaviour = true;
        troll2.customBehaviour = true;
    }

    public bool PlayerIsInArena()
    {
        // Counts as inside only when strictly closer than arenaRadius to the arena centre, the
        // same test Tick1000 uses.
        return Vector3.Distance(Player.instance.transform.position, arenaPosition.position) < arenaRadius;
    }

    /// <summary>
    /// Every 3 seconds. Once the arena is active both sparring trolls are removed; when inactive
    /// a missing troll is spawned back, and otherwise they trade one blow.
    /// </summary>
    void FightingTrolls()
    {
        if (active)
        {
            if (troll1 != null)
            {
                NPCHandler.instance.RemoveNpc(troll1.uniqueId);
                troll1 = null;
            }

            if (troll2 != null)
            {
                NPCHandler.instance.RemoveNpc(troll2.uniqueId);
                troll2 = null;
            }
        }
        else
        {
            // If either troll is missing, only the missing ones are spawned and the pair is turned
            // to face each other. The call then returns, so the blow waits for the next 3-second
            // tick.
            if (troll1 == null || troll2 == null)
            {
                if (troll1 == null)
                    troll1 = NPCHandler.instance.SpawnNpc(186, arenaPosition.position + new Vector3(0f, 0f, 2f));
                if (troll2 == null)
                    troll2 = NPCHandler.instance.SpawnNpc(187, arenaPosition.position + new Vector3(0f, 0f, -2f));
                troll1.LookAtPositionSmooth(troll2.transform.position);
                troll2.LookAtPositionSmooth(troll1.transform.position);
                troll1.customBehaviour = true;
                troll2.customBehaviour = true;
                return;
            }

            bool chatBubble = false;
            // Range(0, 101) yields 0 to 100, so 81–100 gives a 20 in 101 chance of chat bubbles
            // for this exchange.
            if (UnityEngine.Random.Range(0, 101) > 80)
            {
                chatBubble = true;
            }

            // 51–100 is 50 of 101 values, so troll1 attacks slightly less than half the time and
            // troll2 otherwise.
            if (UnityEngine.Random.Range(0, 101) > 50)
            {
                troll1.animations.PlayAnimation(troll1.animations.anim_attack[0], 1f, true);
                if (chatBubble)
                {
                    DelayedActions.instance.AddAction(new DelayedActions.DelayedAction() { actionType = DelayedActions.ActionType.ChatBubble, transform = troll1.transform, timer = 0.1f, chat = "SMASHH!!" });
                }

                // Queued actions are timed from now: the target plays animation 561 at 0.7 s, and
                // effect 54 appears at 0.8 s, 2.25 above the target and one unit along its facing.
                // Bubbles come at 0.1 s and 0.9 s.
                DelayedActions.instance.AddAction(new DelayedActions.DelayedAction() { actionType = DelayedActions.ActionType.PlayAnimation, unit = troll2, timer = 0.7f, animationId = 561 });
                DelayedActions.instance.AddAction(new DelayedActions.DelayedAction() { actionType = DelayedActions.ActionType.PlayGfx, timer = 0.8f, position = troll2.transform.position + new Vector3(0f, 2.25f, 0f) + troll2.transform.forward, gfxId = 54 });

                if (chatBubble)
                {
                    DelayedActions.instance.AddAction(new DelayedActions.DelayedAction() { actionType = DelayedActions.ActionType.ChatBubble, transform = troll2.transform, timer = 0.9f, chat = "Urgh!" });
                }

                // Both trolls return to idle after 2 s, inside the 3-second cycle, so each
                // exchange starts from idle.
                troll1.animations.ResetAnimationToIdle(2f, troll1.animations.anim_attack[0]);
                troll2.animations.ResetAnimationToIdle(2f, troll2.animations.anim_attack[0]);
            }
            else
            {
                troll2.animations.PlayAnimation(troll2.animations.anim_attack[0], 1f, true);
                if (chatBubble)
                {
                    DelayedActions.instance.AddAction(new DelayedActions.DelayedAction() { actionType = DelayedActions.ActionType.ChatBubble, transform = troll2.transform, timer = 0.1f, chat = "SMASHH!!" });
                }

                DelayedActions.instance.AddAction(new DelayedActions.DelayedAction() { actionType = DelayedActions.ActionType.PlayAnimation, unit = troll1, timer = 0.7f, animationId = 561 });
                DelayedActions.instance.AddAction(new DelayedActions.DelayedAction() { actionType = DelayedActions.ActionType.PlayGfx, timer = 0.8f, position = troll1.transform.position + new Vector3(0f, 2.25f, 0f) + troll1.transform.forward, gfxId = 54 });

                if (chatBubble)
                {
                    DelayedActions.instance.AddAction(new DelayedActions.DelayedAction() { actionType = DelayedActions.ActionType.ChatBubble, transform = troll1.transform, timer = 0.9f, chat = "Urgh!" });
                }

                troll1.animations.ResetAnimationToIdle(2f, troll1.animations.anim_attack[0]);
                troll2.animations.ResetAnimationToIdle(2f, troll2.animations.anim_attack[0]);
            }
        }
    }

    void Tick1000()
    {
        // Activate and Deactivate each return at once when already in that state, so only crossing
        // the radius has an effect.
        if (Vector3.Distance(Player.instance.transform.position, arenaPosition.position) < arenaRadius)
        {
            Activate();
        }
        else
        {
            Deactivate();
        }

        if (active)
        {
            //random smash animation
            foreach (var npc in NPCHandler.instance.activeNpcs)
            {
                if (npc != null)
                {
                    if (npc.npcTypeId == 183)
                    {
                        // Each type 183 NPC has an 11 in 101 chance (91–100) per second to play
                        // animation 559, go back to idle after 1.5 s and shout a random line from
                        // the list.
                        if (UnityEngine.Random.Range(0, 101) > 90)
                        {
                            npc.animations.PlayAnimation(559);
                            npc.animations.ResetAnimationToIdle(1.5f, 559);

                            List<string> chats = new List<string>();
                            chats.Add("SMASH HOOMAN!!!");
                            chats.Add("KILL");
                            chats.Add("SMASHHHH!!!");
                            chats.Add("KILL KILL KILL!");
                            chats.Add("EAT BRAINS");
                            chats.Add("FINISH HIM");
                            chats.Add("EAT HUMAN");
                            chats.Add("SMUSH HIM");
                            chats.Add("SMUUUSH!!!");
                            chats.Add("BASH SKULL!");
                            chats.Add("BAAASH!!!");
                            chats.Add("MAKE RED WATER SPLATTER!");
                            chats.Add("WANT SEE BLOOD!");
                            chats.Add("BASH PUNY HOOMAN FACE!");
                            chats.Add("CRUSH SKULL!");
                            chats.Add("BOO");
                            chats.Add("WANT SEE MUSHY BITS!");
                            chats.Add("FEED HOOMAN OWN GUTS!");
                            chats.Add("WANT SEE GUTS!");
                            chats.Add("WANT SEE HOOMAN DIE!");
                            chats.Add("MAKE HOOMAN BONE PUDDLE!");
                            chats.Add("BREAK HUMAN IN TWO");
                            chats.Add("DIE HOOMAN DIE");
                            chats.Add("ME WANT EAT HOOMAN");
                            chats.Add("EAT HOOMAN");
                            chats.Add("WANT HEAR BONES CRUNCH!");
                            chats.Add("CRUNCH PUNY HOOMAN BONES!");
                            chats.Add("HOOMAN GO CRUNCH");
                            chats.Add("WANT HOOMAN GO SPLAT");
                            chats.Add("DO SKULL SMASH!");
                            chats.Add("EAT FLESH OF LOSER!");
                            UI_NPCChatBubbles.instance.AddChatBubble(chats[UnityEngine.Random.Range(0, chats.Count)], npc.transform);
                        }
                    }
                }
            }

            //wave system
            if (Player.instance.dead)
            {
                // The revive only happens while the dead player is still within the radius.
                // playerDeadTimer goes from 0 to 1 on the first tick that sees the death and from
                // 1 to 0 on the next, so the revive comes about one second later.
                if (PlayerIsInArena())
                {
                    if (playerDeadTimer == 0)
                    {
                        playerDeadTimer = 1;
                    }
                    else
                    {
                        playerDeadTimer--;
                        if (playerDeadTimer == 0)
                        {
                            UI_FadeToBlack.instance.FadeOutOfBlack(0.25f);

                            Player.instance.dead = false;
                            Player.instance.pfinder.Stop();
                            Player.instance.animations.PlayAnimation(560, 0.5f, true);
                            // Health and mana are refilled to the stat values before the UI is
                            // refreshed, so the bars show the full amounts.
                            Player.instance.currentHealth = Player.instance.stats.GetStatValue(StatsHandler.StatType.health);
                            Player.instance.currentMana = Player.instance.stats.GetStatValue(StatsHandler.StatType.mana);
                            UI_Healthbars.instance.UpdateUnitHealth(Player.instance);
                            CinematicMaster3000.instance.StartCinematic(22);
                            UI_HUD.instance.UpdateHealth();
                            AudioHandler.instance.Play2DSound(29);
                            Player.instance.health.respawnTimer = 0f;

                            // Deactivate resets stage to 0, but the next Activate sets it again
                            // from the quest 28 phase, so progress kept in the quest carries over.
                            Deactivate();
                            UI_FadeToBlack.instance.FadeOutOfBlack();
                            Player.instance.Teleport(new Vector3(43.43f, 2.338f, 338.87f));
                        }
                    }
                }
            }
            else
            {
                if (spawnNpcTimer > 0)
                {
                    // While dialogue runs, the spawn countdown is paused. Otherwise cinematic 20
                    // starts if none is active. Example: Activate sets 2, so the foe appears on
                    // the second dialogue-free tick.
                    if (!DialogueHandler.instance.dialogueActive)
                    {
                        if (!CinematicMaster3000.instance.CinematicActive())
                        {
                            CinematicMaster3000.instance.StartCinematic(20);
                        }

                        spawnNpcTimer--;
                        if (spawnNpcTimer <= 0)
                        {
                            currentNpc = NPCHandler.instance.SpawnNpc(GetNpcId(), mobStartPos.position);
                            currentNpc.LookAtPositionSmooth(arenaPosition.position);
                        }
                    }
                }
                else
                {
                    if (currentNpc != null)
                    {
                        if (currentNpc.dead)
                        {
                            // The first tick that sees the foe dead sets a 3-second wait and
                            // returns. After that endStageTimer is nonzero, so the wait is not
                            // restarted, even though currentNpc keeps pointing at the dead foe
                            // until the next spawn.
                            if (endStageTimer == 0)
                            {
                                endStageTimer = 3;
                                return;
                            }
                        }
                    }

                    if (endStageTimer > 0)
                    {
                        endStageTimer--;
                        if (endStageTimer <= 0)
                        {
                            // stage counts cleared waves. Example: killing the stage 0 foe makes
                            // stage 1 three ticks after the death is seen, sets a 2-second spawn
                            // wait and plays dialogue 1717.
                            stage++;
                            
                            if (stage == 4)
                            {
                                // After the last wave, stage is reset through Deactivate before
                                // the player is moved to endPosition. Quest 28 only moves to phase
                                // 5 from phase 4.
                                Deactivate();
                                UI_FadeToBlack.instance.FadeOutOfBlack();
                                Player.instance.Teleport(endPosition.position);
                                DialogueHandler.instance.StartDialogue(1730, NPCHandler.instance.GetNpcByTypeId(178));
                                if (QuestHandler.instance.getQuestPhase(28) == 4)
                                {
                                    QuestHandler.instance.UpdateQuest(28, 5);
                                }
                            }
                            else
                            {
                                spawnNpcTimer = 2;

                                int questPhase = QuestHandler.instance.getQuestPhase(28);

                                // Each quest step and reward of item 131 (100, 150, then 250) is
                                // given only when quest 28 is at the phase matching the cleared
                                // wave, so a replay after the quest has moved on gives only the
                                // dialogue.
                                if (stage == 1)
                                {
                                    DialogueHandler.instance.StartDialogue(1717, NPCHandler.instance.GetNpcByTypeId(178));
                                    if (questPhase == 1)
                                    {
                                        QuestHandler.instance.UpdateQuest(28, 2);
                                        UI_Inventory.instance.AddItem(131, 100, true);
                                    }
                                }
                                else if (stage == 2)
                                {
                                    DialogueHandler.instance.StartDialogue(1720, NPCHandler.instance.GetNpcByTypeId(178));
                                    if (questPhase == 2)
                                    {
                                        QuestHandler.instance.UpdateQuest(28, 3);
                                        UI_Inventory.instance.AddItem(131, 150, true);
                                    }
                                }
                                else if (stage == 3)
                                {
                                    DialogueHandler.instance.StartDialogue(1723, NPCHandler.instance.GetNpcByTypeId(178));
                                    if (questPhase == 3)
                                    {
                                        QuestHandler.instance.UpdateQuest(28, 4);
                                        UI_Inventory.instance.AddItem(131, 250, true);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        else
        {
            //random smash animation
            foreach (var npc in NPCHandler.instance.activeNpcs)
            {
                // While idle, type 183 NPCs use the same 11 in 101 chance, but with only two lines
                // to pick from.
                if (npc != null)
                {
                    if (npc.npcTypeId == 183)
                    {
                        if (UnityEngine.Random.Range(0, 101) > 90)
                        {
                            npc.animations.PlayAnimation(559);
                            npc.animations.ResetAnimationToIdle(1.5f, 559);
                            List<string> chats = new List<string>();
                            chats.Add("KILL");
                            chats.Add("SMASHHHH!!!");
                            UI_NPCChatBubbles.instance.AddChatBubble(chats[UnityEngine.Random.Range(0, chats.Count)], npc.transform);
                        }
                    }
                }
            }
        }
    }

    int GetNpcId()
    {
        // Maps the wave to the NPC type to spawn: 0→175, 1→176, 2→174, 3→177. Any other stage
        // falls back to 175.
        if (stage == 0)
        {
            return 175;
        }
        else if (stage == 1)
        {
            return 176;
        }
        else if (stage == 2)
        {
            return 174;
        }
        else if (stage == 3)
        {
            return 177;
        }

        return 175;
    }

    public void Activate()
    {
        // The active check limits this to once per entry. Tick1000 calls it every second while the
        // player is in range.
        if (!active)
        {
            active = true;

            // Calling FightingTrolls now removes the sparring pair at once instead of at its next
            // 3-second tick.
            FightingTrolls();

            spawnNpcTimer = 2;

            int questPhase = QuestHandler.instance.getQuestPhase(28);
            // Phases 2, 3 and 4 resume at stage 1, 2 and 3. Any other phase keeps stage as it is,
            // which is 0 after Deactivate.
            if (questPhase == 2)
            {
                stage = 1;
            }
            if (questPhase == 3)
            {
                stage = 2;
            }
            if (questPhase == 4)
            {
                stage = 3;
            }

            CinematicMaster3000.instance.StartCinematic(21);
            Player.instance.transform.position = new Vector3(59.2f, 2.9f, 361.6f);
            Player.instance.LookAtPositionSmooth(arenaPosition.position);

            // Phase 0 moves to 1, so clearing wave 0 meets the phase 1 check that gives its
            // reward.
            if (QuestHandler.instance.getQuestPhase(28) == 0)
            {
                QuestHandler.instance.UpdateQuest(28, 1);
            }
        }
    }

    void Deactivate()
    {
        // Removes the current foe, if there is one, and resets stage. The timers keep their
        // values, and Activate sets spawnNpcTimer afresh.
        if (active)
        {
            if (currentNpc != null)
            {
                NPCHandler.instance.RemoveNpc(currentNpc.uniqueId);
            }
            active = false;
            stage = 0;
        }
    }

    void Update()
    {
    }
}
