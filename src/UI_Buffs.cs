/*
 * Draws buff icons for units, each buff in its own container holding a background, a filled
 * cooldown image and the buff icon. Buffs flagged drawAtBottom, by their template or because the
 * unit is a player, sit in a centered row in container_bottomBuffs; the rest float above their
 * unit's world position. SetupUI must run first, since it creates both containers and starts a
 * once-per-second RemoveNullBuffs pass. Update repositions every icon each frame and sets the
 * cooldown fill from the live UnitBuffs.Buff.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using LUI;
using System;

public class UI_Buffs : MonoBehaviour
{
	public static UI_Buffs instance;

	[Serializable]
	public class Buff
	{
		public int                typeId;
		public int                uniqueId;
		public int                connectionId;
		public float              timer;
		public float              time;
		public Unit               target;
		public LUIRect            container;

		public LUI_Image          buffImage;
		public LUI_Image          image_cooldown;
		public LUI_Image          image_bg;

		/// <summary>
		/// Live unit buff; Update copies its endTimer and totalTime into timer and time each frame.
		/// </summary>
		internal UnitBuffs.Buff   unitBuff;
		public   bool             drawAtBottom;
	}

	public List<Buff> buffs = new List<Buff>();
	/// <summary>
	/// Number of buffs added per unit, bottom ones included; used to center floating icons and
	/// decremented by RemoveUnitBuff.
	/// </summary>
	public Dictionary<Unit, int> buffCounts = new Dictionary<Unit, int>();
	/// <summary>
	/// Rebuilt every frame to give each floating icon its position among its unit's buffs, starting
	/// at 0.
	/// </summary>
	public Dictionary<Unit, int> counters = new Dictionary<Unit, int>();

	private LUIRect            container;
    private LUIRect            container_bottomBuffs;
    int                        bottomCounter;

	// Use this for initialization
	void Awake()
	{
		instance = this;
	}

	public void SetupUI()
	{
		container = LUI_Core.instance.AddEmptyContainer("UIBuffs");
		container.SendToBack();

		container_bottomBuffs = LUI_Core.instance.AddEmptyContainer("UIBottomBuffs");

        // First run after 1 second, then every second.
        InvokeRepeating("RemoveNullBuffs", 1, 1);
	}

	public void Activate()
	{
		container.SetActive(true);
        container_bottomBuffs.SetActive(true);
    }

	public void Deactivate()
	{
		container.SetActive(false);
        container_bottomBuffs.SetActive(false);
    }

	/// <summary>
	/// Returns null when the unit is null or the buff's template is hidden; with no template the
	/// buff floats unless the unit is a player.
	/// </summary>
	public Buff AddUnitBuff(Unit u, UnitBuffs.Buff unitBuff)
	{
		Buff b = new Buff();
		if (u != null)
		{
			BuffsHandler.BuffTemplate template = BuffsHandler.instance.GetBuffTemplate(unitBuff.typeId);
			if(template != null)
			{
				b.drawAtBottom = template.drawAtBottom;
				if(template.hidden == true)
				{
					return null;
				}
			}

		    // Player units always draw at the bottom, overriding the template.
		    if(u.unitPlayer != null)
            {
                b.drawAtBottom = true;
            }

			b.typeId = unitBuff.typeId;
			b.target = u;
			b.unitBuff = unitBuff;
			b.timer = unitBuff.endTimer;
			b.time = unitBuff.endTimer;

			if (b.drawAtBottom)
			{
				b.container = LUI_Core.instance.AddContainer("Buff " + unitBuff.typeId, Position.center, Position.center, Vector2.zero, new Vector2(30, 30), container_bottomBuffs);
			}
			else
			{
				b.container = LUI_Core.instance.AddContainer("Buff " + unitBuff.typeId, Position.center, Position.center, Vector2.zero, new Vector2(30, 30), container);
			}
			b.uniqueId = unitBuff.uniqueId;

			// The UI buff is also registered in the unit's own UIBuffs list.
			u.buffs.UIBuffs.Add(b);

			b.image_bg = LUI_Core.instance.AddImage(71, Position.center, Position.center, new Vector2(0, 0), new Vector2(30, 30), b.container.GetParentTransform());
			b.image_cooldown = LUI_Core.instance.AddImage(72, Position.center, Position.center, new Vector2(0, 0), new Vector2(30, 30), b.image_bg.GetParentTransform());
			// Filled type lets fillAmount show the remaining fraction; it starts full.
			b.image_cooldown.image.type = Image.Type.Filled;
			b.image_cooldown.image.fillAmount = 1.0f;

			b.buffImage = LUI_Core.instance.AddImage("Buffs/" + unitBuff.typeId, Position.center, Position.center, Vector2.zero, new Vector2(24, 24), b.image_bg.GetParentTransform(), true);
			b.buffImage.AddMouseHover(BuffHoverEnter, new object[1] { unitBuff }, BuffHoverExit, null);

			buffs.Add(b);

			if (buffCounts.ContainsKey(u))
			{
				buffCounts[u]++;
			}
			else
			{
				buffCounts.Add(u, 1);
			}

            if (b.drawAtBottom)
            {
                b.container.SetPivot(Position.center);
                b.container.SetAnchor(Position.bottomMiddle);
                b.container.SetSize(50, 50);
                b.image_bg.SetSize(50, 50);
                b.image_cooldown.SetSize(50, 50);
                b.buffImage.SetSize(45, 45);
            }
            else
            {
                // Initial offset from the unit's buff count; with 2 unit buffs and buffCounts 2 it
                // is 70 - 35 + 15 = 50, and Update then lerps it to the per-frame slot.
                b.image_bg.SetPosition(new Vector2(u.buffs.buffs.Count * 35 - buffCounts[b.target] * 0.5f * 35 + 15, -50));
                b.container.DrawAtWorldPosition(b.target.transform.position);
            }
			return b;
		}
		return null;
	}

	private void BuffHoverEnter(object[] vars)
	{
		UnitBuffs.Buff b = (UnitBuffs.Buff)vars[0];
		UI_Cursor.instance.SetUIMouseHoverText(BuffsHandler.instance.GetBuffName(b) + "\n" + BuffsHandler.instance.GetBuffActiveDescription(b));
	}
	private void BuffHoverExit(object[] vars)
	{
		UI_SimpleMouseHover.instance.Deactivate(vars);
	}

	/// <summary>
	/// Builds a new list of the buffs to keep instead of removing from buffs during the foreach.
	/// </summary>
	public void RemoveUnitBuff(Unit u, int uniqueId)
	{
		List<Buff> newBuffs = new List<Buff>();
		foreach (Buff b in buffs)
		{
			if (b.target.Equals(u) && b.uniqueId == uniqueId)
			{
				b.container.Destroy();
				if (buffCounts.ContainsKey(u))
				{
					buffCounts[u]--;
				}
			}
			else
			{
				newBuffs.Add(b);
			}
		}
		buffs = newBuffs;
	}
	private void RemoveBuff(Buff b)
	{
		b.container.Destroy();
		buffs.Remove(b);
	}

	/// <summary>
	/// Targets are collected first because removing from buffs inside its own foreach would throw.
	/// </summary>
	private void RemoveNullBuffs()
	{
		List<Buff> removeBuffs = new List<Buff>();
		foreach (Buff b in buffs)
		{
			if (b.target == null)
			{
				removeBuffs.Add(b);
			}
		}
		foreach (Buff b in removeBuffs)
		{
			RemoveBuff(b);
		}
	}

	// Update is called once per frame
	void Update()
	{
		// Positions and cooldown fills freeze while a dialogue is active.
		if(DialogueHandler.instance.dialogueActive)
		{
			return;
		}

		counters.Clear();

        bottomCounter = 0;

        int bottomBuffCount = 0;
        foreach (Buff b5 in buffs)
        {
            if(b5.drawAtBottom)
            {
                bottomBuffCount++;
            }
        }
        int uip_rows = UI_ActionBar.instance.rows;

        foreach (Buff b2 in buffs)
        {
            if (b2.drawAtBottom)
            {
                // Centered row above the action bar; with 3 bottom buffs x is -79.5, -24.5 and
                // 30.5, and y is rows * 50 + 30.
                b2.container.LerpPosition(new Vector2(3 + bottomCounter * 55 - (bottomBuffCount * 0.5f) * 55 , uip_rows * 50 + 30));
                bottomCounter++;
            }
            else
            {
                if (b2.target != null)
                {
                    if (counters.ContainsKey(b2.target))
                    {
                        counters[b2.target]++;
                    }
                    else
                    {
                        // A unit's first floating buff gets slot 0, later ones 1, 2 and so on.
                        counters.Add(b2.target, 0);
                    }
                    b2.container.DrawAtWorldPosition(b2.target.transform.position);

                    // Example: a unit with 2 buffs puts slot 0 at -35 + 15 = -20 and slot 1 at 15.
                    b2.image_bg.LerpPosition(new Vector2(counters[b2.target] * 35 - buffCounts[b2.target] * 0.5f * 35 + 15, -50), 15f);
                }
            }

            b2.timer = b2.unitBuff.endTimer;
            b2.time = b2.unitBuff.totalTime;
            // Fill is remaining over total time, so 5 of 20 gives 0.25.
            b2.image_cooldown.image.fillAmount = b2.timer / b2.time;
        }
    }
}
