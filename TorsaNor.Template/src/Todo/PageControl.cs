/*
 * Draws a pager bar with previous and next buttons on the left, sized from the control's height,
 * and a "current / total" label near the right edge. Paint computes the button rectangles and
 * fills a button with FocusColor while the last mouse position lies inside it. Mouse moves
 * invalidate the buttons only when the pointer crosses a button border. Clicking a button moves
 * PageIndex by one within 0 to PageCount - 1 and raises PageIndexChanged with the new index.
 * Setting PageIndex does not repaint the control; setting PageCount or FocusColor does.
 */
using Marmat.Forms.Skin;
using TorsaNor.Template.Properties;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.Windows.Forms;

namespace TorsaNor.Template.Todo
{
    class PageControl : UserControl
    {
        /// <summary>
        /// 当前页数 从0开始
        /// </summary>
        [System.ComponentModel.DefaultValue(0)]
        [System.ComponentModel.Browsable(true)]
        public int PageIndex { get; set; }

        private int _page_count = 0;
        /// <summary>
        /// 总页数
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        public int PageCount
        {
            get => _page_count;
            set
            {
                _page_count = value;
                Invalidate();
            }

        }

        private Color _focusColor = Color.FromArgb(75, 129, 253);
        /// <summary>
        /// 悬浮颜色
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        public Color FocusColor
        {
            set
            {
                _focusColor = value;
                this.Invalidate();
            }
            get => _focusColor;
        }
        /// <summary>
        ///页码更改时触发事件
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.EditorBrowsable()]
        public event EventHandler<int> PageIndexChanged;

        /// <summary>
        /// Button areas as computed by the last paint; the mouse handlers test against these, so
        /// they are empty and match nothing until the first paint.
        /// </summary>
        private Rectangle left_rec;
        private Rectangle next_rec;
        /// <summary>
        /// Last mouse positions, with (-1, -1) meaning none. Each back_ flag is true while the
        /// pointer is outside its button, so moves repaint only on entering or leaving.
        /// </summary>
        private Point left_point = new Point(-1, -1);
        private bool back_left = false;
        private Point next_point = new Point(-1, -1);
        private bool back_next = false;

        public PageControl()
        {
            this.SetStyle(ControlStyles.ResizeRedraw, true);
            this.SetStyle(ControlStyles.Opaque, false);
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.DoubleBuffer, true);
            InitializeComponent();
            Type type = this.GetType();
            // DoubleBuffered is protected on Control, so it is set here through reflection with
            // non-public instance binding.
            PropertyInfo property = type.GetProperty("DoubleBuffered", BindingFlags.NonPublic | BindingFlags.Instance);
            property.SetValue(this, true, null);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();

            this.Name = "PageControl";
            this.Size = new System.Drawing.Size(395, 40);

            // 事件绑定
            this.Paint += PageControl_Paint;

            this.ResumeLayout(false);

        }

        private void PageControl_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            e.Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;

            // The Y term always works out to 10. For example, Height 40 gives a 19 by 19 button at
            // (10, 10), and the next button then starts at X 39.
            left_rec = new Rectangle(10, (this.Height - (this.Height - 20)) / 2, this.Height - 21, this.Height - 21);
            if (left_rec.Contains(left_point))
            {
                using (GraphicsPath path = left_rec.GetRoundPath(4))
                using (SolidBrush brush = new SolidBrush(FocusColor))
                {
                    e.Graphics.FillPath(brush, path);
                    e.Graphics.DrawImage(Resources.page_last_focus, left_rec);
                }
            }
            else
            {
                e.Graphics.DrawImage(Resources.page_last, left_rec);
            }

            next_rec = new Rectangle(left_rec.X + left_rec.Width + 10, (this.Height - (this.Height - 20)) / 2, this.Height - 21, this.Height - 21);
            if (next_rec.Contains(next_point))
            {
                using (GraphicsPath path = next_rec.GetRoundPath(4))
                using (SolidBrush brush = new SolidBrush(FocusColor))
                {
                    e.Graphics.FillPath(brush, path);
                    e.Graphics.DrawImage(Resources.page_next_focus, next_rec);
                }
            }
            else
            {
                e.Graphics.DrawImage(Resources.page_next, next_rec);
            }

            Rectangle page_rec = new Rectangle(Width - 100 + 10, 0, 100, Height);
            // Shows the page as 1-based, and a PageCount of 0 is shown as 1, so a cleared pager
            // reads "1 / 1". page_rec starts 90 pixels from the right edge and is 100 wide, and
            // the text is centred in that band.
            TextRenderer.DrawText(e.Graphics, string.Format("{0} / ", this.PageIndex + 1) + (PageCount == 0 ? 1 : PageCount).ToString(), this.Font, page_rec, Color.Gray, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            left_point = e.Location;
            next_point = e.Location;

            // Repaints the previous button once on entering and once on leaving, using the area
            // widened by GetSubtractRectangle.
            if (left_rec.Contains(left_point))
            {
                if (back_left)
                {
                    this.Invalidate(GetSubtractRectangle(left_rec));
                    back_left = false;
                }
            }
            else
            {
                if (!back_left)
                {
                    this.Invalidate(GetSubtractRectangle(left_rec));
                    back_left = true;
                }
            }

            if (next_rec.Contains(next_point))
            {
                // Unlike the previous button, the next button is repainted on every move inside
                // it, as well as on entering and leaving.
                this.Invalidate(next_rec);
                if (back_next)
                {
                    this.Invalidate(GetSubtractRectangle(next_rec));
                    back_next = false;
                }
            }
            else
            {
                if (!back_next)
                {
                    this.Invalidate(GetSubtractRectangle(next_rec));
                    back_next = true;
                }

            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);

            // Leaving the control straight from a button takes its highlight away.
            left_point = next_point = new Point(-1, -1);
            // Both flags are set to "outside" so the next move into a button counts as entering
            // and repaints it.
            back_left = back_next = true;
            this.Invalidate();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            if (left_rec.Contains(e.Location))
            {
                // At the first page a click changes nothing and raises no event.
                if (PageIndex > 0)
                {
                    PageIndex--;
                    // Raised before the repaint, and it carries the already updated index.
                    PageIndexChanged?.Invoke(this, PageIndex);
                    this.Invalidate();
                }
            }

            if (next_rec.Contains(e.Location))
            {
                // With PageCount 0 or 1 the bound is 0 or less, so next never advances; with
                // PageCount 5 it stops at PageIndex 4.
                if (PageIndex < PageCount - 1)
                {
                    PageIndex++;
                    PageIndexChanged?.Invoke(this, PageIndex);
                    this.Invalidate();
                }
            }
        }

        private Rectangle GetSubtractRectangle(Rectangle rec)
        {
            // Grows the area by one pixel to the right and at the bottom so the repaint also
            // covers the rectangle's far edges.
            return new Rectangle(rec.X, rec.Y, rec.Width + 1, rec.Height + 1);
        }

        /// <summary>
        /// 清理页码数据
        /// </summary>
        public void CleanState()
        {
            // Setting PageIndex alone would not repaint; the PageCount assignment after it
            // triggers the redraw for both values.
            PageIndex = 0;
            PageCount = 0;
        }
    }
}
