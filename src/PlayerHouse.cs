/*
 * Gives a house object the uniqueId that PlayerHouseHandler uses as the house id.
 */
using UnityEngine;

public class PlayerHouse : MonoBehaviour {
    public int uniqueId;
    private void Start() {
    }

    void Update() {
        
    }
}
