/*
 * Player-specific animation ids for the unit animation base. Start installs the player's defaults
 * before base.Start runs. The overrides substitute the equipped weapon's take-hit, idle, walk and
 * run ids, and a weapon value of 0 means keep the default.
 */
using System.Collections.Generic;
using UnityEngine;
public class PlayerAnimations : UnitAnimations
{
    public GameObject characterModel;
    public override void Start()
    {
        humanoidAnimations = true;
        anim_idle = 9001;
        anim_run = 9002;
        anim_death = 44;
        anim_walk = 9003;
        anim_takeHit = 48;
        anim_talk = new List<int> { 9050, 9052, 9053 };
        anim_combatidle = 1040;
        base.Start();

        easyAnimator = GetComponent<EasyAnimator>();

    }
    public override int GetTakeHitAnimation()
    {
        int a = Player.instance.equipment.GetEquippedItem(ItemHandler.ItemType.weapon).takehitAnimation;
        if (a != 0)
            return a;
        else
            return base.GetTakeHitAnimation();
    }
    public override int GetIdleAnimation()
    {
        // Buff 22 with an amount above 1 switches idle to animation 835. Otherwise the base class
        // chooses.
        if (humanoidAnimations && unit.buffs.HasBuff(22) && unit.buffs.GetBuff(22).amount > 1)
            return 835;
        return base.GetIdleAnimation();
    }
    /// <summary>
    /// When the weapon's value is 0, each of the three ids goes back to its Start default, so an id
    /// from a previously equipped weapon does not linger.
    /// </summary>
    public override void UpdateAnimations()
    {
        int a = Player.instance.equipment.GetEquippedItem(ItemHandler.ItemType.weapon).idleAnimation;
        if (a != 0)
            anim_idle = a;
        else
            anim_idle = 9001;

        a = Player.instance.equipment.GetEquippedItem(ItemHandler.ItemType.weapon).walkAnimation;
        if (a != 0)
            anim_walk = a;
        else
            anim_walk = 9003;

        a = Player.instance.equipment.GetEquippedItem(ItemHandler.ItemType.weapon).runAnimation;
        if (a != 0)
            anim_run = a;
        else
            anim_run = 9002;
    }
    public override void Update()
    {
        base.Update();
    }
}
