/*
 * Marker for a cell the terrain blocks; removeOnStart destroys the marker after it is registered.
 */
using UnityEngine;
using Assets.Scripts.Const;

namespace Assets.Scripts.Construction
{
    public class ConstructionBlocker : MonoBehaviour
    {
        public bool removeOnStart = true;
    }
}
