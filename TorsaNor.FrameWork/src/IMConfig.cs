namespace TorsaNor.FrameWork
{
    /// <summary>
    /// IM配置类
    /// </summary>
    public class IMConfig
    {
        /// <summary>
        /// 是否允许更改昵称
        /// </summary>
        public bool AllowChangeNickName { get; set; } = true;
        /// <summary>
        /// 是否允许发送文件消息
        /// </summary>
        public bool AllowSendFile { get; set; } = true;
        /// <summary>
        /// 是否允许发送图片消息
        /// </summary>
        public bool AllowSendImage { get; set; } = true;
        /// <summary>
        /// 是否允许创建群聊
        /// </summary>
        public bool AllowCreateGroup { get; set; } = true;
    }
}
