/*
 * Runtime component of a placed furniture piece. On wake it attaches its animation components.
 * Unless it is a preview, it then checks once a second whether its template is on the TABLE layer
 * and, if so, drops its parent onto the surface found beneath it.
 */
using Assets.Scripts.Handlers;
using UnityEngine;

namespace Assets.Scripts.Construction
{
    public class ConstructableBase : MonoBehaviour
    {
        public int prefabId;
        public ConstructionTerrain terrain;
        public bool preview = false;

        public void Awake()
        {
            gameObject.AddComponent<POHFurnitureAnimation>();
            gameObject.AddComponent<Animator>();
            gameObject.AddComponent<EasyAnimator>();

            // preview is read here in Awake, so it must already be true when the component wakes.
            // Setting it afterwards does not stop the one-second repeat, which starts after one
            // second.
            if (!preview)
                InvokeRepeating(nameof(Raycast), 1, 1);
        }

        private void Raycast()
        {
            ConstructableTemplate furniture = ConstructablesHandler.instance.GetCtblPrefabTemplate(prefabId);
            if (furniture.layer == ConstructionTerrain.HouseLayer.TABLE)
            {
                bool puttedOnTable = false;
                foreach (var raycastHit in RaycastsHandler.instance.RaycastAllFromTop(transform.position))
                {
                    // Only table hits whose parent's local position is zero count. When several
                    // hits match, the last one wins, because each match overwrites the parent
                    // position.
                    if (raycastHit.Key.GetComponent<ConstructableTable>() != null && raycastHit.Key.transform.parent.transform.localPosition == Vector3.zero)
                    {
                        puttedOnTable = true;
                        transform.parent.position = new Vector3(transform.position.x, raycastHit.Value.y, transform.position.z);
                    }
                }
                // With no table underneath, the piece falls back to the height of a terrain hit,
                // so it rests on the floor.
                if (!puttedOnTable)
                {
                    foreach (var raycastHit in RaycastsHandler.instance.RaycastAllFromTop(transform.position))
                    {
                        if (raycastHit.Key.GetComponent<ConstructionTerrain>() != null)
                        {
                            puttedOnTable = true;
                            transform.parent.position = new Vector3(transform.position.x, raycastHit.Value.y, transform.position.z);
                        }
                    }
                }
            }
        }
    }
}
