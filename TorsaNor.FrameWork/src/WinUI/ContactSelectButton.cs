/*
 * Draws a two-part toggle: a grey box split into a left and a right half, with a white rounded
 * highlight behind whichever half SelectGroup picks. OnPaint recomputes both halves from the
 * current size and stores them in selectRecs, which OnMouseDown then hit-tests, so clicks only
 * work after at least one paint. Mouse moves record the pointer and repaint so the hovered half's
 * label turns black. Clicking the unselected half flips SelectGroup, whose setter raises
 * ValueChanged with the new value.
 */
using Marmat.Forms.Skin;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
namespace TorsaNor.FrameWork.WinUI
{
    internal class ContactButtonConfig
    {
        public string Name { get; set; }
        public Rectangle? Bounds { get; set; }
        public Image Icon { get; set; }
    }
    internal class ContactSelectButton : UserControl
    {
        public ContactSelectButton()
        {
            InitializeComponent();
            // UserPaint with double buffering lets OnPaint draw everything without flicker on the
            // frequent Refresh calls from mouse moves; ResizeRedraw repaints on resize, which also
            // refreshes the stored hit areas.
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.Opaque, false);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.BackColor = System.Drawing.Color.White;
            this.Name = "ContactSelectButton";
            this.Size = new System.Drawing.Size(224, 31);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Keys "dep" and "group" map to the left and right halves; the dictionary stays empty
        /// until the first paint.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, Rectangle> selectRecs = new System.Collections.Generic.Dictionary<string, Rectangle>();

        [Description("值变化之后调用")]
        public event EventHandler<bool> ValueChanged;

        /// <summary>
        /// Starts at (0,0), which lies outside both halves (the left one begins at x 3), so nothing
        /// is hovered at first.
        /// </summary>
        Point mouseLocation = Point.Empty;
        [Description("是否选中了群组")]
        [DefaultValue(typeof(bool), "false")]
        public bool SelectGroup
        {
            get => _select_group;
            // Raises ValueChanged on every assignment, even when the new value equals the old one.
            set
            {
                _select_group = value;
                ValueChanged?.Invoke(this, value);
            }
        }
        bool _select_group = false;
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            e.Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            Rectangle outer = new Rectangle(0, 0, Width, Height);
            using (var backBrush = new SolidBrush(Color.FromArgb(240, 240, 240)))
            {
                e.Graphics.FillRectangle(backBrush, outer);
                using (Pen pen = new Pen(Color.FromArgb(230, 230, 230)))
                {
                    // With the default 224x31 size this gives (1,1,220,27); the right half is then
                    // (110,2,110,25) and the left (3,2,110,25).
                    Rectangle innerRectangle = new Rectangle(outer.X + 1, outer.Y + 1, outer.Width - 4, outer.Height - 4);
                    pen.Width = 2;
                    e.Graphics.DrawRectangle(pen, innerRectangle);
                    Rectangle rightRec = new Rectangle(innerRectangle.Width / 2, innerRectangle.Y + 1, innerRectangle.Width / 2, innerRectangle.Height - 2);
                    // Hit areas are stored on every paint, so clicks follow the current size.
                    selectRecs["group"] = rightRec;
                    Rectangle leftRec = new Rectangle(innerRectangle.X + 2, innerRectangle.Y + 1, innerRectangle.Width / 2, innerRectangle.Height - 2);
                    selectRecs["dep"] = leftRec;
                    using (var selectBrush = new SolidBrush(Color.FromArgb(255, 255, 255)))
                    {
                        // Only the selected half gets the white fill; SelectGroup true picks the
                        // right half, false the left.
                        using (var path = (SelectGroup ? rightRec : leftRec).GetRoundPath(3))
                            e.Graphics.FillPath(selectBrush, path);
                        var groupColor = Color.Empty;
                        var departmentColor = Color.Empty;
                        if (SelectGroup)
                        {
                            groupColor = Color.Black;
                            departmentColor = Color.FromArgb(136, 140, 132);
                        }
                        else
                        {
                            departmentColor = Color.Black;
                            groupColor = Color.FromArgb(136, 140, 132);
                        }
                        // Hover overrides the selection colour, so the hovered label is drawn
                        // black whether selected or not; the right half is checked first.
                        if (rightRec.Contains(mouseLocation))
                            groupColor = Color.Black;
                        else if (leftRec.Contains(mouseLocation))
                            departmentColor = Color.Black;
                        using (var font = new Font("微软雅黑", 9))
                        {
                            TextRenderer.DrawText(e.Graphics, "部门", font, leftRec, departmentColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                            TextRenderer.DrawText(e.Graphics, "群组", font, rightRec, groupColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                        }
                    }
                }
            }
        }
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            this.mouseLocation = e.Location;
            // Refresh paints synchronously, so the hover colour follows the pointer at once.
            this.Refresh();
        }
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // The first stored half containing the point decides the click; a point in neither
            // half does nothing.
            foreach (var item in selectRecs)
            {
                if (item.Value.Contains(e.Location))
                {
                    // Toggles only when the clicked half is not the one already selected, so
                    // clicking the selected half just repaints without raising ValueChanged.
                    if ((SelectGroup && item.Key != "group")
                         || (!SelectGroup && item.Key != "dep"))
                    {
                        this.SelectGroup = !this.SelectGroup;
                    }
                    this.Refresh();
                    return;
                }
            }
        }
    }
}
