/*
 * Runs the graveyard map. A landslide blocks the road, and its state comes from two quest phases
 * and a cinematic event. Lightning sometimes kills certain NPC types near the player. Start works
 * out the landslide state, subscribes to CinematicEvent (unsubscribed in OnDestroy) and starts the
 * lightning timer.
 */
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;
using Assets.Scripts.Handlers;

public class GabriusGraveyardHandler : MonoBehaviour
{
    public static GabriusGraveyardHandler instance;

    public EasyAnimator fallingRocksEA;
    public GameObject landslideCollider;

    public Interactable interactable_landslide;

    public bool landslideCleared;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        // Quest 73 past phase 1 means the rocks have already fallen. Otherwise the blocker is
        // hidden and a check for the player's approach runs every 0.5 seconds.
        if (QuestHandler.instance.getQuestPhase(73) > 1)
        {
            RocksFall();
        }
        else
        {
            landslideCollider.SetActive(false);
            InvokeRepeating("CheckRocksCinematicStart", 2f, 0.5f);            
        }

        // Quest 40 at phase 2 or higher means cleared, and this hides the blocker and rocks
        // whichever branch ran above.
        landslideCleared = QuestHandler.instance.getQuestPhase(40) >= 2;
        
        if (!landslideCleared)
        {
            fallingRocksEA.gameObject.SetActive(true);
        }
        else
        {
            landslideCollider.SetActive(false);
            fallingRocksEA.gameObject.SetActive(false);
        }

        CinematicMaster3000.instance.CinematicEvent += CinematicEvent;

        InvokeRepeating("Lightning", 2f, 2f);
    }

    private void OnDestroy()
    {
        CinematicMaster3000.instance.CinematicEvent -= CinematicEvent;
    }

    private void Lightning()
    {
        // Runs every 2 seconds, only in map cell (5, 0) outside cinematics and dialogue. Range(0,
        // 101) gives 0 to 100, so values 96 to 100 pass, about 5 percent.
        if(Utils.GetMapPos(Player.instance.transform.position) == new Vector2(5, 0) && !CinematicMaster3000.instance.CinematicActive() && !DialogueHandler.instance.dialogueActive && UnityEngine.Random.Range(0, 101) > 95)
        {

            var npcList = NPCHandler.instance.GetNearbyNpcs(Player.instance, 10f);

            foreach(NPC n in npcList)
            {
                if(n != null && !n.dead)
                {
                    if (new List<int>() { 4, 54, 55, 56, 58, 59 }.Contains(n.npcTypeId))
                    {
                        // Deals true damage equal to current health to the first living nearby NPC
                        // of a listed type, then returns, so at most one strike lands per tick.
                        n.TakeDamage(new DamageHandler.Damage() { damage = (int)n.currentHealth, damageType = DamageHandler.DamageType.trueDamage });

                        GFXHandler.instance.PlayEffect(86, n.transform.position);
                        GFXHandler.instance.PlayEffect(43, n.transform.position);
                        AudioHandler.instance.PlaySound(Utils.PickRandomIntFromList(new List<int> { 610, 611, 612 }), n.transform.position, 50f);

                        
                        return;
                    }
                }
            }
        }
    }

    public void InspectLandslide()
    {
        UI_Chatbox.instance.AddChatMessage("A landslide is blocking the road, there's no way around.", UI_Chatbox.MessageType.gameplay);
    }

    public void CinematicEvent(int cinematicId, int eventId)
    {
        // Only event 1 of cinematic 44 clears the landslide.
        if(cinematicId == 44 && eventId == 1)
        {
            Debug.Log("event");
            LandslideCleared();
        }
    }

    void LandslideCleared()
    {
        if (landslideCollider == null)
        {
            Debug.LogError("null??");
        }

        // Hiding the collider and rebuilding the grid lets path finding use the road again.
        landslideCollider.SetActive(false);
        fallingRocksEA.gameObject.SetActive(false);
        FenreTo.RayCasterGrid.instance.ForceUpdateMap();
    }

    bool rocksFallen;

    void CheckRocksCinematicStart()
    {
        // The flag makes the trigger fire once, though the repeating check keeps running.
        if(!rocksFallen)
        {
            if(Vector3.Distance(new Vector3(1075, 30, 333), Player.instance.transform.position) < 5f)
            {
                rocksFallen = true;

                // The blocker is enabled and the grid rebuilt before cinematic 10 starts.
                landslideCollider.SetActive(true);
                FenreTo.RayCasterGrid.instance.ForceUpdateMap();

                

                CinematicMaster3000.instance.StartCinematic(10);
            }
        }
    }

    void OnDrawGizmos()
    {
    }

    /// <summary>
    /// Also called from Start when the quest is already past this point. It sets rocksFallen so the
    /// approach check never starts the cinematic.
    /// </summary>
    public void RocksFall()
    {
        rocksFallen = true;

        fallingRocksEA.PlayAnimation(458);
    }

    void Update()
    {
    }

}
