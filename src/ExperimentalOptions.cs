/*
 * Keeps a JSON-serialised Options object in Application.dataPath/Data/Options/experimental.txt.
 * Start loads the file, or writes defaults when it is missing. On the first Update, ApplyOptions
 * clamps and saves, so the file is rewritten once after startup.
 */
using UnityEngine;

public class ExperimentalOptions : MonoBehaviour
{
    public static ExperimentalOptions instance;
    public Options options;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        Load();
    }

    private bool lateStart;
    void Update()
    {
        // The flag makes this branch run once, one frame after Start has loaded the options.
        if(!lateStart)
        {
            lateStart = true;
            ApplyOptions();
        }
    }

    void Load()
    {
        if (System.IO.File.Exists(Application.dataPath + "/Data/Options/experimental.txt"))
        {
            string json = System.IO.File.ReadAllText(Application.dataPath + "/Data/Options/experimental.txt");
            // JsonUtility fills only the fields present in the file; the rest keep their defaults.
            options =  JsonUtility.FromJson<Options>(json);
        }
        else
        {
            SetDefault();
            Save();
        }
    }

    void Save()
    {
        // Creates any missing folders, then replaces the file with the current options written as
        // one line of JSON.
        if (!System.IO.Directory.Exists(Application.dataPath + "/Data"))
        {
            System.IO.Directory.CreateDirectory(Application.dataPath + "/Data");
        }

        if(!System.IO.Directory.Exists(Application.dataPath + "/Data/Options"))
        {
            System.IO.Directory.CreateDirectory(Application.dataPath + "/Data/Options");
        }

        if(System.IO.File.Exists(Application.dataPath + "/Data/Options/experimental.txt"))
        {
            System.IO.File.Delete(Application.dataPath + "/Data/Options/experimental.txt");
        }

        System.IO.StreamWriter writer = System.IO.File.CreateText(Application.dataPath + "/Data/Options/experimental.txt");
        writer.WriteLine(JsonUtility.ToJson(options));
        writer.Close();
    }

    public void SetOptionsFromUI()
    {
        options = new Options();
    }

    public void SetDefault()
    {
        options = new Options();
    }

    public void ApplyOptions()
    {
        ClampOptions();
        Save();
    }

    private void ClampOptions()
    {

    }

    [System.Serializable]
    public class Options
    {}
}
