/*
 * Loads, applies and saves the online settings, an enableOnline value and a player name, as JSON
 * in Data/Options/online.txt under Application.dataPath. Awake publishes the instance and Start
 * loads the file, or writes defaults when it is missing. The first Update calls ApplyOptions, so
 * settings are applied only after loading.
 */
using System.IO;
using Steamworks;
using UnityEngine;

public class OnlineOptions : MonoBehaviour
{
	[System.Serializable]
	public class Options
	{
		public int enableOnline;

		public string onlineName;
	}

	public static OnlineOptions instance;

	public Options options;

	private bool lateStart;

	private void Awake()
	{
		instance = this;
	}

	private void Start()
	{
		Load();
	}

	private void Update()
	{
		if (!lateStart)
		{
			lateStart = true;
			ApplyOptions();
		}
	}

	private void Load()
	{
		if (File.Exists(Application.dataPath + "/Data/Options/online.txt"))
		{
			string json = File.ReadAllText(Application.dataPath + "/Data/Options/online.txt");
			options = JsonUtility.FromJson<Options>(json);
		}
		else
		{
			SetDefault();
			Save();
		}
		// Dev builds force enableOnline to 2 in memory. The Save in ApplyOptions later writes that
		// value to disk.
		if (GameHandler.devBuild)
		{
			options.enableOnline = 2;
		}
	}

	private void Save()
	{
		if (!Directory.Exists(Application.dataPath + "/Data"))
		{
			Directory.CreateDirectory(Application.dataPath + "/Data");
		}
		if (!Directory.Exists(Application.dataPath + "/Data/Options"))
		{
			Directory.CreateDirectory(Application.dataPath + "/Data/Options");
		}
		if (File.Exists(Application.dataPath + "/Data/Options/online.txt"))
		{
			// The old file is deleted and rewritten, so it holds a single JSON line of the current
			// options.
			File.Delete(Application.dataPath + "/Data/Options/online.txt");
		}
		StreamWriter streamWriter = File.CreateText(Application.dataPath + "/Data/Options/online.txt");
		streamWriter.WriteLine(JsonUtility.ToJson(options));
		streamWriter.Close();
	}

	public void SetOptionsFromUI()
	{
		// Reads straight from the UI controls and does not save. The values reach disk when
		// ApplyOptions runs next.
		options = new Options
		{
			enableOnline = (int)UI_Options.instance.online_slider_enableOnline.GetValue(),
			onlineName = UI_Options.instance.online_inputField_onlineName.GetText()
		};
		if (NetworkHandler.instance != null) NetworkHandler.instance.selectedShardName = UI_Options.instance.online_inputField_shardName.GetText();
		Debug.Log("set " + options.onlineName);
	}

	public void SetDefault()
	{
		options = new Options
		{
			enableOnline = 1,
			onlineName = "Rothar"
		};
		// UI_Options.instance itself must exist here. Only the individual controls are
		// null-checked.
		if (UI_Options.instance.online_slider_enableOnline != null)
		{
			UI_Options.instance.online_slider_enableOnline.SetValue(options.enableOnline);
		}
		if (UI_Options.instance.online_inputField_onlineName != null)
		{
			UI_Options.instance.online_inputField_onlineName.SetText(options.onlineName);
		}
	}

	public void ApplyOptions()
	{
		ClampOptions();
		if (NetworkPlayersHandler.instance != null)
		{
			NetworkPlayersHandler.instance.localPlayerName = options.onlineName;
			// If the name still equals the SetDefault value and Steam is initialized, the Steam
			// persona name replaces it in both the handler and options. The saved file then keeps
			// the persona name.
			if (SteamManager.Initialized && NetworkPlayersHandler.instance.localPlayerName == "Rothar")
			{
				NetworkPlayersHandler.instance.localPlayerName = SteamFriends.GetPersonaName();
				options.onlineName = SteamFriends.GetPersonaName();
			}
		}
		Save();
	}

	private void ClampOptions()
	{
	}
}
