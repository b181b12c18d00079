/*
 * Plays fights in a game entered through character creation and checks their effects on NPCs, the
 * player, loot, buffs and the UI. Each test queues commands, presses action bar keys or calls
 * handlers directly. It then lets game time pass with GameRun.Until until a stated condition
 * holds, and asserts on the handlers' lists. Every test ends by checking that no exception was
 * logged during the run.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CombatTests
{
    // A new game through character creation, standing in the village on its tile's ground.
    internal static Player IntoTheWorld() => GameRun.IntoTheWorld("Combat Test");

    [Fact]
    public void PlayerKillsARatThatDropsLootAndRespawns()
    {
        Player player = IntoTheWorld();
        // The rat of the spawner nearest the village (Data/Spawners); a left click on it queues this command (PlayerInput).
        NPC rat = null;
        // The assignment inside the condition keeps the rat once it appears. Matching the
        // spawner's starting position picks that one rat among any others of type 2.
        GameRun.Until(() => (rat = NPCHandler.instance.activeNpcs.Find(n => n.npcTypeId == 2 && n.startingPosition == new Vector3(862, 55, 1444))) != null, 20);
        player.commands.AddCommand(new PlayerCommands.Command_Attack { target = rat, overrideQueue = true });
        // A splat with damage 0 is passed over; the wait ends only on a hit that did damage.
        GameRun.Until(() => UI_HitSplashes.instance.hitSplats.Any(h => h.target == rat.transform && h.damage != 0), 20);
        // That damaging hit must have brought the rat's health below 8.
        Assert.True(rat.currentHealth < 8);
        GameRun.Until(() => rat.dead, 60);
        // The rat's death clears the player's attack target.
        Assert.Null(player.attacks.attackTarget);
        // The bag must lie within 2 units of where the rat fell; null entries in the list are
        // skipped.
        Assert.Contains(LootHandler.instance.lootBags, b => b != null && Vector3.Distance(b.transform.position, rat.transform.position) < 2);
        Assert.Contains(NPCHandler.instance.respawningNpcs, r => r.npcTypeId == 2);
        // The respawn is a new NPC object. The dead rat is excluded, destroyed entries are
        // skipped, and the new rat must stand at the same starting position.
        GameRun.Until(() => NPCHandler.instance.activeNpcs.Any(n => n != null && n != rat && n.npcTypeId == 2 && !n.dead && n.startingPosition == rat.startingPosition), 40);
        Assert.Empty(GameRun.Exceptions);
    }

    [Fact]
    public void PlayerDiesAndRisesAtTheRespawnPoint()
    {
        Player player = IntoTheWorld();
        // The wolf is only named as the attacker. The player takes the damage directly, and the
        // single hit is large enough to kill, as the next assert confirms.
        NPC wolf = NPCHandler.instance.SpawnNpc(4, player.transform.position + new Vector3(3, 0, 0));
        player.TakeDamage(new DamageHandler.Damage { damage = 500, attackerAccuracy = 1000, damageType = DamageHandler.DamageType.physical, attackerUnit = wolf });
        Assert.True(player.dead);
        // By the time the death screen shows, the player has already been revived at the first
        // respawn point with health back at the health stat.
        GameRun.Until(() => UI_DeathInfo.instance.active, 10);
        Assert.False(player.dead);
        Assert.Contains("YOU ARE DEAD", UiHost.ScreenLines());
        Assert.Equal(RespawnPointHandler.instance.respawnPoints[0].pos, player.transform.position);
        Assert.Equal(player.stats.GetStatValue(StatsHandler.StatType.health), player.currentHealth);
        Assert.Empty(GameRun.Exceptions);
    }

    [Fact]
    public void MagicBoltFliesAsAProjectile()
    {
        Player player = IntoTheWorld();
        // The rat stands 6 units away, and two frames pass before it is targeted.
        NPC rat = NPCHandler.instance.SpawnNpc(2, player.transform.position + new Vector3(6, 0, 0));
        GameRun.Frames(2);
        float mana = player.currentMana;
        player.commands.AddCommand(new PlayerCommands.Command_Attack { target = rat, overrideQueue = true });
        player.attacks.SelectAbility(5); // the spellbook's click
        // A projectile in flight shows that the bolt was cast, and its mana cost is checked while
        // it flies.
        GameRun.Until(() => ProjectileHandler.instance.projectiles.Count > 0, 5);
        Assert.True(player.currentMana < mana);
        // An empty projectile list means the bolt has landed.
        GameRun.Until(() => ProjectileHandler.instance.projectiles.Count == 0, 5);
        Assert.Contains(UI_HitSplashes.instance.hitSplats, h => h.target == rat.transform); // its hit or miss
        Assert.Empty(GameRun.Exceptions);
    }

    [Fact]
    public void SpellbookAndActionBarCastASpellThatCoolsDown()
    {
        Player player = IntoTheWorld();
        // Moving 20 units away makes Return's teleport back to the respawn point show up in the
        // player's position.
        player.transform.position += new Vector3(20, 0, 0);
        UI_BottomRightTabs.instance.OpenTab(UI_BottomRightTabs.Spellbook);
        GameRun.Frames(2);
        var spell = UI_Spellbook.instance.uISpells.Find(s => s.spellId == 2); // Return
        Assert.DoesNotContain(UI_Spellbook.instance.uISpells, s => s.spellId == 15); // not unlocked
        UI_ActionBar.instance.DragAbilityToSlot(0, 2); // the spell's icon dropped on the first slot
        float mana = player.currentMana;
        // Key 1 fires slot 0, where the spell was just placed; the draught tests use key 2 for
        // slot 1.
        EngineHost.PressKey(KeyCode.Alpha1);
        GameRun.Until(() => player.attacks.abilityCooldowns.Exists(c => c.abilityId == 2), 10);
        // The one cast takes exactly 10 mana.
        Assert.Equal(mana - 10, player.currentMana);
        Assert.Equal(RespawnPointHandler.instance.GetRespawnPoint().pos, player.transform.position);
        // Waits out the cast itself so that the action bar shows the cooldown left.
        GameRun.Until(() => player.attacks.attackTimer <= 0, 5);
        Assert.Contains("[59]", UiHost.ScreenLines()); // the seconds left on the spell
        // Clicking the spellbook icon during the cooldown is refused with a chat message and costs
        // no mana, as the unchanged mana shows.
        UiHost.Click(spell.icon.spawnedObject);
        GameRun.Frames(2);
        Assert.Contains(UiHost.ScreenLines(), l => l.Contains("Return is not ready yet!"));
        Assert.Equal(mana - 10, player.currentMana);
        Assert.Empty(GameRun.Exceptions);
    }

    [Fact]
    public void DraughtFromTheActionBarHealsOverTime()
    {
        Player player = IntoTheWorld();
        // Health is set low so that the heal has room to show.
        player.currentHealth = 5;
        UI_Inventory.instance.AddItem(169, 2);
        UI_ActionBar.instance.DragItemToSlot(1, 169);
        EngineHost.PressKey(KeyCode.Alpha2);
        GameRun.Until(() => player.buffs.HasBuff(25), 10);
        Assert.Contains(UI_Buffs.instance.buffs, b => b.target == player && b.typeId == 25);
        // Two draughts were added and fewer than two remain, so one was drunk.
        Assert.False(UI_Inventory.instance.HasItem(169, 2));
        // After 20 seconds the buff has run out, having raised health from 5 to somewhere between
        // 14 and 20.
        GameRun.Seconds(20);
        Assert.InRange(player.currentHealth, 14, 20);
        Assert.False(player.buffs.HasBuff(25));
        Assert.DoesNotContain(UI_Buffs.instance.buffs, b => b.target == player && b.typeId == 25);
        Assert.Empty(GameRun.Exceptions);
    }

    [Fact]
    public void DraughtChosenDuringASwingIsDrunk()
    {
        Player player = IntoTheWorld();
        UI_Inventory.instance.AddItem(169, 2);
        UI_ActionBar.instance.DragItemToSlot(1, 169);
        NPC rat = NPCHandler.instance.SpawnNpc(2, player.transform.position + new Vector3(2, 0, 0));
        player.commands.AddCommand(new PlayerCommands.Command_Attack { target = rat, overrideQueue = true });
        // A running timer while attacked is still false means the swing is winding up and has not
        // hit yet; the key press lands in that window.
        GameRun.Until(() => player.attacks.attackTimer > 0 && !player.attacks.attacked, 10); // the swing winds up
        EngineHost.PressKey(KeyCode.Alpha2);
        GameRun.Until(() => player.buffs.HasBuff(25), 10);
        // A draught was drunk even though a swing was in progress.
        Assert.False(UI_Inventory.instance.HasItem(169, 2));
        Assert.Empty(GameRun.Exceptions);
    }
}
