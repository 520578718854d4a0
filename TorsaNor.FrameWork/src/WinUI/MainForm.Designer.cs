using Marmat.Forms;
using TorsaNor.Foundation;
using TorsaNor.Foundation.UI;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TorsaNor.FrameWork.WinUI
{
    partial class MainForm
    {
        private System.ComponentModel.IContainer components = null;
        private ChatUI chatUI1;
        private ConversationUI conversationUI1;
        private SplitContainer splitContainer1;
        private SplitContainer splitContainer3;
        private Label label1;
        private TextBox textBox1;
        private Panel panel1;
        private ChatButton chatButton1;
        private PageControl pageControl1;
        private ContactControl contactControl1; 
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem toolStripMenuItem2;
        private Label label2;
        private LinkLabel linkLabel1;
        private Panel panel2; 
        private Label label3;
        private Label label4;
        private ListBox listBox1;
        private Panel panel3;
        private Label label5;
        private Label label6;
        private Label label7;
        private ContextMenuStrip contextMenuStrip2;
        private ToolStripMenuItem AddUser;
        private ToolStripMenuItem Modify;
        private ToolStripMenuItem UpdateName;
        private ToolStripMenuItem UpdateAvatar;
        private Label label8;
        private ToolStripMenuItem ToolStripMenuItem;
        private Panel panel4;
        private SearchTextBox searchTextBox1;
        private Label label9;
        private ToolTip toolTip1;
        private Panel panel5;
        private ListBox listBox2;
        private Panel panel6;
        private Panel CustomForm;
        private ChatToolStrip chatToolStrip1;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.contactControl1 = new TorsaNor.FrameWork.WinUI.ContactControl();
            this.conversationUI1 = new TorsaNor.FrameWork.WinUI.ConversationUI();
            this.listBox2 = new ListBox();
            this.panel4 = new System.Windows.Forms.Panel();
            this.searchTextBox1 = new SearchTextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.splitContainer3 = new System.Windows.Forms.SplitContainer();
            this.chatUI1 = new TorsaNor.FrameWork.WinUI.ChatUI();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label8 = new System.Windows.Forms.Label();
            this.chatButton1 = new TorsaNor.FrameWork.WinUI.ChatButton();
            this.chatToolStrip1 = new TorsaNor.FrameWork.WinUI.ChatToolStrip();
            this.panel6 = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.listBox1 = new ListBox();
            this.label6 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.CustomForm = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.pageControl1 = new TorsaNor.FrameWork.WinUI.PageControl();
            this.contextMenuStrip1 = new TorsaNor.FrameWork.WinUI.ContextMenuStrip();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.linkLabel1 = new System.Windows.Forms.LinkLabel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.panel5 = new System.Windows.Forms.Panel();
            this.contextMenuStrip2 = new TorsaNor.FrameWork.WinUI.ContextMenuStrip();
            this.AddUser = new System.Windows.Forms.ToolStripMenuItem();
            this.Modify = new System.Windows.Forms.ToolStripMenuItem();
            this.UpdateName = new System.Windows.Forms.ToolStripMenuItem();
            this.UpdateAvatar = new System.Windows.Forms.ToolStripMenuItem();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.panel4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer3)).BeginInit();
            this.splitContainer3.Panel1.SuspendLayout();
            this.splitContainer3.Panel2.SuspendLayout();
            this.splitContainer3.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel6.SuspendLayout();
            this.panel3.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel5.SuspendLayout();
            this.contextMenuStrip2.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.BackColor = System.Drawing.Color.White;
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
            this.splitContainer1.IsSplitterFixed = true;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.contactControl1);
            this.splitContainer1.Panel1.Controls.Add(this.conversationUI1);
            this.splitContainer1.Panel1.Controls.Add(this.listBox2);
            this.splitContainer1.Panel1.Controls.Add(this.panel4);
            this.splitContainer1.Panel1.Paint += new System.Windows.Forms.PaintEventHandler(this.chatToolStrip1_Paint);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.BackgroundImage = global::TorsaNor.FrameWork.Properties.Resources.chat_back;
            this.splitContainer1.Panel2.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.splitContainer1.Panel2.Controls.Add(this.label7);
            this.splitContainer1.Panel2.Controls.Add(this.splitContainer3);
            this.splitContainer1.Panel2.Controls.Add(this.panel6);
            this.splitContainer1.Panel2.Controls.Add(this.label1);
            this.splitContainer1.Size = new System.Drawing.Size(1061, 562);
            this.splitContainer1.SplitterDistance = 250;
            this.splitContainer1.SplitterWidth = 1;
            this.splitContainer1.TabIndex = 0;
            this.splitContainer1.TabStop = false;
            // 
            // contactControl1
            // 
            this.contactControl1.AutoScroll = true;
            this.contactControl1.AutoScrollMinSize = new System.Drawing.Size(0, 0);
            this.contactControl1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(250)))), ((int)(((byte)(250)))), ((int)(((byte)(250)))));
            this.contactControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.contactControl1.Filter = "";
            this.contactControl1.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.contactControl1.Location = new System.Drawing.Point(0, 37);
            this.contactControl1.Name = "contactControl1";
            this.contactControl1.Size = new System.Drawing.Size(250, 525);
            this.contactControl1.TabIndex = 1;
            this.contactControl1.Visible = false;
            this.contactControl1.ItemClick += new System.EventHandler<TorsaNor.FrameWork.WinUI.ContactItemEventArgs>(this.contactControl1_ItemClick);
            // 
            // conversationUI1
            // 
            this.conversationUI1.AutoScrollMinSize = new System.Drawing.Size(0, 0);
            this.conversationUI1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(250)))), ((int)(((byte)(250)))), ((int)(((byte)(250)))));
            this.conversationUI1.DisplayMember = null;
            this.conversationUI1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.conversationUI1.ItemHeight = 60;
            this.conversationUI1.Location = new System.Drawing.Point(0, 37);
            this.conversationUI1.Name = "conversationUI1";
            this.conversationUI1.Size = new System.Drawing.Size(250, 525);
            this.conversationUI1.TabIndex = 0;
            this.conversationUI1.LoadUserName += new System.EventHandler<TorsaNor.FrameWork.WinUI.LoadUserNameEventArgs>(this.conversationUI1_LoadUserName);
            this.conversationUI1.SelectConversationChange += new System.EventHandler(this.conversationUI1_SelectConversationChange);
            // 
            // listBox2
            // 
            this.listBox2.AutoScrollMinSize = new System.Drawing.Size(0, 0);
            this.listBox2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(250)))), ((int)(((byte)(250)))), ((int)(((byte)(250)))));
            this.listBox2.DisplayMember = null;
            this.listBox2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listBox2.ItemHeight = 34;
            this.listBox2.Location = new System.Drawing.Point(0, 37);
            this.listBox2.Name = "listBox2";
            this.listBox2.Size = new System.Drawing.Size(250, 525);
            this.listBox2.TabIndex = 3;
            this.listBox2.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.listBox2_DrawItem);
            this.listBox2.SelectedIndexChanged += new System.EventHandler(this.listBox2_SelectedIndexChanged);
            // 
            // panel4
            // 
            this.panel4.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(250)))), ((int)(((byte)(250)))), ((int)(((byte)(250)))));
            this.panel4.Controls.Add(this.searchTextBox1);
            this.panel4.Controls.Add(this.label9);
            this.panel4.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel4.Location = new System.Drawing.Point(0, 0);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(250, 37);
            this.panel4.TabIndex = 2;
            this.panel4.Visible = false;
            // 
            // searchTextBox1
            // 
            this.searchTextBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.searchTextBox1.Location = new System.Drawing.Point(0, 0);
            this.searchTextBox1.Name = "searchTextBox1";
            this.searchTextBox1.Size = new System.Drawing.Size(226, 37);
            this.searchTextBox1.TabIndex = 0;
            // 
            // label9
            // 
            this.label9.Cursor = System.Windows.Forms.Cursors.Hand;
            this.label9.Dock = System.Windows.Forms.DockStyle.Right;
            this.label9.Image = global::TorsaNor.FrameWork.Properties.Resources.refresh_icon;
            this.label9.Location = new System.Drawing.Point(226, 0);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(24, 37);
            this.label9.TabIndex = 1;
            this.toolTip1.SetToolTip(this.label9, "重新加载");
            this.label9.Click += new System.EventHandler(this.label9_Click);
            // 
            // label7
            // 
            this.label7.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label7.BackColor = System.Drawing.Color.Transparent;
            this.label7.Image = global::TorsaNor.FrameWork.Properties.Resources.user_setting;
            this.label7.Location = new System.Drawing.Point(1077, 10);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(16, 16);
            this.label7.TabIndex = 3;
            this.label7.Text = " ";
            this.label7.Visible = false;
            this.label7.Click += new System.EventHandler(this.label7_Click);
            // 
            // splitContainer3
            // 
            this.splitContainer3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer3.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer3.Location = new System.Drawing.Point(0, 37);
            this.splitContainer3.Name = "splitContainer3";
            this.splitContainer3.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer3.Panel1
            // 
            this.splitContainer3.Panel1.Controls.Add(this.chatUI1);
            // 
            // splitContainer3.Panel2
            // 
            this.splitContainer3.Panel2.Controls.Add(this.textBox1);
            this.splitContainer3.Panel2.Controls.Add(this.panel1);
            this.splitContainer3.Panel2.Controls.Add(this.chatToolStrip1);
            this.splitContainer3.Panel2MinSize = 150;
            this.splitContainer3.Size = new System.Drawing.Size(560, 525);
            this.splitContainer3.SplitterDistance = 374;
            this.splitContainer3.SplitterWidth = 1;
            this.splitContainer3.TabIndex = 0;
            this.splitContainer3.TabStop = false;
            this.splitContainer3.Visible = false;
            // 
            // chatUI1
            // 
            this.chatUI1.AllowDrop = true;
            this.chatUI1.AutoScroll = true;
            this.chatUI1.AutoScrollMinSize = new System.Drawing.Size(0, 0);
            this.chatUI1.BackColor = System.Drawing.Color.White;
            this.chatUI1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chatUI1.Font = new System.Drawing.Font("微软雅黑", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.chatUI1.Location = new System.Drawing.Point(0, 0);
            this.chatUI1.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.chatUI1.Name = "chatUI1";
            this.chatUI1.Size = new System.Drawing.Size(560, 374);
            this.chatUI1.TabIndex = 1;
            this.chatUI1.LoadMoreNews += new System.EventHandler(this.chatUI1_LoadMoreNews);
            this.chatUI1.LoadUserInfoing += new System.EventHandler<TorsaNor.FrameWork.WinUI.LoadUserInfoEventArgs>(this.chatUI1_LoadUserImg);
            this.chatUI1.RetrySendMsging += new System.EventHandler<TorsaNor.FrameWork.WinUI.ChatUIItemEventArgs>(this.chatUI1_RetrySendMsging);
            this.chatUI1.DragDrop += new System.Windows.Forms.DragEventHandler(this.chatUI1_DragDrop);
            this.chatUI1.DragEnter += new System.Windows.Forms.DragEventHandler(this.chatUI1_DragEnter);
            // 
            // textBox1
            // 
            this.textBox1.AllowDrop = true;
            this.textBox1.BackColor = System.Drawing.Color.White;
            this.textBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textBox1.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.textBox1.Location = new System.Drawing.Point(0, 30);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(560, 87);
            this.textBox1.TabIndex = 2;
            this.textBox1.DragDrop += new System.Windows.Forms.DragEventHandler(this.chatUI1_DragDrop);
            this.textBox1.DragEnter += new System.Windows.Forms.DragEventHandler(this.chatUI1_DragEnter);
            this.textBox1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBox1_KeyPress);
            this.textBox1.KeyUp += new System.Windows.Forms.KeyEventHandler(this.textBox1_KeyUp);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Controls.Add(this.label8);
            this.panel1.Controls.Add(this.chatButton1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 117);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(560, 33);
            this.panel1.TabIndex = 1;
            // 
            // label8
            // 
            this.label8.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label8.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label8.ForeColor = System.Drawing.Color.DarkGray;
            this.label8.Location = new System.Drawing.Point(245, 5);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(182, 28);
            this.label8.TabIndex = 1;
            this.label8.Text = "Enter 发送，Ctrl+Enter 换行";
            this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // chatButton1
            // 
            this.chatButton1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.chatButton1.BackColor = System.Drawing.Color.WhiteSmoke;
            this.chatButton1.FocusForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.chatButton1.Font = new System.Drawing.Font("微软雅黑", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.chatButton1.ForeColor = System.Drawing.Color.Gray;
            this.chatButton1.Location = new System.Drawing.Point(433, 5);
            this.chatButton1.Name = "chatButton1";
            this.chatButton1.Size = new System.Drawing.Size(75, 28);
            this.chatButton1.TabIndex = 0;
            this.chatButton1.Text = "发送(&S)";
            this.chatButton1.UseVisualStyleBackColor = false;
            this.chatButton1.Click += new System.EventHandler(this.chatButton1_Click);
            // 
            // chatToolStrip1
            // 
            this.chatToolStrip1.BackColor = System.Drawing.Color.White;
            this.chatToolStrip1.Dock = System.Windows.Forms.DockStyle.Top;
            this.chatToolStrip1.Location = new System.Drawing.Point(0, 0);
            this.chatToolStrip1.Name = "chatToolStrip1";
            this.chatToolStrip1.Size = new System.Drawing.Size(560, 30);
            this.chatToolStrip1.TabIndex = 0;
            this.chatToolStrip1.ItemClick += new System.EventHandler<TorsaNor.FrameWork.WinUI.ChatToolStripItemEventArgs>(this.chatToolStrip1_ItemClick);
            this.chatToolStrip1.Paint += new System.Windows.Forms.PaintEventHandler(this.chatToolStrip1_Paint);
            // 
            // panel6
            // 
            this.panel6.BackColor = System.Drawing.Color.Transparent;
            this.panel6.Controls.Add(this.panel3);
            this.panel6.Controls.Add(this.CustomForm);
            this.panel6.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel6.Location = new System.Drawing.Point(560, 37);
            this.panel6.Name = "panel6";
            this.panel6.Size = new System.Drawing.Size(250, 525);
            this.panel6.TabIndex = 4;
            // 
            // panel3
            // 
            this.panel3.BackColor = System.Drawing.Color.Transparent;
            this.panel3.Controls.Add(this.listBox1);
            this.panel3.Controls.Add(this.label6);
            this.panel3.Controls.Add(this.label2);
            this.panel3.Controls.Add(this.label5);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel3.Location = new System.Drawing.Point(0, 0);
            this.panel3.Name = "panel3";
            this.panel3.Padding = new System.Windows.Forms.Padding(1, 0, 0, 0);
            this.panel3.Size = new System.Drawing.Size(250, 525);
            this.panel3.TabIndex = 1;
            this.panel3.Visible = false;
            this.panel3.Paint += new System.Windows.Forms.PaintEventHandler(this.panel3_Paint);
            // 
            // listBox1
            // 
            this.listBox1.AutoScrollMinSize = new System.Drawing.Size(0, 0);
            this.listBox1.BackColor = System.Drawing.Color.White;
            this.listBox1.DisplayMember = null;
            this.listBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listBox1.ItemHeight = 30;
            this.listBox1.Location = new System.Drawing.Point(1, 206);
            this.listBox1.Name = "listBox1";
            this.listBox1.Size = new System.Drawing.Size(249, 319);
            this.listBox1.TabIndex = 1;
            this.listBox1.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.listBox1_DrawItem);
            this.listBox1.DoubleClick += new System.EventHandler(this.listBox1_DoubleClick);
            // 
            // label6
            // 
            this.label6.Dock = System.Windows.Forms.DockStyle.Top;
            this.label6.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label6.Location = new System.Drawing.Point(1, 183);
            this.label6.Name = "label6";
            this.label6.Padding = new System.Windows.Forms.Padding(3, 3, 0, 3);
            this.label6.Size = new System.Drawing.Size(249, 23);
            this.label6.TabIndex = 3;
            this.label6.Text = "成员";
            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.Color.White;
            this.label2.Dock = System.Windows.Forms.DockStyle.Top;
            this.label2.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label2.Location = new System.Drawing.Point(1, 23);
            this.label2.Name = "label2";
            this.label2.Padding = new System.Windows.Forms.Padding(6);
            this.label2.Size = new System.Drawing.Size(249, 160);
            this.label2.TabIndex = 0;
            this.label2.Paint += new System.Windows.Forms.PaintEventHandler(this.label2_Paint);
            // 
            // label5
            // 
            this.label5.Dock = System.Windows.Forms.DockStyle.Top;
            this.label5.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label5.Location = new System.Drawing.Point(1, 0);
            this.label5.Name = "label5";
            this.label5.Padding = new System.Windows.Forms.Padding(3, 3, 0, 3);
            this.label5.Size = new System.Drawing.Size(249, 23);
            this.label5.TabIndex = 2;
            this.label5.Text = "群通知";
            // 
            // CustomForm
            // 
            this.CustomForm.Dock = System.Windows.Forms.DockStyle.Fill;
            this.CustomForm.Location = new System.Drawing.Point(0, 0);
            this.CustomForm.Name = "CustomForm";
            this.CustomForm.Padding = new System.Windows.Forms.Padding(1, 0, 0, 0);
            this.CustomForm.Size = new System.Drawing.Size(250, 525);
            this.CustomForm.TabIndex = 3;
            this.CustomForm.Visible = false;
            this.CustomForm.Paint += new System.Windows.Forms.PaintEventHandler(this.CustomForm_Paint);
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.White;
            this.label1.Dock = System.Windows.Forms.DockStyle.Top;
            this.label1.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label1.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Padding = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Size = new System.Drawing.Size(810, 37);
            this.label1.TabIndex = 0;
            this.label1.Text = "Group Name";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.label1.Visible = false;
            this.label1.Paint += new System.Windows.Forms.PaintEventHandler(this.label1_Paint);
            // 
            // pageControl1
            // 
            this.pageControl1.BackColor = System.Drawing.Color.Transparent;
            this.pageControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pageControl1.Location = new System.Drawing.Point(0, 54);
            this.pageControl1.Name = "pageControl1";
            this.pageControl1.Size = new System.Drawing.Size(42, 532);
            this.pageControl1.TabIndex = 1;
            this.pageControl1.ItemClick += new System.EventHandler<TorsaNor.FrameWork.WinUI.PageControlItemEventArgs>(this.pageControl1_ItemClick);
            this.pageControl1.SettingItemClick += new System.EventHandler(this.pageControl1_SettingItemClick);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.BackColor = System.Drawing.Color.White;
            this.contextMenuStrip1.Font = new System.Drawing.Font("Microsoft YaHei UI", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.contextMenuStrip1.ImageScalingSize = new System.Drawing.Size(0, 0);
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem2});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.ShowImageMargin = false;
            this.contextMenuStrip1.ShowItemToolTips = false;
            this.contextMenuStrip1.Size = new System.Drawing.Size(110, 46);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.AutoSize = false;
            this.toolStripMenuItem2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(220, 42);
            this.toolStripMenuItem2.Text = "创建群组";
            this.toolStripMenuItem2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.toolStripMenuItem2.Click += new System.EventHandler(this.toolStripMenuItem2_Click);
            // 
            // ToolStripMenuItem
            // 
            this.ToolStripMenuItem.AutoSize = false;
            this.ToolStripMenuItem.Name = "ToolStripMenuItem";
            this.ToolStripMenuItem.Size = new System.Drawing.Size(220, 42);
            this.ToolStripMenuItem.Text = "关于";
            this.ToolStripMenuItem.Click += new System.EventHandler(this.ToolStripMenuItem_Click);
            // 
            // linkLabel1
            // 
            this.linkLabel1.BackColor = System.Drawing.Color.Gray;
            this.linkLabel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.linkLabel1.ForeColor = System.Drawing.Color.White;
            this.linkLabel1.LinkArea = new System.Windows.Forms.LinkArea(11, 14);
            this.linkLabel1.Location = new System.Drawing.Point(50, 0);
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.Size = new System.Drawing.Size(1061, 24);
            this.linkLabel1.TabIndex = 2;
            this.linkLabel1.TabStop = true;
            this.linkLabel1.Text = "当前账号已退出,请尝试重新登录";
            this.linkLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.linkLabel1.UseCompatibleTextRendering = true;
            this.linkLabel1.Visible = false;
            this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.Color.Transparent;
            this.panel2.Controls.Add(this.pageControl1);
            this.panel2.Controls.Add(this.label4);
            this.panel2.Controls.Add(this.label3);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Padding = new System.Windows.Forms.Padding(0, 0, 8, 0);
            this.panel2.Size = new System.Drawing.Size(50, 586);
            this.panel2.TabIndex = 3;
            // 
            // label4
            // 
            this.label4.Dock = System.Windows.Forms.DockStyle.Top;
            this.label4.Location = new System.Drawing.Point(0, 42);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(42, 12);
            this.label4.TabIndex = 3;
            // 
            // label3
            // 
            this.label3.Cursor = System.Windows.Forms.Cursors.Hand;
            this.label3.Dock = System.Windows.Forms.DockStyle.Top;
            this.label3.Location = new System.Drawing.Point(0, 0);
            this.label3.Name = "label3";
            this.label3.Padding = new System.Windows.Forms.Padding(0, 0, 1, 1);
            this.label3.Size = new System.Drawing.Size(42, 42);
            this.label3.TabIndex = 2;
            this.label3.Click += new System.EventHandler(this.label3_Click);
            this.label3.Paint += new System.Windows.Forms.PaintEventHandler(this.label3_Paint);
            // 
            // panel5
            // 
            this.panel5.Controls.Add(this.splitContainer1);
            this.panel5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel5.Location = new System.Drawing.Point(50, 24);
            this.panel5.Name = "panel5";
            this.panel5.Size = new System.Drawing.Size(1061, 562);
            this.panel5.TabIndex = 4;
            // 
            // contextMenuStrip2
            // 
            this.contextMenuStrip2.BackColor = System.Drawing.Color.White;
            this.contextMenuStrip2.Font = new System.Drawing.Font("Microsoft YaHei UI", 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.contextMenuStrip2.ImageScalingSize = new System.Drawing.Size(0, 0);
            this.contextMenuStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.AddUser,
            this.Modify,
            this.UpdateName,
            this.UpdateAvatar});
            this.contextMenuStrip2.Name = "contextMenuStrip2";
            this.contextMenuStrip2.ShowImageMargin = false;
            this.contextMenuStrip2.ShowItemToolTips = false;
            this.contextMenuStrip2.Size = new System.Drawing.Size(124, 172);
            this.contextMenuStrip2.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.contextMenuStrip2_ItemClicked);
            // 
            // AddUser
            // 
            this.AddUser.AutoSize = false;
            this.AddUser.Name = "AddUser";
            this.AddUser.Size = new System.Drawing.Size(220, 42);
            this.AddUser.Text = "添加成员";
            // 
            // Modify
            // 
            this.Modify.AutoSize = false;
            this.Modify.Name = "Modify";
            this.Modify.Size = new System.Drawing.Size(220, 42);
            this.Modify.Text = "修改公告";
            // 
            // UpdateName
            // 
            this.UpdateName.AutoSize = false;
            this.UpdateName.Name = "UpdateName";
            this.UpdateName.Size = new System.Drawing.Size(220, 42);
            this.UpdateName.Text = "修改群名称";
            // 
            // UpdateAvatar
            // 
            this.UpdateAvatar.AutoSize = false;
            this.UpdateAvatar.Name = "UpdateAvatar";
            this.UpdateAvatar.Size = new System.Drawing.Size(220, 42);
            this.UpdateAvatar.Text = "修改群头像";
            // 
            // MainForm
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.DarkGray;
            this.ClientSize = new System.Drawing.Size(1111, 586);
            this.Controls.Add(this.panel5);
            this.Controls.Add(this.linkLabel1);
            this.Controls.Add(this.panel2);
            this.DrawClientArea = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.KeyPreview = true;
            this.MinimumSize = new System.Drawing.Size(860, 400);
            this.Name = "MainForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.DrawSkinForm += new System.EventHandler<System.Windows.Forms.PaintEventArgs>(this.ChatUIForm_DrawSkinForm);
            this.Activated += new System.EventHandler(this.ChatUIForm_Activated);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ChatUIForm_FormClosing);
            this.Load += new System.EventHandler(this.ChatUIForm_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ChatUIForm_KeyDown);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.panel4.ResumeLayout(false);
            this.splitContainer3.Panel1.ResumeLayout(false);
            this.splitContainer3.Panel2.ResumeLayout(false);
            this.splitContainer3.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer3)).EndInit();
            this.splitContainer3.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel6.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.contextMenuStrip1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel5.ResumeLayout(false);
            this.contextMenuStrip2.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion


        #region IMainForm 成员

        void IMainForm.Hide()
        {
            Hide();
        }

        #endregion
    }
}
