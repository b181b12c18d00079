/*
 * Draws the cursor-side overlays: a fading click marker, a multi-line world hover label that
 * follows the cursor, and a single UI hover tooltip. Start creates the UI tooltip objects. The
 * SetMouseHoverText overloads all route to the list version, which rebuilds its container on each
 * call. Update clears whichever hover kind does not apply this frame, fades the marker, and moves
 * the overlays with the cursor. With CBDebug lowQuality set, every entry point except UsingItem
 * returns at once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LUI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class UI_Cursor : MonoBehaviour
{
	/// <summary>
	/// One line of the world hover label; a non-empty icon is drawn 20×20 px to the left of the
	/// text.
	/// </summary>
	public class MouseHoverLine
	{
		public string text = "";
		public string icon = "";
		public Color color = Color.white;
	}

	public static UI_Cursor instance;
	LUI_Image image_attackHit;
	/// <summary>
	/// Alpha of the click marker; RegisterClick sets it to 1 and Update lowers it by 5 per second,
	/// so the marker fades in about 0.2 s.
	/// </summary>
	float attackHitTimer = 0;

	Vector3 cursorWorldPos;

	public LUI_Text text_uimousehover;
	public LUIRect container_mouseHover;
	LUI_Image bg_uimousehover;
	LUI_Image image_usingItem;

	private void Awake()
	{
		instance = this;
	}

	void Start()
	{
		LUI_Core.instance.Setup();

		container_mouseHover = LUI_Core.instance.AddContainer("MouseHover", Position.topLeft, Position.topLeft, Vector2.zero, Vector2.zero);
		bg_uimousehover = LUI_Core.instance.AddImage("Common/MouseHoverBackground", Position.topLeft, Position.topLeft, Vector2.zero, Vector2.zero);
		text_uimousehover = LUI_Core.AddText(20, TextAnchor.UpperLeft, Position.center, Position.center, new Vector2(0, 0), new Vector2(250, 60), bg_uimousehover, "");
		text_uimousehover.spawnedObject.name = "Cursor mouse hover UI";
		text_uimousehover.AddOutline();
	}

	public void RegisterClick(Color c, Vector3 worldPos)
	{
		if (CBDebug.instance.lowQuality) { return; }

		// The marker is created lazily and recreated if its spawned object has been destroyed.
		if (image_attackHit == null || image_attackHit.spawnedObject == null)
		{
			image_attackHit = LUI_Core.instance.AddImage(58, Position.center, Position.center, Vector2.zero, new Vector2(64, 64));
			image_attackHit.spawnedObject.name = "Image_AttackHit";
		}

		attackHitTimer = 1f;

		image_attackHit.SetImageColor(c);

		cursorWorldPos = worldPos;
		image_attackHit.FollowCursor();
	}

	public void SetMouseHoverText(string s)
	{
		if (CBDebug.instance.lowQuality) { return; }

		List<MouseHoverLine> lines = new List<MouseHoverLine>();
		lines.Add(new MouseHoverLine()
		{
			text = s,
			color = Color.white
		});
		SetMouseHoverText(lines);
	}

	public void SetMouseHoverText(string s, Color c)
	{
		if (CBDebug.instance.lowQuality) { return; }

		List<MouseHoverLine> lines = new List<MouseHoverLine>();
		lines.Add(new MouseHoverLine()
		{
			text = s,
			color = c
		});
		SetMouseHoverText(lines);
	}

	public void SetMouseHoverText(List<MouseHoverLine> texts)
	{
		if (CBDebug.instance.lowQuality) { return; }

		if (container_mouseHover != null)
		{
			container_mouseHover.Destroy();
		}

		container_mouseHover = LUI_Core.instance.AddContainer("MouseHover", Position.topLeft, Position.topLeft, Vector2.zero, Vector2.zero);

		int i = 0;
		int g = 25;
		float width = 0;
		foreach(MouseHoverLine mouseHoverLine in texts)
		{
			LUI_Text newText = LUI_Core.AddText(20, TextAnchor.UpperLeft, Position.topLeft, Position.topLeft, new Vector2(0, -i * g), new Vector2(250, 60), container_mouseHover, mouseHoverLine.text);
			if (mouseHoverLine.icon != "")
			{
				newText.SetPosition(25, newText.GetPosition().y);
				LUI_Core.instance.AddImage(mouseHoverLine.icon, Position.topLeft, Position.topLeft, new Vector2(0, -i * g - 3), new Vector2(20, 20), container_mouseHover);
			}
			newText.AddOutline();
			newText.SetSizeToPreferred();
			newText.SetTextColor(mouseHoverLine.color);

			if (newText.GetPreferredWidth() > width) { width = newText.GetPreferredWidth(); }

			i++; 
		}

		container_mouseHover.SetSize(width, container_mouseHover.GetSize().y);
		container_mouseHover.FollowCursor(new Vector2(20, 20));
	}

	public void SetUIMouseHoverText(object[] vars)
	{
		SetUIMouseHoverText((string)vars[0]);
	}

	public void SetUIMouseHoverText(string s)
	{
		if (CBDebug.instance.lowQuality) { return; }

		text_uimousehover.SetText(s);
		text_uimousehover.SetSizeToPreferred();
		bg_uimousehover.BringToFront();
	}

	public void UsingItem(int itemId)
	{
		if (image_usingItem != null)
		{
			image_usingItem.Destroy();
		}
	}

	// Update is called once per frame
	void Update ()
	{
		if (CBDebug.instance.lowQuality) { return; }

		// Over UI the world hover label is cleared, elsewhere the UI tooltip is cleared, so only
		// one kind can show at a time.
		if (CBUI.instance.HoveringOverUI())
		{
			SetMouseHoverText("");
		}
		else
		{
			SetUIMouseHoverText("");
		}

		if (attackHitTimer > 0)
		{
			attackHitTimer -= 5f * Time.deltaTime;
			image_attackHit.SetImageAlpha(attackHitTimer);
		}

		if (container_mouseHover != null)
		{
			container_mouseHover.FollowCursor(new Vector2(20,20));
		}

		// The UI tooltip background is the text size plus 20×10 px padding. It is centered
		// horizontally on the cursor and kept on screen.
		if (text_uimousehover != null && text_uimousehover.text.text != "")
		{
			text_uimousehover.SetSizeToPreferred();
			bg_uimousehover.SetSize(text_uimousehover.GetSize() + new Vector2(20, 10));
			bg_uimousehover.FollowCursor(new Vector2(-bg_uimousehover.GetSize().x * 0.5f, bg_uimousehover.GetSize().y + 15));
			bg_uimousehover.ClampRectToScreen();
			bg_uimousehover.SetActive(true);
		}
		else
		{
			bg_uimousehover.SetActive(false);
		}

		if (image_usingItem != null)
		{
			image_usingItem.FollowCursor(new Vector2(-20, 20));
			image_usingItem.ClampRectToScreen();
		}
	}
}
