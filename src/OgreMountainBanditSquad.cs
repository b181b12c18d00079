/*
 * Spawns a squad of NPCs from the ids in unitList around this object and runs them as a group. The
 * first live NPC leads with customBehaviour cleared, while the rest are set to custom behaviour.
 * Setup runs once from Start, then calls Tick1000 every 0.25 s. Each tick picks Idle or Combat
 * from whether the leader has an attack target: followers either hold a formation behind the
 * leader or take its target. Death callbacks raise OnSquadDead when every unit is dead, and
 * destroying the squad removes its remaining NPCs from NPCHandler.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class OgreMountainBanditSquad : MonoBehaviour
{
	public Action<OgreMountainBanditSquad> OnSquadDead;

	public List<NPC> units = new List<NPC>();

	public List<int> unitList = new List<int>();

	public bool dead;

	public State squadState;

	public bool setup;

	public bool disableTicks;

	/// <summary>
	/// The leader is the first non-null entry, so it changes when earlier units are removed or
	/// destroyed.
	/// </summary>
	public NPC GetLeaderNpc()
	{
		foreach (NPC unit in units)
		{
			if (unit != null)
			{
				return unit;
			}
		}
		return null;
	}

	private void OnNpcDeath(NPC u)
	{
		// The dead flag stops OnSquadDead from firing again on later death callbacks.
		if (!dead)
		{
			bool flag = true;
			foreach (NPC unit in units)
			{
				if (!unit.dead)
				{
					flag = false;
				}
			}
			if (flag)
			{
				dead = true;
				this.OnSquadDead?.Invoke(this);
			}
		}
		units.Remove(u.unitNpc);
	}

	private void OnDestroy()
	{
		foreach (NPC unit in units)
		{
			if (unit != null)
			{
				NPCHandler.instance.RemoveNpc(unit.uniqueId);
			}
		}
	}

	private void Start()
	{
		Setup();
	}

	public void Setup()
	{
		if (!setup)
		{
			setup = true;
			foreach (int unit in unitList)
			{
				// The integer Range excludes its maximum, so each unit lands -3 to 2 units from
				// the squad origin on x and z.
				NPC nPC = NPCHandler.instance.SpawnNpc(unit, base.transform.position + new Vector3(UnityEngine.Random.Range(-3, 3), 0f, UnityEngine.Random.Range(-3, 3)));
				nPC.OnNpcDeath = (Action<NPC>)Delegate.Combine(nPC.OnNpcDeath, new Action<NPC>(OnNpcDeath));
				units.Add(nPC);
			}
			foreach (NPC unit2 in units)
			{
				unit2.customBehaviour = true;
				unit2.disableDistanceVisibilityCheck = true;
			}
			squadState = State.Idle;
			// Every unit was just set to custom behaviour. Clearing it here leaves the leader
			// alone on its own AI.
			GetLeaderNpc().customBehaviour = false;
			InvokeRepeating("Tick1000", 1f, 0.25f);
		}
	}

	public Vector3 GetIdlePosition(int counter)
	{
		// Slots fill rows of three, 1.5 apart. Counter 4 gives row 1, column 1: 1.5 back and 1.5
		// right of the leader. Counter 2 gives 3 to the right on the leader's row.
		int num = 3;
		int num2 = counter / num;
		int num3 = counter % num;
		return GetLeaderNpc().transform.position - GetLeaderNpc().transform.forward * 1.5f * (float)num2 + GetLeaderNpc().transform.right * 1.5f * (float)num3;
	}

	private void Tick1000()
	{
		if (GetLeaderNpc() == null)
		{
			return;
		}
		if (GetLeaderNpc().attacks.attackTarget != null)
		{
			squadState = State.Combat;
		}
		else
		{
			squadState = State.Idle;
		}
		switch (squadState)
		{
		case State.Idle:
		{
			int num = 0;
			foreach (NPC unit in units)
			{
				if (unit != null)
				{
					NPCAI.instance.SetNpcWalking(unit, GetLeaderNpc().walking);
					NPCAI.instance.ChangeCycleType(unit, "idle");
					// Index 0 is the leader and is left alone. A follower walks to its slot when
					// more than 1 unit away, otherwise it turns to the leader's heading.
					if (num > 0)
					{
						unit.customBehaviour = true;
						Vector3 idlePosition = GetIdlePosition(num);
						if (Vector3.Distance(unit.transform.position, idlePosition) > 1f)
						{
							unit.pfinder.MoveTo(idlePosition, false);
						}
						else
						{
							unit.SetRotationSlerp(GetLeaderNpc().transform.eulerAngles.y);
						}
					}
					num++;
				}
			}
			break;
		}
		case State.Combat:
		{
			foreach (NPC unit2 in units)
			{
				if (!GetLeaderNpc().Equals(unit2))
				{
					unit2.customBehaviour = false;
					// Idle followers get the leader's target and switch to combat. Followers
					// already in combat are retargeted only during the listed actions, or during
					// UseAbility once attacks.attacked is set.
					if (unit2.currentAICycleType == "idle")
					{
						unit2.attacks.SetTarget(GetLeaderNpc().attacks.attackTarget);
						NPCAI.instance.ChangeCycleType(unit2, "combat");
					}
					else if (unit2.currentAICycleType == "combat" && (unit2.currentActionType == NPCAI.AIActionType.AttackTarget || unit2.currentActionType == NPCAI.AIActionType.MoveBack || unit2.currentActionType == NPCAI.AIActionType.MoveRandomIfStacked || unit2.currentActionType == NPCAI.AIActionType.RunToRandomLocationAroundTargetIfStacked || unit2.currentActionType == NPCAI.AIActionType.ReturnToStart || (unit2.currentActionType == NPCAI.AIActionType.UseAbility && unit2.attacks.attacked)))
					{
						unit2.attacks.SetTarget(GetLeaderNpc().attacks.attackTarget);
					}
				}
			}
			break;
		}
		}
	}

	private void TickUpdate()
	{
		// Runs every frame, so units that are not moving replay the idle animation between the
		// quarter-second ticks.
		if (squadState == State.Idle)
		{
			foreach (NPC unit in units)
			{
				if (!unit.pfinder.moving)
				{
					unit.animations.PlayAnimation(unit.animations.anim_idle);
				}
			}
		}
	}

	public void ChangeState(State s)
	{
		// Only the leader's AI cycle changes here. squadState is left for the next tick to derive.
		if (GetLeaderNpc() == null)
		{
			return;
		}
		if (s == State.Combat)
		{
			NPCAI.instance.ChangeCycleType(GetLeaderNpc(), "combat");
		}
		if (s == State.Idle)
		{
			NPCAI.instance.ChangeCycleType(GetLeaderNpc(), "idle");
		}
	}

	public void MoveTo(Vector3 pos)
	{
		// A target within 1 unit of the leader is ignored. The leader switches to idle before
		// moving, and followers trail it through the idle formation.
		if (!(GetLeaderNpc() == null) && !(Vector3.Distance(pos, GetLeaderNpc().transform.position) <= 1f))
		{
			NPCAI.instance.ChangeCycleType(GetLeaderNpc(), "idle");
			GetLeaderNpc().pfinder.MoveTo(pos);
		}
	}

	private void Update()
	{
		TickUpdate();
	}

	public enum State
	{
		Idle,
		Move,
		Combat
	}
}
