// Stand-in for Aga.Controls.Tree.NodeControls.NodeTextBox and DrawEventArgs (Aga.Controls): a node control showing,
// in its column, the text of one property (or field) of each model object; its DrawText event may change the font.
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Aga.Controls.Tree.NodeControls
{
    public class NodeTextBox
    {
        public string DataPropertyName { get; set; }

        public bool EditEnabled { get; set; }

        public bool IncrementalSearchEnabled { get; set; }

        public int LeftMargin { get; set; }

        public TreeColumn ParentColumn { get; set; }

        public event EventHandler<DrawEventArgs> DrawText;

        /// <summary>The value of the named property or field of the model object, as text ("" when it is null).</summary>
        public string GetLabel(object tag)
        {
            object value = null;
            if (tag != null && DataPropertyName != null)
            {
                Type type = tag.GetType();
                PropertyInfo property = type.GetProperty(DataPropertyName);
                if (property != null)
                    value = property.GetValue(tag, null);
                else
                {
                    FieldInfo field = type.GetField(DataPropertyName);
                    if (field != null)
                        value = field.GetValue(tag);
                }
            }
            return value == null ? "" : value.ToString();
        }

        internal Font OnDrawText(TreeNode node, Font font)
        {
            DrawEventArgs args = new DrawEventArgs(node, font);
            if (DrawText != null)
                DrawText(this, args);
            return args.Font;
        }
    }

    public class DrawEventArgs : EventArgs
    {
        private readonly TreeNode node;

        public DrawEventArgs(TreeNode node, Font font)
        {
            this.node = node;
            Font = font;
        }

        /// <summary>The node being drawn; its Tag is the model object.</summary>
        public TreeNode Node
        {
            get { return node; }
        }

        public Font Font { get; set; }
    }
}
