// Stand-in for Aga.Controls.Tree.ITreeModel and its event arguments (Aga.Controls): the model a TreeViewAdv shows,
// asked for the children of a path and whether a path is a leaf, and telling the view of its changes.
using System;
using System.Collections;

namespace Aga.Controls.Tree
{
    public interface ITreeModel
    {
        IEnumerable GetChildren(TreePath treePath);

        bool IsLeaf(TreePath treePath);

        event EventHandler<TreeModelEventArgs> NodesChanged;

        event EventHandler<TreeModelEventArgs> NodesInserted;

        event EventHandler<TreeModelEventArgs> NodesRemoved;

        event EventHandler<TreePathEventArgs> StructureChanged;
    }

    public class TreePathEventArgs : EventArgs
    {
        private readonly TreePath path;

        /// <summary>A change of the whole tree (the root path).</summary>
        public TreePathEventArgs() : this(TreePath.Empty)
        {
        }

        public TreePathEventArgs(TreePath path)
        {
            this.path = path;
        }

        public TreePath Path
        {
            get { return path; }
        }
    }

    public class TreeModelEventArgs : TreePathEventArgs
    {
        private readonly object[] children;

        /// <summary>A change of the given children of the node at parent.</summary>
        public TreeModelEventArgs(TreePath parent, object[] children) : base(parent)
        {
            this.children = children;
        }

        public object[] Children
        {
            get { return children; }
        }
    }
}
