/// <summary>
/// Reads Quests.xml and makes one Ident per child of the quests root, with the quest id as text,
/// the CodeTransform of the quest name and the kind "quest". The custom name and value members
/// return false or empty strings. LoadIdents appends without clearing.
/// </summary>
public class LoaderQuests : Assets.Scripts.GenCode.IIdentLoader
{
    private System.Collections.Generic.List<Assets.Scripts.LoaderEntity.Ident> idents = new System.Collections.Generic.List<Assets.Scripts.LoaderEntity.Ident>();

    public System.Collections.Generic.List<Assets.Scripts.LoaderEntity.Ident> GetIdents()
    {
        return idents;
    }

    public string GetNameSubclass()
    {
        return "Quests";
    }

    public void LoadIdents()
    {
        UnityEngine.TextAsset textAsset = new UnityEngine.TextAsset(System.IO.File.ReadAllText(System.IO.Path.Combine(UnityEngine.Application.dataPath, "Data/XMLs/Quests.xml")));
        System.Xml.XmlDocument document = new System.Xml.XmlDocument();
        document.XmlResolver = null;
        document.LoadXml(textAsset.text);
        foreach (System.Xml.XmlNode node in document["quests"].ChildNodes)
        {
            QuestHandler.Quest quest = new QuestHandler.Quest();
            // The attribute is required here: a missing one throws on .Value, and text that is not
            // a number throws in Convert.ToInt32.
            quest.questId = System.Convert.ToInt32(node.Attributes["id"].Value);
            quest.questName = node.Attributes["name"].Value;
            // Passing the id through int normalises its text, so "054" is stored as "54".
            idents.Add(new Assets.Scripts.LoaderEntity.Ident(quest.questId.ToString(), new Assets.Scripts.GenCode.CodeTransform().Trans(quest.questName), "quest"));
        }
    }

    public string MakeVarName(Assets.Scripts.LoaderEntity.Ident ident)
    {
        return "";
    }

    public bool CustomVarName()
    {
        return false;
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
}
