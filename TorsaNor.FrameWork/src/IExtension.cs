/*
 * Gives host code one entry point for sharing content over IM, turning on the tray notification
 * and opening a conversation. Both Share overloads take the same path: resolve a contact picker
 * from the service provider, let the user choose, then map each chosen contact to a one-to-one or
 * group conversation and send through IMApp.Instance. The EnabledNotification overloads differ
 * only in which StartupExtension.ShowNotification form they call. OpenConversation hands its
 * arguments straight to IMApp.MainForm.
 */
using TorsaNor.Foundation;
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;

namespace TorsaNor.FrameWork
{
    /// <summary>
    /// IM扩展程序
    /// </summary>
    public sealed class IExtension
    {
        /// <summary>
        /// 共享一条消息
        /// </summary>
        public void Share(string message)
        {
            // The lookup goes through ServiceCollectionFactory, which throws
            // NullReferenceException if no service provider has been set; with the AddWinUI
            // registration the picker is transient, so each Share call gets a fresh
            // ContactSelectionForm.
            IUserSelect select = SystemCommand.GetService<IUserSelect>();
            select.Init(true, null);
            // Messages go out only when the picker returns OK; any other dialog result, such as
            // Cancel, sends nothing.
            if (select.Open(out IContacts[] contacts) == System.Windows.Forms.DialogResult.OK)
            {
                foreach (IContacts contact in contacts)
                {
                    // None acts as "no conversation type", so contacts that are neither a person
                    // nor a group are skipped.
                    ConversationType conversationType = ConversationType.None;
                    switch (contact.Type)
                    {
                        case ContactsType.Friend:
                            conversationType = ConversationType.C2C;
                            break;
                        case ContactsType.Group:
                            conversationType = ConversationType.Group;
                            break;
                        default:
                            break;
                    }
                    if (conversationType != ConversationType.None)
                        IMApp.Instance.SendMsg(contact.Id, conversationType, message);

                }
            }
        }
        /// <summary>
        /// 共享消息模板
        /// </summary>
        public void Share(ITemplateBody template)
        {
            // Same selection and contact-type mapping as the string overload; only the send call
            // differs, passing the template instead of text.
            IUserSelect select = SystemCommand.GetService<IUserSelect>();
            select.Init(true, null);
            if (select.Open(out IContacts[] contacts) == System.Windows.Forms.DialogResult.OK)
            {
                foreach (IContacts contact in contacts)
                {
                    ConversationType conversationType = ConversationType.None;
                    switch (contact.Type)
                    {
                        case ContactsType.Friend:
                            conversationType = ConversationType.C2C;
                            break;
                        case ContactsType.Group:
                            conversationType = ConversationType.Group;
                            break;
                        default:
                            break;
                    }
                    if (conversationType != ConversationType.None)
                        IMApp.Instance.SendTemplate(contact.Id, conversationType, template);
                }
            }
        }
        /// <summary>
        /// 启用系统托盘显示
        /// </summary>
        public void EnabledNotification()
        {
            // The icon comes from the running executable, so the tray shows the application's own
            // icon.
            Icon icon = Icon.ExtractAssociatedIcon(System.Windows.Forms.Application.ExecutablePath);
            StartupExtension.ShowNotification(null, icon, "");
        }
        /// <summary>
        /// 启用系统托盘显示
        /// </summary>
        public void EnabledNotification(Icon icon)
        {
            StartupExtension.ShowNotification(null, icon, "");
        }
        /// <summary>
        /// 启用系统托盘显示
        /// </summary>
        public void EnabledNotification(Image img)
        {
            StartupExtension.ShowNotification(img, "");
        }
        /// <summary>
        /// 启用系统托盘显示
        /// </summary>
        public void EnabledNotification(Control control)
        {
            StartupExtension.ShowNotification(control);
        }
        public void EnabledNotification(Action<bool> action)
        {
            StartupExtension.ShowNotification(action);
        }
        /// <summary>
        /// Both arguments are passed to the main form unchanged.
        /// </summary>
        public void OpenConversation(string conv_id, ConversationType conversationType) {
            IMApp.MainForm.OpenConversation(conv_id,conversationType);
        }
    }
}
