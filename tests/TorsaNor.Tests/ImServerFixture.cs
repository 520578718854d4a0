using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using TorsaNor.Foundation;
using Xunit;
using IM = TorsaNor.Template.SignalR.IM;

namespace TorsaNor.Tests
{
    /// <summary>
    /// Starts the stand-in IM server (stubs/ImServer, built with the solution) on a free loopback port
    /// for the tests of the "server" collection, and stops it after them.
    /// </summary>
    public sealed class ImServerFixture : IDisposable
    {
        private readonly Process server;

        public string Address { get; }
        public string AccessKey { get; }
        public string AccessSecret { get; }

        public ImServerFixture()
        {
            var root = new FileInfo(typeof(ImServerFixture).Assembly.Location).Directory;
            while (!File.Exists(Path.Combine(root.FullName, "TorsaNor.sln"))) root = root.Parent;
            var bin = Path.Combine(root.FullName, "stubs", "ImServer", "bin", "Debug", "net10.0");
            var settings = JObject.Parse(File.ReadAllText(Path.Combine(bin, "appsettings.json")));
            AccessKey = (string)settings["AccessKey"];
            AccessSecret = (string)settings["AccessSecret"];
            Address = FreeAddress();
            int port = new Uri(Address).Port;
            server = Process.Start(new ProcessStartInfo("dotnet", $"\"{Path.Combine(bin, "ImServer.dll")}\" --urls {Address}")
            { UseShellExecute = false, RedirectStandardOutput = true });
            server.BeginOutputReadLine();
            for (var start = DateTime.Now; ; Thread.Sleep(100))
                try { using (new TcpClient("127.0.0.1", port)) break; }
                catch (SocketException) when (DateTime.Now - start < TimeSpan.FromSeconds(30) && !server.HasExited) { }
        }

        /// <summary>An http address on this machine at a port that nothing listens on.</summary>
        internal static string FreeAddress()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return "http://127.0.0.1:" + port;
        }

        /// <summary>A 003 IM set up as the program does and logged in as <paramref name="user"/>.</summary>
        public IM Login(string user)
        {
            var im = new IM { ServerAddress = Address, AccessKey = AccessKey, AccessSecret = AccessSecret };
            Wait<CommCallbackEventArgs>(done => im.Login(user, a => done(a)));
            return im;
        }

        /// <summary>Starts a call and waits (at most 20 s) for what it hands to <c>done</c>.</summary>
        public static T Wait<T>(Action<Action<T>> start)
        {
            var result = new TaskCompletionSource<T>();
            start(x => result.TrySetResult(x));
            Assert.True(result.Task.Wait(20000), "no answer from the server");
            return result.Task.Result;
        }

        /// <summary>Sends as the program does: a MsgSending handler sets the callback that reports the result.</summary>
        public static CommCallbackEventArgs<IMessage> Send(IM im, Action send)
        {
            EventHandler<MsgSendingEventArgs> sending = null;
            var result = Wait<CommCallbackEventArgs<IMessage>>(done =>
            {
                sending = (s, e) => e.Callback = a => done(a);
                im.MsgSending += sending;
                send();
            });
            im.MsgSending -= sending;
            return result;
        }

        /// <summary>Collects the messages pushed to <paramref name="im"/>.</summary>
        public static BlockingCollection<IMessage> Inbox(IM im)
        {
            var inbox = new BlockingCollection<IMessage>();
            im.OnMsgReceive += msgs => { foreach (var m in msgs) inbox.Add(m); };
            return inbox;
        }

        /// <summary>Collects the conversation lists pushed to <paramref name="im"/>.</summary>
        public static BlockingCollection<IConversation[]> Conversations(IM im)
        {
            var lists = new BlockingCollection<IConversation[]>();
            im.OnReceiveConversation += c => lists.Add(c);
            return lists;
        }

        /// <summary>Takes items until one matches (at most 20 s).</summary>
        public static T Take<T>(BlockingCollection<T> items, Func<T, bool> match = null)
        {
            T item;
            do Assert.True(items.TryTake(out item, 20000), "nothing pushed");
            while (match != null && !match(item));
            return item;
        }

        public void Dispose()
        {
            server.Kill();
            server.Dispose();
        }
    }

    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<ImServerFixture> { }
}
