/*
 * Keeps items in a binary tree of rectangles whose nodes live in one list and point at each other
 * by index, so a proxy id is simply a list index that stays fixed while the item lives. Insert and
 * Move call InsertLeaf, which picks a sibling by a perimeter cost and adds a new parent over it.
 * Remove and Move call RemoveLeaf, which puts the sibling in place of the freed parent. Both then
 * call Refit, which walks up to the root, rotating through Balance and Rotate and recomputing each
 * ancestor's box, flags and height. Freed slots go on a stack for reuse.
 */
using System;
using System.Collections.Generic;

namespace Vectrics.Data
{
    /// <summary>
    /// A bounding volume hierarchy of axis aligned rectangles that can change: items are inserted with
    /// their (usually fattened) AABB and flags, moved, removed and queried. Every inner node holds the
    /// union of its children's rectangles and flags, so queries skip whole branches.
    /// </summary>
    public class DynamicAABBTree<T>
    {
        /// <summary>
        /// Called on inner nodes' rectangles as well as leaves'; a false result for an inner node
        /// skips its whole subtree.
        /// </summary>
        public delegate bool QueryPredicate(Rectangle2D aabb);

        public struct LeafPair
        {
            public T A;
            public T B;

            public LeafPair(T a, T b)
            {
                A = a;
                B = b;
            }
        }

        /// <summary>
        /// Index meaning "no node" in the Parent, Child1, Child2 and _root links.
        /// </summary>
        private const int Null = -1;

        /// <summary>
        /// Holds either a leaf (Item set, no children, Height 0) or an inner node (both children
        /// set, Height at least 1); a released slot has Height -1.
        /// </summary>
        private class Node
        {
            public Rectangle2D AABB;
            public int Flags;
            public T Item;
            public int Parent = Null;
            public int Child1 = Null;
            public int Child2 = Null;
            public int Height;

            public bool IsLeaf { get { return Child1 == Null; } }
        }

        /// <summary>
        /// Indexed by proxy id; holds live leaves, inner nodes and released slots together.
        /// </summary>
        private readonly List<Node> _nodes = new List<Node>();
        /// <summary>
        /// Released indices, reused last in, first out by Allocate.
        /// </summary>
        private readonly Stack<int> _free = new Stack<int>();
        private int _root = Null;
        /// <summary>
        /// Number of live items; Validate compares it with the leaves it reaches from the root.
        /// </summary>
        private int _count;

        /// <summary>
        /// Adds an item; returns its proxy id.
        /// </summary>
        public int Insert(T item, Rectangle2D aabb, int flags)
        {
            // The new leaf's own Node, so the fields below set up a fresh object.
            int id = Allocate();
            Node node = _nodes[id];
            node.AABB = aabb;
            node.Flags = flags;
            node.Item = item;
            node.Height = 0;
            // May also allocate a second slot for the new parent node.
            InsertLeaf(id);
            _count++;
            return id;
        }

        public void Remove(int proxyId)
        {
            CheckLeaf(proxyId);
            // Unlinking must come before Release, because RemoveLeaf reads the leaf's Parent link.
            RemoveLeaf(proxyId);
            Release(proxyId);
            _count--;
        }

        /// <summary>
        /// Gives the item a new rectangle, keeping its proxy id.
        /// </summary>
        public void Move(int proxyId, Rectangle2D aabb)
        {
            CheckLeaf(proxyId);
            // The leaf keeps its slot and Height 0 between these calls, so the proxy id stays the
            // same; the inner parent is freed and a new one allocated, possibly in that same slot.
            RemoveLeaf(proxyId);
            _nodes[proxyId].AABB = aabb;
            InsertLeaf(proxyId);
        }

        public Rectangle2D GetAABB(int proxyId)
        {
            CheckLeaf(proxyId);
            return _nodes[proxyId].AABB;
        }

        /// <summary>
        /// Every item having all the bits of the mask.
        /// </summary>
        public IEnumerable<T> Query(int mask)
        {
            return Query(null, mask);
        }

        /// <summary>
        /// Every item whose rectangle satisfies the predicate. The predicate must hold for a
        /// rectangle whenever it holds for a rectangle inside it (overlap, containment of a point ...).
        /// </summary>
        public IEnumerable<T> Query(QueryPredicate predicate)
        {
            return Query(predicate, 0);
        }

        /// <summary>
        /// A mask of 0 lets every node through, because (flags &amp; 0) == 0. An inner node's flags
        /// are the OR of its leaves', so if a bit is missing there, no leaf below has it and the
        /// branch is skipped.
        /// </summary>
        public IEnumerable<T> Query(QueryPredicate predicate, int mask)
        {
            var result = new List<T>();
            if (_root == Null)
                return result;
            var stack = new Stack<int>();
            stack.Push(_root);
            while (stack.Count > 0)
            {
                Node node = _nodes[stack.Pop()];
                // Passing this test on an inner node does not prove any leaf passes; each leaf is
                // tested again when it is popped.
                if ((node.Flags & mask) != mask)
                    continue;
                if (predicate != null && !predicate(node.AABB))
                    continue;
                if (node.IsLeaf)
                {
                    result.Add(node.Item);
                }
                else
                {
                    stack.Push(node.Child1);
                    stack.Push(node.Child2);
                }
            }
            return result;
        }

        /// <summary>
        /// Every pair of distinct items whose rectangles overlap, the first having all bits of
        /// maskA and the second all bits of maskB. With equal masks each pair comes once.
        /// </summary>
        public IEnumerable<LeafPair> EnumerateOverlappingLeafs(int maskA, int maskB)
        {
            var result = new List<LeafPair>();
            if (_root == Null)
                return result;
            var stack = new Stack<int>();
            // Goes through every slot as a possible first item and runs one pruned descent from
            // the root for each, so the work grows with the item count times the depth visited.
            for (int a = 0; a < _nodes.Count; a++)
            {
                Node leaf = _nodes[a];
                // Skips inner nodes and released slots, so only live items act as the first of a
                // pair.
                if (!IsLiveLeaf(a) || (leaf.Flags & maskA) != maskA)
                    continue;
                stack.Push(_root);
                while (stack.Count > 0)
                {
                    int id = stack.Pop();
                    Node node = _nodes[id];
                    // Prunes on the second mask and on overlap with the first leaf's rectangle;
                    // Overlaps counts touching edges.
                    if ((node.Flags & maskB) != maskB || !node.AABB.Overlaps(leaf.AABB))
                        continue;
                    if (!node.IsLeaf)
                    {
                        stack.Push(node.Child1);
                        stack.Push(node.Child2);
                        continue;
                    }
                    // An item whose flags hold both masks would otherwise be paired with itself.
                    if (id == a)
                        continue;
                    // With equal masks both orders would be found: keep one.
                    if (maskA == maskB && id < a)
                        continue;
                    result.Add(new LeafPair(leaf.Item, node.Item));
                }
            }
            return result;
        }

        /// <summary>
        /// Checks the tree's structure; throws InvalidOperationException when it is broken.
        /// </summary>
        public void Validate()
        {
            int leaves = 0;
            if (_root != Null)
            {
                // Only the root may lack a parent; ValidateNode checks every link below it.
                if (_nodes[_root].Parent != Null)
                    throw new InvalidOperationException("The root of the AABB tree has a parent.");
                leaves = ValidateNode(_root);
            }
            if (leaves != _count)
                throw new InvalidOperationException("The AABB tree holds " + leaves + " leafs but counts " + _count + ".");
        }

        private int ValidateNode(int id)
        {
            Node node = _nodes[id];
            if (node.IsLeaf)
            {
                if (node.Height != 0)
                    throw new InvalidOperationException("A leaf of the AABB tree has a height.");
                return 1;
            }
            Node c1 = _nodes[node.Child1];
            Node c2 = _nodes[node.Child2];
            if (c1.Parent != id || c2.Parent != id)
                throw new InvalidOperationException("A child of the AABB tree does not point at its parent.");
            if (!node.AABB.Contains(c1.AABB) || !node.AABB.Contains(c2.AABB))
                throw new InvalidOperationException("A node of the AABB tree does not hold its children.");
            // Checks that the node's flags hold every bit of its children's flags; extra bits are
            // not flagged here.
            if ((node.Flags & (c1.Flags | c2.Flags)) != (c1.Flags | c2.Flags))
                throw new InvalidOperationException("A node of the AABB tree lacks its children's flags.");
            if (node.Height != 1 + Math.Max(c1.Height, c2.Height))
                throw new InvalidOperationException("A node of the AABB tree has a wrong height.");
            return ValidateNode(node.Child1) + ValidateNode(node.Child2);
        }

        private bool IsLiveLeaf(int id)
        {
            // Released nodes have the height -1, inner nodes at least 1.
            Node node = _nodes[id];
            return node.IsLeaf && node.Height == 0;
        }

        private void CheckLeaf(int proxyId)
        {
            // Rejects ids outside the list, inner nodes and released slots alike.
            if (proxyId < 0 || proxyId >= _nodes.Count || !IsLiveLeaf(proxyId))
                throw new ArgumentException("No item of the AABB tree has the proxy id " + proxyId + ".", "proxyId");
        }

        private int Allocate()
        {
            if (_free.Count > 0)
            {
                int id = _free.Pop();
                // A fresh Node object, so the released one is not reused.
                _nodes[id] = new Node();
                return id;
            }
            _nodes.Add(new Node());
            return _nodes.Count - 1;
        }

        private void Release(int id)
        {
            Node node = _nodes[id];
            node.Item = default(T);
            node.Parent = Null;
            node.Child1 = Null;
            node.Child2 = Null;
            // Marks the slot as not a live leaf for IsLiveLeaf, although Child1 is Null.
            node.Height = -1;
            _free.Push(id);
        }

        private static float Perimeter(Rectangle2D r)
        {
            return 2f * (r.Width + r.Height);
        }

        private void InsertLeaf(int leaf)
        {
            if (_root == Null)
            {
                _root = leaf;
                _nodes[leaf].Parent = Null;
                return;
            }

            // Find the best sibling: descend where the growth of the perimeters is the smallest.
            Rectangle2D leafAABB = _nodes[leaf].AABB;
            // Example: node 0,0 4x4 (perimeter 16), new leaf 5,0 1x1; the union is 6x4 with
            // perimeter 20, so cost = 40 and inheritance = 8. Leaf child 0,0 2x2 unites to 6x2, so
            // cost1 = 16 + 8 = 24. Leaf child 3,0 1x1 unites to 3x1, so cost2 = 8 + 8 = 16. The
            // descent goes to Child2.
            int index = _root;
            while (!_nodes[index].IsLeaf)
            {
                Node node = _nodes[index];
                float perimeter = Perimeter(node.AABB);
                float combined = Perimeter(Rectangle2D.Union(node.AABB, leafAABB));
                float cost = 2f * combined;
                float inheritance = 2f * (combined - perimeter);
                float cost1 = ChildCost(node.Child1, leafAABB) + inheritance;
                float cost2 = ChildCost(node.Child2, leafAABB) + inheritance;
                // Stops here when pairing the leaf with this whole node is cheaper than going down
                // either child.
                if (cost < cost1 && cost < cost2)
                    break;
                // On equal costs the descent takes Child2.
                index = cost1 < cost2 ? node.Child1 : node.Child2;
            }

            int sibling = index;
            int oldParent = _nodes[sibling].Parent;
            int newParent = Allocate();
            Node parentNode = _nodes[newParent];
            parentNode.Parent = oldParent;
            parentNode.AABB = Rectangle2D.Union(leafAABB, _nodes[sibling].AABB);
            parentNode.Flags = _nodes[leaf].Flags | _nodes[sibling].Flags;
            // Balance reads this stored height before Refit recomputes it, so it has to be right
            // now.
            parentNode.Height = _nodes[sibling].Height + 1;
            parentNode.Child1 = sibling;
            parentNode.Child2 = leaf;
            _nodes[sibling].Parent = newParent;
            _nodes[leaf].Parent = newParent;

            if (oldParent == Null)
            {
                _root = newParent;
            }
            else if (_nodes[oldParent].Child1 == sibling)
            {
                _nodes[oldParent].Child1 = newParent;
            }
            else
            {
                _nodes[oldParent].Child2 = newParent;
            }

            // Starts at the new parent; it may be rotated, and every ancestor up to the root is
            // refitted.
            Refit(_nodes[leaf].Parent);
        }

        private float ChildCost(int child, Rectangle2D leafAABB)
        {
            Node node = _nodes[child];
            float combined = Perimeter(Rectangle2D.Union(node.AABB, leafAABB));
            // A leaf child would become a new parent's sibling, so it costs the whole union; an
            // inner child costs only the growth of its box.
            return node.IsLeaf ? combined : combined - Perimeter(node.AABB);
        }

        private void RemoveLeaf(int leaf)
        {
            // The sole item: the tree becomes empty, and there is no parent to free.
            if (leaf == _root)
            {
                _root = Null;
                return;
            }
            int parent = _nodes[leaf].Parent;
            int grandParent = _nodes[parent].Parent;
            int sibling = _nodes[parent].Child1 == leaf ? _nodes[parent].Child2 : _nodes[parent].Child1;

            // The sibling's subtree is unchanged, so nothing above needs refitting.
            if (grandParent == Null)
            {
                _root = sibling;
                _nodes[sibling].Parent = Null;
            }
            else
            {
                if (_nodes[grandParent].Child1 == parent)
                    _nodes[grandParent].Child1 = sibling;
                else
                    _nodes[grandParent].Child2 = sibling;
                _nodes[sibling].Parent = grandParent;
                Refit(grandParent);
            }
            // Only the inner parent is freed here; the leaf's own slot is left to the caller.
            Release(parent);
            _nodes[leaf].Parent = Null;
        }

        /// <summary>
        /// Walks up from the node, rebalancing and recomputing rectangles, flags and heights.
        /// </summary>
        private void Refit(int index)
        {
            while (index != Null)
            {
                // Balance may return a different index, which now takes this subtree's place. The
                // walk goes on from that node's parent.
                index = Balance(index);
                Node node = _nodes[index];
                Node c1 = _nodes[node.Child1];
                Node c2 = _nodes[node.Child2];
                // The node's children are already current, because the walk comes up from below.
                node.Height = 1 + Math.Max(c1.Height, c2.Height);
                node.AABB = Rectangle2D.Union(c1.AABB, c2.AABB);
                node.Flags = c1.Flags | c2.Flags;
                index = node.Parent;
            }
        }

        /// <summary>
        /// Rotates the subtree of the node when its children's heights differ by more than one;
        /// returns the index of the subtree's new root.
        /// </summary>
        private int Balance(int a)
        {
            Node nodeA = _nodes[a];
            // A node needs height 2 or more for its children's heights to differ by more than one.
            if (nodeA.IsLeaf || nodeA.Height < 2)
                return a;
            int b = nodeA.Child1;
            int c = nodeA.Child2;
            // Positive when Child2 is taller; a difference of 2 or more lifts that child through
            // Rotate.
            int balance = _nodes[c].Height - _nodes[b].Height;
            if (balance > 1)
                return Rotate(a, c, b, true);
            if (balance < -1)
                return Rotate(a, b, c, false);
            return a;
        }

        // Lifts the taller child "up" above a; "other" stays below a.
        private int Rotate(int a, int up, int other, bool upIsChild2)
        {
            Node nodeA = _nodes[a];
            Node nodeUp = _nodes[up];
            int f = nodeUp.Child1;
            int g = nodeUp.Child2;

            // up takes a's place under a's old parent and gets a as its first child. up's height
            // is at least 2, so f and g are real nodes.
            nodeUp.Child1 = a;
            nodeUp.Parent = nodeA.Parent;
            nodeA.Parent = up;
            if (nodeUp.Parent != Null)
            {
                if (_nodes[nodeUp.Parent].Child1 == a)
                    _nodes[nodeUp.Parent].Child1 = up;
                else
                    _nodes[nodeUp.Parent].Child2 = up;
            }
            else
            {
                _root = up;
            }

            int keep, give;
            // The taller grandchild stays under up (on equal heights g stays), and the other moves
            // to the slot in a that pointed at up.
            if (_nodes[f].Height > _nodes[g].Height)
            {
                keep = f;
                give = g;
            }
            else
            {
                keep = g;
                give = f;
            }
            nodeUp.Child2 = keep;
            if (upIsChild2)
                nodeA.Child2 = give;
            else
                nodeA.Child1 = give;
            _nodes[give].Parent = a;

            Node nodeOther = _nodes[other];
            Node nodeGive = _nodes[give];
            // a is refitted first, because up's box, flags and height below are built from a's new
            // values.
            nodeA.AABB = Rectangle2D.Union(nodeOther.AABB, nodeGive.AABB);
            nodeA.Flags = nodeOther.Flags | nodeGive.Flags;
            nodeA.Height = 1 + Math.Max(nodeOther.Height, nodeGive.Height);

            Node nodeKeep = _nodes[keep];
            nodeUp.AABB = Rectangle2D.Union(nodeA.AABB, nodeKeep.AABB);
            nodeUp.Flags = nodeA.Flags | nodeKeep.Flags;
            nodeUp.Height = 1 + Math.Max(nodeA.Height, nodeKeep.Height);
            return up;
        }
    }
}
