using UnityEngine;
using System.Xml;
using System.IO;

public class XMLWordCounter : MonoBehaviour
{
    /// <summary>
    /// Counts words across every dialogue XML file under the assets folder, including subfolders; a
    /// file that fails to load or parse is skipped and adds nothing.
    /// </summary>
    public static int CountWordsInXML()
    {
        int wordCount = 0;

        string[] xmlFiles = Directory.GetFiles(Application.dataPath + "/_GameAssets/Resources/XMLs/Dialogue/", "*.xml", SearchOption.AllDirectories);

        foreach(var x in xmlFiles)
        {
            Debug.Log("Reading " + x);

            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                // With no resolver, external entities and DTDs are not fetched while loading.
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(x);
                wordCount += CountWordsInNode(xmlDoc.DocumentElement);
                wordCount += CountWordsInAttributes(xmlDoc.DocumentElement);
            }
            catch
            {
            }
        }
        

        return wordCount;
    }

    private static int CountWordsInNode(XmlNode node)
    {
        int count = 0;

        // Count words in the inner text of the current node
        if ((node.NodeType == XmlNodeType.Text || node.NodeType == XmlNodeType.CDATA) && !string.IsNullOrEmpty(node.InnerText))
        {
            // Only text nodes are counted here, so nested text is counted once and not again for
            // each enclosing element.
            count += node.InnerText.Split(new[] { ' ', '\t', '\n', '\r' }, System.StringSplitOptions.RemoveEmptyEntries).Length;
        }

        // Recursively count words in child nodes
        foreach (XmlNode childNode in node.ChildNodes)
        {
            count += CountWordsInNode(childNode);
        }

        return count;
    }

    private static int CountWordsInAttributes(XmlNode node)
    {
        int count = 0;

        // Text and other non-element nodes have no attributes, which also stops the recursion.
        if (node != null && node.Attributes != null)
        {
            foreach (XmlAttribute attribute in node.Attributes)
            {
                // Count words in the attribute value
                count += attribute.Value.Split(new[] { ' ', '\t', '\n', '\r' }, System.StringSplitOptions.RemoveEmptyEntries).Length;
            }

            // Recursively count words in child nodes
            foreach (XmlNode childNode in node.ChildNodes)
            {
                count += CountWordsInAttributes(childNode);
            }
        }

        return count;
    }
}
