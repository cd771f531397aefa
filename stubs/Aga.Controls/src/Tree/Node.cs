// Stand-in for Aga.Controls.Tree.Node (Aga.Controls): a model object that knows its parent.
namespace Aga.Controls.Tree
{
    public class Node
    {
        public Node()
        {
        }

        public Node Parent { get; set; }
    }
}
