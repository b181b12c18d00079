/*
 * Shows a teleport menu when the portal is used. Start fills a fixed list of five destinations,
 * two of them gated by check strings; the OnInteract handler calls Activate unless uiActive is
 * set. Activate rebuilds the whole window each time, listing only destinations whose checks pass,
 * and each button asks for confirmation before StartTravel casts the teleport and hides the
 * window.
 */
using System;
using System.Collections.Generic;
using LUI;
using UnityEngine;

public class Interactable_WorldTeleporterPortal : Interactable
{
	public override void Start()
	{
		base.Start();
		this.OnInteract += this.Interactable_HighStriker_OnInteract;
		this.locations.Add(new Interactable_WorldTeleporterPortal.Location
		{
			position = new Vector3(367.223f, 41.148f, 675.206f),
			name = "The Green Coppice"
		});
		// Gated by a check string that Activate passes to CheckCBChecks; the ungated entries leave
		// checks null.
		this.locations.Add(new Interactable_WorldTeleporterPortal.Location
		{
			position = new Vector3(1102.08f, 55.19725f, 680.23f),
			name = "The Mistywood",
			checks = "Quest=61-1-999"
		});
		this.locations.Add(new Interactable_WorldTeleporterPortal.Location
		{
			position = new Vector3(197.898f, 43.39022f, 905.4975f),
			name = "Prowler's Thicket"
		});
		this.locations.Add(new Interactable_WorldTeleporterPortal.Location
		{
			position = new Vector3(611.97f, 39.36292f, 162.47f),
			name = "Mount Silderstone"
		});
		this.locations.Add(new Interactable_WorldTeleporterPortal.Location
		{
			position = new Vector3(961.504f, 28.55328f, 1168.694f),
			name = "Silvermirror Throne",
			checks = "Quest=16-999-999"
		});
	}

	private void Interactable_HighStriker_OnInteract(Interactable i)
	{
		if (this.uiActive)
		{
			return;
		}
		this.Activate();
	}

	/// <summary>
	/// Only hides the container; it stays allocated until the next Activate or DeactivateUI
	/// destroys it, and uiActive is left unchanged.
	/// </summary>
	public void Deactivate(object[] vars)
	{
		this.container.SetActive(false);
	}

	public void Activate()
	{
		LUI_Core.instance.Setup();
		if (this.container != null)
		{
			// Any window from a previous opening is destroyed first, so repeated use does not
			// stack windows.
			this.container.Destroy();
		}
		this.container = LUI_Core.instance.AddEmptyContainer("UI/WorldPortal");
		int width = 350;
		this.bg = LUI_Core.instance.AddImage("DefaultUI/DefaultWindowBackground", Position.center, Position.center, Vector2.zero, new Vector2((float)width, 500f), this.container.GetParentTransform(), true);
		LUI_Image header = LUI_Core.instance.AddImage(111, Position.topLeft, Position.topLeft, new Vector2(0f, 0f), new Vector2((float)width, 40f), this.bg.GetParentTransform());
		header.SetImageColor(Color.cyan);
		LUI_Core.AddText(20, TextAnchor.MiddleCenter, Position.topMiddle, Position.topMiddle, Vector2.zero, new Vector2(300f, 45f), header.GetParentTransform(), "Available locations");
		LUI_Core.instance.AddButton("Common/button_close", "", 0, Position.topRight, Position.topRight, new Vector2(-5f, -5f), new Vector2(35f, 35f), new Action<object[]>(this.Deactivate), null, this.bg.GetParentTransform());
		this.scrollview = LUI_Core.instance.AddScrollView(null, Position.topLeft, Position.topLeft, new Vector2(5f, -50f), new Vector2((float)(width - 5), 450f), new Vector2((float)width, 900f), this.bg.GetParentTransform());
		// Row 0 holds the heading; each shown destination takes the next row, 40 units lower, at y
		// = -5 - row * 40, so row 2 sits at -85.
		int row = 0;
		LUI_Core.AddText(14, TextAnchor.MiddleCenter, Position.topLeft, Position.topLeft, new Vector2(5f, (float)(-5 - row * 40)), new Vector2((float)(width - 40), 35f), this.scrollview.GetContentTransform(), "Available locations");
		row++;
		foreach (Interactable_WorldTeleporterPortal.Location loc in this.locations)
		{
			if (loc != null && CBActions.instance.CheckCBChecks(loc.checks, this))
			{
				// The foreach variable is fresh per iteration in C# 5 and later, so each button's
				// lambda keeps its own loc.
				LUI_Core.instance.AddButton(loc.name ?? "", Position.topLeft, Position.topLeft, new Vector2(5f, (float)(-5 - row * 40)), new Vector2((float)(width - 40), 35f), delegate(object[] x)
				{
					UI_Notifications.instance.ShowTwoButtonsConfirmation("Travel to " + loc.name + "?", "Yes", "No", delegate(object[] y)
					{
						this.StartTravel(new object[]
						{
							loc
						});
					});
				}, new object[]
				{
					loc.position
				}, this.scrollview.GetContentTransform());
				row++;
			}
		}
		// Height covers the rows used plus one spare row; with three destinations shown row ends
		// at 4, giving 200.
		this.scrollview.SetContentHeight(row * 40 + 40);
	}

	private void StartTravel(object[] vars)
	{
		// vars[0] must be a Location, as the confirmation callback in Activate passes.
		Interactable_WorldTeleporterPortal.Location location = (Interactable_WorldTeleporterPortal.Location)vars[0];
		Player.instance.attacks.TeleportSpell(location.position, true);
		this.Deactivate(null);
	}

	/// <summary>
	/// Unlike Deactivate, clears uiActive and destroys the container.
	/// </summary>
	public void DeactivateUI(object[] vars)
	{
		this.uiActive = false;
		if (this.container != null)
		{
			this.container.Destroy();
		}
	}

	private LUIRect container;

	private Vector2 scrollPos = Vector2.zero;

	public bool uiActive;

	private LUI_Image bg;

	private LUI_ScrollView scrollview;

	public List<Interactable_WorldTeleporterPortal.Location> locations = new List<Interactable_WorldTeleporterPortal.Location>();

	public Transform interactable;

	public class Location
	{
		internal Vector3 position;

		internal string name;

		internal string checks;
	}
}
