using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

/// <summary>
/// Holds the animation list from Data/XMLs/Animations.xml: for each animation id, the animator
/// state it plays, its length in seconds and whether it loops.
/// </summary>
public class EasyAnimationHandler : MonoBehaviour
{
    public static EasyAnimationHandler instance;

    public class EasyAnimation
    {
        public int id;
        public string name;
        public float length = 1f;
        public bool loop;
    }

    Dictionary<int, EasyAnimation> animations = new Dictionary<int, EasyAnimation>();

    void Awake()
    {
        instance = this;
    }

    public void ManualStart()
    {
        ReloadAnimations();
    }

    /// <summary>
    /// Also called from the dev console, so an edited file is picked up without a restart.
    /// </summary>
    public void ReloadAnimations()
    {
        animations.Clear();

        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        doc.LoadXml(File.ReadAllText(Path.Combine(Application.dataPath, "Data/XMLs/Animations.xml")));

        foreach (XmlNode node in doc["animations"].ChildNodes)
        {
            if (node.NodeType != XmlNodeType.Element) continue;

            int id = Utils.GetXmlInt(node, "id");
            animations[id] = new EasyAnimation
            {
                id = id,
                name = Utils.hasXmlInt(node, "name") ? Utils.GetXmlString(node, "name") : id.ToString(),
                length = Utils.hasXmlInt(node, "length") ? Utils.getXmlFloat(node, "length") : 1f,
                loop = Utils.GetXmlBool(node, "loop"),
            };
        }
    }

    /// <summary>
    /// An id missing from the list plays the state named after the id, one second long, not
    /// looping; so does every id before the list is loaded (in the main menu).
    /// </summary>
    public EasyAnimation GetAnimation(int id)
    {
        EasyAnimation a;
        if (animations.TryGetValue(id, out a))
        {
            return a;
        }
        return new EasyAnimation { id = id, name = id.ToString() };
    }

    public static EasyAnimation Find(int id)
    {
        return instance != null ? instance.GetAnimation(id) : new EasyAnimation { id = id, name = id.ToString() };
    }
}
