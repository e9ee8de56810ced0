/*
 * Picks a camera shot for a world position by treating the stored shots as a graph: each Node
 * places one entry of CameraShots in the world, Edges join two nodes and Triangles join three.
 * GetLerpedShot first looks for a triangle containing the point and blends its three shots by
 * barycentric weights. Failing that, it scores every edge and every node and returns either an
 * edge blend or a copy of the nearest node's shot. Edges and triangles refer to nodes by list
 * index, so SwapNodes rewrites those indices, and ToggleEdge adds or removes the edge between two
 * nodes.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace GalsaNia.BlackMirror.Assets.Code.Scripts.CameraSystem
{
    [Serializable]
    public class CameraShotGraph
    {
        [Serializable]
        public class Node
        {
            public Vector3 Position;
            /// <summary>
            /// Index into CameraShots, not into Nodes; nothing here stops several nodes from
            /// pointing at the same shot.
            /// </summary>
            public int CameraShotIndex;

            public Node(Vector3 position = new Vector3(), int cameraShotIndex = 0)
            {
                this.Position = position;
                this.CameraShotIndex = cameraShotIndex;
            }
        };

        [Serializable]
        public class Edge
        {
            public int NodeIndex1;
            public int NodeIndex2;

            /// <summary>
            /// End directions that shape the edge's region: GetLerpedShot slides a point along each
            /// one out to the target's side distance and measures t between those two points
            /// instead of between the bare node positions. Edges created by ToggleEdge leave both
            /// at zero.
            /// </summary>
            public Vector3 Node1Normal;
            public Vector3 Node2Normal;

            /// <summary>
            /// Largest side distance from the edge at which the edge still counts; zero or a
            /// negative value disables the limit.
            /// </summary>
            public float MaxDistance;

            public Edge(int nodeIndex1 = 0, int nodeIndex2 = 0)
            {
                this.NodeIndex1 = nodeIndex1;
                this.NodeIndex2 = nodeIndex2;
            }
        };

        [Serializable]
        public struct Triangle
        {
            public int NodeIndex1;
            public int NodeIndex2;
            public int NodeIndex3;

            /// <summary>
            /// Largest distance between a point and its projection onto the triangle's plane that
            /// Contains accepts; zero disables the limit, while a negative value makes every point
            /// fail.
            /// </summary>
            public float MaxYDistance;
        }

        /// <summary>
        /// Barycentric weights: WeightN belongs to node N and is the area of the sub-triangle
        /// opposite that node divided by the whole triangle's area.
        /// </summary>
        private struct TriangleWeight
        {
            public float Weight1;
            public float Weight2;
            public float Weight3;
        }


        public List<CameraShot> CameraShots = new List<CameraShot>();
        public List<Node> Nodes = new List<Node>();
        public List<Edge> Edges = new List<Edge>();
        public List<Triangle> Triangles = new List<Triangle>();

        public CameraShotGraph() {
        }

        /// <summary>
        /// Scores below are negative distances, so a larger score means closer.
        /// </summary>
        public CameraShot GetLerpedShot(Vector3 targetPoint)
        {
            // testing triangles
            for (int i = 0; i < this.Triangles.Count; ++i)
            {
                // The first containing triangle in list order wins, not the closest one, so
                // overlapping triangles resolve by their list order.
                if (Contains(this.Triangles[i], targetPoint))
                {
                    TriangleWeight weights = GetWeights(this.Triangles[i], targetPoint);
                    return Lerp(this.Triangles[i], weights);
                }
            }

            // testing edges
            float maxScoreDirect = Mathf.NegativeInfinity;
            // Direct matches have t inside 0..1 between the two shifted end points; indirect ones
            // fall beyond an end and are kept separately as a fallback.
            Edge bestDirectEdge = null;
            float bestDirectEdgeT = 0;

            float maxScoreIndirect = Mathf.NegativeInfinity;
            Edge bestIndirectEdge = null;
            float bestIndirectEdgeT = 0;

            for (int i = 0; i < this.Edges.Count; ++i) // O(|E|)
            {
                Node node1 = this.Nodes[this.Edges[i].NodeIndex1];
                Node node2 = this.Nodes[this.Edges[i].NodeIndex2];

                Vector3 nodeVec = node2.Position - node1.Position;

                // Fraction along the edge of the target's foot on the edge line: for nodes at
                // (0,0,0) and (4,0,0) and a target at (1,2,0) it is 0.25, and p is (1,0,0).
                float tMin = Vector3.Dot(targetPoint - node1.Position, nodeVec.normalized) / nodeVec.magnitude;

                Vector3 p = node1.Position + tMin * nodeVec;
                // Side offset of the target from the edge, with any part along the cross product
                // of the two end directions removed; dist is the length of what remains.
                Vector3 w = Vector3.ProjectOnPlane(targetPoint - p, Vector3.Cross(this.Edges[i].Node1Normal, this.Edges[i].Node2Normal));
                float dist = w.magnitude;
                // Edges with a positive MaxDistance skip targets that lie farther out to the side.
                if (this.Edges[i].MaxDistance > 0 && dist > this.Edges[i].MaxDistance) continue;

                // These hold points, not normals. Each starts at its node and, when the end
                // direction is not perpendicular to w, moves along that direction by dist divided
                // by its cosine with w, which reaches the same side distance as the target.
                Vector3 node1Normal = node1.Position;
                Vector3 node2Normal = node2.Position;

                float dot1 = Vector3.Dot(this.Edges[i].Node1Normal .normalized, w.normalized);
                float dot2 = Vector3.Dot(this.Edges[i].Node2Normal .normalized, w.normalized);

                if (dot1 != 0)
                    node1Normal = node1.Position + (dist / dot1) * this.Edges[i].Node1Normal.normalized;
                if (dot2 != 0)
                    node2Normal = node2.Position + (dist / dot2) * this.Edges[i].Node2Normal.normalized;

                Vector3 normalVec = node2Normal - node1Normal;
                // If the shifted segment points against the edge, the end directions have crossed
                // before the target's side distance, so the edge is skipped.
                if (Vector3.Dot(normalVec, nodeVec) < 0) continue;
                // Projection of the target onto the shifted segment as a fraction of its length,
                // with 0 and 1 at its ends.
                float t = Vector3.Dot(targetPoint - node1Normal, normalVec) / normalVec.sqrMagnitude;

                if (t >= 0 && t <= 1) // direct
                {
                    // Negated distance to the point at fraction t along the original, unshifted
                    // edge.
                    float score = -Vector3.Distance(targetPoint, node1.Position + t * nodeVec);

                    if (score > maxScoreDirect)
                    {
                        maxScoreDirect = score;
                        bestDirectEdge = this.Edges[i];
                        bestDirectEdgeT = t;
                    }
                }
                else // indirect
                {
                    // Beyond an end, the score also subtracts the distance from the foot p to the
                    // nearer node, so an edge the target overshoots by less is preferred.
                    float scoreIndirect = -dist;
                    if (t < 0)
                        scoreIndirect -= Vector3.Distance(p, node1.Position);
                    else if (t > 1)
                        scoreIndirect -= Vector3.Distance(p, node2.Position);

                    if (scoreIndirect > maxScoreIndirect)
                    {
                        maxScoreIndirect = scoreIndirect;
                        bestIndirectEdge = this.Edges[i];
                        bestIndirectEdgeT = t;
                    }
                }
            }

            // testing nodes
            float maxScorePoint = Mathf.NegativeInfinity;
            Node bestNode = null;

            for (int i = 0; i < this.Nodes.Count; ++i) // O(|N|)
            {
                Node node = this.Nodes[i];
                float score = -Vector3.Distance(node.Position, targetPoint);

                if (score > maxScorePoint)
                {
                    maxScorePoint = score;
                    bestNode = node;
                }
            }

            // compare scores between nodes and edges
            float weightTriangleFavor = 1.1f;
            // Scores are negative, so scaling the node score by 1.1 lowers the bar for edges: with
            // the nearest node 2 away the threshold is -2.2, and a direct edge at distance 2.1
            // still wins.
            if (bestDirectEdge != null && maxScoreDirect >= weightTriangleFavor * maxScorePoint)
            {
                return Lerp(bestDirectEdge, bestDirectEdgeT);
            }
            else if (bestIndirectEdge == null || (bestNode != null && maxScorePoint > maxScoreIndirect))
            {
                // The nearest node wins when no indirect edge exists or when it scores strictly
                // higher than the best indirect edge. Otherwise the indirect edge is blended, and
                // because its t lies outside 0..1, the clamping Unity Lerp calls in CameraShot
                // give the position, rotation and field of view of the nearer end.
                return new CameraShot(this.CameraShots[bestNode.CameraShotIndex]);
            }
            else return Lerp(bestIndirectEdge, bestIndirectEdgeT);
        }

        /// <summary>
        /// t of 0 gives the shot of NodeIndex1 and 1 gives that of NodeIndex2.
        /// </summary>
        private CameraShot Lerp(Edge edge, float t)
        {
            int cameraIndex1 = this.Nodes[edge.NodeIndex1].CameraShotIndex;
            int cameraIndex2 = this.Nodes[edge.NodeIndex2].CameraShotIndex;

            CameraShot newShot = CameraShot.Lerp(CameraShots[cameraIndex1], CameraShots[cameraIndex2], t);

            return newShot;
        }

        /// <summary>
        /// Blends pairwise around the triangle, then blends those results, each step through the
        /// weighted CameraShot.Lerp. At node1, with weights (1,0,0), the pairs give shot1, shot3
        /// and shot1 with combined weights 1, 0 and 1, so the next step keeps shot1 and the last
        /// mixes shot1 with itself, matching shot1's camera values.
        /// </summary>
        private CameraShot Lerp(Triangle triangle, TriangleWeight weight)
        {
            int cameraIndex1 = this.Nodes[triangle.NodeIndex1].CameraShotIndex;
            int cameraIndex2 = this.Nodes[triangle.NodeIndex2].CameraShotIndex;
            int cameraIndex3 = this.Nodes[triangle.NodeIndex3].CameraShotIndex;

            CameraShot shot1 = CameraShots[cameraIndex1];
            CameraShot shot2 = CameraShots[cameraIndex2];
            CameraShot shot3 = CameraShots[cameraIndex3];

            CameraShot newShot1 = CameraShot.Lerp(shot1, shot2, weight.Weight1, weight.Weight2);
            CameraShot newShot2 = CameraShot.Lerp(shot2, shot3, weight.Weight2, weight.Weight3);
            CameraShot newShot3 = CameraShot.Lerp(shot3, shot1, weight.Weight3, weight.Weight1);

            float newWeight1 = weight.Weight1 + weight.Weight2;
            float newWeight2 = weight.Weight2 + weight.Weight3;
            float newWeight3 = weight.Weight3 + weight.Weight1;

            CameraShot newShot = CameraShot.Lerp(newShot1, newShot2, newWeight1, newWeight2);
            return CameraShot.Lerp(newShot, newShot3, newWeight1 + newWeight2, newWeight3);
        }

        /// <summary>
        /// Treats the triangle as a prism: the point is projected onto the triangle's plane,
        /// rejected if an active MaxYDistance is exceeded, and then tested with signed barycentric
        /// weights.
        /// </summary>
        private bool Contains(Triangle t, Vector3 point)
        {
            Vector3 node1 = this.Nodes[t.NodeIndex1].Position;
            Vector3 node2 = this.Nodes[t.NodeIndex2].Position;
            Vector3 node3 = this.Nodes[t.NodeIndex3].Position;

            Vector3 p = node1 + Vector3.ProjectOnPlane(point - node1, Vector3.Cross(node2 - node1, node3 - node1));

            if (t.MaxYDistance != 0 && Vector3.Distance(p, point) > t.MaxYDistance)
                return false;

            Vector3 e1 = node1 - p;
            Vector3 e2 = node2 - p;
            Vector3 e3 = node3 - p;

            // Cross(node1-node2, node1-node3) equals Cross(node2-node1, node3-node1), the
            // triangle's normal, and its length is twice the triangle's area.
            Vector3 cross12 = Vector3.Cross(node1 - node2, node1 - node3);
            float denominator = cross12.magnitude;

            Vector3 cross23 = Vector3.Cross(e2, e3);
            Vector3 cross31 = Vector3.Cross(e3, e1);
            Vector3 cross12_ = Vector3.Cross(e1, e2);

            // Each weight is a sub-triangle's area over the whole area, made negative when that
            // sub-triangle's winding points against the triangle's normal, which happens when the
            // projected point lies beyond the opposite side.
            float w1 = cross23.magnitude / denominator * Mathf.Sign(Vector3.Dot(cross12, cross23));
            float w2 = cross31.magnitude / denominator * Mathf.Sign(Vector3.Dot(cross12, cross31));
            float w3 = cross12_.magnitude / denominator * Mathf.Sign(Vector3.Dot(cross12, cross12_));

            // Bounds are inclusive, so points exactly on an edge or corner count as inside.
            return 0 <= w1 && w1 <= 1 && 0 <= w2 && w2 <= 1 && 0 <= w3 && w3 <= 1;
        }

        /// <summary>
        /// Uses the same area ratios as Contains but unsigned, which is enough because its only
        /// call comes after Contains accepted the point; at the centroid each weight is 1/3.
        /// </summary>
        private TriangleWeight GetWeights(Triangle t, Vector3 point)
        {
            Vector3 node1 = this.Nodes[t.NodeIndex1].Position;
            Vector3 node2 = this.Nodes[t.NodeIndex2].Position;
            Vector3 node3 = this.Nodes[t.NodeIndex3].Position;

            Vector3 p = node1 + Vector3.ProjectOnPlane(point - node1, Vector3.Cross(node2 - node1, node3 - node1));

            Vector3 e1 = node1 - p;
            Vector3 e2 = node2 - p;
            Vector3 e3 = node3 - p;

            float denominator = Vector3.Cross(node2 - node1, node3 - node1).magnitude;

            return new TriangleWeight
                    { 
                        Weight1 = Vector3.Cross(e2, e3).magnitude / denominator,
                        Weight2 = Vector3.Cross(e1, e3).magnitude / denominator,
                        Weight3 = Vector3.Cross(e1, e2).magnitude / denominator
                    };
        }

        /// <summary>
        /// Swaps two nodes in the list and rewrites every edge and triangle index, so each keeps
        /// referring to the same node objects; equal or out-of-range indices change nothing.
        /// </summary>
        public void SwapNodes(int nodeIndex1, int nodeIndex2)
        {
            if (nodeIndex1 == nodeIndex2) return;
            if (nodeIndex1 < 0 || nodeIndex2 < 0 || nodeIndex1 >= this.Nodes.Count || nodeIndex2 >= this.Nodes.Count)
            {
                // this should not happen - we should have this check in the caller
                Debug.LogError("Index out of bounds");
                return;
            }

            Node tempNode = this.Nodes[nodeIndex1];
            this.Nodes[nodeIndex1] = this.Nodes[nodeIndex2];
            this.Nodes[nodeIndex2] = tempNode;

            // The else-if in each pair keeps an index that was just rewritten from being swapped
            // back by the second test.
            foreach(Edge edge in this.Edges) {
                // replace references to nodeIndex1 by nodeIndex2 or vice versa
                if (edge.NodeIndex1 == nodeIndex1)
                {
                    edge.NodeIndex1 = nodeIndex2;
                }
                else if (edge.NodeIndex1 == nodeIndex2)
                {
                    edge.NodeIndex1 = nodeIndex1;
                }

                if (edge.NodeIndex2 == nodeIndex1)
                {
                    edge.NodeIndex2 = nodeIndex2;
                }
                else if (edge.NodeIndex2 == nodeIndex2)
                {
                    edge.NodeIndex2 = nodeIndex1;
                }
            }

            for (int i = 0; i < this.Triangles.Count; ++i )
            {
                Triangle triangle = this.Triangles[i];
                if (triangle.NodeIndex1 == nodeIndex1)
                {
                    triangle.NodeIndex1 = nodeIndex2;
                }
                else if (triangle.NodeIndex1 == nodeIndex2)
                {
                    triangle.NodeIndex1 = nodeIndex1;
                }

                if (triangle.NodeIndex2 == nodeIndex1)
                {
                    triangle.NodeIndex2 = nodeIndex2;
                }
                else if (triangle.NodeIndex2 == nodeIndex2)
                {
                    triangle.NodeIndex2 = nodeIndex1;
                }

                if (triangle.NodeIndex3 == nodeIndex1)
                {
                    triangle.NodeIndex3 = nodeIndex2;
                }
                else if (triangle.NodeIndex3 == nodeIndex2)
                {
                    triangle.NodeIndex3 = nodeIndex1;
                }

                // Triangle is a struct, so the edited copy must be written back into the list or
                // the change is lost.
                this.Triangles[i] = triangle;
            }
        }

        /// <summary>
        /// Adds an edge between two distinct nodes when none exists in either direction, and
        /// otherwise removes it; a new edge has zero end directions and no MaxDistance limit.
        /// </summary>
        public void ToggleEdge(int index1, int index2)
        {
            if (index1 == index2) return;

            if (index1 < 0 || index2 < 0 || index1 >= this.Nodes.Count || index2 >= this.Nodes.Count)
            {
                // this should not happen - we should have this check in the caller
                Debug.LogError("Index out of bounds");
                return;
            }

            // Search for traversed edge
            int edgeIndex = FindEdgeListIndex(index1, index2);

            if (edgeIndex == -1) // if not found, create a new entry
            {
                Edge newEdge = new CameraShotGraph.Edge(index1, index2);
                this.Edges.Add(newEdge);
            }
            else // if found, delete the entry
            {
                this.Edges.RemoveAt(edgeIndex);
            }
        }

        /// <summary>
        /// Returns the first edge that joins the two nodes in either order, or -1.
        /// </summary>
        private int FindEdgeListIndex(int nodeIndex1, int nodeIndex2)
        {
            int result = -1;

            for (int i = 0; i < this.Edges.Count; ++i) 
            {
                if ((this.Edges[i].NodeIndex1 == nodeIndex1 && this.Edges[i].NodeIndex2 == nodeIndex2)
                    || (this.Edges[i].NodeIndex2 == nodeIndex1 && this.Edges[i].NodeIndex1 == nodeIndex2)) 
                {
                    result = i;
                    break;
                }
            }

            return result;
        }
    }
}
