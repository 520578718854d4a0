/*
 * Base message body for templates, identified by a string template ID.
 */
namespace TorsaNor.Foundation
{
    public interface ITemplateBody : IMessageBody
    {
        /// <summary>
        /// 消息模板ID
        /// </summary>
        string TemplateID { get; set; }
    }
}
