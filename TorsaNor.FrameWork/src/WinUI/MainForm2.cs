/*
 * Main client window, with a 60-pixel navigation strip on the left and a content area holding one
 * panel per strip item. Initialization creates the conversation, contacts and configured
 * application panels, then initializes them. It builds the settings menu from the IM config and
 * opens the conversation tab. Open shows exactly one panel at a time. Unread counts arrive by
 * panel name and are painted as badges over the strip, and GetContacts merges users and joined
 * groups for the pickers and the search window.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TorsaNor.Foundation;
using TorsaNor.Foundation.UI;

namespace TorsaNor.FrameWork.WinUI
{
    /// <summary>
    /// 主窗体：左侧导航条（PageControl），右侧内容区。每个导航项对应一个 INavigationPanel：
    /// 会话、通讯录，以及插件注册的应用面板。
    /// </summary>
    internal class MainForm2 : Form, IMainForm
    {
        private readonly PageControl pageControl1 = new PageControl { Dock = DockStyle.Left, Width = 60, BackColor = Color.FromArgb(40, 44, 52) };
        private readonly Panel content = new Panel { Dock = DockStyle.Fill };
        private readonly ContextMenuStrip settingMenu = new ContextMenuStrip();
        /// <summary>
        /// Maps each strip item to its panel; Open and the badge painter both look panels up here.
        /// </summary>
        private readonly Dictionary<PageControl.Item, INavigationPanel> panels = new Dictionary<PageControl.Item, INavigationPanel>();
        /// <summary>
        /// Unread counts keyed by the panel name given in Add, such as Conversation or Contacts. A
        /// name with no entry draws no badge.
        /// </summary>
        private readonly Dictionary<string, int> counts = new Dictionary<string, int>();
        private readonly Font badge_font = new Font("微软雅黑", 7F);
        private ConversationPanel conversationPanel;
        private IM im;

        public MainForm2()
        {
            this.Size = new Size(1100, 650);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Controls.Add(content);
            // Docking is applied from the last added control backwards, so the strip takes the
            // left edge first and the fill-docked content area gets the rest.
            this.Controls.Add(pageControl1);
            pageControl1.ItemClick += (s, e) => Open(e.Item);
            // The menu opens at the strip's right edge, with its lower edge ending 20 pixels above
            // the bottom of the strip.
            pageControl1.SettingItemClick += (s, e) => settingMenu.Show(pageControl1, pageControl1.Width, pageControl1.Height - settingMenu.Height - 20);
            pageControl1.Paint += PageControl1_Paint;
        }

        /// <summary>
        /// Must run before the other IMainForm members are used, since the conversation panel and
        /// the panel map only exist after it.
        /// </summary>
        public void Initialization(IM im)
        {
            this.im = im;
            // The panels create their handles in their constructors; the content area needs one
            // first, or Mono leaves a panel that is hidden when added outside the window.
            _ = content.Handle;
            conversationPanel = new ConversationPanel();
            // The two built-in strip items come first, in the same order as the panels.
            Add(pageControl1.items[0], conversationPanel, "Conversation");
            Add(pageControl1.items[1], new ContactsPanel(), "Contacts");
            // Application panels get new strip items appended after the two built-in ones, in the
            // order Configuration.CustomPanels yields them, and each is named by its caption.
            foreach (ApplicationInfo app in Configuration.CustomPanels)
            {
                var item = new PageControl.Item { Name = app.Caption, Caption = app.Caption, Default = app.Icon, Focus = app.Icon, Select = app.Icon };
                pageControl1.AddControl(item);
                Add(item, new NavigationPanel(app.OnBuildApplicationPanel()) { Icon = app.Icon, Icon2 = app.Icon }, app.Caption);
            }
            // Initialization runs only once all panels, built-in and plug-in, are in the map.
            foreach (var panel in panels.Values)
                panel.initialization(this);

            // The settings button only offers what IMConfig allows.
            if (IMApp.Config.AllowCreateGroup)
                settingMenu.Items.Add("创建群组", null, (s, e) => CreateGroup());
            if (IMApp.Config.AllowChangeNickName)
                settingMenu.Items.Add("账号设置", null, (s, e) =>
                {
                    // Account settings do nothing unless logged in. After a successful change the
                    // content area is refreshed to show the new name or face.
                    if (im.Status == LoginStatus.Logined)
                        ChatAccountSetForm.ShowForm(GlobalData.GetUserProfile(im.UserID), im, () => content.Refresh());
                });
            // The "about" menu item is added only for the Free user type.
            if (Project.Verify() == UserTypeEnum.Free)
                settingMenu.Items.Add("关于", null, (s, e) => new AboutUsForm().ShowDialog());
            Open(pageControl1.items[0]);
        }

        /// <summary>
        /// New panels start hidden and fill the content area, so nothing is visible until Open
        /// picks one.
        /// </summary>
        private void Add(PageControl.Item item, INavigationPanel panel, string name)
        {
            panel.Name = name;
            panel.Panel.Dock = DockStyle.Fill;
            panel.Panel.Visible = false;
            content.Controls.Add(panel.Panel);
            panels[item] = panel;
        }

        /// <summary>
        /// Shows the item's panel (after its BeforeOpen) and hides the others.
        /// </summary>
        private void Open(PageControl.Item item)
        {
            var panel = panels[item];
            panel.BeforeOpen();
            foreach (var p in panels.Values)
                p.Panel.Visible = p == panel;
            pageControl1.SelectItem = item;
            pageControl1.Invalidate();
        }

        private void CreateGroup()
        {
            if (im.Status != LoginStatus.Logined) return;
            GroupAddForm form = new GroupAddForm();
            if (form.ShowForm(out string id, out string name, out string notification) == DialogResult.OK)
            {
                im.GroupCreate(id, name, notification, args =>
                {
                    // Opening the new group's conversation is queued with BeginInvoke so that it
                    // runs on the window's own thread.
                    if (args.Code == 0)
                        BeginInvoke(new Action(() => OpenConversation(args.ReturenValue.Id, ConversationType.Group)));
                });
            }
        }

        /// <summary>
        /// Draws each item's unread count as a red badge at its top-right corner.
        /// </summary>
        private void PageControl1_Paint(object sender, PaintEventArgs e)
        {
            // Same cells as PageControl.OnPaint: squares as tall as the usable width.
            int size = pageControl1.Width - pageControl1.Padding.Right, top = pageControl1.Padding.Top;
            // With a 60-pixel strip and zero padding each cell is 60 by 60. The first badge is the
            // 18-pixel circle at x 36, y 6, and the second cell starts at y 60.
            foreach (var item in pageControl1.items)
            {
                if (panels.TryGetValue(item, out var panel) && counts.TryGetValue(panel.Name, out int count) && count > 0)
                {
                    var rect = new Rectangle(size - 24, top + 6, 18, 18);
                    e.Graphics.FillEllipse(Brushes.Red, rect);
                    TextRenderer.DrawText(e.Graphics, count.ToString(), badge_font, rect, Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                }
                top += size;
            }
        }

        public void UpdateNavigationMsgCount(string name, int count)
        {
            // The count is stored even before the strip has a handle, so a later paint still shows
            // it.
            counts[name] = count;
            // Callers may run off the UI thread (message pushes).
            if (pageControl1.IsHandleCreated)
                pageControl1.BeginInvoke(new Action(pageControl1.Invalidate));
        }

        /// <summary>
        /// The conversation panel owns the selection and reports it here; setting it selects nothing.
        /// </summary>
        public IConversation SelectConversation
        {
            get => conversationPanel?.SelectConversation;
            set { }
        }

        public IEnumerable<IConversation> GetUnReadConversation()
        {
            return conversationPanel.GetUnReadConversation();
        }

        public void OpenConversation(string conv_id, ConversationType conversationType)
        {
            Open(pageControl1.items[0]);
            conversationPanel.OpenConversation(conv_id, conversationType);
        }

        /// <summary>
        /// All users but oneself, then the joined groups.
        /// </summary>
        public void GetContacts(CommCallback<IContacts[]> callback)
        {
            // The group list is requested only after the user list replies, and both results are
            // checked together in the inner callback.
            im.GetAllUserProfile(users => im.GroupGetJoinedGroupList(groups =>
            {
                if (users.Code != 0 || groups.Code != 0)
                {
                    // When both fail, the user-list error is the one reported.
                    var failed = users.Code != 0 ? users : (CommCallbackEventArgs)groups;
                    callback(new CommCallbackEventArgs<IContacts[]>(failed.Code, failed.Description, null));
                    return;
                }
                // Users other than oneself come first, then groups. An empty nickname or group
                // name falls back to the id, so a user u1 with no nickname is listed as u1.
                var contacts = users.ReturenValue.Where(x => x.UserID != im.UserID).Select(x => new ContactItem
                {
                    Id = x.UserID,
                    Name = string.IsNullOrEmpty(x.NickName) ? x.UserID : x.NickName,
                    Type = ContactsType.Friend,
                    Face = ColorHelper.GetImageForUrl(im.GetAttachmentUri(x.FaceUrl))
                }).Concat(groups.ReturenValue.Select(x => new ContactItem
                {
                    Id = x.Id,
                    Name = string.IsNullOrEmpty(x.Name) ? x.Id : x.Name,
                    Type = ContactsType.Group,
                    Face = ColorHelper.GetImageForUrl(im.GetAttachmentUri(x.FaceUrl))
                }));
                callback(new CommCallbackEventArgs<IContacts[]>(0, "", contacts.ToArray<IContacts>()));
            }));
        }
    }
}
