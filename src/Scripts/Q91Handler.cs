/*
 * Gives the River Pirates reward for two nodes of the "Dialogue_MiscHaywindQuests" dialogue. It
 * keeps a static instance set in Awake. ManualStart must be called explicitly to subscribe to
 * dialogue picks and fill the pool of item rewards. When option 1 is picked on node 422 or 602 and
 * the player holds five backpack upgrader papers, it takes the papers and opens the reward window.
 * The window gets one randomly chosen skill XP reward and a randomized item list built from the
 * pool.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Scripts
{
public class Q91Handler : MonoBehaviour
{
    public static Q91Handler instance;
    public void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Pool that GetItems draws from. It is empty until ManualStart runs.
    /// </summary>
    public  List<Reward> rewards = new List<Reward>();
    /// <summary>
    /// Nothing here calls this from a Unity message. Calling it again appends another nine entries
    /// and adds a second dialogue subscription.
    /// </summary>
    public void ManualStart()
    {
        DialogueHandler.instance.OnPlayerPickOption += OnPlayerPickOption;
        
        rewards.Add(new Reward()
        {
            itemId = DataLists.Items.enriched_renison_storyleaf_herb,
            amount = 5
        });
        rewards.Add(new Reward()
        {
            itemId = DataLists.Items.cotton_yarn,
            amount = 5
        });
        rewards.Add(new Reward()
        {
            itemId = DataLists.Items.pure_chemicalus_herb__attack,
            amount = 5
        });
        rewards.Add(new Reward()
        {
            itemId = DataLists.Items.pure_chemicalus_herb__prayer,
            amount = 5
        });
        rewards.Add(new Reward()
        {
            itemId = DataLists.Items.pure_lireaf_herb__strength,
            amount = 5
        });
        rewards.Add(new Reward()
        {
            itemId = DataLists.Items.pure_lireaf_herb__super_strength,
            amount = 5
        });
        rewards.Add(new Reward()
        {
            itemId = DataLists.Items.cheese_wedge,
            amount = 10
        });
        rewards.Add(new Reward()
        {
            itemId = DataLists.Items.redberry,
            amount = 5
        });
        rewards.Add(new Reward()
        {
            itemId = DataLists.Items.renison_antiberry,
            amount = 5
        });
    }

    /// <summary>
    /// One entry of the item pool: an item id and the fixed amount given when it is picked.
    /// </summary>
    public class Reward
    {
        public int itemId;
        public int amount;
    }
    void OnDestroy()
    {
        DialogueHandler.instance.OnPlayerPickOption -= OnPlayerPickOption;
    }
    /// <summary>
    /// Nodes 422 and 602 behave the same. If the player lacks five papers, nothing happens and
    /// nothing is removed.
    /// </summary>
    void OnPlayerPickOption(string dialogueId, int nodeId, int optionId)
        {
            if (dialogueId == "Dialogue_MiscHaywindQuests")
            {
                if (nodeId == 422)
                {
                    if (optionId == 1)
                    {
                        if (UI_Inventory.instance.HasItem(DataLists.Items.backpack_upgrader_paper, 5))
                        {
                            // The papers are removed before the reward window is opened, and the
                            // rewards are rolled fresh for each call.
                            UI_Inventory.instance.RemoveItem(DataLists.Items.backpack_upgrader_paper, 5);
                            UI_Reward.instance.Activate("The River Pirates", "Loot, arrr!!",GetXp(), GetItems());
                        }
                    }
                }else if (nodeId == 602)
                {
                    if (optionId == 1)
                    {
                        if (UI_Inventory.instance.HasItem(DataLists.Items.backpack_upgrader_paper, 5))
                        {
                            UI_Inventory.instance.RemoveItem(DataLists.Items.backpack_upgrader_paper, 5);
                            UI_Reward.instance.Activate("The River Pirates", "Loot, arrr!!",GetXp(), GetItems());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns a list holding exactly one entry: 2000 XP in one of four skills, chosen by
        /// Utils.PickRandomItemFromList.
        /// </summary>
        List<QuestHandler.QuestXPReward> GetXp()
        {
             List<QuestHandler.QuestXPReward> rewards = new List<QuestHandler.QuestXPReward>();

             rewards.Add(
                 Utils.PickRandomItemFromList(new List<QuestHandler.QuestXPReward>()
                 {
                     new QuestHandler.QuestXPReward()
                     {
                         skillType = SkillsHandler.SkillType.swordsmanship,
                         xpAmount = 2000,
                     },
                     new QuestHandler.QuestXPReward()
                     {
                         skillType = SkillsHandler.SkillType.archery,
                         xpAmount = 2000,
                     },
                     new QuestHandler.QuestXPReward()
                     {
                         skillType = SkillsHandler.SkillType.defence,
                         xpAmount = 2000,
                     },
                     new QuestHandler.QuestXPReward()
                     {
                         skillType = SkillsHandler.SkillType.magic,
                         xpAmount = 2000,
                     },
                 })
                 );
             return rewards;
        }

        List<QuestHandler.QuestItemReward> GetItems()
        {
            List<QuestHandler.QuestItemReward> rewards = new List<QuestHandler.QuestItemReward>();
            
            // Always starts with item 131 in an amount from Utils.Random(100, 500).
            rewards.Add(new QuestHandler.QuestItemReward()
            {
                itemId = 131,
                amount = Utils.Random(100, 500)
            });
            
            // Three independent picks from the pool. The pool is not changed, so the same entry
            // can come up more than once, giving separate list entries for one item.
            for (int i = 0; i < 3; i++)
            {
                var reward = Utils.PickRandomItemFromList(this.rewards);
                rewards.Add(new QuestHandler.QuestItemReward()
                {
                    itemId = reward.itemId,
                    amount = reward.amount
                });
            }

            // Four separate rolls, each adding one rare item when Utils.Random() returns more than
            // 95. Any number of them, from none to all four, can be added.
            if (Utils.Random() > 95)
                rewards.Add(new QuestHandler.QuestItemReward()
                {
                    itemId = DataLists.Items.ornate_rod,
                    amount = 1
                });
            if (Utils.Random() > 95)
                rewards.Add(new QuestHandler.QuestItemReward()
                {
                    itemId = DataLists.Items.amulet_of_chemistry,
                    amount = 1
                });
            if (Utils.Random() > 95)
                rewards.Add(new QuestHandler.QuestItemReward()
                {
                    itemId = DataLists.Items.amulet_of_strength,
                    amount = 1
                });
            if (Utils.Random() > 95)
                rewards.Add(new QuestHandler.QuestItemReward()
                {
                    itemId = DataLists.Items.amulet_of_spirits,
                    amount = 1
                });

            return rewards;
        }
    
    
    
}
}
