/*
 * Starts a cinematic when the player stands inside a box collider and every listed quest phase and
 * quest variable requirement matches exactly. Check runs every quarter second and does nothing
 * while a dialogue or a cinematic is already active.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuestCinematicTrigger : MonoBehaviour
{
    public BoxCollider col;

    public int cinematicId;

    public List<QuestReq> questReqs = new List<QuestReq>();
    [System.Serializable]
    public class QuestReq
    {
        public int questId;
        public int questPhase;
    }

    public List<QuestVarReq> questVarReqs = new List<QuestVarReq>();
    [System.Serializable]
    public class QuestVarReq
    {
        public int questId;
        public int varId;
        public int value;
    }

    // Use this for initialization
    void Start ()
    {
        if (col == null)
        {
            col = GetComponent<BoxCollider>();
        }
        InvokeRepeating("Check", 0, 0.25f);
    }

    void Check()
    {
        // The collider is switched on only while Check reads its bounds, since a disabled collider
        // reports empty bounds; it is switched off again at the end so it has no physics effect in
        // between.
        col.enabled = true;
        if (!DialogueHandler.instance.dialogueActive)
        {
            if (!CinematicMaster3000.instance.CinematicActive())
            {
                if (col.bounds.Contains(Player.instance.transform.position))
                {
                    // An empty list imposes nothing, so with both lists empty the cinematic starts
                    // as soon as the player enters.
                    bool allow = true;

                    if (questReqs.Count > 0)
                    {
                        foreach (QuestReq qReq in questReqs)
                        {
                            // A phase above the required one also fails: requiring phase 3 blocks
                            // the cinematic at phase 4.
                            if (QuestHandler.instance.getQuestPhase(qReq.questId) != qReq.questPhase)
                            {
                                allow = false;
                            }
                        }
                    }

                    if (questVarReqs.Count > 0)
                    {
                        foreach (QuestVarReq qReq in questVarReqs)
                        {
                            // Variables must also match exactly; one mismatch anywhere blocks the
                            // start.
                            if (QuestHandler.instance.GetQuestIntVar(qReq.questId, qReq.varId) != qReq.value)
                            {
                                allow = false;
                            }
                        }
                    }

                    if (allow)
                    {
                        CinematicMaster3000.instance.StartCinematic(cinematicId);
                    }
                }
            }
        }
        col.enabled = false;
    }

    // Update is called once per frame
    void Update ()
    {
		
	}
}
