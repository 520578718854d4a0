namespace TorsaNor.Foundation
{
    public enum MessageType
    {

        /// <summary>
        /// 0 means no valid element type.
        /// </summary>
        Invalid = 0,
        /// <summary>
        /// Text消息。
        /// </summary>
        Text = 1,
        /// <summary>
        /// 图片消息。
        /// </summary>
        Image = 2,
        /// <summary>
        /// 声音消息。
        /// </summary>
        Sound=3,
        /// <summary>
        /// 自定义消息。
        /// </summary>
        Custom=4,
        /// <summary>
        /// 文件消息。
        /// </summary>
        File=5,
        /// <summary>
        /// 群Tips消息。
        /// </summary>
        GroupTips=6,
        /// <summary>
        /// 表情消息。
        /// </summary>
        Face = 7,
        /// <summary>
        /// 地理位置消息。
        /// </summary>
        Location=8,
        /// <summary>
        /// 群联系提交举报内容消息。
        /// </summary>
        GroupReport=9,
        /// <summary>
        /// The numbering skips 10 and 11.
        /// </summary>
        ProfileChange=12,
        /// <summary>
        /// 模板消息（ITemplateBody）。
        /// </summary>
        Template = 13
    }
}
