/*
 * Drives the WinForms main window end to end. Show registers an IM client and the WinUI services,
 * builds and shows the window, and logs a user in. It waits until both the login callback and the
 * conversation push have arrived, then returns the window and its conversation panel. The tests
 * reach private fields and handlers by their names through Field and Call, so renaming those
 * members breaks these tests. Pumped waits on a callback through Until. Answer arms a timer that
 * fills in the next modal dialog and clicks its accept button, so it has to be armed before the
 * click that opens the dialog.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Extensions.DependencyInjection;
using TorsaNor.Foundation;
using TorsaNor.Foundation.UI;
using TorsaNor.FrameWork;
using TorsaNor.FrameWork.WinUI;
using TorsaNor.Template.Todo;
using Xunit;
using static TorsaNor.Tests.ExtensionTests;
using static TorsaNor.Tests.ImServerFixture;
using IM = TorsaNor.Template.SignalR.IM;

namespace TorsaNor.Tests
{
    /// <summary>
    /// The main window as the start program builds it (window first, then the login), used through
    /// its own handlers against the stand-in server.
    /// </summary>
    [Collection("server")]
    public class MainForm2Tests
    {
        /// <summary>
        /// xUnit supplies this from the "server" collection, so the test classes in that collection
        /// share one server and none of their tests run in parallel.
        /// </summary>
        private readonly ImServerFixture server;

        public MainForm2Tests(ImServerFixture server) => this.server = server;

        /// <summary>The main window shown, then <paramref name="user"/> logged in, as Start/Program.cs does.</summary>
        private Form Show(string user, out IM im, out ConversationPanel panel)
        {
            var services = new ServiceCollection();
            // The services are registered afresh on every Show, so each test gets its own IM
            // instance and window.
            ServiceCollectionFactory.SetServiceCollection(services);
            // Emptied before the panels are registered again, so that the later Single() over the
            // navigation panels finds exactly one.
            Configuration.CustomPanels.Clear();
            // One client instance is registered as the Foundation.IM singleton and also passed to
            // IMServiceCore.Initialization, so the window and the test both act through it.
            im = new IM { ServerAddress = server.Address, AccessKey = server.AccessKey, AccessSecret = server.AccessSecret };
            services.AddSingleton<Foundation.IM>(im);
            services.AddWinUI();
            services.EnabledApplication<TodoApplication>();
            ServiceCollectionFactory.SetServiceProvider(services.BuildServiceProvider());
            IMServiceCore.Initialization(im);
            var form = (Form)IMApp.MainForm;
            form.Show();
            // Find with true also searches nested controls, and Single throws if no control or
            // more than one is named Conversation.
            panel = (ConversationPanel)form.Controls.Find("Conversation", true).Single();
            bool logined = false, listed = false;
            // Subscribed before Login is called, so a conversation push that arrives straight
            // after login is still counted.
            im.OnReceiveConversation += x => listed = true;
            im.Login(user, x => logined = true);
            // The list pushed on login is shown once the panel's queued handler has run.
            Until(() => logined && listed);
            Application.DoEvents();
            return form;
        }

        /// <summary>Like Wait, but pumps the window meanwhile: the IM's calls made on the UI thread answer on it.</summary>
        private static T Pumped<T>(Action<Action<T>> start)
        {
            T result = default(T);
            bool done = false;
            // The callback stores the value before raising the flag, so the result read after
            // Until is the answered one rather than default(T).
            start(x => { result = x; done = true; });
            Until(() => done);
            return result;
        }

        /// <summary>Answers the next modal dialog of type T once it shows.</summary>
        private static void Answer<T>(Action<T> answer) where T : Form
        {
            // A WinForms timer ticks on the UI thread, so it keeps firing inside the modal loop
            // that ShowDialog runs and can reach the dialog every 50 ms.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // Only a modal form of type T counts; until such a form is open, each tick returns
                // and tries again.
                var form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Modal);
                if (form == null) return;
                // Disposed before the dialog is answered, so each Answer call handles exactly one
                // dialog.
                timer.Dispose();
                // The callback fills in the fields first, then the dialog's AcceptButton is
                // clicked; the cast throws if that button is unset or is not a Button.
                answer(form);
                ((Button)form.AcceptButton).PerformClick();
            };
            timer.Start();
        }

        [Fact]
        public void ConversationsArriveOnLoginAndOpeningOneReadsItKeepsItsDraftAndPagesOlder()
        {
            // A separate session for the window's user marks this conversation read first, so its
            // unread count starts from zero and ends at exactly 25.
            var probe = server.Login("zhaoliu");
            Wait<CommCallbackEventArgs>(done => probe.MsgReportReaded("zhangsan", ConversationType.C2C, x => done(x)));
            var peer = server.Login("zhangsan");
            // Twenty-five messages are more than the 20 that opening a chat loads, which leaves 5
            // older ones for the load-more step.
            for (int i = 1; i <= 25; i++)
                Send(peer, () => peer.SendMsg("zhaoliu", ConversationType.C2C, "第" + i + "次"));
            var lisi = server.Login("lisi");
            // This message is sent before the window logs in; it is used at the end to check
            // history loading after an offline open.
            Send(lisi, () => lisi.SendMsg("zhaoliu", ConversationType.C2C, "离线前的话"));

            using (var form = Show("zhaoliu", out var im, out var panel))
            {
                var list = Field<ConversationUI>(panel, "conversationUI1");
                // The wait covers the resolved nickname as well as the item itself, since the list
                // can hold the conversation before the profile is filled in.
                Until(() => list.ConversationCollection.Any(c => c.Id == "zhangsan" && c.NickName == "张三"));
                var con = list.ConversationCollection.Single(c => c.Id == "zhangsan");
                Assert.Equal((25L, "第25次"), (con.UnReadNum, con.LastMsg.ToString()));
                Assert.Contains(con, IMApp.MainForm.GetUnReadConversation());
                // The badge on the Conversation strip item must equal the sum over all unread
                // conversations, not only this one.
                Assert.Equal(IMApp.MainForm.GetUnReadConversation().Sum(c => c.UnReadNum), Field<Dictionary<string, int>>(form, "counts")["Conversation"]);
                // The plug-in's panel has its own item on the strip.
                Assert.IsType<TodoPanel>(Field<Dictionary<FrameWork.WinUI.PageControl.Item, INavigationPanel>>(form, "panels").Values.OfType<NavigationPanel>().Single().Panel);

                IMApp.MainForm.OpenConversation("zhangsan", ConversationType.C2C);
                var chat = Field<ChatUI>(panel, "chatUI1");
                // Opening the chat loads the newest 20 of the 25 messages, oldest first, so the
                // last of them is the 25th sent.
                Until(() => chat.MsgCollection.Count == 20);
                Assert.Equal("第25次", chat.MsgCollection.Last().ToString());
                // The read state is checked in the server's conversation list rather than on the
                // local item, to show that opening the chat reported it as read.
                Assert.Equal(0, Pumped<CommCallbackEventArgs<IConversation[]>>(done => im.GetConversation(x => done(x))).ReturenValue.Single(c => c.Id == "zhangsan").UnReadNum);
                Assert.DoesNotContain(con, IMApp.MainForm.GetUnReadConversation());

                var box = Field<TextBox>(panel, "chatTextBox1");
                box.Text = "未发完的话";
                // Switching to another chat empties the input box, and switching back restores the
                // text typed for this chat.
                IMApp.MainForm.OpenConversation("wangwu", ConversationType.C2C);
                Assert.Equal("", box.Text);
                IMApp.MainForm.OpenConversation("zhangsan", ConversationType.C2C);
                Assert.Equal("未发完的话", box.Text);

                // The private handler is invoked directly in place of the load-more click; the 5
                // older messages then push the count above 20.
                Call(panel, "ChatUI1_LoadMoreNews", chat, EventArgs.Empty);
                Until(() => chat.MsgCollection.Count > 20);
                Assert.Contains("第1次", chat.MsgCollection.Select(m => m.ToString()));

                // A chat first opened offline caches no history; once online, 查看更多消息 still pages it in.
                im.Status = LoginStatus.OffIine;
                // The status is only set, not reached through a real disconnect, so the chat is
                // opened while the client counts as offline and then paged once it is back to
                // Logined.
                IMApp.MainForm.OpenConversation("lisi", ConversationType.C2C);
                im.Status = LoginStatus.Logined;
                Call(panel, "ChatUI1_LoadMoreNews", chat, EventArgs.Empty);
                Until(() => chat.MsgCollection.Any(m => m.ToString() == "离线前的话"));
            }
        }

        [Fact]
        public void TextGoesOutByEnterOrTheButtonButNotWhenEmptyAndTheReplyArrivesLive()
        {
            var lisi = server.Login("lisi");
            // The inbox is opened before anything is sent to this client.
            var inbox = Inbox(lisi);
            lisi.MsgSending += (s, e) => e.Callback = x => { };
            using (var form = Show("wangwu", out var im, out var panel))
            {
                IMApp.MainForm.OpenConversation("lisi", ConversationType.C2C);
                var chat = Field<ChatUI>(panel, "chatUI1");
                var box = Field<TextBox>(panel, "chatTextBox1");
                // The count is taken only after the history load has finished; a count taken
                // mid-load would throw off the before + 1 check further down.
                Until(() => !Field<bool>(chat, "loading"));
                int before = chat.MsgCollection.Count;

                box.Text = "回车发送";
                // '\r' is Enter. The message is appended and the box cleared right away, and the
                // message's Success status is awaited separately.
                Call(panel, "ChatTextBox1_KeyPress", box, new KeyPressEventArgs('\r'));
                var sent = chat.MsgCollection.Last();
                Assert.Equal(("回车发送", ""), (sent.ToString(), box.Text));
                Assert.Equal("回车发送", Take(inbox).ToString());
                Until(() => sent.Status == MessageStatus.Success);

                box.Text = "  ";
                // A whitespace-only text sends nothing, so the count stays at the one message sent
                // above.
                Call(panel, "ChatTextBox1_KeyPress", box, new KeyPressEventArgs('\r'));
                Assert.Equal(before + 1, chat.MsgCollection.Count);

                box.Text = "按钮发送";
                var panel4 = Field<Panel>(panel, "panel4");
                // Btn_rec stays empty until panel4 has painted, so the panel is refreshed until
                // the send button's rectangle is known.
                Until(() => { panel4.Refresh(); return !Field<Rectangle>(panel, "Btn_rec").IsEmpty; });
                var button = Field<Rectangle>(panel, "Btn_rec");
                // The click lands 5 px inside the top-left corner of the button's rectangle.
                Call(panel, "panel4_MouseDown", panel4, new MouseEventArgs(MouseButtons.Left, 1, button.X + 5, button.Y + 5, 0));
                Assert.Equal("按钮发送", Take(inbox).ToString());

                // Sent from the other client, it shows up in the open chat without any reload.
                lisi.SendMsg("wangwu", ConversationType.C2C, "收到");
                Until(() => chat.MsgCollection.Last().ToString() == "收到");

                // A reply in a chat that had no history is still there when the chat is opened again.
                Wait<CommCallbackEventArgs<IGroupDetailInfo>>(done => lisi.GroupCreate("reply-group", "回复组", "", x => done(x)));
                Wait<CommCallbackEventArgs<string[]>>(done => lisi.GroupAddMember("reply-group", new[] { "wangwu" }, x => done(x)));
                IMApp.MainForm.OpenConversation("reply-group", ConversationType.Group);
                Until(() => !Field<bool>(chat, "loading"));
                lisi.SendMsg("reply-group", ConversationType.Group, "群里收到");
                Until(() => chat.MsgCollection.LastOrDefault()?.ToString() == "群里收到");
                IMApp.MainForm.OpenConversation("lisi", ConversationType.C2C);
                // After switching away and back, the reply received while the chat was open must
                // still be listed.
                IMApp.MainForm.OpenConversation("reply-group", ConversationType.Group);
                Assert.Equal("群里收到", chat.MsgCollection.LastOrDefault()?.ToString());
                // Deleted at the end so the same group ID can be created again in a later run
                // against the shared server.
                lisi.GroupDelete("reply-group");
            }
        }

        [Fact]
        public void TheSettingsButtonOffersWhatIMConfigAllowsCreatingAGroupAndSavingTheAccount()
        {
            // With AllowCreateGroup false, the settings menu offers only its two other items and
            // has no create-group entry.
            IMApp.Config = new IMConfig { AllowCreateGroup = false };
            using (var form = Show("zhaoliu", out _, out _))
                Assert.Equal(new[] { "账号设置", "关于" }, Field<System.Windows.Forms.ContextMenuStrip>(form, "settingMenu").Items.Cast<ToolStripItem>().Select(x => x.Text));
            // IMApp.Config is global and Show reads it, so the default is restored before the
            // second window is built.
            IMApp.Config = new IMConfig();

            using (var form = Show("zhaoliu", out var im, out _))
            {
                var menu = Field<System.Windows.Forms.ContextMenuStrip>(form, "settingMenu").Items;
                // The dialog is modal and PerformClick returns only after it closes, so the answer
                // is armed first; the first text box takes the group ID and the second its name.
                Answer<GroupAddForm>(f =>
                {
                    var boxes = f.Controls.OfType<TextBox>().ToArray();
                    boxes[0].Text = "menu-group";
                    boxes[1].Text = "菜单组";
                });
                menu[0].PerformClick();
                // Creating the group selects its conversation in the window, which shows the
                // dialog was accepted.
                Until(() => IMApp.MainForm.SelectConversation?.Id == "menu-group");
                Assert.Equal("菜单组", Wait<CommCallbackEventArgs<IGroupDetailInfo>>(done => im.GroupGetGroupInfo("menu-group", x => done(x))).ReturenValue.Name);

                // The account dialog has exactly one text box, which takes the new nickname.
                Answer<ChatAccountSetForm>(f => f.Controls.OfType<TextBox>().Single().Text = "赵老六");
                menu[1].PerformClick();
                try
                {
                    Assert.Equal("赵老六", Wait<CommCallbackEventArgs<IUserProfile>>(done => im.GetUserProfile("zhaoliu", x => done(x))).ReturenValue.NickName);
                }
                finally
                {
                    // The fixture server outlives this test, so the nickname is put back and the
                    // group deleted even when the assertion fails.
                    im.ModifyUserInfo("zhaoliu", new Dictionary<string, object> { ["NickName"] = "赵六" }, x => { });
                    im.GroupDelete("menu-group");
                }
            }
        }

        [Fact]
        public void LoggingInElsewhereDisablesTheChat()
        {
            using (var form = Show("lisi", out _, out var panel))
            {
                var input = Field<Panel>(panel, "panel4");
                Assert.True(input.Enabled);
                // An open chat puts the caret in the input box; being kicked takes it out.
                IMApp.MainForm.OpenConversation("zhangsan", ConversationType.C2C);
                var box = Field<TextBox>(panel, "chatTextBox1");
                // Opening a chat puts the focus in the input box.
                Assert.True(box.Focused);
                // Run off this thread, so the test goes on to Until while the second login of the
                // same user drives the window's session offline.
                System.Threading.Tasks.Task.Run(() => server.Login("lisi"));
                Until(() => !input.Enabled);
                Assert.False(box.Focused);
            }
        }
    }
}
