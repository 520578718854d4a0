/*
 * Image message wrapper that caches its decoded picture and a flag the renderer sets once that
 * picture animates.
 */
using System.Drawing;
using TorsaNor.Foundation;

namespace TorsaNor.FrameWork.WinUI
{
    internal class ImageMsg : Msg<IMessage>
    {
        public ImageMsg(IMessage source) : base(source)
        {
        }

        public Image Image { get; set; }

        public bool IsGif { get; set; }
    }
}
