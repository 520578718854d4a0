namespace TorsaNor.Foundation
{
    public interface IFileMessageBody : IMessageBody
    {
        /// <summary>
        /// 本地文件。
        /// </summary>
        string FilePath { get; set; }
        /// <summary>
        /// FileSize is a long so it can hold sizes above 2 GB.
        /// </summary>
        string FileName { get; set; }
        long FileSize { get; set; }
        string Url { get; set; }
    }
}
