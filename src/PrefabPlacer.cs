/*
 * Holds settings for placing prefabs in the editor: five prefab slots, a parent object, rotation
 * toggles and a min/max scale range. ExecuteInEditMode lets it run outside play mode, but its
 * Start and Update are empty.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PrefabPlacer : MonoBehaviour
{
    public GameObject prefab1;
    public GameObject prefab2;
    public GameObject prefab3;
    public GameObject prefab4;
    public GameObject prefab5;
    public GameObject parent;
    public bool autoRotation = false;
    public bool randomRotation = false;

    // Use this for initialization
    void Start () {
        
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    public Vector3 minScale = new Vector3(1, 1, 1);
    public Vector3 maxScale = new Vector3(1, 1, 1);
    public bool equalScale = true;
    public float yRot = -1;
}
