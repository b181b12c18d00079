/*
 * Holds one path point with its slope and type, and classifies it by height and slope.
 */
using UnityEngine;

namespace FenreTo {
		public class Waypoint {
			public Vector3 pos;
			public float slopeAngle;
			public int waypointType = NodeType.Blocked;

			public Waypoint(Vector3 position, float slope, int type) {
				this.pos = position;
				this.slopeAngle = slope;
				this.waypointType = type;
			}

			public bool InDeepWater() {
				// Height bands: y at or below 1.8 is deep water, and y above 1.8 up to 3.15 is
				// shallow water.
				return pos.y <= 1.8F;
			}
	
			public bool InShallowWater() {
				return pos.y <= 3.15F && pos.y > 1.8F;
			}

			public bool IsWalkable (float maxSlope) {
				// A slope equal to maxSlope still counts as walkable.
				return maxSlope >= slopeAngle;
			}

			public static Waypoint Make(LinkedNode node) {
				var waypoint = new Waypoint (new Vector3(node.x, node.y, node.z), node.slope, node.type);
				return waypoint;
			}
		}

}
