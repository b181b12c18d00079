/*
 * Draws a boss health bar with a fixed title while active, looking up the NPC with type id 118
 * every frame. Activate builds the container, background, filled bar and title, and Deactivate
 * destroys them; neither is called from within this file.
 */
using UnityEngine;
using LUI;

public class UI_BossHealthbar : MonoBehaviour {

	LUIRect container;
	public bool active = false;

	LUI_Image progressBar;
	public LUI_Image bg;
	float currentValue = 0;

	void Awake() {

	}
	void Start() {
		LUI_Core.instance.Setup();
	}
	public void Deactivate() {
		if(container != null) {
			container.Destroy();
		}
		active = false;
		// Clearing progressBar stops Update from writing to the destroyed image.
		progressBar = null;
	}

	public void Activate() {
		// currentValue is not reset here, so a reactivated bar eases on from the last value it
		// showed.
		active = true;
		if(container != null) {
			container.Destroy();
		}
		container = LUI_Core.instance.AddEmptyContainer("GabriusCrpytBoss");

		Vector2 position2 = new Vector2(0, -150f);
		bg = LUI_Core.instance.AddImage("ProgressBars/1-R_empty", Position.topMiddle, Position.topMiddle, position2, new Vector2(500, 25), container);
		progressBar = LUI_Core.instance.AddImage("ProgressBars/1-R_filled", Position.topLeft, Position.topLeft, new Vector2(), new Vector2(500, 25), bg);


		LUI_Core.AddText(30, TextAnchor.MiddleCenter, Position.topMiddle, Position.topMiddle, position2 + new Vector2(0, 50), new Vector2(500, 50), container, "SKELETAL GUARDIAN");

		progressBar.SetImageType(UnityEngine.UI.Image.Type.Filled, UnityEngine.UI.Image.FillMethod.Horizontal);
	}

	void Update() {
		if(active) {
			if(progressBar != null) {
				NPC npc = NPCHandler.instance.GetNpcByTypeId(118);
				if(npc != null) {
					float maxHealth = npc.stats.GetStatValue(StatsHandler.StatType.health);
					currentValue = Mathf.Lerp(currentValue, npc.currentHealth, 5 * Time.deltaTime);
					progressBar.SetImageFillAmount(currentValue / maxHealth);
				}
				else {
					// With no such NPC the bar shows empty, while currentValue keeps its old
					// value.
					progressBar.SetImageFillAmount(0);
				}
			}

		}
	}
}
