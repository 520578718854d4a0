/*
 * Paints overlay scroll bars for a control that draws its own content: a subclass sets
 * AutoScrollMinSize to the content size and subtracts vertical_scroll_value when laying out, as
 * ListBox does. OnPaint sizes each thumb by the visible share of the content and records its
 * rectangle. The mouse handlers use those rectangles to start drags, to page by a whole view on
 * track clicks and to scroll by wheel delta. Scroll changes pass through set_vertical_scroll_value
 * or set_horizontal_scroll_value, which clamp to the content range and repaint. The bars are drawn
 * only while the pointer is over the control.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace TorsaNor.FrameWork.WinUI
{
    public class ScrollControl : UserControl
    {
        #region field
        /// <summary>
        /// Content offset in pixels, from 0 up to AutoScrollMinSize.Height minus Height; change it
        /// through set_vertical_scroll_value so the clamp and the repaint happen.
        /// </summary>
        protected int vertical_scroll_value = 0;
        int horizontal_scroll_value = 0;
        /// <summary>
        /// Thumb rectangles in control coordinates from the last paint; reset to empty on each
        /// paint, so when no bar is drawn nothing hits them.
        /// </summary>
        RectangleF vertical_scroll_rect = new RectangleF();
        RectangleF horizontal_scroll_rect = new RectangleF();
        /// <summary>
        /// True from a press on the vertical thumb until mouse-up; ListBox reads it to ignore the
        /// click that ends a drag.
        /// </summary>
        protected bool drag_vertical_scroll = false;
        protected bool drag_horizontal_scroll = false;
        /// <summary>
        /// Scroll value and pointer position at the start of a drag; a horizontal drag stores its
        /// start here too, and OnMouseDown starts at most one drag per press.
        /// </summary>
        int drag_vertical_scroll_value;
        Point drag_vertical_scroll_location;
        Point mouse_location;
        /// <summary>
        /// Whether the pointer was over the vertical thumb at the last move, so a repaint happens
        /// only when it crosses the thumb's edge.
        /// </summary>
        bool mouse_vertical_scroll;
        private const int WM_MOUSEMOVE = 0x200;
        private const int WM_LBUTTONDOWN = 0x201;
        /// <summary>
        /// Translucent grey for the idle thumb; mouse_brush, more opaque, marks hover and drag.
        /// </summary>
        readonly Brush default_brush = new SolidBrush(Color.FromArgb(109, 128, 128, 128));
        readonly Brush mouse_brush = new SolidBrush(Color.FromArgb(210, 128, 128, 128));
        /// <summary>
        /// Set on mouse enter and cleared on leave; while false no bar is drawn and Paint handlers
        /// get the full width.
        /// </summary>
        bool showScrollControl = true;
        Size autoScrollMinSize = new Size(0, 0);
        #endregion
        #region construction
        public ScrollControl()
        {
            this.SetStyle(ControlStyles.ResizeRedraw, true);
            this.SetStyle(ControlStyles.Opaque, false);
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.DoubleBuffer, true);
        }
        #endregion
        #region property
        /// <summary>
        /// Setting this re-clamps the current scroll, so shrinking content pulls the view back;
        /// ListBox sets it on every paint.
        /// </summary>
        public Size AutoScrollMinSize
        {
            get { return autoScrollMinSize; }
            set
            {
                autoScrollMinSize = value;
                set_vertical_scroll_value(vertical_scroll_value);
            }
        }
        protected bool VScroll
        {
            get
            {
                // True when the content is taller than the control.
                return autoScrollMinSize.Height > this.Height;
            }
            set
            {

            }
        }
        protected bool HScroll
        {
            get
            {
                return autoScrollMinSize.Width > this.Width;
            }
            set
            {

            }
        }
        #endregion
        #region event
        protected override void OnPaint(PaintEventArgs e)
        {
            var scroll_size = new Size(8, 8);
            var rect = new Rectangle(0, 0, this.Width, this.Height); ;
            // With a vertical bar showing, Paint handlers receive a clip rectangle 8 pixels
            // narrower, leaving out the thumb column.
            if (AutoScrollMinSize.Height > this.Height && showScrollControl)
            {
                rect = new Rectangle(0, 0, this.Width - scroll_size.Width, this.Height);
            }
            // ListBox calls this at the end of its own OnPaint, so Paint handlers draw over the
            // rows and the thumb is drawn over both.
            base.OnPaint(new PaintEventArgs(e.Graphics, rect));

            vertical_scroll_rect = new RectangleF();
            horizontal_scroll_rect = new RectangleF();

            if (AutoScrollMinSize.Height > this.Height && showScrollControl)
            {
                using (Bitmap bmp = new Bitmap(10, this.Height))
                {
                    using (Graphics g = Graphics.FromImage(bmp))
                    {
                        g.SmoothingMode = SmoothingMode.HighQuality;

                        var gp = new GraphicsPath();

                        // Thumb length and position scale by the visible fraction. Example: height
                        // 100 and content 400 give 0.25, a 25-pixel thumb and, at the largest
                        // scroll of 300, a top of 75, so the thumb ends at the bottom edge.
                        var pro = (this.Height - 0.0) / AutoScrollMinSize.Height;
                        var pro_h = (int)(this.Height * pro);
                        var value = (int)(vertical_scroll_value * pro);

                        // The 10-pixel strip centers the 8-pixel thumb at x = 1; the strip is
                        // drawn at Width - 10, so the thumb spans Width - 9 to Width - 1, the same
                        // column get_vertical_scroll_rectangle returns.
                        var x = (bmp.Width - scroll_size.Width) / 2;

                        // Half-circle top, straight body and half-circle bottom; Winding fill
                        // merges the overlapping pieces into one shape.
                        gp.AddPie(new Rectangle(x, value, scroll_size.Width, scroll_size.Height), 180, 180);
                        gp.AddRectangle(new Rectangle(x, value + scroll_size.Height / 2, scroll_size.Width, pro_h - scroll_size.Height));
                        gp.AddPie(new Rectangle(x, value + pro_h - scroll_size.Height, scroll_size.Width, scroll_size.Height), 0, 180);
                        gp.FillMode = FillMode.Winding;


                        // The hit rectangle is built in control coordinates, not from the path
                        // bounds.
                        var rectf = new RectangleF(this.Width - bmp.Width + x, value, scroll_size.Width, pro_h);

                        vertical_scroll_rect = rectf;
                        Brush brush = default_brush;
                        if (vertical_scroll_rect.Contains(mouse_location) || drag_vertical_scroll)
                            brush = mouse_brush;
                        g.FillPath(brush, gp);
                        gp.Dispose();
                    }
                    e.Graphics.DrawImage(bmp, this.Width - bmp.Width, 0);
                }
            }
            if (AutoScrollMinSize.Width > this.Width && showScrollControl)
            {
                using (Bitmap bmp = new Bitmap(this.Width, scroll_size.Height + 2))
                {
                    using (Graphics g = Graphics.FromImage(bmp))
                    {
                        g.SmoothingMode = SmoothingMode.HighQuality;

                        var gp = new GraphicsPath();

                        // The horizontal track leaves 17 pixels at each end. Example: width 234
                        // and content 400 give a scale of 0.5 and a thumb 117 long that starts at
                        // x 17 when the scroll is 0.
                        var pro = (this.Width - 34.0) / AutoScrollMinSize.Width;
                        var pro_w = (int)(this.Width * pro);
                        var value = 17 + (int)(horizontal_scroll_value * pro);
                        var top = 0;

                        gp.AddEllipse(new Rectangle(value, top, scroll_size.Width, scroll_size.Width));
                        gp.AddRectangle(new Rectangle(value + scroll_size.Width / 2, top, pro_w - scroll_size.Width, scroll_size.Height));
                        gp.AddEllipse(new Rectangle(value + pro_w - scroll_size.Height, top, scroll_size.Width, scroll_size.Height));
                        gp.FillMode = FillMode.Winding;


                        // The hit rectangle is in control coordinates because the bitmap is drawn
                        // at Height - 10.
                        var rectf = new RectangleF(value, this.Height - bmp.Height, pro_w, scroll_size.Height);
                        horizontal_scroll_rect = rectf;

                        g.FillRectangle(Brushes.Red, rectf);
                        g.FillPath(default_brush, gp);
                        gp.Dispose();
                    }
                    e.Graphics.DrawImage(bmp, 0, this.Height - bmp.Height);
                }
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            showScrollControl = false;
            InvalidateScroll();
            base.OnMouseLeave(e);
        }
        protected override void OnMouseEnter(EventArgs e)
        {
            showScrollControl = true;
            InvalidateScroll();
            base.OnMouseEnter(e);
        }
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            // A positive Delta lowers the offset and shows earlier content, one unit per pixel, so
            // a notch of 120 moves 120 pixels; the clamp stops it at either end.
            var value = vertical_scroll_value - e.Delta;
            set_vertical_scroll_value(value);
        }

        #region 失效范围
        /// <summary>
        /// Invalidates the whole control, content and bars alike.
        /// </summary>
        protected void InvalidateScroll()
        {
            var scroll_size = new Size(8, 8);
            int vertical_scroll_left = this.Width - (this.VerticalScroll.Visible ? 17 : 0) - scroll_size.Width - 1;
            var vertical_scroll_rect = new Rectangle(vertical_scroll_left, 0, scroll_size.Width + 1, this.Height);
            this.Invalidate();
        }
        #endregion
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // The thumb is tested before the track strip that contains it, so pressing the thumb
            // starts a drag rather than paging; only presses outside both bars reach
            // base.OnMouseDown.
            if (vertical_scroll_rect.Contains(e.Location))
            {
                drag_vertical_scroll = true;
                drag_vertical_scroll_value = vertical_scroll_value;
                drag_vertical_scroll_location = e.Location;
            }
            else if (get_vertical_scroll_rectangle().Contains(e.Location))
            {
                // A track click below the thumb pages down by one view height and a click above it
                // pages up, each through the clamp.
                if (e.Y > vertical_scroll_rect.Bottom)
                    set_vertical_scroll_value(vertical_scroll_value + this.Height);
                else if (e.Y < vertical_scroll_rect.Top)
                    set_vertical_scroll_value(vertical_scroll_value - this.Height);
                InvalidateScroll();
            }
            else if (horizontal_scroll_rect.Contains(e.Location))
            {
                drag_horizontal_scroll = true;
                drag_vertical_scroll_value = horizontal_scroll_value;
                drag_vertical_scroll_location = e.Location;
            }
            else if (get_horizontal_scroll_rectangle().Contains(e.Location))
            {
                if (e.X > horizontal_scroll_rect.Right)
                    set_horizontal_scroll_value(horizontal_scroll_value + this.Width);
                else if (e.X < horizontal_scroll_rect.Left)
                    set_horizontal_scroll_value(horizontal_scroll_value - this.Width);
                InvalidateScroll();
            }
            else
                base.OnMouseDown(e);
        }
        protected override void OnMouseMove(MouseEventArgs e)
        {
            mouse_location = e.Location;

            if (drag_vertical_scroll)
            {
                // Drag scale uses the full height, as painting does, so the thumb tracks the
                // cursor one-to-one.
                var pro = (this.Height - 0.0) / AutoScrollMinSize.Height;
                // The offset follows the pointer's travel from the drag start divided by the
                // scale. Example: height 100, content 400 and scale 0.25 turn a 10-pixel drag down
                // into 40 more pixels of offset.
                var value = drag_vertical_scroll_value + (int)((e.Y - drag_vertical_scroll_location.Y) / pro);
                set_vertical_scroll_value(value);

            }
            else if (drag_horizontal_scroll)
            {
                // The same scale as horizontal painting, with the start values read from the
                // shared drag fields.
                var pro = (this.Width - 34.0) / AutoScrollMinSize.Width;
                var value = drag_vertical_scroll_value + (int)((e.X - drag_vertical_scroll_location.X) / pro);
                set_horizontal_scroll_value(value);
            }
            else
            {
                // When no drag is running, a move that crosses the thumb's edge toggles the hover
                // state, repaints and returns without raising MouseMove; other moves go on to
                // base.
                if (mouse_vertical_scroll)
                {
                    if (!vertical_scroll_rect.Contains(e.Location))
                    {
                        mouse_vertical_scroll = false;
                        InvalidateScroll();
                        return;
                    }
                }
                else if (!mouse_vertical_scroll)
                {
                    if (vertical_scroll_rect.Contains(e.Location))
                    {
                        mouse_vertical_scroll = true;
                        InvalidateScroll();
                        return;
                    }
                }
                base.OnMouseMove(e);
            }
        }
        protected override void OnMouseUp(MouseEventArgs e)
        {
            // A mouse-up anywhere ends both drags.
            drag_vertical_scroll = false;
            drag_horizontal_scroll = false;
            base.OnMouseUp(e);
        }
        #endregion
        #region method
        protected Rectangle get_vertical_scroll_rectangle()
        {
            // The whole strip the vertical thumb can occupy, used to tell track clicks from
            // content clicks; it does not depend on whether a bar is drawn.
            var scroll_size = new Size(8, 8);
            // Strip sits flush against the right edge (8 plus 1 inset), the column the thumb is
            // drawn in.
            int vertical_scroll_left = this.Width - scroll_size.Width - 1;
            var vertical_scroll_rect = new Rectangle(vertical_scroll_left, 0, scroll_size.Width + 1, this.Height);

            return vertical_scroll_rect;
        }
        protected Rectangle get_horizontal_scroll_rectangle()
        {
            var scroll_size = new Size(8, 8);
            // Strip runs along the bottom edge (8 plus 2 inset), the row the thumb is drawn in.
            int horizontal_scroll_top = this.Height - scroll_size.Height - 2;
            var horizontal_scroll_rect = new Rectangle(0, horizontal_scroll_top, this.Width, scroll_size.Height);

            return horizontal_scroll_rect;
        }
        protected void set_vertical_scroll_value(int value)
        {
            // Clamps to the range from 0 to content height minus view height, never below 0:
            // content 400 and height 100 turn 350 into 300, and content shorter than the view
            // gives 0. Repaints only when the value actually changes.
            value = Math.Max(0, value);
            value = Math.Min(value, Math.Max(0, AutoScrollMinSize.Height - this.Height));
            if (vertical_scroll_value != value)
            {
                vertical_scroll_value = value;
                InvalidateScroll();
            }
        }
        protected void set_horizontal_scroll_value(int value)
        {
            // Lower bound 0 and upper bound content width minus view width; unlike the vertical
            // setter it repaints on every call.
            value = Math.Max(0, value);
            value = Math.Min(value, AutoScrollMinSize.Width - this.Width);
            horizontal_scroll_value = value;
            InvalidateScroll();
        }
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            if (m.Msg == 0x0F)
            {
                var control = Control.FromHandle(m.HWnd);
            }
        }
        #endregion
    }
}
