/*
 * Runs a list of check-and-action sets whenever the player stands inside this object's collider,
 * polling four times a second. Setup happens in Start, and if it throws, it is retried once after
 * five seconds.
 */
using System.Collections.Generic;
using UnityEngine;

public class ActionTrigger : MonoBehaviour
{
	public List<CBActions.CheckActionSet> onInteractActions = new List<CBActions.CheckActionSet>();
    public bool disableAfterExecuting;
    public bool disabled;

    void Start()
    {
		try
		{
            CBActions.instance.SetupCBActionSets(onInteractActions);

            InvokeRepeating(nameof(Check), 0f, 0.25f);
            return;
        }
        catch
		{
            StartCoroutine(DelayedSetup());
        }
    }

    System.Collections.IEnumerator DelayedSetup()
	{
        yield return new WaitForSeconds(5f);
        CBActions.instance.SetupCBActionSets(onInteractActions);
        InvokeRepeating(nameof(Check), 0f, 0.25f);
    }
    void Check()
	{
        // The sets run on every poll while the player stays inside, unless disableAfterExecuting
        // stops them after the first run; selectedObject points at this object only during
        // execution.
        if (!disabled && Utils.ColliderContainsPoint(transform, Player.instance.transform.position))
        {
            CBActions.instance.selectedObject = gameObject;
            CBActions.instance.ExecuteCBActionSets(onInteractActions);
            CBActions.instance.selectedObject = null;

            if (disableAfterExecuting)
                disabled = true;
        }
    }
}
