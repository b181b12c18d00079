/*
 * Links a collider object to the ConstructableBase above it; when none was assigned, Start looks
 * for one among the parents.
 */
using UnityEngine;

namespace Assets.Scripts.Construction
{
    public class ConstructableCollider : MonoBehaviour
    {
        [HideInInspector]
        public ConstructableBase baseConstructable;

        // Use this for initialization
        public void Start()
        {
            if(baseConstructable == null)
            {
                baseConstructable = GetComponentInParent<ConstructableBase>();
            }
        }
    }
}
