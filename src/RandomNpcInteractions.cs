/*
 * Runs short scripted conversations between nearby NPCs, or between one NPC and the player. Start
 * fills simpleChats with a fixed table of conversations, turns each one's check string into
 * CBActions checks, and starts a once-per-second tick that counts cooldowns down. When
 * CheckInteraction is called for an NPC, SimpleNpcChats walks the table in order and takes the
 * first conversation that includes that NPC's type and whose other members are all present, idle
 * and close enough. It turns that conversation into one AI cycle per participating NPC, made of
 * look, animation and chat actions. The conversation then waits out its cooldown, in whole
 * seconds, before it can start again.
 */
using System.Collections.Generic;
using FenreTo;
using UnityEngine;

/// <summary>
/// Component that holds the conversation table and the logic that starts conversations; other code
/// reaches the live copy through the static instance field.
/// </summary>
public class RandomNpcInteractions : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so if a scene holds more than one copy, the component whose Awake runs
    /// last is the one every caller reaches.
    /// </summary>
    public static RandomNpcInteractions instance;

    /// <summary>
    /// Ordered table of conversations. SimpleNpcChats tests entries from front to back and stops at
    /// the first that starts, so the order decides which conversation wins when a type id appears
    /// in several entries. Entries serialized from the inspector stay ahead of the ones Start
    /// appends.
    /// </summary>
    public List<SimpleNpcChat> simpleChats = new List<SimpleNpcChat>();

    void Awake()
    {
        // Set in Awake rather than Start, so other components can reach instance from their own
        // Start onward, even before this component's Start has built the table.
        instance = this;
    }

    /// <summary>
    /// Builds the table first, then compiles each entry's checks, then starts the tick.
    /// CheckInteraction can match nothing until this has run.
    /// </summary>
    void Start()
    {
        // An entry's npcs lists every participant type, and -1 stands for the player, who must
        // then be within interactRange of the starting NPC. Here an NPC of type 279 speaks both
        // lines to a player within 6 units. Because npcs contains -1 and the lines set no
        // lookAtNpcTypeId, the speaker turns toward the player before each line. The cooldown of
        // 60 is counted down by Tick1000 once per second, so the entry rests for about a minute
        // after it starts.
        simpleChats.Add(new SimpleNpcChat
        {
            npcs = new List<int> { 279, -1 },
            interactRange = 6f,
            cooldown = 60,
            chat = new List<NPCChatLine>
            {
                new NPCChatLine { npcTypeId = 279, text = "Hi, sir!" },
                new NPCChatLine { npcTypeId = 279, text = "Got materials to sell?" }
            }
        });
        // With two NPC types, whichever of 107 and 110 is passed to CheckInteraction becomes the
        // starter, and the other must be idle and within 4 units of it. dontShowChatMessage adds a
        // DontShowChat var of 1 to every chat action. The 120-second cooldown belongs to the
        // entry, so it blocks both NPCs from starting this entry again.
        simpleChats.Add(new SimpleNpcChat
        {
            npcs = new List<int> { 107, 110 },
            interactRange = 4f,
            cooldown = 120,
            chat = new List<NPCChatLine>
            {
                new NPCChatLine { npcTypeId = 107, text = "G'day, Bea!", dontShowChatMessage = true },
                new NPCChatLine { npcTypeId = 110, text = "And to you, Marv!", dontShowChatMessage = true },
                new NPCChatLine { npcTypeId = 107, text = "Nice day for business, innit?", dontShowChatMessage = true },
                new NPCChatLine { npcTypeId = 110, text = "Sure is, Marv.", dontShowChatMessage = true }
            }
        });
        // The speaking order here does not follow the order of npcs. Each participant's cycle
        // holds a step for every line in list order: it speaks on lines tagged with its own type
        // and takes listener steps on the others.
        simpleChats.Add(new SimpleNpcChat
        {
            npcs = new List<int> { 132, 114 },
            interactRange = 5f,
            cooldown = 10,
            chat = new List<NPCChatLine>
            {
                new NPCChatLine { npcTypeId = 114, text = "Quack quack?", dontShowChatMessage = true },
                new NPCChatLine { npcTypeId = 132, text = "Quack, quack.", dontShowChatMessage = true },
                new NPCChatLine { npcTypeId = 132, text = "Quack, quack quack!", dontShowChatMessage = true },
                new NPCChatLine { npcTypeId = 114, text = "Quack quack...?", dontShowChatMessage = true },
                new NPCChatLine { npcTypeId = 132, text = "Quack.", dontShowChatMessage = true }
            }
        });
        // A single line with no text but with randomTexts. One of the four strings is picked each
        // time the speaker's cycle is built. The extra pause is worked out from text, which is
        // empty here, so no extra time is added. The 15-unit range only matters for finding the
        // player, because npcs holds just 140 and -1.
        simpleChats.Add(new SimpleNpcChat
        {
            npcs = new List<int> { 140, -1},
            interactRange = 15f,
            cooldown = 10,
            chat = new List<NPCChatLine>
            {
                new NPCChatLine { npcTypeId = 140, dontShowChatMessage = true, randomTexts = new List<string>{"Psst!", "Hey!", "Hey, you!", "Psst! Come here!"} }
            }
        });
        // A long line gets extra time. The third line is 86 characters, so (86 − 30) / 30 ≈ 1.867,
        // times 4 is about 7.47, which rounds to 7, and 7 / 4 gives 1.75. That 1.75 is added to
        // the speaker's reset step and to the listener's idle step for that line.
        simpleChats.Add(new SimpleNpcChat
        {
            npcs = new List<int> { 205, 206 },
            interactRange = 5f,
            cooldown = 10,
            chat = new List<NPCChatLine>
            {
                new NPCChatLine { npcTypeId = 205, text = "What is it with these peasants, Brent?"},
                new NPCChatLine { npcTypeId = 206, text = "What d'ya mean, Rudolph?"},
                new NPCChatLine { npcTypeId = 205, text = "They can't seem to understand! Today's a private event - can't go in without a ticket."},
                new NPCChatLine { npcTypeId = 206, text = "Ah yeah, I know what you mean Rudolph. Peasants just dumb is what it is."},
                new NPCChatLine { npcTypeId = 205, text = "Yeah? Well the next one who starts an argument, I'm just gonna smack 'em."},
                new NPCChatLine { npcTypeId = 206, text = "Fo' sure Rudolph, fo' sure...", }
            }
        });
        // Four NPCs, all of which must be nearby and idle. dontMoveNpcs stops the starter from
        // being pushed back when someone stands within 1 unit. The first line has 60 characters:
        // (60 − 30) / 30 = 1, times 4 is 4, divided by 4 is 1. Adding its pauseTime of 4 gives 5.
        simpleChats.Add(new SimpleNpcChat
        {
            npcs = new List<int> { 250, 251, 252, 253 },
            interactRange = 5f,
            cooldown = 180,
            dontMoveNpcs = true,
            chat = new List<NPCChatLine>
            {
                new NPCChatLine { npcTypeId = 252, text = "So I'm like a maiden in distress, and you've got to save me.", pauseTime = 4f },
                new NPCChatLine { npcTypeId = 250, text = "I will be the knight who saves you!", pauseTime = 3f },
                new NPCChatLine { npcTypeId = 253, text = "No, you're not! This time I'm the brave knight.", pauseTime = 3f },
                new NPCChatLine { npcTypeId = 250, text = "Nuh uh! Besides, you're like a girl.", pauseTime = 3f },
                new NPCChatLine { npcTypeId = 253, text = "So what?! I'm the knight! You can be the evil bandit.", pauseTime = 3f },
                new NPCChatLine { npcTypeId = 251, text = "Wait, what about me?", pauseTime = 3f },
                new NPCChatLine { npcTypeId = 250, text = "You're my squire, and I will not be the bandit!", pauseTime = 3f },
                new NPCChatLine { npcTypeId = 251, text = "Why am I the squire again? I want to be the knight.", pauseTime = 3f },
                new NPCChatLine { npcTypeId = 250, text = "No you can't, cause like... well you don't have a sword!", pauseTime = 3f },
                new NPCChatLine { npcTypeId = 251, text = "You don't have a sword either, that's your mama's kitchen knife!", pauseTime = 3f },
                new NPCChatLine { npcTypeId = 250, text = "Shut up, you're all being mean! If you don't let me be the knight then I'm going home!", pauseTime = 3f },
                new NPCChatLine { npcTypeId = 253, text = "Fine, go home! I don't care!" }
            }
        });
        // checks holds a CBActions condition string. Start compiles it into generatedChecks.
        // SimpleNpcChats refuses to start the entry unless CheckCBChecks accepts it, and the
        // compiled checks are also attached to the entry's actions.
        simpleChats.Add(new SimpleNpcChat
        {
            npcs = new List<int> { 309, -1 },
            interactRange = 10f,
            cooldown = 10,
            checks = "Quest=56-5-5",
            chat = new List<NPCChatLine>
            {
                new NPCChatLine { npcTypeId = 309, text = "Grab some weapons and plate from the armory, m'lord!" }
            }
        });
        // Uses the same condition string as the previous entry. The 20-unit range is the limit for
        // finding the player, but the starter must also be within 25 units of the player, which is
        // checked separately.
        simpleChats.Add(new SimpleNpcChat
        {
            npcs = new List<int> { 548, -1 },
            interactRange = 20f,
            cooldown = 10,
            checks = "Quest=56-5-5",
            chat = new List<NPCChatLine>
            {
                new NPCChatLine { npcTypeId = 548, text = "Is it true? Is Goldbridge really attacking?" },
                new NPCChatLine { npcTypeId = 548, text = "My lord, we're in no position to defend ourselves! Please keep us safe." }
            }
        });
        // Seven NPC types, any of which can start the entry; the other six must be idle and within
        // 100 units of the starter. The starter still needs the player within 25 units. A cooldown
        // of 0 lets the entry start again as soon as its conditions hold. Every line names 551 as
        // the look target, including those spoken by 551. Only the first line lets listeners turn
        // toward the speaker.
        simpleChats.Add(new SimpleNpcChat
        {
            npcs = new List<int> { 545, 546, 547, 548, 549, 550, 551 },
            interactRange = 100f,
            cooldown = 0,
            dontMoveNpcs = true,
            checks = "Quest=56-1-3",
            chat = new List<NPCChatLine>
            {
                new NPCChatLine { npcTypeId = 551, lookAtNpcTypeId = 551, text = "This is nothing but pure slander!" },
                new NPCChatLine { npcTypeId = 547, lookAtNpcTypeId = 551, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "My lands belong strictly to me, that's how feudalism works!" },
                new NPCChatLine { npcTypeId = 546, lookAtNpcTypeId = 551, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "You can't let our finest city be governed by a tyrant!" },
                new NPCChatLine { npcTypeId = 545, lookAtNpcTypeId = 551, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "Hear, hear...!" },
                new NPCChatLine { npcTypeId = 551, lookAtNpcTypeId = 551, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "Slander!" },
                new NPCChatLine { npcTypeId = 548, lookAtNpcTypeId = 551, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "Children, all of you." },
                new NPCChatLine { npcTypeId = 550, lookAtNpcTypeId = 551, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "Husband, say something." },
                new NPCChatLine { npcTypeId = 549, lookAtNpcTypeId = 551, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "Yes, erm... Think of us traders!" },
                new NPCChatLine { npcTypeId = 550, lookAtNpcTypeId = 551, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "Yes, think of the economy you fools!" },
                new NPCChatLine { npcTypeId = 547, lookAtNpcTypeId = 551, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "Ridiculous!" },
                new NPCChatLine { npcTypeId = 546, lookAtNpcTypeId = 551, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "You're ridiculous, you stuffed up old buffoon!" },
            }
        });
        // Long single-speaker entry with the player. The anim values are passed straight through
        // as the talk animation. With dontResetAnimation set, no step returning to idle follows
        // those lines, so the given animation is left playing into the next line.
        simpleChats.Add(new SimpleNpcChat
        {
            npcs = new List<int> { 431, -1 },
            interactRange = 5f,
            cooldown = 10,
            chat = new List<NPCChatLine>
            {
                new NPCChatLine { npcTypeId = 431, text = "AHHHHHHHHHHHH?" },
                new NPCChatLine { npcTypeId = 431, text = "Look at what I can do!", anim = 653, dontResetAnimation = true},
                new NPCChatLine { npcTypeId = 431, text = "Lookit! I said lookit!", anim = 654, dontResetAnimation = true},
                new NPCChatLine { npcTypeId = 431, text = "Look at meeeeeee!", anim = 655, dontResetAnimation = true},
                new NPCChatLine { npcTypeId = 431, text = "Hey. Hey. Hey. HEY. HEY!"},
                new NPCChatLine { npcTypeId = 431, text = "I'm a wolf! AARRROOOOOOO!"},
                new NPCChatLine { npcTypeId = 431, text = "I'm a bear! RAWR!"},
                new NPCChatLine { npcTypeId = 431, text = "Watch this!", anim = 658, dontResetAnimation = true},
                new NPCChatLine { npcTypeId = 431, text = "Watch me!", anim = 656, dontResetAnimation = true},
                new NPCChatLine { npcTypeId = 431, text = "Come look at this!", anim = 657, dontResetAnimation = true},
                new NPCChatLine { npcTypeId = 431, text = "*Shrill screaming*", anim = 117, dontResetAnimation = true},
                new NPCChatLine { npcTypeId = 431, text = "*Screaming intensifies*", anim = 117, dontResetAnimation = true},
                new NPCChatLine { npcTypeId = 431, text = "WAAAAH! I stepped in something!", pauseTime = 5f},
                new NPCChatLine {npcTypeId = 431, text = "What are you doing?", pauseTime = 5f},
                new NPCChatLine {npcTypeId = 431, text = "What's that do?", pauseTime = 5f},
                new NPCChatLine {npcTypeId = 431, text = "What's your name?" },
                new NPCChatLine {npcTypeId = 431, text = "Wanna play a game?"},
                new NPCChatLine {npcTypeId = 431, text = "That's a dumb name." },
                new NPCChatLine {npcTypeId = 431, text = "Your face is ugly?" },
                new NPCChatLine {npcTypeId = 431, text = "How old are you?" },
                new NPCChatLine {npcTypeId = 431, text = "Where do babies come from?" },
                new NPCChatLine {npcTypeId = 431, text = "I bet my dad can beat you up." },
                new NPCChatLine {npcTypeId = 431, text = "My dad can fix anything." },
                new NPCChatLine {npcTypeId = 431, text = "What do you want to be when you grow up?" },
                new NPCChatLine {npcTypeId = 431, text = "HEY! LISTEN!" },
                new NPCChatLine {npcTypeId = 431, text = "*Indecipherable gibberish*" }
            }
        });
        // A quest-gated pair. The NPCs stay where they stand (dontMoveNpcs), and on every line the
        // listener keeps its own facing instead of turning to the speaker.
        simpleChats.Add(new SimpleNpcChat
        {
            npcs = new List<int> { 321, 322 },
            interactRange = 5f,
            cooldown = 45,
            dontMoveNpcs = true,
            checks = "Quest=16-3-3",
            chat = new List<NPCChatLine>
            {
                new NPCChatLine { npcTypeId = 322, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "It doesn't seem right...", pauseTime = 3f },
                new NPCChatLine { npcTypeId = 322, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "Arren saved a lot of people during the plague, some I knew.", pauseTime = 3f  },
                new NPCChatLine { npcTypeId = 321, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "Consorting with the witch is treason, it's simple.", pauseTime = 3f  },
                new NPCChatLine { npcTypeId = 321, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "A wolf in sheep's clothing is what he was, who knows what he did.", pauseTime = 3f  },
                new NPCChatLine { npcTypeId = 321, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "Maybe he healed people, but also secretly infected them!", pauseTime = 3f  },
                new NPCChatLine { npcTypeId = 322, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "Why would he spread the plague if he was looking to cure it?", pauseTime = 3f  },
                new NPCChatLine { npcTypeId = 322, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "It makes no sense, Peter.", pauseTime = 3f  },
                new NPCChatLine { npcTypeId = 321, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "Don't try to make sense of evil, Alice, it often doesn't.", pauseTime = 3f  },
                new NPCChatLine { npcTypeId = 321, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "Arren was clearly a dangerous man and he was put where he belongs, that's the end of it.", pauseTime = 3f  },
                new NPCChatLine { npcTypeId = 322, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "But...", pauseTime = 1f  },
                new NPCChatLine { npcTypeId = 321, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "There are no 'buts', Alice! That's the end of it." }
            }
        });
        // "Fresh fish, sir?" is under 30 characters, so no extra pause is derived and the line's
        // steps use only their fixed times. A 5-second cooldown lets it repeat often.
        simpleChats.Add(new SimpleNpcChat
        {
            npcs = new List<int> { 465, -1 },
            interactRange = 5f,
            cooldown = 5,
            chat = new List<NPCChatLine>
            {
                new NPCChatLine { npcTypeId = 465, text = "Fresh fish, sir?" }
            }
        });    
        // Several identical short lines from one speaker. Each becomes its own talk animation and
        // chat step in the same cycle.
        simpleChats.Add(new SimpleNpcChat
        {
            npcs = new List<int> { 466, -1 },
            interactRange = 5f,
            cooldown = 5,
            chat = new List<NPCChatLine>
            {
                new NPCChatLine { npcTypeId = 466, text = "Hey, you!" },
                new NPCChatLine { npcTypeId = 466, text = "Come here!" },
                new NPCChatLine { npcTypeId = 466, text = "Hey, hey!" },
                new NPCChatLine { npcTypeId = 466, text = "Buy this!" },
                new NPCChatLine { npcTypeId = 466, text = "Hey!" },
                new NPCChatLine { npcTypeId = 466, text = "Buy this!" },
                new NPCChatLine { npcTypeId = 466, text = "And this!" }
            }
        });
        // The first line has no text, so the speaker gets only a one-second animation step using
        // its idle animation, then the reset step with 1 + 1 added. dontRotateTalkerNpc skips
        // turning on that line only. The later lines turn the speaker toward an NPC type that is
        // not in npcs; the look target is found through NPCHandler, not in the participant list.
        simpleChats.Add(new SimpleNpcChat
        {
            npcs = new List<int> { 280, -1 },
            interactRange = 15f,
            cooldown = 5,
            chat = new List<NPCChatLine>
            {
                new NPCChatLine {npcTypeId = 280, dontRotateTalkerNpc = true, pauseTime = 1f},
                new NPCChatLine {npcTypeId = 280, lookAtNpcTypeId = 1720, text = "Look, it didn't mean anything...", pauseTime = 2f},
                new NPCChatLine {npcTypeId = 280, lookAtNpcTypeId = 1720, text = "Please just come inside.", pauseTime = 2f},
                new NPCChatLine {npcTypeId = 280, lookAtNpcTypeId = 1720, text = "Let's talk about this.", pauseTime = 2f},
                new NPCChatLine {npcTypeId = 280, lookAtNpcTypeId = 1720, text = "Will you just stop hacking the trees for one second?!", pauseTime = 2f},
                new NPCChatLine {npcTypeId = 280, lookAtNpcTypeId = 1720, text = "Look... I didn't mean for it to happen... It's just...",pauseTime = 2f},
                new NPCChatLine {npcTypeId = 280, lookAtNpcTypeId = 1720, text = "Sometimes it's not working, you and I...", pauseTime = 2f},
                new NPCChatLine {npcTypeId = 280, lookAtNpcTypeId = 1720, text = "Oh, what am I saying? I don't know...",pauseTime = 2f},
                new NPCChatLine {npcTypeId = 280, lookAtNpcTypeId = 1720, text = "I'm lonely... you aren't there for me...", pauseTime = 2f},
                new NPCChatLine {npcTypeId = 280, lookAtNpcTypeId = 1720, text = "What do you expect from me...? That I...",pauseTime = 2f},
                new NPCChatLine {npcTypeId = 280, lookAtNpcTypeId = 1720, text = "Yes fine, there's someone else! I've fallen in love with someone else!", pauseTime = 2f},
                new NPCChatLine {npcTypeId = 280, lookAtNpcTypeId = 1720, text = "That's it? Have you nothing to say?!", pauseTime = 2f},
                new NPCChatLine {npcTypeId = 280, lookAtNpcTypeId = 1720, text = "If you'd just stop chopping the trees and talk to me.",pauseTime = 2f},
                new NPCChatLine {npcTypeId = 280, lookAtNpcTypeId = 1720, text = "Why won't you just talk to me? Please...?"}
            }
        });
        // "Hey, you can't move that there!" has 31 characters: 1 / 30 × 4 ≈ 0.13, which rounds to
        // 0, so only the line's own pauseTime of 2 is used. Lines need at least 34 characters
        // before a quarter second is added.
        simpleChats.Add(new SimpleNpcChat
        {
            npcs = new List<int> { 275, 276 },
            interactRange = 15f,
            cooldown = 5,
            chat = new List<NPCChatLine>
            {
                new NPCChatLine {npcTypeId = 276, text = "Hey, you can't move that there!", pauseTime = 2f},
                new NPCChatLine {npcTypeId = 275, text = "Yu'uh!", pauseTime = 2f},
                new NPCChatLine {npcTypeId = 276, text = "Nu'uuuh!!", pauseTime = 5f},
                new NPCChatLine {npcTypeId = 275, text = "Yess I win, again!", pauseTime = 2f},
                new NPCChatLine {npcTypeId = 276, text = "You aren't playing fair!", pauseTime = 2f},
                new NPCChatLine {npcTypeId = 275, text = "No, you just don't know how to play.", pauseTime = 5f},
                new NPCChatLine {npcTypeId = 276, text = "That's it! I'm not playing anymore!", pauseTime = 2f},
                new NPCChatLine {npcTypeId = 275, text = "Oh come on, don't quit!", pauseTime = 2f},
                new NPCChatLine {npcTypeId = 275, text = "I swear, you're such a baby sometimes."}
            }
        });
        // Each line names the other participant as the look target, so the speaker turns to its
        // partner instead of the player; npcs has no -1 here.
        simpleChats.Add(new SimpleNpcChat
        {
            npcs = new List<int> { 299, 300 },
            interactRange = 5f,
            cooldown = 45,
            chat = new List<NPCChatLine>
            {
                new NPCChatLine {npcTypeId = 299, lookAtNpcTypeId = 300, text = "So have you heard about these things called stocks and bonds?", pauseTime = 2f},
                new NPCChatLine {npcTypeId = 300, lookAtNpcTypeId = 299, text = "Oh yes, they can be quite profitable, I believe.", pauseTime = 5f},
                new NPCChatLine { npcTypeId = 300, lookAtNpcTypeId = 299, text = "So, I met this one fellow who refused to trade in anything other than gems or gold. Pretentious snob, I say.", pauseTime = 2f},
                new NPCChatLine { npcTypeId = 299, lookAtNpcTypeId = 300, text = "Indeed, I recently started accepting these paper notes called money. The future's in them.", pauseTime = 2f},
                new NPCChatLine { npcTypeId = 300, lookAtNpcTypeId = 299, text = "Oh really? But isn't that a bit risky?", pauseTime = 2f},
                new NPCChatLine { npcTypeId = 299, lookAtNpcTypeId = 300, text = "Nah, I'm just ahead of the curve. Give it a few decades, it'll catch on for sure.", pauseTime = 2f},
                new NPCChatLine { npcTypeId = 300, lookAtNpcTypeId = 299, text = "But how do you protect against forgery and such?", pauseTime = 2f},
                new NPCChatLine { npcTypeId = 299, lookAtNpcTypeId = 300, text = "Oh, um... That's not really a problem, erm... just something alarmists point out.", pauseTime = 5f},
                new NPCChatLine { npcTypeId = 299, lookAtNpcTypeId = 300, text = "So, um... Are you more of whiskey or a wine person?", pauseTime = 2f},
                new NPCChatLine { npcTypeId = 300, lookAtNpcTypeId = 299, text = "Oh no, I don't drink.", pauseTime = 2f},
                new NPCChatLine { npcTypeId = 299, lookAtNpcTypeId = 300, text = "Ah yeah, me neither really.", pauseTime = 2f},
                new NPCChatLine { npcTypeId = 299, lookAtNpcTypeId = 300, text = "Unless, you know... it's a work event.", }
            }
        });
        // Every line sets dontRotateTalkerNpc, so the speaker's turning block is skipped and the
        // lookAtNpcTypeId values are never read. The listener keeps its facing because of the
        // other flag.
        simpleChats.Add(new SimpleNpcChat
        {
            npcs = new List<int> { 338, 339 },
            interactRange = 5f,
            cooldown = 45,
            chat = new List<NPCChatLine>
            {
                // Ranger's Been Told
                new NPCChatLine {npcTypeId = 339, lookAtNpcTypeId = 338, dontRotateTalkerNpc = true, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "What do you trade in, then?", pauseTime = 2f},
                new NPCChatLine {npcTypeId = 338, lookAtNpcTypeId = 339, dontRotateTalkerNpc = true, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "A bit of this that, y'know?", pauseTime = 2f},
                new NPCChatLine {npcTypeId = 338, lookAtNpcTypeId = 339, dontRotateTalkerNpc = true, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "Yeah, made a hefty sum selling pelts recently.", pauseTime = 2f},
                new NPCChatLine {npcTypeId = 338, lookAtNpcTypeId = 339, dontRotateTalkerNpc = true, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "Pretty easy stuff when you know what you're doing, actually.", pauseTime = 2f},
                new NPCChatLine {npcTypeId = 338, lookAtNpcTypeId = 339, dontRotateTalkerNpc = true, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "Could give you some tips, if you're interested, y'know...", pauseTime = 2f},
                new NPCChatLine {npcTypeId = 339, lookAtNpcTypeId = 338, dontRotateTalkerNpc = true, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "How sweet, but I think I've done quite well for myself.", pauseTime = 2f},
                new NPCChatLine {npcTypeId = 338, lookAtNpcTypeId = 339, dontRotateTalkerNpc = true, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "Oh, really? Just assumed, with you being... y'know...", pauseTime = 3f},
                new NPCChatLine {npcTypeId = 339, lookAtNpcTypeId = 338, dontRotateTalkerNpc = true, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "Oh, it was my husband's business at first.", pauseTime = 2f},
                new NPCChatLine {npcTypeId = 339, lookAtNpcTypeId = 338, dontRotateTalkerNpc = true, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "But I took over after he was murdered.", pauseTime = 3f},
                new NPCChatLine {npcTypeId = 338, lookAtNpcTypeId = 339, dontRotateTalkerNpc = true, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "Erm... Oh... Sorry...! Um...", pauseTime = 2f },
                new NPCChatLine {npcTypeId = 338, lookAtNpcTypeId = 339, dontRotateTalkerNpc = true, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "So then, what is it you...?", pauseTime = 2f },
                new NPCChatLine {npcTypeId = 339, lookAtNpcTypeId = 338, dontRotateTalkerNpc = true, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "Weapons.", pauseTime = 3f },
                new NPCChatLine {npcTypeId = 339, lookAtNpcTypeId = 338, dontRotateTalkerNpc = true, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "I look for conflicts, have my men loot the battlefields...", pauseTime = 2f },
                new NPCChatLine {npcTypeId = 339, lookAtNpcTypeId = 338, dontRotateTalkerNpc = true, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "And sell the weapons and armor back to the participants for a mark up.", pauseTime = 3f },
                new NPCChatLine {npcTypeId = 339, lookAtNpcTypeId = 338, dontRotateTalkerNpc = true, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "It's pretty easy, actually, and oh so profitable.", pauseTime = 2f },
                new NPCChatLine {npcTypeId = 339, lookAtNpcTypeId = 338, dontRotateTalkerNpc = true, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "Could even give you a few tips, if you're interested, ''y'know''?", pauseTime = 2f },
                new NPCChatLine {npcTypeId = 338, lookAtNpcTypeId = 339, dontRotateTalkerNpc = true, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "*gulp*"}
            }
        });
        // Same pattern as the previous entry: both NPCs hold their facing throughout, and only the
        // animation and chat steps play.
        simpleChats.Add(new SimpleNpcChat
        {
            npcs = new List<int> { 340, 342 },
            interactRange = 5f,
            cooldown = 45,
            chat = new List<NPCChatLine>
            {
                // Coppervein's half human half orc
                new NPCChatLine {npcTypeId = 340, lookAtNpcTypeId = 342, dontRotateTalkerNpc = true, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "I just can't wait for all this unrest to pass.", pauseTime = 2f},
                new NPCChatLine {npcTypeId = 342, lookAtNpcTypeId = 340, dontRotateTalkerNpc = true, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "Well, I don't mind actually.", pauseTime = 2f},
                new NPCChatLine {npcTypeId = 342, lookAtNpcTypeId = 340, dontRotateTalkerNpc = true, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "Wartimes offer excellent trading opportunities.", pauseTime = 2f},
                new NPCChatLine {npcTypeId = 340, lookAtNpcTypeId = 342, dontRotateTalkerNpc = true, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "How can you say that?", pauseTime = 2f},
                new NPCChatLine {npcTypeId = 340, lookAtNpcTypeId = 342, dontRotateTalkerNpc = true, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "Caravans are being ambushed, even riverboats aren't safe...!", pauseTime = 2f},
                new NPCChatLine {npcTypeId = 342, lookAtNpcTypeId = 340, dontRotateTalkerNpc = true, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "Keep a low profile, move only small shipments...", pauseTime = 2f},
                new NPCChatLine {npcTypeId = 342, lookAtNpcTypeId = 340, dontRotateTalkerNpc = true, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "Prices are high, you can reap significant profits right now.", pauseTime = 3f},
                new NPCChatLine {npcTypeId = 342, lookAtNpcTypeId = 340, dontRotateTalkerNpc = true, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "So long as you learn to mitigate the risks.", pauseTime = 2f},
                new NPCChatLine {npcTypeId = 340, lookAtNpcTypeId = 342, dontRotateTalkerNpc = true, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "You're profiting, the people are suffering...", pauseTime = 2f},
                new NPCChatLine {npcTypeId = 342, lookAtNpcTypeId = 340, dontRotateTalkerNpc = true, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "Don't give me that! I'm not responsible for all the fighting.", pauseTime = 2f},
                new NPCChatLine {npcTypeId = 340, lookAtNpcTypeId = 342, dontRotateTalkerNpc = true, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "All I'm saying is peace means prosperity for all."}
            }
        });
        // Two-NPC entry with a 30-second cooldown. The longer lines add derived pause on top of
        // their pauseTime values of 2 or 3.
        simpleChats.Add(new SimpleNpcChat
        {
            npcs = new List<int> { 341, 343 },
            interactRange = 5f,
            cooldown = 30,
            chat = new List<NPCChatLine>
            {
                // Coppervein's Potential Unrest
                new NPCChatLine {npcTypeId = 341, lookAtNpcTypeId = 343, dontRotateTalkerNpc = true, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "Rumors are the Mellorian Council isn't all too happy with Imberthale's Lord Mayor.", pauseTime = 3f},
                new NPCChatLine {npcTypeId = 343, lookAtNpcTypeId = 341, dontRotateTalkerNpc = true, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "Where did you hear something like that?", pauseTime = 2f},
                new NPCChatLine {npcTypeId = 341, lookAtNpcTypeId = 343, dontRotateTalkerNpc = true, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "The ambassador was being coy about it, but practically admitted as much.", pauseTime = 3f},
                new NPCChatLine {npcTypeId = 341, lookAtNpcTypeId = 343, dontRotateTalkerNpc = true, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "Apparently the Lord Mayor is irritable and isolates himself in his castle most of the time.", pauseTime = 3f},
                new NPCChatLine {npcTypeId = 341, lookAtNpcTypeId = 343, dontRotateTalkerNpc = true, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "He's become hard to do business with, and on top of that...", pauseTime = 2f},
                new NPCChatLine {npcTypeId = 343, lookAtNpcTypeId = 341, dontRotateTalkerNpc = true, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "The recent plague - he's lost the support of his people.", pauseTime = 2f},
                new NPCChatLine {npcTypeId = 341, lookAtNpcTypeId = 343, dontRotateTalkerNpc = true, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "Exactly.", pauseTime = 2f},
                new NPCChatLine {npcTypeId = 343, lookAtNpcTypeId = 341, dontRotateTalkerNpc = true, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "But what can Melloria do? Any aggression would just unite the people.", pauseTime = 3f},
                new NPCChatLine {npcTypeId = 341, lookAtNpcTypeId = 343, dontRotateTalkerNpc = true, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "But an uprising from within?", pauseTime = 2f},
                new NPCChatLine {npcTypeId = 341, lookAtNpcTypeId = 343, dontRotateTalkerNpc = true, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "Lead by a figurehead who'd look favorably upon Melloria, perhaps even vassalization?", pauseTime = 3f},
                new NPCChatLine {npcTypeId = 341, lookAtNpcTypeId = 343, dontRotateTalkerNpc = true, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "Mark my words, Haywind's war with the bandits is nothing compared to the unrest that's about to come."}
            }
        });

        // Type 363 appears in three consecutive entries with different partners and cooldowns.
        // When 363 starts, the first of these whose partner is idle within 10 units and whose
        // cooldown has run out is chosen. If a partner is missing, the loop moves on to the next
        // entry.
        simpleChats.Add(new SimpleNpcChat
        {
            npcs = new List<int> { 363, 366 },
            interactRange = 10f,
            cooldown = 18,
            chat = new List<NPCChatLine>
            {
                // Apprentice Elie (blacksmith) + Clara
                new NPCChatLine {npcTypeId = 363, lookAtNpcTypeId = 366, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "Don't be afraid of the forge now, Clara! And put your strength into the hammer!"}
            }
        });

        simpleChats.Add(new SimpleNpcChat
        {
            npcs = new List<int> { 363, 364 },
            interactRange = 10f,
            cooldown = 16,
            chat = new List<NPCChatLine>
            {
                // Apprentice Elie (blacksmith) + Tom
                new NPCChatLine {npcTypeId = 363, lookAtNpcTypeId = 364, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "The wood isn't going to shape itself, Tom! You can always start over, if you ruin it!"}
            }
        });

        simpleChats.Add(new SimpleNpcChat
        {
            npcs = new List<int> { 363, 365 },
            interactRange = 10f,
            cooldown = 21,
            chat = new List<NPCChatLine>
            {
                // Apprentice Elie (blacksmith) + Matilda
                new NPCChatLine {npcTypeId = 363, lookAtNpcTypeId = 365, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "That knife is for cooking, Matilda! Use the scissors on fabric please!"}
            }
        });

        // A 3-unit range means both NPCs must stand almost together. Every line hides its chat
        // message through the DontShowChat var.
        simpleChats.Add(new SimpleNpcChat
        {
            npcs = new List<int> { 367, 368 },
            interactRange = 3f,
            cooldown = 45,
            chat = new List<NPCChatLine>
            {
                new NPCChatLine {npcTypeId = 367, lookAtNpcTypeId = 368, text = "I'm sorry, ma'am, but there's nothing I can do...", pauseTime = 3f, dontShowChatMessage = true},
                new NPCChatLine {npcTypeId = 368, lookAtNpcTypeId = 367, text = "But our home was burned by those terrible bandits...", pauseTime = 3f, dontShowChatMessage = true},
                new NPCChatLine {npcTypeId = 368, lookAtNpcTypeId = 367, text = "We need that loan to help us start over!", pauseTime = 3f, dontShowChatMessage = true},
                new NPCChatLine {npcTypeId = 367, lookAtNpcTypeId = 368, text = "It's not up to me, ma'am...", pauseTime = 2f, dontShowChatMessage = true},
                new NPCChatLine {npcTypeId = 367, lookAtNpcTypeId = 368, text = "Banker Thurlow's instructed us not to give any further loans until further notice.", pauseTime = 3f, dontShowChatMessage = true},
                new NPCChatLine {npcTypeId = 368, lookAtNpcTypeId = 367, text = "But we'll pay back! We just need to set up a new farm somewhere safe, like Grainwater...", pauseTime = 3f, dontShowChatMessage = true},
                new NPCChatLine {npcTypeId = 367, lookAtNpcTypeId = 368, text = "Perhaps if you'd wait, come back another day...", pauseTime = 3f, dontShowChatMessage = true},
                new NPCChatLine {npcTypeId = 368, lookAtNpcTypeId = 367, text = "How can you ask us to wait!?", pauseTime = 2f, dontShowChatMessage = true},
                new NPCChatLine {npcTypeId = 368, lookAtNpcTypeId = 367, text = "We're without home, here!", pauseTime = 2f, dontShowChatMessage = true},
                new NPCChatLine {npcTypeId = 367, lookAtNpcTypeId = 368, text = "Ma'am, please calm down...", dontShowChatMessage = true},
            }
        });
        // Includes the player, so a player within 5 units is required. dontRotateTalkerNpc means
        // the speaker does not turn toward the player even though npcs contains -1.
        simpleChats.Add(new SimpleNpcChat
        {
            npcs = new List<int> { 430, -1 },
            interactRange = 5f,
            cooldown = 20,
            dontMoveNpcs = true,
            chat = new List<NPCChatLine>
            {
                new NPCChatLine { npcTypeId = 430, dontRotateTalkerNpc = true, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "...somebody's always spilling something around here...!" }
            }
        });
        // Type 285 is shared by this entry and the next two, each with a different partner. The
        // first whose partner is idle within 3 units wins, in table order.
        simpleChats.Add(new SimpleNpcChat
        {
            npcs = new List<int> { 285, 305 },
            interactRange = 3f,
            cooldown = 8,
            chat = new List<NPCChatLine>
            {
                new NPCChatLine {npcTypeId = 305, lookAtNpcTypeId = 285, text = "I just love it here! Oh Aaron, you must show me that Mossneedle Pond you keep talking about.", pauseTime = 2f},
                new NPCChatLine {npcTypeId = 285, lookAtNpcTypeId = 305, text = "Ah yes, I hope to build a home there one day.", pauseTime = 5f},
                new NPCChatLine {npcTypeId = 305, lookAtNpcTypeId = 285, text = "You know, in Grainwater I loved to gawk at the little crabs by the riverbank.", pauseTime = 2f},
                new NPCChatLine {npcTypeId = 285, lookAtNpcTypeId = 305, text = "How exciting! We don't have any crabs around here, but frogs even more so.", pauseTime = 5f},
                new NPCChatLine {npcTypeId = 305, lookAtNpcTypeId = 285, text = "Think I heard wolves howling earlier, are they dangerous?", pauseTime = 2f},
                new NPCChatLine {npcTypeId = 285, lookAtNpcTypeId = 305, text = "Not as long as you give them their space. One day I hope to have one as a pet.", pauseTime = 2f},
                new NPCChatLine {npcTypeId = 305, lookAtNpcTypeId = 285, text = "Oh! I'd love a pet wolf protecting me!"}
            }
        });
        simpleChats.Add(new SimpleNpcChat
        {
            npcs = new List<int> { 285, 306 },
            interactRange = 3f,
            cooldown = 8,
            chat = new List<NPCChatLine>
            {
                new NPCChatLine {npcTypeId = 306, lookAtNpcTypeId = 285, text = "This is Timberwell then? It's even more... archaic, than I expected.", pauseTime = 2f},
                new NPCChatLine {npcTypeId = 285, lookAtNpcTypeId = 306, text = "...", pauseTime = 2f},
                new NPCChatLine {npcTypeId = 306, lookAtNpcTypeId = 285, text = "I'm feeling dusty from travel, where does one bathe around here?", pauseTime = 2f},
                new NPCChatLine {npcTypeId = 285, lookAtNpcTypeId = 306, text = "I usually go for a swim in the river, or the pond...", pauseTime = 2f},
                new NPCChatLine {npcTypeId = 306, lookAtNpcTypeId = 285, text = "Out in the wild, like some dreadful beast?! That won't do at all.", pauseTime = 5f},
                new NPCChatLine {npcTypeId = 285, lookAtNpcTypeId = 306, text = "Ahem, maybe us marrying isn't the best idea...", pauseTime = 2f},
                new NPCChatLine {npcTypeId = 306, lookAtNpcTypeId = 285, text = "Nonsense! Your mother and I already agreed.", pauseTime = 5f},
                new NPCChatLine {npcTypeId = 306, lookAtNpcTypeId = 285, text = "I expect one day you'll make enough gold so we can move to the city.", pauseTime = 2f},
                new NPCChatLine {npcTypeId = 285, lookAtNpcTypeId = 306, text = "I don't want to move to the city...", pauseTime = 2f},
                new NPCChatLine {npcTypeId = 306, lookAtNpcTypeId = 285, text = "Oh darling, it's not about what you want. Marriage is about making compromises."}
            }
        });
        simpleChats.Add(new SimpleNpcChat
        {
            npcs = new List<int> { 285, 307 },
            interactRange = 3f,
            cooldown = 8,
            chat = new List<NPCChatLine>
            {
                new NPCChatLine {npcTypeId = 285, lookAtNpcTypeId = 307, text = "Please, leave.", pauseTime = 2f},
                new NPCChatLine {npcTypeId = 307, lookAtNpcTypeId = 285, text = "What's the matter... *hic* ...darling...?", pauseTime = 2f},
                new NPCChatLine {npcTypeId = 307, lookAtNpcTypeId = 285, text = "C'mon... *hic* ...we're both young and beautiful...", pauseTime = 2f},
                new NPCChatLine {npcTypeId = 307, lookAtNpcTypeId = 285, text = "*burp*", pauseTime = 2f},
                new NPCChatLine {npcTypeId = 307, lookAtNpcTypeId = 285, text = "What do you say, let's get a room... hihi...", pauseTime = 2f},
                new NPCChatLine {npcTypeId = 285, lookAtNpcTypeId = 307, text = "No."}
            }
        });
        // A pair that stays in place and keeps its facing. With thirteen lines and a pauseTime of
        // 3 on each, the cycles run long compared with the 45-second cooldown.
        simpleChats.Add(new SimpleNpcChat
        {
            npcs = new List<int> { 336, 337 },
            interactRange = 5f,
            cooldown = 45,
            dontMoveNpcs = true,
            chat = new List<NPCChatLine>
            {
                new NPCChatLine {npcTypeId = 337, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "So, I saw a druid in the woods the other day.", pauseTime = 3f},
                new NPCChatLine {npcTypeId = 336, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "Eh? Didn't think any of them hippies were around anymore.", pauseTime = 3f},
                new NPCChatLine {npcTypeId = 337, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "I know, right? This one said he's looking for his brother.", pauseTime = 3f},
                new NPCChatLine {npcTypeId = 336, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "Wait, you actually spoke with the bugger?", pauseTime = 3f},
                new NPCChatLine {npcTypeId = 337, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "Well, yeah...?", pauseTime = 3f},
                new NPCChatLine {npcTypeId = 337, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "Just wanted to know if he was alright, y'know?", pauseTime = 3f},
                new NPCChatLine {npcTypeId = 336, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "Better thing's to stay away...", pauseTime = 3f},
                new NPCChatLine {npcTypeId = 336, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "Never know what those savages are capable of.", pauseTime = 3f},
                new NPCChatLine {npcTypeId = 337, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "Oh, I always thought they're kinda intriguing.", pauseTime = 3f},
                new NPCChatLine {npcTypeId = 337, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "They're always so mysterious and so sad in a way.", pauseTime = 3f},
                new NPCChatLine {npcTypeId = 337, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "Like they lost something, maybe?", pauseTime = 3f},
                new NPCChatLine {npcTypeId = 336, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "Curiosity killed the cat, Mary.", pauseTime = 3f},
                new NPCChatLine {npcTypeId = 336, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "Next time you see one, just walk the other way.", }
            }
        });
        // A one-second cooldown lets this entry restart almost at once. The first line has no
        // text, so it adds only an idle-animation step.
        simpleChats.Add(new SimpleNpcChat
        {
            npcs = new List<int> { 335, -1 },
            interactRange = 5f,
            cooldown = 1,
            dontMoveNpcs = true,
            chat = new List<NPCChatLine>
            {
                // Shalk (drunk)
                new NPCChatLine { npcTypeId = 335, dontRotateTalkerNpc = true, dontRotateOtherNpcsToLookAtTalkerLol = true, pauseTime = 4f},
                new NPCChatLine { npcTypeId = 335, dontRotateTalkerNpc = true, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "...incoherent muttering...", pauseTime = 4f},
                new NPCChatLine { npcTypeId = 335, dontRotateTalkerNpc = true, dontRotateOtherNpcsToLookAtTalkerLol = true, text = "hic...!", pauseTime = 4f},
            }
        });
        // Lone NPC speaking to a player within 8 units; its single line is under 30 characters, so
        // no pause is derived.
        simpleChats.Add(new SimpleNpcChat
        {
            npcs = new List<int> { 282, -1 },
            interactRange = 8f,
            cooldown = 45,
            chat = new List<NPCChatLine>
            {
                new NPCChatLine { npcTypeId = 282, text = "...ain't never seen a storm like this around here..." }
            }
        });
        // Two hidden-message lines to the player. The speaker faces the player because npcs
        // contains -1.
        simpleChats.Add(new SimpleNpcChat
        {
            npcs = new List<int> { 594, -1 },
            interactRange = 5f,
            cooldown = 45,
            chat = new List<NPCChatLine>
            {
                new NPCChatLine { npcTypeId = 594, text = "Halt traveler, there's a battle ahead!", dontShowChatMessage = true },
                new NPCChatLine { npcTypeId = 594, text = "Proceed at your own peril.", dontShowChatMessage = true }
            }
        });
        // Pair entry. The last line has no pauseTime, so its steps use only the fixed times plus
        // the pause derived from its length, which is 0 here.
        simpleChats.Add(new SimpleNpcChat
        {
            npcs = new List<int> { 34, 249 },
            interactRange = 5f,
            cooldown = 30,
            chat = new List<NPCChatLine>
            {
                // Grainwater - Recent Battle
                new NPCChatLine {npcTypeId = 34, lookAtNpcTypeId = 249, text = "I keep going back to what Zathe said, though...", pauseTime = 2f},
                new NPCChatLine {npcTypeId = 249, lookAtNpcTypeId = 34, text = "Zathe is a capable man, but in this he is wrong.", pauseTime = 2f},
                new NPCChatLine {npcTypeId = 249, lookAtNpcTypeId = 34, text = "He doesn't understand the realities of trade!", pauseTime = 3f},
                new NPCChatLine {npcTypeId = 34, lookAtNpcTypeId = 249, text = "Perhaps you're right, perhaps we can pay the marauders off...", pauseTime = 2f},
                new NPCChatLine {npcTypeId = 249, lookAtNpcTypeId = 34, text = "I've often found it's only ever a question of price.", pauseTime = 2f},
                new NPCChatLine {npcTypeId = 34, lookAtNpcTypeId = 249, text = "I see..."}
            }
        });
        // Last table entry; the compile loop below runs after it so that every entry, this one
        // included, gets its generatedChecks.
        simpleChats.Add(new SimpleNpcChat
        {
            npcs = new List<int> { 372, 373 },
            interactRange = 5f,
            cooldown = 10,
            chat = new List<NPCChatLine>
            {
                new NPCChatLine {npcTypeId = 373, lookAtNpcTypeId = 372, text = "No, no and once again - no!", pauseTime = 2f, dontShowChatMessage = true},
                new NPCChatLine {npcTypeId = 372, lookAtNpcTypeId = 373, text = "Why must you act so exasperated?", pauseTime = 2f, dontShowChatMessage = true},
                new NPCChatLine {npcTypeId = 372, lookAtNpcTypeId = 373, text = "It is impossible to reason with your kind when you only argue out of emotion.", pauseTime = 3f, dontShowChatMessage = true},
                new NPCChatLine {npcTypeId = 373, lookAtNpcTypeId = 372, text = "*Your* kind only pretends you can dress madness with reason...!", pauseTime = 2f, dontShowChatMessage = true},
                new NPCChatLine {npcTypeId = 373, lookAtNpcTypeId = 372, text = "Mage arrogance, bah!", dontShowChatMessage = true}
            }
        });
        // Compiles every entry's check string once, so SimpleNpcChats reuses the same check
        // objects on every attempt instead of parsing strings again.
        foreach (SimpleNpcChat c in simpleChats)
        {
            // Entries without a checks value pass the field's default empty string. What
            // CreateCBChecks returns for that is up to CBActions.
            c.generatedChecks = CBActions.instance.CreateCBChecks(c.checks);
        }
        // Unity calls Tick1000 by name, first 2 seconds after Start and then every second. This is
        // what turns cooldown values into seconds.
        InvokeRepeating("Tick1000", 2f, 1f);
    }

    /// <summary>
    /// Lowers every entry's remaining cooldown by one per call and stops at zero. An entry with
    /// currentCooldown 60 becomes available again after 60 ticks.
    /// </summary>
    void Tick1000()
    {
        foreach (SimpleNpcChat c in simpleChats)
        {
            // The guard keeps currentCooldown from going below zero. SimpleNpcChats treats any
            // value of 0 or less as ready.
            if (c.currentCooldown > 0)
            {
                c.currentCooldown--;
            }
        }
    }

    /// <summary>
    /// One conversation: who takes part, how close they must be, how often it may run, and the
    /// ordered lines.
    /// </summary>
    [System.Serializable]
    public class SimpleNpcChat
    { 
        /// <summary>
        /// Participant types in the order they are gathered. -1 means the player. Every listed type
        /// must be found, or the entry does not start.
        /// </summary>
        public List<int> npcs = new List<int>();
        /// <summary>
        /// Distance from the starter used to find the other NPCs and the player. 0 means use
        /// GetInteractRange's fallback of 4.
        /// </summary>
        public float interactRange = 0;
        /// <summary>
        /// Seconds left before the entry may start again. It is set to cooldown on a successful
        /// start and lowered by Tick1000.
        /// </summary>
        public int currentCooldown = 0;
        /// <summary>
        /// Value copied into currentCooldown when the entry starts. 0 lets it restart as soon as
        /// its other conditions hold.
        /// </summary>
        public int cooldown = 0;
        /// <summary>
        /// Percent-style threshold compared against a roll from Utils.Random(0, 101). 0 skips the
        /// roll, and no entry in Start sets it.
        /// </summary>
        public int rate = 0;
        /// <summary>
        /// Being internal, this field is not serialized by Unity, so only code such as the Start
        /// initializers can set it. When true, the starter is never pushed away from participants
        /// standing within 1 unit.
        /// </summary>
        internal bool dontMoveNpcs = false;
        /// <summary>
        /// Ordered lines. Each participant's cycle gets steps for every line, as speaker or as
        /// listener depending on npcTypeId.
        /// </summary>
        public List<NPCChatLine> chat = new List<NPCChatLine>();
        /// <summary>
        /// CBActions condition string, compiled once in Start into generatedChecks.
        /// </summary>
        public string checks = "";

        /// <summary>
        /// Compiled form of checks. It gates the start in SimpleNpcChats and is added to each cycle
        /// step except the two closing ones.
        /// </summary>
        public List<CBActions.CBCheck> generatedChecks = new List<CBActions.CBCheck>();
    
        /// <summary>
        /// Returns interactRange, or 4 when it is exactly 0. For example, 6 stays 6 and an unset 0
        /// becomes 4.
        /// </summary>
        internal float GetInteractRange()
        {
            if (this.interactRange != 0f)
            {
                return this.interactRange;
            }
            return 4f;
        }
    }

    /// <summary>
    /// One spoken or silent line, tagged with the type id of the NPC that delivers it.
    /// </summary>
    [System.Serializable]
    public class NPCChatLine
    {
        /// <summary>
        /// Type id of the speaker. Participants of any other type get listener steps for this line.
        /// </summary>
        public int npcTypeId = 0;
        /// <summary>
        /// Spoken text. An empty string makes the line an animation-only step, and its length also
        /// sets the derived pause.
        /// </summary>
        public string text = "";
        /// <summary>
        /// When non-empty, one entry is picked at random in place of text for the chat step. The
        /// pause is still derived from text.
        /// </summary>
        public List<string> randomTexts = new List<string>();
        /// <summary>
        /// Animation id for the talk step, or for the silent step when text is empty. 0 means a
        /// random talk animation or the idle animation instead.
        /// </summary>
        public int anim = 0;
        /// <summary>
        /// Seconds added on top of the pause derived from the text length for this line.
        /// </summary>
        public float pauseTime = 0;
        /// <summary>
        /// When true, the chat action gets a DontShowChat var of 1.
        /// </summary>
        public bool dontShowChatMessage = false;
        /// <summary>
        /// Type the speaker turns toward: 0 means no set target, -1 means the player, and any other
        /// value is looked up through NPCHandler by type id.
        /// </summary>
        public int lookAtNpcTypeId = 0;
        /// <summary>
        /// When true, the speaker gets no step returning it to idle after this line, so the line's
        /// animation keeps playing.
        /// </summary>
        public bool dontResetAnimation = false;
        /// <summary>
        /// When true, listeners do not turn toward the speaker for this line.
        /// </summary>
        public bool dontRotateOtherNpcsToLookAtTalkerLol = false;
        /// <summary>
        /// When true, the speaker does not turn toward any target before speaking this line.
        /// </summary>
        public bool dontRotateTalkerNpc = false;

        /// <summary>
        /// These three strings are passed into the chat action as its actions and actionchecks
        /// vars; null becomes an empty string. visibilitychecks is compiled into checks attached to
        /// that chat action only.
        /// </summary>
        public string actions;
        public string actionchecks;
        public string visibilitychecks;
    }

    /// <summary>
    /// Entry point for an NPC to try to start a conversation. It returns true when SimpleNpcChats
    /// started one, and in one more case below.
    /// </summary>
    public bool CheckInteraction(NPC chatStarterNpc)
    {
        if (SimpleNpcChats(chatStarterNpc, simpleChats))
        {
            return true;
        }
        // An NPC of type 107 also gets true back when an NPC of type 110 is within 5 units, even
        // after every table entry was declined. Nothing is started in this branch.
        if (chatStarterNpc.npcTypeId == 107)
        {
            if (GetNearbyNpc(chatStarterNpc, 110, 5) != null)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Tries each entry in order and builds AI cycles for the first one that passes. It returns
    /// false when none does, leaving every cooldown untouched.
    /// </summary>
    private bool SimpleNpcChats(NPC chatStarterNpc, List<SimpleNpcChat> chats)
    {
        foreach (SimpleNpcChat c in chats)
        {
            // The starter's type must be listed and the entry's cooldown must have run out.
            // Failing entries are skipped without setting any cooldown.
            if (c.npcs.Contains(chatStarterNpc.npcTypeId) && c.currentCooldown <= 0)
            {
                // With rate 0 the roll is skipped entirely; otherwise the entry starts only when
                // the roll is at or below rate.
                if (c.rate == 0 || Utils.Random(0, 101) <= c.rate)
                {
                    // The starter must be in its idle cycle type. A busy NPC never starts a
                    // conversation, whatever the entry's range.
                    if (chatStarterNpc.currentAICycleType != "idle")
                    {
                        continue;
                    }
                    // This fixed 25-unit limit between starter and player applies to every entry,
                    // even those with a larger interactRange and no -1 in npcs.
                    if (Vector3.Distance(chatStarterNpc.transform.position, Player.instance.transform.position) > 25f)
                    {
                        continue;
                    }
                    // The compiled checks must pass before any participant is gathered.
                    // CheckCBChecks also receives the entry itself.
                    if (!CBActions.instance.CheckCBChecks(c.generatedChecks, c))
                    {
                        continue;
                    }
                    // success stays true only if every type in npcs resolves to a participant.
                    // interactNpcList collects them in npcs order.
                    bool success = true;
                    // Fetched once and reused for every listed type. The radius is the entry's
                    // interact range around the starter, not around the player.
                    List<Unit> list1 = NPCHandler.instance.GetNearbyNpcs(chatStarterNpc, c.GetInteractRange());
                    List<Unit> interactNpcList = new List<Unit>();
                    // The player is matched first for -1, then the starter by its own type, so the
                    // starter does not need to appear in its own nearby list. Any other type must
                    // be found idle nearby.
                    foreach (int npcType in c.npcs)
                    {
                        // Only the first nearby unit of this type is returned. If that one is not
                        // idle the entry fails, even if another of the same type is idle.
                        Unit n3 = GetNpcInList(npcType, list1);
                        // When -1 is listed but the player is out of range, the later branches
                        // find nothing for -1 and the entry fails.
                        if (npcType == -1 && Vector3.Distance(Player.instance.transform.position, chatStarterNpc.transform.position) < c.GetInteractRange())
                        {
                            interactNpcList.Add(Player.instance);
                        }
                        else if (chatStarterNpc.npcTypeId == npcType)
                        {
                            interactNpcList.Add(chatStarterNpc);
                        }
                        else if (n3 != null && n3.unitNpc.currentAICycleType == "idle")
                        {
                            interactNpcList.Add(n3);
                        }
                        else
                        {
                            // Stops gathering at the first missing participant. The entry is
                            // dropped and the outer loop moves on to the next one.
                            success = false;
                            break;
                        }
                    }
                    if (success)
                    {
                        // The cooldown starts as soon as participants are confirmed, before any
                        // cycle is built.
                        c.currentCooldown = c.cooldown;
                        Debug.Log(chatStarterNpc.npcTypeId.ToString() + " Started");
                        foreach (Unit n4 in interactNpcList)
                        {
                            // Only NPC units are stopped. The player is in the list but has no
                            // unitNpc, so it is left alone here and receives no cycle.
                            if (n4.unitNpc != null)
                            {
                                n4.unitNpc.customBehaviour = false;
                                n4.pfinder.Stop();
                            }
                            if (n4.unitNpc != null)
                            {
                                // The move below applies only to the starter, once for each other
                                // participant standing within 1 unit. After a first move the
                                // distance check may no longer hold.
                                if (n4.unitNpc.uniqueId != chatStarterNpc.uniqueId)
                                {
                                    // The move needs dontMoveNpcs off, another participant closer
                                    // than 1 unit, and a starter with positive movement speed.
                                    if (!c.dontMoveNpcs && Vector3.Distance(chatStarterNpc.transform.position, n4.transform.position) < 1f && chatStarterNpc.stats.GetStatValue(StatsHandler.StatType.movementSpeed) > 0f)
                                    {
                                        // Probes 1.5 units behind the starter. For a starter at
                                        // (0,0,0) facing +z the probe is (0,0,−1.5), and the
                                        // nearest grid node to it is requested.
                                        Vector3? nearestNode = RayCasterGrid.instance.FindNearestNode(chatStarterNpc.transform.position + (chatStarterNpc.transform.forward * -1.5f));
                                        if (nearestNode.HasValue)
                                        {
                                            Vector3 nodePos = nearestNode.Value;
                                            // The node is used only if it lies within 2 units of
                                            // the starter's current position. The starter is
                                            // placed there directly by setting its position.
                                            if (Vector3.Distance(chatStarterNpc.transform.position, nodePos) < 2f)
                                            {
                                                chatStarterNpc.transform.position = nodePos;
                                            }
                                        }
                                    }
                                }
                            }
                            // A fresh cycle per participant. All are named "custom", and each is
                            // given only to its own NPC.
                            NPCAI.AICycle npcAICycle = new NPCAI.AICycle
                            {
                                cycleName = "custom"
                            };
                            // Every line is walked for every participant, so each cycle contains a
                            // step for every line, whether as speaker or as listener.
                            foreach (NPCChatLine l in c.chat)
                            {
                                if (n4.unitNpc != null)
                                {
                                    string txt = l.text;
                                    float pauseTime = 0f;
                                    // Text up to 30 characters adds nothing. Beyond that, each
                                    // extra 30 characters adds one second, rounded to the nearest
                                    // quarter: 45 characters gives 0.5.
                                    if (txt != null && txt.Length > 30)
                                    {
                                        pauseTime = ((float)(txt.Length - 30)/30)*1f;
                                    }
                                    pauseTime = ((float)System.Math.Round(pauseTime*4f,
                                       System.MidpointRounding.ToEven) / 4f);
                                    // Line pauseTime is added after rounding, so a pauseTime of 2
                                    // on a 31-character line stays exactly 2.
                                    pauseTime = pauseTime + l.pauseTime;

                                    // Speaker branch: this participant's type matches the line's
                                    // speaker, so it gets turning, talking and reset steps.
                                    if (l.npcTypeId == n4.unitNpc.npcTypeId)
                                    {
                                        // The random pick happens for each speaker cycle that is
                                        // built, and it replaces text only for the chat step, not
                                        // for the pause already worked out.
                                        if (l.randomTexts.Count > 0)
                                        {
                                            txt = l.randomTexts[UnityEngine.Random.Range(0, l.randomTexts.Count)];
                                        }
                                        // The target is chosen in order: an explicit look target
                                        // first, then the player when the entry includes -1.
                                        // Otherwise the speaker keeps its facing.
                                        if (!l.dontRotateTalkerNpc)
                                        {
                                            if (l.lookAtNpcTypeId != 0)
                                            {
                                                if (l.lookAtNpcTypeId == -1)
                                                {
                                                    npcAICycle.actions.Add(new NPCAI.AIAction { actionType = NPCAI.AIActionType.LookAtTransform, time = 0.1f, actionTransform = Player.instance.transform });
                                                }
                                                else
                                                {
                                                    // The look target is found by type id through
                                                    // NPCHandler, so it can be any NPC of that type,
                                                    // including one not in npcs.
                                                    npcAICycle.actions.Add(new NPCAI.AIAction { actionType = NPCAI.AIActionType.LookAtTransform, time = 0.1f, actionTransform = NPCHandler.instance.GetNpcByTypeId(l.lookAtNpcTypeId).transform });
                                                }
                                            }
                                            else if (c.npcs.Contains(-1))
                                            {
                                                npcAICycle.actions.Add(new NPCAI.AIAction { actionType = NPCAI.AIActionType.LookAtTransform, time = 0.1f, actionTransform = Player.instance.transform });
                                            }
                                        }
                                        // A null text also passes this test and is sent as an
                                        // empty chat value by the ?? below.
                                        if (txt != "")
                                        {
                                            // Talk animation step: the line's anim when non-zero,
                                            // otherwise a random pick from the unit's talk
                                            // animations.
                                            npcAICycle.actions.Add(new NPCAI.AIAction { actionType = NPCAI.AIActionType.PlayAnimation, time = 0.25f, vars = new List<NPCAI.AIAction.Var> { new NPCAI.AIAction.Var { id = "animation", value = (l.anim != 0 ? l.anim.ToString() : Utils.PickRandomIntFromList(n4.animations.anim_talk).ToString()) } } });
                                            // The chat step carries the text and the line's
                                            // actions and actionchecks strings as vars, with null
                                            // replaced by an empty string.
                                            NPCAI.AIAction chatAction = new NPCAI.AIAction { actionType = NPCAI.AIActionType.Chat, time = 2f, vars = new List<NPCAI.AIAction.Var>
                                            {
                                                new NPCAI.AIAction.Var{id="chat", value = txt ?? ""},
                                                new NPCAI.AIAction.Var{id="actions", value = l.actions ?? ""},
                                                new NPCAI.AIAction.Var{id="actionchecks", value = l.actionchecks ?? ""}
                                            } };
                                            // Visibility checks are compiled for every speaker
                                            // line built, and they gate only this chat action.
                                            // Lines without them log nothing.
                                            chatAction.checks.AddRange(CBActions.instance.CreateCBChecks(l.visibilitychecks));
                                            if (!string.IsNullOrEmpty(l.visibilitychecks))
                                            {
                                                Debug.Log("vis checks " + l.visibilitychecks);
                                            }
                                            if (l.dontShowChatMessage)
                                            {
                                                chatAction.SetVarInt("DontShowChat", 1);
                                            }
                                            npcAICycle.actions.Add(chatAction);
                                        }
                                        else
                                        {
                                            // Silent line: a one-second animation step with the
                                            // line's anim, or the idle animation when anim is 0.
                                            npcAICycle.actions.Add(new NPCAI.AIAction { actionType = NPCAI.AIActionType.PlayAnimation, time = 1f, vars = new List<NPCAI.AIAction.Var> { new NPCAI.AIAction.Var { id = "animation", value = (l.anim != 0 ? l.anim.ToString() : n4.animations.anim_idle.ToString()) } } });
                                        }
                                        // Returns the speaker to idle after the line; its time
                                        // value adds the derived pause. Skipped when
                                        // dontResetAnimation is set.
                                        if (!l.dontResetAnimation) npcAICycle.actions.Add(new NPCAI.AIAction { actionType = NPCAI.AIActionType.PlayAnimation, time = 1f+pauseTime, vars = new List<NPCAI.AIAction.Var> { new NPCAI.AIAction.Var { id = "animation", value = n4.animations.anim_idle.ToString() } } });
                                    }
                                    else
                                    {
                                        // Listener branch. The turn toward the speaker is skipped
                                        // if the line says so or if the NPC's template sets
                                        // dontRotateOnInteract.
                                        if (!l.dontRotateOtherNpcsToLookAtTalkerLol && !NPCHandler.instance.getNpcTemplate(n4.unitNpc.npcTypeId).dontRotateOnInteract)
                                        {
                                            npcAICycle.actions.Add(new NPCAI.AIAction { actionType = NPCAI.AIActionType.LookAtTransform, time = 0.25f, actionTransform = NPCHandler.instance.GetNpcByTypeId(l.npcTypeId).transform });
                                        }
                                        // The idle step's time value is 3 plus the same derived
                                        // pause that the speaker's reset step adds, so long lines
                                        // lengthen both roles' steps.
                                        npcAICycle.actions.Add(new NPCAI.AIAction { actionType = NPCAI.AIActionType.PlayAnimation, time = 3f+pauseTime, vars = new List<NPCAI.AIAction.Var> { new NPCAI.AIAction.Var { id = "animation", value = n4.animations.anim_idle.ToString() } } });
                                    }
                                }
                            }
                            // The facing point is captured now, while the cycle is built, so at
                            // the end the participant turns back to the direction it faced when
                            // the conversation started, even if it was moved.
                            npcAICycle.actions.Add(new NPCAI.AIAction { actionType = NPCAI.AIActionType.LookAtPosition, actionPosition = n4.transform.position + n4.transform.forward });
                            // These closing steps remove the custom cycle and set the cycle type
                            // back to idle, which ends the conversation's control of the NPC.
                            npcAICycle.actions.Add(new NPCAI.AIAction { actionType = NPCAI.AIActionType.RemoveCycle, cycleType = "custom", time = 0.25f });
                            npcAICycle.actions.Add(new NPCAI.AIAction { actionType = NPCAI.AIActionType.ChangeCycleType, cycleType = "idle", time = 0.25f });
                            // Adds the entry's checks to every step except the two closing ones,
                            // so whatever those checks control does not hold back removing the
                            // cycle and returning to idle.
                            foreach (NPCAI.AIAction a in npcAICycle.actions)
                            {
                                if (a.actionType != NPCAI.AIActionType.RemoveCycle && a.actionType != NPCAI.AIActionType.ChangeCycleType)
                                {
                                    a.checks.AddRange(c.generatedChecks);
                                }
                            }
                            // Only NPC participants receive their cycle. The cycle built for the
                            // player is not stored anywhere.
                            if (n4.unitNpc != null)
                            {
                                n4.unitNpc.AIBehaviour.cycles.Add(npcAICycle);
                                NPCAI.instance.ChangeCycleType(n4.unitNpc, "custom");
                            }
                        }
                        // Returns after the first entry that starts, so one call starts at most
                        // one conversation.
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Convenience wrapper: the first NPC of typeId among the units NPCHandler reports within range
    /// of n, or null.
    /// </summary>
    public NPC GetNearbyNpc(Unit n, int typeId, float range)
    {
        return GetNpcInList(typeId, NPCHandler.instance.GetNearbyNpcs(n, range));
    }

    /// <summary>
    /// Linear scan returning the first unit whose NPC type matches, in list order, or null when
    /// none matches or the list is empty.
    /// </summary>
    public NPC GetNpcInList(int typeId, List<Unit> list)
    {
        foreach (Unit n in list) {
            if (n.unitNpc.npcTypeId == typeId) {
                return n.unitNpc;
            }
        }
        return null;
    }

    void Update()
    {
        
    }
}
