// Stand-in for the Marmat.Forms control library (not obtainable), written from its callers.
using System;
using System.Windows.Forms;

namespace Marmat.Forms.Skin
{
    /// <summary>
    /// Double-buffered, user-painted control scrolled through the ScrollableControl members
    /// (AutoScroll, AutoScrollMinSize, VerticalScroll); derived controls paint with the offset
    /// VerticalScroll.Value themselves, so every scroll repaints the whole control.
    /// </summary>
    public class ScrollControl : UserControl
    {
        public ScrollControl()
        {
            this.SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
        }

        /// <summary>
        /// Repaints on every OnSizeChanged call, as ResizeRedraw does on .NET (Mono repaints only on
        /// a real bounds change); callers raise OnSizeChanged to refresh the view.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            this.Invalidate();
        }

        protected override void OnScroll(ScrollEventArgs se)
        {
            base.OnScroll(se);
            this.Invalidate();
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            this.Invalidate();
        }

        /// <summary>
        /// Sets AutoScrollMinSize only when it changes, since a change relays out the scroll bars.
        /// </summary>
        internal void SetContentSize(int width, int height)
        {
            if (this.AutoScrollMinSize.Width != width || this.AutoScrollMinSize.Height != height)
                this.AutoScrollMinSize = new System.Drawing.Size(width, height);
        }

        /// <summary>
        /// Scrolls so that the band from top to bottom (content coordinates) is in view.
        /// </summary>
        internal void ScrollIntoView(int top, int bottom)
        {
            int offset = this.VerticalScroll.Value;
            if (top < offset)
                offset = top;
            else if (bottom > offset + this.ClientSize.Height)
                offset = bottom - this.ClientSize.Height;
            this.AutoScrollPosition = new System.Drawing.Point(0, Math.Max(0, offset));
            this.Invalidate();
        }
    }

    /// <summary>
    /// A scrolling control of owner-drawn items that tracks the item under the pointer (hotIndex).
    /// </summary>
    public abstract class ItemsControl : ScrollControl
    {
        protected int hotIndex = -1;

        /// <summary>
        /// The item at a point of the client area, or -1.
        /// </summary>
        protected abstract int IndexFromPoint(System.Drawing.Point point);

        protected override void OnMouseMove(MouseEventArgs e)
        {
            int index = this.IndexFromPoint(e.Location);
            if (index != this.hotIndex)
            {
                this.hotIndex = index;
                this.Invalidate();
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            this.hotIndex = -1;
            this.Invalidate();
            base.OnMouseLeave(e);
        }
    }
}
