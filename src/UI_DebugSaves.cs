/*
 * A debug window for exporting and importing a save through a single JSON file under
 * Application.dataPath/Data. ToggleWindow builds or destroys the window. Save first calls
 * SaveHandler.SaveGame and then writes the current save, renamed to the input field's text, as
 * JSON. Load parses that file, appends it to SaveHandler's save list and saves again. inputField
 * is assigned only in SetupWindow, so writing a debug save relies on the window having been built.
 */
using UnityEngine;
using LUI;

public class UI_DebugSaves : MonoBehaviour
{
	public static UI_DebugSaves instance;

	public bool active;
	public LUIRect container;
	LUI_Image image_windowbackground;

	public LUI_InputField inputField;
	private void Awake()
	{
		instance = this;
	}

	void Start()
	{
		LUI.LUI_Core.instance.Setup();
	}

	public void ToggleWindow(object[] vars)
	{

		ToggleWindow();
	}
	/// <summary>
	/// Each toggle either rebuilds the window from scratch or destroys it, so no window state,
	/// including the typed name, survives closing.
	/// </summary>
	public void ToggleWindow()
	{
		active = !active;

		if (active)
		{
			SetupWindow();
        }
        else
        {
			if (container != null)
			{
				container.Destroy();
			}
		}

	}


	public void SetupWindow()
	{

		LUI.LUI_Core.instance.Setup();
		// Any existing window is destroyed first, so SetupWindow can also be called directly
		// without creating a duplicate.
		if (container != null)
		{
			container.Destroy();
		}

		container = LUI_Core.instance.AddEmptyContainer("Debugsave");

		image_windowbackground = LUI.LUI_Core.instance.AddImage(12, LUI.Position.center, LUI.Position.center, Vector2.zero, new Vector2(600, 450), container.GetParentTransform());
		// Turning on raycastTarget lets the background catch pointer input over the window's area.
		image_windowbackground.image.raycastTarget = true;

		LUI_Image lui_topBar = LUI.LUI_Core.instance.AddImage(111, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(0, 0), new Vector2(600, 40), image_windowbackground.GetParentTransform());
		lui_topBar.SetImageColor(Color.cyan);

		LUI.LUI_Core.AddText(20, TextAnchor.MiddleCenter, LUI.Position.topMiddle, LUI.Position.topMiddle, Vector2.zero, new Vector2(300, 45), lui_topBar.GetParentTransform(), "DebugSaves");

		// The close button calls the object[] overload of ToggleWindow; since the window is open
		// at that point, the toggle closes it.
		LUI.LUI_Core.instance.AddButton("Common/button_close", "", 0, LUI.Position.topRight, LUI.Position.topRight, new Vector2(-5, -5), new Vector2(35, 35), ToggleWindow, null, lui_topBar.GetParentTransform());
		LUI.LUI_Core.AddText(TextAnchor.MiddleCenter, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(0, -5), new Vector2(200, 50), image_windowbackground, "Save name:");

		inputField = LUI.LUI_Core.instance.AddInputField(LUI.Position.topMiddle, LUI.Position.topMiddle, new Vector2(0, -50), new Vector2(400, 50), image_windowbackground.GetParentTransform(), TextAnchor.UpperLeft);

		LUI.LUI_Core.instance.AddButton("Save", LUI.Position.bottomLeft, LUI.Position.bottomLeft, new Vector2(0, 0), new Vector2(50, 30), Save, null, image_windowbackground);
		LUI.LUI_Core.instance.AddButton("Load", LUI.Position.bottomLeft, LUI.Position.bottomLeft, new Vector2(50, 0), new Vector2(50, 30), Load, null, image_windowbackground);

	}

	void Save(object[] vars)
    {
		SaveHandler.instance.SaveGame();
		WriteDebugSave();
	}

	public void WriteDebugSave()
	{
		// The name is swapped only for serialization and restored right after, so the live save
		// keeps its own name while the file carries the typed one.
		string saveNameOld = SaveHandler.instance.currentSave.saveName;
		SaveHandler.instance.currentSave.saveName = inputField.GetText();
		string json = JsonUtility.ToJson(SaveHandler.instance.currentSave);
		SaveHandler.instance.currentSave.saveName = saveNameOld;
		// The file is deleted and recreated, so each export fully replaces the previous one.
		if (System.IO.File.Exists(Application.dataPath + "/Data/DebugSave.txt"))
		{
			System.IO.File.Delete(Application.dataPath + "/Data/DebugSave.txt");
		}
		System.IO.StreamWriter streamWriter = System.IO.File.CreateText(Application.dataPath + "/Data/DebugSave.txt");
		UI_Notifications.instance.ShowNotification("saved to " + Application.dataPath + "/Data/DebugSave.txt");
		streamWriter.WriteLine(json);
		streamWriter.Close();
	}

	public void Load(object[] vars)
    {
		string path = Application.dataPath + "/Data/DebugSave.txt";

		if (System.IO.File.Exists(path))
		{
			// The loaded save is appended as an extra entry in SaveHandler.saves rather than
			// merged into currentSave, and SaveGame then runs with it in the list.
			SaveHandler.Save save = JsonUtility.FromJson<SaveHandler.Save>(System.IO.File.ReadAllText(path));
			SaveHandler.instance.saves.Add(save);
			UI_Notifications.instance.ShowNotification("Loaded " + save.saveName);
			SaveHandler.instance.SaveGame();
		}
		else
		{
			UI_Notifications.instance.ShowNotification(path + " not found!!!");

		}
	}

	// Update is called once per frame
	void Update()
	{

	}

}
