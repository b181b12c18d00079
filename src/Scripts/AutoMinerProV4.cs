/*
 * Runs text macros that drive the player through a scripted sequence of Actions and Conditions.
 * LoadMacro turns a Resources text asset into that ordered list of phases, and Update walks
 * currentPhaseIndex through it. Update runs each Action once, then waits on each Condition until
 * it holds, either by polling it or by being told through TriggerCondition; a one-second cooldown
 * separates steps. A condition that stays unmet re-runs the preceding Action, and repeated failure
 * restarts the macro. OnGUI draws the macro list, the queue, the current phase and a run log.
 * StartMacro must have run before active is set, since Update and TriggerCondition read
 * currentScript without a null check.
 */
using Assets.Scripts;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Scripts
{
	public class AutoMinerProV4 : MonoBehaviour
	{

		public List<Script> scripts = new List<Script>();
		/// <summary>
		/// Filled from the Resources "Macros" folder when the list is empty or Refresh is pressed
		/// in OnGUI.
		/// </summary>
		public List<string> scriptNames = new List<string>();
		/// <summary>
		/// Macro names waiting to run; Update starts index 0 and removes it when nextInQueueTimer
		/// runs out.
		/// </summary>
		public List<string> scriptQueue = new List<string>();

		public static void RecordLine(string s)
		{
		}

		[Serializable]
		public class Script
		{
			/// <summary>
			/// Where did we get this from, set on load
			/// </summary>
			internal string id;
			public List<Phase> phases = new List<Phase>();
		}

		/// <summary>
		/// Keys and values come straight from "key=value" tokens of a macro line; the getters index
		/// the dictionary directly, so a missing key throws KeyNotFoundException, which
		/// ExecuteAction catches but CheckCondition and TriggerCondition do not.
		/// </summary>
		[Serializable]
		public class Phase
		{
			public string GetVariable(string var) { return variables[var]; }
			public int GetVariableInt(string var) { return variables[var].StringToInt(); }
			public Vector3 GetVariableV3(string var) { return variables[var].StringToVector3(); }
			public Dictionary<string, string> variables = new Dictionary<string, string>();
		}

		[Serializable]
		public class Action : Phase
		{
			public ActionType actionType;
		}

		[Serializable]
		public class Condition : Phase
		{
			public ConditionType conditionType;
		}

		/// <summary>
		/// Issues one player command per action type, reading its parameters from the phase
		/// variables "pos", "id" or "text". Any exception from a lookup or conversion is caught and
		/// reported in chat, so a failed action still counts as run and Update advances past it.
		/// </summary>
		void ExecuteAction(Action currentAction)
		{
			UI_Chatbox.instance.AddChatMessage("A " + currentAction.actionType.ToString(), UI_Chatbox.MessageType.system);
			try
			{

				if (currentAction.actionType == ActionType.Move)
				{
					Player.instance.commands.AddCommand(new PlayerCommands.Command_Move { inputPosition = currentAction.GetVariableV3("pos"), overrideQueue = true });
				}
				else if (currentAction.actionType == ActionType.InteractNpc)
				{
					Player.instance.interact.StartInteractCommand(GetNpc(currentAction.GetVariableInt("id")));
				}
				else if (currentAction.actionType == ActionType.DialogueOption)
				{
					DialogueHandler.instance.PlayerPickOption(currentAction.GetVariableInt("id"));
				}
				else if (currentAction.actionType == ActionType.Attack)
				{
					Player.instance.commands.AddCommand(new PlayerCommands.Command_Attack { overrideQueue = true, target = GetNpc(currentAction.GetVariableInt("id")) });

				}
				else if (currentAction.actionType == ActionType.InteractObject)
				{
					Player.instance.interact.StartInteractCommand(GetInteractable(currentAction.GetVariableV3("pos")));
				}
				else if (currentAction.actionType == ActionType.Command)
				{
					UI_DevConsole.instance.Command(currentAction.GetVariable("text"));
				}
				else if (currentAction.actionType == ActionType.LootItem)
				{
					// Every bag whose itemId matches is passed to StartInteractCommand in turn,
					// not just the first one found.
					foreach (var item in LootHandler.instance.lootBags)
					{
						if (item != null && item.itemId == currentAction.GetVariableInt("id"))
						{
							Player.instance.interact.StartInteractCommand(item);
						}
					}
				}
				else if (currentAction.actionType == ActionType.UseItem)
				{
					UI_Inventory.instance.StartUsingItem(UI_Inventory.instance.FindSlotByItemId(currentAction.GetVariableInt("id")));
				}
				else if (currentAction.actionType == ActionType.EquipItem)
				{
					Player.instance.equipment.EquipItem(currentAction.GetVariableInt("id"));
				}
				else if (currentAction.actionType == ActionType.FollowNpc)
				{
					// Moves once to where the NPC stands at this moment; it does not keep tracking
					// the NPC afterwards.
					Player.instance.commands.AddCommand(new PlayerCommands.Command_Move { inputPosition = GetNpc(currentAction.GetVariableInt("id")).transform.position, overrideQueue = true });
				}
			}
			catch
			{
				UI_Chatbox.instance.AddChatMessage("Failed to execute " + currentAction.actionType.ToString(), UI_Chatbox.MessageType.system);
			}
			
		}

		/// <summary>
		/// Polled every ready frame by Update. Only PlayerPosition, Dialogue, AchievementUnlocked
		/// and QuestComplete can pass here; the other condition types always return false and
		/// advance only through TriggerCondition.
		/// </summary>
		bool CheckCondition(Condition currentCondition)
		{
			if (currentCondition.conditionType == ConditionType.PlayerPosition && Utils.DistanceToPlayer(currentCondition.GetVariableV3("pos")) < 1)
			{
				return true;
			}

			else if (currentCondition.conditionType == ConditionType.Dialogue && UI_Dialogue.instance.active)
			{
				return true;
			}
			else if (currentCondition.conditionType == ConditionType.AchievementUnlocked && AchievementHandler.instance.unlockedAchievements.Contains(currentCondition.GetVariable("ach")))
			{
				return true;
			}
			else if (currentCondition.conditionType == ConditionType.QuestComplete && QuestHandler.instance.getQuestPhase(currentCondition.GetVariableInt("id")) == 999)
			{
				if (UI_QuestComplete.instance.active)
				{
					UI_QuestComplete.instance.Close(null);
				}
				return true;
			}

			return false;
		}

		/// <summary>
		/// Called from game events with event data in vars. vars[0] must be an int for NpcKilled,
		/// InteractNpc, LootItem and CinematicEnd, and a Vector3 for InteractObject, or the cast
		/// throws. Nothing happens unless the current phase is a Condition of the same type.
		/// </summary>
		public void TriggerCondition(ConditionType conditionType, params object[] vars)
		{
			if (active && currentScript.phases.ElementAtOrDefault(currentPhaseIndex) is Condition currentPhase)
			{
				if (currentPhase.conditionType == conditionType)
				{
					bool conditionMet = false;

					//NPC KILLED CONDITION
					if (conditionType == ConditionType.NpcKilled && currentPhase.GetVariableInt("id") == (int)vars[0])
					{
						conditionMet = true;
					}

					else if (conditionType == ConditionType.InteractObject && Vector3.Distance((Vector3)vars[0], currentPhase.GetVariableV3("pos")) < 1f)
					{
						conditionMet = true;
					}

					else if (conditionType == ConditionType.InteractNpc && (int)vars[0] == currentPhase.GetVariableInt("id"))
					{
						conditionMet = true;
					}

					else if (conditionType == ConditionType.LootItem && (int)vars[0] == currentPhase.GetVariableInt("id"))
					{
						conditionMet = true;

					}
					else if (conditionType == ConditionType.CinematicEnd && (int)vars[0] == currentPhase.GetVariableInt("id"))
					{
						conditionMet = true;

					}
					if (conditionMet)
					{
						currentPhaseIndex++;
						cooldown = 1f;
					}
				}
			}
		}

		/// <summary>
		/// Scans every Transform in every loaded scene, inactive ones included, and compares
		/// squared distances to avoid a square root. Returns the nearest Interactable, or null when
		/// there is none, so the work grows with scene size on each call.
		/// </summary>
		public Interactable GetInteractable(Vector3 position)
		{
			Interactable nearest = null;
			float nearestDistSq = float.PositiveInfinity;

			for (int i = 0; i < UnityEngine.SceneManagement.SceneManager.sceneCount; i++)
			{
				var scene = UnityEngine.SceneManagement.SceneManager.GetSceneAt(i);

				if (!scene.isLoaded)
					continue;

				foreach (var root in scene.GetRootGameObjects())
				{
					var transforms = root.GetComponentsInChildren<Transform>(true);

					foreach (var t in transforms)
					{
						var cand = t.GetComponent<Interactable>();

						if (cand == null)
							continue;

						float distSq = (t.position - position).sqrMagnitude;

						if (distSq < nearestDistSq)
						{
							nearestDistSq = distSq;
							nearest = cand;
						}
					}
				}
			}

			return nearest;
		}

		/// <summary>
		/// Prefers NPCs of type v within 20 units of the player and picks one at random. It falls
		/// back to NPCHandler's lookup by type id only when none is near.
		/// </summary>
		NPC GetNpc(int v)
        {
			List<NPC> npcs = new List<NPC>();

			foreach (NPC item in NPCHandler.instance.GetNearbyNpcs(Player.instance, 20))
			{
				
				if (item.npcTypeId == v)
				{
					npcs.Add(item);
				}
			}

			if (npcs.Count == 0)
			{
				npcs.Add(NPCHandler.instance.GetNpcByTypeId(v));
			}

			return npcs.PickRandomItemFromList();
		}
		/// <summary>
		/// True while a macro is stepping through its phases; Play and StopMacro clear it.
		/// </summary>
		public bool active;
		/// <summary>
		/// Gates both the GUI panels and the queue countdown in Update.
		/// </summary>
		public bool showMenu;
		public static AutoMinerProV4 instance;
		void Awake()
		{
			instance = this;
		}


		/// <summary>
		/// Loads "Macros/&lt;name&gt;" from Resources; if the asset is not found, reading .text
		/// throws.
		/// </summary>
		public string ReadMacroFile(string macroName)
		{
			return Resources.Load<TextAsset>("Macros/" + macroName).text;
		}

		/// <summary>
		/// Each line is split on spaces: the first token "a" or "c" picks Action or Condition, the
		/// second names the type, and every token containing '=' becomes a variable. Lines with any
		/// other first token add no phase. A key repeated on one line makes Dictionary.Add throw.
		/// For example, "c NpcKilled id=12" becomes a NpcKilled Condition with id "12".
		/// </summary>
		public Script LoadMacro(string text)
		{
			string[] instructions = text.Split('\n');
			Script script = new Script();
			script.phases = new List<Phase>();

			foreach (string instruction in instructions)
			{
				string[] parts = instruction.Split(' ');
				string instructionType = parts[0];
				Dictionary<string, string> variables = new Dictionary<string, string>();

				// Parse the variables from the rest of the line
				foreach (string part in parts)
				{
					if (part.Contains("="))
					{
						// The value runs to the end of the line so spaces survive, but later
						// tokens are still scanned. For example, "a Command text=give x=1" stores
						// text "give x=1" and also x "1".
						if (part.Split('=')[0] == "text")
						{
							var var = "text";
							//get all the rest of the string till \n
							string text1 = instruction.Substring(instruction.IndexOf("text=") + "text=".Length);


							variables.Add(var, text1);


						}
						else
						{
							// Only the text between the first and second '=' is kept, so "k=a=b"
							// stores "a".
							variables.Add(part.Split('=')[0], part.Split('=')[1]);
						}

					}

				}

				if (instructionType == "a")
				{
					Action action = new Action { actionType = StringToActionType(parts[1]), variables = variables };
					script.phases.Add(action);
					// Move and InteractNpc get an extra Condition that shares the same variables,
					// so the next phase waits until the player is within 1 unit of pos or the NPC
					// interaction is reported.
					if (action.actionType == ActionType.Move)
					{
						Condition condition = new Condition { conditionType = ConditionType.PlayerPosition, variables = variables };
						script.phases.Add(condition);
					}
					else if (action.actionType == ActionType.InteractNpc)
					{
						Condition condition = new Condition { conditionType = ConditionType.InteractNpc, variables = variables };
						script.phases.Add(condition);
					}
				}
				else if (instructionType == "c")
				{
					Condition condition = new Condition { conditionType = StringToConditionType(parts[1]), variables = variables };
					script.phases.Add(condition);
				}
			}
			return script;
		}
		void Update()
		{
			// The queue countdown only advances while the menu is shown, so hiding the menu pauses
			// a pending start.
			if (showMenu)
			{
				if (nextInQueueTimer > 0)
				{
					nextInQueueTimer -= Time.deltaTime;

					if (nextInQueueTimer <= 0)
					{
						if (scriptQueue.Count > 0)
						{
							StartMacro(scriptQueue[0]);
							scriptQueue.RemoveAt(0);
						}
					}
				}
			}

			if (active)
			{
				if (cooldown <= 0)
				{


					if (currentScript.phases.ElementAtOrDefault(currentPhaseIndex) is Action currentAction)
					{
						ExecuteAction(currentAction);
						currentPhaseIndex++;
						cooldown = 1;
						// Gives the following Condition 3 seconds before its first retry.
						retryPreviousActionTimer = 3;
					}
					else if (currentScript.phases.ElementAtOrDefault(currentPhaseIndex) is Condition currentCondition)
					{
						if (CheckCondition(currentCondition))
						{
							currentPhaseIndex++;
							cooldown = 1;
							actionRetryCounter = 0;
						}
						else
						{
							// Counts down only on frames where the cooldown has already run out,
							// so the 3-second clock covers condition polling only.
							retryPreviousActionTimer -= Time.deltaTime;
							if (retryPreviousActionTimer <= 0)
							{
								retryPreviousActionTimer = 3;

								actionRetryCounter++;

								UI_Chatbox.instance.AddChatMessage("Retrying previous action", UI_Chatbox.MessageType.system);

								// Every retry adds 3 seconds, so a condition unmet for about 18
								// seconds (six retries) restarts the macro at phase 0. With the
								// index at 0, the retry below then finds no previous Action.
								if (actionRetryCounter > 5)
								{
									actionRetryCounter = 0;
									UI_Chatbox.instance.AddChatMessage("FAILED!!! reset", UI_Chatbox.MessageType.system);
									active = true;
									currentPhaseIndex = 0;

									macroRetryCounter++;
									// After a second restart the macro is dropped only if names
									// are still queued; with an empty queue it keeps restarting.
									if (macroRetryCounter > 1)
									{
										if (scriptQueue.Count > 0)
										{
											nextInQueueTimer = 5f;
											currentPhaseIndex = 0;
											active = false;
											log += "[" + currentScript.id + " FAILED] \n";
											UI_Notifications.instance.ShowNotification("Macro Failed.... moving on");
											UI_Chatbox.instance.AddChatMessage("Macro Failed.... moving on!!", UI_Chatbox.MessageType.system);

										}
									}


								}

								// Only an Action directly before the waiting Condition is re-run;
								// a Condition that follows another Condition re-runs nothing.
								if (currentPhaseIndex > 0 && currentScript.phases[currentPhaseIndex - 1] is Action previousAction)
								{
									ExecuteAction(previousAction);
								}
							}
						}
					}




					// Checked after every advance here; a last phase met in TriggerCondition leaves
					// the index past the end, which reads as no phase, until this check.
					if (currentPhaseIndex > currentScript.phases.Count - 1)
					{
						currentPhaseIndex = 0;
						active = false;
						log += "[" + currentScript.id + " OK] \n";
						UI_Notifications.instance.ShowNotification("FINISHED!!!!!!!!!!!!");
						UI_Chatbox.instance.AddChatMessage("AutoMiner FINISHED!!!!!!!!", UI_Chatbox.MessageType.system);

						if (scriptQueue.Count > 0)
						{
							// Leaves a 5-second gap, shown in the GUI, before Update starts the
							// next queued macro.
							nextInQueueTimer = 5f;
						}
						else
						{
							UI_Notifications.instance.ShowNotification("QUEUE FINISHED!!!!!!!!!!!!");
							UI_Chatbox.instance.AddChatMessage("AutoMiner QUEUE FINISHED!!!!!!!!", UI_Chatbox.MessageType.system);
							Debug.Log(log);

							string bugReport = ":mag: :mechanical_arm: :robot: :mega: BOT REPORT :exclamation: :exclamation: :exclamation: \n" + log;
							// The report goes out only when Log was toggled on; logging is
							// switched off after every queue end either way.
							if (loggingEnabled)
							{
								NetworkRequester.instance.SendBugReport(bugReport, "");
							}
							loggingEnabled = false;
						}

					}

				}
				else
				{
					cooldown -= Time.deltaTime;
				}
			}
		}

		internal void ToggleMenu()
		{
			showMenu = !showMenu;
		}

		public int currentPhaseIndex;
		private ActionType StringToActionType(string actionString)
		{
			// Matching ignores case; an unknown name throws ArgumentException out of LoadMacro.
			return (ActionType)Enum.Parse(typeof(ActionType), actionString, true);
		}

		private ConditionType StringToConditionType(string conditionString)
		{
			return (ConditionType)Enum.Parse(typeof(ConditionType), conditionString, true);
		}

		public float nextInQueueTimer;
		public Script currentScript;
		public float retryPreviousActionTimer;
		public int actionRetryCounter;
		public int macroRetryCounter;

		/// <summary>
		/// Activates and loads the named macro from phase 0. Clearing the player's command queue
		/// keeps earlier commands from running alongside the macro; the retry counters are not
		/// reset here.
		/// </summary>
		internal void StartMacro(string s)
		{
			showMenu = true;
			active = true;
			currentPhaseIndex = 0;
			currentScript = LoadMacro(ReadMacroFile(s));

			currentScript.id = s;

			UI_Chatbox.instance.AddChatMessage("AutoMiner Started '" + s + "'", UI_Chatbox.MessageType.system);
			Player.instance.commands.ForceClearCommands();
		}
		/// <summary>
		/// Zeroing nextInQueueTimer also cancels a pending queued start.
		/// </summary>
		internal void StopMacro()
		{
			active = false;
			nextInQueueTimer = 0;
			currentPhaseIndex = 0;
			UI_Chatbox.instance.AddChatMessage("AutoMiner Stopped", UI_Chatbox.MessageType.system);
			Player.instance.commands.ForceClearCommands();
		}


		public enum ActionType
		{
			Move,
			InteractNpc,
			DialogueOption,
			Attack,
			InteractObject,
			LootItem,
			Command,
			UseItem,
			EquipItem,
			FollowNpc,
		}

		public enum ConditionType
		{
			PlayerPosition,
			Dialogue,
			NpcKilled,
			InteractObject,
			LootItem,
			AchievementUnlocked,
			InteractNpc,
			QuestComplete,
			CinematicEnd,
		}
		public float cooldown;

		public Vector2 scrollView_Scripts;
		public Vector2 scrollView_Queue;
		public Vector2 scrollView_log;

		/// <summary>
		/// Draws four 200x250 panels around the screen midpoint. At a width of 1920 the midpoint is
		/// 960, so the script list starts at x 660, the status panel at 860, the queue at 1060 and
		/// the log at 1260.
		/// </summary>
		private void OnGUI()
		{

			if (showMenu)
			{
				float screenWidth = Screen.width / 2;


				float windowWidth = 200;
				float windowHeight = 250;
				Rect windowRect = new Rect(screenWidth - windowWidth / 2 - windowWidth, 50, windowWidth, windowHeight);

				GUI.DrawTexture(windowRect, Resources.Load<Texture2D>("Editor/WindowBg"));

				GUILayout.BeginArea(windowRect);

				scrollView_Scripts = GUILayout.BeginScrollView(scrollView_Scripts, GUILayout.Width(200), GUILayout.Height(200));

				foreach (var script in scriptNames)
				{
					GUILayout.BeginHorizontal();

					if (GUILayout.Button(script))
					{
						StartMacro(script);
					}
					if (GUILayout.Button("Q", GUILayout.MaxWidth(30)))
					{
						scriptQueue.Add(script);
						Player.instance.commands.ForceClearCommands();
					}

					GUILayout.EndHorizontal();
				}

				GUILayout.EndScrollView();

				// When the list is empty the Refresh button is skipped and assets are reloaded on
				// every frame until some are found.
				if (scriptNames.Count == 0 || GUILayout.Button("Refresh"))
				{
					// Get all TextAssets in the "Macros" folder
					TextAsset[] textAssets = Resources.LoadAll<TextAsset>("Macros");

					// Convert array of TextAssets to list
					scriptNames = textAssets.Select(textAsset => textAsset.name).ToList();

				}

				// Appends every name again, so pressing it twice queues each macro twice.
				if (GUILayout.Button("Queue all"))
				{
					foreach (var script in scriptNames)
					{
						scriptQueue.Add(script);

					}
				}

				GUILayout.EndArea();

				windowWidth = 200;
				windowHeight = 250;
				Rect windowRect2 = new Rect(screenWidth - windowWidth / 2 + windowWidth, 50, windowWidth, windowHeight);

				GUI.DrawTexture(windowRect2, Resources.Load<Texture2D>("Editor/WindowBg"));

				GUILayout.BeginArea(windowRect2);

				scrollView_Queue = GUILayout.BeginScrollView(scrollView_Queue, GUILayout.Width(200), GUILayout.Height(200));

				foreach (var script in scriptQueue)
				{
					// Starts that macro at once but leaves its name in the queue.
					if (GUILayout.Button(script))
					{
						StartMacro(script);
					}
				}

				GUILayout.EndScrollView();

				// Play does not start a macro directly, and none runs during the wait: Update picks
				// the first queued name once the 2-second timer runs out.
				if (GUILayout.Button("Play"))
				{
					log = "";
					nextInQueueTimer = 2f;
					active = false;
					Player.instance.commands.ForceClearCommands();

				}

				if (loggingEnabled)
				{
					GUI.color = Color.green;
				}
				if (GUILayout.Button("Log"))
				{
					loggingEnabled = !loggingEnabled;
				}
				GUI.color = Color.white;

				if (GUILayout.Button("Clear"))
				{
					scriptQueue.Clear();
				}

				GUILayout.EndArea();

				windowWidth = 200;
				windowHeight = 250;
				Rect windowRect3 = new Rect(screenWidth - windowWidth / 2, 50, windowWidth, windowHeight);
				var labelStyle = new GUIStyle(GUI.skin.label);
				labelStyle.fontSize = 24;

				GUI.DrawTexture(windowRect3, Resources.Load<Texture2D>("Editor/WindowBg"));
				GUILayout.BeginArea(windowRect3);
				Rect logoRect = new Rect(0, 0, windowWidth, 100);
				var texture = Resources.Load<Texture2D>("Editor/AutoMinerProV4");

				GUI.DrawTexture(logoRect, texture);


				GUILayout.Space(100);

				// Phase details show only while a macro runs and no queued start is counting down.
				if (active && nextInQueueTimer <= 0)
				{
					if (GUILayout.Button("stoppp"))
					{
						StopMacro();
					}

					GUILayout.Label("Current phase: " + currentPhaseIndex.ToString(), labelStyle);
					// A last phase met in TriggerCondition reads as no phase until Update resets
					// currentPhaseIndex to 0.
					if (currentScript.phases.ElementAtOrDefault(currentPhaseIndex) is Action a)
					{
						GUILayout.Label("A: " + a.actionType, labelStyle);
						foreach (var item2 in a.variables)
						{
							GUILayout.Label(item2.Key + "-" + item2.Value);
						}
					}
					else if (currentScript.phases.ElementAtOrDefault(currentPhaseIndex) is Condition c)
					{
						GUILayout.Label("C: " + c.conditionType, labelStyle);
						foreach (var item2 in c.variables)
						{
							GUILayout.Label(item2.Key + "-" + item2.Value);
						}
					}

				}

				if (nextInQueueTimer > 0 && scriptQueue.Count > 0)
				{
					GUILayout.Label("Next macro: " + scriptQueue[0], labelStyle);
					// The "#.#" format drops a leading zero, so 0.5 seconds shows as ".5".
					GUILayout.Label("Starting in " + nextInQueueTimer.ToString("#.#"), labelStyle);
				}

				GUILayout.EndArea();




				DrawLog();

			}
		}
		/// <summary>
		/// Collects one "[id OK]" or "[id FAILED]" line per finished macro; Play clears it.
		/// </summary>
		string log = "";
		private bool loggingEnabled;

		/// <summary>
		/// Draws the log panel 400 units to the right of the status panel, one label per line of
		/// log.
		/// </summary>
		private void DrawLog()
		{
			float screenWidth = Screen.width / 2;



			float windowWidth = 200;
			float windowHeight = 250;
			Rect windowRect = new Rect(screenWidth - windowWidth / 2 + (windowWidth * 2), 50, windowWidth, windowHeight);

			GUI.DrawTexture(windowRect, Resources.Load<Texture2D>("Editor/WindowBg"));

			GUILayout.BeginArea(windowRect);

			scrollView_log = GUILayout.BeginScrollView(scrollView_log, GUILayout.Width(200), GUILayout.Height(200));

			foreach (var s in log.Split('\n'))
			{
				GUILayout.Label(s);
			}

			GUILayout.EndScrollView();

			GUILayout.EndArea();
		}
	}
}
