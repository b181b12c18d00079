/*
 * Starts a cinematic once, when the player stands inside this object's volume and the configured
 * checks pass. Start parses the check string into a list and polls Check every quarter second.
 * Check fires only when no dialogue or cinematic is running, the player is inside the collider,
 * the parsed checks pass, this id's variable is still 0, and the player's command queue can be
 * cancelled. It then sets that variable to 1, so the cinematic never fires again.
 */
using System.Collections.Generic;
using FenreTo;
using UnityEngine;
using UnityEngine.UI;

public class CinematicTrigger : MonoBehaviour
{
    [Header("Uses var like CinematicTrigger10 okey")]
    public int cinematicId;
    public string checks;

    public List<CBActions.CBCheck> xmlChecks = new List<CBActions.CBCheck>();
    
    void Start()
    {
    	xmlChecks = CBActions.instance.CreateCBChecks(checks);
    
        InvokeRepeating("Check", 0, 0.25f);
        
        if(GetComponent<BoxCollider>() != null)
        {
        	// A size other than 1,1,1 or a center other than 0,0,0 only raises an editor popup,
        	// and the collider is still disabled below.
        	if(GetComponent<BoxCollider>().size != Vector3.one || GetComponent<BoxCollider>().center != Vector3.zero)
        	{
        		Utils.ShowEditorPopup("CinematicTrigger in scene " + gameObject.scene.name + " is broken!!!!! fix!!! set box collider size to 1,1,1 and center 0,0,0!!!!!");
        	}
        }

        // With the collider disabled, the containment test in Check, which works from this
        // transform, is the only thing that triggers the cinematic.
        if (GetComponent<BoxCollider>() != null)
            GetComponent<BoxCollider>().enabled = false;
    }

    void Check()
    {
        if (!DialogueHandler.instance.dialogueActive && !CinematicMaster3000.instance.CinematicActive()
            && Utils.ColliderContainsPoint(transform, Player.instance.transform.position))
        {
        	if(CBActions.instance.CheckCBChecks(xmlChecks, this))
        	{
		        if (Variables.instance.GetVarIntValue("CinematicTrigger" + cinematicId.ToString()) == 0 && Player.instance.commands.QueueCanBeCancelled())
		        {
		            // Setting the variable before starting the cinematic makes the trigger
		            // one-shot: with cinematicId 10, CinematicTrigger10 goes from 0 to 1, and
		            // later polls skip it.
		            Variables.instance.SetVarInt("CinematicTrigger" + cinematicId.ToString(), 1);
		            CinematicMaster3000.instance.StartCinematic(cinematicId);
		        }
		    }
        }
    }

    void Update()
    {
    
    }
}
