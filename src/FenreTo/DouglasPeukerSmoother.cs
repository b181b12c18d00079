/*
 * Simplifies a path in place: Smooth passes the whole node list to the recursive DouglasPeucker,
 * which splits at the node farthest from the chord between the current endpoints while that
 * distance exceeds epsilon, using an XZ-plane distance.
 */
using System.Collections.Generic;
using UnityEngine;

namespace FenreTo {
    public class DouglasPeukerSmoother {
        public void Smooth(PfPath path, float epsilon) {
            // Null or empty paths are left untouched; a single-node path comes back as that node
            // twice, since the start and end index coincide.
            if (path != null && (path.nodes.Count > 0))
            {
                var finalList = DouglasPeucker(path.nodes, 0, path.nodes.Count - 1, epsilon);
                path.nodes = finalList;
            }
        }

        private List<Waypoint> DouglasPeucker (List<Waypoint> points, int startIndex, int endIndex, float epsilon) {
            float maxDistance = 0;
            int index = 0;
            // Only interior points are scanned; if none exist or all lie within epsilon, just the
            // two endpoints are kept.
            for (int i = startIndex + 1; i < endIndex; i++)
            {                
                float distance = PerpendicularDistance(points[i].pos, points[startIndex].pos, points[endIndex].pos);
                if (distance > maxDistance)
                {
                    index = i;
                    maxDistance = distance;
                }               
            }
            var finalList = new List<Waypoint>();
            if (maxDistance > epsilon)
            {
                var prefixTraversalList2 = DouglasPeucker(points, startIndex, index, epsilon);
                var postfixTraversalList2 = DouglasPeucker(points, index, endIndex, epsilon);

                finalList = new List<Waypoint>(prefixTraversalList2);
                // The split point ends the prefix and starts the postfix, so the postfix's first
                // element is dropped. Example: XZ points (0,0),(1,1),(2,0) with epsilon 0.5 give a
                // distance of 1, so the list splits at index 1 and all three points are kept.
                finalList.AddRange(postfixTraversalList2.GetRange(1, postfixTraversalList2.Count - 1));
            }
            else
            {
                var res = new List<Waypoint>();
                res.Add(points[startIndex]);
                res.Add(points[endIndex]);

                return res;
            }
            return finalList;
        }

        private float PerpendicularDistance (Vector3 point, Vector3 lineStart, Vector3 lineEnd) {
            // Twice the triangle area (shoelace formula on x and z), divided by the chord length,
            // is the point's distance to the line; y is ignored.
            float area = Mathf.Abs(
                    0.5f * (lineStart.x*lineEnd.z + lineEnd.x*point.z + point.x*lineStart.z - lineEnd.x * lineStart.z - point.x*lineEnd.z - lineStart.x * point.z)
                );
            float bottom = Mathf.Sqrt(Mathf.Pow(lineEnd.x - lineStart.x, 2) + Mathf.Pow(lineEnd.z - lineStart.z, 2));          
            return (area / bottom) * 2.0F;
        }
    }
}
