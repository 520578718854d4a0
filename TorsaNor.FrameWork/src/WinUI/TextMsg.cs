using System.Text.RegularExpressions;
using TorsaNor.Foundation;

namespace TorsaNor.FrameWork.WinUI
{
    /// <summary>
    /// Item wrapper for text messages.
    /// </summary>
    internal class TextMsg : Msg<IMessage>
    {
        public TextMsg(IMessage source) : base(source)
        {
        }

        /// <summary>
        /// True only when the whole text is a scheme followed by :// and no whitespace; it is
        /// checked again on every access.
        /// </summary>
        public bool IsURL
        {

            get
            {
                var result = false;
                if (Source.Body[0].Content is ITextMessageBody body)
                    result = new Regex(@"^[a-zA-Z]+://[^\s]*$").IsMatch(body.Text);
                return result;
            }
        }
    }
}
