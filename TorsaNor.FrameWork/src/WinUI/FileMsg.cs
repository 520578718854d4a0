/*
 * Message wrapper that also carries a file download's progress value and its status, which starts
 * at NoDownload.
 */
using TorsaNor.Foundation;

namespace TorsaNor.FrameWork.WinUI
{
    internal class FileMsg : Msg<IMessage>
    {
        public FileMsg(IMessage source) : base(source)
        {
        }

        public float Progress { get; set; }
        public FileDownloadStatus DownloadStatus { get; set; } = FileDownloadStatus.NoDownload;
    }
}
