/*
 * Shows a boss health bar at the top of the screen while an NPC of bossTypeId exists, the
 * configured checks pass and the player is within distance or inside a box. A once-a-second tick
 * makes that choice and builds or destroys the UI on each change. Update eases the fill every
 * frame, using the boss that the tick stored.
 */
using System.Collections.Generic;
using UnityEngine;
using LUI;

public class UI_BossHealthBar : MonoBehaviour {
	public static UI_BossHealthBar instance;
	public int bossTypeId;
	public BoxCollider box;
	public TriggerBox triggerbox;
	LUIRect container;
	public enum ActivateType { distance, collider };
	public ActivateType activateType = ActivateType.distance;
	public int distance;
	NPC boss;
	public bool active = false;

	LUI_Image progressBar;
	public LUI_Image bg;
	float currentValue = 0;

	public string checks = "";
	public List<CBActions.CBCheck> generatedChecks = new List<CBActions.CBCheck>();
	void Awake() {
		instance = this;
	}
	void Start() {
		LUI_Core.instance.Setup();

		if(checks != "") {
			// Parsed once here; an empty string leaves the list empty.
			generatedChecks = CBActions.instance.CreateCBChecks(checks);
		}

		// The first tick runs after two seconds, then once every second.
		InvokeRepeating("Tick1000", 2, 1f);
	}
	void OnDestroy() {
		Deactivate();
	}
	void Tick1000() {
		if(!CBActions.instance.CheckCBChecks(generatedChecks, this)) {
			if(active) {
				Deactivate();
			}
			return;
		}
		boss = NPCHandler.instance.GetNpcByTypeId(bossTypeId);
		

		if((boss != null)) {
			if(activateType == ActivateType.distance) {
				// Strict less-than, so a player exactly at distance counts as outside.
				if(Vector3.Distance(OpenWorldLoader.instance.player.transform.position, boss.transform.position) < distance) {
					if(!active) {
						Activate();
					}
				}
				else {
					if(active) {
						Deactivate();
					}
				}
			}
			else if(activateType == ActivateType.collider) {
				if(triggerbox != null) {
					if(Utils.ColliderContainsPoint(triggerbox.transform)) {
						if(!active) {
							Activate();
						}
					}
					else {
						if(active) {
							Deactivate();
						}
					}
				}
				else {
					// Unity reports empty bounds for a disabled collider, so the box is enabled
					// only around this test.
					box.enabled = true;

					if(box.bounds.Contains(OpenWorldLoader.instance.player.transform.position)) {
						if(!active) {
							Activate();
						}
					}
					else {
						if(active) {
							Deactivate();
						}
					}

					box.enabled = false;
				}
			}

		}
		else {
			if(active) {
				Deactivate();
			}
		}
	}

	public void Deactivate() {
		if(container != null) {
			container.Destroy();
		}
		active = false;
		progressBar = null;
	}

	public void Activate() {
		active = true;
		// Reset so the bar fills up from empty each time it appears.
		currentValue = 0;
		if(container != null) {
			container.Destroy();
		}
		container = LUI_Core.instance.AddEmptyContainer("BossHealthbar " + bossTypeId);

		Vector2 position2 = new Vector2(0, -75f);
		bg = LUI_Core.instance.AddImage("ProgressBars/1-R_empty", Position.topMiddle, Position.topMiddle, position2, new Vector2(500, 25), container);
		progressBar = LUI_Core.instance.AddImage("ProgressBars/1-R_filled", Position.topLeft, Position.topLeft, new Vector2(), new Vector2(500, 25), bg);


		// boss is non-null here because the tick only activates after finding it.
		LUI_Core.AddText(25, TextAnchor.MiddleCenter, Position.topMiddle, Position.topMiddle, position2 + new Vector2(0, 50), new Vector2(500, 50), container, boss.name.ToUpper());

		progressBar.SetImageType(UnityEngine.UI.Image.Type.Filled, UnityEngine.UI.Image.FillMethod.Horizontal);
	}

	void Update() {
		if(active) {
			if(progressBar != null) {
				if(boss != null) {
					float maxHealth = boss.stats.GetStatValue(StatsHandler.StatType.health);
					// Each frame this moves 5 × deltaTime of the remaining gap, about 0.083 at 60
					// fps. Easing from 0 toward 1000 health, the first frame shows about 83, a
					// fill of 0.083 if maximum health is 1000.
					currentValue = Mathf.Lerp(currentValue, boss.currentHealth, 5 * Time.deltaTime);
					progressBar.SetImageFillAmount(currentValue / maxHealth);
				}
			}

		}
	}
}
