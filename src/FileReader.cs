/*
 * Reads plain-text data files from the Data folder under Application.dataPath. Most readers return
 * all lines of one fixed file, or null when the file is missing. DevBuild only tests whether a
 * flag file exists, and GameVersion returns the first line or an empty string. The loot and NPC
 * spawner readers merge the lines of every file named after a scene coordinate.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Linq;

public class FileReader : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; the instance readers are used through this static field.
    /// </summary>
    public static FileReader instance;

    private void Awake()
    {
        instance = this;
    }
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public string[] ReadAudioClipSettings()
    {
        string path = Application.dataPath + "/Data/audiosettings.txt";

        if (File.Exists(path))
        {
            return File.ReadAllLines(path);
        }

        return null;
    }

    /// <summary>
    /// Static, so it works before any FileReader exists; the file's content is never read, only its
    /// presence.
    /// </summary>
    public static bool DevBuild()
    {
        string path = Application.dataPath + "/Data/devbuild.txt";

        if (File.Exists(path))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Only the first line of version.txt is returned; a missing file gives an empty string.
    /// </summary>
    internal string GameVersion()
    {
        string path = Application.dataPath + "/Data/version.txt";

        if (File.Exists(path))
        {
            return File.ReadAllLines(path)[0];
        }

        return "";
    }

    public string[] ReadStartingTraits()
    {
        string path = Application.dataPath + "/Data/startingtraits.txt";

        if (File.Exists(path))
        {
            return File.ReadAllLines(path);
        }

        return null;
    }

    public string[] ReadStartingItems()
    {
        string path = Application.dataPath + "/Data/startingitems.txt";

        if (File.Exists(path))
        {
            return File.ReadAllLines(path);
        }

        return null;
    }

    public string[] ReadArtisanOrders()
    {
        string path = Application.dataPath + "/Data/artisanorders.txt";

        if (File.Exists(path))
        {
            return File.ReadAllLines(path);
        }

        return null;
    }

    /// <summary>
    /// Same read as the other readers but returned as a List; still null when the file is missing.
    /// </summary>
    internal List<string> ReadDeathTips()
    {
        string path = Application.dataPath + "/Data/deathtips.txt";

        if (File.Exists(path))
        {
            return File.ReadAllLines(path).ToList();
        }

        return null;
    }

    internal string[] ReadMusicSettings()
    {
        string path = Application.dataPath + "/Data/audiomusicsettings.txt";

        if (File.Exists(path))
        {
            return File.ReadAllLines(path);
        }

        return null;
    }

    internal string[] ReadAnimationSettings()
    {
        string path = Application.dataPath + "/Data/animationsettings.txt";

        if (File.Exists(path))
        {
            return File.ReadAllLines(path);
        }

        return null;
    }

    internal string[] ReadAmbienceSettings()
    {
        string path = Application.dataPath + "/Data/audioambiencesettings.txt";

        if (File.Exists(path))
        {
            return File.ReadAllLines(path);
        }

        return null;
    }



    /// <summary>
    /// Files for loot spawners start with "ls".
    /// </summary>
    public string[] ReadLootSpawners(Vector2 scene)
    {
        return ReadSpawnerFiles(scene, "ls");
    }

    /// <summary>
    /// Files for NPC spawners start with "ns".
    /// </summary>
    public string[] ReadNpcSpawners(Vector2 scene)
    {
        return ReadSpawnerFiles(scene, "ns");
    }

    /// <summary>
    /// Null when the Spawners folder is missing or no matching file has lines. Otherwise the lines
    /// of all matching files are concatenated in the order GetFiles returns them.
    /// </summary>
    private string[] ReadSpawnerFiles(Vector2 scene, string prefix)
    {
        string pathFolder = Path.Combine(Application.dataPath, "Data", "Spawners");
        if (!Directory.Exists(pathFolder))
        {
            return null;
        }

        // The cast truncates toward zero, e.g. (3.7, 4.2) becomes 3 and 4, giving "ns_3_4".
        int x = (int)scene.x;
        int y = (int)scene.y;
        string likelyFilename = string.Format("{0}_{1}_{2}", prefix, x, y);

        List<string> allLines = new List<string>();

        // The wildcard pattern also matches longer names, which the loop below filters.
        var files = Directory.GetFiles(pathFolder, likelyFilename + "*.txt");
        foreach (string file in files)
        {
            // make sure we don't match a longer filename (ns_3_4 could otherwise also match ns_3_41)
            string filename = Path.GetFileNameWithoutExtension(file);
            if (filename.Length == likelyFilename.Length)
            {
                allLines.AddRange(File.ReadAllLines(file));
            }
            else
            {
                // After the base name only '_' or '-' may follow, so "ns_3_4_a" and "ns_3_4-b" are
                // read.
                char sep = filename[likelyFilename.Length];
                if (sep == '_' || sep == '-')
                {
                    allLines.AddRange(File.ReadAllLines(file));
                }
            }
        }

        if (allLines.Count > 0)
        {
            return allLines.ToArray();
        }

        return null;
    }
}
