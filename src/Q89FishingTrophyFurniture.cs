/*
 * Every ten seconds after a three-second delay, gives the player buff 72 when they are within 100
 * units of this object with a fishing rod equipped.
 */
using UnityEngine;

public class Q89FishingTrophyFurniture : MonoBehaviour
{
	// Use this for initialization
	void Start ()
    {
        InvokeRepeating("Tick", 3, 10);
	}

    void Tick()
    {
        if (Utils.DistanceToPlayer(transform.position) < 100)
        {
            if (Player.instance.equipment.HasItemCategoryEquipped(ItemHandler.ItemCategory.fishingrod))
            {
                Player.instance.buffs.AddBuff(72, 10, 1);
            }
        }
    }

    private void Update()
    {

    }
}
