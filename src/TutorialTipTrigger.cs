/*
 * Shows tutorial tip tipId when the player stands inside this object's box collider and the checks
 * parsed from the checks string pass. Check runs four times a second and is skipped while a
 * cinematic or dialogue is active.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialTipTrigger : MonoBehaviour
{
    public List<CBActions.CBCheck> xMLChecks = new List<CBActions.CBCheck>();
    public BoxCollider col;
    public int tipId;
    public string checks;

    void Start()
    {
        xMLChecks = CBActions.instance.CreateCBChecks(checks);

        if (col == null)
        {
            col = GetComponent<BoxCollider>();
        }

        InvokeRepeating("Check", 0f, 0.25f);
    }

    void Check()
    {
        // The collider is enabled only for the bounds test and disabled again afterwards. A
        // disabled collider reports empty bounds, which is why it is switched on first.
        col.enabled = true;
        if (col.bounds.Contains(Player.instance.transform.position))
        {
            if (CBActions.instance.CheckCBChecks(xMLChecks, this))
            {
                if (!CinematicMaster3000.instance.CinematicActive())
                {
                    if (!DialogueHandler.instance.dialogueActive)
                    {
                        UI_TutorialTips.instance.ShowTip(tipId);
                    }
                }
            }
        }
        col.enabled = false;
    }

    void Update()
    {
    }
}
