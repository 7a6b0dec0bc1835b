/*
 * Checks NavigationGraph's path search, edge distances and nearest-node lookup on a hand-built
 * five-node graph, and path search on a graph built from an empty physics World.
 */
using System.Collections.Generic;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using Xunit;

namespace NinjaCrash.Game.Tests
{
    public class NavigationGraphTests
    {
        // 0 - 1 - 2 along the top is shorter than 0 - 3 - 2 through the dip; 4 is cut off.
        private static NavigationGraph MakeGraph()
        {
            // Route 0-1-2 is 2 m long, while 0-3-2 is 2×√10 ≈ 6.3 m, so the shortest path must go
            // along the top.
            var positions = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(2, 0), new Vector2(1, 3), new Vector2(5, 5) };
            var neighbours = new IList<int>[] { new[] { 1, 3 }, new[] { 0, 2 }, new[] { 1, 3 }, new[] { 0, 2 }, new int[0] };
            return new NavigationGraph(positions, neighbours);
        }

        [Fact]
        public void PathIsTheShortest()
        {
            NavigationGraph graph = MakeGraph();
            var path = new List<NavigationGraph.Node>();

            Assert.True(graph.FindPath(graph.GetNode(0), graph.GetNode(2), path));
            Assert.Equal(new[] { 0, 1, 2 }, path.ConvertAll(n => n.Index));
            Assert.Equal(1f, graph.GetNode(0).Connections[0].Distance);
            // The point (1.9, 0.2) is about 0.22 from node 2 and about 0.92 from node 1.
            Assert.Equal(2, graph.GetNearestNode(new Vector2(1.9f, 0.2f)).Index);
        }

        [Fact]
        public void PathTakesTheWrapWhenItIsShorter()
        {
            // The graph is built from a world with no bodies. Nodes near x 1 and near WorldWidth−1
            // must be joined by a four-node path that crosses the wrap.
            NavigationGraph graph = NavigationGraph.Build(new World(Vector2.Zero), false);
            var path = new List<NavigationGraph.Node>();
            NavigationGraph.Node goal = graph.GetNearestNode(new Vector2(NavigationGraph.WorldWidth - 1f, 5f));

            Assert.True(graph.FindPath(graph.GetNearestNode(new Vector2(1f, 5f)), goal, path));
            Assert.Equal(4, path.Count);
        }

        [Fact]
        public void UnreachableNodeGivesNoPath()
        {
            NavigationGraph graph = MakeGraph();
            var path = new List<NavigationGraph.Node>();

            // Node 4 has no neighbours, so the search fails and the path list stays empty.
            Assert.False(graph.FindPath(graph.GetNode(0), graph.GetNode(4), path));
            Assert.Empty(path);
        }
    }
}
