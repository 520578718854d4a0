/*
 * Image message body with a thumbnail ID, thumbnail dimensions and three URLs. ToString returns a
 * fixed image placeholder whatever is set.
 */
namespace TorsaNor.Foundation.Implementation
{
    public class ImageMessageBody : IImageMessageBody
    {
        public string ThumbId { get; set; }

        public int ThumbPicHeight { get; set; }

        public int ThumbPicWidth { get; set; }

        public string ThumbUrl { get; set; }

        public string LargeUrl { get; set; }

        public string OrigUrl { get; set; }

        public override string ToString() => "[图片]";
    }
}
