using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace TorsaNor.FrameWork.WinUI
{
    /// <summary>
    /// List drawn entirely by this control over ScrollControl; item rectangles exist only for rows
    /// laid out in the last OnPaint, and only the visible ones lie inside the control for hit tests.
    /// </summary>
    public class ListBox : ScrollControl
    {
        object selectedItem;
        /// <summary>
        /// Keyed by item index, holding client coordinates already shifted by the scroll offset;
        /// rebuilt on every paint for every row.
        /// </summary>
        Dictionary<int, Rectangle> item_rect = new Dictionary<int, Rectangle>();
        int hotLight = -1;
        [DefaultValue(20)]
        public int ItemHeight { get; set; } = 20;
        public virtual List<object> Items { get; } = new List<object>();

        public ListBox()
        {
            this.SetStyle(ControlStyles.Selectable, true);
        }

        public event DrawItemEventHandler DrawItem;
        public event MeasureItemEventHandler MeasureItem;
        public event EventHandler SelectedIndexChanged;

        [Browsable(false)]
        [DefaultValue(null)]
        public object SelectedItem
        {
            get { return selectedItem; }
            set
            {
                if (selectedItem != value)
                {
                    // Throws for any value not in Items, including null when the list holds no
                    // null, so a selection cannot be cleared back to null through this setter.
                    if (!Items.Contains(value)) throw new ArgumentException("当前赋予的值不在集合中。");
                    selectedItem = value;

                    var index = Items.IndexOf(value);
                    // A row not laid out yet (a list never painted, or an item added since) gives
                    // an empty rectangle and keeps the current scroll.
                    item_rect.TryGetValue(index, out var rect);

                    // rect is in client coordinates, so the view runs from 0 to the height and the
                    // scroll moves by what the row sticks out.
                    var from = 0;
                    var end = from + this.Height;
                    var current = vertical_scroll_value;
                    if (from > rect.Y)
                        current += rect.Y;
                    else if (end < rect.Bottom)
                        current += rect.Bottom - end;

                    // Written straight to the field, bypassing set_vertical_scroll_value, so the
                    // value is not clamped and no scroll invalidation runs here.
                    vertical_scroll_value = current;

                    this.Invalidate();
                    // Raised only when the selection actually changes; assigning the current item
                    // again does nothing.
                    SelectedIndexChanged?.Invoke(this, EventArgs.Empty);

                }
            }
        }

        public string DisplayMember { get; set; }
        /// <summary>
        /// Valid only for indexes laid out in the last OnPaint; other indexes throw.
        /// </summary>
        public Rectangle GetItemRectangle(int index)
        {
            return item_rect[index];
        }
        public int GetItemHeight(int index)
        {
            return item_rect[index].Height;
        }
        protected override void OnPaint(PaintEventArgs e)
        {
            // Cleared first so that removed rows stop answering clicks and hover; rows out of view
            // lie outside the control.
            item_rect.Clear();
            var y = 0;
            var from = vertical_scroll_value;
            for (int i = 0; i < Items.Count; i++)
            {
                var item = Items[i];
                var height = ItemHeight;

                if (MeasureItem != null)
                {
                    var measureItemEventArgs = new MeasureItemEventArgs(e.Graphics, i, height);
                    MeasureItem(this, measureItemEventArgs);
                    height = measureItemEventArgs.ItemHeight;
                }

                var to = y + height;
                var rect = new Rectangle(0, y - from, this.Width, height);

                // Only rows overlapping the visible band are drawn; every row is recorded. Example:
                // with a scroll of 40, a height of 100 and rows of 20, rows 2 to 6 are drawn.
                if (to > from && y < from + this.Height)
                {
                    // Hover is read from the live cursor position rather than hotLight, so a
                    // repaint shows whatever the cursor is over at that moment.
                    var location = this.PointToClient(Cursor.Position);
                    var state = DrawItemState.Default;
                    var forecolor = this.ForeColor;
                    var backcolor = this.BackColor;
                    if (Equals(SelectedItem, item))
                    {
                        state = DrawItemState.Selected;
                        forecolor = Color.White;
                    }
                    else if (rect.Contains(location))
                    {
                        state = DrawItemState.HotLight;
                    }

                    var drawItemEventArgs = new DrawItemEventArgs(e.Graphics, this.Font, rect, i, state, forecolor, backcolor);

                    if (DrawItem == null)
                    {
                        drawItemEventArgs.DrawBackground();

                        var text = item == null ? null : item.ToString();
                        if (item != null && !string.IsNullOrEmpty(DisplayMember))
                            text = item.GetType().GetProperty(DisplayMember).GetValue(item, null)?.ToString();

                        TextRenderer.DrawText(e.Graphics, text, this.Font, rect, forecolor, Color.Transparent, TextFormatFlags.VerticalCenter);
                    }
                    else
                    {
                        DrawItem(this, drawItemEventArgs);
                    }
                }
                item_rect[i] = rect;
                y += height;
            }
            // Total content height feeds the scrollbar and re-clamps the scroll value, so content
            // size is known only after a paint.
            this.AutoScrollMinSize = new Size(0, y);
            base.OnPaint(e);
        }
        protected override void OnClick(EventArgs e)
        {
            // A click that ends a thumb drag must not also select the row under the cursor.
            if (!drag_vertical_scroll && Items.Count > 0)
            {
                var location = this.PointToClient(Cursor.Position);
                if (item_rect.Values.ToList().Exists(x => x.Contains(location)))
                {
                    var item = item_rect.FirstOrDefault(x => x.Value.Contains(location));
                    var rect = item.Value;
                    var val = Items[item.Key];
                    if (SelectedItem != val)
                    {
                        SelectedItem = val;
                    }
                }
            }

            base.OnClick(e);
        }
        protected override void OnMouseMove(MouseEventArgs e)
        {
            var index = -1;
            if (item_rect.Values.ToList().Exists(x => x.Contains(e.Location)))
                index = item_rect.FirstOrDefault(x => x.Value.Contains(e.Location)).Key;

            if (index != hotLight)
            {
                hotLight = index;
                this.Invalidate();
            }
            base.OnMouseMove(e);
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            var count = Items.Count;
            if (count > 0 && (keyData == Keys.Down || keyData == Keys.Up))
            {
                if (keyData == Keys.Down)
                {
                    var index = Items.IndexOf(SelectedItem);
                    // With no selection IndexOf gives -1, so Down selects the first item.
                    if (count - 1 > index)
                        SelectedItem = Items[index + 1];
                }
                else if (keyData == Keys.Up)
                {
                    var index = Items.IndexOf(SelectedItem);
                    if (index > 0)
                        SelectedItem = Items[index - 1];
                }
                // Only the arrows are consumed; Tab, Enter and Escape go on to the form.
                return true;
            }
            else
                return base.ProcessDialogKey(keyData);
        }
    }
}
