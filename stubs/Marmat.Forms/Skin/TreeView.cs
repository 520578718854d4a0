// Stand-in for the Marmat.Forms control library (not obtainable), written from its callers.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Marmat.Forms.Skin
{
    public class TreeNode
    {
        internal TreeNode parent;
        internal TreeView treeView;

        public TreeNode()
        {
            this.Nodes = new TreeNodeCollection(this, null);
        }

        public string Text { get; set; }
        public string Name { get; set; }
        public object Tag { get; set; }
        public TreeNodeCollection Nodes { get; }
        public bool IsExpanded { get; private set; }

        /// <summary>
        /// Depth of the node: 0 for a root node.
        /// </summary>
        public int Level => this.parent == null ? 0 : this.parent.Level + 1;

        internal TreeView TreeView => this.treeView ?? this.parent?.TreeView;

        public void Expand()
        {
            this.IsExpanded = true;
            this.TreeView?.Invalidate();
        }

        public void Collapse()
        {
            this.IsExpanded = false;
            this.TreeView?.Invalidate();
        }
    }

    public class TreeNodeCollection : Collection<TreeNode>
    {
        private readonly TreeNode owner;
        private readonly TreeView view;

        internal TreeNodeCollection(TreeNode owner, TreeView view)
        {
            this.owner = owner;
            this.view = view;
        }

        protected override void InsertItem(int index, TreeNode item)
        {
            item.parent = this.owner;
            item.treeView = this.view;
            base.InsertItem(index, item);
            (this.view ?? this.owner.TreeView)?.Invalidate();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            // The tree's own nodes take the selection with them.
            if (this.view != null)
                this.view.SelectedNode = null;
            (this.view ?? this.owner.TreeView)?.Invalidate();
        }
    }

    public class DrawTreeNodeEventArgs : EventArgs
    {
        public DrawTreeNodeEventArgs(Graphics graphics, TreeNode node, Rectangle bounds)
        {
            this.Graphics = graphics;
            this.Node = node;
            this.Bounds = bounds;
        }

        public Graphics Graphics { get; }
        public TreeNode Node { get; }
        public Rectangle Bounds { get; }
    }

    public class MeasureTreeNodeEventArgs : EventArgs
    {
        public MeasureTreeNodeEventArgs(TreeNode node, Size size)
        {
            this.Node = node;
            this.Size = size;
        }

        public TreeNode Node { get; }

        /// <summary>
        /// Size of the node's row; starts as the control width by ItemHeight.
        /// </summary>
        public Size Size { get; set; }
    }

    public class TreeViewEventArgs : EventArgs
    {
        public TreeViewEventArgs(TreeNode node)
        {
            this.Node = node;
        }

        public TreeNode Node { get; }
    }

    public delegate void DrawTreeNodeEventHandler(object sender, DrawTreeNodeEventArgs e);
    public delegate void MeasureNodeEventHandler(object sender, MeasureTreeNodeEventArgs e);
    public delegate void TreeViewEventHandler(object sender, TreeViewEventArgs e);

    /// <summary>
    /// Tree of nodes shown one row each, children of expanded nodes below their parent; a left
    /// click selects the node and raises AfterSelect (also for the selected node, so a handler can
    /// toggle it).
    /// </summary>
    public class TreeView : ScrollControl
    {
        private readonly List<KeyValuePair<TreeNode, Rectangle>> rows = new List<KeyValuePair<TreeNode, Rectangle>>();

        public TreeView()
        {
            this.Nodes = new TreeNodeCollection(null, this);
            this.AutoScroll = true;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TreeNodeCollection Nodes { get; }

        public Color BorderColor { get; set; } = Color.Transparent;
        public TreeViewDrawMode DrawMode { get; set; }
        [DefaultValue(20)]
        public int ItemHeight { get; set; } = 20;
        [DefaultValue(19)]
        public int Indent { get; set; } = 19;

        /// <summary>
        /// The node under the mouse, or null.
        /// </summary>
        [Browsable(false)]
        public TreeNode MouseMoveNode { get; set; }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TreeNode SelectedNode { get; set; }

        public event DrawTreeNodeEventHandler DrawNode;
        public event MeasureNodeEventHandler MeasureNode;
        public event TreeViewEventHandler AfterSelect;

        private void AddRows(TreeNodeCollection nodes, ref int y)
        {
            foreach (var node in nodes)
            {
                var args = new MeasureTreeNodeEventArgs(node, new Size(this.ClientSize.Width, this.ItemHeight));
                this.MeasureNode?.Invoke(this, args);
                this.rows.Add(new KeyValuePair<TreeNode, Rectangle>(node, new Rectangle(new Point(0, y), args.Size)));
                y += args.Size.Height;
                if (node.IsExpanded)
                    this.AddRows(node.Nodes, ref y);
            }
        }

        private TreeNode NodeFromPoint(Point point)
        {
            point.Y += this.VerticalScroll.Value;
            foreach (var row in this.rows)
                if (row.Value.Contains(point))
                    return row.Key;
            return null;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            this.rows.Clear();
            int height = 0;
            this.AddRows(this.Nodes, ref height);
            this.SetContentSize(0, height);
            int offset = this.VerticalScroll.Value;
            using (var back = new SolidBrush(this.BackColor))
                e.Graphics.FillRectangle(back, this.ClientRectangle);
            foreach (var row in this.rows)
            {
                var bounds = row.Value;
                bounds.Y -= offset;
                if (bounds.Bottom < 0 || bounds.Top > this.ClientSize.Height)
                    continue;
                if (this.DrawNode != null && this.DrawMode != TreeViewDrawMode.Normal)
                    this.DrawNode(this, new DrawTreeNodeEventArgs(e.Graphics, row.Key, bounds));
                else
                {
                    if (row.Key == this.SelectedNode)
                        e.Graphics.FillRectangle(SystemBrushes.Highlight, bounds);
                    var text = bounds;
                    text.X += row.Key.Level * this.Indent + 4;
                    TextRenderer.DrawText(e.Graphics, (row.Key.Nodes.Count > 0 ? (row.Key.IsExpanded ? "- " : "+ ") : "") + row.Key.Text, this.Font, text,
                        row.Key == this.SelectedNode ? SystemColors.HighlightText : this.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
                }
            }
            if (this.BorderColor.A > 0)
                using (var pen = new Pen(this.BorderColor))
                    e.Graphics.DrawRectangle(pen, 0, 0, this.Width - 1, this.Height - 1);
            base.OnPaint(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            var node = e.Button == MouseButtons.Left ? this.NodeFromPoint(e.Location) : null;
            if (node != null)
            {
                this.SelectedNode = node;
                this.Invalidate();
                this.AfterSelect?.Invoke(this, new TreeViewEventArgs(node));
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            this.MouseMoveNode = this.NodeFromPoint(e.Location);
            base.OnMouseMove(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            this.MouseMoveNode = null;
            base.OnMouseLeave(e);
        }
    }
}
