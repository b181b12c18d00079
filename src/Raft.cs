/*
 * Ferries the player between two docks, pos0 and pos1. Start restores the saved side, places the
 * raft there and hooks its interaction. Activate queues commands that walk the player onto the
 * raft, and the last command calls ActivateForReal. That method flips the destination, locks input
 * and parents the player to the raft. Update steers the raft to the destination, and on arrival
 * End saves the side, unparents the player and walks them to the nearest path node. raftPosition
 * means the current dock while idle and the destination while active.
 */
using System;
using UnityEngine;

public class Raft : MonoBehaviour
{
	private void Start()
	{
		if (this.pos0 == null)
		{
			this.pos0 = base.transform.Find("pos0");
		}
		if (this.pos1 == null)
		{
			this.pos1 = base.transform.Find("pos1");
		}
		// The save key is "Raft" plus pos0's world position as text, so moving pos0 in the scene
		// makes the saved side unreachable.
		this.raftPosition = Variables.instance.GetVarIntValue("Raft" + this.pos0.position.ToString());
		// 0 places the raft at pos0; any other value places it at pos1.
		if (this.raftPosition == 0)
		{
			this.raft.transform.position = this.pos0.position;
		}
		else
		{
			this.raft.transform.position = this.pos1.position;
		}
		Interactable component = this.raft.GetComponent<Interactable>();
		component.objectName = "Raft";
		component.OnInteract += this.Activate;
	}

	public void Activate(Interactable i)
	{
		Vector3 a = this.pos0.position;
		if (this.raftPosition == 1)
		{
			a = this.pos1.position;
		}
		// The player must be within 5 units of the dock the raft currently sits at.
		if (Utils.DistanceToPlayer(a) < 5f)
		{
			// The boarding spot is captured when the commands are queued, not when they run.
			Vector3 position = this.playerPositionOnRaft.position;
			// Damage immunity is set first, overriding the queue, and lasts through boarding and
			// the ride.
			Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod
			{
				overrideQueue = true,
				canBeCancelled = false,
				method2IdkWhyTheOtherOneDoesntWorkSomeoneTeachMePlsTy = delegate(object[] x)
				{
					Player.instance.immuneToDamage = true;
				}
			});
			Player.instance.commands.AddCommand(new PlayerCommands.Command_LookAtPosition
			{
				canBeCancelled = false,
				pos = position,
				timer = 0.25f
			});
			Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove
			{
				canBeCancelled = false,
				pos = position,
				speed = 7f,
				animationId = 545,
				delayTimer = 0.4f
			});
			Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation
			{
				canBeCancelled = false,
				animationId = Player.instance.animations.GetIdleAnimation(),
				timer = 0.15f
			});
			Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod
			{
				canBeCancelled = false,
				method = new Action(this.ActivateForReal)
			});
		}
	}

	private void ActivateForReal()
	{
		Player.instance.inputs.ToggleInput(false);
		// Wraps between the two docks: 0 becomes 1, and 1 becomes 2, which resets to 0.
		this.raftPosition++;
		if (this.raftPosition > 1)
		{
			this.raftPosition = 0;
		}
		this.active = true;
		Player.instance.ShowTemporaryHandItem("RaftStick", 999f);
		Player.instance.transform.SetParent(this.raft.transform);
		Player.instance.transform.localRotation = Quaternion.Euler(0f, 335f, 0f);
		Player.instance.commands.ForceClearCommands();
		// The 60-second animation covers the ride; End clears it with ForceClearCommands.
		Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation
		{
			canBeCancelled = false,
			animationId = 581,
			timer = 60f
		});
	}

	private void End()
	{
		Player.instance.ShowTemporaryHandItem("RaftStick", 1f);
		Player.instance.inputs.ToggleInput(true);
		// The side is saved only on arrival, so leaving mid-ride keeps the old saved side.
		Variables.instance.SetVarInt("Raft" + this.pos0.position.ToString(), this.raftPosition);
		Player.instance.transform.SetParent(GameHandler.instance.transform.parent);
		this.active = false;
		Vector3? vector = FenreTo.RayCasterGrid.instance.FindNearestNode(this.raft.transform.position);
		Player.instance.commands.ForceClearCommands();
		// Walk-off commands, including restoring damage, are queued only when a path node is
		// found.
		if (vector != null)
		{
			Vector3 position = vector.Value;
			Player.instance.commands.AddCommand(new PlayerCommands.Command_LookAtPosition
			{
				canBeCancelled = false,
				overrideQueue = true,
				pos = position,
				timer = 0.25f
			});
			Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove
			{
				canBeCancelled = false,
				pos = position,
				speed = 7f,
				animationId = 545,
				delayTimer = 0.4f
			});
			Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation
			{
				canBeCancelled = false,
				animationId = Player.instance.animations.GetIdleAnimation(),
				timer = 0.15f
			});
			Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod
			{
				canBeCancelled = false,
				method2IdkWhyTheOtherOneDoesntWorkSomeoneTeachMePlsTy = delegate(object[] x)
				{
					Player.instance.immuneToDamage = false;
				}
			});
		}
	}

	private void Update()
	{
		if (this.active)
		{
			Vector3 a = this.pos0.position;
			if (this.raftPosition == 1)
			{
				a = this.pos1.position;
			}
			// Arrival is within 1 unit of the destination dock.
			if (Vector3.Distance(this.raft.transform.position, a) < 1f)
			{
				this.End();
				return;
			}
			Quaternion a2 = this.raft.transform.rotation;
			this.raft.transform.LookAt(a);
			Quaternion b = Quaternion.Euler(0f, this.raft.transform.localEulerAngles.y, 0f);
			// Slerps yaw only, by rotationSpeed times deltaTime of the remaining angle each frame,
			// then clears any pitch or roll.
			this.raft.transform.rotation = Quaternion.Slerp(a2, b, this.rotationSpeed * Time.deltaTime);
			this.raft.transform.rotation = Quaternion.Euler(0f, this.raft.transform.localEulerAngles.y, 0f);
			// The raft moves at movementSpeed units per second while it is still turning.
			this.raft.transform.position = Vector3.MoveTowards(this.raft.transform.position, a, this.movementSpeed * Time.deltaTime);
		}
	}

	public GameObject raft;

	public Transform pos0;

	public Transform pos1;

	public Transform playerPositionOnRaft;

	public int raftPosition;

	public bool active;

	public float rotationSpeed = 1f;

	public float movementSpeed = 1f;

	private int oldWeaponItemId;
}
