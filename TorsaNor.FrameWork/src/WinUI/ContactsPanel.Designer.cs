using System;
using Marmat.Forms.Skin;
using TorsaNor.Foundation;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;

namespace TorsaNor.FrameWork.WinUI
{
    partial class ContactsPanel
    {
        /// <summary> 
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        #region 组件设计器生成的代码

        /// <summary> 
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.panel1 = new System.Windows.Forms.Panel();
            this.contactSelectButton1 = new TorsaNor.FrameWork.WinUI.ContactSelectButton();
            this.panel3 = new System.Windows.Forms.Panel();
            this.treeView1 = new Marmat.Forms.Skin.TreeView();
            this.listBox1 = new Marmat.Forms.Skin.ListBox();
            this.BottomBar = new System.Windows.Forms.Label();
            this.panel2 = new System.Windows.Forms.Panel();
            this.layoutView1 = new Marmat.Forms.Skin.LayoutView();
            this.panel1.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Controls.Add(this.contactSelectButton1);
            this.panel1.Controls.Add(this.panel3);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Left;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(260, 561);
            this.panel1.TabIndex = 0;
            this.panel1.Paint += new System.Windows.Forms.PaintEventHandler(this.Panel1_Paint);
            this.panel1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Panel1_MouseDown);
            this.panel1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Panel1_MouseMove);
            // 
            // contactSelectButton1
            // 
            this.contactSelectButton1.BackColor = System.Drawing.Color.White;
            this.contactSelectButton1.Location = new System.Drawing.Point(16, 47);
            this.contactSelectButton1.Name = "contactSelectButton1";
            this.contactSelectButton1.Size = new System.Drawing.Size(224, 31);
            this.contactSelectButton1.TabIndex = 2;
            this.contactSelectButton1.ValueChanged += new System.EventHandler<bool>(this.ContactSelectButton1_ValueChanged);
            // 
            // panel3
            // 
            this.panel3.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel3.Controls.Add(this.treeView1);
            this.panel3.Controls.Add(this.listBox1);
            this.panel3.Controls.Add(this.BottomBar);
            this.panel3.Location = new System.Drawing.Point(0, 94);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(260, 467);
            this.panel3.TabIndex = 0;
            // 
            // treeView1
            // 
            this.treeView1.AutoScroll = true;
            this.treeView1.AutoScrollMinSize = new System.Drawing.Size(0, 1);
            this.treeView1.BorderColor = System.Drawing.Color.Transparent;
            this.treeView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView1.DrawMode = System.Windows.Forms.TreeViewDrawMode.OwnerDrawAll;
            this.treeView1.ItemHeight = 44;
            this.treeView1.Location = new System.Drawing.Point(0, 0);
            this.treeView1.MouseMoveNode = null;
            this.treeView1.Name = "treeView1";
            this.treeView1.Size = new System.Drawing.Size(260, 437);
            this.treeView1.TabIndex = 1;
            this.treeView1.DrawNode += new Marmat.Forms.Skin.DrawTreeNodeEventHandler(this.TreeView1_DrawNode);
            this.treeView1.MeasureNode += new Marmat.Forms.Skin.MeasureNodeEventHandler(this.TreeView1_MeasureNode);
            this.treeView1.AfterSelect += new Marmat.Forms.Skin.TreeViewEventHandler(this.TreeView1_AfterSelect);
            this.treeView1.MouseLeave += new System.EventHandler(this.TreeView1_MouseLeave);
            this.treeView1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.treeView1_MouseMove);
            // 
            // listBox1
            // 
            this.listBox1.BackColor = System.Drawing.Color.White;
            this.listBox1.BorderColor = System.Drawing.Color.Transparent;
            this.listBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listBox1.ItemHeight = 44;
            this.listBox1.Location = new System.Drawing.Point(0, 0);
            this.listBox1.Name = "listBox1";
            this.listBox1.Size = new System.Drawing.Size(260, 437);
            this.listBox1.TabIndex = 0;
            this.listBox1.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.ListBox1_DrawItem);
            this.listBox1.SelectedIndexChanged += new System.EventHandler(this.listBox1_SelectedIndexChanged);
            this.listBox1.MouseLeave += new System.EventHandler(this.ListBox1_MouseLeave);
            this.listBox1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ListBox1_MouseMove);
            // 
            // BottomBar
            // 
            this.BottomBar.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(250)))), ((int)(((byte)(250)))), ((int)(((byte)(250)))));
            this.BottomBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.BottomBar.Location = new System.Drawing.Point(0, 437);
            this.BottomBar.Name = "BottomBar";
            this.BottomBar.Size = new System.Drawing.Size(260, 30);
            this.BottomBar.TabIndex = 2;
            this.BottomBar.Paint += new System.Windows.Forms.PaintEventHandler(this.BottomBar_Paint);
            this.BottomBar.MouseDown += new System.Windows.Forms.MouseEventHandler(this.BottomBar_MouseDown);
            this.BottomBar.MouseMove += new System.Windows.Forms.MouseEventHandler(this.BottomBar_MouseMove);
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.Color.White;
            this.panel2.Controls.Add(this.layoutView1);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(260, 0);
            this.panel2.Name = "panel2";
            this.panel2.Padding = new System.Windows.Forms.Padding(1, 0, 0, 0);
            this.panel2.Size = new System.Drawing.Size(721, 561);
            this.panel2.TabIndex = 1;
            this.panel2.SizeChanged += new System.EventHandler(this.Panel2_SizeChanged);
            this.panel2.Paint += new System.Windows.Forms.PaintEventHandler(this.Panel2_Paint);
            this.panel2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Panel2_MouseDown);
            this.panel2.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Panel2_MouseMove);
            // 
            // layoutView1
            // 
            this.layoutView1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.layoutView1.AutoScroll = true;
            this.layoutView1.AutoScrollMinSize = new System.Drawing.Size(0, 11);
            this.layoutView1.BorderColor = System.Drawing.Color.Transparent;
            this.layoutView1.ColumnSpacing = 5;
            this.layoutView1.ItemSize = new System.Drawing.Size(180, 60);
            this.layoutView1.Location = new System.Drawing.Point(1, 121);
            this.layoutView1.Name = "layoutView1";
            this.layoutView1.Padding = new System.Windows.Forms.Padding(5);
            this.layoutView1.RowSpacing = 5;
            this.layoutView1.Size = new System.Drawing.Size(720, 440);
            this.layoutView1.TabIndex = 0;
            this.layoutView1.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.LayoutView1_DrawItem);
            this.layoutView1.ItemClick += new System.EventHandler<Marmat.Forms.Skin.ItemEventArgs>(this.LayoutView1_ItemClick);
            this.layoutView1.ItemDoubleClick += new System.EventHandler<Marmat.Forms.Skin.ItemEventArgs>(this.LayoutView1_ItemDoubleClick);
            // 
            // ContactsPanel
            // 
            this.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Name = "ContactsPanel";
            this.Size = new System.Drawing.Size(981, 561);
            this.panel1.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel panel3;
        private Marmat.Forms.Skin.ListBox listBox1;
        private Marmat.Forms.Skin.TreeView treeView1;
        private ContactSelectButton contactSelectButton1;
        private System.Windows.Forms.Panel panel1;
        private LayoutView layoutView1;
        private System.Windows.Forms.Label BottomBar;
        private readonly Font def_font = new Font("微软雅黑", 9);
        private readonly Dictionary<string, Image> imageCache = new Dictionary<string, Image>();
        private Point mouse_group = new Point(-1, -1);
        private Point mouse_tree = new Point(-1, -1);



        #region TreeView TreeNode 初始化方法
        private struct DepartmentBuildState
        {
            public IDepartmentItem[] deps;
        };
        private static void AppendChildDepartments(IDepartmentItem item, Marmat.Forms.Skin.TreeNode node, ref ContactsPanel.DepartmentBuildState state)
        {
            var deps_child = state.deps.Where(x => x.ParentID == item.Id).ToArray();
            if (deps_child.Count() > 0)
            {
                foreach (var row in deps_child)
                {
                    var node_c = new Marmat.Forms.Skin.TreeNode
                    {
                        Text = row.Name,
                        Tag = row,
                    };
                    node.Nodes.Add(node_c);
                    AppendChildDepartments(row, node_c, ref state);
                }
            }
        }
        #endregion

        private void LoadData()
        {

        }

        private void LoadGroupsAndDepartment()
        {
            this.listBox1.Items.Clear();
            this.listBox1.Invalidate();
            IMApp.Instance.GroupGetJoinedGroupList(new CommCallback<TorsaNor.Foundation.IGroupBaseInfo[]>((TorsaNor.Foundation.CommCallbackEventArgs<TorsaNor.Foundation.IGroupBaseInfo[]> res) =>
            {
                if (res.Code == 0)
                {
                    listBox1.Items.AddRange(res.ReturenValue);
                    this.panel2.Invalidate();
                }
            }));

            IMApp.Instance.GetDepartmentCollection(new CommCallback<IDepartmentItem[]>((CommCallbackEventArgs<IDepartmentItem[]> result) =>
            {
                this.treeView1.Nodes.Clear();

                this.treeView1.Nodes.Add(new Marmat.Forms.Skin.TreeNode
                {
                    Name = "未分配用户",
                    Text = "未分配用户",
                    Tag = "unjoined_member_list"
                });

                if (result.Code == 0)
                {
                    this.BuildDepartmentTree(result.ReturenValue);
                }
            }));
            // The members shown follow the reloaded lists, as when the view is switched.
            this.ContactSelectButton1_ValueChanged(this, this.contactSelectButton1.SelectGroup);
        }

        private void BuildDepartmentTree(IDepartmentItem[] deps)
        {
            var state = new DepartmentBuildState() { deps = deps };
            var deps_root=state.deps.Where(x => string.IsNullOrEmpty(x.ParentID)).ToArray();
            foreach (var item in deps_root)
            {
                var node = new Marmat.Forms.Skin.TreeNode
                {
                    Text = item.Name,
                    Tag = item,
                };
                this.treeView1.Nodes.Add(node);
                //  先一级一级的添加上。
                AppendChildDepartments(item, node, ref state);
            }
        }

        private void LoadGroupUsers()
        {
            IGroupBaseInfo group = null;
            if (this.listBox1.SelectedItem != null)
                group = this.listBox1.SelectedItem as IGroupBaseInfo;
            else if (this.listBox1.Items.Count > 0)
                group = this.listBox1.Items[0] as IGroupBaseInfo;
            if (group != null)
            {
                IMApp.Instance.GroupGetMemberInfoList(group.Id, new CommCallback<TorsaNor.Foundation.IGroupMemberInfo[]>((TorsaNor.Foundation.CommCallbackEventArgs<TorsaNor.Foundation.IGroupMemberInfo[]> res) =>
                {
                    if (res.Code == 0)
                    {

                        var items = res.ReturenValue.Select(x => new GroupMemberInfo
                        {
                            UserID = x.UserID,
                            JoinTime = x.JoinTime,
                            MemberRole = x.MemberRole,
                            UserInfo = GlobalData.GetUserProfile(x.UserID)
                        });

                        this.layoutView1.Items.Clear();
                        this.layoutView1.Items.AddRange(items);
                        var managers = items.Where(x => x.MemberRole == GroupMemberRole.GroupManager || x.MemberRole == GroupMemberRole.Admin);
                        if (managers.Any(x => x.UserID == IMApp.Instance.UserID))
                            this.layoutView1.Items.Insert(0, "添加成员");
                    }
                    this.panel2.Refresh();
                }));
            }
        }

        private void LoadDepartmentUsers()
        {
            this.layoutView1.Items.Clear();

            Marmat.Forms.Skin.TreeNode dep = null;
            if (this.treeView1.SelectedNode != null)
                dep = this.treeView1.SelectedNode;
            else if (this.treeView1.Nodes.Count > 0)
                dep = this.treeView1.Nodes[0];
            if (dep == null)
                return;

            if (dep.Tag?.ToString() == "unjoined_member_list")
            {
                IMApp.Instance.UnjoinedMemberList(new CommCallback<IUserProfile[]>((CommCallbackEventArgs<IUserProfile[]> result) =>
                {
                    if (result.Code == 0)
                    {
                        var items = result.ReturenValue.Select(x => GlobalData.GetUserProfile(x.UserID));
                        this.layoutView1.Items.Clear();
                        this.layoutView1.Items.AddRange(items);
                    }
                }));
            }
            else
            {
                if (dep.Tag is IDepartmentItem dept)
                {
                    IMApp.Instance.GetDepartmentMember(dept.Id, new CommCallback<IUserProfile[]>((CommCallbackEventArgs<IUserProfile[]> result) =>
                    {
                        if (result.Code == 0)
                        {
                            var items = result.ReturenValue.Select(x => GlobalData.GetUserProfile(x.UserID));
                            this.layoutView1.Items.Clear();
                            this.layoutView1.Items.AddRange(items);
                        }
                    }));
                }
            }
        }

        private void AddGroupUser()
        {
            var group = this.listBox1.SelectedItem ?? this.listBox1.Items[0];
            var g = group as IGroupBaseInfo;
            IMApp.Instance.AddibleMemberList(g.Id, new CommCallback<IUserProfile[]>((CommCallbackEventArgs<IUserProfile[]> result) =>
            {
                if (result.Code != 0) return;
                var contacts = result.ReturenValue.Select(x => new ContactItem()
                {
                    Id = x.UserID,
                    Name = (x.NickName ?? x.UserID),
                    Type = ContactsType.Friend,
                    Face = ColorHelper.GetImageForUrl(IMApp.Instance.GetAttachmentUri(x.FaceUrl))
                });
                var dlg = SystemCommand.GetService<IUserSelect>();
                dlg.Init(false, contacts.ToArray());
                if (dlg.Open(out IContacts[] selected) == DialogResult.OK)
                {
                    if (selected.Count() > 0)
                    {
                        IMApp.Instance.GroupAddMember(g.Id, selected.Select(x => x.Id).ToArray(), new CommCallback<string[]>((CommCallbackEventArgs<string[]> args) =>
                        {
                            if (args.Code == 0)
                                this.LoadGroupUsers();
                        }));
                    }
                }
            }));
        }

        private void DeleteGroupUser()
        {
            var group = this.listBox1.SelectedItem ?? this.listBox1.Items[0];
            var g = group as IGroupBaseInfo;
            IMApp.Instance.GroupGetMemberInfoList(g.Id, new CommCallback<IGroupMemberInfo[]>((TorsaNor.Foundation.CommCallbackEventArgs<IGroupMemberInfo[]> res) =>
            {
                if (res.Code == 0)
                {
                    // Managers are left out of the list of members that can be removed.
                    var contacts = res.ReturenValue.Where(x => x.MemberRole != GroupMemberRole.GroupManager).Select(x =>
                    {
                        var user = GlobalData.GetUserProfile(x.UserID);
                        return new ContactItem()
                        {
                            Id = x.UserID,
                            Name = user.NickName ?? user.UserID,
                            Type = ContactsType.Friend,
                            Face = user.Face
                        };
                    });
                    var dlg = SystemCommand.GetService<IUserSelect>();
                    dlg.Init(false, contacts.ToArray());
                    if (dlg.Open(out IContacts[] contactSelected) == DialogResult.OK)
                    {
                        if (contactSelected.Count() > 0)
                        {
                            IMApp.Instance.GroupDeleteMember(g.Id, contactSelected.Select(x => x.Id).ToArray(), new CommCallback((TorsaNor.Foundation.CommCallbackEventArgs args) =>
                              {
                                  if (args.Code == 0)
                                      this.LoadGroupUsers();
                              }));
                        }
                    }
                }
                this.panel2.Refresh();
            }));
        }

        private void ContactSelectButton1_ValueChanged(object sender, bool e)
        {
            this.listBox1.Visible = e;
            this.treeView1.Visible = !e;
            this.contactSelectButton1.Invalidate();
            this.layoutView1.Items.Clear();
            if (e)
                this.LoadGroupUsers();
            else
                this.LoadDepartmentUsers();
            this.panel2.Invalidate();
        }

        #region listBox1 draw
        private void ListBox1_MouseMove(object sender, MouseEventArgs e)
        {
            this.mouse_group = e.Location;
            this.listBox1.Invalidate();
        }

        private void ListBox1_DrawItem(object sender, DrawItemEventArgs e)
        {
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            e.Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            if (e.Bounds.Contains(this.mouse_group))
            {
                using (var b = new SolidBrush(Color.FromArgb(248, 248, 248)))
                {
                    e.Graphics.FillRectangle(b, e.Bounds);
                }
            }
            if (this.listBox1.SelectedIndex == e.Index)
            {
                using (var b = new SolidBrush(Color.FromArgb(240, 240, 240)))
                {
                    e.Graphics.FillRectangle(b, e.Bounds);
                }
            }

            var item = this.listBox1.Items[e.Index] as IGroupBaseInfo;
            var head = 28;
            var y = (e.Bounds.Height - head) / 2;
            Rectangle rect_c = new Rectangle(y, y + e.Bounds.Y, head, head);
            ColorHelper.DrawNickName(e.Graphics, rect_c, item.Name?.FirstOrDefault().ToString(), Size.Empty, def_font);
            //  text
            var rect_t = e.Bounds;
            rect_t.X += head;
            rect_t.X += 20;
            TextRenderer.DrawText(e.Graphics, item.Name, def_font, rect_t, Color.Black, TextFormatFlags.VerticalCenter);
        }

        private void ListBox1_MouseLeave(object sender, EventArgs e)
        {
            mouse_group = new Point(-1, -1);
            listBox1.Refresh();
        }

        private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.LoadGroupUsers();
        }
        #endregion


        #region treeView1 draw
        private void TreeView1_DrawNode(object sender, Marmat.Forms.Skin.DrawTreeNodeEventArgs e)
        {
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            e.Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            if (e.Bounds.Contains(this.mouse_tree))
            {
                using (var b = new SolidBrush(Color.FromArgb(248, 248, 248)))
                {
                    e.Graphics.FillRectangle(b, e.Bounds);
                }
            }

            if (this.treeView1.SelectedNode == e.Node)
            {
                using (var b = new SolidBrush(Color.FromArgb(240, 240, 240)))
                {
                    e.Graphics.FillRectangle(b, e.Bounds);
                }
            }

            var indent = e.Node.Level * this.treeView1.Indent;
            var rect_t = e.Bounds;
            var rect_i = new Rectangle(indent + 10, (e.Bounds.Height - 16) / 2 + e.Bounds.Y, 16, 16);
            Image icon;
            if (e.Node.Name == "未分配用户")
                icon = TorsaNor.FrameWork.Properties.Resources.未分配用户;
            else if (e.Node.Nodes.Count > 0)
                icon = e.Node.IsExpanded ? TorsaNor.FrameWork.Properties.Resources.展开 : TorsaNor.FrameWork.Properties.Resources.收起;
            else
                icon = TorsaNor.FrameWork.Properties.Resources.无子集;
            e.Graphics.DrawImage(icon, rect_i);
            rect_t.X += indent + 16 + 10;
            TextRenderer.DrawText(e.Graphics, e.Node.Text, def_font, rect_t, Color.Black, TextFormatFlags.VerticalCenter);
        }

        private void TreeView1_AfterSelect(object sender, Marmat.Forms.Skin.TreeViewEventArgs e)
        {
            if (e.Node.IsExpanded)
                e.Node.Collapse();
            else
                e.Node.Expand();
            this.LoadDepartmentUsers();
            this.panel2.Invalidate();
        }

        private void TreeView1_MeasureNode(object sender, Marmat.Forms.Skin.MeasureTreeNodeEventArgs e)
        {
            e.Size = new Size(this.treeView1.Width, e.Size.Height);
        }

        private void treeView1_MouseMove(object sender, MouseEventArgs e)
        {
            this.mouse_tree = e.Location;
            this.treeView1.Invalidate();
        }

        private void TreeView1_MouseLeave(object sender, EventArgs e)
        {
            this.mouse_tree = new Point(-1, -1);
            this.treeView1.Invalidate();
        }
        #endregion

        #region duty ava
        private struct LayoutItemDrawState
        {
            public ContactsPanel panel;
            public DrawItemEventArgs e;
        }
        #endregion
        private void LayoutView1_DrawItem(object sender, DrawItemEventArgs e)
        {
            var c = new LayoutItemDrawState() { panel = this, e = e };
            c.e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            c.e.Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;

            var member = this.layoutView1.Items[c.e.Index] as GroupMemberInfo; // 来自组时有该成员
            if (c.e.State.HasFlag(DrawItemState.HotLight))
            {
                using (var p = new Pen(Color.FromArgb(220, 220, 220)))
                {
                    c.e.Graphics.DrawRectangle(p, c.e.Bounds);

                    if (this.contactSelectButton1.SelectGroup && c.e.Index == 0 && member == null)
                        DrawAddMemberItem(true, ref c);
                }
            }
            else
            {
                using (var b = new SolidBrush(Color.FromArgb(250, 250, 250)))
                {
                    c.e.Graphics.FillRectangle(b, c.e.Bounds);

                    using (Brush b_ = new LinearGradientBrush(c.e.Bounds, Color.FromArgb(235, 235, 235), Color.FromArgb(250, 250, 250), LinearGradientMode.ForwardDiagonal))
                    {
                        var p = new Pen(b_);
                        c.e.Graphics.DrawRectangle(p, c.e.Bounds);
                        p.Dispose();
                        if (this.contactSelectButton1.SelectGroup && c.e.Index == 0 && member == null)
                            DrawAddMemberItem(false, ref c);
                    }
                }
            }
            if (member != null || this.layoutView1.Items[c.e.Index] is UserProfile)
            {
                UserProfile user = (member == null) ? this.layoutView1.Items[c.e.Index] as UserProfile : member.UserInfo;
                if (this.listBox1.Items.Count > 0 && this.contactSelectButton1.SelectGroup)
                {
                    var group = (this.listBox1.SelectedItem ?? this.listBox1.Items[0]) as IGroupBaseInfo;
                    if (user?.UserID == group.OwnerAccount)
                    {
                        var x_s = c.e.Bounds.X + c.e.Bounds.Width - 20 - 5;
                        var rec_s = new Rectangle(x_s, c.e.Bounds.Y + 5, 20, 20);
                        c.e.Graphics.DrawImage(TorsaNor.FrameWork.Properties.Resources.群主, rec_s);
                    }
                }
                var head = 40;
                var rect_h = new Rectangle(c.e.Bounds.X + 10, c.e.Bounds.Y + (c.e.Bounds.Height - head) / 2, head, head);
                if (user.Face == null)
                    ColorHelper.DrawNickName(c.e.Graphics, rect_h, user.NickName, new Size(head, head), def_font);
                else
                {
                    using (var img = ColorHelper.CutEllipse(user.Face, new Rectangle(0, 0, user.Face.Width, user.Face.Height), user.Face.Size))
                        c.e.Graphics.DrawImage(img, rect_h, new Rectangle(0, 0, user.Face.Width, user.Face.Height), GraphicsUnit.Pixel);
                }
                var rect_t = rect_h;
                rect_t.X += head + 10;
                rect_t.Width = c.e.Bounds.Width - rect_t.Width - 20;
                TextRenderer.DrawText(c.e.Graphics, user.NickName, def_font, rect_t, Color.Black, TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter);
            }
        }

        private void DrawAddMemberItem(bool isFocus, ref LayoutItemDrawState c)
        {
            Color color = Color.Empty;
            Image icon = null;
            if (isFocus)
            {
                color = Color.FromArgb(63, 133, 237);
                icon = TorsaNor.FrameWork.Properties.Resources.添加_焦点;
            }
            else
            {
                color = Color.Gray;
                icon = TorsaNor.FrameWork.Properties.Resources.添加;
            }
            var size_t = TextRenderer.MeasureText("添加成员", def_font);
            var icon_size = size_t.Height - 2;
            var rect_i = new Rectangle(c.e.Bounds.X + (c.e.Bounds.Width - size_t.Width - icon_size) / 2, c.e.Bounds.Y + (c.e.Bounds.Height - icon_size) / 2, icon_size, icon_size);
            c.e.Graphics.DrawImage(icon, rect_i);
            var rect_t = new Rectangle(rect_i.X + icon_size, c.e.Bounds.Y, c.e.Bounds.Width - 30, c.e.Bounds.Height);
            TextRenderer.DrawText(c.e.Graphics, "添加成员", def_font, rect_t, color, TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter);
        }

        private System.Drawing.Rectangle Button_rec = Rectangle.Empty;

        private Point msg_btn_point = new Point(-1, -1);
        private Rectangle edit_group_rec = new Rectangle();
        private Point edit_group_point = new Point(-1, -1);
        private bool edit_group_select = false;
        private Rectangle delete_group_user_rec = new Rectangle();

        private bool need_inval = false;

        private void Panel2_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.Clear(this.panel2.BackColor);
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            e.Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            var rect_s = new Rectangle(0, 0, this.panel2.Width, 120);
            using (var p = new Pen(Color.FromArgb(240, 240, 240)))
            {
                e.Graphics.DrawLine(p, 0, rect_s.Height - 1, rect_s.Width, rect_s.Height - 1);
                e.Graphics.DrawLine(p, 0, 0, this.panel2.Width, 0);
                e.Graphics.DrawLine(p, 0, 0, 0, this.panel2.Height);
                var head = 80;
                var y = (rect_s.Height - head) / 2;
                var rect_h = new Rectangle(y, y, head, head);
                using var font_t = new Font("微软雅黑", 11.5f);
                if (this.contactSelectButton1.SelectGroup)
                {
                    IGroupBaseInfo item = null;
                    if (listBox1.SelectedItem != null)
                        item = listBox1.SelectedItem as IGroupBaseInfo;
                    else if (listBox1.Items.Count > 0)
                        item = listBox1.Items[0] as IGroupBaseInfo;
                    if (item != null)
                    {
                        item = GlobalData.GetGroupInfo(item.Id);
                        using var font_c = new Font("微软雅黑", 10f);
                        ColorHelper.DrawNickName(e.Graphics, rect_h, item.Name?.FirstOrDefault().ToString(), new Size(head, head), font_t);
                        var size_t = TextRenderer.MeasureText(item.Name, font_t);
                        var rect_st = new Rectangle(y + head + 10, y + 5, rect_s.Width - 20, size_t.Height);
                        TextRenderer.DrawText(e.Graphics, item.Name, font_t, rect_st, Color.Black, TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter);
                        if (item.OwnerAccount == IMApp.Instance.UserID)
                        {
                            this.edit_group_rec = new Rectangle(rect_st.X + size_t.Width, rect_st.Y, size_t.Height, size_t.Height);
                            if (this.edit_group_rec.Contains(this.edit_group_point))
                            {
                                using (var b = new SolidBrush(Color.FromArgb(233, 233, 233)))
                                {
                                    var rec = new Rectangle(edit_group_rec.X, this.edit_group_rec.Y, this.edit_group_rec.Width - 1, this.edit_group_rec.Height - 1);
                                    var path = rec.GetRoundPath(2);
                                    e.Graphics.FillPath(b, path);
                                }
                            }
                            var edit_icon_rec = new Rectangle(this.edit_group_rec.X + (edit_group_rec.Width - 16) / 2, this.edit_group_rec.Y + (edit_group_rec.Height - 16) / 2, 16, 16);

                            e.Graphics.DrawImage(TorsaNor.FrameWork.Properties.Resources.群组编辑, edit_icon_rec);
                        }
                        var rect_id = new Rectangle(y + head + 10, y + 5 + size_t.Height, rect_st.Width, size_t.Height);
                        TextRenderer.DrawText(e.Graphics, item.Id, def_font, rect_id, Color.Gray, TextFormatFlags.VerticalCenter);
                        var rect_intro = new Rectangle(y + head + 10, y + 5 + size_t.Height + rect_id.Height, rect_st.Width - 140 - 110, 45);
                        using var format = new StringFormat
                        {
                            Trimming = StringTrimming.EllipsisWord,
                        };
                        e.Graphics.DrawString($"简介：{item.Intro}", def_font, Brushes.Gray, rect_intro, format);

                        var rect_btn = new Rectangle(rect_s.Width - 100 - 20, rect_s.Height - 40 - 10, 100, 40);
                        this.Button_rec = rect_btn;
                        var color = Color.Empty;
                        if (rect_btn.Contains(this.msg_btn_point))
                            color = Color.FromArgb(91, 152, 255);
                        else
                            color = Color.FromArgb(51, 112, 255);
                        using (SolidBrush b = new SolidBrush(color))
                        {
                            e.Graphics.FillPath(b, rect_btn.GetRoundPath(10));
                            TextRenderer.DrawText(e.Graphics, "发送消息", font_c, rect_btn, Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                            if (item.OwnerAccount == IMApp.Instance.UserID)
                            {
                                this.delete_group_user_rec = new Rectangle(rect_s.Width - 60 - 20, rect_s.Height - 40 - 10 - 30, 60, 24);
                                using (var br = new SolidBrush(Color.FromArgb(144, 147, 153)))
                                {
                                    e.Graphics.FillPath(br, this.delete_group_user_rec.GetRoundPath(5));
                                    TextRenderer.DrawText(e.Graphics, "移除", font_c, this.delete_group_user_rec, Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                                }
                            }
                        }
                    }
                }
                else
                {
                    Marmat.Forms.Skin.TreeNode node = null;
                    if (treeView1.SelectedNode != null)
                        node = treeView1.SelectedNode;
                    else if (treeView1.Nodes.Count > 0)
                        node = treeView1.Nodes[0];
                    if (node != null)
                    {
                        //  draw icon
                        e.Graphics.DrawImage(TorsaNor.FrameWork.Properties.Resources.部门图标, rect_h);
                        //draw text
                        var size_t = TextRenderer.MeasureText(node.Text, font_t);
                        var rect_st = new Rectangle(y + head + 10, y + 10, rect_s.Width - 20, size_t.Height);
                        TextRenderer.DrawText(e.Graphics, node.Text, font_t, rect_st, Color.Black, TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter);
                    }
                }
            }
        }

        private void Panel2_MouseDown(object sender, MouseEventArgs e)
        {
            IGroupBaseInfo group = null;
            if (this.listBox1.SelectedItem != null)
                group = this.listBox1.SelectedItem as IGroupBaseInfo;
            else if (this.listBox1.Items.Count > 0)
                group = this.listBox1.Items[0] as IGroupBaseInfo;
            if (group == null)
                return;
            if (this.Button_rec.Contains(e.Location))
            {
                if (this.contactSelectButton1.SelectGroup)
                    IMApp.MainForm.OpenConversation(group.Id, ConversationType.Group);
            }
            if (!this.contactSelectButton1.SelectGroup || group.OwnerAccount != IMApp.Instance.UserID)
                return;
            if (this.edit_group_rec.Contains(e.Location))
            {
                var index = 0;
                if (this.listBox1.SelectedItem != null)
                    index = this.listBox1.SelectedIndex;
                var dlg = new GroupEditForm();
                if (dlg.ShowEditGroup(group) == DialogResult.OK)
                {
                    GlobalData.UpdateGroupInfo(group.Id);
                    this.listBox1.Items[index] = GlobalData.GetGroupInfo(group.Id);
                    this.panel2.Invalidate();
                }
            }
            else if (this.delete_group_user_rec.Contains(e.Location))
            {
                this.DeleteGroupUser();
            }
        }

        private void Panel2_MouseMove(object sender, MouseEventArgs e)
        {
            this.msg_btn_point = e.Location;
            this.edit_group_point = e.Location;
            if (this.Button_rec.Contains(e.Location))
            {
                if (this.need_inval)
                {
                    this.panel2.Invalidate(this.Button_rec);
                    this.need_inval = false;
                }
            }
            else
            {
                if (!this.need_inval)
                {
                    this.panel2.Invalidate(this.Button_rec);
                    this.need_inval = true;
                }
            }
            if (this.edit_group_rec.Contains(e.Location))
            {
                if (!this.edit_group_select)
                {
                    this.panel2.Invalidate(this.edit_group_rec);
                    this.edit_group_select = true;
                }
            }
            else
            {
                if (this.edit_group_select)
                {
                    this.panel2.Invalidate(this.edit_group_rec);
                    this.edit_group_select = false;
                }
            }
        }

        private void Panel2_SizeChanged(object sender, EventArgs e)
        {
            this.panel2.Invalidate();
        }

        private void LayoutView1_ItemClick(object sender, ItemEventArgs e)
        {
            if (e.Item is string str && str == "添加成员")
            {
                this.AddGroupUser();
            }
        }

        private void LayoutView1_ItemDoubleClick(object sender, ItemEventArgs e)
        {
            //  打开会话窗口
            if (e.Item is IGroupMemberInfo item && item.UserID != IMApp.Instance.UserID)
                IMApp.MainForm.OpenConversation(item.UserID, ConversationType.C2C);
            else if (e.Item is UserProfile user && user.UserID != IMApp.Instance.UserID)
                IMApp.MainForm.OpenConversation(user.UserID, ConversationType.C2C);
        }
        // 按钮离开时需要刷新一下。
        private bool isSelectRefresh = false;
        Rectangle refresh_rec = new Rectangle();

        private Point refreshPoint = new Point(-1, -1);
        private void BottomBar_Paint(object sender, PaintEventArgs e)
        {
            var item = sender as Control;
            if (item != null)
            {
                using (var p = new Pen(Color.FromArgb(240, 240, 240)))
                {
                    e.Graphics.DrawLine(p, 0, 0, item.Width, 0);
                    var image = TorsaNor.FrameWork.Properties.Resources.刷新;
                    this.refresh_rec = new Rectangle(item.Width - image.Width - 10, (item.Height - image.Height) / 2, image.Width, image.Height);
                    if (refresh_rec.Contains(refreshPoint))
                        image = TorsaNor.FrameWork.Properties.Resources.刷新_选中;
                    e.Graphics.DrawImage(image, this.refresh_rec);
                }
            }
        }

        private void BottomBar_MouseMove(object sender, MouseEventArgs e)
        {
            this.refreshPoint = e.Location;
            if (this.refresh_rec.Contains(e.Location))
            {
                if (!this.isSelectRefresh)
                {
                    this.BottomBar.Invalidate(this.refresh_rec);
                    this.isSelectRefresh = true;
                }
            }
            else
            {
                if (this.isSelectRefresh)
                {
                    this.BottomBar.Invalidate(this.refresh_rec);
                    this.isSelectRefresh = false;
                }
            }
        }

        private void BottomBar_MouseDown(object sender, MouseEventArgs e)
        {
            if (this.refresh_rec.Contains(e.Location))
                this.LoadGroupsAndDepartment();
        }

        Rectangle SearchRec;
        private Point SearchPoint = new Point(-1, -1);
        private void Panel1_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.Clear(this.panel1.BackColor);
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            e.Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;

            Color color = Color.FromArgb(220, 220, 220);
            if (SearchRec.Contains(SearchPoint)) color = Color.FromArgb(75, 151, 252);
            SearchRec = new Rectangle(10, 4, 240, 28);
            var path = SearchRec.GetRoundPath(8);
            using (Pen p = new Pen(color))
            {
                e.Graphics.DrawPath(p, path);
            }
            var rect_icon = new Rectangle(SearchRec.X + 8, SearchRec.Y + (SearchRec.Height - 16) / 2, 16, 16);
            e.Graphics.DrawIcon(TorsaNor.FrameWork.Properties.Resources.search, rect_icon);
            var rect_text = new Rectangle(rect_icon.X + rect_icon.Width, SearchRec.Y, SearchRec.Width, SearchRec.Height);
            using (var font = new Font("微软雅黑", 10))
                TextRenderer.DrawText(e.Graphics, "搜索", font, rect_text, Color.FromArgb(100, 100, 100), TextFormatFlags.VerticalCenter);
        }

        private void Panel1_MouseDown(object sender, MouseEventArgs e)
        {
            if (SearchRec.Contains(e.Location))
            {
                var dlg = new SearchForm();
                dlg.ShowDialog();
                this.SearchPoint = new Point(-1, -1);
                this.panel1.Invalidate();
            }
        }

        bool allowDraw = false; // 避免多次绘制

        private void Panel1_MouseMove(object sender, MouseEventArgs e)
        {
            this.SearchPoint = e.Location;
            if (SearchRec.Contains(e.Location) && allowDraw)
            {
                this.panel1.Invalidate();
                allowDraw = false;
            }
            else if (!allowDraw && !SearchRec.Contains(e.Location))
            {
                this.panel1.Invalidate();
                allowDraw = true;
            }
        }
    }
}
