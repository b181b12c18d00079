using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

namespace Assets.Scripts
{
    /// <summary>
    /// Mends saves made before a content fix. Each hotfix in Data/XMLs/Hotfixes.xml (if the file
    /// is there) has an id, checks and actions in the CBActions form; after a save has loaded, a
    /// hotfix whose checks pass runs its actions once for that save, which the save's variable
    /// "Hotfix_" + id records.
    /// </summary>
    public class Hotfixes : MonoBehaviour
    {
        public static Hotfixes instance;

        class Hotfix
        {
            public string id;
            public string checks;
            public string actions;
        }

        List<Hotfix> hotfixes = new List<Hotfix>();

        void Awake()
        {
            instance = this;
        }

        public void ManualStart()
        {
            hotfixes.Clear();
            string path = Path.Combine(Application.dataPath, "Data/XMLs/Hotfixes.xml");
            if (!File.Exists(path)) return;

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.LoadXml(File.ReadAllText(path));
            foreach (XmlNode node in doc["hotfixes"].ChildNodes)
            {
                if (node.NodeType != XmlNodeType.Element) continue;
                hotfixes.Add(new Hotfix { id = Utils.GetXmlString(node, "id"), checks = Utils.GetXmlString(node, "checks"), actions = Utils.GetXmlString(node, "actions") });
            }
        }

        public void AfterGameLoaded()
        {
            foreach (Hotfix h in hotfixes)
            {
                string var = "Hotfix_" + h.id;
                if (Variables.instance.GetVarIntValue(var) == 0 && CBActions.instance.CheckCBChecks(h.checks, this))
                {
                    Variables.instance.SetVarInt(var, 1);
                    CBActions.instance.ExecuteCBActions(h.actions);
                    Debug.Log("Applied hotfix " + h.id);
                }
            }
        }
    }
}
