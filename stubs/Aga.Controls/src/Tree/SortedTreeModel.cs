// Stand-in for Aga.Controls.Tree.SortedTreeModel (Aga.Controls): shows an inner model with every node's children
// ordered by a comparer; a new comparer reorders the whole tree.
using System;
using System.Collections;

namespace Aga.Controls.Tree
{
    public class SortedTreeModel : ITreeModel
    {
        private readonly ITreeModel innerModel;
        private IComparer comparer;

        public SortedTreeModel(ITreeModel innerModel)
        {
            this.innerModel = innerModel;
            innerModel.NodesChanged += delegate(object sender, TreeModelEventArgs e) { if (NodesChanged != null) NodesChanged(this, e); };
            innerModel.NodesInserted += delegate(object sender, TreeModelEventArgs e) { if (NodesInserted != null) NodesInserted(this, e); };
            innerModel.NodesRemoved += delegate(object sender, TreeModelEventArgs e) { if (NodesRemoved != null) NodesRemoved(this, e); };
            innerModel.StructureChanged += delegate(object sender, TreePathEventArgs e) { if (StructureChanged != null) StructureChanged(this, e); };
        }

        public IComparer Comparer
        {
            get { return comparer; }
            set
            {
                comparer = value;
                if (StructureChanged != null)
                    StructureChanged(this, new TreePathEventArgs());
            }
        }

        public IEnumerable GetChildren(TreePath treePath)
        {
            ArrayList list = new ArrayList();
            foreach (object child in innerModel.GetChildren(treePath))
                list.Add(child);
            if (comparer != null)
                list.Sort(comparer);
            return list;
        }

        public bool IsLeaf(TreePath treePath)
        {
            return innerModel.IsLeaf(treePath);
        }

        public event EventHandler<TreeModelEventArgs> NodesChanged;

        public event EventHandler<TreeModelEventArgs> NodesInserted;

        public event EventHandler<TreeModelEventArgs> NodesRemoved;

        public event EventHandler<TreePathEventArgs> StructureChanged;
    }
}
