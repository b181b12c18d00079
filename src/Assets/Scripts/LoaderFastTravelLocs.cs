/*
 * Reads FastTravelLocations.xml from the game's data folder and turns each child of its locations
 * element into an Ident. Each Ident is keyed by the numeric id, named by passing the name
 * attribute through CodeTransform, and given the fixed category "shrine". LoadIdents fills the
 * list that GetIdents returns, so it has to run first; calling it again appends a second copy of
 * every entry. The other interface methods report that no custom variable names or values are
 * used.
 */
using System.Collections.Generic;
using Assets.Scripts;
using Assets.Scripts.GenCode;
using Assets.Scripts.LoaderEntity;
using System.IO;
using System.Linq.Expressions;
using System.Xml;
using Assets.Scripts.Handlers;
using Steamworks;
using UnityEngine;
using UnityEngine.Audio;

namespace Assets.Scripts
{
    public class LoaderFastTravelLocs : IIdentLoader
    {
        private List<Ident> idents = new List<Ident>();

        public List<Ident> GetIdents()
        {
            return idents;
        }

        public string GetNameSubclass()
        {
            return "FastTravelLocations";
        }

        public void LoadIdents()
        {
            TextAsset file = new TextAsset(File.ReadAllText(Path.Combine(Application.dataPath, "Data/XMLs/FastTravelLocations.xml")));
            
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(file.text);

            foreach (XmlNode node in xmlDoc["locations"].ChildNodes)
            {
                // The FastTravelLocation object only carries the two parsed fields into the Ident
                // and is not kept afterwards.
                FastTravel.FastTravelLocation i = new FastTravel.FastTravelLocation();
                
                i.id = Utils.StringToInt(node.Attributes["id"].Value);
                i.name = node.Attributes["name"].Value;
                
                idents.Add(new Ident(i.id+"", new CodeTransform().Trans(i.name), "shrine"));
            }
        }

        public string MakeVarName(Ident ident)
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

        public string CustomValue(Ident ident)
        {
            return "";
        }
    }
}
