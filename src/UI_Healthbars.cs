/*
 * Draws a floating health tag for each registered unit, with a health bar and optional mana and
 * power bars stacked below it. AddUnitTag creates the tag hidden. Every frame, UpdateList pins
 * each tag to its unit model and shows it only in combat, when not full, near the camera and
 * outside cinematics. The UpdateUnit methods push new values into a bar and start a 0.25 s delay
 * before the change indicator catches up. RemoveNulls runs every 2 s and drops tags whose owner
 * object is gone.
 */
using System;
using System.Collections.Generic;
using LUI;
using UnityEngine;

public class UI_Healthbars : MonoBehaviour
{
	[Serializable]
	public class UnitTag
	{
		public LUI_Text text_health;

		public GameObject owner;

		public Unit unit;

		public LUIRect container;

		public Bar healthBar;

		public Bar manaBar;

		public Bar powerBar;

		internal float focusTimer;

		/// <summary>
		/// Counts only the bars that exist, so a bar that is never created does not keep the tag
		/// visible.
		/// </summary>
		internal bool IsFull()
		{
			if (this.healthBar != null && this.healthBar.progress < 1f)
			{
				return false;
			}
			if (this.manaBar != null && this.manaBar.progress < 1f)
			{
				return false;
			}
			if (this.powerBar != null && this.powerBar.progress < 1f)
			{
				return false;
			}
			return true;
		}
	}

	[Serializable]
	public class Bar
	{
		public float currentValue;

		public float maxValue;

		public LUI_Image healthbarContainer;

		public Vector2 healthbarSize;

		public LUI_Image healthBarBackground;

		public LUI_Image healthBarFront;

		public LUI_Image healthbarRed;

		public LUI_Image changeIndicator;

		public float moveChangeIndicatorTimer;

		public float progress;

		/// <summary>
		/// Front width is the current share of the full width: 30 of 120 health gives 0.25, so 12.5
		/// of the 50-unit bar.
		/// </summary>
		internal void UpdateSize()
		{
			this.progress = this.currentValue / this.maxValue;
			if (this.healthBarFront != null)
			{
				this.healthBarFront.SetSize(this.healthbarSize.x * (this.currentValue / this.maxValue), this.healthbarSize.y);
			}
		}

		internal void SetValues(float cur, float max)
		{
			this.currentValue = cur;
			this.maxValue = max;
			this.UpdateSize();
		}
	}

	public static UI_Healthbars instance;

	public LUIRect container;

	public List<UnitTag> unitTags = new List<UnitTag>();

	private void Awake()
	{
		UI_Healthbars.instance = this;
	}

	private void Start()
	{
		this.Setup();
	}

	public void Setup()
	{
		LUI_Core.instance.Setup();
		this.container = LUI_Core.instance.AddEmptyContainer("Health bars");
		this.container.SendToBack();
		// Purging on a timer instead of every frame keeps the list scan cheap. Tags can linger up
		// to 2 s after their owner is destroyed.
		base.InvokeRepeating("RemoveNulls", 0.25f, 2f);
	}

	/// <summary>
	/// Builds a new list rather than removing inside the foreach, which would throw on a modified
	/// collection. A destroyed owner compares equal to null.
	/// </summary>
	private void RemoveNulls()
	{
		List<UnitTag> list = new List<UnitTag>();
		foreach (UnitTag unitTag in this.unitTags)
		{
			if (unitTag.owner != null)
			{
				list.Add(unitTag);
			}
			else
			{
				unitTag.container.Destroy();
			}
		}
		this.unitTags = list;
	}

	/// <summary>
	/// Linear scan that returns the first tag whose unit matches, or null. AddUnitTag relies on it
	/// to reject duplicates.
	/// </summary>
	public UnitTag GetUnitTag(Unit unit)
	{
		foreach (UnitTag unitTag in this.unitTags)
		{
			if (unitTag.unit == unit)
			{
				return unitTag;
			}
		}
		return null;
	}

	private void Update()
	{
		this.UpdateList();
	}

	public void AddUnitTag(Unit unit, GameObject owner, string unitName)
	{
		// A second registration for the same unit is ignored, so each unit keeps one tag.
		if (this.GetUnitTag(unit) != null)
		{
			Debug.Log("Helathbar already added?");
			return;
		}
		UnitTag unitTag = new UnitTag();
		unitTag.container = LUI_Core.instance.AddContainer("UnitTag " + unitName, Position.center, Position.center, Vector2.zero, Vector2.zero, this.container);
		unitTag.owner = owner;
		unitTag.unit = unit;
		unitTag.text_health = LUI_Core.AddText(16, TextAnchor.UpperCenter, Position.topMiddle, Position.topMiddle, new Vector2(0f, 20f), new Vector2(200f, 200f), unitTag.container, "");
		// num is the row spacing and num2 the row index. Health sits at y 0, the next bar at -10,
		// and a third at -20.
		int num = 10;
		int num2 = 0;
		unitTag.healthBar = this.AddBar(new Vector2(0f, (float)(num2 * -num)), unit.currentHealth, unit.stats.GetStatValue(StatsHandler.StatType.health), Utils.Color255(137f, 255f, 151f), Color.black, Color.red, unitTag.container);
		num2++;
		// Mana and power bars exist only for units whose stat is above zero. A unit with power but
		// no mana gets its power bar at -10.
		if (unit.stats.GetStatValue(StatsHandler.StatType.mana) > 0f)
		{
			unitTag.manaBar = this.AddBar(new Vector2(0f, (float)(num2 * -num)), unit.currentMana, unit.stats.GetStatValue(StatsHandler.StatType.mana), Utils.Color255(0f, 170f, 255f), Color.black, Color.white, unitTag.container);
			num2++;
		}
		if (unit.stats.GetStatValue(StatsHandler.StatType.power) > 0f)
		{
			unitTag.powerBar = this.AddBar(new Vector2(0f, (float)(num2 * -num)), unit.currentSpecialPower, unit.stats.GetStatValue(StatsHandler.StatType.power), Utils.Color255(255f, 186f, 58f), Color.black, Color.white, unitTag.container);
			num2++;
		}
		// Stays hidden until UpdateList decides the unit should show a tag. The health text stays
		// empty until UpdateUnitHealth first runs.
		unitTag.container.SetActive(false);
		this.unitTags.Add(unitTag);
	}

	private Bar AddBar(Vector2 pos, float currentValue, float maxValue, Color barColor, Color bgColor, Color changeColor, LUIRect parent)
	{
		Bar bar = new Bar();
		bar.healthbarSize = new Vector2(50f, 10f);
		bar.healthbarContainer = LUI_Core.instance.AddImage(null, Position.topMiddle, Position.topMiddle, pos, new Vector2(50f, 50f), parent);
		// Every layer starts at the full 50x10 size. Only the front is resized by SetValues, so
		// the change indicator starts full and shrinks later in UpdateBar.
		bar.healthbarRed = LUI_Core.instance.AddImage("Common/HealthBarBack", Position.topLeft, Position.topLeft, new Vector2(0f, 0f), new Vector2(bar.healthbarSize.x, bar.healthbarSize.y), bar.healthbarContainer.GetParentTransform());
		bar.healthbarRed.SetImageColor(bgColor);
		bar.changeIndicator = LUI_Core.instance.AddImage("White", Position.topLeft, Position.topLeft, new Vector2(0f, 0f), new Vector2(bar.healthbarSize.x, bar.healthbarSize.y), bar.healthbarContainer.GetParentTransform());
		bar.changeIndicator.SetImageColor(changeColor);
		bar.healthBarFront = LUI_Core.instance.AddImage("Common/HealthBarColor", Position.topLeft, Position.topLeft, new Vector2(0f, 0f), new Vector2(bar.healthbarSize.x, bar.healthbarSize.y), bar.healthbarContainer.GetParentTransform());
		bar.healthBarFront.SetImageColor(barColor);
		bar.healthBarBackground = LUI_Core.instance.AddImage("Common/HealthBarBackground", Position.topLeft, Position.topLeft, new Vector2(0f, 0f), new Vector2(bar.healthbarSize.x, bar.healthbarSize.y), bar.healthbarContainer.GetParentTransform());
		bar.SetValues(currentValue, maxValue);
		return bar;
	}

	public void ClearAll()
	{
		foreach (UnitTag unitTag in this.unitTags)
		{
			unitTag.container.Destroy();
		}
		this.unitTags.Clear();
	}

	public void RemoveUnitHealthBar(Unit npc)
	{
		UnitTag unitTag = this.GetUnitTag(npc);
		if (unitTag != null)
		{
			unitTag.container.Destroy();
			this.unitTags.Remove(unitTag);
		}
	}

	public void UpdateUnitSpecial(Unit unit)
	{
		UnitTag unitTag = this.GetUnitTag(unit);
		if (unitTag != null)
		{
			Bar bar = unitTag.powerBar;
			if (bar != null)
			{
				// Holds the change indicator at its old width for 0.25 s, so the drop just taken
				// stays visible before it closes up.
				bar.moveChangeIndicatorTimer = 0.25f;
				bar.SetValues(unit.currentSpecialPower, unit.stats.GetStatValue(StatsHandler.StatType.power));
			}
		}
	}

	public void UpdateUnitHealth(Unit unit)
	{
		UnitTag unitTag = this.GetUnitTag(unit);
		if (unitTag != null)
		{
			Bar bar = unitTag.healthBar;
			if (bar != null)
			{
				bar.moveChangeIndicatorTimer = 0.25f;
				bar.SetValues(unit.currentHealth, unit.stats.GetStatValue(StatsHandler.StatType.health));
				// Values are floored for display: 37.6 of 120 shows as "37/120".
				unitTag.text_health.SetText(Mathf.FloorToInt(unit.currentHealth).ToString() + "/" + Mathf.FloorToInt(unit.stats.GetStatValue(StatsHandler.StatType.health)).ToString());
			}
		}
	}

	public void UpdateUnitMana(Unit unit)
	{
		UnitTag unitTag = this.GetUnitTag(unit);
		if (unitTag != null)
		{
			Bar bar = unitTag.manaBar;
			if (bar != null)
			{
				bar.moveChangeIndicatorTimer = 0.25f;
				bar.SetValues(unit.currentMana, unit.stats.GetStatValue(StatsHandler.StatType.mana));
			}
		}
	}

	private void UpdateList()
	{
		foreach (UnitTag unitTag in this.unitTags)
		{
			if (unitTag != null && !(unitTag.owner == null) && !(unitTag.unit.unitModel == null))
			{
				unitTag.focusTimer -= Time.deltaTime;
				// Every tag is placed at its model each frame, even while hidden, so it appears in
				// the right spot when shown.
				unitTag.container.DrawAtWorldPosition(unitTag.unit.unitModel.transform.position, new Vector2((0f - unitTag.healthBar.healthbarSize.x) * 0f, 0f));
				if (unitTag.unit.IsInCombat() && !unitTag.IsFull() && Vector3.Distance(unitTag.owner.transform.position, CBCameraController.instance.transform.position) < 20f && !CinematicMaster3000.instance.CinematicActive())
				{
					unitTag.container.SetActive(true);
					// The text needs the same focus tests as full scale, but the attack-target
					// case also requires the owner within 8 units of the camera.
					if (unitTag.unit.unitPlayer != null || unitTag.focusTimer > 0f || (Player.instance.attacks.attackTarget != null && Player.instance.attacks.attackTarget.gameObject.Equals(unitTag.owner) && Vector3.Distance(unitTag.owner.transform.position, CBCameraController.instance.transform.position) < 8f))
					{
						unitTag.text_health.SetActive(true);
					}
					else
					{
						unitTag.text_health.SetActive(false);
					}
					// Full scale goes to the player's own unit, the current attack target, or any
					// tag still inside its focus window. Other tags draw at half size.
					if (unitTag.unit.unitPlayer != null || unitTag.focusTimer > 0f || (Player.instance.attacks.attackTarget != null && Player.instance.attacks.attackTarget.gameObject.Equals(unitTag.owner)))
					{
						unitTag.container.SetScale(1f, 1f);
						if (unitTag.unit.unitPlayer != null || (Player.instance.attacks.attackTarget != null && Player.instance.attacks.attackTarget.gameObject.Equals(unitTag.owner)))
						{
							// Resetting to 3 s keeps a target full size for 3 s after it stops
							// being the attack target.
							unitTag.focusTimer = 3f;
						}
					}
					else
					{
						unitTag.container.SetScale(0.5f, 0.5f);
					}
					this.UpdateBar(unitTag, unitTag.healthBar);
					this.UpdateBar(unitTag, unitTag.manaBar);
					this.UpdateBar(unitTag, unitTag.powerBar);
				}
				else
				{
					unitTag.text_health.SetActive(false);
					unitTag.container.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Counts the delay down first. Once it reaches zero, the indicator lerps each frame toward the
	/// front bar's current size.
	/// </summary>
	private void UpdateBar(UnitTag hb, Bar b)
	{
		if (b != null)
		{
			if (b.moveChangeIndicatorTimer <= 0f)
			{
				b.changeIndicator.LerpSize(b.healthBarFront.GetSize(), 5f);
			}
			else
			{
				b.moveChangeIndicatorTimer -= Time.deltaTime;
			}
		}
	}
}
