/*
 * A festival high-striker minigame. Interacting makes the player wield a potato, then opens a
 * window where a marker bounces up and down at a speed set by the "FestivalHighStriker" variable
 * or by swordsmanship level. Pressing Strike freezes the bounce value as force and closes the
 * window. It queues the walk, swing and marker launch, and above a force of 0.8 a reward step.
 * Update moves the UI marker while the window is open and animates the physical marker up to force
 * times maxHeight and back down.
 */
using System.Collections.Generic;
using LUI;
using UnityEngine;

public class Interactable_HighStriker : Interactable
{
	/// <summary>
	/// Set by the queued launch step and cleared by Update when the marker lands back at height 0.
	/// </summary>
	public bool animationActive;
	public float maxHeight = 2.5f;
	public float speed = 6f;
	public bool goingUp = true;
	public Transform marker;
	public float force;
	public float currentHeight;
	public float currentSpeed;
	public Transform moveToPosition;
	LUIRect container;
	/// <summary>
	/// Bounces between 0 and 1 in Update while the window is open; Hit copies it into force.
	/// </summary>
	public float currentForce = 0.9f;
	public bool uiActive;
	public LUI_Image point;
	public float uiSpeed;
	public override void Start()
	{
		base.Start();
		OnInteract += Interactable_HighStriker_OnInteract;
		marker = transform.Find("Marker_LOD0");
		moveToPosition = transform.Find("MoveTo");
	}

	private void Interactable_HighStriker_OnInteract(Interactable i)
	{
		if(uiActive)
		{
			return;
		}
		// Any weapon other than the potato is unequipped together with the shield. If both slots
		// are then empty, the potato is equipped, with the extra true argument when it isn't in
		// the inventory. Otherwise the window isn't opened.
		if(Player.instance.equipment.GetSlot(ItemHandler.ItemType.weapon).itemId != DataLists.Items.potato)
		{
			Player.instance.equipment.UnequipSlot(ItemHandler.ItemType.weapon);
			Player.instance.equipment.UnequipSlot(ItemHandler.ItemType.shield);
			if(Player.instance.equipment.GetSlot(ItemHandler.ItemType.weapon).itemId == 0 && Player.instance.equipment.GetSlot(ItemHandler.ItemType.shield).itemId == 0)
			{
				if(UI_Inventory.instance.HasItem(DataLists.Items.potato))
				{
					Player.instance.equipment.EquipItem(DataLists.Items.potato);
				}
				else
				{
					Player.instance.equipment.EquipItem(DataLists.Items.potato, true);
				}
			}
			else
			{
				UI_NPCChatBubbles.instance.AddChatBubble("You need both hands free to do that.", transform);
				return;
			}
		}
		ActivateUI();
	}

	private void ActivateUI()
	{
		// Values 0, 2 and 3 give fixed speeds; any other value, 1 included, uses the skill
		// formula. Level 0 gives 4, and level 50 gives 4 - 1.5 = 2.5.
		int variable = Variables.instance.GetVarIntValue("FestivalHighStriker");
		if(variable == 0)
		{
			uiSpeed = 1f;
		}
		else if(variable == 2)
		{
			uiSpeed = 1.5f;
		}
		else if(variable == 3)
		{
			uiSpeed = 2.5f;
		}
		else
		{
			uiSpeed = 4f - 1.5f*(Player.instance.levels.GetSkill(SkillsHandler.SkillType.swordsmanship).GetLevel()/50f);
		}
		uiActive = true;
		container = LUI_Core.instance.AddImage("DefaultUI/DefaultWindowBackground", Position.center, Position.center, Vector2.zero, new Vector2(150,500));
		var image = LUI_Core.instance.AddImage("Festival/HighStriker", Position.topLeft, Position.topLeft, new Vector2(-141,55), new Vector2(500, 500), container);
        point = LUI_Core.instance.AddImage("Festival/HighStrikerIdkWhatToCallIt", Position.bottomMiddle, Position.bottomMiddle, new Vector2(0, 0), new Vector2(50, 50), image);
        LUI_Core.instance.AddButton("Strike!", Position.bottomMiddle, Position.bottomMiddle, new Vector2(0, 10), new Vector2(130, 30), Hit, null, container);
	}
		private void DeactivateUI()
	{
		uiActive = false;
		if(container != null)
		{
			container.Destroy();
		}
	}

	void Hit(object[] vars)
	{
		// The force is taken at the moment of the click, so the later queued steps use this value
		// even though the window closes right away.
		force = currentForce;
		Player.instance.commands.AddCommand(new PlayerCommands.Command_Move
		{
			canBeCancelled = false,
			inputPosition = moveToPosition.position,
			overrideQueue = true
		});
		Player.instance.commands.AddCommand(new PlayerCommands.Command_LookAtPosition
		{
			canBeCancelled = false,
			pos = transform.position
		});
		Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation
		{
			canBeCancelled = false,
			animationId = DataLists.Animations.dartThrow,
			timer = 3f
		});
		// This step starts the marker animation in Update; force has already been set above.
		Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod
		{
			canBeCancelled = false,
			method2IdkWhyTheOtherOneDoesntWorkSomeoneTeachMePlsTy = delegate (object[] x)
			{
				AudioHandler.instance.Play2DSound(DataLists.SoundEffect.spong);
				animationActive = true;
				goingUp = true;
			},
			timer = 1f
		});
		// Example: force 0.9 gives t = 0.1 / 0.17 ≈ 0.59, so 6 points are announced and
		// RoundToInt(1 + 0.1 × 10) = 2 crown points are added. Lerp clamps t, so a force of 0.97
		// or more announces 10.
		if(force > 0.8f)
		{
			Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod
			{
				canBeCancelled = false,
				method2IdkWhyTheOtherOneDoesntWorkSomeoneTeachMePlsTy = delegate (object[] x)
				{
					var prize = Mathf.FloorToInt(Mathf.Lerp(1f, 10f, (force-0.8f)/0.17f));
					UI_Chatbox.instance.AddChatMessage(string.Format("Hit! {0} points!", prize), UI_Chatbox.MessageType.gameplay);
					UI_Inventory.instance.AddItem(DataLists.Items.crownPoints, Mathf.RoundToInt(1f + (force-0.8f) * 10f), true, true);
					AudioHandler.instance.Play2DSound(DataLists.SoundEffect.ding);
					Variables.instance.IncreaseVarInt("FestivalHighStriker");
					List<string> list = new List<string>();
					list.Add("Woo-hoo! YEAH! HAMMER TIME!");
                    list.Add("Bam! Bang! Woohoo! Go, go, go!");
                    list.Add("Yeeeeaaaah! That's what I'm talkin' about!");
                    list.Add("Unbelievable! Woohoo! More! More!");
                    list.Add("Hammer smash! Woohoo! We love it!");
                    list.Add("Oh my goodness! Yes! Yes! YES!");
                    list.Add("He's on fire! Woo! Woo! Woo!");
                    list.Add("Hamma-jamma! Woohoo! Epic!");
                    list.Add("WOW! Can you believe it?! Woohoo!");
                    list.Add("Off the charts! YEAH BABY!");
                    list.Add("Woo-hoo! YEAH! Go hammer, go!");
                    list.Add("Oh my gosh, it's insane! Woooo!");
                    list.Add("YESSS! Hammer it, baby, woo!");
                    list.Add("Unbelievable! WHOOOO!");
                    list.Add("Oh my days! HAMMER TIME! WOO-HOO!");
                    list.Add("Get ready for it! YEAH! WOO!");
                    list.Add("WOOO-WOOO! HAMMER MANIA!");
                    list.Add("WOOO! That hammer's on fire!");
                    list.Add("YEAH BABY! HAMMER IT! WOO!");
                    list.Add("WOOO! I can't even! HAMMER MAGIC!");
					NPCHandler.instance.GetNpcByTypeId(DataLists.NPCs.drPowerfistsAssistant).animations.PlayAnimation(DataLists.Animations.powerFistRoll);
					NPCHandler.instance.GetNpcByTypeId(DataLists.NPCs.drPowerfistsAssistant).animations.ResetAnimationToIdle(1.5f, DataLists.Animations.powerFistRoll);
					UI_NPCChatBubbles.instance.AddChatBubble(list.PickRandomItemFromList(), NPCHandler.instance.GetNpcByTypeId(DataLists.NPCs.drPowerfistsAssistant).transform);
				},
				timer = 1f
			});
		}
		// Closes the window immediately; the queued commands still run afterwards.
		DeactivateUI();
	}

	/// <summary>
	/// Destroys the window if the object goes away while it is open.
	/// </summary>
	private void OnDestroy()
	{
		if(uiActive)
		{
			DeactivateUI();
		}
	}

	public override void Update()
	{
		base.Update();
		if(uiActive)
		{
			// Walking more than 3 units away closes the window without a strike.
			if(Utils.DistanceToPlayer(transform.position) > 3)
			{
				DeactivateUI();
			}
			// PingPong with uiSpeed 2 covers 0 to 1 and back every second; the UI point is drawn 0
			// to 300 pixels up.
			currentForce = Mathf.PingPong(Time.time * uiSpeed, 1f);
			point.SetPosition(-65, currentForce*300f);
		}
		if(animationActive)
		{
			
			if (goingUp)
			{
				// Rising covers a fixed share of the remaining gap each frame, easing in toward
				// force × maxHeight. It stops 0.05 short, for example at 2.2 for force 0.9 with
				// maxHeight 2.5, because the approach never quite arrives.
				currentHeight += (force*maxHeight-currentHeight) * speed * Time.deltaTime;
				if (currentHeight >= force*maxHeight - 0.05f)
				{
					currentHeight = force*maxHeight - 0.05f;
					goingUp = false;
					currentSpeed = 0f;
				}
			}
			else
			{
				// Falling speeds up by 3 units per second each second until the height reaches 0,
				// which ends the animation.
				currentSpeed += Time.deltaTime * 3f;
				currentHeight -= currentSpeed*Time.deltaTime;
				if (currentHeight <= 0f)
				{
					currentHeight = 0f;
					animationActive = false;
				}
			}

			marker.transform.localPosition = new Vector3(0f, currentHeight, 0f);
		}
	}
}
