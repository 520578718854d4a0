namespace TorsaNor.Foundation
{
    /// <summary>
    /// Files are addressed by a media_id that Upload returns.
    /// </summary>
    public interface IFileService
    {
        /// <summary>
        /// 下载文件。
        /// </summary>
        void Download(string media_id);



        /// <summary>
        /// 上传文件。
        /// </summary>
        /// <returns>media_id</returns>
        string Upload(string fileName);

        /// <summary>
        /// Turns a media_id into an address that can be downloaded.
        /// </summary>
        string GenerateUri(string media_id);
    }
}
