/*
 * Unity component that only stores an integer slot id, defaulting to -1.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_InventorySlot : MonoBehaviour {

    /*******************/
    /* MONOBEHAVIOURS  */
    /*******************/

    public int slotId = -1;

    void Start() {
    }

    void Update() {
    }
}
