using UnityEngine;

namespace Assets.Scripts.Construction
{
    /// <summary>
    /// Marks the collider of a table; TABLE-layer constructables snap onto its top.
    /// </summary>
    public class ConstructableTable : MonoBehaviour
    {
    }
}
