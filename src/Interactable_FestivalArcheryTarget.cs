/*
 * Runs a festival archery minigame. Clicking makes sure the player wields item _1126, then opens a
 * window where a crosshair drifts inside a box of boxSize. Update moves the crosshair each frame
 * while the window is open and closes it when the player is more than 3 units from the MoveTo
 * point. Shoot scores the crosshair's closeness to the centre, queues the walk, aim, shot and
 * result messages as player commands, raises FestivalArchery on a hit and closes the window. The
 * FestivalArchery value picks the crosshair speed and bounce style when the next window opens.
 */
using System;
using LUI;
using UnityEngine;

public class Interactable_FestivalArcheryTarget : Interactable
{
	public override void Start()
	{
		base.Start();
		this.OnInteract = (Interactable.Deleg)Delegate.Combine(this.OnInteract, new Interactable.Deleg(this.Interactable_HighStriker_OnInteract));
		// Both children are looked up by name and used directly in Hit and Update, so they must
		// exist under this object.
		this.moveToPosition = base.transform.Find("MoveTo");
		this.targetTransform = base.transform.Find("TargetTransform");
		// The crosshair starts at the box centre, (150,150) with the default 300x300 box, heading
		// in a random direction at the current speed.
		this.position = this.boxSize / 2f;
		this.velocity = this.RandomDirection() * this.speed;
	}

	/// <summary>
	/// Returns 1 at the centre, falling to 0 at a corner, rounded to two decimals: the distance to
	/// the centre is divided by the half-diagonal. With a 300x300 box the half-diagonal is about
	/// 212.13, so a point 30 units off centre gives 1 - 0.1414 = 0.8586, which rounds to 0.86.
	/// </summary>
	public float GetClosenessToCenter()
	{
		Vector2 vector = this.boxSize / 2f;
		float num = Vector2.Distance(this.position, vector);
		float num2 = Mathf.Sqrt(Mathf.Pow(this.boxSize.x / 2f, 2f) + Mathf.Pow(this.boxSize.y / 2f, 2f));
		return (float)Mathf.RoundToInt((1f - num / num2) * 100f) / 100f;
	}

	/// <summary>
	/// On touching a wall the crosshair takes a fresh random heading at full speed and is clamped
	/// back inside. The new heading may still point outward; the next frame then clamps it and
	/// picks again.
	/// </summary>
	private void MovePointRandom()
	{
		this.position += this.velocity * Time.deltaTime;
		if (this.position.x <= 0f || this.position.x >= this.boxSize.x)
		{
			this.velocity = this.RandomDirection() * this.speed;
			this.position.x = Mathf.Clamp(this.position.x, 0f, this.boxSize.x);
		}
		if (this.position.y <= 0f || this.position.y >= this.boxSize.y)
		{
			this.velocity = this.RandomDirection() * this.speed;
			this.position.y = Mathf.Clamp(this.position.y, 0f, this.boxSize.y);
		}
	}

	/// <summary>
	/// Bounces like a mirror. The velocity component across the hit wall is flipped, nudged by a
	/// random vector one tenth of speed long, then renormalised to length speed. For example, with
	/// speed 500, (500,0) at the right wall becomes (-500,0) plus up to 50 in some direction,
	/// rescaled back to 500.
	/// </summary>
	private void MovePointStraight()
	{
		this.position += this.velocity * Time.deltaTime;
		if (this.position.x <= 0f || this.position.x >= this.boxSize.x)
		{
			this.velocity.x = -this.velocity.x;
			this.velocity += this.RandomDirection() * 0.1f * this.speed;
			this.velocity = this.velocity.normalized * this.speed;
			this.position.x = Mathf.Clamp(this.position.x, 0f, this.boxSize.x);
		}
		if (this.position.y <= 0f || this.position.y >= this.boxSize.y)
		{
			this.velocity.y = -this.velocity.y;
			this.velocity += this.RandomDirection() * 0.1f * this.speed;
			this.velocity = this.velocity.normalized * this.speed;
			this.position.y = Mathf.Clamp(this.position.y, 0f, this.boxSize.y);
		}
	}

	private Vector2 RandomDirection()
	{
		// Picks a whole degree from 0 to 359, since the int Range excludes 360, and converts it to
		// radians.
		float f = (float)UnityEngine.Random.Range(0, 360) * 0.017453292f;
		return new Vector2(Mathf.Cos(f), Mathf.Sin(f)).normalized;
	}

	private void Interactable_HighStriker_OnInteract(Interactable i)
	{
		// Ignores clicks while a round is open, so a second window isn't stacked on the first.
		if (this.uiActive)
		{
			return;
		}
		// If the player doesn't already wield item _1126, both hand slots are cleared. The round
		// only starts if both slots read 0 afterwards; the item is then equipped from the
		// inventory, or with the true flag when it isn't carried.
		if (Player.instance.equipment.GetSlot(ItemHandler.ItemType.weapon).itemId != DataLists.Items._1126)
		{
			Player.instance.equipment.UnequipSlot(ItemHandler.ItemType.weapon);
			Player.instance.equipment.UnequipSlot(ItemHandler.ItemType.shield);
			if (Player.instance.equipment.GetSlot(ItemHandler.ItemType.weapon).itemId == 0 && Player.instance.equipment.GetSlot(ItemHandler.ItemType.shield).itemId == 0)
			{
				if (UI_Inventory.instance.HasItem(DataLists.Items._1126, 1))
				{
					Player.instance.equipment.EquipItem(DataLists.Items._1126);
				}
				else
				{
					Player.instance.equipment.EquipItem(DataLists.Items._1126, true);
				}
			}
			else
			{
				UI_NPCChatBubbles.instance.AddChatBubble("You need both hands free to do that.", base.transform, false);
				return;
			}
		}
		this.ActivateUI();
	}

	private void ActivateUI()
	{
		this.uiActive = true;
		// The 300x300 target image matches the default boxSize, which keeps the crosshair position
		// set in Update within the image.
		this.container = LUI_Core.instance.AddImage("DefaultUI/DefaultWindowBackground", LUI.Position.center, LUI.Position.center, Vector2.zero, new Vector2(300f, 400f), null);
		this.bg = LUI_Core.instance.AddImage("Festival/ArcheryTarget", LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(0f, 0f), new Vector2(300f, 300f), this.container);
		this.point = LUI_Core.instance.AddImage("Festival/Crosshair", LUI.Position.center, LUI.Position.bottomLeft, new Vector2(0f, 0f), new Vector2(128f, 128f), this.bg);
		LUI_Core.instance.AddButton("Shoot", LUI.Position.bottomMiddle, LUI.Position.bottomMiddle, new Vector2(0f, 10f), new Vector2(200f, 30f), new Action<object[]>(this.Hit), null, this.container);
		// The FestivalArchery value sets the difficulty. 0 gives 300 and 1 gives 500, both with
		// random bounces; 2 gives 800 minus 8 per archery level. 3 gives 1200 minus 10 per level
		// and anything else 1400 minus 20 per level, both with straight bounces. For example, 3 at
		// level 40 gives 800.
		int varIntValue = Variables.instance.GetVarIntValue("FestivalArchery");
		this.randomMovement = true;
		if (varIntValue == 0)
		{
			this.speed = 300f;
		}
		else if (varIntValue == 1)
		{
			this.speed = 500f;
		}
		else if (varIntValue == 2)
		{
			this.speed = (float)(800 - Player.instance.levels.GetSkill(SkillsHandler.SkillType.archery).GetLevel() * 8);
		}
		else if (varIntValue == 3)
		{
			this.speed = (float)(1200 - Player.instance.levels.GetSkill(SkillsHandler.SkillType.archery).GetLevel() * 10);
			this.randomMovement = false;
		}
		else
		{
			this.randomMovement = false;
			this.speed = (float)(1400 - Player.instance.levels.GetSkill(SkillsHandler.SkillType.archery).GetLevel() * 20);
		}
		// The velocity is re-rolled because Start set it with the speed in place before this
		// round's value was chosen.
		this.velocity = this.RandomDirection() * this.speed;
	}

	private void DeactivateUI()
	{
		this.uiActive = false;
		if (this.container != null)
		{
			this.container.Destroy();
		}
	}

	private void OnDestroy()
	{
		if (this.uiActive)
		{
			this.DeactivateUI();
		}
	}

	/// <summary>
	/// The arrow's landing point is offset sideways by (1 - force) * 2 to a random side. For
	/// example, force 0.9 lands it 0.2 left or right.
	/// </summary>
	private void Hit(object[] vars)
	{
		this.force = this.GetClosenessToCenter();
		int num = 1;
		if (Utils.Random(0, 100) > 50)
		{
			num = -1;
		}
		float num2 = (1f - this.force) * (float)num * 2f;
		this.targetTransform.localPosition = new Vector3(num2, 0.45f, 0.18f);
		// Below 0.8 the landing point keeps its sideways offset but moves to local y 0, z -10.
		if (this.force < 0.8f)
		{
			this.targetTransform.transform.localPosition = new Vector3(this.targetTransform.localPosition.x, 0f, -10f);
		}
		bool cinematic = false;
		// The first shot scoring under 0.75 plays cinematic 169 once, guarded by the C169 flag,
		// and the arrow then flies at NPC 1232 instead of the target.
		if (this.force < 0.75f && Variables.instance.GetVarIntValue("C169") == 0)
		{
			Variables.instance.SetVarInt("C169", 1);
			CinematicMaster3000.instance.StartCinematic(169);
			cinematic = true;
		}
		// The queue walks the player to MoveTo, faces the target, plays animation 53, fires after
		// 1 s, then prints the score. None of these steps can be cancelled.
		Player.instance.commands.AddCommand(new PlayerCommands.Command_Move
		{
			canBeCancelled = false,
			inputPosition = this.moveToPosition.position,
			overrideQueue = true
		});
		Player.instance.commands.AddCommand(new PlayerCommands.Command_LookAtPosition
		{
			canBeCancelled = false,
			pos = base.transform.position
		});
		Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation
		{
			canBeCancelled = false,
			animationId = 53,
			timer = 0.7f
		});
		Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod
		{
			canBeCancelled = false,
			method2IdkWhyTheOtherOneDoesntWorkSomeoneTeachMePlsTy = delegate(object[] x)
			{
				AudioHandler.instance.Play2DSound(970);
				// cinematic is a captured local, so this callback sees the value Hit decided, not
				// a later round's.
				if (cinematic)
				{
					ProjectileHandler.Projectile projectile = ProjectileHandler.instance.CreateSimpleProjectile(45, Player.instance.GetMainHandPosition(), NPCHandler.instance.GetNpcByTypeId(1232).transform, 0, 0, 15);
					projectile.heightCurveMultiplier = 0.4f;
					projectile.targetUnit = NPCHandler.instance.GetNpcByTypeId(1232);
					return;
				}
				ProjectileHandler.Projectile projectile2 = ProjectileHandler.instance.CreateSimpleProjectile(45, Player.instance.GetMainHandPosition(), this.targetTransform, 0, 0, 15);
				projectile2.heightCurveMultiplier = 0.4f;
			},
			timer = 1f
		});
		Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod
		{
			canBeCancelled = false,
			method2IdkWhyTheOtherOneDoesntWorkSomeoneTeachMePlsTy = delegate(object[] x)
			{
				// Points rise linearly from 1 at force 0.8 to 10 at 0.97 and above, floored, with
				// Lerp clamping past 0.97. For example, force 0.9 gives t = 0.588 and floor(6.29)
				// = 6.
				if (this.force >= 0.8f)
				{
					int num3 = Mathf.FloorToInt(Mathf.Lerp(1f, 10f, (this.force - 0.8f) / 0.17000002f));
					if (num3 == 10)
					{
						UI_Chatbox.instance.AddChatMessage(string.Format("Bullseye! {0} points!", num3), UI_Chatbox.MessageType.gameplay);
						return;
					}
					UI_Chatbox.instance.AddChatMessage(string.Format("Hit! {0} points!", num3), UI_Chatbox.MessageType.gameplay);
					return;
				}
				else
				{
					UI_Chatbox.instance.AddChatMessage("Miss!", UI_Chatbox.MessageType.gameplay);
				}
			},
			timer = 0.1f
		});
		// A hit raises FestivalArchery at once, before the queued reward runs. The reward is 1 +
		// (force - 0.8) * 10 rounded, so force 0.86 gives 1.6, which rounds to 2 of item 1130.
		if (this.force >= 0.8f)
		{
			Variables.instance.IncreaseVarInt("FestivalArchery");
			Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod
			{
				canBeCancelled = false,
				method2IdkWhyTheOtherOneDoesntWorkSomeoneTeachMePlsTy = delegate(object[] x)
				{
					UI_Inventory.instance.AddItem(1130, Mathf.RoundToInt(1f + (this.force - 0.8f) * 10f), true, true);
					AudioHandler.instance.Play2DSound(971);
				},
				timer = 1f
			});
		}
		// Closing right away stops Update moving the crosshair while the queued commands play out.
		this.DeactivateUI();
	}

	public override void Update()
	{
		base.Update();
		if (this.uiActive)
		{
			// Leaving the 3-unit range closes the window, though the crosshair still moves once
			// more this frame.
			if (Utils.DistanceToPlayer(this.moveToPosition.position) > 3f)
			{
				this.DeactivateUI();
			}
			if (this.randomMovement)
			{
				this.MovePointRandom();
			}
			else
			{
				this.MovePointStraight();
			}
			this.point.SetPosition(this.position);
		}
		// The marker animation eases up toward force * maxHeight and stops 0.05 short. It then
		// falls with its speed growing by deltaTime each frame until the height reaches 0.
		if (this.animationActive)
		{
			if (this.goingUp)
			{
				// Each frame closes speed * deltaTime of the remaining gap. With speed 10 at 60
				// fps, that is about a sixth of the gap per frame.
				this.currentHeight += (this.force * this.maxHeight - this.currentHeight) * this.speed * Time.deltaTime;
				if (this.currentHeight >= this.force * this.maxHeight - 0.05f)
				{
					this.currentHeight = this.force * this.maxHeight - 0.05f;
					this.goingUp = false;
					this.currentSpeed = 0f;
				}
			}
			else
			{
				this.currentSpeed += Time.deltaTime;
				this.currentHeight -= this.currentSpeed * Time.deltaTime;
				if (this.currentHeight <= 0f)
				{
					this.currentHeight = 0f;
					this.animationActive = false;
				}
			}
			this.marker.transform.localPosition = new Vector3(0f, this.currentHeight, 0f);
		}
	}

	public bool animationActive;

	public Transform marker;

	public bool goingUp = true;

	public float force;

	public float maxHeight = 2.5f;

	public float currentHeight;

	public float currentSpeed;

	public Transform moveToPosition;

	public Vector2 boxSize = new Vector2(300f, 300f);

	public Vector2 position;

	public Vector2 velocity;

	public float speed = 10f;

	public float currentForce = 0.9f;

	private LUIRect container;

	public bool uiActive;

	private LUI_Image point;

	private LUI_Image bg;

	public Transform targetTransform;

	public bool randomMovement;
}
