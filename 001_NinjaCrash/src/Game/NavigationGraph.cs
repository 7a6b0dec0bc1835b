using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace NinjaCrash.Game {
    internal sealed partial class NavigationGraph {
        private readonly float[] _connectionDistances;

        private void GetNodePosition(int index, out Vector2 value) {
            value = _nodePositions[index];
        }

        public struct Node : IEquatable<NavigationGraph.Node> {
            private readonly NavigationGraph _graph;
            private readonly int _index;

            internal int Index {
                get {
                    return _index;
                }
            }

            public override int GetHashCode() {
                return _index;
            }
        }

        public struct Connection : IEquatable<NavigationGraph.Connection> {
            private readonly NavigationGraph _graph;
            private readonly int _index;

            internal int Index {
                get {
                    return _index;
                }
            }

            public float Distance { get; }

            public override int GetHashCode() {
                return _index;
            }
        }

        public struct ConnectionList : ICollection<NavigationGraph.Connection>, IList<NavigationGraph.Connection> {
            private readonly NavigationGraph _graph;
            private readonly int _connectionsFromIndex;
            private readonly int _connectionsToIndex;

            bool ICollection<NavigationGraph.Connection>.IsReadOnly {
                get {
                    return true;
                }
            }

            void ICollection<NavigationGraph.Connection>.Clear() {
                throw new NotSupportedException();
            }

            void IList<NavigationGraph.Connection>.RemoveAt(int index) {
                throw new NotSupportedException();
            }

            public struct Enumerator : IEnumerator<NavigationGraph.Connection>, IDisposable, IEnumerator {
                private readonly NavigationGraph _graph;
                private int _connectionsCurrentIndex;
                private readonly int _connectionsToIndex;

                void IDisposable.Dispose() {
                }

                object IEnumerator.Current { get; }

                void IEnumerator.Reset() {
                    throw new NotSupportedException();
                }
            }
        }

        private struct NodeRecord {
            public int ConnectionIndex;
            public float DistanceSoFar;
            public float EstimatedTotalDistance;
        }
    }
}
