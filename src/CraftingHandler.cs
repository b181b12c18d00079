/*
 * Singleton holding crafting data: workbench templates built in Start, the ids of learned recipes,
 * and the recipe and ingredient types. GetWorkbenchTemplate finds a template by id, and
 * HasItemsToCraftItem checks the inventory for every ingredient. GetCraftingXp derives a recipe's
 * xp from its ingredients' levels and amounts, then applies a random trait boost, anvil hammer
 * boosts and equipment boosts.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CraftingHandler : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so the last CraftingHandler to wake replaces any earlier one.
    /// </summary>
    public static CraftingHandler instance;

    public List<CraftingWorkbenchTemplate> craftingWorkbenchTemplates = new List<CraftingWorkbenchTemplate>();
    internal List<Interactable_Workbench> workbenches = new List<Interactable_Workbench>();

    [System.Serializable]
    public class CraftingRecipe
    {
        public int workbenchId;
        public SkillsHandler.SkillType skill;
        public int product;
        public bool unlockedByDefault;
        public int level;
        /// <summary>
        /// internal fields are not serialized by Unity. When this value is nonzero, GetCraftingXp
        /// returns it unchanged and skips every multiplier.
        /// </summary>
        internal int xp;

        public List<CraftingRecipeItem> items = new List<CraftingRecipeItem>();

        public List<CBActions.CBCheck> generatedChecks = new List<CBActions.CBCheck>();
    }

    [System.Serializable]
    public class CraftingRecipeItem
    {
        public int itemId;
        public int amount;
    }

    [System.Serializable]
    public class CraftingWorkbenchTemplate
    {
        public int id;
        public int craftingSound;
        public string workbenchName;
        public string handItemId = "";
        public int animation;
        public SkillsHandler.SkillType skillType;
    }

    /// <summary>
    /// These are workbench ids matching CraftingWorkbenchTemplate.id, and template 8 has no
    /// constant.
    /// </summary>
    public const int Anvil = 1;
    public const int Oven = 2;
    public const int Cooking = 3;
    public const int Carpenter = 4;
    public const int Tailor = 5;
    public const int Forge = 6;
    public const int Alchemist = 7;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        // Templates are appended in Start, so GetWorkbenchTemplate finds none before Start runs.
        // Entries set in the inspector stay first, and on a duplicate id the first match wins.
        craftingWorkbenchTemplates.Add(new CraftingWorkbenchTemplate()
        {
            id = Anvil, workbenchName = "Anvil", craftingSound = 65,
            handItemId = "Hammer", animation = 582, skillType = SkillsHandler.SkillType.blacksmithy
        });

        craftingWorkbenchTemplates.Add(new CraftingWorkbenchTemplate()
        {
            id = Oven, workbenchName = "Oven", craftingSound = 69, animation = 17,
            skillType = SkillsHandler.SkillType.cooking
        });

        craftingWorkbenchTemplates.Add(new CraftingWorkbenchTemplate()
        {
            id = Cooking, workbenchName = "Cooking", craftingSound = 69, animation = 17,
            skillType = SkillsHandler.SkillType.cooking
        });

        craftingWorkbenchTemplates.Add(new CraftingWorkbenchTemplate()
        {
            id = Carpenter, workbenchName = "Carpenter's Workbench", craftingSound = 67, animation = 17,
            skillType = SkillsHandler.SkillType.carpentry
        });
        
        craftingWorkbenchTemplates.Add(new CraftingWorkbenchTemplate()
        {
            id = Tailor, workbenchName = "Tailor's Workbench", craftingSound = 51, animation = 17,
            skillType = SkillsHandler.SkillType.tailoring
        });
        
        craftingWorkbenchTemplates.Add(new CraftingWorkbenchTemplate()
        {
            id = Forge, workbenchName = "Forge", craftingSound = 66,
            animation = 576, skillType = SkillsHandler.SkillType.blacksmithy
        });
        
        craftingWorkbenchTemplates.Add(new CraftingWorkbenchTemplate()
        {
            id = Alchemist, workbenchName = "Alchemist's Workbench", craftingSound = 68, animation = 17,
            skillType = SkillsHandler.SkillType.alchemy
        });
        
        craftingWorkbenchTemplates.Add(new CraftingWorkbenchTemplate()
        {
            id = 8, workbenchName = "Mystic's Workbench", craftingSound = 68, animation = 17,
            skillType = SkillsHandler.SkillType.magic
        });
    }
    
    /// <summary>
    /// Searches the list in order and returns the first template with this id. If none matches, it
    /// logs an error and returns null.
    /// </summary>
    public CraftingWorkbenchTemplate GetWorkbenchTemplate(int id)
    {
        foreach (CraftingWorkbenchTemplate template in craftingWorkbenchTemplates)
        {
            if (template.id == id)
                return template;
        }

        Debug.LogError("WOrkbench " + id + " not found!");
        return null;
    }

    void Update()
    {
    }

    public List<int> unlockedCraftingRecipes = new List<int>();

    /// <summary>
    /// The id is an item id, used to look up the item's name for the chat message and popup. An
    /// already learned id is ignored silently.
    /// </summary>
    public void LearnCraftingRecipe(int id)
    {
        if (!unlockedCraftingRecipes.Contains(id))
        {
            unlockedCraftingRecipes.Add(id);
            UI_Chatbox.instance.AddChatMessage("You have learned a new crafting recipe for '" + ItemHandler.instance.GetItem(id).itemName + "'!", UI_Chatbox.MessageType.gameplay);
            UI_QueuedPopups.instance.AddCustomNotification("New crafting recipe unlocked for '" + ItemHandler.instance.GetItem(id).itemName + "'!", "Notifications/CraftingRecipe");
        }
    }

    /// <summary>
    /// A recipe with no items always returns true.
    /// </summary>
    public bool HasItemsToCraftItem(CraftingRecipe recipe) 
    {
        foreach (CraftingRecipeItem item in recipe.items)
        {
            if (!UI_Inventory.instance.HasItem(item.itemId, item.amount))
                return false;
        }

        return true;
    }

    public static int GetCraftingXp(SkillsHandler.SkillType skill, CraftingRecipe recipe)
    {
        if (recipe.xp != 0)
            return recipe.xp;

        int xp = 0;
        foreach (CraftingRecipeItem k in recipe.items)
        {
            int level = ItemHandler.instance.GetItem(k.itemId).level;
            // The result is truncated to an int. Level 10 gives 150 + 15 × 10^0.2 ≈ 150 + 23.8, so
            // 173. Level 0 gives 15, because 0^0 is 1.
            int xpMult = (int)(15 * level + 15f * System.MathF.Pow(level, 0.02f * level));
            // Three ingredients of level 10 therefore add 519.
            xp += xpMult * k.amount;
        }

        // Without a Player instance, the base xp is returned with no boosts.
        if (Player.instance != null) 
        {
            // When Utils.Random() exceeds 95, a sound plays and xp is multiplied by the trait's
            // crafting boost for this skill.
            if (Utils.Random() > 95)
            {
                AudioHandler.instance.Play2DSound(832);
                xp = (int)(xp * Traits.instance.GetCraftingBoostTrait(skill));
            }
            // Workbench 1 is the Anvil. With a blacksmith hammer equipped, 519 becomes 570, and
            // the quadrupling below would make it 2280.
            if (recipe.workbenchId == 1 && Player.instance.equipment.HasItemCategoryEquipped(ItemHandler.ItemCategory.blacksmithhammer))
            {
                xp = (int)(xp * 1.1f);
                if (Player.instance.equipment.HasItemEquipped(673) && !Player.instance.buffs.HasBuff(38))
                {
                    xp *= 4;
                    // Buff 38 blocks this quadrupling for as long as the buff is active.
                    Player.instance.buffs.AddBuff(38, 300);
                    GFXHandler.instance.PlayMainHandEffect(Player.instance, 107);
                    AudioHandler.instance.Play2DSound(662);
                }
            }

            foreach (ItemHandler.Item equipment in Player.instance.equipment.GetAllEquippedItemsList())
            {
                if (equipment != null)
                {
                    foreach (ItemHandler.Item.ItemXpBoost boost in equipment.itemXpBoosts)
                    {
                        if (boost.skillType == skill)
                        {
                            // Each matching boost multiplies and truncates in turn, so boosts from
                            // several items stack multiplicatively.
                            xp = (int)(xp * boost.multiplier);
                        }
                    }
                }
            }
        }
        return xp;
    }
}
