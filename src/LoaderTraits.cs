/// <summary>
/// Reads Traits.xml and makes one Ident per child of the traits root, with the trait id as text,
/// the CodeTransform of the name and the kind "trait". The custom name and value members return
/// false or empty strings. LoadIdents appends without clearing.
/// </summary>
public class LoaderTraits : Assets.Scripts.GenCode.IIdentLoader
{
    private System.Collections.Generic.List<Assets.Scripts.LoaderEntity.Ident> idents = new System.Collections.Generic.List<Assets.Scripts.LoaderEntity.Ident>();

    public System.Collections.Generic.List<Assets.Scripts.LoaderEntity.Ident> GetIdents()
    {
        return idents;
    }

    public string GetNameSubclass()
    {
        return "Traits";
    }

    public void LoadIdents()
    {
        UnityEngine.TextAsset textAsset = new UnityEngine.TextAsset(System.IO.File.ReadAllText(System.IO.Path.Combine(UnityEngine.Application.dataPath, "Data/XMLs/Traits.xml")));
        System.Xml.XmlDocument document = new System.Xml.XmlDocument();
        document.XmlResolver = null;
        document.LoadXml(textAsset.text);
        foreach (System.Xml.XmlNode node in document["traits"].ChildNodes)
        {
            Traits.Trait trait = new Traits.Trait();
            // The id is kept in a local rather than on the trait, which only holds the name. A
            // missing id gives 0 through the helper below.
            int traitId = getXmlInt(node, "id");
            trait.name = node.Attributes["name"].Value;
            idents.Add(new Assets.Scripts.LoaderEntity.Ident(traitId.ToString(), new Assets.Scripts.GenCode.CodeTransform().Trans(trait.name), "trait"));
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
            // Text that is not a number makes Convert.ToInt32 throw; only a missing attribute
            // returns the default.
            return System.Convert.ToInt32(node.Attributes[value].Value);
        }
        return defaultValue;
    }
}
