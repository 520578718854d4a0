/*
 * Exercises the SignalR IM client directly, without a window. Each test logs users into the
 * fixture server, sends through one client and checks the other's inbox or answers. It covers text
 * and rich messages, attachments, message paging and keyword history, groups, the directory and
 * profiles, and refused calls. Results come through callbacks, so calls are wrapped by Wait or
 * Send and received messages are read with Take. Refusing and Thrown serve the failure cases:
 * Refusing answers every HTTP request with code 500, and Thrown records exceptions the client
 * raises from async void methods by giving them a synchronization context that catches what is
 * posted to it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.SignalR.Client;
using TorsaNor.Foundation;
using TorsaNor.Foundation.Implementation;
using Xunit;
using static TorsaNor.Tests.ImServerFixture;

namespace TorsaNor.Tests
{
    /// <summary>
    /// 003's IM end to end against the stand-in server. Each test talks in its own conversation,
    /// so they do not depend on each other's messages.
    /// </summary>
    [Collection("server")]
    public class SignalRImTests
    {
        /// <summary>
        /// Shared with the other classes in the "server" collection, whose tests do not run in
        /// parallel with these.
        /// </summary>
        private readonly ImServerFixture server;

        public SignalRImTests(ImServerFixture server) => this.server = server;

        [Fact]
        public void MessagesReachThePeerWithTheConversationUntilRead()
        {
            var a = server.Login("zhangsan");
            var b = server.Login("lisi");
            var inbox = Inbox(b);

            Assert.Equal(0, Send(a, () => a.SendMsg("lisi", ConversationType.C2C, "下午开会")).Code);
            var m = Take(inbox);
            // In a one-to-one chat the receiver's conversation ID is the sender's ID, and the
            // message is not marked as sent by itself.
            Assert.Equal(("zhangsan", "zhangsan", false, "下午开会"), (m.ConvId, m.Sender, m.IsFromSelf, m.ToString()));
            // The server time has to fall within one minute of the local clock.
            Assert.InRange(m.ServerTime, DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            var conv = Wait<CommCallbackEventArgs<IConversation[]>>(done => b.GetConversation(x => done(x))).ReturenValue.Single(c => c.Id == "zhangsan");
            // The conversation shows one unread message, and that message is its last one.
            Assert.Equal((ConversationType.C2C, 1L, "下午开会"), (conv.Type, conv.UnReadNum, conv.LastMsg.ToString()));

            Send(a, () => a.SendFaceMsg("lisi", ConversationType.C2C, 5));
            var face = Take(inbox).Body[0];
            // The face index 5 sent comes back unchanged in the body's ElemIndex.
            Assert.Equal((MessageType.Face, 5), (face.MsgElem, ((IFaceMessageBody)face.Content).ElemIndex));
            Send(a, () => a.SendTemplate("lisi", ConversationType.C2C, new ActionCardTemplate { Title = "审批" }));
            var card = Take(inbox).Body[0];
            // The template arrives as an ActionCardTemplate that keeps its Title.
            Assert.Equal((MessageType.Template, "审批"), (card.MsgElem, ((ActionCardTemplate)card.Content).Title));

            Assert.Equal(0, Wait<CommCallbackEventArgs>(done => b.MsgReportReaded("zhangsan", ConversationType.C2C, x => done(x))).Code);
            // Reporting the conversation read sets its unread count on the server back to 0.
            Assert.Equal(0, Wait<CommCallbackEventArgs<IConversation[]>>(done => b.GetConversation(x => done(x))).ReturenValue.Single(c => c.Id == "zhangsan").UnReadNum);
        }

        [Fact]
        public void PictureAndFileAreUploadedAndDownloadable()
        {
            var a = server.Login("lisi");
            var b = server.Login("wangwu");
            var inbox = Inbox(b);
            // A fresh directory under the temp path holds the three files and is deleted with them
            // in the finally block.
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            string pic = Path.Combine(dir, dir.GetHashCode() + ".png"), txt = Path.Combine(dir, "报告.txt"), big = Path.Combine(dir, "big.bin");
            try
            {
                // For a 400×300 picture, the shorter side 300 maps to 198, a factor of 0.66, so
                // the width becomes 400 × 0.66 = 264.
                using (var bmp = new Bitmap(400, 300)) bmp.Save(pic, ImageFormat.Png);
                File.WriteAllText(txt, "季度报告");
                // This file is one byte over 28 MB: 28 × 1024 × 1024 + 1 = 29,360,129 bytes.
                using (var fs = File.Create(big)) fs.SetLength(28L * 1024 * 1024 + 1);

                Assert.Equal(0, Send(a, () => a.SendPic("wangwu", ConversationType.C2C, pic)).Code);
                var image = (IImageMessageBody)Take(inbox).Body[0].Content;
                // The shorter side is pinned to 198 and the other scaled alike.
                Assert.Equal((264, 198), (image.ThumbPicWidth, image.ThumbPicHeight));
                // The original's download returns exactly the bytes of the saved file.
                Assert.Equal(File.ReadAllBytes(pic), new WebClient().DownloadData(b.GetAttachmentUri(image.OrigUrl)));

                Assert.Equal(0, Send(a, () => a.SendFile("wangwu", ConversationType.C2C, txt)).Code);
                var file = Take(inbox).Body.Single();
                var body = (IFileMessageBody)file.Content;
                // The file body carries the local file name and its length in bytes.
                Assert.Equal((MessageType.File, Path.GetFileName(txt), new FileInfo(txt).Length), (file.MsgElem, body.FileName, body.FileSize));
                Assert.Equal(File.ReadAllBytes(txt), new WebClient().DownloadData(b.GetAttachmentUri(body.Url)));

                // An upload the server refuses fails the message; nothing is sent without its file.
                using (Refusing(out var refusing))
                {
                    // Only the server address is switched, to the listener that refuses every
                    // call, and it is set back before the listener is disposed.
                    a.ServerAddress = refusing;
                    // The picture send is wrapped in Thrown so an exception from its async path
                    // does not escape, and the callback still reports code 500.
                    Assert.Equal(500, Send(a, () => Thrown(() => a.SendPic("wangwu", ConversationType.C2C, pic))).Code);
                    Assert.Equal(500, Send(a, () => a.SendFile("wangwu", ConversationType.C2C, txt)).Code);
                    a.ServerAddress = server.Address;
                }

                var refused = Wait<CommCallbackEventArgs<IMessage>>(done => a.SendFile("wangwu", ConversationType.C2C, big, x => done(x)));
                // The file one byte over 28 MB is refused with code 7005 through the callback.
                Assert.Equal(7005, refused.Code);
            }
            finally
            {
                // Deleted recursively, so the directory goes along with the files inside it.
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void RecentMessagesPageBackAndHistoryPagesByKeyword()
        {
            var a = server.Login("wangwu");
            var b = server.Login("zhaoliu");
            for (int i = 1; i <= 25; i++)
                Send(a, () => a.SendMsg("zhaoliu", ConversationType.C2C, $"第{i}条"));

            var recent = Wait<CommCallbackEventArgs<IMessage[]>>(done => b.GetConversationMessage("wangwu", ConversationType.C2C, x => done(x))).ReturenValue;
            // A first load returns the newest 20 of the 25 messages, oldest first, which are
            // numbers 6 to 25.
            Assert.Equal(Enumerable.Range(6, 20).Select(i => $"第{i}条"), recent.Select(x => x.ToString()));
            // Paging from the oldest loaded message with a count of 20 returns only the 5 messages
            // left, numbers 1 to 5.
            var older = Wait<CommCallbackEventArgs<IMessage[]>>(done => b.GetConversationMessage("wangwu", ConversationType.C2C, recent[0], 20, x => done(x))).ReturenValue;
            Assert.Equal(Enumerable.Range(1, 5).Select(i => $"第{i}条"), older.Select(x => x.ToString()));

            var last = Wait<CommCallbackEventArgs<LoadHistoryingEventArgs>>(done => b.GetLoadHistory("wangwu", ConversationType.C2C, "条", -1, x => done(x))).ReturenValue;
            // The keyword matches all 25 messages, which makes 2 pages of 20. Page -1 picks the
            // last page, which holds 21 to 25 and starts at 21.
            Assert.Equal((2, "第21条"), (last.Pages, last.Messages.First().ToString()));
            var twos = Wait<CommCallbackEventArgs<LoadHistoryingEventArgs>>(done => b.GetLoadHistory("wangwu", ConversationType.C2C, "2", 1, x => done(x))).ReturenValue;
            // "2" matches numbers 2, 12 and 20 to 25, which is 8 messages and fits on one page.
            Assert.Equal((1, 8), (twos.Pages, twos.Messages.Count()));
        }

        [Fact]
        public void GroupLifecycle()
        {
            var owner = server.Login("zhangsan");
            var lisi = server.Login("lisi");
            IGroupDetailInfo Info() => Wait<CommCallbackEventArgs<IGroupDetailInfo>>(done => owner.GroupGetGroupInfo("weekly", x => done(x))).ReturenValue;
            string[] Members() => Wait<CommCallbackEventArgs<IGroupMemberInfo[]>>(done => owner.GroupGetMemberInfoList("weekly", x => done(x))).ReturenValue.Select(x => x.UserID).ToArray();
            string[] Joined(Template.SignalR.IM im) => Wait<CommCallbackEventArgs<IGroupBaseInfo[]>>(done => im.GroupGetJoinedGroupList(x => done(x))).ReturenValue.Select(x => x.Id).ToArray();

            var created = Wait<CommCallbackEventArgs<IGroupDetailInfo>>(done => owner.GroupCreate("weekly", "周报群", "每周汇报", x => done(x))).ReturenValue;
            // The creator becomes the owner and is the group's only member.
            Assert.Equal(("zhangsan", 1), (created.OwnerAccount, created.MemberNum));
            owner.GroupInviteMember("weekly", new[] { "lisi", "wangwu" });
            owner.GroupAddMember("weekly", new[] { "zhaoliu" });
            owner.GroupDeleteMember("weekly", new[] { "wangwu" });
            // The invite, the add and the removal leave the owner, the invited member who stayed
            // and the added member, in that order.
            Assert.Equal(new[] { "zhangsan", "lisi", "zhaoliu" }, Members());
            // The owner, listed first, holds the GroupManager role.
            Assert.Equal(GroupMemberRole.GroupManager, Wait<CommCallbackEventArgs<IGroupMemberInfo[]>>(done => owner.GroupGetMemberInfoList("weekly", x => done(x))).ReturenValue[0].MemberRole);
            // Only the removed user can still be added, because the other three of the four users
            // are members.
            Assert.Equal(new[] { "wangwu" }, Wait<CommCallbackEventArgs<IUserProfile[]>>(done => owner.AddibleMemberList("weekly", x => done(x))).ReturenValue.Select(x => x.UserID));

            owner.GroupModifyGroupInfo("weekly", ModifyGroupInfoEnum.Name, "周报");
            owner.GroupModifyGroupInfo("weekly", ModifyGroupInfoEnum.Announcement, "周五交");
            var info = Info();
            // Name and announcement change while the intro set at creation stays; the count is the
            // 3 members.
            Assert.Equal(("周报", "周五交", "每周汇报", 3), (info.Name, info.Notification, info.Intro, info.MemberNum));

            var inbox = Inbox(lisi);
            Send(owner, () => owner.SendMsg("weekly", ConversationType.Group, "大家好"));
            var m = Take(inbox);
            Assert.Equal(("weekly", ConversationType.Group, "大家好"), (m.ConvId, m.ConvType, m.ToString()));

            Assert.Contains("weekly", Joined(lisi));
            lisi.GroupQuit("weekly");
            // After quitting, the list holds only "team", a group this user belongs to on the
            // fixture.
            Assert.Equal(new[] { "team" }, Joined(lisi));

            Assert.Equal(0, Wait<CommCallbackEventArgs>(done => owner.GroupDelete("weekly", x => done(x))).Code);
            // Fetching a deleted group answers with a nonzero code.
            Assert.NotEqual(0, Wait<CommCallbackEventArgs<IGroupDetailInfo>>(done => owner.GroupGetGroupInfo("weekly", x => done(x))).Code);

            // A typed group ID may hold '&' or a space; it goes in the query as one value.
            Wait<CommCallbackEventArgs<IGroupDetailInfo>>(done => owner.GroupCreate("R&D 1", "研发", "", x => done(x)));
            Assert.Equal("研发", Wait<CommCallbackEventArgs<IGroupDetailInfo>>(done => owner.GroupGetGroupInfo("R&D 1", x => done(x))).ReturenValue?.Name);
            Assert.Equal(0, Wait<CommCallbackEventArgs>(done => owner.GroupDelete("R&D 1", x => done(x))).Code);
        }

        [Fact]
        public void DirectoryProfilesAndMemberUpdate()
        {
            var im = server.Login("zhaoliu");
            var depts = Wait<CommCallbackEventArgs<IDepartmentItem[]>>(done => im.GetDepartmentCollection(x => done(x))).ReturenValue;
            // The dev department's parent is hq.
            Assert.Equal("hq", depts.Single(d => d.Id == "dev").ParentID);
            Assert.Equal(new[] { "zhangsan", "lisi" }, Wait<CommCallbackEventArgs<IUserProfile[]>>(done => im.GetDepartmentMember("dev", x => done(x))).ReturenValue.Select(x => x.UserID));
            // Only the logged-in user belongs to no department.
            Assert.Equal(new[] { "zhaoliu" }, Wait<CommCallbackEventArgs<IUserProfile[]>>(done => im.UnjoinedMemberList(x => done(x))).ReturenValue.Select(x => x.UserID));

            var friends = Wait<CommCallbackEventArgs<IFriendProfile[]>>(done => im.FriendshipGetFriendProfileList(x => done(x))).ReturenValue;
            Assert.Equal(new[] { "zhangsan", "lisi", "wangwu" }, friends.Select(x => x.UserID));
            Assert.Equal("李四", friends[1].UserProfile.NickName);
            var profiles = Wait<CommCallbackEventArgs<IUserProfile[]>>(done => im.ProfileGetUserProfileList(new[] { "lisi", "wangwu" }, x => done(x))).ReturenValue;
            Assert.Equal(new[] { "李四", "王五" }, profiles.Select(x => x.NickName));

            // A null callback is accepted here.
            im.ModifyUserInfo("zhaoliu", new Dictionary<string, object> { ["NickName"] = "小赵" }, null);
            Assert.Equal("小赵", Wait<CommCallbackEventArgs<IUserProfile>>(done => im.GetUserProfile("zhaoliu", x => done(x))).ReturenValue.NickName);
            // The profile list covers all four users.
            Assert.Equal(4, Wait<CommCallbackEventArgs<IUserProfile[]>>(done => im.GetAllUserProfile(x => done(x))).ReturenValue.Length);

            // A face over 256 KB is shrunk before it is uploaded.
            var face = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".bmp");
            using (var bmp = new Bitmap(300, 300, PixelFormat.Format24bppRgb)) bmp.Save(face, ImageFormat.Bmp);
            try
            {
                Assert.Equal(0, Wait<CommCallbackEventArgs>(done => im.ModifyUserFace("zhaoliu", face, x => done(x))).Code);
                var url = Wait<CommCallbackEventArgs<IUserProfile>>(done => im.GetUserProfile("zhaoliu", x => done(x))).ReturenValue.FaceUrl;
                // The uploaded face has to be non-empty and no larger than 262,144 bytes.
                Assert.InRange(new WebClient().DownloadData(im.GetAttachmentUri(url)).Length, 1, 256 * 1024);
            }
            finally
            {
                File.Delete(face);
                // The face URL is reset so other tests see the profile without this face.
                im.ModifyUserInfo("zhaoliu", new Dictionary<string, object> { ["FaceUrl"] = null }, null);
            }
        }

        [Fact]
        public void RefusalsRepeatLoginAndLogout()
        {
            // With no AccessSecret, Login raises ArgumentNullException from its async path, which
            // Thrown catches.
            var im = new Template.SignalR.IM { ServerAddress = server.Address, AccessKey = server.AccessKey };
            Assert.IsType<ArgumentNullException>(Thrown(() => im.Login("zhaoliu")));
            // Before login the call throws exactly Exception, since Assert.Throws does not accept
            // subtypes.
            Assert.Throws<Exception>(() => im.GetAllUserProfile(x => { }));
            im.AccessKey = null;
            im.AccessSecret = server.AccessSecret;
            // A missing AccessKey is refused the same way as a missing secret.
            Assert.IsType<ArgumentNullException>(Thrown(() => im.Login("zhaoliu")));
            // A server that rejects the connection answers through the callback.
            var rejected = new Template.SignalR.IM { ServerAddress = server.Address, AccessKey = server.AccessKey, AccessSecret = "wrong" };
            Assert.NotEqual(0, Wait<CommCallbackEventArgs>(done => Thrown(() => rejected.Login("zhaoliu", x => done(x)))).Code);
            // After the rejection the status is left at NotLoggedIn.
            Assert.Equal(LoginStatus.NotLoggedIn, rejected.Status);

            var first = server.Login("zhaoliu");
            // Whitespace-only text is refused with an exception, which Thrown returns so its
            // message can be checked.
            Assert.Equal("不能发送空消息", Thrown(() => first.SendMsg("lisi", ConversationType.C2C, "  ")).Message);
            Template.SignalR.IM second = null;
            Wait<bool>(done =>
            {
                // The handler is attached before the second login of the same user, so the kick it
                // causes is not missed.
                first.KickedOffline += (s, e) => done(true);
                second = server.Login("zhaoliu");
            });
            // The session that was kicked goes to OffIine rather than NotLoggedIn.
            Assert.Equal(LoginStatus.OffIine, first.Status);
            // The callback comes once the connection has stopped.
            Assert.Equal((0, HubConnectionState.Disconnected), Wait<(int, HubConnectionState)>(done => second.Logout(x => done((x.Code, ExtensionTests.Field<HubConnection>(second, "connection").State)))));
            // Logging out leaves the second session at NotLoggedIn.
            Assert.Equal(LoginStatus.NotLoggedIn, second.Status);
        }

        /// <summary>A server at <paramref name="address"/> that answers every call with code 500 and no data.</summary>
        private static HttpListener Refusing(out string address)
        {
            address = ImServerFixture.FreeAddress();
            var listener = new HttpListener();
            // An HttpListener prefix must end with '/'.
            listener.Prefixes.Add(address + "/");
            listener.Start();
            // Ends with the exception GetContext throws once the listener is closed.
            Task.Run(() =>
            {
                while (true)
                {
                    var context = listener.GetContext();
                    // The request body is read to the end before the reply, so an upload in
                    // progress finishes sending.
                    context.Request.InputStream.CopyTo(Stream.Null);
                    // Disposing the writer closes the response stream, which ends the response.
                    using (var writer = new StreamWriter(context.Response.OutputStream))
                        writer.Write("{\"Code\":500,\"Message\":\"存储已满\",\"Data\":null}");
                }
            });
            // Disposing the returned listener closes it, which stops the loop above.
            return listener;
        }

        /// <summary>Runs a call with a context that catches what an async void method throws, and returns it.</summary>
        private static Exception Thrown(Action call)
        {
            var old = SynchronizationContext.Current;
            var catcher = new Catcher();
            SynchronizationContext.SetSynchronizationContext(catcher);
            // The previous context is restored even if the call throws synchronously, and such an
            // exception still propagates to the caller.
            try { call(); }
            finally { SynchronizationContext.SetSynchronizationContext(old); }
            // This is null when nothing posted to the context threw; if several posts threw, only
            // the last exception is kept.
            return catcher.Error;
        }

        private class Catcher : SynchronizationContext
        {
            public Exception Error;
            /// <summary>
            /// Post runs the callback at once on the posting thread, so the exception an async void
            /// method posts to its captured context ends up in Error.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state)
            {
                try { d(state); }
                catch (Exception e) { Error = e; }
            }
        }
    }
}
