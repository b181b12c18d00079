/*
 * Derives a preset name and kind for an interior piece. SetPresetName collects every EditorNote in
 * the scene, inactive ones included, and takes the text of the one nearest on the x axis alone,
 * falling back to a fixed string when none exists; GetPresetType classifies by the object name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class InteriorPresetTemplate : MonoBehaviour
{
	public string SetPresetName()
	{
		Scene scene = base.gameObject.scene;
		GameObject[] rootGameObjects = scene.GetRootGameObjects();
		List<EditorNote> notes = new List<EditorNote>();
		foreach (GameObject root in rootGameObjects)
		{
			notes.AddRange(root.GetComponentsInChildren<EditorNote>(true));
		}
		EditorNote closestNote = null;
		float closestDistance = float.MaxValue;
		foreach (EditorNote note in notes)
		{
			float distance = Mathf.Abs(note.transform.position.x - base.gameObject.transform.position.x);
			// Strict comparison keeps the first note found on a tie in x distance.
			if (distance < closestDistance)
			{
				closestDistance = distance;
				closestNote = note;
			}
		}
		if (closestNote != null)
		{
			this.presetName = closestNote.text;
		}
		else
		{
			this.presetName = "not found omg";
		}
		return this.presetName;
	}

	public InteriorPresetTemplate.PresetType GetPresetType()
	{
		// Floor is tested before Wall, so a name containing both counts as Floor; names with
		// neither fall to Corner.
		if (base.gameObject.name.Contains("Floor"))
		{
			return InteriorPresetTemplate.PresetType.Floor;
		}
		if (base.gameObject.name.Contains("Wall"))
		{
			return InteriorPresetTemplate.PresetType.Wall;
		}
		return InteriorPresetTemplate.PresetType.Corner;
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	[HideInInspector]
	public string presetName;

	public enum PresetType
	{
		Wall,
		Floor,
		Corner
	}
}
