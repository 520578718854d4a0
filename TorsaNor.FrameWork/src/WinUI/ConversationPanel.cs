/*
 * Builds the messaging page: a conversation list on the left under a painted search box, and on
 * the right either an empty-state picture or a tab control with the chat view, the input area and
 * a group-member page. IMApp events drive it. Login and kick-offline switch the input on and off,
 * a received conversation list replaces the left list, and each sent or received message moves its
 * conversation to the top, updates unread counts and is added to GlobalData.MsgCollectionCache.
 * Selecting a conversation stores the typed draft, clears the unread count and loads history from
 * the cache or the server. Each painted button keeps a rectangle that is recomputed on paint, a
 * last mouse point and a hover flag, so it repaints only when the pointer enters or leaves it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Marmat.Forms.Skin;
using TorsaNor.FrameWork.Properties;
using TorsaNor.Foundation;
using TorsaNor.Foundation.UI;
namespace TorsaNor.FrameWork.WinUI
{
    /// <summary>
    /// The main form hosts this control through INavigationPanel, which gives it Panel, the icons,
    /// initialization and BeforeOpen.
    /// </summary>
    internal class ConversationPanel : UserControl, INavigationPanel
    {
        private System.Windows.Forms.Panel panel2;
        private ConversationUI conversationUI1;
        private Marmat.Forms.Skin.TabControl tabControl1;
        private Marmat.Forms.Skin.TabPage tabPage1;
        private ChatUI chatUI1;
        private System.Windows.Forms.Label SessionName;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.TextBox chatTextBox1;
        private ChatToolStrip chatToolStrip1;
        private System.Windows.Forms.Label NoMessage;
        private System.Windows.Forms.Panel panel1;
        private Marmat.Forms.Skin.TabPage GroupUserPage;
        private Marmat.Forms.Skin.LayoutView layoutView1;

        public ConversationPanel()
        {
            // The control paints itself with double buffering and repaints fully on resize, so the
            // separator lines drawn in the Paint handlers stay aligned as it grows.
            SetStyle(ControlStyles.ResizeRedraw, true);
            SetStyle(ControlStyles.Opaque, false);
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.DoubleBuffer, true);
            InitializeComponent();

            // DoubleBuffered is a protected member of Control, so it is set through reflection.
            // The PropertyInfo read from panel4's type also works for panel1 because both are
            // plain Panel instances. These two panels repaint on every hover change.
            Type panel4Type = panel4.GetType();
            PropertyInfo p = panel4Type.GetProperty("DoubleBuffered", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            p.SetValue(panel4, true, null);
            p.SetValue(panel1, true, null);

            // Forces the window handle to exist now, because Invoke and BeginInvoke in the
            // handlers below throw if an IMApp event arrives before the control is shown.
            CreateHandle();
            IMApp.Instance.Logined += Instance_Logined;
            IMApp.Instance.KickedOffline += Instance_LoggedOut;
            IMApp.Instance.MsgSending += IMMsgSending;
            // Pushes arrive on the connection's thread; the list and chat are changed on the UI thread.
            IMApp.Instance.OnMsgReceive += m => BeginInvoke(new Action(() => IMonMsgReceive(m)));
        }
        #region INavigationPanel
        public Image Icon => Resources.conversation_icon;

        public Image Icon2 => Resources.conversation_icon;

        public Control Panel => this;
        /// <summary>
        /// Call this only once: each call adds the toolbar items again and subscribes another
        /// conversation-list handler.
        /// </summary>
        public void initialization(IMainForm chatForm)
        {
            Init();
            IMApp.Instance.OnReceiveConversation += c => BeginInvoke(new Action(() => Instance_OnReceiveConversation(c)));
        }

        /// <summary>
        /// Invoke blocks the raising thread until the UI thread has disabled the input area and the
        /// member page.
        /// </summary>
        private void Instance_LoggedOut(object sender, EventArgs e)
        {
            Invoke(new Action(() =>
            {
                // Focus leaves the input box first: under Mono a disabled box that keeps the
                // focus still takes keys.
                chatUI1.Focus();
                panel4.Enabled = false;
                GroupUserPage.Enabled = false;
            }));
        }

        /// <summary>
        /// Turns the input area and the member page back on, and blocks the caller until this has
        /// run on the UI thread.
        /// </summary>
        private void Instance_Logined(object sender, EventArgs e)
        {
            Invoke(new Action(() =>
            {
                panel4.Enabled = true;
                GroupUserPage.Enabled = true;
            }));
        }



        /// <summary>
        /// Uses the same rule as the selection handler: the tabs show only while a conversation is
        /// selected, and otherwise the empty-state label fills the area.
        /// </summary>
        public void BeforeOpen()
        {
            tabControl1.Visible = conversationUI1.SelectConversation != null;
            NoMessage.Visible = conversationUI1.SelectConversation == null;
        }
        #region 代码布局
        /// <summary>
        /// The left panel's 42-pixel top padding leaves room for the search box that Panel1_Paint
        /// draws at (10,4,240,28). GroupUserPage's 121-pixel top padding leaves room for the
        /// 120-pixel header painted in GroupUserPage_Paint. SessionName has no Text set, so
        /// Label1_Paint draws the conversation name.
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.conversationUI1 = new TorsaNor.FrameWork.WinUI.ConversationUI();
            this.panel2 = new System.Windows.Forms.Panel();
            this.tabControl1 = new Marmat.Forms.Skin.TabControl();
            this.tabPage1 = new Marmat.Forms.Skin.TabPage();
            this.chatUI1 = new TorsaNor.FrameWork.WinUI.ChatUI();
            this.SessionName = new System.Windows.Forms.Label();
            this.panel4 = new System.Windows.Forms.Panel();
            this.chatTextBox1 = new System.Windows.Forms.TextBox();
            this.chatToolStrip1 = new TorsaNor.FrameWork.WinUI.ChatToolStrip();
            this.GroupUserPage = new Marmat.Forms.Skin.TabPage();
            this.layoutView1 = new Marmat.Forms.Skin.LayoutView();
            this.NoMessage = new System.Windows.Forms.Label();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tabControl1)).BeginInit();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.panel4.SuspendLayout();
            this.GroupUserPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.conversationUI1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Padding = new System.Windows.Forms.Padding(0, 42, 0, 0);
            this.panel1.Size = new System.Drawing.Size(260, 561);
            this.panel1.TabIndex = 0;
            this.panel1.Paint += new System.Windows.Forms.PaintEventHandler(this.Panel1_Paint);
            this.panel1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Panel1_MouseDown);
            this.panel1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Panel1_MouseMove);
            // 
            // conversationUI1
            // 
            this.conversationUI1.BackColor = System.Drawing.Color.White;
            this.conversationUI1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.conversationUI1.ItemHeight = 60;
            this.conversationUI1.Location = new System.Drawing.Point(0, 42);
            this.conversationUI1.Name = "conversationUI1";
            this.conversationUI1.Size = new System.Drawing.Size(260, 519);
            this.conversationUI1.TabIndex = 0;
            this.conversationUI1.LoadUserName += new System.EventHandler<TorsaNor.FrameWork.WinUI.LoadUserNameEventArgs>(this.ConversationUI1_LoadUserName);
            this.conversationUI1.SelectedIndexChanged += new System.EventHandler(this.conversationUI1_SelectedIndexChanged);
            this.conversationUI1.MouseEnter += new System.EventHandler(this.conversationUI1_MouseEnter);
            this.conversationUI1.MouseLeave += new System.EventHandler(this.conversationUI1_MouseLeave);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.tabControl1);
            this.panel2.Controls.Add(this.NoMessage);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(260, 0);
            this.panel2.Name = "panel2";
            this.panel2.Padding = new System.Windows.Forms.Padding(1, 1, 0, 0);
            this.panel2.Size = new System.Drawing.Size(721, 561);
            this.panel2.TabIndex = 1;
            this.panel2.Paint += new System.Windows.Forms.PaintEventHandler(this.Panel2_Paint);
            // 
            // tabControl1
            // 
            this.tabControl1.Alignment = System.Windows.Forms.TabAlignment.Right;
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.ItemSize = new System.Drawing.Size(40, 40);
            this.tabControl1.Location = new System.Drawing.Point(1, 1);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedTab = this.tabPage1;
            this.tabControl1.Size = new System.Drawing.Size(720, 560);
            this.tabControl1.TabIndex = 6;
            this.tabControl1.TabPages.Add(this.tabPage1);
            this.tabControl1.TabPages.Add(this.GroupUserPage);
            this.tabControl1.SelectedTabChanged += new System.EventHandler<Marmat.Forms.Skin.TabPageChangedEventArgs>(this.TabControl1_SelectedTabChanged);
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.chatUI1);
            this.tabPage1.Controls.Add(this.SessionName);
            this.tabPage1.Controls.Add(this.panel4);
            this.tabPage1.Image = global::TorsaNor.FrameWork.Properties.Resources.聊天;
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Paint += new System.Windows.Forms.PaintEventHandler(this.TabPage1_Paint);
            // 
            // chatUI1
            // 
            this.chatUI1.AutoScroll = true;
            this.chatUI1.AutoScrollMinSize = new System.Drawing.Size(0, 10);
            this.chatUI1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chatUI1.Location = new System.Drawing.Point(0, 36);
            this.chatUI1.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
            this.chatUI1.Name = "chatUI1";
            this.chatUI1.Padding = new System.Windows.Forms.Padding(0, 10, 0, 10);
            this.chatUI1.Size = new System.Drawing.Size(680, 356);
            this.chatUI1.TabIndex = 0;
            this.chatUI1.LoadMoreNews += new System.EventHandler(this.ChatUI1_LoadMoreNews);
            this.chatUI1.LoadUserInfoing += new System.EventHandler<TorsaNor.FrameWork.WinUI.LoadUserInfoEventArgs>(this.ChatUI1_LoadUserInfoing);
            this.chatUI1.RetrySendMsging += new System.EventHandler<TorsaNor.FrameWork.WinUI.ChatUIItemEventArgs>(this.ChatUI1_RetrySendMsging);
            // 
            // SessionName
            // 
            this.SessionName.Dock = System.Windows.Forms.DockStyle.Top;
            this.SessionName.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.SessionName.Location = new System.Drawing.Point(0, 0);
            this.SessionName.Margin = new System.Windows.Forms.Padding(0, 0, 3, 0);
            this.SessionName.Name = "SessionName";
            this.SessionName.Size = new System.Drawing.Size(680, 36);
            this.SessionName.TabIndex = 4;
            this.SessionName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.SessionName.Paint += new System.Windows.Forms.PaintEventHandler(this.Label1_Paint);
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.chatTextBox1);
            this.panel4.Controls.Add(this.chatToolStrip1);
            this.panel4.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel4.Location = new System.Drawing.Point(0, 392);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(680, 168);
            this.panel4.TabIndex = 5;
            this.panel4.SizeChanged += new System.EventHandler(this.panel4_SizeChanged);
            this.panel4.Paint += new System.Windows.Forms.PaintEventHandler(this.panel4_Paint);
            this.panel4.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panel4_MouseDown);
            this.panel4.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panel4_MouseMove);
            // 
            // chatTextBox1
            // 
            this.chatTextBox1.AllowDrop = true;
            this.chatTextBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.chatTextBox1.BackColor = System.Drawing.Color.White;
            this.chatTextBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.chatTextBox1.Font = new System.Drawing.Font("微软雅黑", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.chatTextBox1.Location = new System.Drawing.Point(10, 39);
            this.chatTextBox1.Margin = new System.Windows.Forms.Padding(8, 3, 8, 3);
            this.chatTextBox1.Multiline = true;
            this.chatTextBox1.Name = "chatTextBox1";
            this.chatTextBox1.Size = new System.Drawing.Size(662, 89);
            this.chatTextBox1.TabIndex = 1;
            this.chatTextBox1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ChatTextBox1_KeyDown);
            this.chatTextBox1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ChatTextBox1_KeyPress);
            this.chatTextBox1.KeyUp += new System.Windows.Forms.KeyEventHandler(this.ChatTextBox1_KeyUp);
            // 
            // chatToolStrip1
            // 
            this.chatToolStrip1.BackColor = System.Drawing.Color.White;
            this.chatToolStrip1.Dock = System.Windows.Forms.DockStyle.Top;
            this.chatToolStrip1.Location = new System.Drawing.Point(0, 0);
            this.chatToolStrip1.Name = "chatToolStrip1";
            this.chatToolStrip1.Size = new System.Drawing.Size(680, 33);
            this.chatToolStrip1.TabIndex = 3;
            this.chatToolStrip1.ItemClick += new System.EventHandler<TorsaNor.FrameWork.WinUI.ChatToolStripItemEventArgs>(this.ChatToolStrip1_ItemClick);
            this.chatToolStrip1.Paint += new System.Windows.Forms.PaintEventHandler(this.chatToolStrip1_Paint);
            // 
            // GroupUserPage
            // 
            this.GroupUserPage.Controls.Add(this.layoutView1);
            this.GroupUserPage.Image = global::TorsaNor.FrameWork.Properties.Resources.群组成员;
            this.GroupUserPage.Name = "GroupUserPage";
            this.GroupUserPage.Padding = new System.Windows.Forms.Padding(0, 121, 0, 0);
            this.GroupUserPage.SizeChanged += new System.EventHandler(this.GroupUserPage_SizeChanged);
            this.GroupUserPage.Paint += new System.Windows.Forms.PaintEventHandler(this.GroupUserPage_Paint);
            this.GroupUserPage.MouseDown += new System.Windows.Forms.MouseEventHandler(this.GroupUserPage_MouseDown);
            this.GroupUserPage.MouseMove += new System.Windows.Forms.MouseEventHandler(this.GroupUserPage_MouseMove);
            // 
            // layoutView1
            // 
            this.layoutView1.AutoScroll = true;
            this.layoutView1.AutoScrollMinSize = new System.Drawing.Size(0, 11);
            this.layoutView1.ColumnSpacing = 5;
            this.layoutView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutView1.ItemSize = new System.Drawing.Size(160, 60);
            this.layoutView1.Location = new System.Drawing.Point(0, 121);
            this.layoutView1.Margin = new System.Windows.Forms.Padding(0);
            this.layoutView1.Name = "layoutView1";
            this.layoutView1.Padding = new System.Windows.Forms.Padding(5);
            this.layoutView1.RowSpacing = 5;
            this.layoutView1.Size = new System.Drawing.Size(680, 439);
            this.layoutView1.TabIndex = 0;
            this.layoutView1.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.LayoutView1_DrawItem);
            this.layoutView1.ItemClick += new System.EventHandler<Marmat.Forms.Skin.ItemEventArgs>(this.LayoutView1_ItemClick);
            this.layoutView1.ItemDoubleClick += new System.EventHandler<Marmat.Forms.Skin.ItemEventArgs>(this.LayoutView1_ItemDoubleClick);
            // 
            // NoMessage
            // 
            this.NoMessage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.NoMessage.Location = new System.Drawing.Point(1, 1);
            this.NoMessage.Name = "NoMessage";
            this.NoMessage.Size = new System.Drawing.Size(720, 560);
            this.NoMessage.TabIndex = 7;
            this.NoMessage.Paint += new System.Windows.Forms.PaintEventHandler(this.NoMessage_Paint);
            // 
            // ConversationPanel
            // 
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Name = "ConversationPanel";
            this.Size = new System.Drawing.Size(981, 561);
            this.panel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.tabControl1)).EndInit();
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.panel4.ResumeLayout(false);
            this.panel4.PerformLayout();
            this.GroupUserPage.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
        #endregion
        #region 会话记录 聊天记录

        /// <summary>
        /// Draws the top and left separator lines. panel2's one-pixel padding keeps its children
        /// from covering them.
        /// </summary>
        private void Panel2_Paint(object sender, PaintEventArgs e)
        {
            using (Pen pen = new Pen(Color.FromArgb(240, 240, 240)))
            {
                e.Graphics.DrawLine(pen, 0, 0, panel2.Width, 0);
                e.Graphics.DrawLine(pen, 0, 0, 0, panel2.Height);
            }
        }
        /// <summary>
        /// Shared font for the painted names, IDs and button captions in this control.
        /// </summary>
        private readonly Font def_font = new Font("微软雅黑", 10F);
        /// <summary>
        /// One args instance serves every change notification; its Conversation field is
        /// overwritten each time.
        /// </summary>
        private readonly ConversationChangeEventArgs args = new ConversationChangeEventArgs();
        /// <summary>
        /// Configuration.OnConversationChange is raised only when the new value differs by Equals,
        /// so assigning the same conversation twice notifies once.
        /// </summary>
        public IConversation SelectConversation
        {
            get => selectConversation;
            set
            {
                if (!Equals(value, selectConversation))
                {
                    selectConversation = value;
                    args.Conversation = value;
                    Configuration.OnConversationChange(args);
                }
            }
        }

        private IConversation selectConversation { get; set; }

        /// <summary>
        /// Order matters here. Until the assignment further down, SelectConversation still holds
        /// the previous conversation, so the draft below is saved for the conversation being left.
        /// Only then is the new one adopted and loaded.
        /// </summary>
        private void conversationUI1_SelectedIndexChanged(object sender, EventArgs e)
        {
            IMApp.MainForm.SelectConversation = conversationUI1.SelectConversation;
            tabControl1.Visible = conversationUI1.SelectConversation != null;
            NoMessage.Visible = conversationUI1.SelectConversation == null;
            // Every selection goes back to the chat tab, and the member tab shows only for group
            // conversations.
            tabControl1.SelectedTab = tabPage1;
            GroupUserPage.TabVisible = conversationUI1.SelectConversation?.Type == ConversationType.Group;
            //草稿
            string newText = chatTextBox1.Text;
            // Text that is empty or only whitespace is not kept as a draft.
            if (SelectConversation != null && !string.IsNullOrEmpty(newText.Trim()))
                conversationUI1.SetDraft((Conversation)SelectConversation, newText);
            var newSelectCon = conversationUI1.SelectConversation;
            SelectConversation = newSelectCon;
            if (newSelectCon == null) return;
            // The unread count is cleared and reported as read only while logged in. Offline, the
            // count stays as it is. The report passes a null callback, so the local count drops to
            // zero whatever the server answers.
            if (IMApp.Instance.Status == LoginStatus.Logined)
            {
                if (newSelectCon.UnReadNum > 0)
                {
                    newSelectCon.UnReadNum = 0;
                    IMApp.Instance.MsgReportReaded(newSelectCon.Id, newSelectCon.Type, null);
                    AngleCount();
                }
            }

            // The restored draft goes into the box with the caret at its end. The draft is then
            // cleared so it is not restored a second time.
            chatTextBox1.Text = conversationUI1.GetDraft(newSelectCon);
            chatTextBox1.Select(chatTextBox1.TextLength, 0);
            conversationUI1.ClearDraft(newSelectCon);

            chatUI1.ConversationType = newSelectCon.Type;
            chatUI1.BeginLoad();
            chatUI1.Clear();
            chatUI1.ShowMoreNews = true;
            chatTextBox1.Focus();
            SessionName.Invalidate();
            #region 消息历史
            // On a cache hit the cached messages are shown and no server call is made. The cache
            // therefore decides what history a conversation shows once it has been opened.
            if (GlobalData.MsgCollectionCache.ContainsKey(newSelectCon))
            {
                chatUI1.MsgCollection.AddRange(GlobalData.MsgCollectionCache[newSelectCon]);
                chatUI1.EndLoad();
                chatUI1.ScrollToEnd();
            }
            else
            {
                // On a cache miss while logged in, the server history is converted with
                // GetMessageToMsg. Entries it cannot convert are dropped, and the rest are marked
                // Success. LastMsg takes the last message's source, or null for an empty page. The
                // list then becomes the cache entry that later sends and receives append to.
                // Offline, loading simply ends with an empty view.
                if (IMApp.Instance.Status == LoginStatus.Logined)
                    IMApp.Instance.GetConversationMessage(newSelectCon.Id, newSelectCon.Type, args =>
                    {
                        if (args.Code == 0)
                        {
                            var list = new List<IMsg>();
                            foreach (var item in args.ReturenValue)
                            {
                                var msg = GlobalData.GetMessageToMsg(item);
                                if (msg != null)
                                {
                                    msg.Status = MessageStatus.Success;
                                    list.Add(msg);
                                }
                            }

                            newSelectCon.LastMsg = list.LastOrDefault()?.Source;
                            chatUI1.MsgCollection.AddRange(list);
                            chatUI1.ScrollToEnd();
                            //最后消息内容
                            GlobalData.MsgCollectionCache[newSelectCon] = list;
                        }

                        // EndLoad runs whether or not the request succeeded, so the view leaves
                        // its loading state on errors too.
                        chatUI1.EndLoad();
                    });
                else
                    chatUI1.EndLoad();
            }

            #endregion
        }

        /// <summary>
        /// Supplies chat bubbles with the user profile from GlobalData.
        /// </summary>
        private void ChatUI1_LoadUserInfoing(object sender, LoadUserInfoEventArgs e)
        {
            e.User = GlobalData.GetUserProfile(e.UserId, false);
        }
        /// <summary>
        /// 重发消息
        /// </summary>
        private void ChatUI1_RetrySendMsging(object sender, ChatUIItemEventArgs e)
        {
            // The failed item is taken out of the chat view and out of the cached list before its
            // Source is sent again, so the failed copy does not stay beside the new attempt.
            var newSelectCon = conversationUI1.SelectConversation;
            chatUI1.MsgCollection.Remove(e.Msg);
            if (GlobalData.MsgCollectionCache.ContainsKey(newSelectCon) && GlobalData.MsgCollectionCache[newSelectCon].Contains(e.Msg))
                GlobalData.MsgCollectionCache[newSelectCon]?.Remove(e.Msg);
            IMApp.Instance.Send(e.Msg.Source);
        }
        private void ChatUI1_LoadMoreNews(object sender, EventArgs e)
        {
            // Offline, the request is ignored. The oldest message with Success status is the
            // paging anchor, so items still sending or failed are never used as anchors.
            if (IMApp.Instance.Status != LoginStatus.Logined) return;
            var selectConversation = conversationUI1.SelectConversation;
            var firstMsg = chatUI1.MsgCollection.FirstOrDefault(x => x.Status == MessageStatus.Success);
            if (firstMsg == null)
            {
                // With no anchor, the first page is fetched as on first selection, but the status
                // of these messages is left as GetMessageToMsg set it.
                IMApp.Instance.GetConversationMessage(selectConversation.Id, selectConversation.Type, args =>
                {
                    if (args.Code == 0)
                    {
                        var list = new List<IMsg>();
                        foreach (var item in args.ReturenValue)
                        {
                            var msg = GlobalData.GetMessageToMsg(item);
                            if (msg != null) list.Add(msg);
                        }
                        // The cache is updated even when the user has already switched to another
                        // conversation. Only the on-screen list is guarded below. A first load that
                        // failed or ran offline left no cache, so then there is none to update.
                        if (GlobalData.MsgCollectionCache.ContainsKey(selectConversation))
                            GlobalData.MsgCollectionCache[selectConversation].InsertRange(0, list);
                        // The reply may arrive after the user has switched conversations. This
                        // reference check keeps another conversation's history out of the chat
                        // view, and an empty page hides the load-more prompt.
                        if (conversationUI1.SelectConversation == selectConversation)
                        {
                            if (list.Count == 0)
                            {
                                chatUI1.ShowMoreNews = false;
                            }
                            chatUI1.Append(list);
                        }
                    }
                });
            }
            else
            {
                // With an anchor, up to 20 messages relative to the anchor's source are requested.
                // They are treated as older and put in front of both the cache list and the view.
                IMApp.Instance.GetConversationMessage(selectConversation.Id, selectConversation.Type, firstMsg.Source, 20, args =>
                {
                    if (args.Code == 0)
                    {
                        var list = new List<IMsg>();
                        foreach (var item in args.ReturenValue)
                        {
                            var msg = GlobalData.GetMessageToMsg(item);
                            if (msg != null) list.Add(msg);
                        }

                        if (GlobalData.MsgCollectionCache.ContainsKey(selectConversation))
                            GlobalData.MsgCollectionCache[selectConversation].InsertRange(0, list);
                        if (conversationUI1.SelectConversation == selectConversation)
                        {
                            if (list.Count == 0)
                            {
                                chatUI1.ShowMoreNews = false;
                            }
                            chatUI1.Append(list);
                        }
                    }
                });
            }
        }
        /// <summary>
        /// Supplies the nickname from the cached profile for names the list needs.
        /// </summary>
        private void ConversationUI1_LoadUserName(object sender, LoadUserNameEventArgs e)
        {
            e.Name = GlobalData.GetUserProfile(e.UserId, false).NickName;
        }
        //消息发送
        private void IMMsgSending(object sender, MsgSendingEventArgs e)
        {
            // The outgoing message is converted and marked Sending. Its conversation is looked up
            // by Id, and if it is new it is created and its name and face are filled in
            // asynchronously.
            var msg = GlobalData.GetMessageToMsg(e.Message);
            msg.Status = MessageStatus.Sending;
            var con = conversationUI1.ConversationCollection.FirstOrDefault(x => x.Id == msg.Source.ConvId);
            if (con == null)
            {
                con = new Conversation { Id = msg.Source.ConvId, Type = msg.Source.ConvType };
                getConversationInfo(con);
                conversationUI1.ConversationCollection.Add(con);
            }
            con.LastMsg = msg.Source;
            //更新会话内容
            if (conversationUI1.SelectConversation?.Id == msg.Source.ConvId)
                chatUI1.SendMsg(msg);
            // Remove followed by Insert(0) moves the conversation to the top of the list, and
            // works whether or not it was just added.
            conversationUI1.ConversationCollection.Remove(con);
            conversationUI1.ConversationCollection.Insert(0, con);

            // The sender calls this callback with the result later. On code 0 the msg object that
            // is stored in the cache below becomes Success and takes the server's returned message
            // as Source. Otherwise it becomes Failure and keeps the error description for the
            // retry path.
            e.Callback = args =>
            {
                if (args.Code == 0)
                {
                    msg.Status = MessageStatus.Success;
                    msg.Source = args.ReturenValue;
                }
                else
                {
                    msg.Status = MessageStatus.Failure;
                    msg.Error = args.Description;
                }
            };
            // Sending creates a cache list when none exists. From then on, selecting this
            // conversation reads that list and does not ask the server.
            if (GlobalData.MsgCollectionCache.ContainsKey(con))
                GlobalData.MsgCollectionCache[con].Add(msg);
            else
                GlobalData.MsgCollectionCache[con] = new List<IMsg>() { msg };
            // The conversation just moved to index 0, so the list selects it and scrolls back to
            // the top.
            conversationUI1.SelectedIndex = 0;
            conversationUI1.VerticalScroll.Value = 0;
            conversationUI1.OnSizeChanged();
        }
        //消息接收
        private void IMonMsgReceive(IMessage[] message)
        {
            // The pushed array may contain null entries; they are skipped.
            foreach (var item in message)
            {
                if (item == null)
                {
                    continue;
                }

                // A conversation not in the list is created, given its name and face
                // asynchronously, and also added to GlobalData.Conversations.
                var con = conversationUI1.ConversationCollection.FirstOrDefault(x => x.Id == item.ConvId);
                if (con == null)
                {
                    con = new Conversation { Id = item.ConvId, Type = item.ConvType };
                    getConversationInfo(con);
                    conversationUI1.ConversationCollection.Add(con);
                    //刷新会话缓存
                    GlobalData.Conversations.Add(con);
                }
                var msg = GlobalData.GetMessageToMsg(item);
                msg.Status = MessageStatus.Success;
                //更新会话内容
                con.LastMsg = msg.Source;
                conversationUI1.ConversationCollection.Remove(con);
                conversationUI1.ConversationCollection.Insert(0, con);
                // The unread count rises whenever the message belongs to a conversation that is
                // not open. It also rises when the conversation is open but the main form is not
                // the active window. If the conversation is open and the main form is active, the
                // read report is sent, and the count is cleared only if it returns code 0.
                if (con == conversationUI1.SelectConversation)
                {
                    chatUI1.ReceiveMsg(msg);
                    if (IMApp.MainForm != Form.ActiveForm)
                    {
                        con.UnReadNum++;
                    }
                    else
                    {
                        IMApp.Instance.MsgReportReaded(con.Id, con.Type, (e) =>
                        {
                            if (e.Code == 0)
                                con.UnReadNum = 0;
                        });
                    }
                }
                else
                {
                    con.UnReadNum++;
                }

                //追加到缓存
                if (GlobalData.MsgCollectionCache.ContainsKey(con))
                    GlobalData.MsgCollectionCache[con].Add(msg);
                //刷新会话列表
                conversationUI1.OnSizeChanged();
                // Receiving adds to an existing cache list only and never creates one, so a
                // conversation first seen here still loads its history from the server when
                // selected. The navigation badge is recalculated after each message.
                AngleCount();
            }
        }
        //分割线
        private void chatToolStrip1_Paint(object sender, PaintEventArgs e)
        {
            // Draws the separator line along the top of the toolbar.
            if (sender is Control control)
            {
                using (var p = new Pen(Color.FromArgb(240, 240, 240)))
                {
                    e.Graphics.DrawLine(p, 0, 0, control.Width, 0);
                }
            }
        }
        //会话名称
        private void Label1_Paint(object sender, PaintEventArgs e)
        {
            // Draws the separator under the title bar and the conversation name, falling back to
            // the Id when there is no nickname. The name starts 20 pixels in and ends in an
            // ellipsis. The selection handler invalidates this label to refresh the name.
            if (sender is Control control)
            {
                using (var p = new Pen(Color.FromArgb(240, 240, 240)))
                {
                    e.Graphics.DrawLine(p, 0, control.Height - 1, control.Width, control.Height - 1);
                    if (conversationUI1.SelectConversation != null)
                    {
                        var r = new Rectangle(20, 0, SessionName.Width, SessionName.Height);
                        TextRenderer.DrawText(e.Graphics, conversationUI1.SelectConversation.NickName ?? conversationUI1.SelectConversation.Id, def_font, r, Color.FromArgb(30, 30, 30), TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter);
                    }
                }
            }
        }
        /// <summary>
        /// Dispatch uses the item Names that Init adds to the toolbar. Nothing happens without a
        /// selected conversation.
        /// </summary>
        private void ChatToolStrip1_ItemClick(object sender, ChatToolStripItemEventArgs e)
        {
            var con = conversationUI1.SelectConversation;
            if (con == null) return;
            switch (e.Item.Name)
            {
                // The picker is placed 192 pixels above the toolbar's screen position (163 plus
                // 29). For a toolbar at screen (300,700) the picker opens at (300,508). A chosen
                // emoticon is sent at once with no callback.
                case "send_face":
                    //表情
                    var p = chatToolStrip1.PointToScreen(chatToolStrip1.Location);
                    p.Y -= 163;
                    ChatEmoticonForm f = new ChatEmoticonForm(p.X, p.Y - 29);
                    f.GetEmoticon += emoticon => IMApp.Instance.SendFaceMsg(con.Id, con.Type, emoticon.Index, null);
                    f.Show();
                    break;
                // Each chosen image goes through SendPic, which rejects zero-length files.
                // Cancelling the dialog just ends the click.
                case "send_pic":
                    //发送图片
                    OpenFileDialog openFileDialog = new OpenFileDialog { Multiselect = true, Filter = "图像文件|*.bmp;*.jpg;*.jpeg;*.gif;*.png" };
                    if (openFileDialog.ShowDialog() != DialogResult.OK) return;
                    foreach (var fileName in openFileDialog.FileNames)
                    {
                        SendPic(fileName);
                    }
                    break;
                // Each chosen file is checked on its own: zero-length files get a warning, and the
                // rest are sent.
                case "send_file":
                    //发送文件
                    OpenFileDialog openFileDialogFile = new OpenFileDialog { Multiselect = true, Filter = "文件|*.*" };
                    if (openFileDialogFile.ShowDialog() != DialogResult.OK) return;
                    foreach (var item in openFileDialogFile.FileNames)
                    {
                        FileInfo fileInfo = new FileInfo(item);
                        if (fileInfo.Length == 0)
                        {
                            MessageBox.Show("不支持0kb大小的文件", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                        else
                            IMApp.Instance.SendFile(con.Id, con.Type, item, null);
                    }
                    break;
                // Runs the capture tool from the application folder only if it exists. A clipboard
                // image already present is kept and the clipboard cleared, so an image found
                // afterwards must come from the tool. WaitForExit blocks the UI thread until the
                // tool closes. With no new image, the earlier one is put back. Otherwise, after
                // confirmation, the bitmap is saved as a PNG with a GUID name in the temp folder
                // and that path is sent.
                case "jietu":
                    //截图
                    var root_path = Application.StartupPath;
                    var path = Path.Combine(root_path, "capture.exe");
                    if (File.Exists(path))
                    {
                        var img = Clipboard.GetImage();
                        if (img != null)
                            Clipboard.Clear();//清除剪贴板
                                              //开启截图
                        using var process = new System.Diagnostics.Process();
                        process.StartInfo.FileName = path;
                        process.EnableRaisingEvents = true;
                        process.Start();
                        //wait截图完毕
                        process.WaitForExit();
                        //截图插入消息
                        var bitmap = Clipboard.GetImage();
                        if (bitmap == null)
                        {
                            if (img != null)
                                Clipboard.SetImage(img);//恢复剪贴板
                        }
                        else
                        {
                            SendImageForm sendImageForm = new SendImageForm(bitmap);
                            if (sendImageForm.ShowDialog() == DialogResult.OK)
                            {
                                path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".png");
                                bitmap.Save(path);
                                IMApp.Instance.SendPic(con.Id, con.Type, path, null);
                            }
                        }
                    }
                    break;
                // The history window is opened for the conversation selected now and is not modal.
                case "history":
                    //聊天记录
                    HistoryForm historyForm = new HistoryForm(conversationUI1.SelectConversation);
                    historyForm.Show();
                    break;
                default:
                    break;
            }
        }
        #endregion
        #region 聊天输入区 Chat
        /// <summary>
        /// With no conversation selected, every typed character is swallowed, so nothing can be
        /// entered. Plain Enter sends and is suppressed so no line break is added. Enter with a
        /// modifier held falls through to the TextBox and inserts a line break.
        /// </summary>
        private void ChatTextBox1_KeyPress(object sender, KeyPressEventArgs e)
        {
            var con = conversationUI1.SelectConversation;
            if (con == null) e.Handled = true;
            else if (Control.ModifierKeys == Keys.None && e.KeyChar == '\r')
            {
                SendText();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Ctrl+V with an image on the clipboard asks for confirmation, saves the image as a temp
        /// PNG and sends it as a picture. Text pasting is left to the TextBox.
        /// </summary>
        private void ChatTextBox1_KeyDown(object sender, KeyEventArgs e)
        {
            var con = conversationUI1.SelectConversation;
            if (con == null)
                return;
            if (e.Control && e.KeyCode == Keys.V)
            {
                if (Clipboard.ContainsImage())
                {
                    var bitmap = Clipboard.GetImage();
                    if (bitmap == null) return;
                    SendImageForm sendImageForm = new SendImageForm(bitmap);
                    if (sendImageForm.ShowDialog() == DialogResult.OK)
                    {
                        var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + ".png");
                        bitmap.Save(path);
                        IMApp.Instance.SendPic(con.Id, con.Type, path, null);
                    }
                }
            }
        }

        /// <summary>
        /// Up and Down move through the conversation list only while the input box is empty, and
        /// the index is clamped. With 5 items, Down at index 4 gives Math.Min(5, 4) = 4, and Up at
        /// index 0 stays at 0. The selected item is scrolled into view after any key release in
        /// that state.
        /// </summary>
        private void ChatTextBox1_KeyUp(object sender, KeyEventArgs e)
        {
            if (string.IsNullOrEmpty(chatTextBox1.Text))
            {
                var selectedConversation = conversationUI1.SelectConversation;
                if (selectedConversation != null)
                {
                    if (e.KeyData == Keys.Down)
                    {
                        conversationUI1.SelectedIndex = Math.Min(conversationUI1.SelectedIndex + 1, conversationUI1.Items.Count - 1);
                    }
                    else if (e.KeyData == Keys.Up)
                    {
                        conversationUI1.SelectedIndex = Math.Max(conversationUI1.SelectedIndex - 1, 0);
                    }
                    conversationUI1.SetItemVisible(conversationUI1.SelectedIndex);
                }
            }
        }

        /// <summary>
        /// The send button's rectangle is recomputed on each paint, 85 by 30 with a 6-pixel margin
        /// from the bottom-right corner. A 680 by 168 panel gives (589,132,85,30). Mouse hit-tests
        /// use this stored value, so they always match what was last drawn.
        /// </summary>
        private void panel4_Paint(object sender, PaintEventArgs e)
        {
            if (sender is Control control)
            {
                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                e.Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;

                Btn_rec = new Rectangle(control.Width - 85 - 6, control.Height - 30 - 6, 85, 30);
                Color color;
                // btn_point starts at (-1, -1), outside any rectangle, so the button is first drawn
                // in its normal colour.
                if (Btn_rec.Contains(btn_point))
                    color = Color.FromArgb(86, 178, 251);
                else color = Color.FromArgb(66, 158, 251);
                using (var brush = new SolidBrush(color))
                {
                    var roundPath = Btn_rec.GetRoundPath(5);
                    e.Graphics.FillPath(brush, roundPath);
                    using (var pen = new Pen(brush))
                        e.Graphics.DrawPath(pen, roundPath);
                    TextRenderer.DrawText(e.Graphics, "发送", Font, Btn_rec, Color.White);
                }
            }
        }

        /// <summary>
        /// Empty until the first paint, and an empty rectangle contains no point, so clicks before
        /// that do nothing.
        /// </summary>
        private Rectangle Btn_rec = new Rectangle();
        private Point btn_point = new Point(-1, -1);
        /// <summary>
        /// Records whether the last mouse move was over the button, so the panel is invalidated
        /// only on enter and leave, not on every move.
        /// </summary>
        private bool hasContains = false;

        /// <summary>
        /// Besides repainting on the transition, the cursor becomes a hand over the button.
        /// </summary>
        private void panel4_MouseMove(object sender, MouseEventArgs e)
        {
            btn_point = e.Location;
            if (Btn_rec.Contains(e.Location))
            {
                if (!hasContains)
                {
                    hasContains = true;
                    panel4.Invalidate();
                    Console.WriteLine("矩形内+++++++:刷新了♥");
                }
                panel4.Cursor = Cursors.Hand;
            }
            else
            {
                if (hasContains)
                {
                    panel4.Invalidate();
                    hasContains = false;
                    Console.WriteLine("矩形外-----:刷新了♥");
                }
                panel4.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Any mouse button pressed over the painted rectangle sends the typed text.
        /// </summary>
        private void panel4_MouseDown(object sender, MouseEventArgs e)
        {
            if (Btn_rec.Contains(e.Location)) SendText();
        }
        #endregion

        /// <summary>
        /// Draws a vertical line two pixels in from the chat page's right edge.
        /// </summary>
        private void TabPage1_Paint(object sender, PaintEventArgs e)//聊天页面右侧细线
        {
            using (var p = new Pen(Color.FromArgb(240, 240, 240)))
            {
                e.Graphics.DrawLine(p, tabPage1.Width - 2, 0, tabPage1.Width - 2, tabPage1.Height);
            }
        }
        #region 群成员
        /// <summary>
        /// Each header button of the group page has a rectangle, the last pointer position and a
        /// hover flag. The rectangles are set only when GroupUserPage_Paint draws for the group
        /// owner. Until then they are empty and match no click.
        /// </summary>
        private Rectangle dissolveBtnRec = new Rectangle();//解散群组按钮
        private Point dissolve_point = new Point(-1, -1);
        private bool is_dissolve_select = false;
        private Rectangle remove_btn_rec = new Rectangle();//移除群组成员
        private Point remove_point = new Point(-1, -1);
        private bool remove_select = false;
        private Rectangle edit_group_rec = new Rectangle();//编辑群信息按钮
        private Point edit_group_point = new Point(-1, -1);
        private bool edit_group_select = false;//编辑群信息按钮

        /// <summary>
        /// When the current user owns the group, item 0 is the placeholder string that
        /// LoadGroupUsers inserts. The cast gives null for it, so only the add-member graphic is
        /// drawn. A hot item gets a plain border; other items get a light fill with a diagonal
        /// gradient border.
        /// </summary>
        private void LayoutView1_DrawItem(object sender, DrawItemEventArgs e)//绘制群组列表
        {
            //白色背景，细边
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            e.Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            var member = this.layoutView1.Items[e.Index] as GroupMemberInfo;
            if (e.State.HasFlag(DrawItemState.HotLight))
            {
                using (var pen = new Pen(Color.FromArgb(220, 220, 220)))
                {
                    e.Graphics.DrawRectangle(pen, e.Bounds);
                    if (e.Index == 0 && member == null)
                    {
                        DrawAddMemberItem(true, e);
                    }
                }
            }
            else
            {
                using (var brush = new SolidBrush(Color.FromArgb(250, 250, 250)))
                {
                    e.Graphics.FillRectangle(brush, e.Bounds);
                    using (Brush borderBrush = new LinearGradientBrush(e.Bounds, Color.FromArgb(235, 235, 235), Color.FromArgb(250, 250, 250), LinearGradientMode.ForwardDiagonal))
                    {
                        var pen = new Pen(borderBrush);
                        e.Graphics.DrawRectangle(pen, e.Bounds);
                        pen.Dispose();
                        if (e.Index == 0 && member == null)
                        {
                            DrawAddMemberItem(false, e);
                        }
                    }
                }
            }

            if (member != null)
            {
                
                // The owner marker image is drawn 20 by 20 in the item's top-right corner when the
                // member's UserID equals the group's OwnerAccount.
                var groupInfo = GlobalData.GetGroupInfo(conversationUI1.SelectConversation.Id);
                if (member?.UserID == groupInfo?.OwnerAccount)
                {
                    int x = e.Bounds.X + e.Bounds.Width - 20 - 5;
                    Rectangle role_rec = new Rectangle(x, e.Bounds.Y + 5, 20, 20);
                    e.Graphics.DrawImage(Resources.群主, role_rec);
                }
                
                // The avatar is 40 pixels square, 10 pixels in and centred vertically, and the
                // name fills the rest. For a 160 by 60 item at (5,5), the avatar is (15,15,40,40)
                // and the text rectangle starts at x=65 with width 160-40-20 = 100. A member
                // without a face gets a drawn nickname badge instead.
                int size = 40;
                Rectangle face_rec = new Rectangle(e.Bounds.X + 10, e.Bounds.Y + (e.Bounds.Height - size) / 2, size, size);
                if (member.UserInfo.Face == null)
                    ColorHelper.DrawNickName(e.Graphics, face_rec, member.UserInfo.NickName, new Size(size, size), def_font);
                else
                {
                    using (Image face = ColorHelper.CutEllipse(member.UserInfo.Face, new Rectangle(0, 0, member.UserInfo.Face.Width, member.UserInfo.Face.Height), new Size(size, size)))
                        e.Graphics.DrawImage(face, face_rec);
                }
                face_rec.X += size + 10;
                face_rec.Width = e.Bounds.Width - face_rec.Width - 20;
                TextRenderer.DrawText(e.Graphics, member.UserInfo.NickName, def_font, face_rec, Color.Black, TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter);

            }
        }
        /// <summary>
        /// The header is 120 pixels high and holds an 80-pixel group badge at (20,20): (120-80)/2 =
        /// 20. The name, ID and intro lines start at x=110. Non-group selections leave only the
        /// cleared background and the separator.
        /// </summary>
        private void GroupUserPage_Paint(object sender, PaintEventArgs e)//群成员
        {
            e.Graphics.Clear(GroupUserPage.BackColor);
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            e.Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            Rectangle rectangle = new Rectangle(0, 0, GroupUserPage.Width, 120);
            using var p = new Pen(Color.FromArgb(240, 240, 240));
            e.Graphics.DrawLine(p, 0, rectangle.Height - 1, rectangle.Width, rectangle.Height - 1);
            int size = 80;
            int left_top = (rectangle.Height - size) / 2;
            Rectangle left_rectangle = new Rectangle(left_top, left_top, size, size);
            using var font = new Font("微软雅黑", 11.5f);
            //加载群信息
            if (conversationUI1.SelectConversation == null || !(conversationUI1.SelectConversation.Type == ConversationType.Group))
            {
                return;
            }
            var groupInfo = GlobalData.GetGroupInfo(conversationUI1.SelectConversation.Id);
            if (groupInfo != null)
            {
                ColorHelper.DrawNickName(e.Graphics, left_rectangle, groupInfo.Name, new Size(size, size), font);
                Size size_region = TextRenderer.MeasureText(groupInfo.Name, font);
                Rectangle textRect_name = new Rectangle(left_top + size + 10, left_top + 5, rectangle.Width - 20, size_region.Height);
                TextRenderer.DrawText(e.Graphics, groupInfo.Name, font, textRect_name, Color.Black, TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter);
                // Only the owner gets the edit icon. It is a square as high as the text and is
                // placed right after the measured name, so it follows the name's length.
                if (groupInfo.OwnerAccount == IMApp.Instance.UserID)
                {
                    edit_group_rec = new Rectangle(textRect_name.X + size_region.Width, textRect_name.Y, size_region.Height, size_region.Height);
                    if (edit_group_rec.Contains(edit_group_point))
                    {
                        using var brush = new SolidBrush(Color.FromArgb(233, 233, 233));
                        var rec = new Rectangle(edit_group_rec.X, edit_group_rec.Y, edit_group_rec.Width - 1, edit_group_rec.Height - 1);
                        var roundPath = rec.GetRoundPath(2);
                        e.Graphics.FillPath(brush, roundPath);
                    }
                    var edit_rec = new Rectangle(edit_group_rec.X + (edit_group_rec.Width - 16) / 2, edit_group_rec.Y + (edit_group_rec.Height - 16) / 2, 16, 16);
                    e.Graphics.DrawImage(Resources.群组编辑, edit_rec);
                }
                Rectangle textRect_id = new Rectangle(left_top + size + 10, left_top + 5 + size_region.Height, textRect_name.Width, size_region.Height);
                TextRenderer.DrawText(e.Graphics, groupInfo.Id, def_font, textRect_id, Color.Gray, TextFormatFlags.VerticalCenter);
                // The intro is 250 pixels narrower than the name line, leaving room for the
                // owner's buttons on the right, and is cut at a word with an ellipsis.
                Rectangle textRect_desc = new Rectangle(left_top + size + 10, left_top + 5 + size_region.Height + textRect_id.Height, textRect_name.Width - 140 - 110, 45);
                using (StringFormat sf = new StringFormat() { Trimming = StringTrimming.EllipsisWord })
                using (var font_desc = new Font("微软雅黑", 9F))
                {
                    e.Graphics.DrawString("简介：" + groupInfo.Intro, font_desc, Brushes.Gray, textRect_desc, sf);
                }
            }
            // The owner's buttons sit in the bottom-right corner. On a 720-pixel page the dissolve
            // button is (610,75,100,35), and the remove button is (640,37,70,28) because
            // 120-35-10-10-28 = 37. For any user who is not the owner these rectangles are not
            // refreshed, so GroupUserPage_MouseDown checks ownership again before using them.
            if (groupInfo != null && IMApp.Instance.UserID == groupInfo.OwnerAccount)
            {
                dissolveBtnRec = new Rectangle(rectangle.Width - 100 - 10, rectangle.Height - 35 - 10, 100, 35);
                Color color1 = Color.Empty;
                Color color2 = Color.Empty;
                if (dissolveBtnRec.Contains(dissolve_point))
                {
                    color1 = Color.FromArgb(245, 108, 108);
                    color2 = Color.White;
                }
                else
                {
                    color1 = Color.FromArgb(253, 226, 226);
                    color2 = Color.FromArgb(160, 160, 160);
                }

                using (var dissolveBrush = new SolidBrush(color1))
                {
                    e.Graphics.FillRectangle(dissolveBrush, dissolveBtnRec);
                    TextRenderer.DrawText(e.Graphics, "解散群组", def_font, dissolveBtnRec, color2, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                    remove_btn_rec = new Rectangle(rectangle.Width - 70 - 10, rectangle.Height - dissolveBtnRec.Height - 10 - 10 - 28, 70, 28);
                    Color color = Color.Empty;
                    if (remove_btn_rec.Contains(remove_point))
                    {
                        using (var removeBrush = new SolidBrush(Color.FromArgb(245, 108, 108)))
                        {
                            e.Graphics.FillRectangle(removeBrush, remove_btn_rec);
                            color = Color.White;
                        }
                    }
                    else color = Color.Gray;
                    TextRenderer.DrawText(e.Graphics, "移除成员", def_font, remove_btn_rec, color, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                }
            }
        }
        /// <summary>
        /// Only the placeholder string responds to a single click. The candidate list comes from
        /// the server, and a name missing from it falls back to UserID. The selector opens inside
        /// that reply. When at least one contact is confirmed, the members are added and the member
        /// list is loaded again on success.
        /// </summary>
        private void LayoutView1_ItemClick(object sender, ItemEventArgs e)
        {
            if (e.Item is string s && s == "添加成员")
            {
                //添加群成员
                if (conversationUI1.SelectConversation == null ||
                    conversationUI1.SelectConversation.Type != ConversationType.Group)
                    return;
                var ID = conversationUI1.SelectConversation.Id;
                IMApp.Instance.AddibleMemberList(ID, result =>
                {
                    if (result.Code != 0) return;
                    var list = result.ReturenValue.Select(x => new ContactItem()
                    {
                        Id = x.UserID,
                        Name = x?.NickName ?? x.UserID,
                        Type = ContactsType.Friend,
                        Face = ColorHelper.GetImageForUrl(IMApp.Instance.GetAttachmentUri(x?.FaceUrl))
                    });
                    var contactSelector = SystemCommand.GetService<IUserSelect>();
                    contactSelector.Init(false, list.ToArray());
                    if (contactSelector.Open(out IContacts[] selectedContacts) == DialogResult.OK)
                    {
                        if (selectedContacts.Count() > 0)
                        {
                            IMApp.Instance.GroupAddMember(ID, selectedContacts.Select(x => x.Id).ToArray(), args =>
                            {
                                if (args.Code == 0)
                                    LoadGroupUsers();
                            });
                        }
                    }
                });

            }
        }
        /// <summary>
        /// Double-clicking any member except the current user opens a one-to-one conversation with
        /// them. The placeholder string is not an IGroupMemberInfo, so it is ignored.
        /// </summary>
        private void LayoutView1_ItemDoubleClick(object sender, ItemEventArgs e)
        {
            if (e.Item is IGroupMemberInfo groupMemberInfo && groupMemberInfo.UserID != IMApp.Instance.UserID)
                IMApp.MainForm.OpenConversation(groupMemberInfo.UserID, ConversationType.C2C);
        }

        /// <summary>
        /// All three stored pointer positions are updated, and a repaint happens only when the
        /// pointer crosses a button's edge. The edit button invalidates only its own rectangle.
        /// </summary>
        private void GroupUserPage_MouseMove(object sender, MouseEventArgs e)
        {
            dissolve_point = e.Location;
            remove_point = e.Location;
            edit_group_point = e.Location;
            if (dissolveBtnRec.Contains(e.Location))
            {
                if (!is_dissolve_select)
                {
                    is_dissolve_select = true;
                    GroupUserPage.Invalidate();
                }
            }
            else
            {
                if (is_dissolve_select)
                {
                    is_dissolve_select = false;
                    GroupUserPage.Invalidate();
                }
            }
            if (remove_btn_rec.Contains(e.Location))
            {
                if (!remove_select)
                {
                    remove_select = true;
                    GroupUserPage.Invalidate();
                }
            }
            else
            {
                if (remove_select)
                {
                    remove_select = false;
                    GroupUserPage.Invalidate();
                }
            }
            if (edit_group_rec.Contains(e.Location))
            {
                if (!edit_group_select)
                {
                    GroupUserPage.Invalidate(edit_group_rec);
                    edit_group_select = true;
                }
            }
            else
            {
                if (edit_group_select)
                {
                    GroupUserPage.Invalidate(edit_group_rec);
                    edit_group_select = false;
                }
            }

        }
        /// <summary>
        /// This expects a selected group whose info GlobalData can return. Clicks from anyone who
        /// is not the owner end here. When the dissolve request succeeds, the conversation leaves
        /// the list and the selection is cleared. The hover point is reset whatever the answer,
        /// because the message box took the pointer away and the button must repaint without its
        /// hover colour.
        /// </summary>
        private void GroupUserPage_MouseDown(object sender, MouseEventArgs e)
        {
            var groupInfo = GlobalData.GetGroupInfo(conversationUI1.SelectConversation.Id);
            if (groupInfo.OwnerAccount != IMApp.Instance.UserID) return;
            if (dissolveBtnRec.Contains(e.Location))//解散群组
            {
                DialogResult result = MessageBox.Show("确定要解散群组吗?", "提示", MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                if (result == DialogResult.OK)
                {
                    IMApp.Instance.GroupDelete(conversationUI1.SelectConversation.Id, args =>
                    {
                        if (args.Code == 0)
                        {
                            conversationUI1.ConversationCollection.Remove(conversationUI1.SelectConversation);
                            conversationUI1.SelectConversation = null;
                            conversationUI1.Invalidate();
                            GroupUserPage.Invalidate();
                        }
                    });
                }
                dissolve_point = new Point(-1, -1);
                GroupUserPage.Invalidate();
            }
            else if (remove_btn_rec.Contains(e.Location))
                RemoveMember();
            else if (edit_group_rec.Contains(e.Location))
            {
                // After the edit dialog returns OK, the cached group info is refreshed and the
                // header repainted with the new values.
                GroupEditForm f = new GroupEditForm();
                if (f.ShowEditGroup(groupInfo) == DialogResult.OK)
                {
                    GlobalData.UpdateGroupInfo(conversationUI1.SelectConversation.Id);
                    GroupUserPage.Invalidate();
                }
            }
        }

        #endregion
        #region 无会话
        /// <summary>
        /// Centres a 300 by 280 picture; in a 720 by 560 label it is drawn at (210,140).
        /// </summary>
        private void NoMessage_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            e.Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            Size rect_size = new Size(300, 280);
            Rectangle rect_place = new Rectangle((NoMessage.Width - rect_size.Width) / 2, (NoMessage.Height - rect_size.Height) / 2, rect_size.Width, rect_size.Height);
            e.Graphics.DrawImage(Resources.会话背景页, rect_place);//NoMessage
        }
        #endregion
        /// <summary>
        /// Members load each time the member tab is opened, so the list reflects changes made since
        /// the last visit.
        /// </summary>
        private void TabControl1_SelectedTabChanged(object sender, TabPageChangedEventArgs e)
        {
            if (e.Page.Name == "GroupUserPage" && conversationUI1.SelectConversation != null)
            {
                tabControl1.Invalidate();
                LoadGroupUsers();
            }
        }
        #region 搜索
        /// <summary>
        /// The search box is drawn inside panel1's 42-pixel top padding. Its border turns blue
        /// while SearchPoint lies in it, and the icon and placeholder text sit just inside the left
        /// end.
        /// </summary>
        private void Panel1_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.Clear(panel1.BackColor);
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            e.Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            SearchRec = new Rectangle(10, 4, 240, 28);
            var roundGraphicsPath = SearchRec.GetRoundPath(8);
            using var searchPen = new Pen(SearchRec.Contains(SearchPoint) ? Color.FromArgb(75, 151, 252) : Color.FromArgb(220, 220, 220));
            e.Graphics.DrawPath(searchPen, roundGraphicsPath);
            Rectangle iconBmpRec = new Rectangle(SearchRec.X + 8, SearchRec.Y + (SearchRec.Height - 16) / 2, 16, 16);
            e.Graphics.DrawIcon(Resources.search, iconBmpRec);
            Rectangle textRec = new Rectangle(iconBmpRec.X + iconBmpRec.Width, SearchRec.Y, SearchRec.Width, SearchRec.Height);
            TextRenderer.DrawText(e.Graphics, "搜索", def_font, textRec, Color.FromArgb(100, 100, 100), TextFormatFlags.VerticalCenter);
        }
        private Rectangle SearchRec = new Rectangle();
        private Point SearchPoint = new Point(-1, -1);
        /// <summary>
        /// True while the pointer was last seen outside the box, so a repaint happens only on
        /// entering or leaving. It starts false, so the first move outside the box also causes one
        /// repaint.
        /// </summary>
        private bool allowDraw = false;
        /// <summary>
        /// The search window is modal. Afterwards the hover point is reset so the box draws
        /// unhovered.
        /// </summary>
        private void Panel1_MouseDown(object sender, MouseEventArgs e)
        {
            if (SearchRec.Contains(e.Location))
            {
                SearchForm f = new SearchForm();
                f.ShowDialog();
                SearchPoint = new Point(-1, -1);
                panel1.Invalidate();
            }
        }

        private void Panel1_MouseMove(object sender, MouseEventArgs e)
        {
            SearchPoint = e.Location;
            if (SearchRec.Contains(e.Location) && allowDraw)
            {
                panel1.Invalidate();
                allowDraw = false;
            }
            else if (!SearchRec.Contains(e.Location) && !allowDraw)
            {
                panel1.Invalidate();
                allowDraw = true;
            }
        }

        #endregion

        /// <summary>
        /// Panel does not repaint fully on resize by default, and the send button must be redrawn
        /// at its new corner.
        /// </summary>
        private void panel4_SizeChanged(object sender, EventArgs e)
        {
            panel4.Invalidate();
        }

        /// <summary>
        /// The header buttons are placed from the page width, so a resize needs a full repaint.
        /// </summary>
        private void GroupUserPage_SizeChanged(object sender, EventArgs e)
        {
            GroupUserPage.Invalidate();
        }

        private void conversationUI1_MouseLeave(object sender, EventArgs e)
        {

        }

        private void conversationUI1_MouseEnter(object sender, EventArgs e)
        {

        }


        #region 轻量级接口
        /// <summary>
        /// The query is lazy and reads the unread counts when it is iterated, not when it is
        /// called.
        /// </summary>
        internal IEnumerable<IConversation> GetUnReadConversation() => conversationUI1.ConversationCollection.Where(x => x.UnReadNum > 0);
        /// <summary>
        /// A conversation already in the list is moved to the top and selected. Otherwise a new one
        /// is built from the cached user profile or group info, and a one-to-one name falls back to
        /// the user ID. System conversations get no name or face. The list is then scrolled to the
        /// top.
        /// </summary>
        public void OpenConversation(string conv_id, ConversationType conversationType)
        {
            var conList = conversationUI1.ConversationCollection.ToList();
            if (conList.Exists(x => x.Id == conv_id))
            {
                var con = conversationUI1.ConversationCollection.FirstOrDefault(x => x.Id == conv_id);
                conversationUI1.ConversationCollection.Remove(con);
                conversationUI1.ConversationCollection.Insert(0, con);
                conversationUI1.SelectConversation = con;
            }
            else
            {
                string NickName = null;
                System.Drawing.Image Face = null;
                switch (conversationType)
                {
                    case ConversationType.C2C:
                        var user = GlobalData.GetUserProfile(conv_id, false);
                        NickName = string.IsNullOrEmpty(user.NickName) ? user.UserID : user.NickName;
                        Face = user.Face;
                        break;
                    case ConversationType.Group:
                        var group = GlobalData.GetGroupInfo(conv_id);
                        Face = ColorHelper.GetImageForUrl(IMApp.Instance.GetAttachmentUri(group.FaceUrl));
                        NickName = group.Name;
                        break;
                    case ConversationType.System:
                        break;
                }
                var con = new Conversation() { Id = conv_id, NickName = NickName, Owner = conv_id, Face = Face, Type = conversationType };
                conversationUI1.ConversationCollection.Insert(0, con);
                conversationUI1.SelectConversation = con;
            }
            //让可见区域到最上面
            conversationUI1.VerticalScroll.Value = 0;
        }
        #endregion
        #region 公有方法
        /// <summary>
        /// Toolbar order: emoticons, then screenshot (only if the capture tool exists) and picture
        /// while AllowSendFile is on, then file under the same flag, then history. Each Name must
        /// match a case in ChatToolStrip1_ItemClick.
        /// </summary>
        private void Init()
        {
            var item = new ChatToolStrip.Item()
            {
                Name = "send_face",
                Caption = "表情",
                Default = Resources.send_face
            };
            chatToolStrip1.items.Add(item);
            if (IMApp.Config.AllowSendFile)
            {
                //截图
                var root_path = Application.StartupPath;
                var path = Path.Combine(root_path, "capture.exe");
                if (File.Exists(path))
                {
                    item = new ChatToolStrip.Item()
                    {
                        Name = "jietu",
                        Caption = "截图",
                        Default = Resources.jietu
                    };
                    chatToolStrip1.items.Add(item);
                }
                //发送图片
                item = new ChatToolStrip.Item()
                {
                    Name = "send_pic",
                    Caption = "发送图片",
                    Default = Resources.send_pic
                };
                chatToolStrip1.items.Add(item);
            }
            if (IMApp.Config.AllowSendFile)
            {
                //发送文件
                item = new ChatToolStrip.Item
                {
                    Name = "send_file",
                    Caption = "发送文件",
                    Default = Resources.send_file
                };
                chatToolStrip1.items.Add(item);
            }

            //聊天记录
            item = new ChatToolStrip.Item
            {
                Name = "history",
                Caption = "历史记录",
                Default = Resources.history_icon
            };
            chatToolStrip1.items.Add(item);
        }

        /// <summary>
        /// Replaces the whole list with fresh Conversation objects and keeps each original in Tag.
        /// A name and face already known for the same Id are reused. Unknown ones are fetched
        /// asynchronously. Every call adds all entries to GlobalData.Conversations again, and the
        /// badge is recalculated after the swap.
        /// </summary>
        private void Instance_OnReceiveConversation(IConversation[] conversations)
        {
            var con = new List<Conversation>();
            foreach (var item in conversations)
            {
                var newconver = new Conversation()
                {
                    Id = item.Id,
                    LastMsg = item.LastMsg,
                    Type = item.Type,
                    NickName = item.NickName,
                    UnReadNum = item.UnReadNum,
                    Tag = item
                };
                var c = conversationUI1.ConversationCollection.FirstOrDefault(x => x.Id == item.Id);
                if (c == null)
                    getConversationInfo(newconver);
                else
                {
                    newconver.NickName = c.NickName;
                    newconver.Face = c.Face;
                }
                con.Add(newconver);
                GlobalData.Conversations.Add(newconver);
            }
            conversationUI1.ConversationCollection.Clear();
            conversationUI1.ConversationCollection.AddRange(con);
            conversationUI1.Invalidate();
            AngleCount();
        }
        #endregion
        #region 私有方法
        /// <summary>
        /// 加载群实员
        /// </summary>
        private void LoadGroupUsers()
        {
            // Only groups load members. A missing group-info cache entry is requested in the
            // background, and nothing waits for it before the member request. The projection is
            // lazy and runs when AddRange reads it. The owner gets the add-member placeholder at
            // index 0. Refresh repaints panel2 at once, even after a failed request.
            if (conversationUI1.SelectConversation == null ||
                    conversationUI1.SelectConversation.Type != ConversationType.Group)
                return;
            var ID = conversationUI1.SelectConversation.Id;
            if (!GlobalData.GroupInfoCache.ContainsKey(ID))
            {
                IMApp.Instance.GroupGetGroupInfo(ID, result =>
                {
                    if (result.Code == 0)
                        GlobalData.GroupInfoCache[ID] = result.ReturenValue;
                });
            }
            IMApp.Instance.GroupGetMemberInfoList(ID, res =>
            {
                var list = res.ReturenValue?.Select(x =>
                {
                    return new GroupMemberInfo()
                    {
                        UserID = x.UserID,
                        JoinTime = x.JoinTime,
                        MemberRole = x.MemberRole,
                        UserInfo = GlobalData.GetUserProfile(x.UserID, false)
                    };
                });
                if (res.Code == 0)
                {
                    layoutView1.Items.Clear();
                    layoutView1.Items.AddRange(list);
                    if (conversationUI1.SelectConversation.Type == ConversationType.Group)
                    {
                        var gpinfo = GlobalData.GetGroupInfo(ID);
                        if (gpinfo.OwnerAccount == IMApp.Instance.UserID)
                            layoutView1.Items.Insert(0, "添加成员");
                    }
                }
                panel2.Refresh();
            });
        }
        /// <summary>
        /// Fills Face and NickName when the server answers, falling back to the user or group ID
        /// for the name; System conversations are left as they are. Neither callback repaints the
        /// list, so the values appear on its next paint.
        /// </summary>
        private void getConversationInfo(Conversation conversation)
        {
            if (conversation.Type == ConversationType.C2C)
            {
                IMApp.Instance.GetUserProfile(conversation.Id, args =>
                {
                    if (args.ReturenValue != null)
                    {
                        conversation.Face = ColorHelper.GetImageForUrl(IMApp.Instance.GetAttachmentUri(args.ReturenValue.FaceUrl));
                        conversation.NickName = string.IsNullOrEmpty(args.ReturenValue.NickName) ? args.ReturenValue.UserID : args.ReturenValue.NickName;
                    }
                });
            }
            else if (conversation.Type == ConversationType.Group)
            {
                IMApp.Instance.GroupGetGroupInfo(conversation.Id, args =>
                {
                    if (args.Code == 0 && args.ReturenValue != null)
                    {
                        conversation.NickName = string.IsNullOrEmpty(args.ReturenValue.Name) ? args.ReturenValue.Id : args.ReturenValue.Name;
                        conversation.Face = ColorHelper.GetImageForUrl(IMApp.Instance.GetAttachmentUri(args.ReturenValue.FaceUrl));
                    }
                });
            }
        }
        /// <summary>
        /// 删除群成员
        /// </summary>
        private void RemoveMember()
        {
            // Members with the GroupManager role are left out of the choices. Names and faces come
            // from the cached profiles. Confirmed removals reload the member list on success.
            if (conversationUI1.SelectConversation == null ||
                    conversationUI1.SelectConversation.Type != ConversationType.Group)
                return;
            var ID = conversationUI1.SelectConversation.Id;
            IMApp.Instance.GroupGetMemberInfoList(ID, result =>
            {
                if (result.Code == 0)
                {
                    var members = result.ReturenValue.ToList();
                    members.RemoveAll(x => x.MemberRole == GroupMemberRole.GroupManager);
                    var list = members.Select(x =>
                    {
                        var user = GlobalData.GetUserProfile(x.UserID, false);
                        return new ContactItem()
                        {
                            Id = x.UserID,
                            Name = user.NickName,
                            Type = ContactsType.Friend,
                            Face = ColorHelper.GetImageForUrl(IMApp.Instance.GetAttachmentUri(user?.FaceUrl))
                        };
                    });
                    var contactSelector = SystemCommand.GetService<IUserSelect>();
                    contactSelector.Init(false, list.ToArray());
                    if (contactSelector.Open(out IContacts[] selectedContacts) == DialogResult.OK)
                    {
                        if (selectedContacts.Count() > 0)
                        {
                            IMApp.Instance.GroupDeleteMember(ID, selectedContacts.Select(x => x.Id).ToArray(), args =>
                            {
                                if (args.Code == 0)
                                    LoadGroupUsers();
                            });
                        }
                    }
                }
            });
        }
        /// <summary>
        /// 未读消息数
        /// </summary>
        private void AngleCount()
        {
            // The badge shows the total unread count across the list; counts of 3, 0 and 2 show 5
            // under the "Conversation" key.
            var count = conversationUI1.ConversationCollection.Sum(x => x.UnReadNum);
            IMApp.MainForm.UpdateNavigationMsgCount("Conversation", Convert.ToInt32(count));
        }
        private void SendPic(string fileName)
        {
            // Zero-length images are refused with a warning. The rest are sent to the selected
            // conversation with no callback.
            var con = conversationUI1.SelectConversation;
            FileInfo fileInfo = new FileInfo(fileName);
            if (fileInfo.Length == 0)
            {
                MessageBox.Show("不支持0kb大小的图片", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else
                IMApp.Instance.SendPic(con.Id, con.Type, fileName, null);
        }
        private void SendFile(string fileName)
        {
            // Applies the same zero-length rule as SendPic, for files.
            var con = conversationUI1.SelectConversation;
            FileInfo fileInfo = new FileInfo(fileName);
            if (fileInfo.Length == 0)
            {
                MessageBox.Show("不支持0kb大小的文件", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else
                IMApp.Instance.SendFile(con.Id, con.Type, fileName, null);
        }
        private void SendText()
        {
            // The trim only decides whether to send: whitespace-only input is dropped, and other
            // text is sent exactly as typed. The box is cleared before the send call.
            if (conversationUI1.SelectConversation == null) return;
            var text = this.chatTextBox1.Text;
            if (string.IsNullOrEmpty(text.Trim())) return;
            chatTextBox1.Text = null;
            var con = conversationUI1.SelectConversation;
            IMApp.Instance.SendMsg(con.Id, con.Type, text, null);
        }

        /// <summary>
        /// The interface's Name maps to the control's own Name.
        /// </summary>
        string INavigationPanel.Name { get => Name; set => Name = value; }

        #endregion

        /// <summary>
        /// Centres the icon and caption together in the item. The icon is two pixels shorter than
        /// the text height. For text measured at 60 by 20 in a 160 by 60 item at (5,5), the icon is
        /// 18 pixels at (46,26), because 5+(160-60-18)/2 = 46, and the caption starts at x=64.
        /// </summary>
        private void DrawAddMemberItem(bool isFocus, DrawItemEventArgs e)
        {
            Color color = Color.Empty;
            Image image = null;
            if (isFocus)
            {
                color = Color.FromArgb(63, 133, 237);
                image = Resources.添加_焦点;
            }
            else
            {
                color = Color.Gray;
                image = Resources.添加;
            }
            Size size = TextRenderer.MeasureText("添加成员", def_font);
            int iconSize = size.Height - 2;
            Rectangle rectangle = new Rectangle(e.Bounds.X + (e.Bounds.Width - size.Width - iconSize) / 2, e.Bounds.Y + (e.Bounds.Height - iconSize) / 2, iconSize, iconSize);
            e.Graphics.DrawImage(image, rectangle);
            Rectangle textRect = new Rectangle(rectangle.X + iconSize, e.Bounds.Y, e.Bounds.Width - 30, e.Bounds.Height);
            TextRenderer.DrawText(e.Graphics, "添加成员", def_font, textRect, color, TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter);
        }
    }
}
