/*
 * Hosts the contacts navigation panel. The constructor turns on double-buffered user painting for
 * the control and, through reflection, for the right-hand member panel. It then forces a window
 * handle and subscribes to the app's login and kicked-offline events, whose handlers enable or
 * disable that member panel by invoking onto the control's thread. Group and department data are
 * loaded when BeforeOpen is called, not when the control is built.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using TorsaNor.Foundation;
using TorsaNor.Foundation.UI;
using System.Drawing.Drawing2D;
using Marmat.Forms.Skin;

namespace TorsaNor.FrameWork.WinUI
{
    public partial class ContactsPanel : System.Windows.Forms.UserControl, INavigationPanel
    {
        public ContactsPanel()
        {
            this.SetStyle(ControlStyles.ResizeRedraw, true);
            this.SetStyle(ControlStyles.Opaque, false);
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.DoubleBuffer, true);
            InitializeComponent();
            // DoubleBuffered is a protected Control property, so it is set through reflection with
            // NonPublic and Instance binding flags.
            var type=this.panel2.GetType();
            var property = type.GetProperty("DoubleBuffered", BindingFlags.NonPublic | BindingFlags.Instance);
            property.SetValue(this.panel2, true, null);
            // Invoke in the login and offline handlers needs a window handle, so one is created
            // here before the panel is ever shown.
            this.CreateHandle();
            IMApp.Instance.KickedOffline += new EventHandler(this.Instance_KickedOffline);
            IMApp.Instance.Logined += new EventHandler(this.Instance_Logined);
        }

        public Image Icon
        {
            get
            {
                return Properties.Resources.contacts_icon;
            }
        }

        public Image Icon2
        {
            get
            {
                return Properties.Resources.contacts_icon;
            }
        }

        public Control Panel
        {
            get
            {
                return this;
            }
        }

        string INavigationPanel.Name
        {
            get
            {
                return this.Name;
            }
            set
            {
                this.Name = value;
            }
        }

        public void initialization(IMainForm chatForm)
        {
        }


        private void Instance_Logined(object sender, EventArgs e)
        {
            Action action = new Action(() => this.panel2.Enabled = true);
            this.Invoke(action);
        }

        private void Instance_KickedOffline(object sender, EventArgs e)
        {
            Action action = new Action(() => this.panel2.Enabled = false);
            this.Invoke(action);
        }

        public void BeforeOpen()
        {
            // Each call clears and refills the group list and the department tree.
            this.LoadGroupsAndDepartment();
        }


        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            this.LoadData();
        }
    }
}
