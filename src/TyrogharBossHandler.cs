/*
 * Opens or closes the boss room door from a check that runs every second. The door opens when boss
 * type 118 is absent, is dead with deathTimer below 3, the player is at z below 24, or quest 73 is
 * past phase 2, and closes otherwise. Opening and closing act only on a change, toggling the
 * collider and rebuilding the grid map. Update slides the door at 0.5 units per second when
 * opening and 3 when closing.
 */
using FenreTo;
using UnityEngine;

public class TyrogharBossHandler : MonoBehaviour
{
    public NPC boss;
    public bool bossDoorOpen;
    public GameObject bossDoorCollider;
    public GameObject bossDoor;
    public Transform bossDoorOpenPos;
    public Transform bossDoorClosedPos;

    void Start()
    {
        InvokeRepeating("CheckBossDoor", 0f, 1f);
    }

    void CheckBossDoor()
    {
        // The boss is looked up again on every check, so a respawned boss is picked up.
        boss = NPCHandler.instance.GetNpcByTypeId(118);

        if (boss == null || 
            (boss != null && boss.dead && boss.deathTimer < 3f) || 
            (Player.instance.transform.position.z < 24f || 
            QuestHandler.instance.getQuestPhase(73) > 2))
        {
            OpenBossDoor();
        }
        else
        {
            CloseBossDoor();
        }
    }

    void OpenBossDoor()
    {
        if (!bossDoorOpen)
        {
            bossDoorOpen = true;
            bossDoorCollider.SetActive(false);

            RayCasterGrid.instance.ForceUpdateMap();
        }
    }

    void CloseBossDoor()
    {
        if (bossDoorOpen)
        {
            bossDoorOpen = false;
            bossDoorCollider.SetActive(true);

            RayCasterGrid.instance.ForceUpdateMap();
        }
    }

    void Update()
    {
        if (bossDoorOpen)
        {
            bossDoor.transform.position = Vector3.MoveTowards(bossDoor.transform.position, bossDoorOpenPos.position, 0.5f * Time.deltaTime);
        }
        else
        {
            bossDoor.transform.position = Vector3.MoveTowards(bossDoor.transform.position, bossDoorClosedPos.position, 3f * Time.deltaTime);
        }
    }
}
