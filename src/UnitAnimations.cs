/*
 * Chooses animation ids for a unit and plays them on its EasyAnimator. Idle choice depends on a
 * buff and on combat state. PlayAnimation skips a request for the id already playing unless
 * forced, blocks dead units from playing anything but anim_death, and also sends the id over the
 * network for player units. Update counts down a timed return to idle and, on its first call,
 * shows an NPC's model and plays startAnim or idle.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitAnimations : MonoBehaviour
{
	public virtual void Start()
	{
	}

	/// <summary>
	/// Arms the countdown in Update, which switches to idle only if _AnimationIdToReset is still
	/// the current animation when the timer ends, so a newer animation is not cut off.
	/// </summary>
	public void ResetAnimationToIdle(float timer, int _AnimationIdToReset)
	{
		this.animationIdToReset = _AnimationIdToReset;
		this.animationResetTimer = timer;
	}

	public virtual void UpdateAnimations()
	{
	}

	public virtual int GetIdleAnimation()
	{
		if (this.humanoidAnimations)
		{
			if (this.unit == null)
			{
				Debug.LogError("NULL unit??????????? " + base.gameObject.name);
			}
			if (this.unit.buffs == null)
			{
				Debug.LogError("NULL BUFFS " + base.gameObject.name);
			}
			// The null checks above only log, so a null unit or buffs still throws here.
			if (this.unit.buffs.HasBuff(22) && this.unit.buffs.GetBuff(22).amount > 1f)
			{
				return 590;
			}
		}
		// A combat idle of 0 means none, so plain idle is used.
		if (this.anim_combatidle != 0 && this.unit.IsInCombat())
		{
			return this.anim_combatidle;
		}
		return this.anim_idle;
	}

	public virtual int GetTakeHitAnimation()
	{
		return this.anim_takeHit;
	}

	public virtual int GetWalkAnimation()
	{
		return this.anim_walk;
	}

	public virtual int GetTalkAnimation()
	{
		return JalvetraRuntimeUtils.PickRandomItemFromList<int>(this.anim_talk);
	}

	public void PlayAnimation(int id)
	{
		this.PlayAnimation(id, 1f, false);
	}

	public void PlayAnimation(int id, float spd)
	{
		this.PlayAnimation(id, spd, false);
	}

	public void PlayAnimation(int id, float spd, bool forceChange)
	{
		// A dead unit may still play anim_death.
		if (this.unit != null && !this.disableAnimations && (!this.unit.dead || id == this.anim_death))
		{
			try
			{
				// The same id is not restarted unless forceChange is set.
				if (this.easyAnimator.currentanimationId != id || forceChange)
				{
					if (this.unit.unitPlayer != null)
					{
						NetworkPlayersHandler.instance.SendPlayAnimation(id);
					}
					this.easyAnimator.PlayAnimation(id, spd);
				}
			}
			catch
			{
				Debug.LogError("anim fail " + base.gameObject.name);
			}
		}
	}

	public virtual void Update()
	{
		if (this.animationResetTimer > 0f)
		{
			// Counts in seconds: a timer of 0.5 runs out after about half a second of frames.
			this.animationResetTimer -= 1f * Time.deltaTime;
			if (this.animationResetTimer <= 0f && this.easyAnimator.currentanimationId == this.animationIdToReset)
			{
				this.PlayAnimation(this.GetIdleAnimation());
			}
		}
		// Runs once; a startAnim of 0 means play idle instead.
		if (!this.lateStart)
		{
			this.lateStart = true;
			if (this.unit.IsNpc())
			{
				this.unit.unitNpc.spawnedModel.SetActive(true);
			}
			if (this.startAnim == 0)
			{
				this.PlayAnimation(this.GetIdleAnimation());
				return;
			}
			this.PlayAnimation(this.startAnim);
		}
	}

	public Unit unit;

	public EasyAnimator easyAnimator;

	public int anim_idle;

	public int anim_combatidle;

	public int anim_run;

	public int anim_death;

	public int anim_takeHit;

	public int startAnim;

	private int animationIdToReset;

	private float animationResetTimer;

	public bool humanoidAnimations;

	public bool disableAnimations;

	public List<int> anim_attack = new List<int>();

	public List<int> anim_talk = new List<int>();

	private bool lateStart;

	public int anim_walk;

	public int anim_stun;

	public int anim_knockback;
}
