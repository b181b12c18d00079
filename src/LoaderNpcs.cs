/// <summary>
/// Reads NPCInfo.xml and makes one Ident per child of the npcs root, with the numeric id as text,
/// the CodeTransform of the NPC name and the kind "npc". The interface members for custom names and
/// values return false or empty strings. LoadIdents appends to the list without clearing it.
/// </summary>
public class LoaderNpcs : Assets.Scripts.GenCode.IIdentLoader
{
    private System.Collections.Generic.List<Assets.Scripts.LoaderEntity.Ident> idents = new System.Collections.Generic.List<Assets.Scripts.LoaderEntity.Ident>();

    public System.Collections.Generic.List<Assets.Scripts.LoaderEntity.Ident> GetIdents()
    {
        return idents;
    }

    public string GetNameSubclass()
    {
        return "Npcs";
    }

    public void LoadIdents()
    {
        UnityEngine.TextAsset textAsset = new UnityEngine.TextAsset(System.IO.File.ReadAllText(System.IO.Path.Combine(UnityEngine.Application.dataPath, "Data/XMLs/NPCInfo.xml")));
        System.Xml.XmlDocument document = new System.Xml.XmlDocument();
        document.XmlResolver = null;
        document.LoadXml(textAsset.text);
        foreach (System.Xml.XmlNode node in document["npcs"].ChildNodes)
        {
            NPCHandler.NPCTemplate template = new NPCHandler.NPCTemplate();
            // A missing id becomes 0 through the local helper, so several NPCs without ids would
            // share the id "0".
            template.typeId = getXmlInt(node, "id");
            // Unlike the id, a missing name attribute throws here.
            template.npcName = node.Attributes["name"].Value;
            idents.Add(new Assets.Scripts.LoaderEntity.Ident(template.typeId.ToString(), new Assets.Scripts.GenCode.CodeTransform().Trans(template.npcName), "npc"));
        }
    }

    public bool CustomVarName()
    {
        return false;
    }

    public string MakeVarName(Assets.Scripts.LoaderEntity.Ident ident)
    {
        return "";
    }

    public bool HasCustomValue()
    {
        return false;
    }

    public string CustomValueString()
    {
        return "";
    }

    public string CustomValue(Assets.Scripts.LoaderEntity.Ident ident)
    {
        return "";
    }

    private int getXmlInt(System.Xml.XmlNode node, string value)
    {
        return getXmlInt(node, value, 0);
    }

    private int getXmlInt(System.Xml.XmlNode node, string value, int defaultValue)
    {
        if (node.Attributes[value] != null)
        {
            // Convert.ToInt32 throws a FormatException on text that is not a number; only a
            // missing attribute falls back to the default.
            return System.Convert.ToInt32(node.Attributes[value].Value);
        }
        return defaultValue;
    }
}
