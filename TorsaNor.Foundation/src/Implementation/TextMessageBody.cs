/*
 * Text message body. ToString returns the text itself, so previews show the raw content.
 */
namespace TorsaNor.Foundation.Implementation
{
    public class TextMessageBody : ITextMessageBody
    {
        public TextMessageBody(string content)
        {
            Text = content;
        }

        public string Text { get; set; }

        public override string ToString() => Text;
    }
}
