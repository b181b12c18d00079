/*
 * Builds tiny grids from text rows and checks ManhattanPathfinder in two cases: a path detours
 * round a blocked node in single-cell steps, and no path exists to a goal cut off by a wall.
 */
using System.Collections.Generic;
using System.Linq;
using BELMEVAN.Pathfinding;
using FenreTo;
using Xunit;

public class PathfindingTests
{
    // A 5 x 3 map (row-major, as the game stores it); '#' is blocked.
    static NodeMap Map(params string[] rows)
    {
        var m = new PathingMapSerializable(rows[0].Length, rows.Length);
        // Width is the first row's length and height is the number of rows. Nodes are added row by
        // row, so cell (x, y) sits at index y * width + x, and '#' marks a blocked node.
        foreach (var row in rows)
            foreach (var c in row)
                m.nodes.Add(new PathingMapNodeSerializable { Nt = (byte)(c == '#' ? NodeType.Blocked : NodeType.Walkable) });
        return new NodeMap(NodeMapFactory.CreateNodes(m));
    }

    [Fact]
    public void ManhattanPathGoesAroundABlockedNode()
    {
        var map = Map(".....",
                      "..#..",
                      ".....");
        var path = new ManhattanPathfinder(map) { verbose = false }.findPath(0, 1, 4, 1);
        Assert.NotNull(path);
        Assert.Equal((0f, 1f), (path[0].x, path[0].y));
        Assert.Equal((4f, 1f), (path[^1].x, path[^1].y));
        Assert.Equal(7, path.Count); // 4 steps along, one up and one down around the block
        Assert.DoesNotContain(path, p => p.x == 2 && p.y == 1);
        // Each step moves exactly one cell along x or y, never diagonally.
        for (int i = 1; i < path.Count; i++)
            Assert.Equal(1f, System.Math.Abs(path[i].x - path[i - 1].x) + System.Math.Abs(path[i].y - path[i - 1].y));
    }

    [Fact]
    public void ManhattanPathIsNullWhenTheGoalIsWalledIn()
    {
        var map = Map("...#.",
                      "...#.",
                      "...#.");
        // Column 3 is blocked in every row, so (4, 2) cannot be reached from (0, 0).
        Assert.Null(new ManhattanPathfinder(map) { verbose = false }.findPath(0, 0, 4, 2));
    }
}
