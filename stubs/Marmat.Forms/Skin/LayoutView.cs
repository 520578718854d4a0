// Stand-in for the Marmat.Forms control library (not obtainable), written from its callers.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Marmat.Forms.Skin
{
    public class ItemEventArgs : EventArgs
    {
        public ItemEventArgs(object item)
        {
            this.Item = item;
        }

        public object Item { get; }
    }

    /// <summary>
    /// Items laid out left to right in rows of ItemSize cells inside the Padding, spaced by
    /// ColumnSpacing and RowSpacing, scrolled vertically; each cell is drawn by DrawItem.
    /// </summary>
    public class LayoutView : ItemsControl
    {

        public LayoutView()
        {
            this.Items = new ObjectCollection(this.Invalidate);
            this.AutoScroll = true;
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ObjectCollection Items { get; }

        public Size ItemSize { get; set; } = new Size(100, 100);
        public int ColumnSpacing { get; set; }
        public int RowSpacing { get; set; }
        public Color BorderColor { get; set; } = Color.Transparent;

        public event DrawItemEventHandler DrawItem;
        public event EventHandler<ItemEventArgs> ItemClick;
        public event EventHandler<ItemEventArgs> ItemDoubleClick;

        private int Columns => Math.Max(1, (this.ClientSize.Width - this.Padding.Horizontal + this.ColumnSpacing) / (this.ItemSize.Width + this.ColumnSpacing));

        /// <summary>
        /// Cell of the item in content coordinates (not shifted by the scroll offset).
        /// </summary>
        private Rectangle GetItemBounds(int index)
        {
            int columns = this.Columns;
            return new Rectangle(this.Padding.Left + index % columns * (this.ItemSize.Width + this.ColumnSpacing),
                this.Padding.Top + index / columns * (this.ItemSize.Height + this.RowSpacing), this.ItemSize.Width, this.ItemSize.Height);
        }

        protected override int IndexFromPoint(Point point)
        {
            point.Y += this.VerticalScroll.Value;
            for (int i = 0; i < this.Items.Count; i++)
                if (this.GetItemBounds(i).Contains(point))
                    return i;
            return -1;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            int count = this.Items.Count;
            int rows = (count + this.Columns - 1) / this.Columns;
            this.SetContentSize(0, this.Padding.Vertical + rows * this.ItemSize.Height + Math.Max(0, rows - 1) * this.RowSpacing);
            int offset = this.VerticalScroll.Value;
            using (var back = new SolidBrush(this.BackColor))
                e.Graphics.FillRectangle(back, this.ClientRectangle);
            for (int i = 0; i < count; i++)
            {
                var bounds = this.GetItemBounds(i);
                bounds.Y -= offset;
                if (bounds.Bottom < 0 || bounds.Top > this.ClientSize.Height)
                    continue;
                var args = new DrawItemEventArgs(e.Graphics, this.Font, bounds, i, i == this.hotIndex ? DrawItemState.HotLight : DrawItemState.Default, this.ForeColor, this.BackColor);
                if (this.DrawItem != null)
                    this.DrawItem(this, args);
                else
                    TextRenderer.DrawText(e.Graphics, this.Items[i]?.ToString(), this.Font, bounds, this.ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }
            if (this.BorderColor.A > 0)
                using (var pen = new Pen(this.BorderColor))
                    e.Graphics.DrawRectangle(pen, 0, 0, this.Width - 1, this.Height - 1);
            base.OnPaint(e);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            int index = this.IndexFromPoint(e.Location);
            if (index >= 0 && e.Button == MouseButtons.Left)
                this.ItemClick?.Invoke(this, new ItemEventArgs(this.Items[index]));
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            int index = this.IndexFromPoint(e.Location);
            if (index >= 0 && e.Button == MouseButtons.Left)
                this.ItemDoubleClick?.Invoke(this, new ItemEventArgs(this.Items[index]));
        }
    }
}
