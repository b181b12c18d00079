/*
 * Shows a 500-wide progress bar for a spell timer. Activate builds the bar images. While active,
 * Update widens the cyan bar from the timer and calls Deactivate once NPC _100 is missing or more
 * than 50 units from the player.
 */
using LUI;
using UnityEngine;

public class UI_GabriusSpell : MonoBehaviour
{
	public static UI_GabriusSpell instance;

	private LUIRect container;

	public bool active;

	private LUI_Image progressBar;

	public LUI_Image bg;

	private void Awake()
	{
		UI_GabriusSpell.instance = this;
	}

	private void Start()
	{
		LUI_Core.instance.Setup();
	}

	public void Deactivate()
	{
		if (this.container != null)
		{
			this.container.Destroy();
		}
		this.active = false;
		// Clearing the reference stops Update from resizing an image whose container was just
		// destroyed.
		this.progressBar = null;
	}

	public void Activate()
	{
		this.active = true;
		// Any previous container is destroyed first, so repeated Activate calls replace the bar
		// instead of stacking copies.
		if (this.container != null)
		{
			this.container.Destroy();
		}
		this.container = LUI_Core.instance.AddEmptyContainer("GabriusSpell");
		Vector2 pos = new Vector2(0f, -150f);
		this.bg = LUI_Core.instance.AddImage("Common/Black", Position.topMiddle, Position.topMiddle, pos, new Vector2(500f, 25f), this.container);
		// Starts at zero width, shifted left by half the 500-wide background, so it grows from the
		// background's left edge.
		this.progressBar = LUI_Core.instance.AddImage("Common/Cyan", Position.topLeft, Position.topMiddle, pos - new Vector2(250f, 0f), new Vector2(0f, 25f), this.container);
		LUI_Core.instance.AddImage("Common/HealthBarBackground", Position.topMiddle, Position.topMiddle, pos, new Vector2(500f, 25f), this.container);
	}

	private void Update()
	{
		if (this.active)
		{
			if (this.progressBar != null)
			{
				// The timer is mapped onto 0–40, so a timer of 20 gives 0.5 and a target width of
				// 250. Values past 40 stay at full width.
				this.progressBar.LerpSize(new Vector2(500f * Mathf.Clamp(RuinsOfEtherlightBallFightThing.instance.gabriusSpellTimer / 40f, 0f, 1f), 25f), 5f);
			}
			if (NPCHandler.instance.GetNpcByTypeId(DataLists.Npcs._100) == null || Vector3.Distance(Player.instance.transform.position, NPCHandler.instance.GetNpcByTypeId(DataLists.Npcs._100).transform.position) > 50f)
			{
				this.Deactivate();
			}
		}
	}
}
