/*
 * A navigation graph over free points of the physics world, stored in flat arrays. Nodes hold
 * positions, and connections are grouped by their source node, so _firstConnections[i] up to
 * _firstConnections[i + 1] indexes node i's connections. Build samples a grid, keeps the points
 * that are clear of obstacles, and links each one to its free neighbours, wrapping horizontally
 * and optionally vertically. FindPath runs A* over these arrays, and Node, Connection and
 * ConnectionList are lightweight views that read the arrays by index. The static helpers give
 * wrap-aware offsets, ray casts that stop only at obstacles, and the hazard and obstacle tests
 * used by both building and steering.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;
using NinjaCrash.Game.GameEntities.Hazards;

namespace NinjaCrash.Game {
    internal sealed partial class NavigationGraph {
        private readonly float[] _connectionDistances;
        private readonly Vector2[] _nodePositions;
        /// <summary>
        /// One entry per node plus one past the end, so the last node's range has an end index too.
        /// </summary>
        private readonly int[] _firstConnections;
        private readonly int[] _connectionFromNodes;
        private readonly int[] _connectionToNodes;

        public NavigationGraph(Vector2[] nodePositions, IList<int>[] neighbours) {
            _nodePositions = nodePositions;
            // Example: neighbour counts of 2, 0 and 3 give [0, 2, 2, 5], and node 1's range is
            // empty.
            _firstConnections = new int[nodePositions.Length + 1];
            int count = 0;
            for (int i = 0; i < neighbours.Length; ++i) {
                _firstConnections[i] = count;
                count += neighbours[i].Count;
            }
            // neighbours needs one list per node, in node order.
            _firstConnections[nodePositions.Length] = count;
            _connectionFromNodes = new int[count];
            _connectionToNodes = new int[count];
            _connectionDistances = new float[count];
            int c = 0;
            for (int i = 0; i < neighbours.Length; ++i) {
                foreach (int to in neighbours[i]) {
                    _connectionFromNodes[c] = i;
                    _connectionToNodes[c] = to;
                    // Straight-line distance; Build overwrites these values with grid step
                    // lengths.
                    _connectionDistances[c] = Vector2.Distance(nodePositions[i], nodePositions[to]);
                    ++c;
                }
            }
        }

        public int NodeCount {
            get {
                return _nodePositions.Length;
            }
        }

        public Node GetNode(int index) {
            return new Node(this, index);
        }

        public Node GetNearestNode(Vector2 position) {
            int nearest = 0;
            float nearestDistance = float.MaxValue;
            for (int i = 0; i < _nodePositions.Length; ++i) {
                // Squared distance is enough for comparing. Ties keep the lower index, and an
                // empty graph returns node 0.
                float distance = Vector2.DistanceSquared(_nodePositions[i], position);
                if (distance < nearestDistance) {
                    nearest = i;
                    nearestDistance = distance;
                }
            }
            return new Node(this, nearest);
        }

        // A* search; fills path with the nodes from start to goal (both included), or leaves it empty if there is no path.
        public bool FindPath(Node start, Node goal, List<Node> path) {
            path.Clear();
            // The arrays are created per call, so searches share no state.
            var records = new NodeRecord[_nodePositions.Length];
            var visited = new bool[_nodePositions.Length];
            for (int i = 0; i < records.Length; ++i) {
                // −1 marks a node with no incoming connection, and a MaxValue distance marks a
                // node never reached.
                records[i].ConnectionIndex = -1;
                records[i].DistanceSoFar = float.MaxValue;
            }
            var open = new List<int>();
            records[start.Index].DistanceSoFar = 0f;
            records[start.Index].EstimatedTotalDistance = Vector2.Distance(_nodePositions[start.Index], _nodePositions[goal.Index]);
            open.Add(start.Index);
            while (open.Count > 0) {
                // A linear scan for the lowest estimate. The open list holds at most one entry per
                // node, since a node joins it only when first reached.
                int best = 0;
                for (int i = 1; i < open.Count; ++i) {
                    if (records[open[i]].EstimatedTotalDistance < records[open[best]].EstimatedTotalDistance) {
                        best = i;
                    }
                }
                int current = open[best];
                open.RemoveAt(best);
                if (current == goal.Index) {
                    // Walks back along each node's incoming connection. When the start is the
                    // goal, the loop does not run and the path is just the start.
                    for (int n = current; n != start.Index; n = _connectionFromNodes[records[n].ConnectionIndex]) {
                        path.Add(new Node(this, n));
                    }
                    path.Add(start);
                    path.Reverse();
                    return true;
                }
                // Visited nodes are closed and never reopened.
                visited[current] = true;
                foreach (Connection connection in new Node(this, current).Connections) {
                    int to = _connectionToNodes[connection.Index];
                    float distance = records[current].DistanceSoFar + _connectionDistances[connection.Index];
                    // Skips closed nodes and any route no shorter than the best one known.
                    if (visited[to] || distance >= records[to].DistanceSoFar) {
                        continue;
                    }
                    // A node reached for the first time joins the open list; a shorter route to a
                    // node already open only updates its record.
                    if (records[to].DistanceSoFar == float.MaxValue) {
                        open.Add(to);
                    }
                    records[to].ConnectionIndex = connection.Index;
                    records[to].DistanceSoFar = distance;
                    // Across the wrap both ways, so that the estimate is never longer than the path.
                    records[to].EstimatedTotalDistance = distance + GetWrappedOffset(_nodePositions[to], _nodePositions[goal.Index], true).Length();
                }
            }
            return false;
        }

        private void GetNodePosition(int index, out Vector2 value) {
            value = _nodePositions[index];
        }

        public struct Node : IEquatable<Node> {
            private readonly NavigationGraph _graph;
            private readonly int _index;

            internal Node(NavigationGraph graph, int index) {
                _graph = graph;
                _index = index;
            }

            internal int Index {
                get {
                    return _index;
                }
            }

            public Vector2 Position {
                get {
                    Vector2 value;
                    _graph.GetNodePosition(_index, out value);
                    return value;
                }
            }

            public ConnectionList Connections {
                get {
                    // Node i's connections run from _firstConnections[i] up to, but not including,
                    // _firstConnections[i + 1].
                    return new ConnectionList(_graph, _graph._firstConnections[_index], _graph._firstConnections[_index + 1]);
                }
            }

            public bool Equals(Node other) {
                // Equal only for the same graph and index; the hash uses the index alone.
                return _graph == other._graph && _index == other._index;
            }

            public override int GetHashCode() {
                return _index;
            }
        }

        public struct Connection : IEquatable<Connection> {
            private readonly NavigationGraph _graph;
            private readonly int _index;

            internal int Index {
                get {
                    return _index;
                }
            }

            internal Connection(NavigationGraph graph, int index) {
                _graph = graph;
                _index = index;
            }

            public float Distance {
                get {
                    return _graph._connectionDistances[_index];
                }
            }

            public Node From {
                get {
                    return new Node(_graph, _graph._connectionFromNodes[_index]);
                }
            }

            public Node To {
                get {
                    return new Node(_graph, _graph._connectionToNodes[_index]);
                }
            }

            public bool Equals(Connection other) {
                return _graph == other._graph && _index == other._index;
            }

            public override int GetHashCode() {
                return _index;
            }
        }

        /// <summary>
        /// A read-only view of one node's connections, as a range of connection indices. Every
        /// method that would change it throws.
        /// </summary>
        public struct ConnectionList : ICollection<Connection>, IList<Connection> {
            private readonly NavigationGraph _graph;
            private readonly int _connectionsFromIndex;
            private readonly int _connectionsToIndex;

            internal ConnectionList(NavigationGraph graph, int connectionsFromIndex, int connectionsToIndex) {
                _graph = graph;
                _connectionsFromIndex = connectionsFromIndex;
                _connectionsToIndex = connectionsToIndex;
            }

            public int Count {
                get {
                    return _connectionsToIndex - _connectionsFromIndex;
                }
            }

            public Connection this[int index] {
                get {
                    return new Connection(_graph, _connectionsFromIndex + index);
                }
                set {
                    throw new NotSupportedException();
                }
            }

            public int IndexOf(Connection item) {
                // Maps a global connection index to its position within this range, or −1 if it
                // lies outside.
                return item.Index >= _connectionsFromIndex && item.Index < _connectionsToIndex ? item.Index - _connectionsFromIndex : -1;
            }

            public bool Contains(Connection item) {
                return IndexOf(item) != -1;
            }

            public void CopyTo(Connection[] array, int arrayIndex) {
                for (int i = 0; i < Count; ++i) {
                    array[arrayIndex + i] = this[i];
                }
            }

            public void Add(Connection item) {
                throw new NotSupportedException();
            }

            public void Insert(int index, Connection item) {
                throw new NotSupportedException();
            }

            public bool Remove(Connection item) {
                throw new NotSupportedException();
            }

            public Enumerator GetEnumerator() {
                return new Enumerator(_graph, _connectionsFromIndex, _connectionsToIndex);
            }

            IEnumerator<Connection> IEnumerable<Connection>.GetEnumerator() {
                return GetEnumerator();
            }

            IEnumerator IEnumerable.GetEnumerator() {
                return GetEnumerator();
            }

            bool ICollection<Connection>.IsReadOnly {
                get {
                    return true;
                }
            }

            void ICollection<Connection>.Clear() {
                throw new NotSupportedException();
            }

            void IList<Connection>.RemoveAt(int index) {
                throw new NotSupportedException();
            }

            public struct Enumerator : IEnumerator<Connection>, IDisposable, IEnumerator {
                private readonly NavigationGraph _graph;
                private int _connectionsCurrentIndex;
                private readonly int _connectionsToIndex;

                internal Enumerator(NavigationGraph graph, int connectionsFromIndex, int connectionsToIndex) {
                    _graph = graph;
                    // Starts one before the range, so the first MoveNext lands on its first entry.
                    _connectionsCurrentIndex = connectionsFromIndex - 1;
                    _connectionsToIndex = connectionsToIndex;
                }

                public Connection Current {
                    get {
                        return new Connection(_graph, _connectionsCurrentIndex);
                    }
                }

                public bool MoveNext() {
                    return ++_connectionsCurrentIndex < _connectionsToIndex;
                }

                void IDisposable.Dispose() {
                }

                object IEnumerator.Current {
                    get {
                        return Current;
                    }
                }

                void IEnumerator.Reset() {
                    throw new NotSupportedException();
                }
            }
        }

        /// <summary>
        /// The grid step, and the clearance each node point needs from obstacles, both in meters.
        /// </summary>
        private const float NodeSpacing = 0.625f, NodeClearance = 0.3f;
        /// <summary>
        /// The world size in meters, derived from the virtual screen size.
        /// </summary>
        public const float WorldWidth = Video.Scene.VirtualWidth / GameConstants.PixelsPerMeter, WorldHeight = Video.Scene.VirtualHeight / GameConstants.PixelsPerMeter;

        // A grid of free points, each joined to its free neighbours.
        public static NavigationGraph Build(World world, bool verticalWorldWrap) {
            // Example: a 20 m wide world would give round(20 / 0.625) = 32 columns.
            int columns = (int)Math.Round(WorldWidth / NodeSpacing), rows = (int)Math.Round(WorldHeight / NodeSpacing);
            var indices = new int[columns, rows];
            var positions = new List<Vector2>();
            for (int y = 0; y < rows; ++y) {
                for (int x = 0; x < columns; ++x) {
                    // Node centres sit half a step in, so column 0, row 0 is at (0.3125, 0.3125).
                    var position = new Vector2(x + 0.5f, y + 0.5f) * NodeSpacing;
                    // Free cells are numbered in row-major order, and blocked cells get −1.
                    indices[x, y] = IsFree(world, position) ? positions.Count : -1;
                    if (indices[x, y] != -1) {
                        positions.Add(position);
                    }
                }
            }
            var neighbours = new IList<int>[positions.Count];
            var offsets = new List<Vector2>();
            for (int y = 0; y < rows; ++y) {
                for (int x = 0; x < columns; ++x) {
                    int from = indices[x, y];
                    if (from == -1) {
                        continue;
                    }
                    neighbours[from] = new List<int>();
                    for (int dy = -1; dy <= 1; ++dy) {
                        int ny = y + dy;
                        // Without vertical wrap, neighbours in rows beyond the top or bottom are
                        // skipped; columns always wrap.
                        bool rowInWorld = verticalWorldWrap || ny >= 0 && ny < rows;
                        for (int dx = -1; dx <= 1; ++dx) {
                            // Adding columns and rows before the modulo turns −1 into the last
                            // column or row.
                            int to = indices[(x + dx + columns) % columns, (ny + rows) % rows];
                            var offset = new Vector2(dx, dy) * NodeSpacing;
                            // The midpoint between the two nodes must also be free, so links do
                            // not cross thin obstacles.
                            if ((dx != 0 || dy != 0) && to != -1 && rowInWorld && IsFree(world, positions[from] + offset / 2f)) {
                                neighbours[from].Add(to);
                                // Offsets are recorded in the same order as the constructor lays
                                // out connections, because nodes are visited in increasing index
                                // and their neighbours in list order.
                                offsets.Add(offset);
                            }
                        }
                    }
                }
            }
            var graph = new NavigationGraph(positions.ToArray(), neighbours);
            // Replaces the straight distances with step lengths, 0.625 or about 0.884 diagonally,
            // so that links across the wrap are not measured as nearly a world wide.
            for (int c = 0; c < offsets.Count; ++c) {
                graph._connectionDistances[c] = offsets[c].Length();
            }
            return graph;
        }

        public static Vector2 GetWrappedOffset(Vector2 from, Vector2 to, bool verticalWorldWrap) {
            Vector2 offset = to - from;
            // Each wrapped axis is passed through MathUtils.Wrap with bounds of half the world
            // size on either side; y is wrapped only when vertical wrap is on.
            offset.X = MathUtils.Wrap(offset.X, -WorldWidth / 2f, WorldWidth / 2f);
            if (verticalWorldWrap) {
                offset.Y = MathUtils.Wrap(offset.Y, -WorldHeight / 2f, WorldHeight / 2f);
            }
            return offset;
        }

        // The point itself, then one to the right, left, below and above it.
        private static readonly Vector2[] _clearanceDirections = {
            Vector2.Zero, Vector2.UnitX, -Vector2.UnitX, Vector2.UnitY, -Vector2.UnitY
        };

        private static bool IsFree(World world, Vector2 point) {
            foreach (Body body in world.BodyList) {
                foreach (Fixture fixture in body.FixtureList) {
                    foreach (Vector2 direction in _clearanceDirections) {
                        Vector2 p = point + direction * NodeClearance;
                        // A point fails if any obstacle fixture contains the point itself, or a
                        // point 0.3 m to its left, right, top or bottom.
                        if (IsObstacle(fixture) && fixture.TestPoint(ref p)) {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        // The nearest obstacle on the ray (or null), its fraction along the ray and normal.
        public static Fixture CastRay(World world, Vector2 from, Vector2 to, out float fraction, out Vector2 normal) {
            Fixture nearest = null;
            float nearestFraction = 1f;
            Vector2 nearestNormal = Vector2.Zero;
            world.RayCast((fixture, point, n, f) => {
                if (!IsObstacle(fixture)) {
                    // Returning −1 tells the ray cast to ignore this fixture and continue.
                    return -1f;
                }
                nearest = fixture;
                nearestFraction = f;
                nearestNormal = n;
                // Returning the fraction clips the ray at this hit, so later reports are nearer,
                // and the last one kept is the nearest obstacle.
                return f;
            }, from, to);
            fraction = nearestFraction;
            normal = nearestNormal;
            return nearest;
        }

        public static bool IsHazard(Fixture fixture) {
            return fixture.UserData is IHazard || fixture.Body.UserData is IHazard;
        }

        private static bool IsObstacle(Fixture fixture) {
            // Hazards count even when they are sensors or on dynamic bodies. Otherwise, only solid
            // fixtures on non-dynamic bodies block.
            return IsHazard(fixture) || (!fixture.IsSensor && fixture.Body.BodyType != BodyType.Dynamic);
        }

        /// <summary>
        /// Per-node A* bookkeeping: the incoming connection, the best distance from the start, and
        /// that distance plus the heuristic.
        /// </summary>
        private struct NodeRecord {
            public int ConnectionIndex;
            public float DistanceSoFar;
            public float EstimatedTotalDistance;
        }
    }
}
