/*
 * Checks how skill XP is earned and shown: hits feed the XP tracker and level-up messages, a
 * level-5 cap holds until a quest is done, a consumable raises max health for good, and a trainer
 * sells a trait for gold. Each test starts from CombatTests.IntoTheWorld and drives the game
 * through inventory, commands, key presses and UI clicks. It then reads the screen text or handler
 * state, and most tests finish by asserting that no exceptions were logged.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static SkillsHandler;

public class SkillsTests
{
    [Fact]
    public void HitsGiveXpThatLevelsUpInTheSkillsTab()
    {
        Player player = CombatTests.IntoTheWorld();
        UI_Inventory.instance.AddItem(238, 1);
        player.equipment.EquipItem(238);
        NPC rat = NPCHandler.instance.SpawnNpc(2, player.transform.position + new Vector3(2, 0, 0));
        player.commands.AddCommand(new PlayerCommands.Command_Attack { target = rat, overrideQueue = true });
        UnitSkills.Skill sword = player.levels.GetSkill(SkillType.swordsmanship);
        // Waits up to 30 for the first hit to land, then one more frame so the tracker can draw
        // it.
        GameRun.Until(() => sword.xp > 0, 30);
        GameRun.Frames(1);
        var screen = UiHost.ScreenLines();
        Assert.Contains("Attack", screen); // the XP tracker
        // The tracker shows the gained XP with at most one decimal, so 4 reads "+4" and 2.5 reads
        // "+2.5".
        Assert.Contains("+" + sword.xp.ToString("0.#"), screen);

        player.levels.AddXp(SkillType.swordsmanship, 30); // as a quest reward gives it
        Assert.Equal(2, sword.GetLevel());
        GameRun.Frames(2);
        Assert.Contains(UiHost.ScreenLines(), l => l.Contains("Attack increased to level 2."));
        UI_BottomRightTabs.instance.OpenTab(UI_BottomRightTabs.Skills);
        GameRun.Frames(2);
        // The expected total is the sum of every skill's level, recomputed here from the same
        // skills the tab reads.
        Assert.Contains("Total level: " + player.levels.skills.Sum(s => s.GetLevel()), UiHost.ScreenLines());
        Assert.Empty(GameRun.Exceptions);
    }

    [Fact]
    public void XpStopsAtLevelFiveUntilTheTownQuestIsDone()
    {
        Player player = CombatTests.IntoTheWorld();
        UnitSkills.Skill defence = player.levels.GetSkill(SkillType.defence);
        // Tops defence up to exactly one point past the level-5 threshold, whatever XP it already
        // had.
        player.levels.AddXp(SkillType.defence, GetXpRequiredForLevel(5) + 1 - defence.xp);
        Assert.Equal(5, defence.GetLevel());
        float xp = defence.xp;
        player.levels.AddXp(SkillType.defence, 10);
        Assert.Equal(xp, defence.xp);
        // Moving the quest to stage 999 lifts the cap, after which the same 10 XP is added in
        // full.
        QuestHandler.instance.UpdateQuest(QuestHandler.Quest.letsTalkDowntown, 999);
        player.levels.AddXp(SkillType.defence, 10);
        Assert.Equal(xp + 10, defence.xp);
    }

    [Fact]
    public void TonicRaisesMaxHealthForGood()
    {
        Player player = CombatTests.IntoTheWorld();
        float health = player.stats.GetStatValue(StatsHandler.StatType.health);
        UI_Inventory.instance.AddItem(1900, 1);
        UI_ActionBar.instance.DragItemToSlot(0, 1900);
        EngineHost.PressKey(KeyCode.Alpha1);
        // Pressing action slot 1 uses the tonic, and the tonic leaving the inventory marks the use
        // as finished.
        GameRun.Until(() => !UI_Inventory.instance.HasItem(1900), 10);
        Assert.Equal(health + 5, player.stats.GetStatValue(StatsHandler.StatType.health));
        Assert.Equal(5, PermanentStatBoostsHandler.instance.boostedStats[StatsHandler.StatType.health]);
        Assert.Empty(GameRun.Exceptions);
    }

    [Fact]
    public void TrainerTeachesATraitForGold()
    {
        Player player = CombatTests.IntoTheWorld();
        player.levels.AddXp(SkillType.defence, GetXpRequiredForLevel(5));
        CBActions.instance.ExecuteCBActions("OpenTrainer=defence-5"); // a trainer's dialogue option
        GameRun.Frames(1);
        Assert.Contains("Defence Training", UiHost.ScreenLines());
        // The tier's one trait, Defence lessons I (300 gold): an icon button, the window's last.
        void BuyTrait()
        {
            var window = Object.FindObjectsOfType<RectTransform>().First(t => t.name == "UI/Trainer");
            UiHost.Click(window.GetComponentsInChildren<Button>().Last().gameObject);
            GameRun.Frames(1);
            Assert.True(UiHost.ClickLabel("Yes"));
            GameRun.Frames(1);
        }
        BuyTrait();
        Assert.Contains(UiHost.ScreenLines(), l => l.Contains("You don't have enough gold to do that."));
        Assert.False(Traits.instance.HasTrait(36));
        // This is exactly the 300 the trait costs, so the later check that none are left shows the
        // full price was taken.
        UI_Inventory.instance.AddItem(131, 300);
        BuyTrait();
        Assert.True(Traits.instance.HasTrait(36));
        Assert.False(UI_Inventory.instance.HasItem(131, 1));
        Assert.Empty(GameRun.Exceptions);
    }
}
