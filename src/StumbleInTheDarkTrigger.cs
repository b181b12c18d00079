/*
 * Once a second, starting one second after Start, checks each child TriggerBox and, when its
 * containment check passes, may make the player stumble. A stumble brings a camera shake, a
 * delayed cry and true-damage hit, an on-screen message and a short animation buff.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class StumbleInTheDarkTrigger : MonoBehaviour
{
  List<TriggerBox> triggerBoxes = new List<TriggerBox>();

  void Start()
  {
    InvokeRepeating("Tick1000", 1f, 1f);
    triggerBoxes = GetComponentsInChildren<TriggerBox>().ToList();
  }
  void Tick1000()
  {
    foreach(TriggerBox triggerBox in triggerBoxes)
    {
      if(Utils.ColliderContainsPoint(triggerBox.transform))
      {
        // Needs no torch-category item equipped, a Utils.Random() roll above 80, the player's path
        // finder moving towards its target, and no buff 37. Each box is tested on its own, so
        // overlapping boxes can each fire in one tick.
        if(!Player.instance.equipment.HasItemCategoryEquipped(ItemHandler.ItemCategory.torch)
        && Utils.Random() > 80
        && Player.instance.pfinder.IsMovingTowardsTarget()
        && !Player.instance.buffs.HasBuff(37))
        {
          CBCameraController.instance.ShakeCamera(8f, 3f);
          DelayedActions.instance.AddAction(new DelayedActions.DelayedAction() { actionType = DelayedActions.ActionType.ChatBubble, chat = Utils.PickRandomItemFromList(new List<string>() { "Argh!", "Oof!", "Urgh!" }), transform = Player.instance.transform, timer = 1f });
          // Damage is 5% of current health, truncated: 200 health takes 10, while 19 health takes
          // 0.
          DelayedActions.instance.AddAction(new DelayedActions.DelayedAction() { actionType = DelayedActions.ActionType.TakeDamage, damage = new DamageHandler.Damage() { damage = (int)(Player.instance.currentHealth * 0.05f), damageType = DamageHandler.DamageType.trueDamage }, unit = Player.instance, timer = 1.5f });
          UI_NPCChatBubbles.instance.AddChatBubbleNoName("You stumble in the dark!", Player.instance.transform, true);
          List<UnitBuffs.BuffVariable> buffVars = new List<UnitBuffs.BuffVariable>() { new UnitBuffs.BuffVariable() { id = "StartAnimation", value = 44 }, new UnitBuffs.BuffVariable() { id = "EndAnimation", value = 46 } };
          buffVars.Add(new UnitBuffs.BuffVariable() { id = "GFX", value = -1 });
          Player.instance.buffs.AddBuff(2, 2f, 0f, 0f, buffVars);
        }
      }
    }
  }
  void Update()
  {
  }
}
