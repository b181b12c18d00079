/*
 * Every quarter second, starts an interaction with the NPC of type npcTypeId when the collider
 * test on this transform passes, no dialogue or quest-complete window is active, and the checks
 * pass.
 */
using System.Collections.Generic;
using UnityEngine;

public class InteractWithNpcTrigger : MonoBehaviour
{
	private void Start()
	{
		// Built once from the checks string, then reused by every Check call.
		this.xmlChecks = CBActions.instance.CreateCBChecks(this.checks);
		base.InvokeRepeating("Check", 0f, 0.25f);
	}

	private void Check()
	{
		if (Utils.ColliderContainsPoint(base.transform) && !DialogueHandler.instance.dialogueActive && !UI_QuestComplete.instance.active && CBActions.instance.CheckCBChecks(this.xmlChecks, this) && NPCHandler.instance.GetNpcByTypeId(this.npcTypeId) != null)
		{
			NPCHandler.instance.InteractWithNpc(NPCHandler.instance.GetNpcByTypeId(this.npcTypeId));
		}
	}

	public int npcTypeId;

	public string checks;

	public List<CBActions.CBCheck> xmlChecks = new List<CBActions.CBCheck>();
}
