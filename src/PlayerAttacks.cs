/*
 * Player-specific attack behavior on top of the unit attack base. Start creates a hidden attack
 * marker and selects ability 0; UpdateAttacks then runs the base logic and keeps the marker on the
 * current target, except during dialogue, cinematics and crafting. Abilities are gated by magic
 * level and by fast travel, and learning one updates the chatbox, spellbook and action bar.
 * StartAttackEffects adds visuals after the base: a bow timer stretch, the weapon's own attack
 * animation, and temporary hand items for gathering abilities.
 */
using System.Collections.Generic;
using UnityEngine;
public class PlayerAttacks : UnitAttacks
{
    public GameObject attackmarker;
    public GameObject prefab_attackmarker;
    public override void Start()
    {
        base.Start();

        // Each player gets its own instance of the marker prefab. It stays hidden until
        // UpdateAttacks finds a target.
        attackmarker = Instantiate(prefab_attackmarker);
        attackmarker.SetActive(false);

        selectedAbility = AbilityHandler.instance.GetAbility(0);

    }
    public override bool CanSelectAbility(int abilityId, bool sendErrorMsg = false)
    {
        // No ability can be selected while the fast-travel horse is active. Every ability is then
        // checked against the magic skill level, whatever kind it is.
        if (FastTravelHorse.instance.active)
            return false;

        AbilityHandler.Ability ability = AbilityHandler.instance.GetAbility(abilityId);
        if (unit.levels.GetSkill(SkillsHandler.SkillType.magic).GetLevel() < ability.levelRequired)
        {
            if (sendErrorMsg)
                UI_Chatbox.instance.AddChatMessage("You need level " + ability.levelRequired + " Magic to cast this spell!");
            return false;
        }
        return true;
    }
    public override void LearnAbility(int abilityId)
    {
        // Adds to the list on Player.instance.attacks rather than this object's list. An id that
        // is already learned does nothing, so the sound, effect, message and action-bar entry
        // happen once per ability.
        if (!Player.instance.attacks.learnedAbilities.Contains(abilityId))
        {
            var ability = AbilityHandler.instance.GetAbility(abilityId);
            Player.instance.attacks.learnedAbilities.Add(abilityId);
            AudioHandler.instance.PlaySound(617, Player.instance.transform.position);

            GFXHandler.instance.PlayEffect(148, transform.position + new Vector3(0, 1, 0));
            UI_Chatbox.instance.AddChatMessage("<color=cyan>You have learned a new ability '" + AbilityHandler.instance.GetAbility(abilityId).name + "'!</color>");
            if (UI_Spellbook.instance.active)
                UI_Spellbook.instance.UpdateAvailableSpells();
            UI_ActionBar.instance.AddSpellOnLevelUp(ability);
        }
    }
    public override void AttackFinished()
    {
        UI_HUD.instance.DeactivateActionTimer();
        // The marker is hidden only when the target is gone or dead, so it stays visible between
        // attacks on a live target.
        if (attackTarget == null || attackTarget.dead)
        {
            attackmarker.SetActive(false);
        }
        base.AttackFinished();
    }
    public override void SetDefaultAbility()
    {
        // Uses the equipped weapon's abilityId when the weapon slot resolves to an item, and
        // ability 0 when it does not. Both UI lists are then reset to spell 0 and the inventory's
        // using overlay is turned off.
        var item = ItemHandler.instance.GetItem(player.equipment.GetSlot(ItemHandler.ItemType.weapon).itemId);
        if (item != null)
        {
            var ability = AbilityHandler.instance.GetAbility(item.abilityId);
            selectedAbility = ability;
        }
        else
        {
            selectedAbility = AbilityHandler.instance.GetAbility(0);
        }
        UI_Spellbook.instance.SetActiveSpell(0);
        UI_Abilities.instance.SetActiveSpell(0);
        UI_Inventory.instance.DisableUsingOverlay();
    }
    public override void StartAttackEffects()
    {

        base.StartAttackEffects();

        // With buff 6 and a bow equipped, the attack timer set by the base grows by half, so 2
        // becomes 3.
        if (unit.buffs.HasBuff(6) && ItemHandler.instance.ItemHasCategory(player.equipment.GetEquippedItemId(ItemHandler.ItemType.weapon), ItemHandler.ItemCategory.bow))
        {
            attackTimer += attackTimer * 0.5f;
        }

        // The weapon's own attack animation plays only for the weapon's own ability. Animator and
        // EasyAnimator are added to the weapon model the first time they are needed.
        if (player.equipment.GetEquippedItem(ItemHandler.ItemType.weapon).abilityId == currentAbility.abilityId)
        {
            int a = player.equipment.GetEquippedItem(ItemHandler.ItemType.weapon).attackWeaponAnimation;
            if (a != 0)
            {
                if (player.equipment.currentWeaponObject.GetComponent<Animator>() == null)
                {
                    player.equipment.currentWeaponObject.AddComponent<Animator>();
                }
                if (player.equipment.currentWeaponObject.GetComponent<EasyAnimator>() == null)
                {
                    player.equipment.currentWeaponObject.AddComponent<EasyAnimator>();
                }
                player.equipment.currentWeaponObject.GetComponent<EasyAnimator>().PlayAnimation(a);
            }
        }

        //Mining
        if (currentAbility.abilityId == 144 || currentAbility.abilityId == 262 || currentAbility.abilityId == 265 || currentAbility.abilityId == 268 || currentAbility.abilityId == 271)
        {
            // Each gathering group plays its effect in front of the player and shows temporary
            // hand and off-hand items for 4.25 seconds, which also hides the weapon for that long.
            // The ids in the fishing list are matched before the else-if chain below is checked.
            GFXHandler.instance.PlayEffectLookAt(162, Utils.PlayerPosition(), Utils.PlayerPosition() + Player.instance.transform.forward, 4f);
            player.ShowTemporaryHandItem("Hammer", 4.25f);
            player.ShowTemporaryOffHandItem("Chisel", 4.25f);
        }

        //Fishing
        if (new List<int> { 145, 263, 264, 279, 267, 270, 273 }.Contains(currentAbility.abilityId))
        {
            GFXHandler.instance.PlayEffectLookAt(163, Utils.PlayerPosition(), Utils.PlayerPosition() + Player.instance.transform.forward, 4f);
            player.ShowTemporaryHandItem("GuttingKnife", 4.25f);
            player.ShowTemporaryOffHandItem("Fish", 4.25f);
        }
        else if (currentAbility.abilityId == 146 || currentAbility.abilityId == 267 || currentAbility.abilityId == 270 || currentAbility.abilityId == 273)
        {
            GFXHandler.instance.PlayEffectLookAt(163, Utils.PlayerPosition(), Utils.PlayerPosition() + Player.instance.transform.forward, 4f);
            player.ShowTemporaryHandItem("GuttingKnife", 4.25f);
            player.ShowTemporaryOffHandItem("186", 4.25f);
        }

        //Chopping wood
        else if (currentAbility.abilityId == 147 || currentAbility.abilityId == 260 || currentAbility.abilityId == 261 || currentAbility.abilityId == 266 || currentAbility.abilityId == 269 || currentAbility.abilityId == 272)
        {
            GFXHandler.instance.PlayEffectLookAt(164, Utils.PlayerPosition(), Utils.PlayerPosition() + Player.instance.transform.forward, 4f);
            player.ShowTemporaryHandItem("942", 4.25f);
        }
        else if (currentAbility.abilityId == 158)
        {
            // Ability 158 places its effect at the target's position, so it reads attackTarget
            // directly.
            GFXHandler.instance.PlayEffect(170, attackTarget.transform.position);
        }
    }
    public override void UpdateAttacks()
    {
        // While a dialogue, a cinematic or the crafting window is active, the base attack update
        // does not run at all and the marker is left as it was.
        if (!DialogueHandler.instance.dialogueActive && !CinematicMaster3000.instance.CinematicActive() && !UI_Crafting.instance.active)
        { 
            base.UpdateAttacks();
            if (attackTarget != null)
            {
                // The marker follows the target's model transform, not the unit root, and is shown
                // again every frame the target exists.
                attackmarker.transform.position = attackTarget.unitModel.transform.position;
                attackmarker.SetActive(true);
            }
            else
            {
                attackmarker.SetActive(false);
            }
        }
    }
    public override void UpdateSpec()
    {
        UI_HUD.instance.UpdateSpec();
    }
}
