using UnityEngine;

/// <summary>
/// On an NPC model that wears equipment: the armature the gear and the footsteps hang on.
/// </summary>
public class NpcEquipment : MonoBehaviour
{
    public GameObject armature;

    void Awake()
    {
        if (armature == null)
        {
            Transform t = transform.Find("Armature");
            armature = t != null ? t.gameObject : gameObject;
        }
    }
}
