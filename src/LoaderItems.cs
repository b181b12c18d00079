/// <summary>
/// Reads Items.xml under Application.dataPath and turns each child of the items root into an Ident.
/// Each Ident holds the id as text, the CodeTransform of the name and the kind "item", and
/// GetIdents returns the list. The remaining interface members report no custom variable name or
/// value. LoadIdents appends without clearing, so calling it twice duplicates every entry.
/// </summary>
public class LoaderItems : Assets.Scripts.GenCode.IIdentLoader
{
    private System.Collections.Generic.List<Assets.Scripts.LoaderEntity.Ident> idents = new System.Collections.Generic.List<Assets.Scripts.LoaderEntity.Ident>();

    public System.Collections.Generic.List<Assets.Scripts.LoaderEntity.Ident> GetIdents()
    {
        return idents;
    }

    public string GetNameSubclass()
    {
        return "Items";
    }

    public void LoadIdents()
    {
        UnityEngine.TextAsset textAsset = new UnityEngine.TextAsset(System.IO.File.ReadAllText(System.IO.Path.Combine(UnityEngine.Application.dataPath, "Data/XMLs/Items.xml")));
        System.Xml.XmlDocument document = new System.Xml.XmlDocument();
        // With a null resolver, no external resources are fetched while parsing.
        document.XmlResolver = null;
        document.LoadXml(textAsset.text);
        // The indexer returns null when there is no items root element, which makes this loop
        // throw.
        foreach (System.Xml.XmlNode node in document["items"].ChildNodes)
        {
            ItemHandler.Item item = new ItemHandler.Item();
            string attribute = "id";
            if (Utils.hasXmlInt(node, attribute))
            {
                item.typeId = Utils.getXmlInt(node, attribute);
            }
            attribute = "name";
            if (Utils.hasXml(node, attribute))
            {
                item.itemName = Utils.getXmlString(node, attribute);
            }
            attribute = "comment";
            if (Utils.hasXml(node, attribute))
            {
                item.comment = Utils.getXmlString(node, attribute);
            }
            attribute = "description";
            // Literal backslash-n pairs in the attribute become real line breaks; a missing
            // description becomes an empty string.
            item.description = Utils.hasXml(node, attribute)
                ? Utils.getXmlString(node, attribute).Replace("\\n", "\n")
                : "";
            // Only typeId and itemName reach the Ident; the comment and description are read but
            // not passed on.
            idents.Add(new Assets.Scripts.LoaderEntity.Ident(item.typeId.ToString(), new Assets.Scripts.GenCode.CodeTransform().Trans(item.itemName), "item"));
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
