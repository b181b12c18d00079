/*
 * These tests drive small game scenes frame by frame through GameRun. Each test puts the player
 * into the world with CombatTests.IntoTheWorld and builds only the objects one boss fight or
 * minigame needs, placed near the player. It then acts through the player's interact command or
 * direct calls, waits a set number of frames or seconds, or until a condition holds, and checks
 * handler fields, inventory, variables, chat bubbles and the lines UiHost reports as on screen.
 * Every test ends by requiring GameRun.Exceptions to be empty, so an exception raised in any frame
 * fails it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BossMinigameTests
{
    /// <summary>
    /// This needs an exact match with one whole screen line, not a substring.
    /// </summary>
    static bool OnScreen(string text) => UiHost.ScreenLines().Contains(text);

    static GameObject Child(Transform parent, string name)
    {
        var go = new GameObject(name);
        // Passing false keeps the child at its parent's position instead of keeping its world
        // position.
        go.transform.SetParent(parent, false);
        return go;
    }

    // The player's click on an object, with an item from the inventory when itemId is given; the chat bubble it gave.
    static string Use(Interactable target, int itemId = 0)
    {
        // The bubbles present beforehand are copied, so only bubbles that appear after the command
        // count as the reply.
        var before = UI_NPCChatBubbles.instance.chatBubbles.ToList();
        // The item is selected before the interact command is queued, so the click becomes using
        // that item on the target.
        if (itemId != 0) UI_Inventory.instance.StartUsingItem(UI_Inventory.instance.FindSlotByItemId(itemId));
        Player.instance.commands.AddCommand(new PlayerCommands.Command_Interact { target = target, overrideQueue = true });
        string said = null;
        // A fixed 120 frames always run. said keeps the newest new bubble seen so far, so a later
        // frame with none does not erase it, and the result is null if no new bubble ever
        // appeared.
        for (int i = 0; i < 120; i++)
        {
            GameRun.Frames(1);
            said = UI_NPCChatBubbles.instance.chatBubbles.LastOrDefault(b => !before.Contains(b))?.text.GetText() ?? said;
        }
        return said;
    }

    static T Near<T>(string name, Vector3 offset) where T : Component
    {
        var t = new GameObject(name).AddComponent<T>();
        t.transform.position = Player.instance.transform.position + offset;
        return t;
    }

    [Fact]
    public void GoblinWarchiefSummonsAddsBelowFortyPercentAndTheyGoWithHim()
    {
        Player player = CombatTests.IntoTheWorld();
        // The camp as its tile holds it: the fight's handler with four spots for adds, and the boss's bar.
        var camp = new GameObject("GoblinCamp");
        var fight = camp.AddComponent<GoblinBossHandler>();
        // For i = 0..3, i * 2 - 3 gives x offsets of -3, -1, 1 and 3, all 6 units in front of the
        // player.
        fight.addSpawnLocations = Enumerable.Range(0, 4).Select(i => Near<Transform>("AddSpawn", new Vector3(i * 2 - 3, 0, 6))).ToArray();
        var bar = camp.AddComponent<UI_BossHealthBar>();
        bar.bossTypeId = 624;
        bar.distance = 30;
        NPC boss = NPCHandler.instance.SpawnNpc(624, player.transform.position + new Vector3(0, 0, 8));
        GameRun.Until(() => bar.active && fight.active, 4);
        Assert.True(OnScreen("GOBLIN WARCHIEF"));

        // This true-damage hit with accuracy 1000 is expected to push the boss below forty
        // percent. That starts the summon: the boss goes immune and no adds exist yet after 1.5
        // seconds.
        boss.TakeDamage(new DamageHandler.Damage { damage = 130, attackerAccuracy = 1000, damageType = DamageHandler.DamageType.trueDamage, attackerUnit = player });
        GameRun.Seconds(1.5f);
        Assert.True(boss.immuneToDamage);
        Assert.Empty(fight.spawnedNpcs);
        GameRun.Until(() => fight.spawnedNpcs.Count == 4, 5);
        // The four adds are expected in this order of type ids: two 494s, then two 495s.
        Assert.Equal(new[] { 494, 494, 495, 495 }, fight.spawnedNpcs.Select(n => n.npcTypeId));
        Assert.False(boss.immuneToDamage);
        Assert.Equal(120, boss.currentHealth);
        Assert.True(boss.buffs.HasBuff(32));
        GameRun.Seconds(2);
        // Precision 1 compares the values after rounding to one decimal place, so a fill of 0.58
        // still passes as 0.6.
        Assert.Equal(0.6f, bar.bg.rectTransform.GetChild(0).GetComponent<Image>().fillAmount, 1);

        // This second hit is meant to kill the boss. The fight and bar must then close, and every
        // 494 or 495 add must be gone from the active NPCs.
        boss.TakeDamage(new DamageHandler.Damage { damage = 500, attackerAccuracy = 1000, damageType = DamageHandler.DamageType.trueDamage, attackerUnit = player });
        GameRun.Until(() => !fight.active && !bar.active, 3);
        Assert.DoesNotContain(NPCHandler.instance.activeNpcs, n => n != null && (n.npcTypeId == 494 || n.npcTypeId == 495));
        Assert.False(OnScreen("GOBLIN WARCHIEF"));
        Assert.Empty(GameRun.Exceptions);
    }

    [Fact]
    public void WindmillPipesAreFixedBeforeTheLeverStartsIt()
    {
        Player player = CombatTests.IntoTheWorld();
        // The mill's scene: a lever and two pipes, the second whole from the start.
        var lever = Near<Interactable>("Lever", new Vector3(0.5f, 0, 0));
        var broken = Near<Interactable>("Pipe", new Vector3(-0.5f, 0, 0));
        // The puzzle's visuals are found by these child names, and the asserts below read them
        // back with Find.
        foreach (string c in new[] { "CorrectPipePiece", "WrongPipePiece", "Smoke" }) Child(broken.transform, c);
        var mill = new GameObject("BarnsyWindmill").AddComponent<BarnsyWindmillPuzzle>();
        mill.lever = lever;
        mill.pieces.Add(new BarnsyWindmillPuzzle.Piece { interactable = broken, correctItemId = 671 });
        mill.pieces.Add(new BarnsyWindmillPuzzle.Piece { interactable = Near<Interactable>("Pipe", new Vector3(0, 0, 0.5f)) });
        GameRun.Frames(2);

        Assert.Equal("You should talk to Master Barnsmill before touching that.", Use(lever));
        QuestHandler.instance.UpdateQuest(10, 4);
        UI_Inventory.instance.AddItem(671);
        UI_Inventory.instance.AddItem(672);
        // With quest 10 updated and both pipe items held, the lever no longer refuses, but the
        // broken pipe still stops the mill.
        Assert.Equal("You pull the lever but nothing happens.", Use(lever));
        Assert.EndsWith("Hmm... That doesn't look right.", Use(broken, 672)); // the player says it
        Assert.True(broken.transform.Find("WrongPipePiece").gameObject.activeSelf);
        // Item 671 is the piece the puzzle expects. Item 672, used just before, only switched on
        // the wrong-piece visual.
        Assert.Equal("You successfully replace the broken pipe.", Use(broken, 671));
        Assert.True(broken.transform.Find("CorrectPipePiece").gameObject.activeSelf);
        Assert.False(broken.transform.Find("Smoke").gameObject.activeSelf);
        Assert.False(UI_Inventory.instance.HasItem(671));
        Use(lever);
        Assert.True(CinematicMaster3000.instance.CinematicActive());
        Assert.Equal(51, CinematicMaster3000.instance.GetActiveCinematic().currentCinematicId);
        Assert.Empty(GameRun.Exceptions);
    }

    [Fact]
    public void EggPuzzleLightsEveryPedestalInTurnAndResetsOnAWrongMove()
    {
        Player player = CombatTests.IntoTheWorld();
        // The lair's scene: three pedestals, each with its visuals, and the puzzle that holds them.
        var slots = new List<Interactable_DragonSlayerEggPuzzleSlot>();
        for (int i = 0; i < 3; i++)
        {
            var s = Near<Interactable_DragonSlayerEggPuzzleSlot>("Pedestal", new Vector3(0.3f * i, 0, 0.3f));
            s.highlighted = Child(s.transform, "Highlight");
            s.gfxToRemove = Child(s.transform, "Fire");
            s.activatedVisual = Child(s.transform, "Activated");
            s.egg = Child(s.transform, "Egg");
            slots.Add(s);
        }
        var puzzleObject = new GameObject("EggPuzzle");
        // The object stays inactive until the private slots field is set through reflection, so
        // the handler is enabled only once its pedestals are in place.
        puzzleObject.SetActive(false);
        var puzzle = puzzleObject.AddComponent<DragonSlayerEggPuzzleHandler>();
        typeof(DragonSlayerEggPuzzleHandler).GetField("slots", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(puzzle, slots);
        puzzleObject.SetActive(true);
        GameRun.Frames(2);

        Assert.Equal("A pedestal with strange markings, you cannot guess what it's for.", Use(slots[0]));
        QuestHandler.instance.UpdateQuest(121, 4);
        UI_Inventory.instance.AddItem(1346, 2);
        // Both stones are placed on the first two pedestals before the puzzle's state is checked.
        Use(slots[0], 1346);
        Use(slots[1], 1346);
        Assert.Equal(0, puzzle.burningSlotId); // the older stone burns
        Assert.True(slots[0].gfxToRemove.activeSelf);
        Use(slots[1]); // the wrong stone: the round starts over from the board
        Assert.Equal(-1, puzzle.burningSlotId);
        Assert.False(slots[0].gfxToRemove.activeSelf);
        // After the reset, a stone is placed again on the second pedestal to start a new round.
        Use(slots[1], 1346);

        // Lift the burning stone, set it on the lit pedestal, and again until all three are lit.
        foreach (int lit in new[] { 0, 1, 2 })
        {
            // Which pedestal burns changes each round, so the loop lifts whichever stone
            // burnedSlotId names now.
            Use(slots[puzzle.burningSlotId]);
            Assert.Equal(lit, puzzle.highlightedSlotId);
            Assert.True(slots[lit].highlighted.activeSelf);
            Use(slots[lit], 1346);
            Assert.True(slots[lit].activatedVisual.activeSelf);
        }
        Assert.True(puzzle.IsPuzzleComplete);
        Assert.Equal(309, CinematicMaster3000.instance.GetActiveCinematic().currentCinematicId);
        // The variable is expected to stay at 2 after the puzzle is complete.
        Assert.Equal(2, Variables.instance.GetVarIntValue("DragonBallsInSlots"));
        Assert.Empty(GameRun.Exceptions);
    }

    [Fact]
    public void HighStrikerPaysCrownPointsForAStrongHit()
    {
        Player player = CombatTests.IntoTheWorld();
        // The festival's striker with its marker and the spot to swing from, and the assistant who cheers.
        var striker = Near<Interactable_HighStriker>("HighStriker", new Vector3(0.5f, 0, 0));
        Child(striker.transform, "Marker_LOD0");
        Child(striker.transform, "MoveTo");
        NPCHandler.instance.SpawnNpc(1501, player.transform.position + new Vector3(2, 0, 0));
        GameRun.Frames(2);

        Use(striker);
        Assert.Equal(283, player.equipment.GetSlot(ItemHandler.ItemType.weapon).itemId); // handed a potato
        Assert.True(striker.uiActive);
        // The test waits for a strong swing, above 0.9, before striking.
        GameRun.Until(() => striker.currentForce > 0.9f, 3);
        // The force is read before the click, because the value it is compared with later must be
        // the one at the moment of the strike.
        float force = striker.currentForce;
        Assert.True(UiHost.ClickLabel("Strike!"));
        Assert.False(striker.uiActive);
        GameRun.Until(() => striker.animationActive, 6);
        GameRun.Until(() => UI_Inventory.instance.HasItem(9402), 3);
        // The expected count is RoundToInt(1 + (force - 0.8) * 10). For example, a force of 0.92
        // gives 2.2, which is 2 items, and 0.97 gives 2.7, which is 3.
        Assert.Equal(Mathf.RoundToInt(1f + (force - 0.8f) * 10f), UI_Inventory.instance.CountItem(9402));
        // The expected points are FloorToInt(Lerp(1, 10, (force - 0.8) / 0.17)). A force of 0.92
        // gives t ≈ 0.706 and 7.35, so 7 points. Lerp clamps t, so a force of 0.97 or more gives
        // 10.
        Assert.Contains(UiHost.ScreenLines(), l => l.EndsWith(string.Format("Hit! {0} points!", Mathf.FloorToInt(Mathf.Lerp(1f, 10f, (force - 0.8f) / 0.17f)))));
        Assert.Equal(1, Variables.instance.GetVarIntValue("FestivalHighStriker"));
        GameRun.Until(() => !striker.animationActive, 5);
        // Once the animation ends, the marker must be back at local height 0.
        Assert.Equal(0, striker.transform.Find("Marker_LOD0").localPosition.y);
        Assert.Empty(GameRun.Exceptions);
    }
}
