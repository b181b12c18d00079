/*
 * Enables its own GameObject while the parsed checks pass and, when a triggerBox is set, the
 * player stands inside it, and disables it otherwise. It registers with QuestHandler in Start and
 * then deactivates itself, so later toggling comes from external calls to QuestObjectCheck. State
 * changes can refresh the path grid.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuestObjectHider : MonoBehaviour, IQuestObject
{
	public void QuestObjectCheck()
	{
		if (this != null && base.gameObject != null)
		{
			// Exposes this object to the checks while they are evaluated, then clears it so later
			// checks do not see it.
			CBActions.instance.selectedObject = base.gameObject;
			if (CBActions.instance.CheckCBChecks(this.generatedChecks, this) && this.CheckTriggerBox())
			{
				if (!base.gameObject.activeInHierarchy)
				{
					base.gameObject.SetActive(true);
					if (this.updatePathsOnEnable)
					{
						FenreTo.RayCasterGrid.instance.ForceUpdateMap();
					}
				}
			}
			else if (base.gameObject.activeInHierarchy)
			{
				base.gameObject.SetActive(false);
				if (this.updatePathsOnEnable)
				{
					FenreTo.RayCasterGrid.instance.ForceUpdateMap();
				}
			}
			CBActions.instance.selectedObject = null;
		}
	}

	private bool CheckTriggerBox()
	{
		// With no triggerBox this always passes.
		return !(this.triggerBox != null) || Utils.ColliderContainsPoint(this.triggerBox, Player.instance.transform.position);
	}

	private void Start()
	{
		QuestHandler.instance.questObjects.Add(this);
		this.generatedChecks = CBActions.instance.CreateCBChecks(this.checks);
		base.gameObject.SetActive(false);
	}

	[Header("GameObject is enabled if checks pass")]
	public string checks;

	private List<CBActions.CBCheck> generatedChecks = new List<CBActions.CBCheck>();

	/// <summary>
	/// Despite the name, the grid is refreshed on disabling as well as enabling.
	/// </summary>
	public bool updatePathsOnEnable;

	public Transform triggerBox;
}
