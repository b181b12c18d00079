/*
 * While gizmos are drawn, projects the object vertically onto the most relevant enabled
 * PathFinderTerrain, stores that point in castedPosition and marks it with green spheres.
 */
using UnityEngine;

namespace FenreTo {
    public class PfRaycasterActor : MonoBehaviour
    {

        public float radius = 1;
        public bool useCastedPosition = true;
        public Vector3 castedPosition;
        void OnDrawGizmos() {
            castedPosition = transform.position;
            Vector3 pos = transform.position;

            // The ray starts 2000 units above the object and runs 4000 units, so it finds surfaces
            // up to 2000 units above or below.
            RaycastHit[] hits = Physics.RaycastAll(transform.position + new Vector3(0, 2000, 0), Vector3.down, 4000);
            float rel = int.MinValue;
            foreach (var hit in hits)
            {
                var terrain = hit.collider.gameObject.GetComponentInParent<PathFinderTerrain>();
                if (terrain != null && terrain.enabled && terrain.relevance > rel) {
                     rel= terrain.relevance;
                     pos = hit.point ;
                }
            }
            // Among terrains tied at the top relevance, the highest hit wins, because the first
            // pass keeps only the first hit it sees at that relevance.
            foreach (var hit in hits)
            {
                var terrain = hit.collider.gameObject.GetComponentInParent<PathFinderTerrain>();
                if (terrain != null && terrain.relevance == rel && terrain.enabled)
                {
                    if (hit.point.y > pos.y)
                    {
                        pos = hit.point;
                    }
                }
            }
            // With no terrain hit, both pos and castedPosition stay at the object's own position.
            if (!useCastedPosition) {
                pos = transform.position;
            }
            else {
                castedPosition = pos;
            }
            
            Gizmos.color = Color.green;
            Gizmos.DrawWireSphere(pos, radius);
            Gizmos.DrawSphere(pos, 0.2f);
        }
	}

}
