/*
 * Stores items of any type at 3D points in a fixed-bounds octree so they can be added, removed,
 * looked up by position, or gathered by a caller-supplied cell test. Each node starts as a leaf
 * with parallel position and member arrays sized to the per-node limit. When a full leaf gets
 * another insert, Redistribute splits it into eight equal octants, moves its members down, and
 * nulls its arrays. After that split, "members == null" marks an interior node in every recursive
 * helper. The constructor sets the root bounds once, and any point outside them is rejected.
 */
using UnityEngine;
using System.Collections.Generic;

//////////////////////////////////////////////////////////////////////////
public class OctTree<T>
{
    // Nested type
    private class Node
    {
        /// <summary>
        /// Parallel to members: slot i holds the position of members[i], and only the first count
        /// slots are live.
        /// </summary>
        public Vector3[] positions;
        public T[] members;
        public int count;
        /// <summary>
        /// Null while the node is a leaf; once Redistribute runs it holds exactly eight octants,
        /// indexed by sign of offset with x as the high bit, y middle, z low.
        /// </summary>
        public OctTree<T>.Node[] children;
        public Bounds bounds;

        public Node(int max, Vector3 center, Vector3 size)
        {
            count = 0;
            positions = new Vector3[max];
            members = new T[max];
            children = null;
            bounds = new Bounds(center, size);
        }
    }

    // Root node is sized to contain all objects
    private Node root;
    /// <summary>
    /// Overwritten by the constructor; it also sets the array length of every node created later.
    /// </summary>
    private int maxMembersPerNode = 100;

    //-------------------------------------------------------------------------------
    public OctTree(Vector3 center, Vector3 size, int max =100)
    {
        // Size needs a non-zero in all 3 dimensions.  2D is ok.
        if (size.x == 0)
            size.x = 1;
        // A zero extent would make a flat root box that can hold no point, so each zero axis is
        // widened to 1, letting planar data still be inserted.
        if (size.y == 0)
            size.y = 1;
        if (size.z == 0)
            size.z = 1;
        maxMembersPerNode = max;
        root = new Node(maxMembersPerNode, center, size);
    }

    //-------------------------------------------------------------------------------
    public void Clear()
    {
        // Keeps the root's bounds and capacity but drops every node below it, so all members are
        // released in one step.
        Vector3 pos = root.bounds.center;
        Vector3 size = root.bounds.size;
        root = new Node(maxMembersPerNode, pos, size);
    }

    //-------------------------------------------------------------------------------
    public void PrintStats()
    {
        int count; int maxdepth;
        RecursiveStats(root, 0, out count, out maxdepth);
        Debug.Log("Tree has " + count + " in " + maxdepth + " levels");
    }

    //-------------------------------------------------------------------------------
    // Assumes node initially called with is not null
    private void RecursiveStats(Node node, int depth, out int count, out int maxdepth)
    {
        // An interior node has nulled arrays, so its count is the sum over its eight children and
        // its depth is the deepest child's; a leaf reports its own count at the depth passed in.
        if( node.members == null )
        {
            maxdepth = depth;
            count = 0;
            int child_count; int child_maxdepth;
            for(int i=0;i<8;i++)
            {
                RecursiveStats(node.children[i],depth+1,out child_count, out child_maxdepth);
                count = count + child_count;
                maxdepth = Mathf.Max(maxdepth,child_maxdepth);
            }
        }
        else
        {
            maxdepth = depth;
            count = node.count;
        }
    }


    //-------------------------------------------------------------------------------
    public void DrawGizmos(Transform xform)
    {
        Matrix4x4 old = Gizmos.matrix;
        // Drawing in the transform's space places the boxes where the tree's local coordinates sit
        // in the scene; the previous matrix is restored afterwards so other gizmo code is
        // unaffected.
        Gizmos.matrix = xform.localToWorldMatrix;  
          DrawGizmosRecursive(root);
        Gizmos.matrix = old;
    }

    //-------------------------------------------------------------------------------
    // Reccursive Helper 
    private void DrawGizmosRecursive(Node node)
    {
        if (node.children != null)
        {
            for (int i = 0; i < 8; i++)
                DrawGizmosRecursive(node.children[i]);
        }
        else
        {
            // Only leaf cells are drawn, so a split shows as eight smaller boxes filling the
            // parent.
            Gizmos.DrawWireCube(node.bounds.center, node.bounds.size);
        }
    }

    //-------------------------------------------------------------------------------
    public bool AddMember(Vector3 position, T member)
    {
        // The root never grows, so a point outside its bounds cannot be placed anywhere and the
        // insert is refused with an error.
        if( !root.bounds.Contains(position) )
        {
            Debug.LogError("OctTree " + root.bounds + " not initialized large enough for " + position);
            return false;
        }

        return AddRecursive(root,position,member);
    }

    //-------------------------------------------------------------------------------
    // Reccursive Helper 
    private bool AddRecursive(Node node, Vector3 position, T member)
    {
        // Add if space in leaf
        if ((node.members != null) && (node.count < maxMembersPerNode))
        {
            // Appends into the next free slot; the count check above keeps this inside the array.
            node.positions[node.count] = position;
            node.members[node.count] = member;
            node.count ++;
            return true; 
        }
        // Otherwise, split a leaf into children
        if ( (node.children == null) && !Redistribute(node) )
            return false;

        // Pick best child
        for (int i = 0; i < 8; i++)
        {
            // Test which sub-cell this point would be in
            if (node.children[i].bounds.Contains(position))
                return AddRecursive(node.children[i], position, member);
        }
        // should not happen, but return false anyway
        return false;
    }

    //-------------------------------------------------------------------------------
    // Helper: creates 8 children, split into 8 equal parts of parent.  
    private bool Redistribute( Node node )
    {
        // Abort of bounds collapse below threshold
        Vector3 size = node.bounds.size * 0.5f;
        // The child size is half the parent; once it has shrunk to zero, points can no longer be
        // separated and the insert fails instead of splitting forever.
        if (size == Vector3.zero)  // equiv of "float equal"
            return false;

        // A quarter of the parent's size is the offset from the parent centre to each child
        // centre. For example, a parent at the origin with size 8 gives children of size 4 centred
        // at (±2, ±2, ±2).
        Vector3 childsize = (size * 0.5f);

        // Create 8 children
        node.children = new Node[8];
        Vector3 childCenter = node.bounds.center + new Vector3(-childsize.x , -childsize.y, -childsize.z);
        node.children[0] = new Node(maxMembersPerNode, childCenter, size);
        childCenter = node.bounds.center + new Vector3(-childsize.x, -childsize.y, childsize.z);
        node.children[1] = new Node(maxMembersPerNode, childCenter, size);
        childCenter = node.bounds.center + new Vector3(-childsize.x, childsize.y, -childsize.z);
        node.children[2] = new Node(maxMembersPerNode, childCenter, size);
        childCenter = node.bounds.center + new Vector3(-childsize.x, childsize.y, childsize.z);
        node.children[3] = new Node(maxMembersPerNode, childCenter, size);
        childCenter = node.bounds.center + new Vector3(childsize.x, -childsize.y, -childsize.z);
        node.children[4] = new Node(maxMembersPerNode, childCenter, size);
        childCenter = node.bounds.center + new Vector3(childsize.x, -childsize.y, childsize.z);
        node.children[5] = new Node(maxMembersPerNode, childCenter, size);
        childCenter = node.bounds.center + new Vector3(childsize.x, childsize.y, -childsize.z);
        node.children[6] = new Node(maxMembersPerNode, childCenter, size);
        childCenter = node.bounds.center + new Vector3(childsize.x, childsize.y, childsize.z);
        node.children[7] = new Node(maxMembersPerNode, childCenter, size);

        // Redistribute, put each member of original leaf into correct child
        for (int i = 0; i < node.count; i++)
        {
            // Seach 8 child bounds for point
            bool found = false;
            // The first child in index order whose bounds contain the point takes it. Since the
            // parent held at most the per-node limit and each child starts empty, every member
            // fits in its child without splitting again.
            for (int j = 0; j < 8; j++)
            {
                // Test which sub-cell this point would be in
                if (node.children[j].bounds.Contains(node.positions[i]))
                {
                    found = true;
                    AddRecursive(node.children[j], node.positions[i], node.members[i]);
                    break;
                }
            }
            // Search failure is really bad.
            if (!found)
                return false;
        }
        // remember how many members to sanity check no memebers lost
        int count = node.count;

        // done with lists in index
        node.positions = null;
        // Nulling the arrays turns this node into an interior node for every other method, which
        // all test members before children.
        node.members = null;
        node.count = 0;

        // Sanity check redistribute didn't loose any members.
        int new_count; int unused;
        // With the arrays nulled, RecursiveStats now sums the children, so this compares the total
        // moved down against the count saved beforehand.
        RecursiveStats(node,0, out new_count, out unused);
        if( new_count != count )
        {
            Debug.LogError("Redistribute failed to maintain count " + new_count + " != " + count);
            return false;
        }
        return true;
    }

    //-------------------------------------------------------------------------------
    public bool RemoveMember(Vector3 position, T id)
    {
        if (root.bounds.Contains(position))
            return RemoveRecursive(root, position, id);
        else
            return false;
    }

    //-------------------------------------------------------------------------------
    private bool RemoveRecursive(Node node, Vector3 position, T id)
    {
        if (node.members != null)
        {
            for (int i = 0; i < node.count; i++)
            {
                Vector3 offset = node.positions[i] - position;
                // A match needs the same item and a stored position within 0.1 units (squared
                // distance under 0.01), so the caller must pass nearly the position used when
                // adding.
                if (offset.sqrMagnitude < 0.01f && EqualityComparer<T>.Default.Equals(node.members[i],id))
                {
                    node.count--;
                    // The last live entry is moved into the freed slot, so removal does not keep
                    // member order. Interior nodes are not merged back when they empty.
                    node.positions[i] = node.positions[node.count];
                    node.members[i] = node.members[node.count];
                    return true;
                }
            }
            return false;
        }
        else if (node.children != null)
        {
            for (int i = 0; i < 8; i++)
            {
                // Every child containing the point is searched, so a point lying on a shared face
                // can still be found in whichever neighbour holds it.
                if (node.children[i].bounds.Contains(position) && RemoveRecursive(node.children[i], position, id))
                    return true;
            }
            return false;
        }
        else
        {
            return false;
        }
    }

    //-------------------------------------------------------------------------------
    public T Find(Vector3 position, T id)
    {
        if (root.bounds.Contains(position))
            return FindRecursive(root, position, id);
        else
            return default(T);
    }

    //-------------------------------------------------------------------------------
    private T FindRecursive(Node node, Vector3 position, T id)
    {
        if (node.members != null)
        {
            for (int i = 0; i < node.count; i++)
            {
                Vector3 offset = node.positions[i] - position;
                // The tolerance here is looser than in removal: within 1 unit (squared distance
                // under 1).
                if (offset.sqrMagnitude < 1 && EqualityComparer<T>.Default.Equals(node.members[i],id))
                    return node.members[i];
            }
            return default(T);
        }
        else if( node.children != null)
        {
            for (int i = 0; i < 8; i++)
            {
                if (node.children[i].bounds.Contains(position))
                {
                    T found = FindRecursive(node.children[i], position, id);
                    // A miss is signalled by default(T), so a stored member equal to default(T) is
                    // reported the same as no match.
                    if (!EqualityComparer<T>.Default.Equals(found, default(T)))
                        return found;
                }
            }
        }
        return default(T);
    }


    //-------------------------------------------------------------------------------
    // Delegate used by FindAll.  true to include the cell referenced by center / size
    public delegate bool Predicate(Vector3 center, Vector3 size);
    /// <summary>
    /// The predicate prunes whole cells: a cell's subtree is visited only if the predicate accepts
    /// that cell's centre and size. Each member is then tested as a zero-size cell at its own
    /// position.
    /// </summary>
    public List<T> FindAll(Predicate finder)
    {
        List<T> ret = new List<T>();
        // The root cell is tested first; if it is rejected, the result is an empty list.
        if (finder(root.bounds.center, root.bounds.size))
            FindAllRecursive(root, ret, finder);
        return ret;
    }

    //-------------------------------------------------------------------------------
    // Helper
    private void FindAllRecursive(Node node, List<T> ret, Predicate finder)
    {
        if (node.members != null)
        {
            for (int i = 0; i < node.count; i++)
            {
                // Members are passed with Vector3.zero as the size, so one predicate can treat
                // cells and points alike, for example as an overlap test against a sphere.
                if (finder(node.positions[i], Vector3.zero))
                    ret.Add(node.members[i]);
            }
        }
        else if( node.children != null )
        {
            for (int i = 0; i < 8; i++)
            {
                if (finder(node.children[i].bounds.center, node.children[i].bounds.size))
                    FindAllRecursive(node.children[i], ret, finder);
            }
        }
    }

    //-------------------------------------------------------------------------------
    // Delegate used by Foreach.  Called once for each member in the tree
    public delegate void Map(T member);
    /// <summary>
    /// Visits every stored member once, in leaf order, with no position test.
    /// </summary>
    public void Foreach(Map map)
    {
        ForeachRecursive(root, map);
    }

    //-------------------------------------------------------------------------------
    // Helper
    private void ForeachRecursive(Node node, Map map)
    {
        if (node.members != null)
        {
            for (int i = 0; i < node.count; i++)
            {
                map(node.members[i]);
            }
        }
        else if (node.children != null)
        {
            for (int i = 0; i < 8; i++)
            {
               // An interior node holds no members of its own, so only the children are visited.
               ForeachRecursive(node.children[i],map);
            }
        }
    }
}
