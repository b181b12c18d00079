/*
 * While quest 1 is at phase 2 and the player is outdoors, keeps an orb effect on the player that
 * points horizontally toward gabriusPos. A repeating two-second Check spawns or destroys the orb
 * and sets active, and FixedUpdate moves and turns the orb while active is set.
 */
using UnityEngine;

public class Q1GatheringPowerHandler : MonoBehaviour
{
    public Vector3 gabriusPos;
    public GameObject spawnedOrb;
    bool active;

    // Use this for initialization
    void Start () {
        InvokeRepeating("Check", 2, 2);
        UI_QuestComplete.instance.OnClose += OnClose;
        gabriusPos = new Vector3(600.55f, 41.88821f, 673.859f);
    }

    // When player closes the UI
    private void OnClose(params object[] vars)
    {
        int questId = (int)vars[0];
    }

    void Check()
    {
        if (QuestHandler.instance.getQuestPhase(DataLists.Quests._1) == 2)
        {
            if (!EnvironmentAreaHandler.instance.indoors)
            {
                if (spawnedOrb == null)
                {
                    spawnedOrb = GFXHandler.instance.PlayFollowingEffect(95, Player.instance.transform, 999999);
                    // Unparented right after spawning, so FixedUpdate places the orb itself
                    // instead of relying on the hierarchy.
                    spawnedOrb.transform.parent = null;
                }
                active = true;
            } else
            {
                active = false;
                if (spawnedOrb != null)
                {
                    // Going indoors destroys the orb; the next outdoor Check spawns a new one.
                    Destroy(spawnedOrb);
                }
            }
        } else
        {
            active = false;
            if (spawnedOrb != null)
            {
                Destroy(spawnedOrb);
            }
        }
    }

    private void FixedUpdate()
    {
        if (active)
        {
            if (spawnedOrb != null)
            {
                spawnedOrb.transform.position = Player.instance.transform.position;
                // Using the player's own y keeps the orb level, turning it only around the
                // vertical axis.
                spawnedOrb.transform.LookAt(new Vector3(gabriusPos.x, Player.instance.transform.position.y, gabriusPos.z));
            }
        }
    }
}
