/*
 * Runs the one player-controlled unit. Awake publishes the static instance. ManualStart must be
 * called after Awake; it links the sibling player components, registers the unit, sets base stats
 * and starts a quarter-second tick. Each override of a Unit hook (health, mana, damage, teleport,
 * death) runs the base logic and then passes the change on to the HUD, audio, quest and other
 * singleton handlers. On death the player may lose some carried and equipped items, picked by
 * value and by a safe chance that shrinks as a counter on the respawn handler grows. The animation
 * and attack classes reach this object through Player.instance.
 */
using Assets.Scripts;
using Assets.Scripts.Handlers;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
public class Player : Unit
{
    /// <summary>
    /// Set in Awake, so the Player that woke most recently is the one every Player.instance lookup
    /// returns.
    /// </summary>
    public static Player instance;
    public PlayerInput inputs;
    public PlayerMovement movement;
    public PlayerInteract interact;
    public PlayerEquipment equipment;
    public PlayerHealth health;
    public PlayerCommands commands;
    public PlayerFollowers followers;
    public MusicPlayer musicPlayer;
    public PlayerLevels playerLevels;
    public PlayerAttacks playerAttacks;
    public GameObject temporaryHandItemModel;
    /// <summary>
    /// Starts false, so the first Update runs the one-time outline setup and then sets it to true.
    /// </summary>
    bool lateStart;
    public List<int> visibleNpcIds = new List<int>();
    public List<int> visibleLootIds = new List<int>();
    void Awake()
    {
        instance = this;
    }
    /// <summary>
    /// Unity does not call this itself, so it runs only when another script calls it. None of the
    /// GetComponent results are null-checked, so every sibling component has to exist on the same
    /// GameObject.
    /// </summary>
    public void ManualStart()
    {
        SetupUnit();

        commands = GetComponent<PlayerCommands>();
        animations = GetComponent<PlayerAnimations>();
        animations.unit = this;
        inputs = GetComponent<PlayerInput>();
        // The base field attacks and the typed field playerAttacks end up holding the same
        // component. The same goes for levels and playerLevels a few lines below.
        attacks = gameObject.GetComponent<PlayerAttacks>();
        playerAttacks = (PlayerAttacks)attacks;
        movement = GetComponent<PlayerMovement>();
        interact = GetComponent<PlayerInteract>();
        equipment = GetComponent<PlayerEquipment>();
        levels = GetComponent<PlayerLevels>();
        playerLevels = GetComponent<PlayerLevels>();
        health = GetComponent<PlayerHealth>();
        followers = GetComponent<PlayerFollowers>();

        SetTeam(0);
        UnitHandler.instance.RegisterUnit(this);
        unitPlayer = this;

        // Calls Tick250 once at once and then every 0.25 seconds. That interval matches the 0.25
        // passed to buffs.Tick250.
        InvokeRepeating("Tick250", 0, 0.25f);
        name = "Rothar";
        stats.SetStat(StatsHandler.StatType.health, 20);
        stats.SetStat(StatsHandler.StatType.mana, 20);
        
        stats.SetStat(StatsHandler.StatType.healthregen, 1);
        stats.SetStat(StatsHandler.StatType.movementSpeed, 4f);
        UI_Healthbars.instance.AddUnitTag(this, gameObject, "Rothar Aercrest");

        // A stored nonzero value turns godmode on and a stored zero turns it off. If the key is
        // absent, the field keeps its existing value.
        if (PlayerPrefs.HasKey("godmode"))
            godmode = PlayerPrefs.GetInt("godmode") == 0 ? false : true;


        // The music player is added at runtime rather than looked up, so each call to ManualStart
        // adds another MusicPlayer component.
        musicPlayer = gameObject.AddComponent<MusicPlayer>();

    }
    /// <summary>
    /// The one-argument form shows the item for one second.
    /// </summary>
    public override void ShowTemporaryHandItem(string itemId)
    {
        ShowTemporaryHandItem(itemId, 1);
    }
    /// <summary>
    /// Hides the equipped weapon for the same duration first, so the weapon stays hidden while the
    /// temporary item is shown.
    /// </summary>
    public override void ShowTemporaryHandItem(string itemId, float time)
    {
        equipment.HideWeapon(time);
        base.ShowTemporaryHandItem(itemId, time);
    }

    public override void ShowTemporaryOffHandItem(string itemId, float time)
    {
        equipment.HideWeapon(time);
        base.ShowTemporaryOffHandItem(itemId, time);
    }
    /// <summary>
    /// Takes 70% of the best of swordsmanship, archery and magic, plus 30% of defence, and
    /// truncates toward zero. Example: levels 40, 10, 20 with defence 30 give 40*0.7 + 30*0.3 = 28
    /// + 9 = 37.
    /// </summary>
    public int GetCombatLevel()
    {
        List<int> combatSkills = new List<int>();

        combatSkills.Add(levels.GetSkill(SkillsHandler.SkillType.swordsmanship).GetLevel());
        combatSkills.Add(levels.GetSkill(SkillsHandler.SkillType.archery).GetLevel());
        combatSkills.Add(levels.GetSkill(SkillsHandler.SkillType.magic).GetLevel());

        return (int)(Mathf.Max(combatSkills.ToArray()) * 0.7f + levels.GetSkill(SkillsHandler.SkillType.defence).GetLevel() * 0.3f);

    }
    /// <summary>
    /// A plain sum of the twelve listed skill levels. A skill type not listed here adds nothing.
    /// </summary>
    public int GetTotalLevel()
    {
        int totalLevel = 0;
        totalLevel += levels.GetSkill(SkillsHandler.SkillType.alchemy).GetLevel();
        totalLevel += levels.GetSkill(SkillsHandler.SkillType.archery).GetLevel();
        totalLevel += levels.GetSkill(SkillsHandler.SkillType.blacksmithy).GetLevel();
        totalLevel += levels.GetSkill(SkillsHandler.SkillType.carpentry).GetLevel();
        totalLevel += levels.GetSkill(SkillsHandler.SkillType.cooking).GetLevel();
        totalLevel += levels.GetSkill(SkillsHandler.SkillType.defence).GetLevel();
        totalLevel += levels.GetSkill(SkillsHandler.SkillType.fishing).GetLevel();
        totalLevel += levels.GetSkill(SkillsHandler.SkillType.magic).GetLevel();
        totalLevel += levels.GetSkill(SkillsHandler.SkillType.mining).GetLevel();
        totalLevel += levels.GetSkill(SkillsHandler.SkillType.swordsmanship).GetLevel();
        totalLevel += levels.GetSkill(SkillsHandler.SkillType.tailoring).GetLevel();
        totalLevel += levels.GetSkill(SkillsHandler.SkillType.woodcutting).GetLevel();

        return totalLevel;

    }
    public void LearnAbility(int abilityId)
    {
        attacks.LearnAbility(abilityId);
    }
    /// <summary>
    /// The base moves the unit first; then the environment, camera, combat audio, minimap and loot
    /// are reset for the new spot. Buffs 7 and 82 are stripped before the autosave, so the save
    /// never contains them. Scenes are unloaded last, after the save.
    /// </summary>
    public override void Teleport(Vector3 vector3)
    {
        base.Teleport(vector3);
        EnvironmentAreaHandler.instance.Teleport();
        CBCameraController.instance.Teleport();
        AudioHandler.instance.EndCombat();
        UI_Minimap.instance.CloseMap();
        LootHandler.instance.RemoveAllLoot();
        buffs.RemoveBuffs(7); //Remove Combat
        buffs.RemoveBuffs(82); //Remove Dueling
        SaveHandler.instance.AutoSave(true);
        OpenWorldLoader.instance.UnloadScenes();
    }

    /// <summary>
    /// buffs.Tick250 advances buff timers by the fixed 0.25 seconds, not by measured time. The mana
    /// HUD is refreshed on every tick.
    /// </summary>
    void Tick250()
    {
        buffs.Tick250(0.25f);
        BaseCombatTick250();
        UI_HUD.instance.UpdateMana();
    }


    /// <summary>
    /// The outline is added on the first frame instead of in ManualStart; after that, UnitUpdate
    /// runs every frame.
    /// </summary>
    void Update()
    {
        if (!lateStart)
        {
            lateStart = true;
            UI_HighlightInteractables.instance.AddOutline(gameObject);
        }

        UnitUpdate();
    }

    /// <summary>
    /// Both health setters refresh the HUD only after the base has changed the value, so the bar
    /// shows the new amount.
    /// </summary>
    public override void AddHealth(float amount)
    {
        base.AddHealth(amount);
        UI_HUD.instance.UpdateHealth();

    }
    public override void SetHealth(float amount)
    {
        base.SetHealth(amount);
        UI_HUD.instance.UpdateHealth();
    }
    /// <summary>
    /// Raised near the start of Death, before base.Death runs, so subscribers see the player's
    /// state from before the base death logic.
    /// </summary>
    public static event Action PlayerDeath;

    /// <summary>
    /// The first steps run on every death: logging, closing UI, the base death, events, the
    /// animation, a 3-second respawnTimer and clearing combat and interaction state. The later
    /// steps can end early, first inside the quest 104 radius and then in the quest 125 scene
    /// window. Only when neither applies are items dropped, the game autosaved and death music
    /// played.
    /// </summary>
    public override void Death(DamageHandler.Damage damage)
    {

        // Logs the death position as text through the event logger.
        JalvetraEventLogger.Instance.AddEvent("Death", transform.position.ToString());

        UI_StorageBagHandler.instance.CloseAllBags();

        PlayerDeath?.Invoke();


        base.Death(damage);
        Events.instance.Trigger(Events.ActionType.PlayerDeath);

        animations.PlayAnimation(44);
        health.respawnTimer = 3;

        AudioHandler.instance.EndCombat();
        inCombatTimer = 0;


        UI_FadeToBlack.instance.FadeToBlack(0.5f);
        commands.ForceClearCommands();
        OgreMountainBanditsHandler.instance.PlayerDeath();
        AudioHandler.instance.Play2DSound(28);

        UI_BottomRightTabs.instance.CloseAllTabs();
        UI_ItemTooltips.instance.Deactivate();



        // Zeroing both timers and clearing the target stops any attack in progress. The
        // interaction cancels stop queued move-to-interact actions.
        attacks.attackDelayTimer = 0f;
        attacks.attackTimer = 0f;
        attacks.SetTarget(null);
        animations.PlayAnimation(animations.anim_death);
        interact.CancelMoveToInteract();
        interact.CancelInteract();


        // DeathCounter always goes up by one. When an NPC did the killing, a counter named
        // KilledByNpc plus its npcTypeId also goes up; type 12, for example, uses KilledByNpc12.
        Variables.instance.IncreaseVarInt("DeathCounter");
        if (damage.attackerUnit != null && damage.attackerUnit.unitNpc != null)
        {
            Variables.instance.IncreaseVarInt("KilledByNpc" + damage.attackerUnit.unitNpc.npcTypeId);
            Events.instance.TriggerPlayerKilledByNpc(damage.attackerUnit.unitNpc);
        }

        // Within 30 units of this fixed point, the death moves quest 104 phases after 2 seconds: 1
        // goes to 2, 3 and 5 go to 4, and 7 goes to 6. Every path through this block returns, so
        // dying here never drops items, autosaves or plays death music.
        if (Utils.DistanceToPlayer(new Vector3(700, 30, 270)) < 30)
        {
            DelayedActions.instance.AddAction(new DelayedActions.DelayedAction { actionType = DelayedActions.ActionType.Action, timer = 2, actions = "SetVar=Q104FightAfterQuest-0" });
            if (QuestHandler.instance.getQuestPhase(104) == 1)
            {
                DelayedActions.instance.AddAction(new DelayedActions.DelayedAction { actionType = DelayedActions.ActionType.Action, timer = 2, actions = "UpdateQuest=104-2" });
                return;
            }
            if (QuestHandler.instance.getQuestPhase(104) == 3)
            {
                DelayedActions.instance.AddAction(new DelayedActions.DelayedAction { actionType = DelayedActions.ActionType.Action, timer = 2, actions = "UpdateQuest=104-4" });
                return;
            }
            if (QuestHandler.instance.getQuestPhase(104) == 5)
            {
                DelayedActions.instance.AddAction(new DelayedActions.DelayedAction { actionType = DelayedActions.ActionType.Action, timer = 2, actions = "UpdateQuest=104-4" });
                return;
            }
            if (QuestHandler.instance.getQuestPhase(104) == 7)
            {
                DelayedActions.instance.AddAction(new DelayedActions.DelayedAction { actionType = DelayedActions.ActionType.Action, timer = 2, actions = "UpdateQuest=104-6" });
                return;
            }
            return;
        }

        var map = MapsHandler.instance.GetMap();

        // With quest 125 at phase 6 or later, a death in scenes x 26–27, y 3–4 also skips item
        // loss, the autosave and death music.
        if (QuestHandler.instance.getQuestPhase(125) >= 6 && map.sceneId.x >= 26 && map.sceneId.x <= 27 && map.sceneId.y >= 3 && map.sceneId.y <= 4)
        {
            return;
        }

        DropItemsOnDeath();
        SaveHandler.instance.AutoSave(true);
        AudioHandler.instance.Play2DSound(80);
        // A temporary music area, 20 units across, is placed at the death spot. Its priority of
        // 999 lets it take over the music, and it is destroyed after 5 seconds.
        GameObject go = new GameObject("Death Music");
        go.transform.position = Player.instance.transform.position;
        go.transform.localScale = new Vector3(20f, 20f, 20f);
        MusicArea ma = go.AddComponent<MusicArea>();
        ma.musicId = 18;
        ma.ambienceId = 14;
        ma.priority = 999;
        ma.speedUpTransition = true;
        Destroy(go, 5);
    }

    /// <summary>
    /// One drop candidate. slot holds either an inventory ItemSlot or an equipment EquipmentSlot.
    /// The drop loop checks which type it is to decide how to spawn loot and empty the slot, and
    /// price is only used for sorting.
    /// </summary>
    class DroppingOnDeathItem
    {
        public int itemId;
        public int amount;
        public int price;
        public object slot;

    }
    /// <summary>
    /// Gathers droppable items from the inventory and the equipment and sorts them by value. The
    /// five most valuable are always kept. Each other item is dropped as loot at the player's
    /// position when a roll beats the safe chance.
    /// </summary>
    private void DropItemsOnDeath()
    {
        // Deaths in the troll arena, during the plant boss, or on map cells (13,8) and (27,3)
        // return before the drop counter is raised, so they neither lose items nor make later
        // deaths cost more.
        if (TrollArena.instance != null && TrollArena.instance.PlayerIsInArena())
        {
            return;
        }

        if (Q71BossPlantHandler.instance != null && Q71BossPlantHandler.instance.active)
        {
            // During the plant boss, holding item 871 with quest 71 at phase 2 sets the quest back
            // to phase 1, and item 871 is removed. Nothing else is dropped.
            if (UI_Inventory.instance.HasItem(871) && QuestHandler.instance.getQuestPhase(71) == 2)
                QuestHandler.instance.UpdateQuest(71, 1);
            if (UI_Inventory.instance.HasItem(871))
            {
                UI_Inventory.instance.RemoveItem(871);

                UI_Chatbox.instance.AddChatMessage("<color=red>In the scuffle you seem to have dropped the plant's venom.</color>");
            }
            return;
        }

        if (Utils.GetMapPos() == new Vector2(13, 8))
        {
            return;
        }

        if (Utils.GetMapPos() == new Vector2(27, 3))
        {
            return;
        }

        //Make list of all dropable items, sort by most value
        List<DroppingOnDeathItem> droppingOnDeathItems = new();
        foreach (UI_Inventory.ItemSlot slot in UI_Inventory.instance.itemSlots)
        {
            ItemHandler.Item item = slot.GetItem();
            if (slot != null && slot.itemId != 0 && !item.undroppable && !item.undroppableOnDeath && !item.itemCategory.Contains(ItemHandler.ItemCategory.questitem))
            {
                // An inventory stack is valued at unit price times amount, so 10 items at price 5
                // rank as 50.
                droppingOnDeathItems.Add(new DroppingOnDeathItem { itemId = slot.itemId, amount = slot.itemAmount, price = slot.GetItem().price * slot.itemAmount, slot = slot });
            }
        }
        foreach (PlayerEquipment.EquipmentSlot slot in equipment.equipmentSlots)
        {
            ItemHandler.Item item = slot.GetItem();
            if (slot != null && slot.itemId != 0 && !item.undroppable && !item.undroppableOnDeath && !item.itemCategory.Contains(ItemHandler.ItemCategory.questitem))
            {
                // Equipped items always count as one item at their unit price.
                droppingOnDeathItems.Add(new DroppingOnDeathItem { itemId = slot.itemId, amount = 1, price = ItemHandler.instance.GetItem(slot.itemId).price, slot = slot });
            }
        }

        // Sorted from highest value to lowest, so the Take(5) below keeps the five most valuable
        // candidates. Items of equal price keep their collection order, inventory before
        // equipment.
        droppingOnDeathItems = droppingOnDeathItems.OrderByDescending(x => x.price).ToList();

        // The safe chance is read from the multiplier's value before this death, then the
        // multiplier goes up by one. Multiplier 0 gives 80, 1 gives 60, 2 gives 40, and 4 or more
        // gives 0. The roll is an integer from 0 to 100, and an item drops when the roll exceeds
        // the chance: at 80, that is 20 of the 101 values.
        int loot = RespawnPointHandler.instance.itemsDroppedOnDeathMultiplier;
        RespawnPointHandler.instance.itemsDroppedOnDeathMultiplier = RespawnPointHandler.instance.itemsDroppedOnDeathMultiplier + 1;
        int safeChance = Mathf.Clamp(80 - loot * 20, 0, 100);

        var safeSlots = droppingOnDeathItems.Take(5).ToList();

        //Log how much is lost
        string deathLootString = "";
        foreach (DroppingOnDeathItem slot in droppingOnDeathItems)
        {
            //If slot not item of the highest value, and the safe chance roll fails, drop item.
            if (!safeSlots.Contains(slot) && UnityEngine.Random.Range(0, 101) > safeChance)
            {
                if (slot.slot is UI_Inventory.ItemSlot)
                {
                    UI_Inventory.ItemSlot inventorySlot = (UI_Inventory.ItemSlot)slot.slot;
                    // The loot uses the inventory slot id. The scavenger shop gets an entry only
                    // when CreateLoot returns a spawner, but the slot is cleared in every case.
                    LootHandler.LootSpawner loot2 = LootHandler.instance.CreateLoot(inventorySlot.itemId, inventorySlot.itemAmount, instance.transform.position, 3600, false, false, inventorySlot.slotId);
                    deathLootString += inventorySlot.itemId + ",";
                    if (loot2 != null)
                        ScavengerShopHandler.instance.AddItem(inventorySlot.itemId, inventorySlot.itemAmount, loot2.uniqueId);
                    inventorySlot.ClearSlot();
                }
                else if (slot.slot is PlayerEquipment.EquipmentSlot)
                {
                    PlayerEquipment.EquipmentSlot equipmentSlot = (PlayerEquipment.EquipmentSlot)slot.slot;
                    // Equipment loot passes -1 as its inventory slot, together with the equipment
                    // slot type. The slot is then unequipped with false as the second argument.
                    LootHandler.LootSpawner loot2 = LootHandler.instance.CreateLoot(equipmentSlot.itemId, 1, instance.transform.position, 3600, false, false, -1, true, (int)equipmentSlot.slotType);
                    deathLootString += equipmentSlot.itemId + ",";

                    if (loot2 != null)
                        ScavengerShopHandler.instance.AddItem(equipmentSlot.itemId, 1, loot2.uniqueId);
                    equipment.UnequipSlot(equipmentSlot.slotType, false);
                }
            }
        }
        // Logged after the loop as a comma-separated list of dropped item ids, each followed by a
        // comma. The list is empty when nothing dropped.
        JalvetraEventLogger.Instance.AddEvent("DeathLoot", deathLootString);
    }
    /// <summary>
    /// Adds each ability that is unlocked by default and whose levelRequired is at or below the
    /// player's current magic level to the action bar.
    /// </summary>
    public void NewCharacterSetup()
    {
        foreach (var a in AbilityHandler.instance.abilities)
        {
            if (a.unlockedByDefault)
            {
                if (instance.levels.GetSkill(SkillsHandler.SkillType.magic).GetLevel() >= a.levelRequired)
                    UI_ActionBar.instance.AddSpellOnLevelUp(a);
            }
        }
    }
    /// <summary>
    /// A null damage is ignored. Heals skip the whole reaction block but still end fast travel and
    /// go through the base TakeDamage. The trait, bandage and damage-scaling checks run before
    /// base.TakeDamage, so they use the health from before this hit.
    /// </summary>
    public override void TakeDamage(DamageHandler.Damage damage)
    {
        if (damage == null)
            return;

        if (damage.damageFlags == null || !damage.damageFlags.heal)
        {
            interact.TakeDamage();

            // Traits 256 and 257 each roll separately: above 85 on the runtime random roll, with
            // magic-skill armor (256) or head gear (257) equipped, restores 20% of the mana stat,
            // truncated. A mana stat of 20 gives 4.
            if (Traits.instance.HasTrait(256) && JalvetraRuntimeUtils.Random() > 85)
            {
                if (equipment.GetEquippedItem(ItemHandler.ItemType.armor) != null && equipment.GetEquippedItem(ItemHandler.ItemType.armor).skill == SkillsHandler.SkillType.magic)
                {
                    AddMana((int)(stats.GetStatValue(StatsHandler.StatType.mana) * 0.2f));
                    GFXHandler.instance.PlayEffect(40, transform.position + new Vector3(0, 0.5f, 0));
                }
            }
            if (Traits.instance.HasTrait(257) && JalvetraRuntimeUtils.Random() > 85)
            {
                if (equipment.GetEquippedItem(ItemHandler.ItemType.head) != null && equipment.GetEquippedItem(ItemHandler.ItemType.head).skill == SkillsHandler.SkillType.magic)
                {
                    AddMana((int)(stats.GetStatValue(StatsHandler.StatType.mana) * 0.2f));
                    GFXHandler.instance.PlayEffect(40, transform.position + new Vector3(0, 0.5f, 0));
                }
            }

            // With buff 108 active, being below 30% of maximum health before the hit heals 40% of
            // maximum and uses up the buff. Example: 5 of 20 is 0.25, so the player heals 8.
            if (buffs.HasBuff(108) && currentHealth / stats.GetStatValue(StatsHandler.StatType.health) < 0.3f)
            {
                AddHealth(stats.GetStatValue(StatsHandler.StatType.health) * 0.4f);
                buffs.RemoveBuff(108);
                UI_NPCChatBubbles.instance.AddChatBubbleNoName("You use a bandage to heal your wounds.", transform);
                GFXHandler.instance.PlayEffect(148, transform.position);
            }

            if (Traits.instance.HasTrait(24))
            {
                // Trait 24 raises incoming damage by half and truncates, so 7 becomes 10.
                damage.damage = (int)(damage.damage * 1.5f);
            }

            if (currentHealth < 15 && damage.damageType == DamageHandler.DamageType.magic && stats.GetStatValue(StatsHandler.StatType.resistanceMagical) < 0)
            {
                UI_TutorialTips.instance.ShowTip(10);
            }
        }


        if(FastTravelHorse.instance.active)
        {
            FastTravelHorse.instance.EndTravel();
        }

        base.TakeDamage(damage);
        // The remaining reactions run only if the player survived the hit; the HUD is also
        // refreshed only then.
        if (!dead)
        {
            if (damage.damageFlags == null || !damage.damageFlags.heal)
            {
                if (damage.attackerUnit != null)
                    AudioHandler.instance.StartCombat();

                // The sound cooldown is set to 0.5 when a sound plays, and a new sound can only
                // start once it is back at or below zero. Heavy chest armor picks from its own
                // sound set even for zero damage; other armor plays a sound only when damage is
                // above zero.
                if (canPlayTakehitSfx <= 0)
                {
                    canPlayTakehitSfx = 0.5f;
                    List<int> takehitSfx = new List<int>();
                    var chestSlot = equipment.GetSlot(ItemHandler.ItemType.armor);

                    var chestItem = chestSlot.GetItem();
                    if (chestItem != null && chestItem.itemCategory.Contains(ItemHandler.ItemCategory.heavyArmor))
                    {
                        takehitSfx = new List<int> { 763, 764, 765, 766 };
                    }
                    else if (damage.damage > 0)
                    {
                        takehitSfx = new List<int> { 676, 677, 678, 679, 680 };
                    }

                    if (takehitSfx.Count > 0)
                        AudioHandler.instance.Play2DSound(takehitSfx[UnityEngine.Random.Range(0, takehitSfx.Count)]);
                }



                // A flinch plays only when the damage allows one, no attack delay is pending,
                // buffs 7 and 117 are absent and the pathfinder is not moving toward a target. A
                // shield swaps in animation 120.
                if (damage.takeHitAnimation != -1 && attacks.attackDelayTimer <= 0 && !buffs.HasBuff(7) && !pfinder.IsMovingTowardsTarget() && !buffs.HasBuff(117))
                {
                    if (instance.equipment.GetEquippedItemId(ItemHandler.ItemType.shield) != 0)
                        animations.PlayAnimation(120, 1, true);
                    else
                        animations.PlayAnimation(animations.GetTakeHitAnimation(), 1, true);
                }

                //Parry
                if (damage.damageType == DamageHandler.DamageType.melee && UnityEngine.Random.Range(0, 101) > 67 && ItemHandler.instance.ItemHasCategory(equipment.GetEquippedItemId(ItemHandler.ItemType.weapon), ItemHandler.ItemCategory.bow))
                {
                    // The roll succeeds on 68 to 100, which is 33 of 101 values. Any existing buff
                    // 6 is removed before it is added again for 5, so the duration restarts
                    // instead of stacking.
                    if (buffs.HasBuff(6)) buffs.RemoveBuffs(6);
                    buffs.AddBuff(6, 5); //Parry
                }

                //Auto Retaliate
                if (GameplayOptions.instance.options.autoRetaliate && commands.commandList.Count == 0 && damage.attackerUnit != null && damage.attackerUnit.unitNpc != null && !buffs.HasBuff(7) && !buffs.HasBuff(2) && !buffs.HasBuff(82) && !buffs.HasBuff(117) && !KeyboardInputs.instance.GetKey("Stop"))
                {
                    // Counterattacks only when the option is on, no command is queued, the
                    // attacker is an NPC, none of buffs 7, 2, 82 or 117 is active and the Stop key
                    // is not held. The command overrides the queue.
                    commands.AddCommand(new PlayerCommands.Command_Attack { overrideQueue = true, target = damage.attackerUnit.unitNpc });
                }

            }
            UI_HUD.instance.UpdateHealth();
        }
    }

    public override void AddSpecialPower(int v)
    {
        base.AddSpecialPower(v);
        UI_HUD.instance.UpdateSpec();
    }

    public override void AddMana(int amount)
    {
        base.AddMana(amount);

        UI_HUD.instance.UpdateMana();
    }



}
