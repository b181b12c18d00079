/*
 * Clears a forest path when the player interacts with the roots. Start subscribes Root to the
 * roots' OnInteract event. Root requires an equipped weapon whose tool is a hatchet and a
 * woodcutting level of at least 30, and otherwise shows a notification.
 */
using UnityEngine;

public class TrollVillageHandler : MonoBehaviour
{
    public GameObject forestBlocker;
    public Interactable roots;
    public static TrollVillageHandler instance;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        roots.OnInteract += Root;
    }

    public void Root(Interactable i)
    {
        if (Player.instance.equipment.GetEquippedItem(ItemHandler.ItemType.weapon) != null
            && Player.instance.equipment.GetEquippedItem(ItemHandler.ItemType.weapon).tool == HarvestablesHandler.Tool.hatchet 
            && Player.instance.levels.GetSkill(SkillsHandler.SkillType.woodcutting).GetLevel() >= 30)
        {
            // The blocker and the roots are hidden before the grid map is forced to update, so the
            // rebuilt map no longer includes them. Nothing here turns them back on.
            forestBlocker.SetActive(false);
            roots.gameObject.SetActive(false);
            FenreTo.RayCasterGrid.instance.ForceUpdateMap();
            GFXHandler.instance.PlayEffect(34, roots.transform.position);
        }
        else
        {
            UI_Notifications.instance.ShowNotification("You need a hatchet and level 30 woodcutting to cut through that.");
        }

        Debug.Log("root!!");
    }

    void Update()
    {
    }
}
