/// <summary>
/// Reads Maps.xml and makes one Ident per map, using the sceneid text as the id and the
/// CodeTransform of the name. It reports a custom variable name and a custom UnityEngine.Vector2
/// value, both built from that id. LoadIdents appends to the list without clearing it.
/// </summary>
public class LoaderMaps : Assets.Scripts.GenCode.IIdentLoader
{
    private System.Collections.Generic.List<Assets.Scripts.LoaderEntity.Ident> idents = new System.Collections.Generic.List<Assets.Scripts.LoaderEntity.Ident>();

    public System.Collections.Generic.List<Assets.Scripts.LoaderEntity.Ident> GetIdents()
    {
        return idents;
    }

    public string GetNameSubclass()
    {
        return "Maps";
    }

    public void LoadIdents()
    {
        UnityEngine.TextAsset textAsset = new UnityEngine.TextAsset(System.IO.File.ReadAllText(System.IO.Path.Combine(UnityEngine.Application.dataPath, "Data/XMLs/Maps.xml")));
        System.Xml.XmlDocument document = new System.Xml.XmlDocument();
        document.XmlResolver = null;
        document.LoadXml(textAsset.text);
        foreach (System.Xml.XmlNode node in document["maps"].ChildNodes)
        {
            MapsHandler.Map map = new MapsHandler.Map();
            // A map without a name or sceneid attribute throws here, because the missing
            // attribute's indexer returns null before .Value is read.
            map.name = node.Attributes["name"].Value;
            string sceneId = node.Attributes["sceneid"].Value ?? "";
            idents.Add(new Assets.Scripts.LoaderEntity.Ident(sceneId, new Assets.Scripts.GenCode.CodeTransform().Trans(map.name), "shop"));
        }
    }

    public string MakeVarName(Assets.Scripts.LoaderEntity.Ident ident)
    {
        try
        {
            // Commas become 'x', so the id "12,7" with the name Town gives "_12x7_Town". Any
            // exception falls back to the CodeTransform of the id.
            return "_" + ident.id.Replace(',', 'x') + "_" + ident.name;
        }
        catch
        {
            return "_" + new Assets.Scripts.GenCode.CodeTransform().Trans(ident.id) + "_" + ident.name;
        }
    }

    public bool CustomVarName()
    {
        return true;
    }

    public bool HasCustomValue()
    {
        return true;
    }

    public string CustomValueString()
    {
        return "UnityEngine.Vector2";
    }

    public string CustomValue(Assets.Scripts.LoaderEntity.Ident ident)
    {
        // The id text is pasted in as constructor arguments, so "12,7" yields "new
        // UnityEngine.Vector2(12,7)"; the sceneid must therefore be two comma-separated numbers.
        return "new UnityEngine.Vector2(" + ident.id + ")";
    }
}
