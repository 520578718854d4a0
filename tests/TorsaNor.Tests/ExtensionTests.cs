using System;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Extensions.DependencyInjection;
using TorsaNor.Foundation;
using TorsaNor.Foundation.Implementation;
using TorsaNor.FrameWork;
using TorsaNor.FrameWork.WinUI;
using TorsaNor.Template.SignalR;
using TorsaNor.Template.Todo;
using Xunit;
using static TorsaNor.Tests.ImServerFixture;
using IM = TorsaNor.Template.SignalR.IM;

namespace TorsaNor.Tests
{
    /// <summary>
    /// IExtension and IHttpApi as a host or plug-in calls them, in the container the start program builds.
    /// </summary>
    [Collection("server")]
    public class ExtensionTests
    {
        private readonly ImServerFixture server;

        public ExtensionTests(ImServerFixture server) => this.server = server;

        /// <summary>
        /// The services as the start program registers them (a fresh start: no earlier plug-in panels),
        /// with <paramref name="user"/>'s IM logged in to the stand-in.
        /// </summary>
        internal static IM Start(ImServerFixture server, string user, Action<IServiceCollection> more = null)
        {
            var services = new ServiceCollection();
            ServiceCollectionFactory.SetServiceCollection(services);
            Configuration.CustomPanels.Clear();
            services.Configuration(c => { c.Host = server.Address; c.AccessKey = server.AccessKey; c.AccessSecret = server.AccessSecret; });
            var im = server.Login(user);
            services.AddSingleton<Foundation.IM>(im);
            services.AddWinUI();
            services.EnabledApplication<TodoApplication>();
            more?.Invoke(services);
            ServiceCollectionFactory.SetServiceProvider(services.BuildServiceProvider());
            return im;
        }

        /// <summary>A private field of a window or panel, as its own handlers see it.</summary>
        internal static T Field<T>(object o, string name) => (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

        /// <summary>Calls a private handler of a window or panel, as its event would.</summary>
        internal static void Call(object o, string name, params object[] args) => o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);

        /// <summary>Pumps the UI thread until the condition holds (at most 20 s).</summary>
        internal static void Until(Func<bool> condition)
        {
            for (var start = DateTime.Now; !condition(); Thread.Sleep(20))
            {
                Assert.True(DateTime.Now - start < TimeSpan.FromSeconds(20), "timed out");
                Application.DoEvents();
            }
        }

        /// <summary>Answers the contact picker in place of a user.</summary>
        private class Picker : IUserSelect
        {
            public DialogResult Result = DialogResult.OK;
            public IContacts[] Chosen;
            public void Init(bool isContainGroup, IContacts[] contacts = null) { }
            public DialogResult Open(out IContacts[] select_users)
            {
                select_users = Chosen;
                return Result;
            }
        }

        [Fact]
        public void ShareSendsToEachChosenUserAndGroupAndNothingOnCancel()
        {
            var picker = new Picker
            {
                Chosen = new IContacts[]
                {
                    new ContactItem { Id = "wangwu", Type = ContactsType.Friend },
                    new ContactItem { Id = "team", Type = ContactsType.Group },
                    new ContactItem { Id = "bot", Type = ContactsType.Robot },
                }
            };
            var im = Start(server, "zhangsan", s => s.AddSingleton<IUserSelect>(picker));
            var inbox = Inbox(server.Login("wangwu"));
            // The main form handles the sends as in the program; once it exists this thread has a UI
            // context, so the waits on the server come before it.
            IMServiceCore.Initialization(im);
            var extension = new IExtension();

            extension.Share("周报已交");
            Assert.Equal(new[] { "team", "zhangsan" }, new[] { Take(inbox), Take(inbox) }.Select(m => m.ConvId).OrderBy(x => x));
            picker.Result = DialogResult.Cancel;
            extension.Share("不发");
            picker.Result = DialogResult.OK;
            picker.Chosen = picker.Chosen.Take(1).ToArray();
            extension.Share(new ActionCardTemplate { Title = "审批" });
            // The next message is the card: the cancelled share sent nothing.
            Assert.Equal("审批", ((ActionCardTemplate)Take(inbox).Body[0].Content).Title);
        }

        [Fact]
        public void NotificationsFollowUnreadAndOpenConversationSelectsIt()
        {
            var im = Start(server, "zhangsan");
            var peer = server.Login("zhaoliu");
            peer.MsgSending += (s, e) => e.Callback = x => { };
            IMServiceCore.Initialization(im);
            var extension = new IExtension();
            bool? unread = null;
            extension.EnabledNotification();
            extension.EnabledNotification(SystemIcons.Application);
            extension.EnabledNotification(new Bitmap(16, 16));
            extension.EnabledNotification(new Control());
            extension.EnabledNotification(x => unread = x);

            Until(() => unread == false);
            peer.SendMsg("zhangsan", ConversationType.C2C, "在吗");
            Until(() => unread == true);
            extension.OpenConversation("zhaoliu", ConversationType.C2C);
            Assert.Equal("zhaoliu", IMApp.MainForm.SelectConversation.Id);
            Until(() => unread == false);
        }

        [Fact]
        public void HttpApiSyncsTheDirectoryAndThrowsWhenRefused()
        {
            var im = Start(server, "lisi");
            IHttpApi api = new HttpApi();
            string Nick() => Wait<CommCallbackEventArgs<IUserProfile[]>>(done => im.GetAllUserProfile(x => done(x))).ReturenValue.Single(u => u.UserID == "zhaoliu").NickName;

            api.MemberSync(new UserProfileEty { UserID = "zhaoliu", NickName = "老赵" });
            Assert.Equal("老赵", Nick());
            api.MemberSync("[{\"UserID\":\"zhaoliu\",\"NickName\":\"赵六\"}]");
            Assert.Equal("赵六", Nick());
            api.DepartmentSync("[{\"deptID\":\"ops\",\"name\":\"运维部\",\"parentID\":\"hq\"}]");
            var ops = Wait<CommCallbackEventArgs<IDepartmentItem[]>>(done => im.GetDepartmentCollection(x => done(x))).ReturenValue.Single(d => d.Id == "ops");
            Assert.Equal(("运维部", "hq"), (ops.Name, ops.ParentID));

            im.AccessSecret = "wrong";
            var refused = Assert.Throws<Exception>(() => api.MemberSync("[]"));
            Assert.Equal(HttpStatusCode.Unauthorized, ((HttpWebResponse)((WebException)refused.InnerException).Response).StatusCode);
        }
    }
}
