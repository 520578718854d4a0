/*
 * Draws a vertical icon bar: a column of square cells, one per Item, stacked from the top padding,
 * plus a settings icon pinned near the bottom. Each paint records every cell's rectangle in
 * item_rect, and the mouse handlers hit-test against those recorded rectangles, so an item added
 * with AddControl becomes clickable only after the next paint. Hovering shows a hand cursor and
 * repaints with the Focus image. A click on a cell selects that item and raises ItemClick. A click
 * on the settings cell raises SettingItemClick instead.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace TorsaNor.FrameWork.WinUI
{
    class PageControl : UserControl
    {
        /// <summary>
        /// Images by state: Select when this is the selected item, else Focus when the pointer is
        /// over its cell, else Default; each is drawn at its own size, not scaled.
        /// </summary>
        public class Item
        {
            public string Name { get; set; }
            public string Caption { get; set; }
            public Image Default { get; set; }
            public Image Focus { get; set; }
            public Image Select { get; set; }
        }
        /// <summary>
        /// Painted in list order from the top, so list order is screen order.
        /// </summary>
        internal List<Item> items;
        /// <summary>
        /// Last pointer position; default(Point), which is (0,0), stands for the pointer being off
        /// the control, set by OnMouseLeave, so hover tests skip it.
        /// </summary>
        Point mouse_location;
        ToolTip toolTip1;
        /// <summary>
        /// Scratch for the cell being painted; meaningful only inside OnPaint.
        /// </summary>
        Rectangle rect;
        Rectangle setting_rect;
        /// <summary>
        /// Keyed by Item reference, written in OnPaint and never cleared, so it holds each item's
        /// cell from the last paint.
        /// </summary>
        Dictionary<Item, Rectangle> item_rect = new Dictionary<Item, Rectangle>();
        public PageControl()
        {
            this.SetStyle(ControlStyles.ResizeRedraw, true);
            this.SetStyle(ControlStyles.Opaque, false);
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.DoubleBuffer, true);

            items = new List<Item>();
            toolTip1 = new ToolTip();
            var item = new Item();
            item.Name = "message";
            item.Caption = "消息";
            item.Default = global::TorsaNor.FrameWork.Properties.Resources.conversation_icon;
            item.Select = global::TorsaNor.FrameWork.Properties.Resources.conversation_icon;
            item.Focus = global::TorsaNor.FrameWork.Properties.Resources.conversation_icon;
            items.Add(item);

            item = new Item();
            item.Name = "contacts";
            item.Caption = "通讯录";
            item.Default = global::TorsaNor.FrameWork.Properties.Resources.contacts_icon;
            item.Select = global::TorsaNor.FrameWork.Properties.Resources.contacts_icon;
            item.Focus = global::TorsaNor.FrameWork.Properties.Resources.contacts_icon;
            items.Add(item);

            // The first built-in item starts selected, so the first paint shows its Select image.
            SelectItem = items[0];
        }
        public void AddControl(Item item)
        {
            items.Add(item);
        }
        /// <summary>
        /// True when at least one item has this Name; matching is by Name only.
        /// </summary>
        public bool Contains(string name)
        {
            int count = items.Where(x => x.Name == name).Count();
            return count > 0;
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Item SelectItem { get; set; }
        public event EventHandler<PageControlItemEventArgs> ItemClick;
        public event EventHandler SettingItemClick;
        protected override void OnPaint(PaintEventArgs e)
        {
            // Cells are square, as wide as the control minus the right padding, and inset centers
            // a 28-pixel icon in one. Example: width 60 and no padding give 60-pixel cells and an
            // inset of 16.
            var top = this.Padding.Top;
            var maxWidth = this.Width - this.Padding.Right;
            var setting_size = new Size(28, 28);
            var inset = (maxWidth - setting_size.Width) / 2;

            var color = Color.FromArgb(30, 0, 0, 0);

            foreach (var item in items)
            {
                var image = item.Default;
                rect = new Rectangle(0, top, maxWidth, maxWidth);
                if (SelectItem == item
                    || (mouse_location != default(Point) && rect.Contains(mouse_location))
                    )
                {
                    // The selected state is tested first, so a hovered selected item keeps its
                    // Select image.
                    if (SelectItem == item)
                        image = item.Select;
                    else if (mouse_location != default(Point) && rect.Contains(mouse_location))
                        image = item.Focus;
                }
                var x = rect.Left + inset;
                var y = rect.Top + inset;
                // Each image is drawn at its own size from the shared inset, so only 28-pixel
                // images sit centered in the cell.
                e.Graphics.DrawImage(image, x, y, image.Width, image.Height);
                // Recorded for every item, including cells that fall past the bottom edge.
                item_rect[item] = rect;
                top += maxWidth;
            }

            // Anchored to the bottom edge with the same inset as the icons. Example: height 400
            // and inset 16 gives a top of 400 - 28 - 32 = 340.
            setting_rect = new Rectangle(0, this.Height - setting_size.Height - (inset * 2), maxWidth, maxWidth);
            var setting_image = global::TorsaNor.FrameWork.Properties.Resources.setting_default_icon;
            // The settings cell is as tall as a normal cell, but only the 28-pixel icon is drawn
            // in it.
            if (setting_rect.Contains(mouse_location))
                setting_image = global::TorsaNor.FrameWork.Properties.Resources.setting_fous_icon;
            e.Graphics.DrawImage(setting_image, setting_rect.Left + inset, setting_rect.Top + inset, setting_size.Width, setting_size.Height);


            base.OnPaint(e);
        }
        protected override void OnMouseMove(MouseEventArgs e)
        {
            mouse_location = e.Location;
            var cursor = Cursors.Default;

            // Hand cursor over any recorded cell or the settings cell, default elsewhere; every
            // move invalidates so the hover images follow the pointer.
            var item_rects = item_rect.ToDictionary(key => key.Key, value => value.Value);
            foreach (var item in item_rects)
            {
                if (item.Value.Contains(e.Location))
                    cursor = Cursors.Hand;
            }
            if (setting_rect.Contains(e.Location))
                cursor = Cursors.Hand;

            this.Cursor = cursor;
            this.Invalidate();
            base.OnMouseMove(e);
        }
        protected override void OnMouseLeave(EventArgs e)
        {
            // Reset to (0,0) so the next paint draws no hover state.
            mouse_location = default(Point);
            this.Invalidate();

            toolTip1.Hide(this);
            base.OnMouseLeave(e);
        }
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // The settings cell is tested first, so a press there raises SettingItemClick and not
            // ItemClick even when a short control makes it overlap an item cell; base.OnMouseDown,
            // and with it the MouseDown event, is skipped for that press.
            if (setting_rect.Contains(e.Location))
            {
                SettingItemClick?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                var item_rects = item_rect.ToDictionary(key => key.Key, value => value.Value);
                foreach (var item in item_rects)
                {
                    // Item cells are stacked edge to edge and never overlap, so at most one item
                    // matches; ItemClick is raised even when that item is already selected.
                    if (item.Value.Contains(e.Location))
                    {
                        SelectItem = item.Key;
                        var args = new PageControlItemEventArgs(item.Key);
                        ItemClick?.Invoke(this, args);
                        this.Invalidate();
                    }
                }

                base.OnMouseDown(e);
            }
        }

        protected override void OnMouseHover(EventArgs e)
        {
            base.OnMouseHover(e);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // PageControl
            // 
            this.Name = "PageControl";
            this.ResumeLayout(false);

        }
    }
    /// <summary>
    /// Carries the clicked Item to ItemClick handlers.
    /// </summary>
    class PageControlItemEventArgs : EventArgs
    {
        public PageControlItemEventArgs(PageControl.Item item)
        {
            this.Item = item;
        }
        public PageControl.Item Item { get; }
    }
}
