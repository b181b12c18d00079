/*
 * Shows a world marker above this object, or only a minimap icon, while its quest is at the given
 * phase and the extra check string passes. Start parses the checks and builds the marker, which
 * starts hidden. Check runs every second to toggle the marker and its minimap icon together.
 * Update keeps the marker at the offset each frame, and OnDestroy removes it along with its owner.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class QuestMarker : MonoBehaviour
{
	private void Start()
	{
		// The check string is parsed once; later edits to checks have no effect.
		this.generatedChecks = CBActions.instance.CreateCBChecks(this.checks);
		base.InvokeRepeating("Check", 0f, 1f);
		// Priority order is minimapOnly, then attack, then interact, then phase 0 as a new quest,
		// and otherwise in progress.
		if (this.minimapOnly)
		{
			// An empty object gives the minimap icon a transform to follow without showing
			// anything in the world.
			this.marker = new GameObject();
		}
		else if (this.attack)
		{
			this.marker = UnityEngine.Object.Instantiate<GameObject>((GameObject)Resources.Load("questmarker_attack"));
		}
		else if (this.interact)
		{
			this.marker = UnityEngine.Object.Instantiate<GameObject>((GameObject)Resources.Load("questmarker_interact"));
		}
		else if (this.questPhase == 0)
		{
			this.marker = UnityEngine.Object.Instantiate<GameObject>((GameObject)Resources.Load("questmarker_new"));
		}
		else
		{
			this.marker = UnityEngine.Object.Instantiate<GameObject>((GameObject)Resources.Load("questmarker_inprogress"));
		}
		this.marker.transform.position = base.transform.position + this.offset;
		// Instantiated objects land in the active scene; moving the marker ties it to the owner's
		// scene.
		SceneManager.MoveGameObjectToScene(this.marker, base.gameObject.scene);
		this.marker.name = this.marker.name + " - " + base.gameObject.name;
		this.marker.SetActive(false);
	}

	private void OnDestroy()
	{
		if (this.marker != null)
		{
			UnityEngine.Object.Destroy(this.marker.gameObject);
		}
	}

	private void Check()
	{
		// Conditions short-circuit, so the parsed checks are only evaluated when the phase matches
		// and no dialogue or cinematic is running.
		if (base.gameObject.activeInHierarchy && QuestHandler.instance.getQuestPhase(this.questId) == this.questPhase && !DialogueHandler.instance.dialogueActive && !CinematicMaster3000.instance.CinematicActive() && CBActions.instance.CheckCBChecks(this.generatedChecks, this))
		{
			if (!this.marker.activeInHierarchy)
			{
				this.marker.SetActive(true);
				// The icon is added only on the hidden-to-shown change and removed only on the
				// reverse, so each showing adds one icon.
				UI_Minimap.instance.AddMapIcon(this.marker.transform, UI_Minimap.MapIconType.questmarker, "Quest: " + QuestHandler.instance.GetQuest(this.questId).questName);
				return;
			}
		}
		else if (this.marker.activeInHierarchy)
		{
			this.marker.SetActive(false);
			UI_Minimap.instance.RemoveMapIcon(this.marker.transform, UI_Minimap.MapIconType.questmarker);
		}
	}

	private void Update()
	{
		this.marker.transform.position = base.transform.position + this.offset;
	}

	public int questId;

	public int questPhase;

	public GameObject marker;

	public Vector3 offset = new Vector3(0f, 2f, 0f);

	public bool interact;

	public bool attack;

	public bool minimapOnly;

	public string checks;

	public List<CBActions.CBCheck> generatedChecks = new List<CBActions.CBCheck>();
}
