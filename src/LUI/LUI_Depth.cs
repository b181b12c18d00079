/*
 * Tags a spawned object with a sort depth and a link back to its owning element.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace LUI
{
    public class LUI_Depth : MonoBehaviour
    {
        public int depth;
        internal LUI_Element element;
    }
}
