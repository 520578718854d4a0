using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace TorsaNor.FrameWork
{
    /// <summary>
    /// 未读消息提醒（系统托盘）。Every form of notification is told each half second whether
    /// unread conversations are waiting.
    /// </summary>
    public static class StartupExtension
    {
        private static readonly Timer timer = new Timer { Interval = 500 };
        private static Action<bool> notify;
        private static bool blink;

        /// <summary>
        /// Tray icon that blinks while messages are unread; a left click opens the first unread
        /// conversation and brings the main form forward.
        /// </summary>
        public static void ShowNotification(ContextMenuStrip menu, Icon icon, string text)
        {
            var blank = Icon.FromHandle(new Bitmap(16, 16).GetHicon());
            var notifyIcon = new NotifyIcon { Icon = icon, Text = text, ContextMenuStrip = menu, Visible = true };
            notifyIcon.MouseClick += (sender, e) =>
            {
                if (e.Button != MouseButtons.Left || IMApp.MainForm == null) return;
                var conversation = IMApp.MainForm.GetUnReadConversation().FirstOrDefault();
                if (conversation != null) IMApp.MainForm.OpenConversation(conversation.Id, conversation.Type);
                IMApp.MainForm.Show();
            };
            ShowNotification(unread => notifyIcon.Icon = unread && (blink = !blink) ? blank : icon);
        }

        /// <summary>
        /// Tray icon drawn from an image.
        /// </summary>
        public static void ShowNotification(Image image, string text)
        {
            ShowNotification(null, Icon.FromHandle(new Bitmap(image, 16, 16).GetHicon()), text);
        }

        /// <summary>
        /// The control is visible only while messages are unread.
        /// </summary>
        public static void ShowNotification(Control control)
        {
            ShowNotification(unread => control.Visible = unread);
        }

        /// <summary>
        /// The callback gets true while messages are unread, false otherwise.
        /// </summary>
        public static void ShowNotification(Action<bool> action)
        {
            notify += action;
            timer.Tick -= Timer_Tick;
            timer.Tick += Timer_Tick;
            timer.Start();
        }

        private static void Timer_Tick(object sender, EventArgs e)
        {
            notify?.Invoke(IMApp.MainForm?.GetUnReadConversation().Any() ?? false);
        }
    }
}
