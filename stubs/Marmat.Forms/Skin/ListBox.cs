// Stand-in for the Marmat.Forms control library (not obtainable), written from its callers.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Marmat.Forms.Skin
{
    /// <summary>
    /// Vertically scrolling list of rows ItemHeight high, drawn by DrawItem (or as text of
    /// DisplayMember); a left click selects the row under the mouse.
    /// </summary>
    public class ListBox : ItemsControl
    {
        private object selectedItem;
        private int itemHeight = 20;

        public ListBox()
        {
            this.Items = new ObjectCollection(this.Invalidate);
            // An item replaced at its index keeps the selection it had.
            this.Items.Replaced = (old, item) => { if (Equals(old, this.selectedItem)) this.selectedItem = item; };
            this.AutoScroll = true;
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ObjectCollection Items { get; }

        [DefaultValue(20)]
        public int ItemHeight
        {
            get => this.itemHeight;
            set { this.itemHeight = Math.Max(1, value); this.Invalidate(); }
        }

        public Color BorderColor { get; set; } = Color.Transparent;

        /// <summary>
        /// Property of the item shown as its text when no DrawItem handler paints it.
        /// </summary>
        public string DisplayMember { get; set; }

        public event DrawItemEventHandler DrawItem;

        public event EventHandler SelectedIndexChanged;

        /// <summary>
        /// The selected item while it is still in Items; it keeps its selection when moved. Setting
        /// null after the item was removed still reports the change.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object SelectedItem
        {
            get => this.selectedItem != null && this.Items.Contains(this.selectedItem) ? this.selectedItem : null;
            set
            {
                if (value != null && !this.Items.Contains(value))
                    value = null;
                if (Equals(this.selectedItem, value))
                    return;
                this.selectedItem = value;
                this.Invalidate();
                this.SelectedIndexChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int SelectedIndex
        {
            get => this.Items.IndexOf(this.SelectedItem);
            set => this.SelectedItem = value >= 0 && value < this.Items.Count ? this.Items[value] : null;
        }

        /// <summary>
        /// Scrolls the row of the index into view.
        /// </summary>
        public void SetItemVisible(int index)
        {
            if (index < 0 || index >= this.Items.Count)
                return;
            this.SetContentSize(0, this.Items.Count * this.itemHeight);
            this.ScrollIntoView(index * this.itemHeight, (index + 1) * this.itemHeight);
        }

        protected override int IndexFromPoint(Point point)
        {
            int index = (point.Y + this.VerticalScroll.Value) / this.itemHeight;
            return point.Y >= 0 && index < this.Items.Count ? index : -1;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            this.SetContentSize(0, this.Items.Count * this.itemHeight);
            int offset = this.VerticalScroll.Value;
            using (var back = new SolidBrush(this.BackColor))
                e.Graphics.FillRectangle(back, this.ClientRectangle);
            int first = offset / this.itemHeight;
            int last = Math.Min(this.Items.Count - 1, (offset + this.ClientSize.Height) / this.itemHeight);
            var selected = this.SelectedItem;
            for (int i = first; i <= last; i++)
            {
                var bounds = new Rectangle(0, i * this.itemHeight - offset, this.ClientSize.Width, this.itemHeight);
                var item = this.Items[i];
                var state = selected != null && Equals(item, selected) ? DrawItemState.Selected : i == this.hotIndex ? DrawItemState.HotLight : DrawItemState.Default;
                var args = new DrawItemEventArgs(e.Graphics, this.Font, bounds, i, state, this.ForeColor, this.BackColor);
                if (this.DrawItem != null)
                    this.DrawItem(this, args);
                else
                {
                    if (state == DrawItemState.Selected)
                        e.Graphics.FillRectangle(SystemBrushes.Highlight, bounds);
                    var prop = string.IsNullOrEmpty(this.DisplayMember) || item == null ? null : item.GetType().GetProperty(this.DisplayMember);
                    var text = prop != null ? prop.GetValue(item, null)?.ToString() : item?.ToString();
                    TextRenderer.DrawText(e.Graphics, text, this.Font, bounds, state == DrawItemState.Selected ? SystemColors.HighlightText : this.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
                }
            }
            if (this.BorderColor.A > 0)
                using (var pen = new Pen(this.BorderColor))
                    e.Graphics.DrawRectangle(pen, 0, 0, this.Width - 1, this.Height - 1);
            base.OnPaint(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                this.Focus();
                int index = this.IndexFromPoint(e.Location);
                if (index >= 0)
                    this.SelectedIndex = index;
            }
            base.OnMouseDown(e);
        }
    }
}
