using TorsaNor.Foundation;

namespace TorsaNor.FrameWork.WinUI
{
    /// <summary>
    /// A message as the chat view shows it: the message itself plus its sending state.
    /// </summary>
    public interface IMsg
    {
        /// <summary>
        /// Replaced by the server's copy once a send succeeds.
        /// </summary>
        IMessage Source { get; set; }

        MessageStatus Status { get; set; }

        /// <summary>
        /// Error text of a failed send.
        /// </summary>
        string Error { get; set; }
    }

    /// <summary>
    /// 消息发送状态。Success is 0, so a wrapped message counts as delivered unless a sender
    /// marks it otherwise.
    /// </summary>
    public enum MessageStatus
    {
        Success = 0,
        Sending = 1,
        Failure = 2,
    }

    /// <summary>
    /// 文件下载状态
    /// </summary>
    public enum FileDownloadStatus
    {
        NoDownload = 0,
        DuringDownload = 1,
        Success = 2,
        Failure = 3,
    }
}
