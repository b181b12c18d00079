/*
 * Runs a quest and several dialogues against NPCs in a live game, checking quest phases, rewards,
 * the options offered and where the dialogue goes. Talk opens a conversation with a living NPC of
 * a given type, spawning one beside the player when none is active. KillRat spawns a rat and kills
 * it on the player's behalf. The houses and screens tests use both helpers too.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class QuestDialogueTests
{
    internal static void Talk(int npcTypeId)
    {
        // FirstOrDefault gives null when no live NPC of the type is active, and then one is
        // spawned one unit from the player.
        var npc = NPCHandler.instance.activeNpcs.FirstOrDefault(n => n != null && n.npcTypeId == npcTypeId && !n.dead)
            ?? NPCHandler.instance.SpawnNpc(npcTypeId, Player.instance.transform.position + new Vector3(1, 0, 0));
        GameRun.Frames(2);
        NPCHandler.instance.InteractWithNpc(npc);
        GameRun.Seconds(1); // the options take clicks once shown
    }

    internal static void KillRat()
    {
        var rat = NPCHandler.instance.SpawnNpc(2, Player.instance.transform.position + new Vector3(2, 0, 0));
        GameRun.Frames(2);
        // Naming the player as the attacker makes the death count as the player's kill.
        rat.Death(new DamageHandler.Damage { attackerUnit = Player.instance, damage = 10 });
        GameRun.Seconds(1);
    }

    // Clicks the first shown clickable whose action is the named method with the given first value.
    internal static void ClickAction(string method, object value) => UiHost.Click(Object.FindObjectsOfType<LUI.LUI_EventTrigger_MouseClick>()
        .First(t => t.gameObject.activeInHierarchy && t.pointerDownAction?.Method.Name == method && Equals(t.pointerDownVars?[0], value)).gameObject);

    static bool Shows(string line) => UiHost.ScreenLines().Contains(line);

    [Fact]
    public void GrainThievesRunsFromTheElderToItsRewards()
    {
        GameRun.IntoTheWorld("Quest Test");
        Talk(1);
        Assert.True(UiHost.ClickLabel("I will deal with them."));
        GameRun.Seconds(1);
        // The quest is at phase 1 once accepted.
        Assert.Equal(1, QuestHandler.instance.getQuestPhase(8));
        Assert.True(UiHost.ClickLabel("Continue"));
        GameRun.Seconds(1);
        Assert.True(Shows("[Kill a field rat.]")); // the tracker

        KillRat(); // the event NpcKilledByPlayer moves the quest on
        // The kill moves the quest to phase 2.
        Assert.Equal(2, QuestHandler.instance.getQuestPhase(8));
        Assert.True(Shows("[Return to the village elder.]"));
        ClickAction("Button_Tab", UI_BottomRightTabs.Quests);
        GameRun.Frames(2);
        var tab = UiHost.ScreenLines();
        // The quest is listed under Side quests, ahead of the Completed heading.
        Assert.True(tab.IndexOf("Side quests") < tab.IndexOf("Grain Thieves") && tab.IndexOf("Grain Thieves") < tab.IndexOf("Completed"));

        int silver = UI_Inventory.instance.CountItem(131);
        Talk(1);
        Assert.True(UiHost.ClickLabel("The rat is gone."));
        GameRun.Seconds(1);
        // The phase is 999 once the quest is finished.
        Assert.Equal(999, QuestHandler.instance.getQuestPhase(8));
        Assert.True(Shows("Quest complete!"));
        Assert.True(Shows("The elder's grain is safe again."));
        // The reward adds 25 of item 131 to what was held before talking.
        Assert.Equal(silver + 25, UI_Inventory.instance.CountItem(131));
        Assert.True(UI_Inventory.instance.HasItem(169, 2));
        Assert.Empty(GameRun.Exceptions);
    }

    [Fact]
    public void DialogueOffersOnlyWhatItsChecksAllowAndFollowsOtherFiles()
    {
        GameRun.IntoTheWorld("Dialogue Test");
        Talk(1);
        Assert.True(Shows("Welcome, traveller. Rats are eating our grain and I am too old to chase them."));
        // The options are shown numbered.
        Assert.True(Shows("[2: Goodbye.]"));
        Assert.DoesNotContain(UiHost.ScreenLines(), l => l.Contains("The rat is gone.")); // Quest=8-2-2 fails
        Assert.True(UiHost.ClickLabel("Goodbye."));
        GameRun.Frames(2);
        // Goodbye ends the dialogue.
        Assert.False(DialogueHandler.instance.dialogueActive);

        Talk(5); // the cart driver's node leads into Dialogue_TrollWoodsCarts
        Assert.True(UiHost.ClickLabel("Yes, please."));
        GameRun.Seconds(1);
        // The chosen option leads into another dialogue file, whose node 100 asks where to.
        Assert.Equal(100, DialogueHandler.instance.currentNode.nodeId);
        Assert.True(Shows("Where to?"));
        Assert.True(UiHost.ClickLabel("Nowhere today."));
        GameRun.Frames(2);
        Assert.False(DialogueHandler.instance.dialogueActive);

        Talk(3); // the trader says goodbye in a chat bubble
        Random.InitState(1); // its roll against the bark's rate of 100 fails only on 100
        Assert.True(UiHost.ClickLabel("Not now."));
        GameRun.Until(() => Shows("Come again!"), 3);
        Assert.Empty(GameRun.Exceptions);
    }
}
