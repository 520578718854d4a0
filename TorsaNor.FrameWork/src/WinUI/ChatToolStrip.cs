/*
 * Draws a row of 16x16 item images on a white strip and raises ItemClick when one is pressed.
 * OnPaint lays the images out left to right and records each item's rectangle in item_rect;
 * OnMouseDown and OnMouseMove hit-test the pointer against those rectangles, so they follow the
 * layout of the last paint rather than the current list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace TorsaNor.FrameWork.WinUI
{
    internal class ChatToolStrip : UserControl
    {
        /// <summary>
        /// Callers fill this list directly; changing it raises no invalidation, so the strip shows
        /// the change only when it is next painted.
        /// </summary>
        public readonly List<Item> items;

        /// <summary>
        /// Hit-test rectangles are filled only during painting, so clicks land nowhere until the
        /// first paint. Each paint starts afresh, so items removed from the list lose theirs.
        /// </summary>
        private Dictionary<Item, Rectangle> item_rect = new Dictionary<Item, Rectangle>();

        public ChatToolStrip()
        {
            InitializeComponent();
            this.SetStyle(ControlStyles.ResizeRedraw, true);
            this.SetStyle(ControlStyles.Opaque, false);
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            items = new List<Item>();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            int x = 8;
            int height = Height;
            var size = new Size(16, 16);
            // Images start 8 pixels in and step 28 pixels (16 wide plus a 12-pixel gap); with the
            // default height of 33, y = (33 - 16) / 2 + 3 = 11.
            int y = (height - size.Width) / 2 + 3;
            item_rect.Clear();

            foreach (var item in items)
            {
                var image = item.Default;
                var rect = new Rectangle(x, y, size.Width, size.Height);
                e.Graphics.DrawImage(image, rect);
                item_rect[item] = rect;
                x += rect.Width + 12;
            }
            base.OnPaint(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Hit-tests a copy of the rectangles; only the first match raises ItemClick, and base
            // handlers run before it.
            var _items = item_rect.ToDictionary(key => key.Key, value => value.Value);
            foreach (var kv in _items)
            {
                if (kv.Value.Contains(e.Location))
                {
                    var eventArgs = new ChatToolStripItemEventArgs(kv.Key);
                    ItemClick?.Invoke(this, eventArgs);
                    break;
                }
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // The cursor becomes a hand over any item image and reverts to the default elsewhere,
            // set again on every move.
            var cursor = Cursors.Default;
            var _items = item_rect.ToDictionary(key => key.Key, value => value.Value);
            foreach (var kv in _items)
            {
                if (kv.Value.Contains(e.Location))
                {
                    cursor = Cursors.Hand;
                    break;
                }
            }
            Cursor = cursor;

            base.OnMouseMove(e);
        }

        public event EventHandler<ChatToolStripItemEventArgs> ItemClick;

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region InitializeComponent
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ChatToolStrip
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Name = "ChatToolStrip";
            this.Size = new System.Drawing.Size(150, 33);
            this.ResumeLayout(false);

        }
        #endregion InitializeComponent
        /// <summary>
        /// Only Default is read by the strip itself; Name and Caption are not used here but reach
        /// ItemClick handlers through the event args.
        /// </summary>
        public class Item
        {
            public string Name { get; set; }

            public string Caption { get; set; }

            public Image Default { get; set; }

        }

    }

    internal class ChatToolStripItemEventArgs : EventArgs
    {
        public ChatToolStripItemEventArgs(ChatToolStrip.Item item)
        {
            Item = item;
        }

        public ChatToolStrip.Item Item { get; }
    }
}
