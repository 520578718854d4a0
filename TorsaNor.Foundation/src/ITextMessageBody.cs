/*
 * Message body that carries plain text in a settable Text property.
 */
namespace TorsaNor.Foundation
{
    /// <summary>
    /// Text消息。
    /// </summary>
    public interface ITextMessageBody : IMessageBody
    {
        string Text { get; set; }
    }
}
