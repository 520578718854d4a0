namespace TorsaNor.Foundation
{
    /// <summary>
    /// ThumbId is described as the original image id, not the thumbnail id.
    /// </summary>
    public interface IImageMessageBody : IMessageBody
    {
        /// <summary>
        /// 	原图的ID。
        /// </summary>
        string ThumbId { get; set; }

        /// <summary>
        /// Thumbnail size in the units used by the backend.
        /// </summary>
        int ThumbPicHeight { get; set; }

        int ThumbPicWidth { get; set; }

        /// <summary>
        /// 	缩略图的HTTPS下载URL。
        /// </summary>
        string ThumbUrl { get; set; }

        /// <summary>
        /// 大图的HTTPS下载URL。
        /// </summary>
        string LargeUrl { get; set; }

        /// <summary>
        /// 	原图的HTTPS下载URL。
        /// </summary>
        string OrigUrl { get; set; }
    }
}
