/*
 * Tags a UI object with the storage bag id it stands for.
 */
using UnityEngine;

public class UI_StorageInventorySlot : MonoBehaviour
{
    public int bagId;

    void Start()
    {
        
    }


    void Update()
    {
        
    }
}
