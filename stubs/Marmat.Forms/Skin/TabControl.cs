// Stand-in for the Marmat.Forms control library (not obtainable), written from its callers.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Marmat.Forms.Skin
{
    /// <summary>
    /// Page of a TabControl; its tab shows Image and is hidden while TabVisible is false.
    /// </summary>
    public class TabPage : Panel
    {
        private bool tabVisible = true;

        public TabPage()
        {
            this.SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
        }

        public Image Image { get; set; }

        [DefaultValue(true)]
        public bool TabVisible
        {
            get => this.tabVisible;
            set
            {
                this.tabVisible = value;
                (this.Parent as TabControl)?.OnTabVisibleChanged(this);
            }
        }
    }

    public class TabPageChangedEventArgs : EventArgs
    {
        public TabPageChangedEventArgs(TabPage page)
        {
            this.Page = page;
        }

        public TabPage Page { get; }
    }

    public class TabPageCollection : Collection<TabPage>
    {
        private readonly TabControl owner;

        internal TabPageCollection(TabControl owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, TabPage item)
        {
            base.InsertItem(index, item);
            this.owner.Controls.Add(item);
            this.owner.ShowSelected();
        }
    }

    /// <summary>
    /// Pages with a strip of ItemSize tabs (one image each) along the Alignment side; clicking a
    /// tab shows its page.
    /// </summary>
    public class TabControl : Control, ISupportInitialize
    {
        private TabPage selectedTab;

        public TabControl()
        {
            this.TabPages = new TabPageCollection(this);
            this.SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
        }

        public TabAlignment Alignment { get; set; }
        public Size ItemSize { get; set; } = new Size(40, 40);

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TabPageCollection TabPages { get; }

        public TabPage SelectedTab
        {
            get => this.selectedTab;
            set
            {
                if (this.selectedTab == value)
                    return;
                this.selectedTab = value;
                this.ShowSelected();
                this.Invalidate();
                if (value != null)
                    this.SelectedTabChanged?.Invoke(this, new TabPageChangedEventArgs(value));
            }
        }

        public event EventHandler<TabPageChangedEventArgs> SelectedTabChanged;

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        private bool Vertical => this.Alignment == TabAlignment.Left || this.Alignment == TabAlignment.Right;

        private Rectangle PageBounds
        {
            get
            {
                var r = this.ClientRectangle;
                switch (this.Alignment)
                {
                    case TabAlignment.Top: return new Rectangle(r.X, r.Y + this.ItemSize.Height, r.Width, r.Height - this.ItemSize.Height);
                    case TabAlignment.Bottom: return new Rectangle(r.X, r.Y, r.Width, r.Height - this.ItemSize.Height);
                    case TabAlignment.Left: return new Rectangle(r.X + this.ItemSize.Width, r.Y, r.Width - this.ItemSize.Width, r.Height);
                    default: return new Rectangle(r.X, r.Y, r.Width - this.ItemSize.Width, r.Height);
                }
            }
        }

        /// <summary>
        /// Tab of the n-th visible page.
        /// </summary>
        private Rectangle TabBounds(int n)
        {
            var page = this.PageBounds;
            switch (this.Alignment)
            {
                case TabAlignment.Top: return new Rectangle(n * this.ItemSize.Width, 0, this.ItemSize.Width, this.ItemSize.Height);
                case TabAlignment.Bottom: return new Rectangle(n * this.ItemSize.Width, page.Bottom, this.ItemSize.Width, this.ItemSize.Height);
                case TabAlignment.Left: return new Rectangle(0, n * this.ItemSize.Height, this.ItemSize.Width, this.ItemSize.Height);
                default: return new Rectangle(page.Right, n * this.ItemSize.Height, this.ItemSize.Width, this.ItemSize.Height);
            }
        }

        internal void ShowSelected()
        {
            foreach (var page in this.TabPages)
            {
                page.Bounds = this.PageBounds;
                page.Visible = page == this.selectedTab;
            }
        }

        internal void OnTabVisibleChanged(TabPage page)
        {
            if (!page.TabVisible && page == this.selectedTab)
            {
                foreach (var p in this.TabPages)
                    if (p.TabVisible)
                    {
                        this.SelectedTab = p;
                        break;
                    }
            }
            this.Invalidate();
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            this.ShowSelected();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            using (var back = new SolidBrush(this.BackColor))
                e.Graphics.FillRectangle(back, this.ClientRectangle);
            int n = 0;
            foreach (var page in this.TabPages)
            {
                if (!page.TabVisible)
                    continue;
                var rect = this.TabBounds(n++);
                if (page == this.selectedTab)
                    using (var brush = new SolidBrush(Color.FromArgb(230, 230, 230)))
                        e.Graphics.FillRectangle(brush, rect);
                if (page.Image != null)
                {
                    var size = page.Image.Size;
                    e.Graphics.DrawImage(page.Image, rect.X + (rect.Width - size.Width) / 2, rect.Y + (rect.Height - size.Height) / 2, size.Width, size.Height);
                }
            }
            base.OnPaint(e);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            int n = 0;
            foreach (var page in this.TabPages)
            {
                if (!page.TabVisible)
                    continue;
                if (this.TabBounds(n++).Contains(e.Location))
                {
                    this.SelectedTab = page;
                    break;
                }
            }
            base.OnMouseClick(e);
        }
    }
}
