/*
 * Marks nearby interactables, NPCs and the player while a highlight input is held, the minimap
 * toggle is on, or highlightTimer is running. AddOutline attaches an outline effect to an object
 * and records its label, anchor and color. Update turns on outlines within 20 units when
 * highlighting starts. It rebuilds the labels every second and repositions them between rebuilds.
 * When highlighting ends, outlines are switched off and labels destroyed.
 */
using System.Collections.Generic;
using HighlightPlus;
using LUI;
using UnityEngine;

public class UI_HighlightInteractables : MonoBehaviour
{
	[System.Serializable]
	public class HightlightObject
	{
		public string name;

		public Transform transform;

		public Color color;
	}

	/// <summary>
	/// Pairs a spawned label with the transform it follows between rebuilds.
	/// </summary>
	public class HighlightText
	{
		public LUI_Text text;

		public Transform target;
	}

	public static UI_HighlightInteractables instance;

	public List<HightlightObject> highlightObjects = new List<HightlightObject>();

	private List<HighlightText> texts = new List<HighlightText>();

	private List<HighlightEffect> outlines = new List<HighlightEffect>();

	private LUIRect container;

	private float updateTimer;

	private bool outlinesActive;

	public float highlightTimer;

	private void Awake()
	{
		UI_HighlightInteractables.instance = this;
	}

	public void AddOutline(GameObject obj)
	{
		if (obj != null)
		{
			HighlightEffect highlightEffect = obj.AddComponent<HighlightEffect>();
			highlightEffect.ProfileLoad(Resources.Load<HighlightProfile>("HighlightProfile"));
			this.outlines.Add(highlightEffect);
			HightlightObject hightlightObject = new HightlightObject();
			hightlightObject.color = Color.white;
			// Branches are tested in order and the first match wins. Loot and resources come
			// before the general Interactable branch, so they get their own colors.
			if (obj.GetComponent<Interactable_Loot>() != null)
			{
				Interactable component = obj.GetComponent<Interactable>();
				hightlightObject.name = component.objectName;
				hightlightObject.transform = component.GetHighlightTransform();
				hightlightObject.color = Utils.Color255(95f, 194f, 194f);
			}
			else if (obj.GetComponent<Player>() != null)
			{
				hightlightObject.name = "";
				hightlightObject.transform = Player.instance.transform;
				hightlightObject.color = Utils.Color255(95f, 194f, 194f);
			}
			else if (obj.GetComponent<Interactable_Resource>() != null)
			{
				Interactable component2 = obj.GetComponent<Interactable>();
				hightlightObject.name = component2.objectName;
				hightlightObject.transform = component2.GetHighlightTransform();
				hightlightObject.color = Utils.Color255(95f, 194f, 116f);
			}
			else if (obj.GetComponent<Interactable>() != null)
			{
				Interactable component3 = obj.GetComponent<Interactable>();
				hightlightObject.name = component3.objectName;
				hightlightObject.transform = component3.GetHighlightTransform();
			}
			else if (obj.GetComponent<NPC>() != null)
			{
				NPC component4 = obj.GetComponent<NPC>();
				hightlightObject.name = component4.npcName;
				hightlightObject.transform = component4.transform;
				if (component4.canFight)
				{
					hightlightObject.name = hightlightObject.name + " (Lv. " + component4.level + ")";
					// Color follows the level gap, NPC minus player. A gap of 0 or less stays
					// white. Blue drops 0.2 per level up to 5, so 3 gives (1,1,0.4) and 5 gives
					// yellow. Above 5 green drops too, so 7 gives (1,0.6,0) and 10 gives red.
					int num = component4.level - Player.instance.GetCombatLevel();
					Color color = Color.white;
					if (num > 0)
					{
						if (num > 5)
						{
							color = new Color(1f, 1f - 0.2f * (float)(num - 5), 0f);
						}
						else
						{
							color = new Color(1f, 1f, 1f - 0.2f * (float)num);
						}
					}
					hightlightObject.color = color;
				}
				else if (component4.importantNpc)
				{
					// A non-fighting NPC that is not important keeps the default white.
					hightlightObject.color = Utils.Color255(255f, 179f, 0f);
				}
			}
			this.highlightObjects.Add(hightlightObject);
		}
	}

	private void Start()
	{
		this.container = LUI_Core.instance.AddEmptyContainer("InteractableHighlights");
	}

	private void Update()
	{
		if (this.highlightTimer > 0f)
		{
			this.highlightTimer -= Time.deltaTime;
		}
		if (((KeyboardInputs.instance.GetKey(KeyboardInputs.HighlightObjects) || UI_Minimap.instance.highlightButtonActive) && !UI_CharacterCreation.instance.active) || this.highlightTimer > 0f)
		{
			float num = 20f;
			// Outlines are switched on only on the first frame of highlighting. Objects that come
			// into range later get no outline until highlighting restarts.
			if (!this.outlinesActive)
			{
				this.outlinesActive = true;
				foreach (HighlightEffect item in this.outlines)
				{
					if (item != null && item.gameObject.activeInHierarchy && Vector3.Distance(item.transform.position, Player.instance.transform.position) < num)
					{
						item.SetHighlighted(true);
					}
				}
			}
			this.updateTimer -= 1f * Time.deltaTime;
			if (this.updateTimer <= 0f)
			{
				// Labels are destroyed and recreated once per second, so objects entering or
				// leaving the 20-unit range update at that rate.
				this.updateTimer = 1f;
				foreach (HighlightText text in this.texts)
				{
					text.text.Destroy();
				}
				this.texts.Clear();
				for (int i = 0; i < this.highlightObjects.Count; i++)
				{
					HightlightObject hightlightObject = this.highlightObjects[i];
					if (hightlightObject != null && hightlightObject.transform != null && hightlightObject.transform.gameObject.activeInHierarchy)
					{
						if (Vector3.Distance(Player.instance.transform.position, hightlightObject.transform.position) < num)
						{
							LUI_Text lUI_Text = LUI_Core.AddText(TextAnchor.MiddleCenter, Position.center, Position.center, Vector2.zero, new Vector2(250f, 250f), this.container, hightlightObject.name ?? "");
							lUI_Text.SetTextColor(hightlightObject.color);
							lUI_Text.DrawAtWorldPosition(hightlightObject.transform.position);
							this.texts.Add(new HighlightText
							{
								text = lUI_Text,
								target = hightlightObject.transform
							});
						}
					}
					else
					{
						// Entries whose transform is destroyed or inactive are dropped from the
						// list.
						this.highlightObjects.Remove(hightlightObject);
					}
				}
			}
			else
			{
				foreach (HighlightText text2 in this.texts)
				{
					if (text2.target != null)
					{
						text2.text.DrawAtWorldPosition(text2.target.position);
					}
				}
			}
		}
		else
		{
			if (this.outlinesActive)
			{
				this.outlinesActive = false;
				foreach (HighlightEffect outline in this.outlines)
				{
					if (outline != null)
					{
						outline.SetHighlighted(false);
					}
				}
			}
			// Zeroing the timer makes the next activation rebuild the labels on its first frame.
			this.updateTimer = 0f;
			if (this.texts.Count <= 0)
			{
				return;
			}
			foreach (HighlightText text3 in this.texts)
			{
				text3.text.Destroy();
			}
			this.texts.Clear();
		}
	}
}
