/*
 * Drives the conversation panel's group tab and the contacts panel inside the real main window,
 * signed in to the shared server fixture as a chosen user. Each test first arms a dialog answer
 * (Pick, EditGroup or Answer) and only then invokes the private handler that opens that dialog.
 * The handler blocks in the modal dialog until the armed timer fills the dialog in and confirms
 * it. Results are checked both on the panel's views, through Shown, and on the server, through
 * Members, so each step must update both.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Marmat.Forms.Skin;
using TorsaNor.Foundation;
using TorsaNor.FrameWork;
using TorsaNor.FrameWork.WinUI;
using Xunit;
using static TorsaNor.Tests.ExtensionTests;
using static TorsaNor.Tests.ImServerFixture;
using IM = TorsaNor.Template.SignalR.IM;

namespace TorsaNor.Tests
{
    /// <summary>
    /// The group tab of the conversation panel and the contacts panel, in the main window the program
    /// shows, clicked through their own handlers; the dialogs are answered as a user would.
    /// </summary>
    [Collection("server")]
    public class ContactsAndGroupsTests
    {
        private readonly ImServerFixture server;

        public ContactsAndGroupsTests(ImServerFixture server) => this.server = server;

        /// <summary>A click in the middle of a painted button (after waiting for the paint that places it).</summary>
        private static MouseEventArgs At(Func<Rectangle> button)
        {
            // Button rectangles stay empty until the panel paints them, so a click computed
            // earlier would land on no button.
            Until(() => !button().IsEmpty);
            var r = button();
            // Integer halves give the centre: a rectangle at (10, 20) sized 40×16 gives one left
            // click at (30, 28) with no wheel delta.
            return new MouseEventArgs(MouseButtons.Left, 1, r.X + r.Width / 2, r.Y + r.Height / 2, 0);
        }

        /// <summary>Answers the next modal dialog of type T once it shows.</summary>
        private static void Answer<T>(Action<T> answer) where T : Form
        {
            // A Windows Forms timer ticks on the UI thread's message loop, which the modal dialog
            // keeps pumping, so the tick runs while the handler that opened the dialog is still
            // blocked in it.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // Only modal forms match, so Answer<Form> skips the non-modal main window and
                // every other open form and waits for the dialog.
                var form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Modal);
                if (form == null) return;
                // The timer is disposed before the answer runs, so it cannot tick again and answer
                // the same dialog, or a following one, a second time.
                timer.Dispose();
                answer(form);
            };
            // Nothing happens until the dialog shows, so this must be armed before the call that
            // opens it; if no dialog of type T opens, the timer keeps polling every 50 ms.
            timer.Start();
        }

        /// <summary>Ticks the contacts with these ids in the contact picker and confirms; returns what it offered.</summary>
        private static Func<string[]> Pick(params string[] ids)
        {
            // Stays null until the picker opens; the caller reads it through the returned function
            // only after the opening click has returned.
            string[] offered = null;
            Answer<ContactSelectionForm>(f =>
            {
                var list = f.Controls.OfType<CheckedListBox>().Single();
                offered = list.Items.Cast<IContacts>().Select(x => x.Id).ToArray();
                // Every row is set explicitly, so contacts not named in ids end up unticked even
                // if the picker had ticked them; an ids list of one ticks only that row.
                for (int i = 0; i < list.Items.Count; i++)
                    list.SetItemChecked(i, ids.Contains(((IContacts)list.Items[i]).Id));
                ((Button)f.AcceptButton).PerformClick();
            });
            return () => offered;
        }

        private static void EditGroup(string name) => Answer<GroupEditForm>(f =>
        {
            f.Controls.OfType<TextBox>().First().Text = name;
            ((Button)f.AcceptButton).PerformClick();
        });

        /// <summary>
        /// Asks the server for the group's members and waits for the callback; a null ReturenValue,
        /// as for a dissolved group, makes the result null instead of throwing.
        /// </summary>
        private string[] Members(IM im, string group) =>
            Wait<CommCallbackEventArgs<IGroupMemberInfo[]>>(done => im.GroupGetMemberInfoList(group, x => done(x))).ReturenValue?.Select(m => m.UserID).ToArray();

        /// <summary>The program's main window shown for <paramref name="user"/>, and its panel of that name.</summary>
        private Form Show<TPanel>(string user, string panel, out IM im, out TPanel shown) where TPanel : Control
        {
            im = Start(server, user);
            // IMServiceCore.Initialization runs before IMApp.MainForm is read, and the test works
            // on whatever window that property then holds.
            IMServiceCore.Initialization(im);
            var form = (Form)IMApp.MainForm;
            form.Show();
            // Find searches all nested controls by name; Single fails the test unless exactly one
            // control has that name, and the cast fails if it is not a TPanel.
            shown = (TPanel)form.Controls.Find(panel, true).Single();
            return form;
        }

        /// <summary>
        /// Items can be group members, user profiles or other entries such as the owner's 添加成员
        /// tile, which appears as its ToString text, so one array holds both ids and the tile.
        /// </summary>
        private static string[] Shown(LayoutView view) =>
            view.Items.Cast<object>().Select(x => x is GroupMemberInfo m ? m.UserID : x is UserProfile u ? u.UserID : x.ToString()).ToArray();

        [Fact]
        public void GroupTabListsMembersOwnerAddsAndRemovesAndDoubleClickOpensChat()
        {
            using (var form = Show<ConversationPanel>("zhangsan", "Conversation", out var im, out var panel))
            {
                var members = Field<LayoutView>(panel, "layoutView1");
                IMApp.MainForm.OpenConversation("team", ConversationType.Group);
                Field<Marmat.Forms.Skin.TabControl>(panel, "tabControl1").SelectedTab = Field<Marmat.Forms.Skin.TabPage>(panel, "GroupUserPage");
                Assert.Equal(new[] { "添加成员", "zhangsan", "lisi", "wangwu" }, Shown(members));

                // Armed first: the tile click below blocks in the picker until this answer ticks
                // the chosen contact and confirms.
                Pick("zhaoliu");
                Call(panel, "LayoutView1_ItemClick", members, new ItemEventArgs("添加成员"));
                Assert.Contains("zhaoliu", Shown(members));
                Assert.Contains("zhaoliu", Members(im, "team"));

                // The owner is not offered for removal.
                var offered = Pick("zhaoliu");
                // The panel hit-tests its own painted buttons in GroupUserPage_MouseDown, so the
                // click is placed inside the remove button's rectangle, with null as sender.
                Call(panel, "GroupUserPage_MouseDown", null, At(() => Field<Rectangle>(panel, "remove_btn_rec")));
                // offered is read only now, after the picker closed; it lists every member except
                // the owner.
                Assert.Equal(new[] { "lisi", "wangwu", "zhaoliu" }, offered());
                Assert.Equal(new[] { "zhangsan", "lisi", "wangwu" }, Members(im, "team"));
                Assert.DoesNotContain("zhaoliu", Shown(members));

                // Double-clicking a member replaces the group as the selection with a one-to-one
                // chat under that member's id.
                Call(panel, "LayoutView1_ItemDoubleClick", members, new ItemEventArgs(members.Items.OfType<GroupMemberInfo>().Single(m => m.UserID == "lisi")));
                Assert.Equal(("lisi", ConversationType.C2C), (IMApp.MainForm.SelectConversation.Id, IMApp.MainForm.SelectConversation.Type));
            }
        }

        [Fact]
        public void GroupTabOwnerEditsAndDissolvesTheGroup()
        {
            using (var form = Show<ConversationPanel>("zhangsan", "Conversation", out var im, out var panel))
            {
                Wait<CommCallbackEventArgs<IGroupDetailInfo>>(done => im.GroupCreate("tab-group", "临时组", "", x => done(x)));
                IMApp.MainForm.OpenConversation("tab-group", ConversationType.Group);
                var tabs = Field<Marmat.Forms.Skin.TabControl>(panel, "tabControl1");
                tabs.SelectedTab = Field<Marmat.Forms.Skin.TabPage>(panel, "GroupUserPage");

                EditGroup("改名组");
                Call(panel, "GroupUserPage_MouseDown", null, At(() => Field<Rectangle>(panel, "edit_group_rec")));
                // The cached group info carries the new name as soon as the click returns, with no
                // extra wait.
                Assert.Equal("改名组", GlobalData.GetGroupInfo("tab-group").Name);
                // A group without a notice keeps none through the edit.
                Assert.Equal("", Wait<CommCallbackEventArgs<IGroupDetailInfo>>(done => im.GroupGetGroupInfo("tab-group", x => done(x))).ReturenValue.Notification ?? "");

                // The dissolve confirmation is a plain modal Form; setting its DialogResult to OK
                // closes it as if confirmed.
                Answer<Form>(box => box.DialogResult = DialogResult.OK);
                Call(panel, "GroupUserPage_MouseDown", null, At(() => Field<Rectangle>(panel, "dissolveBtnRec")));
                Assert.Null(Members(im, "tab-group"));
                Assert.Null(IMApp.MainForm.SelectConversation);
                Assert.False(tabs.Visible);

                // Dissolved elsewhere while its member tab is open: adding offers nobody, the tab still opens.
                Wait<CommCallbackEventArgs<IGroupDetailInfo>>(done => im.GroupCreate("tab-group", "临时组", "", x => done(x)));
                IMApp.MainForm.OpenConversation("tab-group", ConversationType.Group);
                tabs.SelectedTab = Field<Marmat.Forms.Skin.TabPage>(panel, "GroupUserPage");
                // The group is deleted on the server directly, not through the panel, which still
                // shows it.
                Wait<CommCallbackEventArgs>(done => im.GroupDelete("tab-group", x => done(x)));
                // No picker is armed; the test only checks that this click and the tab switches
                // below complete without throwing.
                Call(panel, "LayoutView1_ItemClick", Field<LayoutView>(panel, "layoutView1"), new ItemEventArgs("添加成员"));
                tabs.SelectedTab = Field<Marmat.Forms.Skin.TabPage>(panel, "tabPage1");
                tabs.SelectedTab = Field<Marmat.Forms.Skin.TabPage>(panel, "GroupUserPage");
            }
        }

        [Fact]
        public void ContactsListDepartmentsAndGroupsOpenChatsAndSearch()
        {
            using (var form = Show<ContactsPanel>("lisi", "Contacts", out var im, out var panel))
            {
                // The main window's second page item opens the contacts panel; the window's own
                // Open is invoked with it.
                Call(form, "Open", Field<PageControl>(form, "pageControl1").items[1]);
                var tree = Field<Marmat.Forms.Skin.TreeView>(panel, "treeView1");
                var members = Field<LayoutView>(panel, "layoutView1");
                // Two root nodes with 未分配用户 first; the member view starts on that first node,
                // which holds a single user.
                Assert.Equal(new[] { "未分配用户", "总部" }, tree.Nodes.Select(n => n.Text));
                Assert.Equal("zhaoliu", Shown(members).Single());

                tree.SelectedNode = tree.Nodes[1].Nodes.Single(n => n.Text == "研发部");
                // Setting SelectedNode is followed by a direct call to the AfterSelect handler,
                // which is what refreshes the member view.
                Call(panel, "TreeView1_AfterSelect", tree, new Marmat.Forms.Skin.TreeViewEventArgs(tree.SelectedNode));
                Assert.Equal(new[] { "zhangsan", "lisi" }, Shown(members));
                Call(panel, "LayoutView1_ItemDoubleClick", members, new ItemEventArgs(members.Items[0]));
                Assert.Equal("zhangsan", IMApp.MainForm.SelectConversation.Id);

                // Coming back shows the first department again, not the one selected before.
                Call(form, "Open", Field<PageControl>(form, "pageControl1").items[1]);
                Assert.Equal("zhaoliu", Shown(members).Single());
                // The switch, narrowed after it was drawn, takes a click on its new right half as 群组.
                var switcher = Field<ContactSelectButton>(panel, "contactSelectButton1");
                // Painting at 224 and then at 160 leaves the halves of the narrower width; x 100
                // lies in the right half of 160 (80 and over) but would fall in the left half of
                // 224 (under 112), so only the repaint makes it count as 群组.
                foreach (var width in new[] { 224, 160 })
                {
                    switcher.Width = width;
                    using (var g = switcher.CreateGraphics()) Call(switcher, "OnPaint", new PaintEventArgs(g, switcher.ClientRectangle));
                }
                Call(switcher, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 100, 15, 0));
                Assert.True(switcher.SelectGroup);
                var groups = Field<Marmat.Forms.Skin.ListBox>(panel, "listBox1");
                groups.SelectedItem = groups.Items.Cast<IGroupBaseInfo>().Single(g => g.Id == "team");
                // A member sees the members, without the owner's add tile.
                Assert.Equal(new[] { "zhangsan", "lisi", "wangwu" }, Shown(members));
                // Button_rec is the rectangle painted on Panel2 that opens the selected group's
                // chat.
                Call(panel, "Panel2_MouseDown", null, At(() => Field<Rectangle>(panel, "Button_rec")));
                Assert.Equal(("team", ConversationType.Group), (IMApp.MainForm.SelectConversation.Id, IMApp.MainForm.SelectConversation.Type));

                string[] found = null, pinyin = null;
                // Each Text assignment refilters the list before returning, so the list is read
                // right after each one.
                Answer<SearchForm>(f =>
                {
                    var key = f.Controls.OfType<TextBox>().Single();
                    var list = f.Controls.OfType<System.Windows.Forms.ListBox>().Single();
                    // The pinyin of the name finds the contact too.
                    key.Text = "zs";
                    pinyin = list.Items.Cast<IContacts>().Select(x => x.Id).ToArray();
                    key.Text = "wang";
                    found = list.Items.Cast<IContacts>().Select(x => x.Id).ToArray();
                    Call(key, "OnKeyDown", new KeyEventArgs(Keys.Enter));
                });
                Call(form, "Open", Field<PageControl>(form, "pageControl1").items[1]);
                Call(panel, "Panel1_MouseDown", null, At(() => Field<Rectangle>(panel, "SearchRec")));
                // found and pinyin are filled only while the search form runs, so they are read
                // after the click returns.
                Assert.Equal(new[] { "wangwu" }, found);
                Assert.Equal(new[] { "zhangsan" }, pinyin);
                Assert.Equal("wangwu", IMApp.MainForm.SelectConversation.Id);
            }
        }

        [Fact]
        public void ContactsOwnerRefreshesEditsAddsAndRemovesMembers()
        {
            using (var form = Show<ContactsPanel>("wangwu", "Contacts", out var im, out var panel))
            {
                Call(form, "Open", Field<PageControl>(form, "pageControl1").items[1]);
                Field<ContactSelectButton>(panel, "contactSelectButton1").SelectGroup = true;
                var groups = Field<Marmat.Forms.Skin.ListBox>(panel, "listBox1");
                var members = Field<LayoutView>(panel, "layoutView1");
                Wait<CommCallbackEventArgs<IGroupDetailInfo>>(done => im.GroupCreate("wang-group", "王组", "", x => done(x)));
                // A group created after the list was built does not appear until a refresh.
                Assert.DoesNotContain(groups.Items.Cast<IGroupBaseInfo>(), g => g.Id == "wang-group");

                // The bottom bar's refresh button rebuilds the list from the server, so the new
                // group can now be selected.
                Call(panel, "BottomBar_MouseDown", null, At(() => Field<Rectangle>(panel, "refresh_rec")));
                groups.SelectedItem = groups.Items.Cast<IGroupBaseInfo>().Single(g => g.Id == "wang-group");
                Assert.Equal(new[] { "添加成员", "wangwu" }, Shown(members));

                EditGroup("王家");
                Call(panel, "Panel2_MouseDown", null, At(() => Field<Rectangle>(panel, "edit_group_rec")));
                // The new name shows on the selected list item itself once the edit click returns.
                Assert.Equal("王家", ((IGroupBaseInfo)groups.SelectedItem).Name);

                Pick("zhaoliu");
                Call(panel, "LayoutView1_ItemClick", members, new ItemEventArgs("添加成员"));
                Assert.Equal(new[] { "添加成员", "wangwu", "zhaoliu" }, Shown(members));

                // The owner is not offered for removal.
                var offered = Pick("zhaoliu");
                Call(panel, "Panel2_MouseDown", null, At(() => Field<Rectangle>(panel, "delete_group_user_rec")));
                Assert.Equal(new[] { "zhaoliu" }, offered());
                Assert.Equal(new[] { "wangwu" }, Members(im, "wang-group"));
                Assert.Equal(new[] { "添加成员", "wangwu" }, Shown(members));

                // Dissolved elsewhere: adding members offers nobody.
                Wait<CommCallbackEventArgs>(done => im.GroupDelete("wang-group", x => done(x)));
                // As on the group tab, no picker is armed and nothing is asserted; the click must
                // simply return.
                Call(panel, "LayoutView1_ItemClick", members, new ItemEventArgs("添加成员"));

                // A group created without a name is drawn in the list like any other.
                Wait<CommCallbackEventArgs<IGroupDetailInfo>>(done => im.GroupCreate("nameless-group", "", "", x => done(x)));
                Call(panel, "BottomBar_MouseDown", null, At(() => Field<Rectangle>(panel, "refresh_rec")));
                // Found by id because the name is empty; the result is -1 if the refresh had not
                // brought the group in.
                int index = groups.Items.Cast<IGroupBaseInfo>().ToList().FindIndex(g => g.Id == "nameless-group");
                // The row is drawn into an off-screen bitmap one item high; the test passes if
                // ListBox1_DrawItem returns without throwing for the empty name.
                using (var bitmap = new Bitmap(groups.Width, groups.ItemHeight))
                using (var graphics = Graphics.FromImage(bitmap))
                    Call(panel, "ListBox1_DrawItem", groups, new DrawItemEventArgs(graphics, groups.Font, new Rectangle(0, 0, groups.Width, groups.ItemHeight), index, DrawItemState.Default));
            }
        }
    }
}
