using System.Collections.Generic;

namespace FenreTo
{
    /// <summary>
    /// A found route: waypoints from the start to the goal, which the smoothers change in place.
    /// </summary>
    public class PfPath
    {
        public List<Waypoint> nodes = new List<Waypoint>();
    }
}
