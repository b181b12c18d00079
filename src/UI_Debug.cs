/*
 * Shows a debug overlay while CBDebug.instance.debug is on. Every 0.25 s a text block is rebuilt
 * from player, camera, save, play time, audio, NPC, pathing and cinematic state. Each frame, an
 * FPS sample is recorded at most every 0.1 s into a rolling window of 100, which OnGUI plots
 * alongside the latest value and the median. When the flag turns off, the text is cleared once.
 */
using System.Collections.Generic;
using UnityEngine;
using static NPCHandler;

public class UI_Debug : MonoBehaviour
{
	public static UI_Debug instance;


	public float debugTimer;
	/// <summary>
	/// Records whether the text is currently shown, so the clear in the else branch runs once per
	/// switch-off instead of on every tick.
	/// </summary>
	private bool active;
	private LUI.LUI_Text t;
	/// <summary>
	/// Rolling FPS samples, one per 0.1 s interval and capped at 100 entries, which covers about
	/// the last ten seconds.
	/// </summary>
	private List<float> fpsHistory = new List<float>();
	public LUI.LUIRect container;
	private float lastUpdateTime = 0;

	private void Awake()
	{
		instance = this;
	}

	void Start()
	{
		LUI.LUI_Core.instance.Setup();

		container = LUI.LUI_Core.instance.AddEmptyContainer("Debug");
		// Update1000 runs four times a second despite its name.
		InvokeRepeating("Update1000", 0, 0.25f);
		SetupWindow();
	}

	private void Update1000()
	{

		if (CBDebug.instance.debug)
		{
			active = true;

			string txt = "";
			txt += "PlayerPos: " + Player.instance.transform.position.ToString() + "\n";
			txt += "PlayerMap: " + Utils.GetMapPos(Player.instance.transform.position).ToString() + "\n";
			txt += "CameraRot: x: " + ((int)CBCameraController.instance.transform.eulerAngles.x).ToString() + " y: " + ((int)CBCameraController.instance.transform.eulerAngles.y).ToString() + "\n";


			if (SaveHandler.instance.currentSave != null)
			{
				txt += "Save: " + SaveHandler.instance.currentSave.saveName + "\n";
			}

			txt += "Session Time: " + ((int)debugTimer).ToString() + " (" + ((int)(debugTimer / 60)).ToString() + " mins)\n";
			txt += "Playytime: " + GameHandler.instance.playTime + " (" + ((int)(GameHandler.instance.playTime / 60f)).ToString() + " mins)\n";
			txt += "Mouse: " + Input.mousePosition.ToString() + "\n";
			txt += "Active npcs: " + NPCHandler.instance.activeNpcs.Count.ToString() + "\n";
			txt += "Sfx count: " + AudioHandler.instance.soundCounter.ToString() + "(" + AudioHandler.instance.averageSfxPer5sec.ToString() + ")\n";
			txt += "Target fps: " + Application.targetFrameRate + "\n";
			txt += "paths per second: " + FenreTo.RayCasterGrid.instance.pathsPerSecond + "\n";

			if (CinematicMaster3000.instance.CinematicActive()) {
				CinematicMaster3000.ActiveCinematic activeCinematic = CinematicMaster3000.instance.GetActiveCinematic();
				txt += "Cinematics:\n";
				txt += "   Cinematic ID: " + activeCinematic.currentCinematicId + "\n";
				txt += "   Phase ID: " + activeCinematic.currentPhaseIndex + "\n";
				txt += "   Phase name: " + activeCinematic.phases[activeCinematic.currentPhaseIndex].name + "\n";
				// The "#.#" format drops trailing zeros and leading zeros, so 12.34 prints as
				// "12.3" and 0.4 as ".4".
				txt += "   Time: " + activeCinematic.currentPhaseTimer.ToString("#.#") + "/" + activeCinematic.phases[activeCinematic.currentPhaseIndex].time + "\n";
				txt += "   CamPos: " + CBCameraController.instance.cam.transform.position.ToString() + "\n";
				txt += "   CamMap: " + Utils.GetMapPos(CBCameraController.instance.cam.transform.position).ToString() + "\n";
			}

			t.SetText(txt);
			t.BringToTop();
		}
		else
		{
			if (active)
			{
				active = false;
				if (t != null)
				{
					t.SetText("");
				}
			}

		}
	}

	private void SetupWindow()
	{
		t = LUI.LUI_Core.AddText(TextAnchor.UpperLeft, LUI.Position.topLeft, LUI.Position.topLeft, Vector2.zero, new Vector2(1000, 1000), container, "");
	}

	void Update()
	{
		// Accumulates frame time since this component began updating; this is the session time
		// shown in the text.
		debugTimer += 1f * Time.deltaTime;

        if (Time.time - lastUpdateTime >= 0.1f) // 100ms interval
        {
           // Each sample is the instantaneous FPS of the current frame, not an average over the
           // interval; for example, 1 / 0.016 ≈ 62.5.
           fpsHistory.Add(1/Time.deltaTime);

            if (fpsHistory.Count > 100)
            {
                fpsHistory.RemoveAt(0);
            }

            lastUpdateTime = Time.time;
        }
	}

    void OnGUI()
    {
		if (CBDebug.instance.debug)
		{
			try {
				float graphWidth = 200f;
				float graphHeight = 100f;
				float graphX = 250f;
				float graphY = 10f;

				GUI.Box(new Rect(graphX, graphY, graphWidth, graphHeight), "");
				float dotSize = 20f;

				for (int i = 0; i < fpsHistory.Count; i++)
				{
					float fps = fpsHistory[i];
					// Samples are spread evenly across the 200 px width, so with 100 samples each
					// step is 2 px.
					float x = graphX + ((i)*(graphWidth/fpsHistory.Count));
					
					// Maps 0–100 FPS onto the box height. At 50 FPS, y = 10 + 100 - 50 = 60, the
					// middle of the box; values above 100 are drawn above the box.
					float y = graphY + graphHeight - fps * graphHeight / 100f;
					GUI.Label(new Rect(5+x - dotSize / 2f, y - dotSize / 2f, dotSize, dotSize), ".");
				}

				float f = fpsHistory.Count > 0 ? fpsHistory[fpsHistory.Count-1] : 0;
				// The value labelled "Avg" is the median of the window, not the mean.
				float m = CalculateMedian(fpsHistory);
				GUI.Label(new Rect(graphX + graphWidth + 5, graphY, 100, 20), string.Format(" {0:N2}",f));
				GUI.Label(new Rect(graphX + graphWidth + 5, graphY+20, 100, 20), string.Format("Avg {0:N2}", m));
			}
			catch { }

		}

	}

	private float CalculateMedian(List<float> numbers)
	{
		// Sorting a copy keeps fpsHistory in time order for the graph. Example: {30, 60, 40, 50}
		// sorts to {30, 40, 50, 60}, mid = 2, result (40 + 50) / 2 = 45; with three items, the
		// middle one is returned. An empty list makes mid - 1 negative and throws, which the catch
		// in OnGUI absorbs.
		List<float> sortedNumbers = new List<float>(numbers);
		sortedNumbers.Sort();

		int mid = sortedNumbers.Count / 2;

		if (sortedNumbers.Count % 2 == 0)
		{
			return (sortedNumbers[mid - 1] + sortedNumbers[mid]) / 2f;
		}
		else
		{
			return sortedNumbers[mid];
		}
	}

}
