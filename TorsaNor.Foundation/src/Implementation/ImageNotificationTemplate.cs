namespace TorsaNor.Foundation.Implementation
{
    /// <summary>
    /// 图文通知消息模板
    /// </summary>
    public class ImageNotificationTemplate : ITemplateBody
    {
        /// <summary>
        /// Fixed id that marks this template kind; changing it changes how the card is identified.
        /// </summary>
        public string TemplateID { get; set; } = "imageNotification";

        /// <summary>
        /// 图片地址
        /// </summary>
        public string Uri { get; set; }

        /// <summary>
        /// 文字
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// 执行动作
        /// 查看<see cref="Agent.ICommandAgent"/>
        /// </summary>
        public object Command { get; set; }

        /// <summary>
        /// 执行动作描述
        /// </summary>
        public string CommandText { get; set; }
        /// <summary>
        /// Preview text; a null Text produces just the prefix.
        /// </summary>
        public override string ToString()
        {
            return "[图文通知]：" + Text;
        }
    }
}
