/*
 * Message wrapper type that adds nothing to the base Msg<IMessage> wrapper.
 */
using TorsaNor.Foundation;

namespace TorsaNor.FrameWork.WinUI
{
    internal class FaceMsg : Msg<IMessage>
    {
        public FaceMsg(IMessage source) : base(source)
        {
        }
    }
}
