/*
 * Builds a small walled ground from box colliders, generates a linked pathing map over it, and
 * checks its blocked cells, its searches and path smoothing. Each test starts and ends with an
 * engine reset, so the scene holds only the boxes the constructor adds.
 */
using System;
using System.Linq;
using FenreTo;
using UnityEngine;
using Xunit;

/// <summary>
/// Belongs to the Engine collection, so xUnit does not run it in parallel with other tests in that
/// collection.
/// </summary>
[Collection("Engine")]
public class FenreToTests : IDisposable
{
    // A 16 x 16 cell ground at height 10 (cell centres at i + 0.5) with a wall at x cell 6 over
    // z cells 0-8, and a ring of wall round the cells x 11-13, z 11-13.
    public FenreToTests()
    {
        EngineHost.Reset();
        // The ground's top is at 9.5 + 0.5 = 10, and each wall stands from 10 to 12.
        Box(new Vector3(8, 9.5f, 8), new Vector3(16, 1, 16), true);
        Box(new Vector3(6.5f, 11, 4.5f), new Vector3(1, 2, 9), false);
        Box(new Vector3(12.5f, 11, 10.5f), new Vector3(5, 2, 1), false);
        Box(new Vector3(12.5f, 11, 14.5f), new Vector3(5, 2, 1), false);
        Box(new Vector3(10.5f, 11, 12.5f), new Vector3(1, 2, 3), false);
        Box(new Vector3(14.5f, 11, 12.5f), new Vector3(1, 2, 3), false);
    }

    public void Dispose() => EngineHost.Reset();

    /// <summary>
    /// The walkable flag on PathFinderTerrain marks the collider as ground or as wall for the map
    /// generator.
    /// </summary>
    static void Box(Vector3 pos, Vector3 size, bool walkable)
    {
        var go = new GameObject(walkable ? "ground" : "wall");
        go.transform.position = pos;
        go.AddComponent<BoxCollider>().size = size;
        go.AddComponent<PathFinderTerrain>().walkable = walkable;
    }

    static LinkedPathingMap Generate() => new LinkedMapGenerator(new LinkedMapGenerator.PfMapGenerationSettings
    {
        width = 16, height = 16, startPos = new Vector3(0.5f, 0, 0.5f), heightMaxY = 60, heightMinY = -40,
    }).GenerateMap();

    [Fact]
    public void MapMarksTheWallBlockedAndThePathGoesAroundIt()
    {
        var map = Generate();
        Assert.Equal(256, map.GetNodes().Count);
        var wall = map.GetNodes().Single(n => n.x == 6.5f && n.z == 4.5f);
        Assert.Equal(LinkedNodeType.Blocked, wall.type);
        Assert.Empty(wall.neighbours);
        // Walls are blocked at their top height of 12: the long wall's 9 cells plus the ring's 5 +
        // 5 + 3 + 3 = 16 cells.
        Assert.Equal(9 + 16, map.GetNodes().Count(n => n.type == LinkedNodeType.Blocked && n.y == 12));
        Assert.Equal(256 - 25, map.GetNodes().Count(n => n.type == LinkedNodeType.Land && n.y == 10));

        Vector3 from = new Vector3(3.5f, 10, 2.5f), to = new Vector3(10.5f, 10, 2.5f);
        var path = map.Search(from, 10, to, 10, 36, true);
        Assert.NotNull(path);
        Assert.Equal(from, path.nodes[0].pos);
        Assert.Equal(to, path.nodes[^1].pos);
        // No node may sit in the wall's cell column (x 6 to 7) below z 9, and some node must pass
        // beyond z 9, going round the wall's far end.
        Assert.DoesNotContain(path.nodes, w => w.pos.x > 6f && w.pos.x < 7f && w.pos.z < 9f);
        Assert.Contains(path.nodes, w => w.pos.z > 9f);

        new BasicSmoother().Smooth(path, 0.54f);
        new DouglasPeukerSmoother().Smooth(path, 0.2f);
        // After both smoothers, the path still ends at the goal and has between 3 and 12 nodes.
        Assert.InRange(path.nodes.Count, 3, 12);
        Assert.Equal(to, path.nodes[^1].pos);
    }

    [Fact]
    public void NoPathIntoTheWalledInCell()
    {
        var map = Generate();
        Assert.Null(map.Search(new Vector3(3.5f, 10, 2.5f), 10, new Vector3(12.5f, 10, 12.5f), 10, 36, true));
        // Inside the ring the cells still reach each other.
        Assert.NotNull(map.Search(new Vector3(11.5f, 10, 11.5f), 10, new Vector3(13.5f, 10, 13.5f), 10, 36, true));
    }
}
