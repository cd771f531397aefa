// Stand-in for Aga.Controls.Tree.TreePath (Aga.Controls): the chain of model objects from the root down to one node.
using System;

namespace Aga.Controls.Tree
{
    public class TreePath
    {
        public static readonly TreePath Empty = new TreePath();

        private readonly object[] path;

        public TreePath()
        {
            path = new object[0];
        }

        public TreePath(object[] path)
        {
            this.path = path;
        }

        /// <summary>The last object of the path, or null for the root.</summary>
        public object LastNode
        {
            get { return path.Length > 0 ? path[path.Length - 1] : null; }
        }

        public bool IsEmpty()
        {
            return path.Length == 0;
        }
    }
}
