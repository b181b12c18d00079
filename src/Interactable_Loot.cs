/*
 * Represents an item lying on the ground. Start names it after the item and amount and spawns a
 * ground model for it. Interact hands it to LootHandler for collection when the inventory can take
 * it, or when LootHandler's auto-equip check accepts it.
 */
using UnityEngine;
using UnityEngine.UI;

public class Interactable_Loot : Interactable
{
    public int itemId;
    public int uniqueLootId;
    public int amount; // amount of items
    public GameObject defaultItem;
    public int respawnTime;

    internal int originalInventorySlotId = -1;
    internal int originalEquipmentSlotId = -1;

    internal bool isStaticLootSpawner;
    internal bool droppedByPlayer;
    internal bool deathDroppedEquipment;

    public override void Start()
    {
        // The label shows the stack size only above 1: amount 5 gives "5 x " followed by the item
        // name, while amount 1 gives the name alone.
        if (amount > 1)
            objectName = amount.ToString() + " x " + ItemHandler.instance.GetItem(itemId).GetItemName();
        else
            objectName = ItemHandler.instance.GetItem(itemId).GetItemName();

        int groundModel = ItemHandler.instance.GetItem(itemId).groundModel;

        // The placeholder child is hidden before the real model is spawned.
        if (defaultItem != null)
            defaultItem.SetActive(false);

        // Loads the model by the item's groundModel number. A missing resource makes Instantiate
        // throw, and the catch then picks a generic model by category: equippable first, then
        // consumable, else default.
        try
        {
            GameObject obj = Instantiate(Resources.Load("ItemGroundModels/" + groundModel, typeof(GameObject)), transform) as GameObject;
            obj.transform.SetParent(transform);
            obj.transform.localPosition = Vector3.zero;
        }
        catch
        {
            if (ItemHandler.instance.GetItem(itemId).IsEquippable())
            {
                GameObject obj = Instantiate(Resources.Load("ItemGroundModels/0_Equippable", typeof(GameObject)), transform) as GameObject;
                obj.transform.SetParent(transform);
                obj.transform.localPosition = Vector3.zero;
            }
            else if (ItemHandler.instance.GetItem(itemId).itemType == ItemHandler.ItemType.consumable)
            {
                GameObject obj = Instantiate(Resources.Load("ItemGroundModels/0_Consumable", typeof(GameObject)), transform) as GameObject;
                obj.transform.SetParent(transform);
                obj.transform.localPosition = Vector3.zero;
            }
            else
            {
                GameObject obj = Instantiate(Resources.Load("ItemGroundModels/0_Default", typeof(GameObject)), transform) as GameObject;
                obj.transform.SetParent(transform);
                obj.transform.localPosition = Vector3.zero;
            }
        }

        // base.Start runs last, after objectName has been set.
        base.Start();
    }

    public override int GetAnimation()
    {
        // Returns 17 when the loot sits more than 0.25 above the player's position, else 15: with
        // the player at height 10, loot at 10.3 gives 17 and loot at 10.2 gives 15.
        if (transform.position.y > Player.instance.transform.position.y + 0.25f)
            return 17;

        return 15;
    }

    public override bool Interact()
    {
        // While the inventory is using an item, the checks and collection are skipped and only
        // base.Interact runs.
        if (!UI_Inventory.instance.usingItem)
        {
            if (!CanInteract())
                return false;

            // A full inventory blocks pickup only when LootHandler also refuses to auto-equip this
            // loot; in that case the method returns false and base.Interact is not called.
            if (!UI_Inventory.instance.CanAddItem(itemId, amount))
            {
                if (!LootHandler.instance.CanAutoEquipDeathDroppedLoot(this))
                {
                    UI_Notifications.instance.ShowDefaultNotification("Inventory full!");
                    return false;
                }
            }

            LootHandler.instance.CollectLoot(this);
        }

        return base.Interact();
    }
}
