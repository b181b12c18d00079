/*
 * Tags an action bar slot's GameObject with the slot id from AddSlot.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UI_ActionBarSlot : MonoBehaviour
{
    public int slotId;

    void Start()
    {
    }

    void Update()
    {
    }
}
