/*
 * Builds a walkable-node pathing map centred on the player, or on this object when there is no
 * OpenWorldLoader, and answers path, nearest-node and radius queries against it. Start schedules
 * MoveGrid once a second, and MoveGrid rebuilds the map on a background task once the player is
 * more than 10 units from the current centre; ForceUpdateMap can instead build it synchronously.
 * Both build paths derive the same settings from the quality option and then replace the shared
 * generator and pathingMap pair that every query reads. CalculatePath searches that map,
 * optionally smooths the result and converts it to plain Vector3 points.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using System.Diagnostics;
using System.Linq;
using Debug = UnityEngine.Debug;

namespace FenreTo
{
	public class RayCasterGrid : MonoBehaviour
	{
		/// <summary>
		/// Assigned in Awake, so static callers reach whichever component awoke last.
		/// </summary>
		public static RayCasterGrid instance;
		public bool autoUpdate = false;
		public bool enablelinkDistanceThreshold = false;
		//Height
		public bool normalizeShallowWaterHeight = false;
		public float shallowWaterNodesHeight = 0f;
		public bool normalizeDeepWaterHeight = false;
		public float deepWaterNodesHeight = 0f;
		//Gizmos
		public bool On = true;
		[Header("Display options")]
		public bool showCubes = true;
		public bool showCastPoints = true;
		public bool showWalkableNodes = true;
		public bool showBlockedNodes = true;
		public bool showTooSteepNodes = true;
		public bool showWaterNodes = true;
		public bool showLinkedMap = true;
		[Range(0f, 1f)]
		public float gizmoOpacity = 1f;
		[Range(0f, 100f)]
		public float gizmoViewDistance = 10f;
		[Header("Scan options")]
		public int width = 25;
		public int height = 25;
		public int maxY = 10000;
		public int minY = -1000;
		public int refreshSteps = 20;
		public float separation = 1f;
		public float tooSteepValue = 36f;
		[Header("Water")]
		public float shallowWaterHeight = 3.15f;
		public float deepWaterHeight = 1.8f;
		// Pathing options
		public float calcFrec = 1f;
		public bool calcPath = true;
		public bool showCliffs = true;
		public int drawArea = 50;
		public int drawAreaYOffset = -30;
		public bool includeTargetPoints = true;
		public bool includeDiagonals = true;
		//Smoothing
		public bool useBasicSmoother = true;
		public float basicSmootherPercentage = 0.54f;
		public bool useDouglasSmoother = true;
		public float douglasSmootherEpsilon = 0.2f;
		[Header("Test options")]
		public GameObject childA, childB;
		/// <summary>
		/// Shared by CalculateWanderPath, which starts, stops and resets it on each call;
		/// TestCalculate declares its own local of the same name instead.
		/// </summary>
		Stopwatch sww = new Stopwatch();
		/// <summary>
		/// Incremented by every CalculatePath call, including calls made before a map exists, and
		/// zeroed each second by ResetPathsPerSecond.
		/// </summary>
		public int pathsPerSecond = 0;
		/// <summary>
		/// Centre of the current map, offset by half a unit in x and z after FloorV3;
		/// PositionIsOnGrid and MoveGrid measure against it.
		/// </summary>
		public Vector3 currentMapPosition;
		float t;
		int counter;
		List<Vector3> path;
		/// <summary>
		/// The generator and pathingMap pair is what queries use; the async pair is filled on a
		/// worker thread and copied into them when that build ends.
		/// </summary>
		private LinkedPathingMap pathingMap;
		private LinkedPathingMap asyncPathingMap;
		private LinkedMapGenerator generator;
		private LinkedMapGenerator asyncGenerator;
		PfPath wanderPath;
		void ResetPathsPerSecond()
		{
			pathsPerSecond = 0;
		}
		void Awake()
		{
			instance = this;
		}
		// Use this for initialization
		void Start()
		{
			// InvokeRepeating looks methods up by name string, so renaming MoveGrid or
			// ResetPathsPerSecond silently stops these timers.
			InvokeRepeating("MoveGrid", 0f, 1f);
			InvokeRepeating("ResetPathsPerSecond", 0, 1f);
		}
		/// <summary>
		/// Queries that need a map check this first, so they return null or do nothing until a
		/// generator reports itself generated.
		/// </summary>
		bool MapGenerated()
		{
			return generator != null && generator.generated;
		}

		public void GenerateInstant()
		{
			if (OpenWorldLoader.instance != null)
			{
				currentMapPosition = OpenWorldLoader.instance.player.position;
			}
			else
			{
				currentMapPosition = transform.position;
			}
			currentMapPosition = JalvetraRuntimeUtils.FloorV3(currentMapPosition) + new Vector3(0.5f, 0, 0.5f);
			int w = width;
			int h = height;
			// Quality defaults to 3 when there are no video options; at quality 1 both sides
			// shrink by 20 (25 becomes 5), and diagonals are only kept at quality 3.
			int pfQuality = 3;
			if (VideoOptions.instance != null)
			{
				pfQuality = VideoOptions.instance.options.pathfindingQuality;
				if (pfQuality==1)
				{
					h -= 20;
					w -= 20;
				}
			}
			// startPos is the grid's corner: with w = h = 25 and centre (10.5, y, 20.5) it is (-2,
			// y, 8). The height scan spans 150 above and below the centre, not minY and maxY.
			var settings = new LinkedMapGenerator.PfMapGenerationSettings
			{
				width = w,
				height = h,
				separation = this.separation,
				startPos = currentMapPosition - new Vector3((w) * 0.5f, 0f, (h) * 0.5f),
				heightMaxY = currentMapPosition.y + 150,
				heightMinY = currentMapPosition.y - 150,
				enablelinkDistanceThreshold = enablelinkDistanceThreshold,
				shallowWaterHeight = shallowWaterHeight,
				deepWaterHeight = deepWaterHeight,
				includeDiagonals = pfQuality == 3 ? includeDiagonals : false
			};
			generator = new LinkedMapGenerator(settings);
			pathingMap = generator.GenerateMap();
		}

		/// <summary>
		/// currentMapPosition changes at once, before the new map exists, so MoveGrid's distance
		/// test passes right away while queries still run on the old map until the task assigns the
		/// new one. UpdatePoints runs on the calling thread; only GenerateMapAsync runs on the
		/// thread pool, and the task is not awaited.
		/// </summary>
		public void GenerateAsync()
		{
			if (OpenWorldLoader.instance != null)
			{
				currentMapPosition = OpenWorldLoader.instance.player.position;
			}
			else
			{
				currentMapPosition = transform.position;
			}
			currentMapPosition = JalvetraRuntimeUtils.FloorV3(currentMapPosition) + new Vector3(0.5f, 0, 0.5f);
			int w = width;
			int h = height;
			int pfQuality = 3;
			if (VideoOptions.instance != null)
			{
				pfQuality = VideoOptions.instance.options.pathfindingQuality;
				if (pfQuality == 1)
				{
					h -= 20;
					w -= 20;
				}
			}
			var settings = new LinkedMapGenerator.PfMapGenerationSettings
			{
				width = w,
				height = h,
				separation = this.separation,
				startPos = currentMapPosition - new Vector3((w) * 0.5f, 0f, (h) * 0.5f),
				heightMaxY = currentMapPosition.y + 150,
				heightMinY = currentMapPosition.y - 150,
				enablelinkDistanceThreshold = enablelinkDistanceThreshold,
				shallowWaterHeight = shallowWaterHeight,
				deepWaterHeight = deepWaterHeight,
				includeDiagonals = pfQuality == 3 ? includeDiagonals : false
			};
			asyncGenerator = new LinkedMapGenerator(settings);
			asyncGenerator.UpdatePoints();
			var pfTask = Task.Run(() =>
			{
				Debug.Log("Generating async");
				asyncPathingMap = asyncGenerator.GenerateMapAsync();
				Debug.Log("Generated async");
				generator = asyncGenerator;
				pathingMap = asyncPathingMap;
				return;
			});
		}

		/// <summary>
		/// Inclusive bounds from the width and height fields around currentMapPosition, ignoring y;
		/// width 25 centred at x 10.5 accepts x from -2 to 23.
		/// </summary>
		internal bool PositionIsOnGrid(Vector3 position)
		{
			var columns = width / 2f;
			var rows = height / 2f;
			float left = currentMapPosition.x - columns;
			float right = currentMapPosition.x + columns;
			float down = currentMapPosition.z - rows;
			float top = currentMapPosition.z + rows;
			return (position.x >= left && position.x <= right && position.z >= down && position.z <= top);
		}

		public List<Vector3> CalculatePath(Vector3 from,
			Vector3 to)
		{
			pathsPerSecond++;
			//Find the path
			if (MapGenerated())
			{
				var sw = new Stopwatch();
				sw.Start();

				// Both endpoints are searched with radius 10.
				PfPath found = pathingMap.Search(from, 10, to, 10, tooSteepValue, includeTargetPoints);

				if (found != null)
				{
					// The smoothers act on found in place, basic first, then Douglas-Peucker; the
					// points are read from found.nodes after both have run.
					if (useBasicSmoother)
					{
						var bs = new BasicSmoother();
						bs.Smooth(found, basicSmootherPercentage);
					}
					if (useDouglasSmoother)
					{
						var ds = new DouglasPeukerSmoother();
						ds.Smooth(found, douglasSmootherEpsilon);
					}

					// The list returned here is also kept in the path field.
					path = found.nodes.Select(x => new Vector3(x.pos.x, x.pos.y, x.pos.z)).ToList();
					return path;
				}
			}
			return null;
		}

		/// <summary>
		/// Refreshes heights and slopes in a fixed box between these two corners, using the minY
		/// and maxY fields; pathingMap must already exist.
		/// </summary>
		public void UpdatePatch()
		{
			var from = new Vector3(7.3f, 0f, 14.5f);
			var to = new Vector3(4.5f, 200f, 6.2f);
			pathingMap.UpdateSectionHeightSlope(from, to, separation, minY, maxY);
		}

		/// <summary>
		/// Searches between the castedPosition and radius of the PfRaycasterActor on childA and
		/// childB, logs the timing and stores the smoothed result in path.
		/// </summary>
		public void TestCalculate()
		{
			if (childA == null || childB == null)
			{
				Debug.LogError("Both children must be defined!");
			}
			if (MapGenerated())
			{
				var sww = new Stopwatch();
				sww.Start();
				PfPath found = pathingMap.Search(childA.GetComponent<PfRaycasterActor>().castedPosition,
					childA.GetComponent<PfRaycasterActor>().radius,
					childB.GetComponent<PfRaycasterActor>().castedPosition, childB.GetComponent<PfRaycasterActor>().radius, tooSteepValue, includeTargetPoints);
				Debug.Log("Search time: " + ((float)sww.ElapsedTicks / 10000000f).ToString() +
					" , or ms: " + sww.ElapsedMilliseconds.ToString() +
					" , ticks : " + sww.ElapsedTicks.ToString());
				if (found != null)
				{
					if (useBasicSmoother)
					{
						var bs = new BasicSmoother();
						bs.Smooth(found, basicSmootherPercentage);
					}
					if (useDouglasSmoother)
					{
						var ds = new DouglasPeukerSmoother();
						ds.Smooth(found, douglasSmootherEpsilon);
					}

					path = found.nodes.Select(x => new Vector3(x.pos.x, x.pos.y, x.pos.z)).ToList();
				}
				else
				{
					Debug.LogError("Found path is null");
				}
			}
		}

		/// <summary>
		/// A path whose last point stops 1.5 units or more from the target counts as not found, as
		/// does a null or empty one.
		/// </summary>
		public bool CanFindPath(Vector3 from, Vector3 to)
		{
			var foundPath = CalculatePath(from, to);
			if (foundPath != null && foundPath.Count > 0 && Vector3.Distance(to, foundPath.Last()) < 1.5f)
			{
				return true;
			}
			return false;
		}

		internal Vector3 FindNearestNodePosition(Vector3 pos)
		{
			var nearestNode = FindNearestNode(pos);
			if (nearestNode != null)
			{
				return nearestNode.Value;
			}
			return pos;
		}

		/// <summary>
		/// Scans every node, skipping reduced and Blocked ones but not steep ones. A strict
		/// comparison keeps the first of equally near nodes, and fromPos itself comes back when
		/// there is no map or no walkable node.
		/// </summary>
		public Vector3? FindNearestNode(Vector3 fromPos)
		{
			float shortestDistance = float.MaxValue;
			Vector3? result = fromPos;
			if (generator != null && generator.linkedNodesDic != null)
			{
				foreach (LinkedNode node in generator.linkedNodesDic.Values)
				{
					if (!node.reduced && linkedNodeWalkable(node))
					{
						var dist = Vector3.Distance(node.GetVector3(), fromPos);
						if (dist < shortestDistance)
						{
							shortestDistance = dist;
							result = node.GetVector3();
						}
					}
				}
				if (result != null)
				{
					return result;
				}
				return fromPos;
			}
			return fromPos;

		}

		/// <summary>
		/// Radius is inclusive; generator must be set, since its dictionary is read without a
		/// check.
		/// </summary>
		public List<Vector3> GetNodesWithinRadius(Vector3 center, float radius)
		{
			var list = new List<Vector3>();
			foreach (LinkedNode node in generator.linkedNodesDic.Values)
			{
				if (!node.reduced && linkedNodeWalkable(node) && Vector3.Distance(node.GetVector3(), center) <= radius)
				{
					list.Add(node.GetVector3());
				}
			}
			return list;
		}

		/// <summary>
		/// Only the basic smoother is applied to the wander path.
		/// </summary>
		public void CalculateWanderPath()
		{
			Debug.Log("calculating wander path");
			if (childA != null)
			{
				sww.Start();
				int i = 0;
				for (i = 0; i < 1; i++)
				{
					wanderPath = pathingMap.GetWanderPath(childA.GetComponent<PfRaycasterActor>().castedPosition,
						60, 2, 5, 3, new int[] { 1, 2 });
				}
				var bs = new BasicSmoother();
				bs.Smooth(wanderPath, basicSmootherPercentage);
				sww.Stop();
				Debug.Log((i + 1).ToString() + " wander paths calculated in " + sww.ElapsedMilliseconds + " ms , " + sww.ElapsedTicks + " ticks");
				sww.Reset();
			}
		}

		// Convert a 2D coordinate into a 1D index value
		private int CoordToIndex(int x, int y, int width)
		{
			return y * width + x;
		}

		// Convert a 1D index value into a 2D coordinate
		private Vector2 IndexToCoord(int index, int width)
		{
			return new Vector2(index % width, index / width);
		}

		/// <summary>
		/// Only Blocked fails; steep and water nodes pass here.
		/// </summary>
		private bool linkedNodeWalkable(LinkedNode node)
		{
			return node.type != LinkedNodeType.Blocked;
		}

		private bool linkedNodeTooSteep(LinkedNode node)
		{
			return node.slope > tooSteepValue;
		}

		/// <summary>
		/// Adds the slope limit: with tooSteepValue 36, a slope of 36 passes and 36.1 fails.
		/// </summary>
		private bool linkedNodeWalkableSlopeCheck(LinkedNode node)
		{
			return node.type != LinkedNodeType.Blocked && !linkedNodeTooSteep(node);
		}

		private void MoveGrid()
		{
			// Full 3D distance, so a height change alone can also trigger a rebuild.
			if (Vector3.Distance(JalvetraRuntimeUtils.FloorV3(JalvetraRuntimeUtils.PlayerPosition()), currentMapPosition) > 10)
			{
				GenerateAsync();
			}
		}

		public void ForceUpdateMap()
		{
			ForceUpdateMap(true);
		}

		public void ForceUpdateMap(bool instant)
		{
			if (instant)
			{
				GenerateInstant();
				return;
			}
			GenerateAsync();
		}
	}
}
