/*
 * Points a floating arrow above this object toward the tracked quest's target, or toward a nearby
 * teleporter door whose exit lies closer to that target. A once-per-second pass picks the target
 * and stores it in currentTargetPosition. The per-frame Update only reads that position to place,
 * show, hide and turn the arrow. Both passes use the same gate: a quest is tracked, the option is
 * enabled and the tracker is active.
 */
using System;
using UnityEngine;

public class QuestHelperArrows : MonoBehaviour
{
	private void Awake()
	{
		// Static handle. If several instances exist, the last one to wake replaces the others.
		QuestHelperArrows.instance = this;
	}

	private void Start()
	{
		this.arrow = UnityEngine.Object.Instantiate<GameObject>(Resources.Load<GameObject>("QuestHelperArrow"));
		// Runs Update1000 right away and then every second, so the chosen target can lag behind
		// the player by up to a second.
		base.InvokeRepeating("Update1000", 0f, 1f);
	}

	private void Update1000()
	{
		if (UI_QuestTracker.instance.currentQuestId != 0 && GameplayOptions.instance.options.showQuestHelperArrows && UI_QuestTracker.instance.active)
		{
			Vector3 questHelperArrowPosition = QuestHandler.instance.GetQuestHelperArrowPosition();
			float num = Vector3.Distance(Player.instance.transform.position, questHelperArrowPosition);
			Transform transform = null;
			float num2 = 0f;
			// A door qualifies when it is within 15 units of the player and its exit is within 300
			// units of the target and closer to it than the player is. For example, with the
			// player 120 from the target, doors whose exits lie 40 and 25 away both qualify, and
			// the 25 one wins; num2 at 0 means none has been found yet.
			foreach (Interactable_TeleporterDoor interactable_TeleporterDoor in Interactable_TeleporterDoor.list)
			{
				if (!(interactable_TeleporterDoor == null) && !(interactable_TeleporterDoor.tpTransform == null) && Vector3.Distance(interactable_TeleporterDoor.transform.position, Player.instance.transform.position) < 15f)
				{
					float num3 = Vector3.Distance(interactable_TeleporterDoor.tpTransform.position, questHelperArrowPosition);
					if (num3 < 300f && num3 < num && (num2 == 0f || num3 < num2))
					{
						Debug.Log("found door " + interactable_TeleporterDoor.name + ", " + num3.ToString());
						transform = interactable_TeleporterDoor.transform;
						num2 = num3;
					}
				}
			}
			if (transform != null)
			{
				// The arrow aims at the door itself, not at its exit.
				this.currentTargetPosition = transform.transform.position;
				return;
			}
			this.currentTargetPosition = questHelperArrowPosition;
		}
	}

	private void Update()
	{
		if (UI_QuestTracker.instance.currentQuestId != 0 && GameplayOptions.instance.options.showQuestHelperArrows && UI_QuestTracker.instance.active)
		{
			// Vector3.zero is treated as having no target. The arrow is also hidden when the
			// target is 300 or more units from this object.
			if (this.currentTargetPosition != Vector3.zero && Vector3.Distance(this.currentTargetPosition, base.transform.position) < 300f)
			{
				if (!this.arrow.gameObject.activeInHierarchy)
				{
					this.arrow.SetActive(true);
				}
				this.arrow.transform.position = base.transform.position + new Vector3(0f, 1.25f, 0f);
				Quaternion rotation = this.arrow.transform.rotation;
				// LookAt is used only to obtain a yaw. The turn then starts from the previous
				// rotation and is limited to 360 degrees per second, and the result is flattened
				// again to drop any pitch or roll.
				this.arrow.transform.LookAt(this.currentTargetPosition);
				Quaternion b = Quaternion.Euler(0f, this.arrow.transform.localEulerAngles.y, 0f);
				this.arrow.transform.rotation = Quaternion.RotateTowards(rotation, b, 360f * Time.deltaTime);
				this.arrow.transform.rotation = Quaternion.Euler(0f, this.arrow.transform.localEulerAngles.y, 0f);
				return;
			}
			if (this.arrow.gameObject.activeInHierarchy)
			{
				this.arrow.SetActive(false);
				return;
			}
		}
		else if (this.arrow.gameObject.activeInHierarchy)
		{
			this.arrow.SetActive(false);
		}
	}

	public static QuestHelperArrows instance;

	public GameObject arrow;

	private Vector3 currentTargetPosition = Vector3.zero;
}
