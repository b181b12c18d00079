/*
 * Runs the identifier loaders on a throwaway data folder and checks the C# class the generator
 * writes from them. The loaders read their XML while GAME_DATA_PATH points at the folder. The
 * folder is removed before the generator runs, so the generated text comes only from what the
 * loaders kept in memory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Assets.Scripts.GenCode;
using Xunit;

[Collection("Engine")]
public class DataListGeneratorTests
{
    [Fact]
    public void WritesTheIdClassFromTheLoaders()
    {
        string dir = Path.Combine(Path.GetTempPath(), "datalists-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(dir, "Data/XMLs"));
        File.WriteAllText(Path.Combine(dir, "Data/XMLs/NPCInfo.xml"), "<npcs><npc id=\"3\" name=\"Old Man\"/><npc id=\"12\" name=\"Goblin (King)\"/></npcs>");
        File.WriteAllText(Path.Combine(dir, "Data/XMLs/Maps.xml"), "<maps><map name=\"Town\" sceneid=\"3,4\"/></maps>");
        string old = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", dir);
        var loaders = new List<IIdentLoader> { new LoaderNpcs(), new LoaderMaps() };
        try
        {
            loaders.ForEach(l => l.LoadIdents());
        }
        finally
        {
            // Restored and removed in finally, so a failed load does not leave the variable
            // pointing at a deleted folder.
            Environment.SetEnvironmentVariable("GAME_DATA_PATH", old);
            Directory.Delete(dir, true);
        }

        var gen = new DataListGenerator();
        gen.Session = new Dictionary<string, object> { ["m_className"] = "DataLists", ["m_loaders"] = loaders };
        // Session must be set before Initialize, which reads the class name and the loaders from
        // it.
        gen.Initialize();
        string text = gen.TransformText();

        Assert.Contains("public static class DataLists {", text);
        Assert.Contains("\tpublic class Npcs{", text);
        Assert.Contains("public static readonly int _3 = 3;", text);
        // After the id, the spaces and parentheses in a name become underscores: "Goblin (King)"
        // with id 12 gives _12_Goblin_King_.
        Assert.Contains("public static readonly int _12_Goblin_King_ = 12;", text);
        Assert.Contains("/// <summary>Old Man</summary>", text);
        // The map's sceneid "3,4" becomes a Vector2 field named from both numbers and the map's
        // name.
        Assert.Contains("public static readonly UnityEngine.Vector2 _3x4_Town = new UnityEngine.Vector2(3,4);", text);
        Assert.EndsWith("}\r\n", text);
    }
}
