/// <summary>
/// Reads Shops.xml and makes one Ident per child of the shops root, with the shopid parsed by
/// Utils.StringToInt, the CodeTransform of the name and the kind "shop". The custom name and value
/// flags both report false. LoadIdents appends without clearing.
/// </summary>
public class LoaderShops : Assets.Scripts.GenCode.IIdentLoader
{
    private System.Collections.Generic.List<Assets.Scripts.LoaderEntity.Ident> idents = new System.Collections.Generic.List<Assets.Scripts.LoaderEntity.Ident>();

    public System.Collections.Generic.List<Assets.Scripts.LoaderEntity.Ident> GetIdents()
    {
        return idents;
    }

    public string GetNameSubclass()
    {
        return "Shops";
    }

    public void LoadIdents()
    {
        UnityEngine.TextAsset textAsset = new UnityEngine.TextAsset(System.IO.File.ReadAllText(System.IO.Path.Combine(UnityEngine.Application.dataPath, "Data/XMLs/Shops.xml")));
        System.Xml.XmlDocument document = new System.Xml.XmlDocument();
        document.XmlResolver = null;
        document.LoadXml(textAsset.text);
        foreach (System.Xml.XmlNode node in document["shops"].ChildNodes)
        {
            ShopHandler.Shop shop = new ShopHandler.Shop();
            shop.id = Utils.StringToInt(node.Attributes["shopid"].Value);
            // A shop without a name or shopid attribute throws, since the missing attribute's
            // indexer returns null.
            shop.name = node.Attributes["name"].Value;
            idents.Add(new Assets.Scripts.LoaderEntity.Ident(shop.id.ToString(), new Assets.Scripts.GenCode.CodeTransform().Trans(shop.name), "shop"));
        }
    }

    public string MakeVarName(Assets.Scripts.LoaderEntity.Ident ident)
    {
        // Returns the transformed name followed by "_test", while CustomVarName below reports
        // false.
        return new Assets.Scripts.GenCode.CodeTransform().Trans(ident.name) + "_test";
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
