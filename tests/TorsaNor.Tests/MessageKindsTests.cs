using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Extensions.DependencyInjection;
using TorsaNor.Foundation;
using TorsaNor.Foundation.Agent;
using TorsaNor.Foundation.Implementation;
using TorsaNor.FrameWork;
using TorsaNor.FrameWork.WinUI;
using Xunit;
using static TorsaNor.Tests.ExtensionTests;
using static TorsaNor.Tests.ImServerFixture;

namespace TorsaNor.Tests
{
    /// <summary>
    /// Emoji, picture and file sending from the chat, every message kind drawn by its renderer, and
    /// the history window, against the stand-in server.
    /// </summary>
    [Collection("server")]
    public class MessageKindsTests
    {
        private readonly ImServerFixture server;

        public MessageKindsTests(ImServerFixture server) => this.server = server;

        private static void Paint(ChatUI chat) => Shot(chat).Dispose();

        /// <summary>A chat view of these messages, with the senders' profiles as the program supplies them.</summary>
        private static ChatUI View(int height, IEnumerable<IMessage> messages)
        {
            var view = new ChatUI { Size = new Size(600, height) };
            view.LoadUserInfoing += (s, e) => e.User = GlobalData.GetUserProfile(e.UserId);
            view.MsgCollection.AddRange(messages.Select(GlobalData.GetMessageToMsg));
            return view;
        }

        /// <summary>The chat view as drawn on screen.</summary>
        private static Bitmap Shot(ChatUI chat)
        {
            var bitmap = new Bitmap(chat.Width, chat.Height);
            chat.DrawToBitmap(bitmap, new Rectangle(Point.Empty, chat.Size));
            return bitmap;
        }

        /// <summary>For each pixel row of <paramref name="r"/>, whether anything darker than the grey of dividers and borders is drawn in it.</summary>
        private static bool[] Ink(Bitmap shot, Rectangle r) => Enumerable.Range(r.Top, r.Height).Select(y => Enumerable.Range(r.Left, r.Width).Any(x => shot.GetPixel(x, y).R < 200)).ToArray();

        /// <summary>How many pixel rows hold ink when <paramref name="text"/> is drawn whole, as the chat view draws it, wrapped in a box <paramref name="width"/> wide.</summary>
        private static int TextInk(string text, int width, Color color)
        {
            using (var bitmap = new Bitmap(width, 200))
            using (var g = Graphics.FromImage(bitmap))
            using (var font = new Font("微软雅黑", 10.5f))
            using (var brush = new SolidBrush(color))
            {
                g.Clear(Color.White);
                g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
                g.DrawString(text, font, brush, new RectangleF(0, 0, width, 200));
                return Ink(bitmap, new Rectangle(0, 0, width, 200)).Count(x => x);
            }
        }

        private static void Click(ChatUI chat, Rectangle r) => Call(chat, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, r.X + r.Width / 2, r.Y + r.Height / 2, 0));

        private static Rectangle Drawn(ChatUI chat, IMsg msg) => Field<Dictionary<IMsg, Rectangle>>(chat, "_msgCollectionRectangle")[msg];

        /// <summary>The main window shown over <paramref name="im"/> with the conversation opened and loaded, and its chat view.</summary>
        private Form Open(Foundation.IM im, string conversation, ConversationType type, out ConversationPanel panel, out ChatUI chat)
        {
            IMServiceCore.Initialization(im);
            var form = (Form)IMApp.MainForm;
            form.Show();
            panel = (ConversationPanel)form.Controls.Find("Conversation", true).Single();
            var view = chat = Field<ChatUI>(panel, "chatUI1");
            IMApp.MainForm.OpenConversation(conversation, type);
            Until(() => !Field<bool>(view, "loading"));
            return form;
        }

        [Fact]
        public void EmojiPictureAndFileGoOutSendingThenSentAndThePeerOpensThePicture()
        {
            var inbox = Inbox(server.Login("wangwu"));
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
            string pic = Path.Combine(dir, dir.GetHashCode() + ".png"), txt = Path.Combine(dir, "纪要.txt");
            using (var bmp = new Bitmap(400, 300)) bmp.Save(pic, ImageFormat.Png);
            File.WriteAllText(txt, "纪要");
            try
            {
                var im = Start(server, "zhangsan");
                using (Open(im, "wangwu", ConversationType.C2C, out var panel, out var chat))
                {
                    int before = chat.MsgCollection.Count;
                    // Each message is shown, as sending, before it goes out; the answer comes later.
                    var shown = new List<MessageStatus>();
                    im.MsgSending += (s, e) => shown.Add(chat.MsgCollection.Last().Status);
                    var strip = Field<ChatToolStrip>(panel, "chatToolStrip1");
                    Call(panel, "ChatToolStrip1_ItemClick", strip, new ChatToolStripItemEventArgs(strip.items.Single(x => x.Name == "send_face")));
                    Call(Application.OpenForms.OfType<ChatEmoticonForm>().Single().Controls[0].Controls[2], "OnClick", EventArgs.Empty);
                    Call(panel, "SendPic", pic);
                    Call(panel, "SendFile", txt);
                    var sent = chat.MsgCollection.Skip(before).ToArray();
                    Assert.Equal(new[] { typeof(FaceMsg), typeof(ImageMsg), typeof(FileMsg) }, sent.Select(x => x.GetType()));
                    Assert.Equal(new[] { MessageStatus.Sending, MessageStatus.Sending, MessageStatus.Sending }, shown.ToArray());
                    Until(() => sent.All(x => x.Status == MessageStatus.Success));
                }

                // The uploads run side by side, so the picture and the file may come in either order.
                var got = new[] { Take(inbox), Take(inbox), Take(inbox) };
                Assert.Equal(2, got.Select(m => m.Body[0].Content).OfType<IFaceMessageBody>().Single().ElemIndex);
                Assert.Equal("纪要.txt", got.Select(m => m.Body[0].Content).OfType<IFileMessageBody>().Single().FileName);
                // The peer's chat view draws them, fetches the thumbnail and opens the picture on a click.
                var view = View(800, got);
                var image = view.MsgCollection.OfType<ImageMsg>().Single();
                Until(() => { Paint(view); return image.Image != null; });
                Click(view, Drawn(view, image));
                using (var shown = Application.OpenForms.OfType<PicturesShowForm>().Single())
                    Until(() => Field<PictureBox>(shown, "pictureBox").Image?.Width == 400);
                // A download of the file that fails offers it again, without the prompt of a finished one.
                var file = view.MsgCollection.OfType<FileMsg>().Single();
                var renderer = Configuration.GetMessageRenderer("file");
                var prompted = false;
                using (var client = new WebClient())
                using (var closer = new Timer { Interval = 100, Enabled = true })
                {
                    closer.Tick += (s, e) => Application.OpenForms.OfType<DownloadPromptForm>().ToList().ForEach(f => { prompted = true; f.Close(); });
                    Field<Dictionary<WebClient, FileMsg>>(renderer, "Files")[client] = file;
                    file.DownloadStatus = FileDownloadStatus.DuringDownload;
                    Call(renderer, "Client_DownloadFileCompleted", client, new AsyncCompletedEventArgs(new WebException("连接已断开"), false, null));
                }
                Assert.Equal(FileDownloadStatus.Failure, file.DownloadStatus);
                Assert.False(prompted);
            }
            finally
            {
                Directory.Delete(dir, true);
                File.Delete(Path.Combine(Path.GetTempPath(), Path.GetFileName(pic)));
            }
        }

        [Fact]
        public void AFailedSendIsRetriedFromItsFailureMark()
        {
            var owner = server.Login("lisi");
            Wait<CommCallbackEventArgs<IGroupDetailInfo>>(done => owner.GroupCreate("kinds", "消息组", "", x => done(x)));
            var inbox = Inbox(owner);
            var im = Start(server, "zhaoliu");
            try
            {
                using (Open(im, "kinds", ConversationType.Group, out _, out var chat))
                {
                    im.SendFaceMsg("kinds", ConversationType.Group, 1);
                    var failed = chat.MsgCollection.Last();
                    Until(() => failed.Status == MessageStatus.Failure);
                    Assert.Equal("会话不存在", failed.Error);

                    owner.GroupAddMember("kinds", new[] { "zhaoliu" });
                    var marks = Field<Dictionary<IMsg, Rectangle>>(chat, "_failureRectangle");
                    Until(() => { chat.Refresh(); return marks.ContainsKey(failed); });
                    Click(chat, marks[failed]);
                    Until(() => chat.MsgCollection.Last().Status == MessageStatus.Success);
                    Assert.DoesNotContain(failed, chat.MsgCollection);
                    Assert.Equal(MessageType.Face, Take(inbox).Body[0].MsgElem);
                }
            }
            finally
            {
                owner.GroupDelete("kinds");
            }
        }

        /// <summary>Records the commands it is asked to run.</summary>
        private class Agent : ICommandAgent
        {
            public readonly List<string> Ran = new List<string>();
            public void Execution(CommandAgentArgument e) => Ran.Add(string.Format(e.Template, e.Arguments));
        }

        [Fact]
        public void EveryKindIsDrawnAndCardsRunTheirCommandsThroughTheAgent()
        {
            var agent = new Agent();
            var inbox = Inbox(Start(server, "wangwu", s => s.AddSingleton<ICommandAgent>(agent)));
            var peer = server.Login("lisi");
            const string reason = "家中老人生病住院需要回老家照顾几天，申请从明天起请假两天，手头的工作已经交接给同组的同事了。";
            const string notice = "服务器将于今晚十点开始停机维护，维护期间消息暂停收发，请大家提前保存好手头的工作，给大家带来的不便敬请谅解，疑问请联系管理员。";
            var card = new ActionCardTemplate { Title = "请假", Content = reason };
            card.AddButton("同意", new CommandAgentArgument("agree"));
            card.AddButton("拒绝", new CommandAgentArgument("refuse"));
            card.AddButton("忽略", null);
            var form = new DictionaryMessageTemplate { Title = "报销", Command = new CommandAgentArgument("form") };
            form["金额"] = "300 元";
            Send(peer, () => peer.SendMsg("wangwu", ConversationType.C2C, "https://example.com/a"));
            foreach (var template in new ITemplateBody[] { card, form, new ImageNotificationTemplate { Text = notice, Command = new CommandAgentArgument("notice") }, new TemplateBody { TemplateID = "poll" }, new ImageNotificationTemplate { Text = "新版本", Uri = "images/banner.png" } })
                Send(peer, () => peer.SendTemplate("wangwu", ConversationType.C2C, template));

            var got = Enumerable.Range(0, 5).Select(_ => Take(inbox)).ToArray();
            var view = View(1200, got);
            Paint(view);
            Assert.True(((TextMsg)view.MsgCollection[0]).IsURL);
            Assert.Equal(new Size(220, 36), view.Renderer.GetItemBorderSize(view.MsgCollection[4]));
            var buttons = (Dictionary<ActionCardButton, Rectangle>)typeof(CardMessageRenderer).GetField("BTN_REC_DIC", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            var drawnCard = (ActionCardTemplate)view.MsgCollection[1].Source.Body[0].Content;
            using (var shot = Shot(view))
            {
                // Wrapped text shows all its lines: the card's content below its title, in its 320-pixel box...
                var drawn = Drawn(view, view.MsgCollection[1]);
                var rows = Ink(shot, Rectangle.FromLTRB(drawn.Left, drawn.Top, drawn.Right, buttons[drawnCard.ButtonList[0]].Top));
                Assert.Equal(TextInk(reason, 320, Color.FromArgb(120, 120, 120)), rows.SkipWhile(x => !x).SkipWhile(x => x).Count(x => x));
                // ...and the notification's text above its command row, in its 292-pixel box, with nothing drawn below the item.
                drawn = Drawn(view, view.MsgCollection[3]);
                rows = Ink(shot, new Rectangle(drawn.Left, drawn.Top, drawn.Width, drawn.Height + 16));
                Assert.DoesNotContain(true, rows.Skip(drawn.Height));
                Assert.Equal(TextInk(notice, 292, Color.Black), rows.Take(drawn.Height).Reverse().SkipWhile(x => !x).SkipWhile(x => x).Count(x => x));
            }
            Click(view, buttons[drawnCard.ButtonList[1]]);
            // A button without a command does nothing.
            Click(view, buttons[drawnCard.ButtonList[2]]);
            Click(view, Drawn(view, view.MsgCollection[2]));
            Click(view, Drawn(view, view.MsgCollection[3]));
            Assert.Equal(new[] { "refuse", "form", "notice" }, agent.Ran);
            // Scrolled to the end, a shorter view shows the last message.
            view.CreateControl();
            view.Height = 300;
            view.ScrollToEnd();
            Paint(view);
            Assert.InRange(Drawn(view, view.MsgCollection[4]).Top, 0, 300);
            // A short list shown next is drawn from the top, whatever the view was scrolled to.
            view.MsgCollection.RemoveRange(1, 4);
            view.ScrollToEnd();
            Paint(view);
            Assert.InRange(Drawn(view, view.MsgCollection[0]).Top, 0, 300);
            // Older messages paged into an empty view show from its last page.
            var empty = View(300, new IMessage[0]);
            empty.CreateControl();
            empty.Append(got.Select(GlobalData.GetMessageToMsg));
            Paint(empty);
            Assert.InRange(Drawn(empty, empty.MsgCollection[4]).Top, 0, 300);
            // A message of an earlier year in this week's number is shown with its date.
            var gc = new GregorianCalendar();
            int Week(DateTime d) => gc.GetWeekOfYear(d, CalendarWeekRule.FirstDay, DayOfWeek.Sunday);
            var old = Enumerable.Range(1, 800).Select(i => DateTime.Today.AddDays(-i)).First(d => d.Year < DateTime.Today.Year && Week(d) == Week(DateTime.Today));
            Assert.Equal(old.ToString("yyyy-MM-dd HH:mm"), view.MtimeToString(old));
            // A notification whose picture address is relative still draws.
            Paint(View(300, new[] { Take(inbox) }));
        }

        [Fact]
        public void HistoryFindsMessagesByKeywordPageByPage()
        {
            Start(server, "zhaoliu");
            var peer = server.Login("lisi");
            for (int i = 1; i <= 21; i++)
                Send(peer, () => peer.SendMsg("zhaoliu", ConversationType.C2C, $"记录{i}"));
            // Without the keyword the last page ends with this one.
            Send(peer, () => peer.SendMsg("zhaoliu", ConversationType.C2C, "完"));
            using (var form = new HistoryForm(new Conversation { Id = "lisi", Type = ConversationType.C2C }))
            {
                form.Show();
                var chat = Field<ChatUI>(form, "chatUI1");
                var page = Field<Label>(form, "label1");
                string[] Shown() => chat.MsgCollection.Select(x => x.ToString()).ToArray();
                // The window opens on the last page; the search starts once it is shown, as a user's would.
                Until(() => Shown().LastOrDefault() == "完");
                Field<SearchTextBox>(form, "searchTextBox1").Value = "记录";
                Until(() => Shown().SequenceEqual(new[] { "记录21" }));
                Assert.Equal("2/2", page.Text);
                Field<ChatButton>(form, "chatButton2").PerformClick();
                Until(() => page.Text == "1/2");
                Assert.Equal(Enumerable.Range(1, 20).Select(i => $"记录{i}"), Shown());
                Field<SearchTextBox>(form, "searchTextBox1").Value = "记录2";
                Until(() => page.Text == "1/1");
                Assert.Equal(new[] { "记录2", "记录20", "记录21" }, Shown());
                // On the only page 上一页 keeps the label; the next search's answer comes after any it asked for.
                var labels = new List<string>();
                page.TextChanged += (s, e) => labels.Add(page.Text);
                Field<ChatButton>(form, "chatButton2").PerformClick();
                Field<SearchTextBox>(form, "searchTextBox1").Value = "记录";
                Until(() => page.Text == "2/2");
                Assert.Equal(new[] { "2/2" }, labels);
            }
        }
    }
}
