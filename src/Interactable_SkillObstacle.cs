/*
 * Obstacle that is cleared once the player has the required skill level and, if a tool category is
 * set, has that tool equipped. Clearing hides blocker and obstacle, shows cleared, plays the child
 * particles and disables the interactable. The cleared state is saved as "1", keyed by world
 * position, and Start restores it when the scene loads.
 */
using FenreTo;
using UnityEngine;

public class Interactable_SkillObstacle : Interactable
{
    public SkillsHandler.SkillType skillType;
    public ItemHandler.ItemCategory requiredItemCategory;
    public int levelRequired;
    public GameObject blocker;
    public GameObject obstacle;
    public GameObject cleared;

    public override void Start()
    {
        // Unassigned references fall back to children named "Obstacle" and "Cleared". If no such
        // child exists, the field stays null and ClearObstacle skips it.
        if (obstacle == null)
        {
            Transform temploot = this.transform.Find("Obstacle");
            if (temploot != null)
            {
                obstacle = temploot.gameObject;

            }
        }

        if (cleared == null)
        {
            Transform temploot = this.transform.Find("Cleared");
            if (temploot != null)
            {
                cleared = temploot.gameObject;

            }
        }

        // Placed after the child lookups, so a restored obstacle acts on the objects just found.
        if (PositionStatesHandler.instance.GetState(transform.position) == "1")
        {
            ClearObstacle();
        }

        base.Start();
    }
    public override void StartInteract()
    {
        if (skillType == SkillsHandler.SkillType.woodcutting)
        {
            Player.instance.ShowTemporaryHandItem("Hatchet");
        }
        if (skillType == SkillsHandler.SkillType.mining)
        {
            Player.instance.ShowTemporaryHandItem("Pickaxe");
        }
    }

    public override bool CanInteract()
    {
        // The level check comes first, so a player who lacks both the level and the tool sees only
        // the level message.
        if (Player.instance.levels.GetSkill(skillType).GetLevel() < levelRequired)
        {
            string chatbubble = "You need level " + levelRequired.ToString() + " in " + SkillsHandler.instance.GetSkillName(skillType) + " to clear this obstacle.";
            UI_NPCChatBubbles.instance.AddChatBubble(chatbubble, this.transform, 1.5f, 0, 0, true);
            return false;
        }
        // ItemCategory.none means no tool is needed.
        if (requiredItemCategory != ItemHandler.ItemCategory.none)
        {
            bool hasitem = Player.instance.equipment.HasItemCategoryEquipped(requiredItemCategory);
            if (hasitem == false)
            {
                string chatbubble = "You don't have the right tool to clear this obstacle (" + requiredItemCategory.ToString() + ").";
                UI_NPCChatBubbles.instance.AddChatBubble(chatbubble, this.transform, 1.5f, 0, 0, true);
                return false;
            }


        }
        return base.CanInteract();
    }

    public override bool Interact()
    {
        ClearObstacle();
        // Rebuilds the grid map once the blocker is hidden, then saves the state so the obstacle
        // stays cleared the next time Start runs.
        RayCasterGrid.instance.ForceUpdateMap();
        PositionStatesHandler.instance.SetState(transform.position, "1");
        return base.Interact();
    }

    public void ClearObstacle()
    {
        PlayObjectInteractAnim();


        ParticleSystem[] particles = GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem p in particles)
        {
            p.Play();
        }


        if (blocker != null)
        {
            blocker.SetActive(false);
        }

        if (obstacle != null)
        {
            obstacle.SetActive(false);
        }

        if (cleared != null)
        {
            cleared.SetActive(true);
        }

        // Disabled last, so the cleared obstacle cannot be used again.
        DisableInteractable();
    }
}
