/*
 * Reads HarvestableInfo.xml from the game's data folder and turns each child of its harvestables
 * element into an Ident. Each Ident is keyed by the typeid attribute, named by the name attribute
 * after CodeTransform, and given the category "item". LoadIdents appends to the list that
 * GetIdents returns, so it must run before that list is read, and a second call duplicates every
 * entry. The remaining interface methods return empty strings or false, so no custom variable
 * names or values are produced.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts;
using Assets.Scripts.GenCode;
using Assets.Scripts.LoaderEntity;
using System.IO;
using System.Linq.Expressions;
using System.Xml;
using Steamworks;
using UnityEngine;
using UnityEngine.Audio;
using Object = UnityEngine.Object;

namespace Assets.Scripts
{
    public class LoaderHarvestables : IIdentLoader
    {
        private List<Ident> idents = new List<Ident>();
        
        public List<Ident> GetIdents()
        {
            return idents;
        }
        
        public string GetNameSubclass()
        {
            return "Harvestables";
        }
        
        public void LoadIdents()
        {
            var file = new TextAsset(File.ReadAllText(Path.Combine(Application.dataPath, "Data/XMLs/HarvestableInfo.xml")));
            
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(file.text);
            
            // Every child node is read for attributes, so the file is expected to hold only
            // harvestable elements directly under the root.
            foreach (XmlNode node in xmlDoc["harvestables"].ChildNodes)
            {
                HarvestablesHandler.HarvestableTemplate ht = new HarvestablesHandler.HarvestableTemplate();
                
                // Convert.ToInt32 throws a FormatException on a non-numeric typeid, and a missing
                // attribute throws a NullReferenceException before conversion.
                ht.typeId = Convert.ToInt32(node.Attributes["typeid"].Value);
                ht.name = node.Attributes["name"].Value;

                idents.Add(new Ident(ht.typeId + "", new CodeTransform().Trans(ht.name),"item"));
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
