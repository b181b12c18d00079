/*
 * Builds a tooltip panel for an ability and keeps it beside the cursor while the hovered icon
 * still shows a sprite. ItemTooltip destroys the previous container, then rebuilds the background,
 * title, icon, stat rows, ingredients and descriptions, and sizes the background from a running
 * row counter. Update rebuilds the tooltip when Left Shift is pressed so the lore text appears,
 * and repositions the panel every frame. Deactivate destroys the background and clears the active
 * flag. The object[] overloads unwrap argument arrays into the typed calls.
 */
using UnityEngine;
using UnityEngine.UI;
using LUI;

public class UI_AbilityTooltips : MonoBehaviour
{
	public enum TooltipMode
	{
		none,
		inventory
	}
	/// <summary>
	/// Assigned in Awake, so it holds whichever instance awoke last.
	/// </summary>
	public static UI_AbilityTooltips instance;

	/// <summary>
	/// Read by Update to pick placement; inventory mode pins the panel to a fixed x from the
	/// top-right anchor. Deactivate resets it to none.
	/// </summary>
	public TooltipMode customMode;

	LUIRect container;
	LUI_Image image_bg;

	private bool lateStart;

	public bool active;
	/// <summary>
	/// Kept so Update can rebuild the same tooltip on Shift and can tell when the hovered image
	/// goes away.
	/// </summary>
	public int currentItemId;
	public LUI_Image hoveringTargetImage;

	void Awake()
	{
		instance = this;
	}

	// Start is called before the first frame update
	void Start()
	{
		LUI_Core.instance.Setup();
	}

	/// <summary>
	/// vars[0] must be a boxed int and vars[1] an LUI_Image, or the casts throw
	/// InvalidCastException.
	/// </summary>
	public void AbilityToolTip(object[] vars)
	{
		ItemTooltip((int)vars[0], (LUI_Image)vars[1]);
    }

	public void ItemTooltip(int abilityId, LUI_Image img)
    {
		// Id 0 means no ability; returning here leaves any tooltip already shown untouched.
		if (abilityId == 0)
        {
			return;
        }

		if (LUI_DragHandler.instance.IsDragging())
        {
			return;
        }

		hoveringTargetImage = img;

		AbilityHandler.Ability ability = AbilityHandler.instance.GetAbility(abilityId);

		active = true;
		currentItemId = abilityId;

		// Only one tooltip exists at a time, so the old container is destroyed before the new one
		// is built.
		if (container != null)
		{
			container.Destroy();
		}

		container = LUI_Core.instance.AddEmptyContainer("ItemTooltips");
		container.BringToFront();

		// Row n is placed at y = top - rowSize * n; for example, row 2 sits at -35 - 50 = -85.
		int width = 250;
		int row = 0;
		int rowSize = 25;
		int top = -35;

		image_bg = LUI_Core.instance.AddImage("DefaultUI/DefaultWindowBackground", Position.topLeft, Position.topLeft, Vector2.zero, new Vector2(width, 600), container.GetParentTransform());
		// The title fills row 0, and in debug mode the ability id is appended in parentheses.
		LUI_Core.AddText(20, TextAnchor.MiddleCenter, Position.topMiddle, Position.topMiddle, new Vector2(0, -5), new Vector2(width - 20, 50), image_bg.GetParentTransform(), ability.name + (CBDebug.instance.debug ? " (" + ability.abilityId + ")" : ""));
		row++;

		int iconSize = 60;
		// The frame is 60 px and the ability image is inset 2 px on each side (56 px at -12, -57).
		LUI_Core.instance.AddImage("Common/DefaultWindowBackgroundLight", Position.topRight, Position.topRight, new Vector2(-10, -55), new Vector2(iconSize, iconSize), image_bg.GetParentTransform());
		LUI_Core.instance.AddImage("Abilities/" + ability.abilityId, Position.topRight, Position.topRight, new Vector2(-12, -57), new Vector2(iconSize - 4, iconSize - 4), image_bg.GetParentTransform());

		if (ability.levelRequired != 0)
		{
			LUI_Core.AddText(16, TextAnchor.MiddleCenter, Position.topLeft, Position.topLeft, new Vector2(10, top - rowSize * row + 8), new Vector2(width - 20, rowSize), image_bg.GetParentTransform(), "Level " + ability.levelRequired);
			row++;
		}

		if (ability.manaRequirement > 0)
		{
			LUI_Core.instance.AddImage("Common/Mana", Position.topLeft, Position.topLeft, new Vector2(10, top - rowSize * row), new Vector2(rowSize, rowSize), image_bg);
			LUI_Core.AddText(14, TextAnchor.MiddleLeft, Position.topLeft, Position.topLeft, new Vector2(15 + rowSize, top - rowSize * row), new Vector2(150, rowSize), image_bg.GetParentTransform(), "Mana cost");
			LUI_Core.AddText(14, TextAnchor.MiddleRight, Position.topLeft, Position.topLeft, new Vector2(120, top - rowSize * row), new Vector2(50, rowSize), image_bg.GetParentTransform(), ability.manaRequirement.ToString() ?? "");
			row++;
		}

		if (ability.cooldown > 0 && !ability.hideCooldown)
		{
			LUI_Core.instance.AddImage("Common/Cooldown", Position.topLeft, Position.topLeft, new Vector2(10, top - rowSize * row), new Vector2(rowSize, rowSize), image_bg);
			LUI_Core.AddText(14, TextAnchor.MiddleLeft, Position.topLeft, Position.topLeft, new Vector2(15 + rowSize, top - rowSize * row), new Vector2(150, rowSize), image_bg.GetParentTransform(), "Cooldown");
			LUI_Core.AddText(14, TextAnchor.MiddleRight, Position.topLeft, Position.topLeft, new Vector2(120, top - rowSize * row), new Vector2(50, rowSize), image_bg.GetParentTransform(), (ability.cooldown.ToString() ?? "") == null ? "0s" : ability.cooldown == 0 ? "0s" : ability.cooldown + "s");
			row++;
		}

		// The duration row is always shown and uses attackTime, so a value of 0 prints "0s".
		LUI_Core.instance.AddImage("Common/Hourglass", Position.topLeft, Position.topLeft, new Vector2(10, top - rowSize * row), new Vector2(rowSize, rowSize), image_bg);
		LUI_Core.AddText(14, TextAnchor.MiddleLeft, Position.topLeft, Position.topLeft, new Vector2(15 + rowSize, top - rowSize * row), new Vector2(150, rowSize), image_bg.GetParentTransform(), "Duration");
		LUI_Core.AddText(14, TextAnchor.MiddleRight, Position.topLeft, Position.topLeft, new Vector2(120, top - rowSize * row), new Vector2(50, rowSize), image_bg.GetParentTransform(), (ability.attackTime.ToString() ?? "") == null ? "0s" : ability.attackTime == 0 ? "0s" : ability.attackTime + "s");
		row++;

		if (ability.spellIngredients.Count > 0)
        {
			// The ingredient icons are 40 px wide but only 39 px apart, so neighbours overlap by
			// one pixel, and each amount sits below its icon.
			LUIRect ingredients = LUI_Core.instance.AddContainer("SPellIngredients", Position.topLeft, Position.topLeft, new Vector2(10, top - rowSize * row), new Vector2(width, rowSize * 2), image_bg.GetParentTransform());
			

			LUI_Core.AddText(17, TextAnchor.MiddleCenter, Position.bottomLeft, Position.bottomLeft, new Vector2(5, 0), new Vector2(200, 35), ingredients.GetParentTransform(), "Ingredients:");

			int i2 = 0;
			foreach (AbilityHandler.SpellIngredient s in ability.spellIngredients)
			{
				var img2 = LUI_Core.instance.AddImage(UI_Inventory.instance.GetItemIcon(s.itemId), Position.topLeft, Position.topLeft, new Vector2(5 + i2 * 39, -40), new Vector2(40, 40), ingredients.GetParentTransform());
				var txt = LUI_Core.AddText(20, TextAnchor.MiddleCenter, Position.topLeft, Position.topLeft, new Vector2(5 + i2 * 39, -65), new Vector2(35, 35), ingredients.GetParentTransform(), s.amount.ToString() ?? "");
				txt.AddOutline();

				// The amount is green when the inventory holds enough; otherwise it turns red and
				// the icon fades to 30% alpha.
				if (UI_Inventory.instance.HasItem(s.itemId, s.amount))
				{
					txt.SetTextColor(Color.green);
				}
				else
                {
					txt.SetTextColor(Color.red);
					img2.SetImageAlpha(0.3f);
                }

				i2++;
            }

			// The ingredient block reserves four rows.
			row += 4;
        }

		row++;

		// The description never starts above row 4, which is y = -135, so it stays below the
		// icon's bottom edge at -115.
		if (row < 4)
			row = 4;

		if (ability.description != null && ability.description != "")
		{
			var des = LUI_Core.AddText(16, TextAnchor.UpperCenter, Position.topLeft, Position.topLeft, new Vector2(10, top - rowSize * row), new Vector2(width - 20, rowSize * 3), image_bg.GetParentTransform(), ability.description ?? "");
			// For ability 358 the remaining charges are appended, singular only for exactly 1; a
			// value of 3 gives "3 charges remaining."
			if (ability.abilityId == 358)
            {
				des.SetText(ability.description + "\n\n" + (Variables.instance.GetVarIntValue("DragonfireCharges")).ToString() + (Variables.instance.GetVarIntValue("DragonfireCharges") == 1 ? " charge" : " charges") + " remaining.");
            }
			// The text box grows to its preferred height, and row advances by one plus the whole
			// rows it covers; a 60 px text adds 1 + 2 = 3.
			des.SetSize(des.GetSize().x, des.GetPreferredHeight());
			row += 1 + (int)(des.GetPreferredHeight() / rowSize);
		}
		else
		{
			// With no description, an empty text still reserves two rows.
			LUI_Core.AddText(16, TextAnchor.UpperCenter, Position.topLeft, Position.topLeft, new Vector2(10, top - rowSize * row), new Vector2(width - 20, rowSize * 3), image_bg.GetParentTransform(), "");
			row+=2;
		}

		if (ability.loredescription != null && ability.loredescription != "")
		{
			// Lore text appears only if Shift is held when the tooltip is built; Update rebuilds
			// on a Shift press, so it shows without hovering again.
			if (Input.GetKey(KeyCode.LeftShift))
			{
				row++;
				var lordDes = LUI_Core.AddText(16, TextAnchor.UpperCenter, Position.topLeft, Position.topLeft, new Vector2(10, top - rowSize * row), new Vector2(width - 20, rowSize * 6), image_bg.GetParentTransform(), ability.loredescription ?? "");
				lordDes.SetSize(lordDes.GetSize().x, lordDes.GetPreferredHeight());
				row += 1 + (int)(lordDes.GetPreferredHeight() / rowSize);
			}
			else
			{
				LUI_Core.AddText(13, TextAnchor.MiddleCenter, Position.topLeft, Position.topLeft, new Vector2(10, top - rowSize * row), new Vector2(width - 20, rowSize), image_bg.GetParentTransform(), "<Press Shift to show more>").SetTextColor(Color.gray);
				row++;
			}
		}
		if (row < 2)
			row = 2;

		// Height is 35 + row * 25, so 8 rows give 235 px; the width stays 250.
		image_bg.SetSize(width, 35 + row * rowSize);
	}

	public void Deactivate(object[] vars)
    {
		Deactivate();
    }

	/// <summary>
	/// Only the background is destroyed here, and the next ItemTooltip call destroys the container.
	/// </summary>
	public void Deactivate()
	{
		customMode = TooltipMode.none;

		if (image_bg != null)
        {
			image_bg.Destroy();
		}

		active = false;
	}

	// Update is called once per frame
	void Update()
	{
		if (!lateStart)
		{
			lateStart = true;
		}

		if (active)
        {
			if (Input.GetKeyDown(KeyCode.LeftShift)) //SHOW MORE
			{
				ItemTooltip(currentItemId, hoveringTargetImage);
			}
			// The tooltip survives only while the hovered image is active and enabled and has a
			// sprite; otherwise it is deactivated.
			if (hoveringTargetImage != null && hoveringTargetImage.IsActive() && hoveringTargetImage.image.enabled && hoveringTargetImage.image.sprite != null)
			{ 

				// The panel follows the cursor at a 25 px offset and is then clamped to the
				// screen. Inventory mode overrides x to -510 from the top right and keeps the
				// clamped y.
				image_bg.FollowCursor(new Vector2(25, 0));
				image_bg.ClampRectToScreen();

				if (customMode == TooltipMode.inventory)
				{
					image_bg.SetAnchor(Position.topRight);
					image_bg.SetPosition(-510, image_bg.GetPosition().y);
				}
				else
                {
					image_bg.SetAnchor(Position.topLeft);
				}
				// Calling this every frame keeps the tooltip above other UI created after it.
				container.BringToFront();
			}
			else
            {
				Deactivate();
            }
		}
	}
}
