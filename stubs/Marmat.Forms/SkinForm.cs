// Stand-in for the Marmat.Forms control library (not obtainable), written from its callers.
using System;
using System.Windows.Forms;

namespace Marmat.Forms
{
    /// <summary>
    /// Form whose client background is painted by the DrawSkinForm handlers when DrawClientArea is set.
    /// </summary>
    public class SkinForm : Form
    {
        public SkinForm()
        {
            this.SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
        }

        /// <summary>
        /// When true the DrawSkinForm event paints the client area instead of the plain back colour.
        /// </summary>
        public bool DrawClientArea { get; set; }

        public event EventHandler<PaintEventArgs> DrawSkinForm;

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            if (this.DrawClientArea)
                this.DrawSkinForm?.Invoke(this, e);
        }
    }
}
