/*
 * Wraps a spawned UI GameObject with helpers for its lifetime, activity, parenting and sibling
 * order. Sibling order decides draw order under a Unity UI parent. SetDepth tags the object with a
 * LUI_Depth that points back to this wrapper. SortChildren uses those tags to reorder descendants
 * by depth.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace LUI
{
    public class LUI_Element
    {
        public GameObject spawnedObject;

        /// <summary>
        /// Reuses an existing LUI_Depth or adds one, so a second call just overwrites the depth.
        /// </summary>
        public void SetDepth(int depth)
        {
            LUI_Depth d = spawnedObject.GetComponent<LUI_Depth>();
            if (d == null)
            {
                spawnedObject.AddComponent(typeof(LUI_Depth));
                d = spawnedObject.GetComponent<LUI_Depth>();
            }
            d.element = this;
            d.depth = depth;
        }

        public void SortChildren()
        {
            List<LUI_Depth> a = new List<LUI_Depth>();

            // GetComponentsInChildren also returns this object's own LUI_Depth.
            foreach (LUI_Depth d in this.spawnedObject.GetComponentsInChildren<LUI_Depth>())
            {
                a.Add(d);
            }

            // Each element is moved to last sibling from the highest depth down. With depths 3, 1
            // and 2, the order is 3, 2, 1, so the depth-1 element ends up drawn on top among its
            // siblings.
            a = a.OrderByDescending(x => x.depth).ToList();

            foreach (LUI_Depth d in a)
            {
                d.element.BringToFront();
            }
        }

        public void Destroy(float time)
        {
            if (spawnedObject != null)
            {
                GameObject.Destroy(spawnedObject, time);
            }
        }

        public void DontDestroyOnLoad()
        {
            // This reparents under CBUI's dontDestroyCanvas rather than calling Unity's
            // DontDestroyOnLoad on the object.
            this.spawnedObject.transform.transform.SetParent(CBUI.instance.dontDestroyCanvas.transform);
        }

        public void Destroy()
        {
            if (spawnedObject != null)
            {
                GameObject.Destroy(spawnedObject);
            }
        }

        public bool IsActive()
        {
            // A destroyed or never-spawned object counts as inactive. Otherwise activeInHierarchy
            // also reflects whether the parents are active.
            if (spawnedObject == null)
            {
                return false;
            }
            return spawnedObject.activeInHierarchy;
        }
        public void SetActive(bool active = true)
        {
            if (spawnedObject != null)
            {
                spawnedObject.SetActive(active);
            }
        }

        public void SetParent(Transform p)
        {
            spawnedObject.transform.SetParent(p);
        }

        public void BringToTop()
        {
            BringToTop(null);
        }
        public void BringToTop(object[] vars)
        {
            spawnedObject.transform.SetAsLastSibling();
        }
        public void BringToFront()
        {
            spawnedObject.transform.SetAsLastSibling();
        }
        public void SendToBack()
        {
            spawnedObject.transform.SetAsFirstSibling();
        }
    }
}
