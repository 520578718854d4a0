/*
 * Plain message wrapper that adds nothing to Msg<IMessage> beyond its own type.
 */
using TorsaNor.Foundation;

namespace TorsaNor.FrameWork.WinUI
{
    internal class TemplateMsg : Msg<IMessage>
    {
        public TemplateMsg(IMessage source) : base(source)
        { 
        }
    }
}
