/*
 * Writes a placed spawner's settings to JSON through the nested Spawner class, taking position and
 * yaw from the transform. The GameObject deactivates itself at Start.
 */
using System;
using UnityEngine;

public class CBNPCSpawner : MonoBehaviour
{
    [HideInInspector]
    public bool showAdvancedSettings;

    public int npcId;
    public int level;
    public string npcName;
    public int anim_idle;

    public string visibilityChecks = "";
    [HideInInspector]
    public string spawnerChecks = "";

    private void Start()
    {
        gameObject.SetActive(false);
    }

    public string GetJson()
    {
        // Null check strings are written as empty strings, and yaw is truncated to whole degrees,
        // so 271.8 becomes 271.
        return JsonUtility.ToJson(new Spawner
        {
            npcId = npcId,
            pos = transform.position,
            rot = (int)transform.localEulerAngles.y,
            visibilityChecks = visibilityChecks == null ? "" : visibilityChecks,
            spawnerChecks = spawnerChecks == null ? "" : spawnerChecks,
            level = level,
            npcName = npcName,
            anim_idle = anim_idle,
        }); 
    }

    [Serializable]
    public class Spawner
    {
        public int npcId;
        public Vector3 pos;
        public int rot;
        public string visibilityChecks;
        public string spawnerChecks;
        public int level;
        public string npcName;
        public int anim_idle;
    }

    private void Update()
    {

    }
}
