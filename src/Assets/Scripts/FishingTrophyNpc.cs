using UnityEngine;

namespace Assets.Scripts
{
    /// <summary>
    /// Removes the fishing-trophy NPC that it sits on once removeNpcTimer seconds have passed.
    /// </summary>
    public class FishingTrophyNpc : MonoBehaviour
    {
        public float removeNpcTimer;

        void Update()
        {
            removeNpcTimer -= Time.deltaTime;
            if (removeNpcTimer <= 0)
            {
                NPC npc = GetComponent<NPC>();
                if (npc != null) NPCHandler.instance.RemoveNpc(npc.uniqueId);
                else Destroy(gameObject);
                enabled = false;
            }
        }
    }
}
