/*
 * Tests the framework layer without a server: message wrapping and renderer choice, service
 * registration through the static ServiceCollectionFactory, the GlobalData caches, the older
 * MainForm, and hit-testing on hand-drawn controls. The factory's provider and GlobalData's caches
 * are static, so each test that needs services installs its own provider first. The IM tests make
 * no network calls: a proxy records every IM call, and the test finds the callback that was passed
 * and invokes it with the reply it wants.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using IMethodCallMessage = System.Runtime.Remoting.Messaging.IMethodCallMessage;
using ReturnMessage = System.Runtime.Remoting.Messaging.ReturnMessage;
using System.Runtime.Remoting.Proxies;
using System.Windows.Forms;
using Microsoft.Extensions.DependencyInjection;
using TorsaNor.Foundation;
using TorsaNor.Foundation.Implementation;
using TorsaNor.Foundation.UI;
using TorsaNor.FrameWork;
using TorsaNor.FrameWork.WinUI;
using Xunit;
using static TorsaNor.Tests.ExtensionTests;
using Message = TorsaNor.Foundation.Implementation.Message;

// The framework keeps its services and caches in static state, so tests must not run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TorsaNor.Tests
{
    public class FrameWorkTests
    {
        /// <summary>
        /// Every body is tagged Custom, so the wrapping and renderer checks can only be decided by
        /// the body's own class, not by the MessageType tag.
        /// </summary>
        private static Message Of(IMessageBody body) =>
            new Message { Body = new[] { new MessageBodyInformation(MessageType.Custom, body) } };

        private class OtherBody : IMessageBody { }

        [Fact]
        public void MessagesAreWrappedByTheKindOfTheirFirstBody()
        {
            Assert.IsType<TextMsg>(GlobalData.GetMessageToMsg(Of(new TextMessageBody("hi"))));
            Assert.IsType<ImageMsg>(GlobalData.GetMessageToMsg(Of(new ImageMessageBody())));
            Assert.IsType<FaceMsg>(GlobalData.GetMessageToMsg(Of(new FaceMessageBody(1))));
            Assert.IsType<FileMsg>(GlobalData.GetMessageToMsg(Of(new FileMessageBody())));
            Assert.IsType<TemplateMsg>(GlobalData.GetMessageToMsg(Of(new ActionCardTemplate())));
            // An unknown body and a message with no body both fall back to the base Msg<IMessage>;
            // only a null message gives null.
            Assert.IsType<Msg<IMessage>>(GlobalData.GetMessageToMsg(Of(new OtherBody())));
            Assert.IsType<Msg<IMessage>>(GlobalData.GetMessageToMsg(new Message()));
            Assert.Null(GlobalData.GetMessageToMsg(null));
            // History is shown without a status of its own, so a wrapped message counts as sent.
            Assert.Equal(MessageStatus.Success, GlobalData.GetMessageToMsg(new Message()).Status);
        }

        private class RendererProbe : ChatUIMessageRenderer
        {
            /// <summary>
            /// The base is given null; the probe exists only to reach the protected
            /// GetMessageRenderer.
            /// </summary>
            public RendererProbe() : base(null) { }
            public MessageRenderer For(IMessageBody body) => GetMessageRenderer(GlobalData.GetMessageToMsg(Of(body)));
        }

        [Fact]
        public void EachMessageKindAndTemplateGetsItsRenderer()
        {
            var probe = new RendererProbe();
            Assert.IsType<TextMessageRenderer>(probe.For(new TextMessageBody("hi")));
            Assert.IsType<ImageMessageRenderer>(probe.For(new ImageMessageBody()));
            Assert.IsType<FaceMessageRenderer>(probe.For(new FaceMessageBody(1)));
            Assert.IsType<FileMessageRenderer>(probe.For(new FileMessageBody()));
            Assert.IsType<CardMessageRenderer>(probe.For(new ActionCardTemplate()));
            Assert.IsType<WeiXinMessageRenderer>(probe.For(new DictionaryMessageTemplate()));
            Assert.IsType<ImageNotificationRenderer>(probe.For(new ImageNotificationTemplate()));
            // A plain TemplateBody whose id matches no loaded template gets the same fallback
            // renderer as an unknown body.
            Assert.IsType<UnloadedMessageRenderer>(probe.For(new TemplateBody { TemplateID = "poll" }));
            Assert.IsType<UnloadedMessageRenderer>(probe.For(new OtherBody()));
            // Renderers keep download state, so one key always gives the same renderer.
            Assert.Same(probe.For(new FileMessageBody()), probe.For(new FileMessageBody()));
        }

        private class PlugInPanel : Control, IApplicationPanel { }
        private interface IGreeter { }
        private class Greeter : IGreeter { }

        private class PlugIn : IApplication
        {
            public string Name => "plug-in";
            public System.Drawing.Image Icon => null;
            public ApplicationTypeEnum Type => ApplicationTypeEnum.App;

            public void Startup(IApplicationContainer container)
            {
                container.Register<IApplicationPanel, PlugInPanel>();
                container.Register<IGreeter, Greeter>();
            }
        }

        [Fact]
        public void StartupRegistersSettingsAndThePlugInsServices()
        {
            var services = new ServiceCollection();
            // The collection goes to the factory first, and the provider is built only after every
            // registration, since registrations made later would not reach an already built
            // provider.
            ServiceCollectionFactory.SetServiceCollection(services);
            services.Inject("http://127.0.0.1:5000", "key", "secret");
            services.Configuration(c => c.Host = "http://127.0.0.1:5001");
            services.EnabledApplication<PlugIn>();
            ServiceCollectionFactory.SetServiceProvider(services.BuildServiceProvider());

            var settings = SystemCommand.GetServices<IConfiguration>().ToArray();
            // Inject and Configuration each add one IConfiguration, returned in registration
            // order: the injected host with its key and secret, then the one set in the callback.
            Assert.Equal(new[] { "http://127.0.0.1:5000", "http://127.0.0.1:5001" }, settings.Select(x => x.Host));
            Assert.Equal("secret", settings[0].AccessSecret);
            Assert.IsType<PlugIn>(SystemCommand.GetService<IApplication>());
            Assert.IsType<Greeter>(SystemCommand.GetService<IGreeter>());
            // The panel registered in the plug-in's Startup surfaces as a custom panel captioned
            // with the plug-in's Name, whose builder returns a PlugInPanel.
            var entry = Configuration.CustomPanels.Single(x => x.Caption == "plug-in");
            Assert.IsType<PlugInPanel>(entry.OnBuildApplicationPanel());
        }

        /// <summary>
        /// An IM that only records its calls; the test answers the callbacks itself.
        /// </summary>
        private class RecordingIM : RealProxy
        {
            /// <summary>
            /// Every call in arrival order, with its arguments, so tests can pick out the callbacks
            /// that the code under test passed.
            /// </summary>
            public readonly List<IMethodCallMessage> Calls = new List<IMethodCallMessage>();
            /// <summary>What a call of this name (e.g. get_Status) returns; null when absent.</summary>
            public readonly Dictionary<string, object> Answers = new Dictionary<string, object>();
            /// <summary>
            /// RealProxy over the IM type: GetTransparentProxy gives an object castable to IM whose
            /// every member call lands in Invoke.
            /// </summary>
            public RecordingIM() : base(typeof(IM)) { }

            public override System.Runtime.Remoting.Messaging.IMessage Invoke(System.Runtime.Remoting.Messaging.IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                Calls.Add(call);
                // A missing answer leaves null as the return value; property reads are looked up
                // by accessor names such as get_UserID.
                Answers.TryGetValue(call.MethodName, out object answer);
                return new ReturnMessage(answer, null, 0, call.LogicalCallContext, call);
            }

            /// <summary>
            /// Takes the second argument of the latest call with that name; for the calls used
            /// here, an id followed by a callback, that argument is the callback.
            /// </summary>
            public object Callback(string method) => Calls.Last(x => x.MethodName == method).Args[1];
        }

        [Fact]
        public void ProfilesAndGroupsAreNeverNullAndFilledInPlace()
        {
            var im = new RecordingIM();
            var services = new ServiceCollection();
            services.AddSingleton((IM)im.GetTransparentProxy());
            ServiceCollectionFactory.SetServiceProvider(services.BuildServiceProvider());

            // Before any reply, the profile is a placeholder whose nickname is the requested id.
            var user = GlobalData.GetUserProfile("u1");
            Assert.Equal("u1", user.NickName);
            // The second lookup, with false, returns the same cached object and sends no new
            // request, so exactly one GetUserProfile call is recorded.
            Assert.Same(user, GlobalData.GetUserProfile("u1", false));
            Assert.Single(im.Calls, x => x.MethodName == "GetUserProfile");
            ((CommCallback<IUserProfile>)im.Callback("GetUserProfile"))(
                new CommCallbackEventArgs<IUserProfile>(0, "", new UserProfile { UserID = "u1", NickName = "Tom" }));
            // The reply is copied into the object already handed out, so the earlier reference
            // sees the new nickname.
            Assert.Equal("Tom", user.NickName);

            var group = GlobalData.GetGroupInfo("g1");
            Assert.Equal("g1", group.Name);
            ((CommCallback<IGroupDetailInfo>)im.Callback("GroupGetGroupInfo"))(
                new CommCallbackEventArgs<IGroupDetailInfo>(0, "", new Foundation.Group.Implementation.GroupDetailInfo { Id = "g1", Name = "Team", OwnerAccount = "u1" }));
            // The group placeholder is filled in the same way; fields the reply leaves unset, such
            // as the notice, stay null.
            Assert.Equal(("Team", "u1", (string)null), (group.Name, group.OwnerAccount, group.Notification));

            GlobalData.UpdateGroupInfo("g1");
            ((CommCallback<IGroupDetailInfo>)im.Callback("GroupGetGroupInfo"))(
                new CommCallbackEventArgs<IGroupDetailInfo>(0, "", new Foundation.Group.Implementation.GroupDetailInfo { Id = "g1", Notification = "hi" }));
            // The second reply carries no name, yet the name read back is still the group id while
            // the notice takes the new value.
            Assert.Equal(("g1", "hi"), (GlobalData.GetGroupInfo("g1").Name, GlobalData.GetGroupInfo("g1").Notification));
        }

        [Fact]
        public void TheOlderMainWindowPagesAfterAFailedFirstLoadAndShowsGroupSettingsOnlyToTheOwner()
        {
            var im = new RecordingIM();
            // Only get_Status and get_UserID have answers; every other IM call returns null.
            im.Answers["get_Status"] = LoginStatus.Logined;
            im.Answers["get_UserID"] = "zhangsan";
            var services = new ServiceCollection();
            services.AddSingleton((IM)im.GetTransparentProxy());
            ServiceCollectionFactory.SetServiceProvider(services.BuildServiceProvider());
            using (var form = new MainForm())
            {
                form.Initialization((IM)im.GetTransparentProxy());
                form.Show();
                // Returns the last argument of the latest call to the method, which is where these
                // IM calls take their callback.
                T Last<T>(string method) => (T)im.Calls.Last(x => x.MethodName == method).Args.Last();
                CommCallback<IMessage[]> Answer() => Last<CommCallback<IMessage[]>>("GetConversationMessage");
                ((IMainForm)form).OpenConversation("lisi", ConversationType.C2C);
                // A non-zero code with an empty list makes the first load fail.
                Answer()(new CommCallbackEventArgs<IMessage[]>(1, "busy", new IMessage[0]));
                // Asking for more after the failed first load shows what the server sends.
                var chat = Field<ChatUI>(form, "chatUI1");
                var older = Of(new TextMessageBody("older"));
                older.Sender = "lisi";
                // Asking for more after the failure sends a new GetConversationMessage request,
                // answered here with one older message.
                Call(form, "chatUI1_LoadMoreNews", chat, EventArgs.Empty);
                Answer()(new CommCallbackEventArgs<IMessage[]>(0, "", new IMessage[] { older }));
                Assert.Equal("older", chat.MsgCollection.Single().ToString());

                // Back on the message tab, a one-to-one chat offers no group settings.
                Call(form, "pageControl1_ItemClick", null, new PageControlItemEventArgs(Field<PageControl>(form, "pageControl1").items[0]));
                // label7 is the group-settings entry, hidden for a one-to-one chat.
                Assert.False(Field<Label>(form, "label7").Visible);

                // A refresh rebuilds the list and leaves nothing selected; asking for more then asks nothing.
                Call(form, "label9_Click", null, EventArgs.Empty);
                Last<CommCallback<IFriendProfile[]>>("FriendshipGetFriendProfileList")(new CommCallbackEventArgs<IFriendProfile[]>(0, "", new IFriendProfile[0]));
                Last<CommCallback<IGroupBaseInfo[]>>("GroupGetJoinedGroupList")(new CommCallbackEventArgs<IGroupBaseInfo[]>(0, "", new IGroupBaseInfo[0]));
                Last<CommCallback<IConversation[]>>("GetConversation")(new CommCallbackEventArgs<IConversation[]>(0, "", new IConversation[0]));
                // The count is taken after the rebuild, so any request from the next LoadMoreNews
                // would raise it.
                int asked = im.Calls.Count(x => x.MethodName == "GetConversationMessage");
                Call(form, "chatUI1_LoadMoreNews", chat, EventArgs.Empty);
                Assert.Equal(asked, im.Calls.Count(x => x.MethodName == "GetConversationMessage"));
            }
        }

        [Fact]
        public void ConversationChangesAreAnnouncedOnceAndStartWithoutPanel()
        {
            var list = new ConversationUI();
            Conversation a = new Conversation { Id = "a" }, b = new Conversation { Id = "b" };
            list.ConversationCollection.AddRange(new[] { a, b });
            int raised = 0;
            list.SelectConversationChange += (s, e) => raised++;
            // Assigning the same conversation twice raises the event once, so a, a, b gives two
            // events.
            list.SelectConversation = a;
            list.SelectConversation = a;
            list.SelectConversation = b;
            Assert.Equal(2, raised);

            var args = new ConversationChangeEventArgs { Panel = new Control() };
            Control shown = null;
            EventHandler<ConversationChangeEventArgs> handler = (s, e) => shown = e.Panel;
            Configuration.ConversationChange += handler;
            // The args carry a panel; the assertion only checks that the handler never sees that
            // panel.
            Configuration.OnConversationChange(args);
            Configuration.ConversationChange -= handler;
            Assert.Null(shown);
        }

        [Fact]
        public void DrawnListsStripsAndScrollBarsAnswerWhereTheyDraw()
        {
            void Paint(Control c) { using (var g = c.CreateGraphics()) ExtensionTests.Call(c, "OnPaint", new PaintEventArgs(g, c.ClientRectangle)); }
            // Reads ScrollControl's private scroll offset by reflection: the vertical field unless
            // another name is given.
            int Scrolled(ScrollControl c, string name = "vertical_scroll_value") => (int)typeof(ScrollControl).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(c);
            MouseEventArgs At(int x, int y) => new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);

            using (var form = new Form { ShowInTaskbar = false })
            {
                // Ten rows of 20 in a list 100 high: rows 0 to 4 show.
                var list = new TorsaNor.FrameWork.WinUI.ListBox { Bounds = new Rectangle(0, 0, 100, 100) };
                var wide = new ScrollControl { Bounds = new Rectangle(0, 100, 100, 60), AutoScrollMinSize = new Size(400, 0) };
                var strip = new ChatToolStrip { Bounds = new Rectangle(0, 160, 150, 33) };
                var ok = new Button { Top = 200 };
                bool accepted = false;
                ok.Click += (s, e) => accepted = true;
                form.Controls.AddRange(new Control[] { list, wide, strip, ok });
                form.AcceptButton = ok;
                form.Show();
                for (int i = 0; i < 10; i++) list.Items.Add(i);

                // A selection before the first paint; Down past the last shown row scrolls it into view.
                list.SelectedItem = list.Items[3];
                Paint(list);
                ExtensionTests.Call(list, "ProcessDialogKey", Keys.Down);
                ExtensionTests.Call(list, "ProcessDialogKey", Keys.Down);
                Assert.Equal((object)5, list.SelectedItem);
                // Row 5 covers 100 to 120 of the 200 pixels of content; bringing its bottom to the
                // edge of the 100-pixel view needs an offset of 120 − 100 = 20.
                Assert.Equal(20, Scrolled(list));
                // At the bottom (rows 5 to 9 shown) choosing a shown row keeps the scroll.
                ExtensionTests.Call(list, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 0, 0, -120));
                Paint(list);
                list.SelectedItem = list.Items[6];
                // Row 6 covers 120 to 140, which at offset 100 is shown at 20 to 40, so no scroll
                // is needed.
                Assert.Equal(100, Scrolled(list));
                // An equal number selects its row and scrolls to it, and Up goes on from there.
                list.SelectedItem = 2;
                Assert.Equal(40, Scrolled(list));
                Paint(list);
                ExtensionTests.Call(list, "ProcessDialogKey", Keys.Up);
                Assert.Equal((object)1, list.SelectedItem);
                // Enter reaches the form's accept button.
                ExtensionTests.Call(list, "ProcessDialogKey", Keys.Enter);
                Assert.True(accepted);
                // A press on the track above the thumb (drawn in the right 9 pixels) pages up.
                Paint(list);
                // x 95 lies in the right 9-pixel bar, and y 5 is above the thumb at offset 40, so
                // the page goes back to 0.
                ExtensionTests.Call(list, "OnMouseDown", At(95, 5));
                Assert.Equal(0, Scrolled(list));
                // A press on the bottom track right of the thumb pages right.
                Paint(wide);
                // The control is 60 high, so y 54 hits the bottom bar; with 400 of content in a
                // 100-wide view, the offset moves from 0 to one view width.
                ExtensionTests.Call(wide, "OnMouseDown", At(80, 54));
                Assert.Equal(100, Scrolled(wide, "horizontal_scroll_value"));

                // An icon taken off the strip no longer answers where it was drawn.
                foreach (var name in new[] { "a", "b" })
                    strip.items.Add(new ChatToolStrip.Item { Name = name, Default = new Bitmap(16, 16) });
                Paint(strip);
                // The second icon is removed between paints, so the repaint must drop its old hit
                // area.
                strip.items.RemoveAt(1);
                Paint(strip);
                ChatToolStrip.Item clicked = null;
                strip.ItemClick += (s, e) => clicked = e.Item;
                // x 44 is where the removed icon was drawn; x 16 lies on the first icon.
                ExtensionTests.Call(strip, "OnMouseDown", At(44, 19));
                Assert.Null(clicked);
                ExtensionTests.Call(strip, "OnMouseDown", At(16, 19));
                Assert.Equal("a", clicked?.Name);
            }
        }
    }
}
