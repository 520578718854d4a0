using System.Collections.Generic;

namespace TorsaNor.Foundation.UI
{
    /// <summary>
    /// 主窗体。
    /// </summary>
    public interface IMainForm
    {
        /// <summary>
        /// Call this before Show so the form is bound to an IM instance.
        /// </summary>
        void Initialization(IM im);

        /// <summary>
        /// 显示窗体
        /// </summary>
        void Show();

        /// <summary>
        /// 隐藏窗体
        /// </summary>
        void Hide();

        /// <summary>
        /// 销毁窗体。
        /// </summary>
        void Dispose();

        /// <summary>
        /// 更新导航左侧未读消息数。
        /// </summary>
        /// <param name="name">模块名称</param>
        /// <param name="count">数量</param>
        void UpdateNavigationMsgCount(string name, int count);

        /// <summary>
        /// 获取未读的会话列表。
        /// </summary>
        IEnumerable<IConversation> GetUnReadConversation();

        /// <summary>
        /// 打开会话（保证可以立即查看会话信息）。
        /// </summary>
        void OpenConversation(string conv_id, ConversationType conversationType);

        /// <summary>
        /// 当前选中的会话
        /// </summary>
        IConversation SelectConversation { get; set; }

        /// <summary>
        /// 获取联系人。
        /// </summary>
        /// <param name="callback"></param>
        void GetContacts(CommCallback<IContacts[]> callback);
    }
}
