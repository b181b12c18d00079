/*
 * Plays scripted cinematics that are loaded as XML resources. StartCinematic parses a file into
 * phases of timed actions, expands compound character actions into simpler primitives, spawns
 * marker NPCs and adds the run to activeCinematics. FixedUpdate then advances each active,
 * unpaused run: it counts phase and action timers, sets each action up once its delay passes, and
 * runs per-tick behaviour until the phase time runs out. The next phase whose checks pass is
 * chosen, and its pause checks may pause playback; CheckPauseChecks polls every half second to
 * resume or time out. Deactivate restores camera, UI and player state for non-background runs and
 * removes spawned NPCs.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml;
using LUI;
using static CBActions;

/// <summary>
/// Only one instance is expected; the static field is set in Awake, and most callers reach the
/// player, camera, UI and NPC systems through their own static instances.
/// </summary>
public class CinematicMaster3000 : MonoBehaviour 
{
	/// <summary>
	/// Set in Awake without a null check, so the most recent instance to wake replaces any earlier
	/// one.
	/// </summary>
	public static CinematicMaster3000 instance;

	/// <summary>
	/// Builds the easing curve used by LerpCamera and disables every child container. Both keys
	/// have zero tangents, so the curve is an ease-in-ease-out from (0,0) to (1,1). As a worked
	/// example, the Hermite form gives 3t²−2t³: at t = 0.25 it yields about 0.156, and at t = 0.5
	/// it yields exactly 0.5.
	/// </summary>
	void Awake()
	{
		instance = this;
		Keyframe[] keys = new Keyframe[2];
        keys[0] = new Keyframe(0.0f, 0.0f);
        keys[1] = new Keyframe(1f, 1f);
        keys[0].outTangent = 0f; //The left part does not matter here since there are no points to the left.
        keys[1].inTangent = 0f; //Set the last points incoming tangent to a straight line
        cameraLerpAnimationCurve = new AnimationCurve(keys);

		// Each direct child holds the objects of one cinematic. All of them start hidden;
		// StartCinematic enables the child whose name matches the id, and Deactivate hides it
		// again.
		foreach(Transform t in transform)
		{
			t.gameObject.SetActive(false);
		}
	}

	public void Start()
	{
		// Polls by method name, first after 1 second and then every 0.5 seconds. The 0.5 increment
		// in CheckPauseChecks assumes this repeat rate.
		InvokeRepeating("CheckPauseChecks", 1f, 0.5f);
	}

	/// <summary>
	/// For every active, paused run, re-evaluates the pause checks of its current phase. A pass
	/// resumes playback and clears the timeout. A fail adds one poll interval, so a run whose
	/// checks keep failing is deactivated after 121 polls: 121 × 0.5 = 60.5, which is more than 60.
	/// </summary>
	void CheckPauseChecks()
	{
		foreach(ActiveCinematic ac in activeCinematics)
		{
			if(ac != null && ac.active && ac.paused)
			{
				// Only the current phase's pause checks are used, so a run paused by a pause or
				// showShop action also resumes through these checks.
				if(CBActions.instance.CheckCBChecks(ac.phases[ac.currentPhaseIndex].generatedPauseChecks, this))
				{
					ac.paused = false;
					ac.pauseTimeoutTimer = 0f;
				} else
				{
					ac.pauseTimeoutTimer += 0.5f;
					if(ac.pauseTimeoutTimer > 60f)
					{
						Debug.Log("pause timeout");
						Deactivate(ac);
					}
				}
			}
		}
	}

	/// <summary>
	/// Runtime state for one playing cinematic. currentPhaseIndex points into phases, and
	/// currentPhaseTimer counts scaled seconds within that phase. active is cleared by Deactivate,
	/// and started is set on the first unpaused tick. The two timers track the pause timeout and
	/// the error-restart delay.
	/// </summary>
	[Serializable]
	public class ActiveCinematic
	{
		public List<Phase> phases = new List<Phase>();
		public bool backgroundCinematic = false;
		public int currentPhaseIndex;
		public float currentPhaseTimer;
		public List<NPC> cinematicNpcs = new List<NPC>();
		public GameObject chatBubblePrefab;
		public bool started = false;
		public bool active = false;
		public bool paused = false;
		public int currentCinematicId;
		public GameObject currentCinematicContainer;

		public float pauseTimeoutTimer = 0f;
		public float resetOnErrorTimer = 0f;
	}

	/// <summary>
	/// StartCinematic removes inactive entries before adding a new run, so finished runs stay here
	/// only until the next start.
	/// </summary>
	public List<ActiveCinematic> activeCinematics = new List<ActiveCinematic>();

	/// <summary>
	/// One step of a cinematic. time is the phase length in seconds; setting it to 0 ends the phase
	/// at the end of the current tick. generatedChecks decide whether the phase is entered at all,
	/// and generatedPauseChecks decide whether playback pauses on entry.
	/// </summary>
	[Serializable]
	public class Phase
	{
		public bool setup = false;
		public string name = "Phase";
		public float time = 0f;
		public bool noCameraSway = false;
		public List<CBCheck> generatedChecks = new List<CBCheck>();
		public List<CBCheck> generatedPauseChecks = new List<CBCheck>();
		/// <summary>
		/// Run in list order every tick. For expanded compound actions, this order is the order in
		/// which StartCinematic added the primitives.
		/// </summary>
		public List<Action> actions = new List<Action>();
	}
	/// <summary>
	/// XML Type attributes are matched to these names without regard to case by GetActionType.
	/// Renaming a member breaks every file that uses the old name.
	/// </summary>
	public enum ActionTypes { moveObject, rotateObject, copyPosRot, followPosRot, 
		rotateObjectYAxisToLookAtObject, rotateObjectToLookAtObject,
		rotateObjectToLookAtPosition, lookAtObject, moveToObject, 
		setAnimatorVariable, setPosition, ChangeScene, 
		teleportToObject, createProjectile, setRotation, questVarUpdate,
		questUpdate, questUpdateAfterSceneChange, setPlayerPosition,
		setPlayerScene, setCameraFov, fadeToBlack, clearFade, pause,
		characterWalk, characterWalkToObject, characterRun, characterRunToObject, 
		CreateChatAtObject, showShop, playAnimation, characterNavigateToObject, navigateToObject, 
		rotateObjectYAxisToLookForwardWhileMoving, enableObject,
		disableObject, InteractWithnpc, playGfx, playMainHandGfx, otherAction, playSfx, SetMainCamera,
		Notification, ShowDialogue, copyRotation, fadeToWhite, texturePopup,
		CharacterTalk, CharacterTalkLookAt, SpawnNpc, XMLAction, LerpCamera, SlideCamera,
		Event, DialogueCamera, CharacterTalkLookAtFocusCam, SetTarget, CharacterTalkFocusCam,
		ClearNpcs, ShowHandItem, playFollowingGfx, ResetCinematic, SetParent, ClearParent, DisableNpcDistanceCheck,
		PickUpObject, DropObject, playSfxAt, CameraCloseUp }

	/// <summary>
	/// A single timed step. It holds both the settings parsed from XML and runtime state:
	/// delayTimer, setup, actionStarted, actionFinished, the resolved GameObjects, previousPosition
	/// and navigationTargetPosition.
	/// </summary>
	[Serializable]
	public class Action
	{
		public ActionTypes actionType;
		public string name = "Action";
		/// <summary>
		/// Every raw XML attribute is stored here under its exact name. Primitives created by
		/// expanding a compound action leave this empty, so presence tests such as "All" never
		/// match for them.
		/// </summary>
		public Dictionary<string,string> attributes = new Dictionary<string, string>();
		public bool actionStarted = false;
		public bool actionFinished = false;

		public string actionGameObjectName;
		public GameObject actionGameObject;
		public NPC actionGameObjectNpc;

		public Vector3 position;
		public Vector3 position2;
		public bool relative;
		public bool smooth;

		/// <summary>
		/// Accumulates scaled time from the start of the phase; once it exceeds startDelay, the
		/// action is set up and its per-tick code runs.
		/// </summary>
		public float delayTimer = 0f;
		public float startDelay;
		/// <summary>
		/// When positive, FixedUpdate decrements this in place every tick and marks the action
		/// finished at zero. A zero duration means the action runs until its phase ends.
		/// </summary>
		public float duration;
		public float speed;
		public float value;

		public Vector3 rotation;

		public string otherObjectName;
		public GameObject otherObject;
		public int projectileId;
		public string text;
		public float gfxTime;
		public int sceneId;
		public Vector3 offset;
		public int questId;
		public int questPhase;

		/// <summary>
		/// 1 makes EndPhase play an idle animation on the actor, and makes navigation play one on
		/// arrival; other values do nothing.
		/// </summary>
		public int setAnimatorToIdleAfter;
		public string setAnimatorVariableName;
		public string setAnimatorVariableType;
		public string setAnimatorVariableValue;
		/// <summary>
		/// When the target is reached, the action sets phase.time to 0, which ends the phase on the
		/// same tick.
		/// </summary>
		public bool endPhaseWhenReachedTarget = false;
		public int animationId;
		public int npcId;
		public Vector3 previousPosition;
		public int gfxId;
		public int sfxId;
		public int questVarId;
		public int questVarValue;
		public int actionId;
		public Vector3 navigationTargetPosition;
		public float notificationTime;
		public int dialogueNodeId;
		public string textureId;
		public Vector2 textureSize;
		public bool setup = false;
		public bool walk;
		public bool instant;
		public string itemId;
	}

	/// <summary>
	/// Multiplies the phase, delay, movement and rotation timers. It is a single shared field, so
	/// when several runs are active, whichever run FixedUpdate processes last in a tick sets its
	/// value.
	/// </summary>
	public float playbackSpeed = 1f;
	
	void OnEndAction(Action a)
	{
	}

	/// <summary>
	/// Called once when a phase's timer passes its time, before the index advances. For every
	/// action in the phase, it plays idle where requested, stops pathfinding for navigation, and
	/// undoes the camera changes that DialogueCamera or CameraCloseUp impose each tick.
	/// </summary>
	void EndPhase(Phase p)
	{
		foreach(Action a in p.actions)
		{
			if(a.setAnimatorToIdleAfter == 1)
			{
				// The default idle id is 67. Actors named "NPC_<typeId>" use their template's idle
				// instead; for example, "NPC_12" reads type 12 from the second
				// underscore-separated token.
				int idleAnim = 67;

				if(a.actionGameObjectName.StartsWith("NPC_"))
				{
					int npcTypeId = Utils.StringToInt(a.actionGameObjectName.Split('_')[1]);
					NPCHandler.NPCTemplate npcTemplate = NPCHandler.instance.getNpcTemplate(npcTypeId);
					idleAnim = npcTemplate.anim_idle;
				}

				a.actionGameObject.GetComponentInChildren<EasyAnimator>().PlayAnimation(idleAnim);
			}
			if(a.actionType == ActionTypes.navigateToObject)
			{
				a.actionGameObject.GetComponent<UnitPathFinder>().Stop();
			}
			// DialogueCamera and CameraCloseUp switch post-processing on and set sway to 2 and
			// 0.15 on every tick; this restores sway to 1 for both and switches post-processing
			// off.
			if(a.actionType == ActionTypes.DialogueCamera)
			{
				CBCameraController.instance.postprocessing.active = false;
				CBCameraController.instance.camerSwaySpeed = 1f;
				CBCameraController.instance.camerSwayIntensity = 1f;
			}
			if(a.actionType == ActionTypes.CameraCloseUp)
			{
				CBCameraController.instance.postprocessing.active = false;
				CBCameraController.instance.camerSwaySpeed = 1f;
				CBCameraController.instance.camerSwayIntensity = 1f;
			}
		}
	}
	
	public delegate void Deleg(int cinematicId, int eventId);

	/// <summary>
	/// Raised by Event actions with the run's cinematic id and the integer parsed from the action's
	/// Text attribute.
	/// </summary>
	public event Deleg CinematicEvent;
	
	/// <summary>
	/// Counts background runs as well; only active entries are considered.
	/// </summary>
	public bool CinematicIsPlaying(int cinematicId)
	{
		foreach(ActiveCinematic ac in activeCinematics)
		{
			if(ac.active)
			{
				if(ac.currentCinematicId == cinematicId)
				{
					return true;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// Unlike CinematicIsPlaying, this ignores background runs. It reports whether any run
	/// currently holds the player and UI.
	/// </summary>
	public bool CinematicActive()
	{
		foreach(ActiveCinematic ac in activeCinematics)
		{
			if(ac.active)
			{
				if(ac.backgroundCinematic == false)
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Returns the first active run with this id in list order, or null if there is none.
	/// </summary>
	public ActiveCinematic GetCinematic(int id)
    {
		foreach(ActiveCinematic ac in activeCinematics)
        {
			if(ac.active)
			{
				if(ac.currentCinematicId == id)
				{
					return ac;
				}
			}
        }

		return null;
    }
	
	/// <summary>
	/// Returns the first active non-background run in list order, or null if only background runs
	/// or no runs are active.
	/// </summary>
	public ActiveCinematic GetActiveCinematic()
	{
		foreach(ActiveCinematic ac in activeCinematics)
		{
			if(ac.active)
			{
				if(ac.backgroundCinematic == false)
				return ac;
			}
		}

		return null;
    }

	public void CameraShake()
	{

	}

	/// <summary>
	/// Performs a linear scan that compares lowercase names, so "characterwalk" resolves to
	/// characterWalk. An unknown name logs an error and falls back to moveObject, so a misspelled
	/// Type attribute yields a moveObject action.
	/// </summary>
	public static ActionTypes GetActionType(string s)
	{
		foreach(ActionTypes t in Enum.GetValues(typeof(ActionTypes)))
		{
			if(t.ToString().ToLower() == s.ToLower())
			{
				return t;
			}
		}
		
		Debug.LogError("Action type not found! " + s);

		return ActionTypes.moveObject;
	}

	/// <summary>
	/// Ends a run. It releases NPCs marked for custom behaviour and hides the container. For
	/// non-background runs, it then restores the fade, main camera, default UI, player pathfinding,
	/// world-loader target, environment and camera. After that it clears the run flags, removes
	/// spawned NPCs in OnCinematicEnd, refreshes NPC visibility and reports the end.
	/// </summary>
	public void Deactivate(ActiveCinematic cinematic)
	{
		foreach(Phase p in cinematic.phases)
        {
			foreach(Action a in p.actions)
            {
				if(a.actionGameObjectNpc != null)
				{
					a.actionGameObjectNpc.customBehaviour = false;
				}
            }
        }

		// The run must have a container. StartCinematic assigns one only when a child named
		// "c_<id>_..." exists.
		cinematic.currentCinematicContainer.SetActive(false);
		
		if (cinematic.backgroundCinematic == false)
        {
			// Only clears the fade when the screen is fully black or mid-fade, so a run that
			// started with NoFade is not faded back in.
			if (UI_FadeToBlack.instance.fadeAmount >= 1f || UI_FadeToBlack.instance.fading)
            {
				UI_FadeToBlack.instance.FadeOutOfBlack(2f);
			}
			
			//Set again as Main Camera for UI camera
			CBUI.instance.SetMainCamera(CBCameraController.instance.cam);

			CBCameraController.instance.OnAnimationFinished();

			// Leaves the default UI hidden while a dialogue or character creation is showing;
			// these may have been opened by the cinematic itself through ShowDialogue or
			// OtherAction.
			if (!DialogueHandler.instance.dialogueActive && !UI_CharacterCreation.instance.active)
            {
				CBUI.instance.EnableDefaultUI();
			}
			
			UI_Cinematics.instance.Deactivate();
			Player.instance.pfinder.Stop();
			
			// StartCinematic pointed the world loader at the camera; this points it back at the
			// player before both teleports, so they work from the player's position.
			OpenWorldLoader.instance.player = Player.instance.transform;

			EnvironmentAreaHandler.instance.Teleport();
			CBCameraController.instance.Teleport();
		}

		// Setting paused together with active makes both FixedUpdate and CheckPauseChecks skip
		// this entry until StartCinematic prunes it.
		cinematic.paused = true;
		cinematic.started = false;
		cinematic.active = false;

		OnCinematicEnd(cinematic);

		// Runs after OnCinematicEnd has removed the cinematic NPCs, so visibility is recomputed
		// without them.
		NPCHandler.instance.CheckVisibleNpcs(true);

		Scripts.AutoMinerProV4.instance.TriggerCondition(Scripts.AutoMinerProV4.ConditionType.CinematicEnd, new object[] { cinematic.currentCinematicId });
		JalvetraEventLogger.Instance.AddEvent("CinematicEnd", cinematic.currentCinematicId.ToString());
	}

	/// <summary>
	/// Removes every NPC the run spawned, matching by unique id, and empties the list. A few
	/// cinematic ids then have hard-coded follow-ups: opening a tab, showing a tutorial tip,
	/// clearing queued popups, setting the camera angle, or starting new-character setup.
	/// </summary>
	void OnCinematicEnd(ActiveCinematic cinematic)
	{
		foreach(NPC npc in cinematic.cinematicNpcs)
		{
			if(npc != null)
			{
				NPCHandler.instance.RemoveNpc(npc.uniqueId);
			}
		}
		cinematic.cinematicNpcs.Clear();

		if(cinematic.currentCinematicId == 4)
		{
			UI_BottomRightTabs.instance.OpenTab(4);
			UI_TutorialTips.instance.ShowTip(8, true);
		} else if(cinematic.currentCinematicId == 58)
		{
			UI_QueuedPopups.instance.ClearNotifications();
			CBCameraController.instance.SetCameraRotation(300f, 70f);
		} else if(cinematic.currentCinematicId == 5)
		{
			UI_BottomRightTabs.instance.OpenTab(4);
			UI_TutorialTips.instance.ShowTip(9, true);
		} else if(cinematic.currentCinematicId == 7)
		{
			Player.instance.NewCharacterSetup();
		} else if(cinematic.currentCinematicId == 10)
        {
			GabriusGraveyardHandler.instance.RocksFall();
			CBCameraController.instance.SetCameraRotation(150f, 45f);

		}
		else if(cinematic.currentCinematicId == 34)
		{
			CBCameraController.instance.SetCameraRotation(150f, 45f);
        }
    }
	
	/// <summary>
	/// Loads and starts cinematic id. Any active run with the same id is deactivated first, and the
	/// run is registered and marked active before parsing. For non-background runs, the player, UI,
	/// dialogue and NPC movement are frozen. Marker NPCs are spawned, phases and actions are
	/// parsed, first-phase camera copies are applied at once, and the world around the camera is
	/// loaded.
	/// </summary>
	public void StartCinematic(int id)
    {
		JalvetraEventLogger.Instance.AddEvent("Cinematic", id.ToString());

		foreach (ActiveCinematic c in activeCinematics)
        {
			if(c.currentCinematicId == id && c.active)
            {
				Deactivate(c);
            }
        }

		// Prunes finished runs, including one just deactivated above, before the new entry is
		// added.
		activeCinematics.RemoveAll(x => !x.active);

		ActiveCinematic cinematic = new ActiveCinematic();

		//Load from file
		TextAsset xml = (TextAsset)Resources.Load("Cinematics/Cinematic_" + id);
		XmlDocument doc = new XmlDocument();
		// With no resolver, external entities and DTDs referenced by the file are not fetched
		// while parsing.
		doc.XmlResolver = null;
		doc.LoadXml(xml.text);

		// The root element must be <Phases>. Only the presence of the attribute matters, so
		// BackgroundCinematic="0" also makes a background run.
		if(doc["Phases"].Attributes["BackgroundCinematic"] != null)
        {
			cinematic.backgroundCinematic = true;
        }

		//Fade to black on starting
		if (!cinematic.backgroundCinematic)
		{
			// The instant fade hides the setup steps that follow. Deactivate fades back only if
			// the screen is still black or fading.
			if (doc["Phases"].Attributes["NoFade"] == null)
			{
				UI_FadeToBlack.instance.FadeToBlackInstant();
			}
        }

		activeCinematics.Add(cinematic);

		cinematic.active = true;
		

		if(cinematic.backgroundCinematic == false)
		{
			Scripts.AutoMinerProV4.RecordLine("c CinematicEnd id=" + id);

			Player.instance.CancelLookAt();
			Player.instance.attacks.SetDefaultAbility();
			UI_XPTrackers.instance.RemoveAll();
			Player.instance.inputs.DeactivateOutline();
			Player.instance.playerAttacks.attackmarker.SetActive(false);

			
			UI_NPCChatBubbles.instance.DestroyAllChatBubbles();
			

			if(DialogueHandler.instance.dialogueActive)
			{
				DialogueHandler.instance.EndDialogue();
			}

			// Stops every moving NPC; the indexed loop tolerates null entries in the handler's
			// list.
			for(int i = 0; i < NPCHandler.instance.activeNpcs.Count; i++)
			{
				NPC npc = NPCHandler.instance.activeNpcs[i];
				if(npc != null)
				{
					if(npc.pfinder.moving)
					{
						npc.pfinder.Stop();
					}
				}
			}

			// During a cinematic, world streaming follows the camera instead of the player.
			// Deactivate and SetTarget change this again.
			OpenWorldLoader.instance.player = CBCameraController.instance.cam.transform;
			Player.instance.animations.PlayAnimation(Player.instance.animations.GetIdleAnimation());
			Player.instance.commands.ForceClearCommands();
			
			if (FastTravelHorse.instance.active)
			{
				FastTravelHorse.instance.EndTravel();
			}
			
			CBUI.instance.DisableDefaultUI();
			
			NPCHandler.instance.StopAllNpcs();
			UI_Cinematics.instance.Activate();
		}


		//Setup npcs
		npcAIEnabled = false;

		cinematic.currentCinematicId = id;
		// Scans only direct children of this object, including inactive ones, because Awake
		// disabled them all. The trailing underscore keeps ids distinct: for id 5, "c_5_intro"
		// matches but "c_51_x" does not. If several children match, the last one wins.
		foreach (Transform t in GetComponentsInChildren<Transform>(true))
		{
			if (t.parent != null)
			{
				if(t.parent.Equals(this.transform))
                {
					if(t.gameObject.name.StartsWith("c_" + id + "_"))
					{
						cinematic.currentCinematicContainer = t.gameObject;

						foreach(Transform nt in cinematic.currentCinematicContainer.GetComponentsInChildren<Transform>())
						{
							// Each "NPCSpawn_<typeId>" marker spawns that NPC type at the marker,
							// facing along the marker's forward direction; for example,
							// "NPCSpawn_7" spawns type 7.
							if(nt.gameObject.name.StartsWith("NPCSpawn_"))
							{
								NPC npc = NPCHandler.instance.SpawnNpc(Utils.StringToInt(nt.gameObject.name.Split('_')[1]), nt.position);
								npc.LookAtPositionSmooth(nt.position + nt.forward);
								// Both flags keep NPCHandler from driving or hiding these NPCs.
								// They are removed when the run ends or when a ClearNpcs action
								// runs.
								npc.customBehaviour = true;
								npc.disableDistanceVisibilityCheck = true;

								cinematic.cinematicNpcs.Add(npc);
							}
						}
					}
				}
			}
		}
		
		// Requires a matching container; without one, this line throws and the run stays
		// registered and active.
		cinematic.currentCinematicContainer.SetActive(true);

		cinematic.phases.Clear();

		cinematic.currentPhaseIndex = 0;
		cinematic.currentPhaseTimer = 0f;

		cinematic.paused = false;

		// Each child of <Phases> becomes a Phase. Every phase needs a Time attribute, while Name,
		// checks, pausechecks, EnableAI, NoCameraSway and Skip are optional.
		foreach(XmlNode p in doc["Phases"].ChildNodes)
		{
			Phase phase = new Phase();

			if(p.Attributes["Name"] != null)
            {
				phase.name = p.Attributes["Name"].Value;
            }

			if(p.Attributes["checks"] != null)
			{
				phase.generatedChecks = CBActions.instance.CreateCBChecks(p.Attributes["checks"].Value);
			}
			
			if(p.Attributes["pausechecks"] != null)
			{
				phase.generatedPauseChecks = CBActions.instance.CreateCBChecks(p.Attributes["pausechecks"].Value);
			}

			// EnableAI on any phase turns on the shared npcAIEnabled flag for the whole run;
			// StartCinematic resets it to false beforehand.
			if(p.Attributes["EnableAI"] != null)
			{
				npcAIEnabled = true;
			}

			phase.time = Utils.ConvertStringToFloat(p.Attributes["Time"].Value);

			if(p.Attributes["NoCameraSway"] != null)
			{
				phase.noCameraSway = true;
			}

			// Child nodes of a phase become actions. Nodes without attributes, such as text or
			// comments, are skipped by the null check below.
			foreach(XmlNode a in p.ChildNodes)
			{
				if(a != null)
				{
					if(a.Attributes != null)
					{
						Action action = new Action();

						if(a.Attributes["Name"] != null)
                        {
							action.name = a.Attributes["Name"].Value;
                        }
						// Type is required on every action element, and it selects which branch
						// below fills the action.
						action.actionType = GetActionType(a.Attributes["Type"].Value);

						// Copies every attribute, including the ones consumed below, so presence
						// tests such as DontResetAnimation and All can use the dictionary later.
						foreach (XmlAttribute at in a.Attributes)
                        {
							action.attributes.Add(at.Name, at.Value);
						}

						if(a.Attributes["Delay"] != null)
						{
							action.startDelay = Utils.ConvertStringToFloat(a.Attributes["Delay"].Value);
						}
						
						if(a.Attributes["NotificationTime"] != null)
						{
							action.notificationTime = Utils.ConvertStringToFloat(a.Attributes["NotificationTime"].Value);
						}

						if(a.Attributes["ActionId"] != null)
						{
							action.actionId = Convert.ToInt32(a.Attributes["ActionId"].Value);
						}

						if(a.Attributes["DialogueNodeId"] != null)
						{
							action.dialogueNodeId = Convert.ToInt32(a.Attributes["DialogueNodeId"].Value);
						}

						// Compound character actions are not added themselves; only the primitives
						// they expand into are. The turn starts at Delay, and the move and
						// animation start 0.25 seconds later. For example, Delay="2" rotates at 2
						// seconds and walks from 2.25 seconds.
						if (action.actionType == ActionTypes.characterWalk)
                        {
							action.position = StringToV3((a.Attributes["Position"].Value));
							action.actionGameObjectName = a.Attributes["ActionObject"].Value;
							
							if(a.Attributes["Relative"] != null)
                            {
								action.relative = true;
                            }

							//Turn to look at target pos
							phase.actions.Add(new Action() { actionType = ActionTypes.rotateObjectToLookAtPosition, smooth = true, relative = action.relative, speed = 5f, actionGameObjectName = action.actionGameObjectName, position = action.position, startDelay = action.startDelay });
							// This move ends the phase when it arrives within 0.1 units, and
							// EndPhase then plays the actor's idle animation.
							phase.actions.Add(new Action() { actionType = ActionTypes.moveObject, setAnimatorToIdleAfter = 1, endPhaseWhenReachedTarget = true, speed = 2f, position = action.position, actionGameObjectName = action.actionGameObjectName, relative = action.relative, startDelay = action.startDelay + 0.25f });
							// Sets the Animator integer AnimationId to 1 on the actor; the running
							// variants below set it to 2.
							phase.actions.Add(new Action() { actionType = ActionTypes.setAnimatorVariable, setAnimatorVariableName = "AnimationId", actionGameObjectName = action.actionGameObjectName, setAnimatorVariableValue = "1", setAnimatorVariableType = "int", startDelay = action.startDelay + 0.25f });
						} else if (action.actionType == ActionTypes.characterWalkToObject)
						{
							action.otherObjectName = a.Attributes["OtherObject"].Value;
							action.actionGameObjectName = a.Attributes["ActionObject"].Value;

							// The default walking animation is 43. AnimationId replaces it unless
							// it is "0"; an empty value reaches Convert.ToInt32 and throws.
							int walkingAnim = 43;
							
							if(a.Attributes["AnimationId"] != null)
                            {
								if(a.Attributes["AnimationId"].Value != "0")
								{
									walkingAnim = Convert.ToInt32(a.Attributes["AnimationId"].Value);
								}
                            }

                            Vector3 walkOffset = Vector3.zero;

                            if (a.Attributes["Offset"] != null)
                            {
                                walkOffset = StringToV3(a.Attributes["Offset"].Value);
                            }

							bool endPhaseTargetReached = false;

                            if (a.Attributes["EndPhaseWhenReachedTarget"] != null)
                            {
                                // In these character branches, only the value "1" ends the phase
                                // on arrival. The generic branch below treats the attribute's mere
                                // presence as true.
                                endPhaseTargetReached = a.Attributes["EndPhaseWhenReachedTarget"].Value == "1" ? true : false;
                            }

                            //Turn to look at target pos
                            phase.actions.Add(new Action() { actionType = ActionTypes.rotateObjectYAxisToLookForwardWhileMoving, otherObjectName = action.otherObjectName, smooth = true, speed = 5f, actionGameObjectName = action.actionGameObjectName, position = action.position, startDelay = action.startDelay });
							// Starts the walk animation together with the move, 0.25 seconds after
							// the turn-while-moving action begins.
							phase.actions.Add(new Action() { actionType = ActionTypes.playAnimation, animationId = walkingAnim, actionGameObjectName = action.actionGameObjectName, startDelay = action.startDelay + 0.25f });
							phase.actions.Add(new Action() { actionType = ActionTypes.moveToObject, offset = walkOffset, setAnimatorToIdleAfter = 1, endPhaseWhenReachedTarget = endPhaseTargetReached, otherObjectName = action.otherObjectName, speed = 2f, actionGameObjectName = action.actionGameObjectName, relative = action.relative, startDelay = action.startDelay + 0.25f });
						}
						else if (action.actionType == ActionTypes.characterNavigateToObject)
						{
							action.otherObjectName = a.Attributes["OtherObject"].Value;
							action.actionGameObjectName = a.Attributes["ActionObject"].Value;

							if(a.Attributes["Offset"] != null)
                            {
								action.offset = StringToV3(a.Attributes["Offset"].Value);
							}

							// Zero keeps the NPC's own walk or run animation, because
							// navigateToObject overrides those only when animationId is non-zero.
							int navAnim = 0;
							
							if(a.Attributes["AnimationId"] != null)
                            {
								if(a.Attributes["AnimationId"].Value != "" && a.Attributes["AnimationId"].Value != "0")
								{
									navAnim = Convert.ToInt32(a.Attributes["AnimationId"].Value);
								}
                            }

							if (a.Attributes["Walk"] != null)
                            {
								action.walk = Utils.StringToBool(a.Attributes["Walk"].Value);
                            }

							// 1 means EndPhase and arrival handling play idle; DontResetAnimation,
							// by its presence alone, turns this off.
							int resetNavAnim = 1;
							if (a.Attributes["DontResetAnimation"] != null)
                            {
								resetNavAnim = 0;
                            }

							bool endPhaseTargetReached = false;

                            if (a.Attributes["EndPhaseWhenReachedTarget"] != null)
                            {
                                endPhaseTargetReached = a.Attributes["EndPhaseWhenReachedTarget"].Value == "1" ? true : false;
                            }

                            //Turn to look at target pos
                            phase.actions.Add(new Action() { actionType = ActionTypes.rotateObjectYAxisToLookForwardWhileMoving, otherObjectName = action.otherObjectName, smooth = true, speed = 5f, actionGameObjectName = action.actionGameObjectName, position = action.position, startDelay = action.startDelay });
							// Navigation runs through the pathfinder and ends on arrival within
							// 0.5 units, or when the pathfinder stops moving toward the target.
							phase.actions.Add(new Action() { actionType = ActionTypes.navigateToObject, walk = action.walk, animationId = navAnim, setAnimatorToIdleAfter = resetNavAnim, endPhaseWhenReachedTarget = endPhaseTargetReached, otherObjectName = action.otherObjectName, speed = 3f, actionGameObjectName = action.actionGameObjectName, relative = action.relative, startDelay = action.startDelay + 0.25f, offset = action.offset });
						} else if(action.actionType == ActionTypes.characterRunToObject)
                        {
							action.otherObjectName = a.Attributes["OtherObject"].Value;
							action.actionGameObjectName = a.Attributes["ActionObject"].Value;

							// Running to an object reuses moveToObject at speed 5 and sets
							// AnimationId to 2. The 1-second turn uses
							// rotateObjectYAxisToLookAtObject rather than turning while moving.
							bool endPhaseTargetReached = false;
                            if (a.Attributes["EndPhaseWhenReachedTarget"] != null)
                            {
                                endPhaseTargetReached = a.Attributes["EndPhaseWhenReachedTarget"].Value == "1" ? true : false;
                            }


							//Turn to look at target position
							phase.actions.Add(new Action() { actionType = ActionTypes.rotateObjectYAxisToLookAtObject, duration = 1f, otherObjectName = action.otherObjectName, smooth = true, speed = 5f, actionGameObjectName = action.actionGameObjectName, position = action.position, startDelay = action.startDelay});
							phase.actions.Add(new Action() { actionType = ActionTypes.moveToObject, setAnimatorToIdleAfter = 1, otherObjectName = action.otherObjectName, endPhaseWhenReachedTarget = endPhaseTargetReached, speed = 5f, actionGameObjectName = action.actionGameObjectName, relative = action.relative, startDelay = action.startDelay + 0.25f});
							phase.actions.Add(new Action() { actionType = ActionTypes.setAnimatorVariable, setAnimatorVariableName = "AnimationId", actionGameObjectName = action.actionGameObjectName, setAnimatorVariableValue = "2", setAnimatorVariableType = "int", startDelay = action.startDelay + 0.25f });
                        } else if (action.actionType == ActionTypes.characterRun)
                        {
							// Relative is not read in this branch, so the position is absolute.
							// The turn speed of 500 with RotateTowards allows 500 degrees per
							// second, which is 10 degrees per 0.02-second step.
							action.position = StringToV3((a.Attributes["Position"].Value));
							action.actionGameObjectName = a.Attributes["ActionObject"].Value;

							//Turn to look at target pos
							phase.actions.Add(new Action() { actionType = ActionTypes.rotateObjectToLookAtPosition, relative = action.relative, actionGameObjectName = action.actionGameObjectName, speed = 500f, position = action.position, startDelay = action.startDelay });
							phase.actions.Add(new Action() { actionType = ActionTypes.moveObject, endPhaseWhenReachedTarget = true, speed = 5f, position = action.position, actionGameObjectName = action.actionGameObjectName, relative = action.relative, startDelay = action.startDelay + 0.25f });
							phase.actions.Add(new Action() { actionType = ActionTypes.setAnimatorVariable, setAnimatorVariableName = "AnimationId", actionGameObjectName = action.actionGameObjectName, setAnimatorVariableValue = "2", setAnimatorVariableType = "int", startDelay = action.startDelay + 0.25f });
						} else if(action.actionType == ActionTypes.CharacterTalk)
						{
							action.actionGameObjectName = a.Attributes["ActionObject"].Value;
							action.text = a.Attributes["Text"].Value;

							if(a.Attributes["Duration"] != null)
							{
								action.duration = Utils.ConvertStringToFloat(a.Attributes["Duration"].Value);
							}
							
							if(a.Attributes["Delay"] != null)
							{
								action.startDelay = Utils.ConvertStringToFloat(a.Attributes["Delay"].Value);
							}

							// The talk defaults are 67 for idle and 59 for talk. "NPC_<typeId>"
							// actors use their template's idle and a random talk animation, while
							// others use the player's talk animation. AnimationId overrides the
							// talk animation, and DontResetAnimation drops the idle follow-up.
							// With Delay="1" and Duration="4", talking starts at 1 and idle at 5;
							// without Duration, idle plays at 4.
							int idleAnim = 67;
							int talkAnim = 59;

							if(action.actionGameObjectName.StartsWith("NPC_"))
							{
								int npcid = Utils.StringToInt(action.actionGameObjectName.Split('_')[1]);
								NPCHandler.NPCTemplate npcTemplate = NPCHandler.instance.getNpcTemplate(npcid);
								idleAnim = npcTemplate.anim_idle;
								talkAnim = Utils.PickRandomIntFromList(npcTemplate.anim_talk);
							}  else
                            {
								talkAnim = Player.instance.animations.GetTalkAnimation();
							}
							
							if(a.Attributes["AnimationId"] != null)
							{
								if(a.Attributes["AnimationId"].Value != "0" && a.Attributes["AnimationId"].Value != "")
								{
									talkAnim = Utils.StringToInt(a.Attributes["AnimationId"].Value);
								}
							}
							
							if (action.attributes.ContainsKey("DontResetAnimation"))
							{
								idleAnim = 0;
							}

							phase.actions.Add(new Action() { actionType = ActionTypes.playAnimation, animationId = talkAnim, actionGameObjectName = action.actionGameObjectName, startDelay = action.startDelay});
							if(idleAnim != 0)
							phase.actions.Add(new Action() { actionType = ActionTypes.playAnimation, animationId = idleAnim, actionGameObjectName = action.actionGameObjectName, startDelay = action.startDelay + (action.duration == 0 ? 3f : action.duration)});
							// The chat bubble appears at the same moment as the talk animation.
							// CreateChatAtObject also clears the other bubbles in non-background
							// runs.
							phase.actions.Add(new Action() { actionType = ActionTypes.CreateChatAtObject, actionGameObjectName = action.actionGameObjectName, text = action.text, startDelay = action.startDelay});

						}  else if(action.actionType == ActionTypes.CharacterTalkLookAt)
                        {
							// Same as CharacterTalk, plus the speaker turns over 1 second toward
							// OtherObject.
							action.otherObjectName = a.Attributes["OtherObject"].Value;
							action.actionGameObjectName = a.Attributes["ActionObject"].Value;
							action.text = a.Attributes["Text"].Value;
							
							if(a.Attributes["Duration"] != null)
							{
								action.duration = Utils.ConvertStringToFloat(a.Attributes["Duration"].Value);
							}
							
							if(a.Attributes["Delay"] != null)
							{
								action.startDelay = Utils.ConvertStringToFloat(a.Attributes["Delay"].Value);
							}

							int idleAnim = 67;
							int talkAnim = 59;

							if(action.actionGameObjectName.StartsWith("NPC_"))
							{
								int npcid = Utils.StringToInt(action.actionGameObjectName.Split('_')[1]);
								NPCHandler.NPCTemplate npcTemplate = NPCHandler.instance.getNpcTemplate(npcid);
								idleAnim = npcTemplate.anim_idle;
								talkAnim = Utils.PickRandomIntFromList(npcTemplate.anim_talk);
							}  else
                            {
								talkAnim = Player.instance.animations.GetTalkAnimation();
							}
							
							if(a.Attributes["AnimationId"] != null)
							{
								if(a.Attributes["AnimationId"].Value != "0" && a.Attributes["AnimationId"].Value != "")
								{
									talkAnim = Utils.StringToInt(a.Attributes["AnimationId"].Value);
								}
							}
							
							if (action.attributes.ContainsKey("DontResetAnimation"))
							{
								idleAnim = 0;
							}

							phase.actions.Add(new Action() { actionType = ActionTypes.playAnimation, animationId = talkAnim, actionGameObjectName = action.actionGameObjectName, startDelay = action.startDelay});
							if(idleAnim != 0)
							phase.actions.Add(new Action() { actionType = ActionTypes.playAnimation, animationId = idleAnim, actionGameObjectName = action.actionGameObjectName, startDelay = action.startDelay + (action.duration == 0 ? 3f : action.duration)});
							phase.actions.Add(new Action() { actionType = ActionTypes.CreateChatAtObject, actionGameObjectName = action.actionGameObjectName, text = action.text, startDelay = action.startDelay});
							phase.actions.Add(new Action() { actionType = ActionTypes.rotateObjectYAxisToLookAtObject, duration = 1f, actionGameObjectName = action.actionGameObjectName, otherObjectName = action.otherObjectName, startDelay = action.startDelay});

							// In non-background runs, when the listener is "Player", the player
							// turns back toward the speaker 0.25 seconds after the speaker starts
							// turning.
							if(cinematic.backgroundCinematic == false)
							{
								if(action.otherObjectName == "Player")
								{
									phase.actions.Add(new Action() { actionType = ActionTypes.rotateObjectYAxisToLookAtObject, duration = 1f, actionGameObjectName = action.otherObjectName, otherObjectName = action.actionGameObjectName, startDelay = action.startDelay + 0.25f});
								}
							}
	                    }
						else if(action.actionType == ActionTypes.CharacterTalkLookAtFocusCam)
                        {
							// Camera-focused talking. The speaker snaps to face the listener, and
							// the dialogue camera frames the speaker at Delay. Talk, bubble, idle
							// and the listener's turn are all shifted by 0.25 seconds. With
							// Delay="0" and Duration="2", camera and snap happen first, talking at
							// 0.25 and idle at 2.25.
							action.otherObjectName = a.Attributes["OtherObject"].Value;
							action.actionGameObjectName = a.Attributes["ActionObject"].Value;
							action.text = a.Attributes["Text"].Value;
							
							if(a.Attributes["Duration"] != null)
							{
								action.duration = Utils.ConvertStringToFloat(a.Attributes["Duration"].Value);
							}
							
							if(a.Attributes["Delay"] != null)
							{
								action.startDelay = Utils.ConvertStringToFloat(a.Attributes["Delay"].Value);
							}

							int idleAnim = 67;
							int talkAnim = 59;

							if(action.actionGameObjectName.StartsWith("NPC_"))
							{
								int npcid = Utils.StringToInt(action.actionGameObjectName.Split('_')[1]);
								NPCHandler.NPCTemplate npcTemplate = NPCHandler.instance.getNpcTemplate(npcid);
								idleAnim = npcTemplate.anim_idle;
								talkAnim = Utils.PickRandomIntFromList(npcTemplate.anim_talk);
							}  else
                            {
								talkAnim = Player.instance.animations.GetTalkAnimation();
							}

							// Both this check and the one below test for the presence of the same
							// attribute; either one clears the idle follow-up.
							if (a.Attributes["DontResetAnimation"] != null)
                            {
								idleAnim = 0;
							}

							if (action.attributes.ContainsKey("DontResetAnimation"))
							{
								idleAnim = 0;
							}

							if (a.Attributes["AnimationId"] != null)
							{
								if (a.Attributes["AnimationId"].Value != "0" && a.Attributes["AnimationId"].Value != "")
								{
									talkAnim = Utils.StringToInt(a.Attributes["AnimationId"].Value);
								}
							}

							phase.actions.Add(new Action() { actionType = ActionTypes.playAnimation, animationId = talkAnim, actionGameObjectName = action.actionGameObjectName, startDelay = action.startDelay + 0.25f});
							if(idleAnim != 0)
							phase.actions.Add(new Action() { actionType = ActionTypes.playAnimation, animationId = idleAnim, actionGameObjectName = action.actionGameObjectName, startDelay = action.startDelay + 0.25f + (action.duration == 0 ? 3f : action.duration)});
							phase.actions.Add(new Action() { actionType = ActionTypes.CreateChatAtObject, actionGameObjectName = action.actionGameObjectName, text = action.text, startDelay = action.startDelay + 0.25f});
							phase.actions.Add(new Action() { actionType = ActionTypes.rotateObjectYAxisToLookAtObject, duration = 1f, instant = true, actionGameObjectName = action.actionGameObjectName, otherObjectName = action.otherObjectName, startDelay = action.startDelay});
							phase.actions.Add(new Action() { actionType = ActionTypes.rotateObjectYAxisToLookAtObject, duration = 1f, actionGameObjectName = action.otherObjectName, otherObjectName = action.actionGameObjectName, startDelay = action.startDelay + 0.25f});
							
							// DialogueCamera positions the "CinematicCamera" object relative to
							// the speaker, then keeps the post-processing and sway overrides
							// active every tick until EndPhase.
							phase.actions.Add(new Action() { actionType = ActionTypes.DialogueCamera, actionGameObjectName = "CinematicCamera", otherObjectName = action.actionGameObjectName, startDelay = action.startDelay});
	                    }
						else if(action.actionType == ActionTypes.CharacterTalkFocusCam)
                        {
							// Like CharacterTalkLookAtFocusCam, but with no look-at turns; only
							// the speaker is animated and framed.
							action.actionGameObjectName = a.Attributes["ActionObject"].Value;
							action.text = a.Attributes["Text"].Value;
							
							if(a.Attributes["Duration"] != null)
							{
								action.duration = Utils.ConvertStringToFloat(a.Attributes["Duration"].Value);
							}
							
							if(a.Attributes["Delay"] != null)
							{
								action.startDelay = Utils.ConvertStringToFloat(a.Attributes["Delay"].Value);
							}

							int idleAnim = 67;
							int talkAnim = 59;

							if(action.actionGameObjectName.StartsWith("NPC_"))
							{
								int npcid = Utils.StringToInt(action.actionGameObjectName.Split('_')[1]);
								NPCHandler.NPCTemplate npcTemplate = NPCHandler.instance.getNpcTemplate(npcid);
								idleAnim = npcTemplate.anim_idle;
								talkAnim = Utils.PickRandomIntFromList(npcTemplate.anim_talk);
							}  else
                            {
								talkAnim = Player.instance.animations.GetTalkAnimation();
							}

							if (a.Attributes["DontResetAnimation"] != null)
                            {
								idleAnim = 0;
							}

							if (action.attributes.ContainsKey("DontResetAnimation"))
							{
								idleAnim = 0;
							}

							if (a.Attributes["AnimationId"] != null)
							{
								if (a.Attributes["AnimationId"].Value != "0" && a.Attributes["AnimationId"].Value != "")
								{
									talkAnim = Utils.StringToInt(a.Attributes["AnimationId"].Value);
								}
							}

							phase.actions.Add(new Action() { actionType = ActionTypes.playAnimation, animationId = talkAnim, actionGameObjectName = action.actionGameObjectName, startDelay = action.startDelay + 0.25f});
							if(idleAnim != 0)
							phase.actions.Add(new Action() { actionType = ActionTypes.playAnimation, animationId = idleAnim, actionGameObjectName = action.actionGameObjectName, startDelay = action.startDelay + 0.25f + (action.duration == 0 ? 3f : action.duration)});
							phase.actions.Add(new Action() { actionType = ActionTypes.CreateChatAtObject, actionGameObjectName = action.actionGameObjectName, text = action.text, startDelay = action.startDelay + 0.25f});

							phase.actions.Add(new Action() { actionType = ActionTypes.DialogueCamera, actionGameObjectName = "CinematicCamera", otherObjectName = action.actionGameObjectName, startDelay = action.startDelay});
	                    } else
                        {
							// Generic actions copy each optional attribute they find. Any
							// attribute that is missing leaves the field at its default: 0, null,
							// false or the zero vector.
							if (a.Attributes["ActionObject"] != null)
							{
								action.actionGameObjectName = a.Attributes["ActionObject"].Value;
							}
							if (a.Attributes["OtherObject"] != null)
							{
								action.otherObjectName = a.Attributes["OtherObject"].Value;
							}
							if (a.Attributes["Position"] != null)
							{
				                action.position = StringToV3((a.Attributes["Position"].Value));
							}
	                        if(a.Attributes["Position2"] != null)
	                        {
				                action.position2 = StringToV3((a.Attributes["Position2"].Value));
			                }
						    if(a.Attributes["Rotation"] != null)
						    {
				                action.rotation = StringToV3((a.Attributes["Rotation"].Value));
			                }
							if(a.Attributes["Duration"] != null)
							{
	                        	action.duration = Utils.ConvertStringToFloat(a.Attributes["Duration"].Value);
							}
	                        if(a.Attributes["ProjectileId"] != null)
	                        {
		                        action.projectileId = Convert.ToInt32(a.Attributes["ProjectileId"].Value);
	                        }
	                        if(a.Attributes["SceneId"] != null)
	                        {
		                        action.sceneId = Convert.ToInt32(a.Attributes["SceneId"].Value);
							}
							if(a.Attributes["GfxId"] != null)
							{
								action.gfxId = Convert.ToInt32(a.Attributes["GfxId"].Value);
							}
							if(a.Attributes["GfxTime"] != null)
							{
								// GfxTime goes through Convert.ToInt32, so it must be a whole
								// number even though the field is a float.
								action.gfxTime = Convert.ToInt32(a.Attributes["GfxTime"].Value);
							}
							if(a.Attributes["SfxId"] != null)
							{
								action.sfxId = Convert.ToInt32(a.Attributes["SfxId"].Value);
							}
							if(a.Attributes["TextureId"] != null)
							{
								action.textureId = a.Attributes["TextureId"].Value;
							}
							
							if(a.Attributes["TextureSize"] != null)
							{
								// Expects "width,height" as two integers; for example, "256,128"
								// gives (256, 128).
								action.textureSize = new Vector2(Convert.ToInt32(a.Attributes["TextureSize"].Value.Split(',')[0]), Convert.ToInt32(a.Attributes["TextureSize"].Value.Split(',')[1]));
							}
							if(a.Attributes["QuestId"] != null)
							{
								action.questId = Convert.ToInt32(a.Attributes["QuestId"].Value);
							}
							if(a.Attributes["QuestVarId"] != null)
							{
								action.questVarId = Convert.ToInt32(a.Attributes["QuestVarId"].Value);
							}
							if(a.Attributes["QuestVarValue"] != null)
							{
								action.questVarValue = Convert.ToInt32(a.Attributes["QuestVarValue"].Value);
							}
							if(a.Attributes["QuestPhase"] != null)
							{
								action.questPhase = Convert.ToInt32(a.Attributes["QuestPhase"].Value);
							}
							if(a.Attributes["Offset"] != null)
							{
								action.offset = StringToV3(a.Attributes["Offset"].Value);
							}
							if(a.Attributes["AnimationId"] != null)
							{
								action.animationId = Convert.ToInt32(a.Attributes["AnimationId"].Value);
							}
							if(a.Attributes["NpcId"] != null)
							{
								action.npcId = Convert.ToInt32(a.Attributes["NpcId"].Value);
							}
							if(a.Attributes["ItemId"] != null)
							{
								action.itemId = a.Attributes["ItemId"].Value;
							}
		                    // Relative, Smooth and EndPhaseWhenReachedTarget are true whenever the
		                    // attribute is present, whatever its value; Smooth="0" still smooths.
		                    if(a.Attributes["Relative"] != null)
		                    {
			                    action.relative = true;
		                    }
		                    if(a.Attributes["Text"] != null)
		                    {
			                    action.text = a.Attributes["Text"].Value;
		                    }
		                    if(a.Attributes["Smooth"] != null)
		                    {
			                    action.smooth = true;
		                    }
		                    if(a.Attributes["EndPhaseWhenReachedTarget"] != null)
		                    {
			                    action.endPhaseWhenReachedTarget = true;
		                    }
							if(a.Attributes["Delay"] != null)
							{
								action.startDelay = Utils.ConvertStringToFloat(a.Attributes["Delay"].Value);
							}
							if(a.Attributes["Value"] != null)
							{
								action.value = Utils.ConvertStringToFloat(a.Attributes["Value"].Value);
							}
							if(a.Attributes["Speed"] != null)
							{
								action.speed = Utils.ConvertStringToFloat(a.Attributes["Speed"].Value);
							}

		                    phase.actions.Add(action);
						}
					}
                }
			}

			// A phase marked with Skip is still parsed but not added. Only an absent Skip or
			// Skip="0" keeps it.
			if(p.Attributes["Skip"] == null || p.Attributes["Skip"].Value == "0")
            {
				cinematic.phases.Add(phase);
			}
		} 

		// Every cinematic needs at least one kept phase. A first-phase copyPosRot on the camera
		// with no delay is applied now, so the camera is in place before streaming starts.
		// SetupAction also marks the action as set up, so FixedUpdate does not run it again.
		foreach (Action a in cinematic.phases[0].actions)
		{
			if (a.actionType == ActionTypes.copyPosRot)
			{
				if (a.actionGameObjectName == "CinematicCamera")
				{
					if (a.startDelay == 0f)
					{
						if (a.actionGameObjectName == "CinematicCamera")
						{
							SetupAction(cinematic, cinematic.phases[0], a);

							a.actionGameObject.transform.rotation = a.otherObject.transform.rotation;
							a.actionGameObject.transform.position = a.otherObject.transform.position + a.offset;
						}
					}
				}
			}
        }

		//Load imporant stuff
		OpenWorldLoader.instance.CheckAndLoad();
		// Once the camera sits at its first pose, houses, the raycast grid and NPC visibility are
		// refreshed around it. The same sequence is repeated wherever the camera jumps.
		HouseHandler.instance.CheckAllHouses();
		FenreTo.RayCasterGrid.instance.ForceUpdateMap();
		NPCHandler.instance.CheckVisibleNpcs(true);

		EnvironmentAreaHandler.instance.SpeedUpTransition();
		UI_NPCChatBubbles.instance.DestroyAllChatBubbles();
    }

	/// <summary>
	/// A single shared flag, not per run; the last StartCinematic decides its value.
	/// </summary>
	public bool npcAIEnabled = false;

	/// <summary>
	/// Parses "x,y,z" with Utils.ConvertStringToFloat; for example, "1,0.5,-2" gives (1, 0.5, −2).
	/// Extra components are ignored, and fewer than three throws.
	/// </summary>
	public Vector3 StringToV3(string s)
	{
		return new Vector3(Utils.ConvertStringToFloat(s.Split(',')[0]), Utils.ConvertStringToFloat(s.Split(',')[1]), Utils.ConvertStringToFloat(s.Split(',')[2]));
	}

	/// <summary>
	/// Shared state for LerpCamera and SlideCamera. It holds one start pose and one normalized
	/// time, so only one of these camera moves is tracked at a time across all runs.
	/// </summary>
	public Quaternion cameraLerpStartRot;
	public Vector3 cameraLerpStartPos;
	public AnimationCurve cameraLerpAnimationCurve;
	public float cameraLerpTime;
	public float cameraLerpCurrentTime;
	public Vector3 cameraRotationBeforeShake;

	/// <summary>
	/// Runs once per action when its delay passes. It resolves actionGameObjectName and
	/// otherObjectName through the loadedObjects cache, falling back to FindCinematicGameObject,
	/// and hands resolved NPCs to custom behaviour. It then performs one-off effects for some
	/// types. Any exception is logged, and the action stays marked as set up.
	/// </summary>
	void SetupAction(ActiveCinematic cinematic, Phase p, Action a)
	{
		try
		{
			a.setup = true;
			//Find the object, is it the player, the scene, or an npc?
			if (a.actionGameObject == null)
			{
				if (a.actionGameObjectName != null)
				{
					if (a.actionGameObjectName != "")
					{
						//Check first if we've loaded the object already for performance reasons
						if (loadedObjects.ContainsKey(cinematic.currentCinematicId + "_" + a.actionGameObjectName) && loadedObjects[cinematic.currentCinematicId + "_" + a.actionGameObjectName] != null)
						{
							a.actionGameObject = loadedObjects[cinematic.currentCinematicId + "_" + a.actionGameObjectName];
						}
						else
						{
							a.actionGameObject = FindCinematicGameObject(cinematic, a.actionGameObjectName);

							if (a.actionGameObject != null)
							{
								if (loadedObjects.ContainsKey(cinematic.currentCinematicId + "_" + a.actionGameObjectName))
								{
									loadedObjects[cinematic.currentCinematicId + "_" + a.actionGameObjectName] = a.actionGameObject;
								}
								else
								{
									loadedObjects.Add(cinematic.currentCinematicId + "_" + a.actionGameObjectName, a.actionGameObject);
								}
							}
						}

						if (a.actionGameObject != null)
						{
							// Marking the actor's NPC for custom behaviour keeps NPC AI from
							// moving it; Deactivate clears the flag for every action's NPC.
							a.actionGameObjectNpc = a.actionGameObject.GetComponent<NPC>();
							if(a.actionGameObjectNpc != null)
							{
								a.actionGameObjectNpc.customBehaviour = true;
							}
						}
					}
				}
			}

			if (a.otherObject == null)
			{
				if (a.otherObjectName != null)
				{
					if (a.otherObjectName != "")
					{
                        //Check first if we've loaded the object already for performance reasons
                        if (loadedObjects.ContainsKey(cinematic.currentCinematicId + "_" + a.otherObjectName) && loadedObjects[cinematic.currentCinematicId + "_" + a.otherObjectName] != null)
                        {
                            a.otherObject = loadedObjects[cinematic.currentCinematicId + "_" + a.otherObjectName];
                        }
                        else
                        {
                            a.otherObject = FindCinematicGameObject(cinematic, a.otherObjectName);

                            if (a.otherObject != null)
                            {
                                if (loadedObjects.ContainsKey(cinematic.currentCinematicId + "_" + a.otherObjectName))
                                {
                                    loadedObjects[cinematic.currentCinematicId + "_" + a.otherObjectName] = a.otherObject;
                                }
                                else
                                {
                                    loadedObjects.Add(cinematic.currentCinematicId + "_" + a.otherObjectName, a.otherObject);
                                }
                            }
                        }

                        // A missing other object is only logged. Later use of it in setup or
                        // per-tick code throws, and the catch blocks handle that.
                        if (a.otherObject == null)
						{
							Debug.Log("Could not find object " + a.otherObjectName + "! phase " + a.actionType.ToString());
						}
					}
				}
			}

			// Relative targets become absolute once, at setup, using the actor's position at that
			// moment. An actor at (10,0,5) with Position "2,0,0" moves to (12,0,5).
			if (a.actionType == ActionTypes.moveObject)
			{
				if (a.relative)
				{
					a.position = a.actionGameObject.transform.position + a.position;
				}
			}
			if (a.actionType == ActionTypes.rotateObjectToLookAtPosition)
			{
				if (a.relative)
				{
					a.position = a.actionGameObject.transform.position + a.position;
				}
			}
			if (a.actionType == ActionTypes.setPosition)
			{
				a.actionGameObject.transform.position = a.position;
			}
			// Teleporting places the object at the other object plus offset immediately; for the
			// camera, it also refreshes the world around the new view.
			if (a.actionType == ActionTypes.teleportToObject)
			{
				a.actionGameObject.transform.position = a.otherObject.transform.position + a.offset;

				if (a.actionGameObjectName == "CinematicCamera")
				{
					//Load imporant stuff
					OpenWorldLoader.instance.CheckAndLoad();
					HouseHandler.instance.CheckAllHouses();
					FenreTo.RayCasterGrid.instance.ForceUpdateMap();
					NPCHandler.instance.CheckVisibleNpcs(true);

					EnvironmentAreaHandler.instance.SpeedUpTransition();
					UI_NPCChatBubbles.instance.DestroyAllChatBubbles();
				}
			}
			else if (a.actionType == ActionTypes.setRotation)
			{
				a.actionGameObject.transform.rotation = Quaternion.Euler(a.rotation);
			}
			else if (a.actionType == ActionTypes.ChangeScene)
			{
			}
			else if (a.actionType == ActionTypes.createProjectile)
			{
				// Fires once at setup from the actor toward the other object plus offset, with
				// speed truncated to an integer.
				ProjectileHandler.instance.CreateSimpleProjectile(a.projectileId, a.actionGameObject.transform.position, a.otherObject.transform.position + a.offset, 0, 0, (int)a.speed);
			}
			else if (a.actionType == ActionTypes.questUpdateAfterSceneChange)
			{
			}
			else if (a.actionType == ActionTypes.setPlayerPosition)
			{
			}
			else if (a.actionType == ActionTypes.setPlayerScene)
			{
			}

			else if (a.actionType == ActionTypes.pause)
			{
				// Stops the run's timers. CheckPauseChecks resumes the run once the current
				// phase's pause checks pass, or ends it after 60 seconds.
				cinematic.paused = true;
			}
			else if (a.actionType == ActionTypes.showShop)
			{
				cinematic.paused = true;
			}
			else if (a.actionType == ActionTypes.InteractWithnpc)
			{
				// Ends the cinematic at once, then starts interaction with the first NPC of type
				// npcId. Any actions left in the phase are not run, because the run is no longer
				// active.
				Deactivate(cinematic);
				NPCHandler.instance.CheckVisibleNpcs(true);
				NPCHandler.instance.InteractWithNpc(NPCHandler.instance.GetNpcByTypeId(a.npcId));
			}
			else if (a.actionType == ActionTypes.LerpCamera)
			{
				// The lerp lasts the whole phase. Its start pose is captured here, and the
				// per-tick code eases from it toward the other object.
				cameraLerpTime = p.time;
				cameraLerpCurrentTime = 0f;

				cameraLerpStartPos = a.actionGameObject.transform.position;
				cameraLerpStartRot = a.actionGameObject.transform.rotation;
			}
			else if (a.actionType == ActionTypes.SlideCamera)
			{
				cameraLerpTime = p.time;
				cameraLerpCurrentTime = 0f;
			}
		}
		catch (Exception e)
		{
			Debug.LogError("Failed to setup action " + a.actionType.ToString() + " (" + e.ToString() + ") in cinematic " + cinematic.currentCinematicId);
		}
    }

	/// <summary>
	/// Rewinds to phase 0 and clears setup, start, finish and delay state on every phase and
	/// action, so all of them set up again. Fields changed while running, such as durations counted
	/// down, relative positions made absolute and phase times set to 0, keep their current values.
	/// </summary>
	public void ResetCinematic(ActiveCinematic cinematic)
    {
		cinematic.currentPhaseTimer = 0f;
		cinematic.currentPhaseIndex = 0;
		
		foreach(Phase p in cinematic.phases)
		{
			p.setup = false;
			
			foreach(Action a in p.actions)
			{
				a.delayTimer = 0f;
				a.setup = false;
				a.actionFinished = false;
				a.actionStarted = false;
			}
		}
    }

	/// <summary>
	/// Drives every active, unpaused run once per physics step; inside FixedUpdate, Time.deltaTime
	/// returns the fixed timestep. Each tick advances the phase timer, sets up actions whose delay
	/// has passed, runs per-tick behaviour for unfinished actions, and ends the phase when its
	/// timer exceeds its time. Exceptions from one run are caught per run.
	/// </summary>
	private void FixedUpdate()
	{
		foreach(ActiveCinematic ac in activeCinematics)
		{
			try
			{
				if(ac.active == true)
				{
					if(ac.paused == false)
					{
						// In debug mode, Escape ends the run, and holding A plays it five times
						// faster.
						if(CBDebug.instance.debug)
						{
							if(Input.GetKey(KeyCode.Escape))
							{
								Deactivate(ac);
							}

							if(Input.GetKey(KeyCode.A))
                            {
								playbackSpeed = 5;
                            } else
                            {
								playbackSpeed = 1;
							}
							
						} else
                        {
							playbackSpeed = 1;
						}

						//Main flow

						Phase phase = ac.phases[ac.currentPhaseIndex];

						// Scaled by playbackSpeed: at speed 5 with a 0.02-second step, the phase
						// timer gains 0.1 seconds per tick.
						ac.currentPhaseTimer += playbackSpeed * Time.deltaTime;

						for(int i = 0; i < phase.actions.Count; i++)
						{
							Action a = phase.actions[i];
							
							if(a.actionFinished == false)
							{
								// Keeps counting after setup; the per-tick block below uses the
								// same delay comparison as its gate.
								a.delayTimer += playbackSpeed * Time.deltaTime;
								
								if(a.setup == false)
								{
									//Delay time for action has passed
									if(a.delayTimer > a.startDelay)
									{
										// Setup requires delayTimer to exceed startDelay strictly.
										// A zero-delay action therefore sets up on the first tick,
										// and Delay 0.25 at a 0.02-second step sets up on about
										// the 13th tick.
										a.setup = true;
										SetupAction(ac, phase, a);

										//Do the actual starting off action
										if(a.actionType == ActionTypes.enableObject)
										{
											// Enables a scene object, such as one inside the
											// hidden container or one disabled by an earlier
											// disableObject.
											a.actionGameObject.SetActive(true);
											a.actionStarted = true;
										} 
										else if(a.actionType == ActionTypes.ClearNpcs)
										{
											// Removes the run's spawned NPCs mid-cinematic, the
											// same way OnCinematicEnd does.
											foreach(NPC npc in ac.cinematicNpcs)
											{
												if(npc != null)
												{
													NPCHandler.instance.RemoveNpc(npc.uniqueId);
												}
											}
											ac.cinematicNpcs.Clear();
											a.actionStarted = true;
										} else if(a.actionType == ActionTypes.SetTarget)
                                        {
											// Makes world streaming follow this object until
											// Deactivate points it back at the player.
											OpenWorldLoader.instance.player = a.actionGameObject.transform;
											a.actionStarted = true;
										} else if(a.actionType == ActionTypes.ShowHandItem)
                                        {
											a.actionStarted = true;
											Unit unit = a.actionGameObject.GetComponent<Unit>();
											if(unit != null)
											{
												// Shows the item for the action's duration; a
												// missing ItemId is passed as an empty string.
												unit.ShowTemporaryHandItem(a.itemId ?? "", a.duration);
											}
										}
										else if(a.actionType == ActionTypes.copyPosRot)
										{
											a.actionStarted = true;

											if(a.actionGameObject == null)
											{
												Debug.Log("actionGameObject null");
											}
											if(a.otherObject == null)
											{
												Debug.Log("otherObject null");
											}
											
											// Snaps the actor to the other object's pose plus
											// offset. For units, the visible model is moved too,
											// including the pathfinder's model offset, so the
											// model does not lag behind.
											a.actionGameObject.transform.rotation = a.otherObject.transform.rotation;
											a.actionGameObject.transform.position = a.otherObject.transform.position + a.offset;

											if(a.actionGameObject.GetComponent<Unit>() != null)
											{
												a.actionGameObject.GetComponent<Unit>().unitModel.transform.position = new Vector3(a.actionGameObject.transform.position.x, 
													a.actionGameObject.transform.position.y, a.actionGameObject.transform.position.z) 
													+ a.actionGameObject.GetComponent<Unit>().pfinder.modelOffset;
											}				
											
											if(a.actionGameObjectName == "CinematicCamera")
											{
												//Load imporant stuff
												OpenWorldLoader.instance.CheckAndLoad();
												HouseHandler.instance.CheckAllHouses();
												FenreTo.RayCasterGrid.instance.ForceUpdateMap();
												NPCHandler.instance.CheckVisibleNpcs(true);

												EnvironmentAreaHandler.instance.SpeedUpTransition();
												UI_NPCChatBubbles.instance.DestroyAllChatBubbles();
											}
										}
										else if(a.actionType == ActionTypes.SlideCamera)
                                        {
											//Load imporant stuff
											OpenWorldLoader.instance.CheckAndLoad();
											HouseHandler.instance.CheckAllHouses();
											FenreTo.RayCasterGrid.instance.ForceUpdateMap();
											NPCHandler.instance.CheckVisibleNpcs(true);

											EnvironmentAreaHandler.instance.SpeedUpTransition();
											UI_NPCChatBubbles.instance.DestroyAllChatBubbles();
										}
										else if(a.actionType == ActionTypes.LerpCamera)
                                        {
											//Load imporant stuff
											OpenWorldLoader.instance.CheckAndLoad();
											HouseHandler.instance.CheckAllHouses();
											FenreTo.RayCasterGrid.instance.ForceUpdateMap();
											NPCHandler.instance.CheckVisibleNpcs(true);

											EnvironmentAreaHandler.instance.SpeedUpTransition();
											UI_NPCChatBubbles.instance.DestroyAllChatBubbles();
										}
										else if(a.actionType == ActionTypes.followPosRot)
                                        {
				                            // Snaps once at setup; the per-tick block repeats the
				                            // snap every tick after that.
				                            a.actionGameObject.transform.rotation = a.otherObject.transform.rotation;
                                            a.actionGameObject.transform.position = a.otherObject.transform.position;
                                        }
                                        else if(a.actionType == ActionTypes.disableObject)
                                        {
											a.actionGameObject.SetActive(false);
											a.actionStarted = true;
										}
										else if(a.actionType == ActionTypes.rotateObject)
										{
											if(a.smooth)
											{
												// Slerp moves a fraction speed × step of the
												// remaining angle; RotateTowards below turns by at
												// most speed degrees per second. With speed 90 and a
												// 0.02-second step, that is 1.8 degrees per tick.
												a.actionGameObject.transform.rotation = Quaternion.Slerp(a.actionGameObject.transform.rotation, Quaternion.Euler(a.rotation), a.speed * playbackSpeed * Time.deltaTime);
											}
											else
											{
												a.actionGameObject.transform.rotation = Quaternion.RotateTowards(a.actionGameObject.transform.rotation, Quaternion.Euler(a.rotation), a.speed * playbackSpeed * Time.deltaTime);
											}
										} 
										else if(a.actionType == ActionTypes.copyRotation)
										{
											a.actionGameObject.transform.rotation = Quaternion.RotateTowards(a.actionGameObject.transform.rotation, a.otherObject.transform.rotation, a.speed * playbackSpeed * Time.deltaTime);
										}
										else if(a.actionType == ActionTypes.setAnimatorVariable)
										{
		                                    Debug.Log("AnimationId");
		                                    // The value is parsed with Convert.ToInt32. The int is
		                                    // set on the first Animator found in the actor or its
		                                    // children, and again on the root's own Animator if it
		                                    // has one.
		                                    if(a.setAnimatorVariableType == "int")
		                                    {
			                                    Debug.Log("int");
												a.actionGameObject.GetComponentInChildren<Animator>().SetInteger(a.setAnimatorVariableName, Convert.ToInt32(a.setAnimatorVariableValue));
												Animator npcAn = a.actionGameObject.GetComponent<Animator>();
												if(npcAn != null)
												{
													npcAn.SetInteger(a.setAnimatorVariableName, Convert.ToInt32(a.setAnimatorVariableValue));
												}
										    }
											// Only the exact type strings "int" and "Trigger" are
											// handled; other types set nothing.
											if(a.setAnimatorVariableType == "Trigger")
											{
												a.actionGameObject.GetComponentInChildren<Animator>().SetTrigger(a.setAnimatorVariableName);
											}
										}
										else if(a.actionType == ActionTypes.setCameraFov)
										{
											// The field of view changes by at most speed degrees
											// per tick toward the target value. This setup path
											// takes the first step and the per-tick code continues.
											CBUI.instance.mainCamera.fieldOfView = Mathf.MoveTowards(CBUI.instance.mainCamera.fieldOfView, a.value , a.speed);
										}
										else if(a.actionType == ActionTypes.CreateChatAtObject)
										{
											// Non-background runs clear all existing bubbles
											// first. A positive Offset y is passed as the bubble's
											// height. The All attribute puts a bubble on every
											// object matching the name; otherwise the bubble goes
											// on the resolved actor only.
											a.actionStarted = true;
											if(!ac.backgroundCinematic)
											{
												UI_NPCChatBubbles.instance.DestroyAllChatBubbles();
											}

											if(a.offset.y > 0)
											{
												if(a.attributes.ContainsKey("All"))
												{
													foreach(GameObject go in FindCinematicGameObjects(ac, a.actionGameObjectName))
													{
														UI_NPCChatBubbles.instance.AddChatBubble(a.text, go.transform, a.offset.y);
													}
												} else
												{
													UI_NPCChatBubbles.instance.AddChatBubble(a.text, a.actionGameObject.transform, a.offset.y);
												}
											} else
											{
												if(a.attributes.ContainsKey("All"))
												{
													foreach(GameObject go in FindCinematicGameObjects(ac, a.actionGameObjectName))
													{
														UI_NPCChatBubbles.instance.AddChatBubble(a.text, go.transform);
													}
												} else
												{
													UI_NPCChatBubbles.instance.AddChatBubble(a.text, a.actionGameObject.transform);
												}
											}
										}
										else if(a.actionType == ActionTypes.playAnimation)
										{
											NPC npc = a.actionGameObject.GetComponent<NPC>();
											EasyAnimator ea = a.actionGameObject.GetComponentInChildren<EasyAnimator>();
											if(ea != null)
											{
												// A speed of 0 plays the animation at normal speed
												// 1.
												ea.PlayAnimation(a.animationId, a.speed == 0 ? 1 : a.speed);
											} else
											{
												Debug.Log("No animator found " + a.actionGameObject.name);
											}

											a.actionStarted = true;
										}
                                        else if(a.actionType == ActionTypes.playGfx)
                                        {
											GFXHandler.instance.PlayEffect(a.gfxId, a.actionGameObject.transform.position + a.offset);
											a.actionStarted = true;
										}
                                        else if(a.actionType == ActionTypes.playFollowingGfx)
                                        {
											GFXHandler.instance.PlayFollowingEffect(a.gfxId, a.actionGameObject.transform);
											a.actionStarted = true;
										} else if(a.actionType == ActionTypes.ResetCinematic)
                                        {
											a.actionStarted = true;
                                        }
                                        else if(a.actionType == ActionTypes.playMainHandGfx)
                                        {
											Debug.Log("Mainhand " + a.gfxTime);
											// A GfxTime of 0 uses the effect's default length.
											if(a.gfxTime != 0)
											{
												GFXHandler.instance.PlayMainHandEffect(a.actionGameObject.transform, a.gfxId, a.gfxTime);
											} else
											{
												GFXHandler.instance.PlayMainHandEffect(a.actionGameObject.transform, a.gfxId);
											}
											a.actionStarted = true;
										}
                                        else if(a.actionType == ActionTypes.playSfx)
                                        {
											AudioHandler.instance.Play2DSound(a.sfxId);
											a.actionStarted = true;
										} 
										else if(a.actionType == ActionTypes.playSfxAt)
                                        {
											// Plays the sound at the actor's position with a range
											// of 12.
											AudioHandler.instance.PlaySound(a.sfxId, a.actionGameObject.transform.position, 12f);
											a.actionStarted = true;
										}
                                        else if(a.actionType == ActionTypes.questUpdate)
										{
											a.actionStarted = true;
											QuestHandler.instance.UpdateQuest(a.questId, a.questPhase);
										}
										else if(a.actionType == ActionTypes.questVarUpdate)
										{
											a.actionStarted = true;
											QuestHandler.instance.SetQuestVar(a.questId, a.questVarId, a.questVarValue);
										}
                                        else if(a.actionType == ActionTypes.navigateToObject)
										{
											a.actionStarted = true;
											// The target is the other object plus offset, snapped
											// to the nearest node of the raycast grid. NPCs get
											// their walk or run animation overridden when
											// animationId is non-zero and move through their own
											// pathfinder. Other actors move through their
											// UnitPathFinder, while the player's speed is set to
											// 2.5 walking or 5 running with the matching
											// animation.
											a.navigationTargetPosition = FenreTo.RayCasterGrid.instance.FindNearestNodePosition(a.otherObject.transform.position + a.offset);

											//Don't move if already close enough
											if(Vector3.Distance(a.actionGameObject.transform.position, a.navigationTargetPosition) > 0.5f)
                                            {
	                                            UnitPathFinder pf = a.actionGameObject.GetComponent<UnitPathFinder>();
	                                            NPC npc = a.actionGameObject.GetComponent<NPC>();

	                                            if(npc != null)
	                                            {
		                                            npc.CancelLookAt();
		                                            if(a.animationId != 0)
		                                            {
			                                            if(a.walk)
			                                            {
				                                            npc.animations.anim_walk = a.animationId;
			                                            } else
			                                            {
				                                            npc.animations.anim_run = a.animationId;
			                                            }
		                                            }
		                                            NPCAI.instance.SetNpcWalking(npc, a.walk);
		                                            npc.pfinder.MoveTo(a.navigationTargetPosition);
	                                            } else
	                                            {
		                                            pf.MoveTo(a.navigationTargetPosition);
		                                            if (a.walk)
		                                            {
			                                            Player.instance.pfinder.SetSpeed(2.5f);
			                                            Player.instance.animations.PlayAnimation(Player.instance.animations.anim_walk);
		                                            } else
		                                            {
			                                            Player.instance.pfinder.SetSpeed(5f);
			                                            Player.instance.animations.PlayAnimation(Player.instance.animations.anim_run);
		                                            }
	                                            }
											} else
                                            {
												Debug.Log("ALready close enough");
											}
										}
                                        else if(a.actionType == ActionTypes.otherAction)
                                        {
											a.actionStarted = true;
											// Runs one of the hard-coded effects in OtherAction,
											// chosen by ActionId.
											OtherAction(a.actionId);
										}
                                        else if(a.actionType == ActionTypes.SetMainCamera)
                                        {
											a.actionStarted = true;
											Debug.Log("Setting maincam " + a.actionGameObject.name);
											// Uses the first Camera found on the actor or its
											// children. Deactivate switches back to the
											// controller's camera.
											CBUI.instance.SetMainCamera(a.actionGameObject.GetComponentInChildren<Camera>());
										}
                                        else if(a.actionType == ActionTypes.Notification)
                                        {
											a.actionStarted = true;
											// A NotificationTime of 0 uses the default
											// notification and its default duration.
											if(a.notificationTime != 0)
											{
												UI_Notifications.instance.ShowDefaultNotification(a.text, a.notificationTime);
											} else
											{
												UI_Notifications.instance.ShowNotification(a.text);
											}
										}
                                        else if(a.actionType == ActionTypes.ShowDialogue)
                                        {
											a.actionStarted = true;
											// Without a resolved actor, the dialogue starts with
											// the player as its object.
											if(a.actionGameObject == null)
											{
												Debug.Log("null actionObject " + a.actionGameObjectName);
                                                DialogueHandler.instance.StartDialogue(a.dialogueNodeId, Player.instance.gameObject);
                                            } else
                                            {
												Debug.Log("not null actionObject " + a.actionGameObject.name);
                                                DialogueHandler.instance.StartDialogue(a.dialogueNodeId, a.actionGameObject);
											}

                                        }
                                        else if(a.actionType == ActionTypes.fadeToBlack)
                                        {
											// Speed is passed to the fade as given; clearFade
											// below passes its speed the same way.
											UI_FadeToBlack.instance.FadeToBlack(a.speed);
											a.actionStarted = true;
										}
                                        else if(a.actionType == ActionTypes.fadeToWhite)
                                        {
											a.actionStarted = true;
										}
                                        else if(a.actionType == ActionTypes.texturePopup)
                                        {
											a.actionStarted = true;
											UI_Notifications.instance.AddPopupTexture(a.textureId, a.textureSize, a.notificationTime);
										}
        								else if(a.actionType == ActionTypes.SpawnNpc)
        								{
											// Spawns NPC type npcId at the actor's position,
											// keeping only its yaw. If this run already spawned
											// that type, nothing is spawned.
											bool spawned = false;
											a.actionStarted = true;
											foreach(NPC n in ac.cinematicNpcs)
											{
												if(n.npcTypeId == a.npcId)
												{
													Debug.Log("NPC " + a.npcId + " already spawned!!!!!");
													spawned = true;
													break;
												}
											}

											if(!spawned)
											{
												NPC newnpc = NPCHandler.instance.SpawnNpc(a.npcId, a.actionGameObject.transform.position);
												newnpc.transform.rotation = Quaternion.Euler(0, a.actionGameObject.transform.eulerAngles.y, 0);
												newnpc.customBehaviour = true;
												ac.cinematicNpcs.Add(newnpc);
											}
        								}
                                        else if(a.actionType == ActionTypes.clearFade)
                                        {
											UI_FadeToBlack.instance.FadeOutOfBlack(a.speed);
											a.actionStarted = true;
										}
										else if(a.actionType == ActionTypes.XMLAction)
                                        {
											// Text holds a CBActions script, which is parsed and
											// executed immediately.
											CBActions.instance.ExecuteCBActions(CBActions.instance.CreateCBActions(a.text));
											a.actionStarted = true;
										}
										else if(a.actionType == ActionTypes.SetParent)
                                        {
											a.actionGameObject.transform.SetParent(a.otherObject.transform);
											a.actionStarted = true;
										}
										else if(a.actionType == ActionTypes.ClearParent)
                                        {
											// Reparents the actor under the GameHandler object
											// rather than to the scene root.
											a.actionGameObject.transform.SetParent(GameHandler.instance.transform);
                                            a.actionStarted = true;
                                        }
										else if(a.actionType == ActionTypes.DisableNpcDistanceCheck)
                                        {
											a.actionGameObject.GetComponent<NPC>().disableDistanceVisibilityCheck = true;
											a.actionStarted = true;
										} else if(a.actionType == ActionTypes.PickUpObject)
                                        {
											a.actionStarted = true;

											// Makes the other object follow the actor's main hand,
											// adding an ObjectFollower if it has none. DropObject
											// destroys that component again.
											ObjectFollower of = a.otherObject.GetComponent<ObjectFollower>();
											if(of == null)
											{
												of = a.otherObject.AddComponent<ObjectFollower>();
											}
											of.objectToFollow = a.actionGameObject.GetComponent<Unit>().GetMainHandTransform();

											
										} else if(a.actionType == ActionTypes.DropObject)
                                        {
											a.actionStarted = true;

											ObjectFollower of = a.otherObject.GetComponent<ObjectFollower>();
											if(of != null)
											{
												Destroy(of);
											}

										} 
                                        else if(a.actionType == ActionTypes.Event)
                                        {
											if (CinematicEvent != null)
											{
												// Listeners receive the run's cinematic id and the
												// integer parsed from the Text attribute.
												CinematicEvent(ac.currentCinematicId, Utils.StringToInt(a.text));
											}
											a.actionStarted = true;
											Debug.Log("event");
										} else if(a.actionType == ActionTypes.rotateObjectYAxisToLookAtObject)
										{
                                            // Finishes every earlier turn of the same type, for
                                            // the same actor and phase, that has already started.
                                            // Only the newest turn then drives the rotation. This
                                            // action's own actionStarted is still false at this
                                            // point, so it is not finished by its own loop.
                                            foreach(Action otherAction in phase.actions)
                                            {
												if(otherAction.actionType == a.actionType && a.actionGameObjectName == otherAction.actionGameObjectName)
                                                {
													if(otherAction.actionStarted)
													{
														otherAction.actionFinished = true;
													}
                                                }
                                            }
                                            if(a.instant)
											{
												// The instant variant faces the target at once,
												// keeping only the yaw so the actor stays upright.
												a.actionGameObject.transform.LookAt(a.otherObject.transform.position);
                                                a.actionGameObject.transform.rotation = Quaternion.Euler(0, a.actionGameObject.transform.eulerAngles.y, 0);
											}
											a.actionStarted = true;
										} else if(a.actionType == ActionTypes.DialogueCamera)
                                        {
											// Places the camera 2 units in front of the target, 1
											// unit to its right and 2.3 units up, then aims 1.1
											// units above the target's origin. For a target at the
											// origin facing +z, the camera sits at (1, 2.3, 2) and
											// looks at (0, 1.1, 0).
											a.actionGameObject.transform.position = a.otherObject.transform.position + (a.otherObject.transform.forward * 2f) + (a.otherObject.transform.right) + new Vector3(0, 2.3f, 0);
											a.actionGameObject.transform.LookAt(a.otherObject.transform.position + new Vector3(0, 1.1f, 0));
											
											//Load imporant stuff
											OpenWorldLoader.instance.CheckAndLoad();
											HouseHandler.instance.CheckAllHouses();
											FenreTo.RayCasterGrid.instance.ForceUpdateMap();
											NPCHandler.instance.CheckVisibleNpcs(true);

											EnvironmentAreaHandler.instance.SpeedUpTransition();
											UI_NPCChatBubbles.instance.DestroyAllChatBubbles();
                                        }
                                    }
								}
								
								//End of setup, one frame loop
								if(a.delayTimer > a.startDelay)
								{
									//Duration actions
									if(a.duration > 0)
									{
										// Counts down in unscaled step time, not playbackSpeed. A
										// duration of 1 lasts about 50 ticks at a 0.02-second
										// step. The per-tick code below still runs on the tick the
										// action finishes.
										a.duration -= Time.deltaTime;
										
										if(a.duration <= 0)
										{
											a.actionFinished = true;
											OnEndAction(a);
										}
									}

									//Active during duration actions
									if(a.actionType == ActionTypes.navigateToObject)
									{
										// Arrival means being within 0.5 units of the grid-snapped
										// target, or a pathfinder that is no longer moving toward
										// it, for example when the path is blocked.
										if(Vector3.Distance(a.actionGameObject.transform.position, a.navigationTargetPosition) < 0.5f || a.actionGameObject.GetComponent<UnitPathFinder>().IsMovingTowardsTarget() == false)
										{
											if(a.endPhaseWhenReachedTarget == true)
											{
												// A phase time of 0 makes the timer check at the end
												// of this tick end the phase.
												phase.time = 0;
											}
											
											//Reset to idle when we did this and have not yet run the cycle where we set this back to idle
											if(a.setAnimatorToIdleAfter == 1 && a.actionFinished == false)
											{
												// actionFinished is set below, so the arrival idle
												// plays only on the first arrival tick.
												Debug.Log("set idle after moving " + a.actionGameObject.name + " (" + a.otherObject.name + ")");

												if(a.actionGameObjectNpc != null)
												{
													a.actionGameObject.GetComponentInChildren<EasyAnimator>().PlayAnimation(a.actionGameObjectNpc.animations.GetIdleAnimation());
												} else
												{
													a.actionGameObject.GetComponentInChildren<EasyAnimator>().PlayAnimation(Player.instance.animations.GetIdleAnimation());
												}
											}
											
											a.actionGameObject.GetComponent<UnitPathFinder>().Stop();
											
											Debug.Log("REACHED TARGET " + a.actionGameObject.name + " (" + a.otherObject.name + ")");
											a.actionFinished = true;
										}
									} else if(a.actionType == ActionTypes.DialogueCamera)
                                    {
										// Applied on every tick until EndPhase restores sway to 1
										// and turns post-processing off.
										CBCameraController.instance.postprocessing.active = true;
										CBCameraController.instance.postprocessing.focusDistance = 2;
										CBCameraController.instance.camerSwaySpeed = 2;
										CBCameraController.instance.camerSwayIntensity = 0.15f;
                                    } else if(a.actionType == ActionTypes.CameraCloseUp)
                                    {
                                        CBCameraController.instance.postprocessing.active = true;
                                        CBCameraController.instance.postprocessing.focusDistance = 2;
                                        CBCameraController.instance.camerSwaySpeed = 2;
                                        CBCameraController.instance.camerSwayIntensity = 0.15f;
                                    }
									else if(a.actionType == ActionTypes.moveObject)
									{
										if(a.smooth)
										{
											// Slerp covers speed × step of the remaining gap each
											// tick; speed 2 at 0.02 seconds covers 4%. MoveTowards
											// moves speed units per second instead, which is 0.04
											// units per tick at that speed.
											a.actionGameObject.transform.position = Vector3.Slerp(a.actionGameObject.transform.position, a.position, a.speed * playbackSpeed * Time.deltaTime);
										}
										else
										{
											a.actionGameObject.transform.position = Vector3.MoveTowards(a.actionGameObject.transform.position, a.position, a.speed * playbackSpeed * Time.deltaTime);
										}

										if(a.endPhaseWhenReachedTarget)
										{
											// Ends the phase once the actor is within 0.1 units of
											// its target position.
											if(Vector3.Distance(a.actionGameObject.transform.position, a.position) < 0.1f)
											{
												phase.time = 0;
												Debug.Log("REACHED TARGET");
											}
										}
									}
									else if(a.actionType == ActionTypes.followPosRot)
									{
										a.actionGameObject.transform.rotation = a.otherObject.transform.rotation;
										a.actionGameObject.transform.position = a.otherObject.transform.position;
									}
									else if(a.actionType == ActionTypes.rotateObject)
									{
										if(a.smooth)
										{
											a.actionGameObject.transform.rotation = Quaternion.Slerp(a.actionGameObject.transform.rotation, Quaternion.Euler(a.rotation), a.speed * playbackSpeed * Time.deltaTime);
										}
										else
										{
											a.actionGameObject.transform.rotation = Quaternion.RotateTowards(a.actionGameObject.transform.rotation, Quaternion.Euler(a.rotation), a.speed * playbackSpeed * Time.deltaTime);
										}
									}
									else if(a.actionType == ActionTypes.copyRotation)
									{
										a.actionGameObject.transform.rotation = Quaternion.RotateTowards(a.actionGameObject.transform.rotation, a.otherObject.transform.rotation, a.speed * playbackSpeed * Time.deltaTime);
									}
									else if(a.actionType == ActionTypes.setCameraFov)
									{
										CBUI.instance.mainCamera.fieldOfView = Mathf.MoveTowards(CBUI.instance.mainCamera.fieldOfView, a.value , a.speed);
									}
									else if(a.actionType == ActionTypes.lookAtObject)
									{
										if(a.smooth)
										{
											// LookAt is used only to compute the target rotation;
											// the old rotation is restored and then lerped toward
											// it by speed × step.
											Quaternion rot = a.actionGameObject.transform.rotation;
											a.actionGameObject.transform.LookAt(a.otherObject.transform.position + a.offset);
											Quaternion wantedRot = a.actionGameObject.transform.rotation;
											a.actionGameObject.transform.rotation = rot;
											a.actionGameObject.transform.rotation = Quaternion.Lerp(a.actionGameObject.transform.rotation, wantedRot, a.speed * playbackSpeed * Time.deltaTime);
										}
										else
										{
											a.actionGameObject.transform.LookAt(a.otherObject.transform.position + a.offset);
										}
									} else if(a.actionType == ActionTypes.rotateObjectYAxisToLookForwardWhileMoving)
                                    {
                                        // Faces the actor along its direction of travel. It looks
                                        // back at the previous sample and adds 180 degrees of yaw,
                                        // then eases at a fixed speed of 5. It samples only after
                                        // moving more than 0.05 units, so a stationary actor keeps
                                        // its facing.
                                        float speed = 5f;
										
                                        if(Vector3.Distance(a.actionGameObject.transform.position, a.previousPosition) > 0.05f)
                                        {
											Quaternion rot = a.actionGameObject.transform.rotation;
											a.actionGameObject.transform.LookAt(a.previousPosition);
											Quaternion wantedRot = Quaternion.Euler(0, a.actionGameObject.transform.localEulerAngles.y + 180f, 0);
											a.actionGameObject.transform.rotation = Quaternion.Slerp(rot, wantedRot, speed * Time.deltaTime);
											// Drops pitch and roll, keeping only the yaw.
											a.actionGameObject.transform.rotation = Quaternion.Euler(0, a.actionGameObject.transform.localEulerAngles.y, 0);
											a.previousPosition = a.actionGameObject.transform.position;
										}
									} else if(a.actionType == ActionTypes.rotateObjectToLookAtObject) {
										if(a.smooth)
										{
											Quaternion rot = a.actionGameObject.transform.rotation;
											a.actionGameObject.transform.LookAt(a.otherObject.transform.position + a.offset);
											Quaternion wantedRot = a.actionGameObject.transform.rotation;
											a.actionGameObject.transform.rotation = rot;
											a.actionGameObject.transform.rotation = Quaternion.Lerp(a.actionGameObject.transform.rotation, wantedRot, a.speed * playbackSpeed * Time.deltaTime);
										} else
										{
											Quaternion rot = a.actionGameObject.transform.rotation;
											
											a.actionGameObject.transform.LookAt(a.otherObject.transform.position + a.offset);
											Quaternion wantedRot = a.actionGameObject.transform.rotation;
											a.actionGameObject.transform.rotation = rot;
											a.actionGameObject.transform.rotation = Quaternion.Lerp(a.actionGameObject.transform.rotation, wantedRot, a.speed * playbackSpeed * Time.deltaTime);
										}
									} else if(a.actionType == ActionTypes.rotateObjectToLookAtPosition)
									{
										if(a.smooth)
										{
											Quaternion rot = a.actionGameObject.transform.rotation;
											a.actionGameObject.transform.LookAt(a.position);
											Quaternion wantedRot = a.actionGameObject.transform.rotation;
											a.actionGameObject.transform.rotation = rot;
											a.actionGameObject.transform.rotation = Quaternion.Lerp(a.actionGameObject.transform.rotation, wantedRot, a.speed * playbackSpeed * Time.deltaTime);
											a.actionGameObject.transform.rotation = Quaternion.Euler(0, a.actionGameObject.transform.localEulerAngles.y, 0);
										}
										else
										{
											Quaternion rot = a.actionGameObject.transform.rotation;
											a.actionGameObject.transform.LookAt(a.position);
											Quaternion wantedRot = a.actionGameObject.transform.rotation;
											a.actionGameObject.transform.rotation = rot;
											a.actionGameObject.transform.rotation = Quaternion.RotateTowards(a.actionGameObject.transform.rotation, wantedRot, a.speed * playbackSpeed * Time.deltaTime);
										}
									} 
									else if(a.actionType == ActionTypes.moveToObject) 
									{
										if(a.smooth)
										{
											a.actionGameObject.transform.position = Vector3.Slerp(a.actionGameObject.transform.position, a.otherObject.transform.position + a.offset, a.speed * playbackSpeed * Time.deltaTime);
										}
										else
										{
											a.actionGameObject.transform.position = Vector3.MoveTowards(a.actionGameObject.transform.position, a.otherObject.transform.position + a.offset, a.speed * playbackSpeed * Time.deltaTime);
										}

										// Arrival is tested within 0.1 units. The offset read from
										// XML is added to the target position.
										if(Vector3.Distance(a.actionGameObject.transform.position, a.otherObject.transform.position + a.offset) < 0.1f)
										{
											if(a.endPhaseWhenReachedTarget)
											{
												phase.time = 0;
											}
											
											//Reset to idle after we did this and if the time of the phase has not passed yet to skip a cycle
											if(a.setAnimatorToIdleAfter == 1)
											{
												// Plays animation 42 on every tick while the actor
												// is within 0.1 units of the target.
												a.actionGameObject.GetComponentInChildren<EasyAnimator>().PlayAnimation(42);
											}
										}
									} else if(a.actionType == ActionTypes.LerpCamera)
									{
										// The normalized time grows by step ÷ phase time and is
										// shaped by the ease curve built in Awake. With a phase
										// Time of 2 and a 0.02-second step, the time rises 0.01
										// per tick; after 50 ticks it reaches 0.5, and the camera
										// is halfway.
										cameraLerpCurrentTime += (Time.deltaTime / cameraLerpTime);

										a.actionGameObject.transform.position = Vector3.Lerp(cameraLerpStartPos, a.otherObject.transform.position, cameraLerpAnimationCurve.Evaluate(cameraLerpCurrentTime));
										a.actionGameObject.transform.rotation = Quaternion.Lerp(cameraLerpStartRot, a.otherObject.transform.rotation, cameraLerpAnimationCurve.Evaluate(cameraLerpCurrentTime));
									}
									else if(a.actionType == ActionTypes.SlideCamera)
									{
										// Lerps the camera controller linearly between the poses
										// of the two objects. Vector3.Lerp and Quaternion.Lerp
										// clamp t to 0..1, so the camera holds at the end pose
										// once the phase time has passed.
										cameraLerpCurrentTime += (Time.deltaTime / cameraLerpTime);
										CBCameraController.instance.transform.position = Vector3.Lerp(a.actionGameObject.transform.position, a.otherObject.transform.position, cameraLerpCurrentTime);
										CBCameraController.instance.transform.rotation = Quaternion.Lerp(a.actionGameObject.transform.rotation, a.otherObject.transform.rotation, cameraLerpCurrentTime);
									} else if(a.actionType == ActionTypes.rotateObjectYAxisToLookAtObject)
									{
										if(a.actionGameObject == null)
										{
											Debug.LogError("actiongameobject " + a.actionGameObjectName + " not found!!!!");
										}
										if(a.otherObject == null)
										{
											Debug.LogError("otherObject " + a.otherObjectName + " not found!!!!");
										}
										
										// An unset speed defaults to 5 for smooth turns, which
										// lerp a fraction per tick, and 250 degrees per second for
										// RotateTowards turns. Both results are flattened to yaw
										// only.
										if(a.smooth)
										{
											if(a.speed == 0)
											{
												a.speed = 5f;
											}
											Quaternion rot = a.actionGameObject.transform.rotation;
											a.actionGameObject.transform.LookAt(a.otherObject.transform.position);
											Quaternion wantedRot = a.actionGameObject.transform.rotation;
											a.actionGameObject.transform.rotation = rot;
											a.actionGameObject.transform.rotation = Quaternion.Lerp(a.actionGameObject.transform.rotation, wantedRot, a.speed * playbackSpeed * Time.deltaTime);
											a.actionGameObject.transform.rotation = Quaternion.Euler(0, a.actionGameObject.transform.eulerAngles.y, 0);
										} else
										{
											if(a.speed == 0)
											{
												a.speed = 250f;
											}
											Quaternion rot = a.actionGameObject.transform.rotation;
											a.actionGameObject.transform.LookAt(a.otherObject.transform.position + a.offset);
											Quaternion wantedRot = a.actionGameObject.transform.rotation;
											a.actionGameObject.transform.rotation = rot;
											a.actionGameObject.transform.rotation = Quaternion.RotateTowards(a.actionGameObject.transform.rotation, wantedRot, a.speed * playbackSpeed * Time.deltaTime);
											a.actionGameObject.transform.rotation = Quaternion.Euler(0, a.actionGameObject.transform.eulerAngles.y, 0);
										}
									}
								}
							}
						}

						// When the phase ends, EndPhase runs and the timer resets. The index then
						// advances past every phase whose checks fail. Running past the last phase
						// deactivates the run. For example, with 3 phases, ending phase 1 while
						// phase 2's checks fail gives index 3, which is beyond 2, so the run is
						// deactivated.
						if (ac.currentPhaseTimer > phase.time)
						{
							EndPhase(phase);
							
							ac.currentPhaseTimer = 0f;
							
							do
							{
								ac.currentPhaseIndex += 1;
								
								if(ac.currentPhaseIndex > ac.phases.Count - 1)
								{
									foreach(Phase phaasse in ac.phases)
                                    {
										phaasse.setup = false;
                                    }
									
									ac.currentPhaseIndex = 0;
									Deactivate(ac);
									break;
								}

								phase = ac.phases[ac.currentPhaseIndex];
							} while(CBActions.instance.CheckCBChecks(phase.generatedChecks, this) == false);

							// The phase just entered pauses at once if its pause checks fail;
							// CheckPauseChecks then resumes or times out the run.
							if (CBActions.instance.CheckCBChecks(phase.generatedPauseChecks, this) == false)
							{
								ac.paused = true;
							} else
                            {
								ac.paused = false;
							}
						}

						if (!ac.paused && !ac.started)
						{
							ac.started = true;
						}
					}
				}
			}
			catch (Exception ex)
			{
				// When an error occurs, a background run is simply ended. A non-background run
				// shows "Loading..." when its error timer is at zero, and keeps adding step time
				// on each failing tick. Once the timer exceeds 3 seconds, about 151 failing ticks
				// at 0.02 seconds, the run is ended and started again from its XML.
				if(ac.backgroundCinematic == true)
                {
					Deactivate(ac);
				} else
                {
					if(ac.resetOnErrorTimer <= 0f)
                    {
						UI_Notifications.instance.ShowDefaultNotification("Loading...", 3f);
                    }

					Debug.Log("Cinematic " + ac.currentCinematicId + " error, phase " + ac.currentPhaseIndex + " , error: " + ex.ToString());
					ac.resetOnErrorTimer += Time.deltaTime;
					if (ac.resetOnErrorTimer > 3f)
					{
						ac.resetOnErrorTimer = 0;
						foreach (Phase phaasse in ac.phases)
						{
							phaasse.setup = false;
						}

						ac.currentPhaseIndex = 0;
						Deactivate(ac);
						StartCinematic(ac.currentCinematicId);
					}
				}
            }
		}
	}

	/// <summary>
	/// Hard-coded side effects selected by ActionId; ids without a case do nothing.
	/// </summary>
	void OtherAction(int actionId)
	{
		//Close opening the bridge
		if(actionId == 1)
		{
			TutorialBlockedBridge.instance.Toggle(true);
		} else if(actionId == 3)
        {
			QuestHandler.instance.UpdateQuest(73, 999);
			QuestHandler.instance.UpdateQuest(14, 1);
			UI_Inventory.instance.RemoveItem(222, 1);
			UI_Inventory.instance.RemoveItem(242, 1);
			UI_Inventory.instance.RemoveItem(225, 1);
			UI_Inventory.instance.RemoveItem(240, 3);
			UI_Inventory.instance.RemoveItem(241, 1);
        } else if(actionId == 4)
        {
			QuestHandler.instance.UpdateQuest(14, 3);
        } else if(actionId == 5)
        {
			UI_CharacterCreation.instance.Activate();
        } else if(actionId == 7)
        {
			Player.instance.SetHealth(1f);
        }
	}

	/// <summary>
	/// Resolves a name in priority order. "Player" and "CinematicCamera" come first, then this
	/// run's spawned NPCs by exact name, then any object in the container, matched regardless of
	/// case and including inactive ones, then the handler's active NPCs by exact name. Returns null
	/// if nothing matches.
	/// </summary>
	public GameObject FindCinematicGameObject(ActiveCinematic cinematic, string n)
	{
		if(n == "Player")
		{
			return Player.instance.gameObject;
		}
		
		if(n == "CinematicCamera")
		{
			return CBCameraController.instance.gameObject;
		}

		foreach(NPC npc in cinematic.cinematicNpcs)
		{
			if(npc != null)
			{
				if(npc.gameObject.name == n)
				{
					return npc.gameObject;
				}
			}
		}

		//LETTERCASE something something, fast fix
		foreach(Transform to in cinematic.currentCinematicContainer.GetComponentsInChildren<Transform>(true))
		{
			if(to.gameObject.name.ToLower() == n.ToLower())
			{
				return to.gameObject;
			}
		}

		foreach(NPC np in NPCHandler.instance.activeNpcs)
		{
			if(np != null)
			{
				if(np.gameObject.name == n)
				{
					return np.gameObject;
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Searches the same sources as FindCinematicGameObject but collects every match instead of
	/// stopping at the first, so one object can appear twice when it matches more than one source.
	/// Used by CreateChatAtObject with the All attribute.
	/// </summary>
	public List<GameObject> FindCinematicGameObjects(ActiveCinematic cinematic, string n)
	{
		List<GameObject> returnObjects = new List<GameObject>();
		if(n == "Player")
		{
			returnObjects.Add(Player.instance.gameObject);
		}
		
		if(n == "CinematicCamera")
		{
			returnObjects.Add(CBCameraController.instance.gameObject);
		}

		foreach(NPC npc in cinematic.cinematicNpcs)
		{
			if(npc != null)
			{
				if(npc.gameObject.name == n)
				{
					returnObjects.Add(npc.gameObject);
				}
			}
		}

		foreach(Transform to in cinematic.currentCinematicContainer.GetComponentsInChildren<Transform>(true))
		{
			if(to.gameObject.name.ToLower() == n.ToLower())
			{
				returnObjects.Add(to.gameObject);
			}
		}

		foreach(NPC n2 in NPCHandler.instance.activeNpcs)
		{
			if(n2 != null)
			{
				if(n2.gameObject.name == n)
				{
					returnObjects.Add(n2.gameObject);
				}
			}
		}

		return returnObjects;
	}

	/// <summary>
	/// The cache is keyed by "&lt;cinematicId&gt;_&lt;name&gt;". It persists across runs, so a
	/// later run of the same cinematic reuses objects resolved earlier for as long as they still
	/// exist.
	/// </summary>
	public Dictionary<string, GameObject> loadedObjects = new Dictionary<string, GameObject>();
}
