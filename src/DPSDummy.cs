/*
 * Measures damage per second on a unit: TakeDmg adds up damage, and a Check repeating every two
 * seconds counts combat time and shows the average in a chat bubble, resetting once combat ends.
 */
using UnityEngine;

public class DPSDummy : MonoBehaviour
{
    public Unit npc;
    public int time;
    public float damageTaken;

    // Start is called before the first frame update
    void Start()
    {
        npc = GetComponent<Unit>();
        InvokeRepeating("Check", 0f, 2f);
    }

   void Check()
    {
        
        if (!npc.IsInCombat())
        {
            if (time > 0)
            {
                time = 0;
                damageTaken = 0f;
                UI_NPCChatBubbles.instance.AddChatBubble("Reset", transform);
            }
        }
        else
        {
            // Adds the two-second repeat interval, so 300 damage after three in-combat checks
            // shows DPS 50 (6).
            time += 2;
            
        }
        if (time > 0)
        {
            float dps = (damageTaken/time);
            UI_NPCChatBubbles.instance.AddChatBubble("DPS " + dps.ToString("#.#") + " (" + time.ToString() + ")", transform);
        }

    }

    // Update is called once per frame
    void Update()
    {
        
    }

    internal void TakeDmg(float damage)
    {
        damageTaken += damage;
    }
}
