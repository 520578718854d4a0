/*
 * File message body with a local path, name, size and URL, all settable.
 */
namespace TorsaNor.Foundation
{
    public interface IFileMessageBody : IMessageBody
    {
        /// <summary>
        /// 本地文件。
        /// </summary>
        string FilePath { get; set; }
        string FileName { get; set; }
        long FileSize { get; set; }
        string Url { get; set; }
    }
}
