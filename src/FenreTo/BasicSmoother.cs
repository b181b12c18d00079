using UnityEngine;

namespace FenreTo
{
    /// <summary>
    /// Pulls each inner waypoint toward the midpoint of its two neighbours by the given fraction,
    /// which rounds off the grid's zigzags. The first and last waypoints stay where they are.
    /// </summary>
    public class BasicSmoother
    {
        public void Smooth(PfPath path, float percentage)
        {
            if (path == null || path.nodes.Count < 3)
            {
                return;
            }
            Vector3[] old = new Vector3[path.nodes.Count];
            for (int i = 0; i < old.Length; i++)
            {
                old[i] = path.nodes[i].pos;
            }
            for (int i = 1; i < old.Length - 1; i++)
            {
                Vector3 mid = (old[i - 1] + old[i + 1]) * 0.5f;
                path.nodes[i].pos = Vector3.Lerp(old[i], mid, percentage);
            }
        }
    }
}
