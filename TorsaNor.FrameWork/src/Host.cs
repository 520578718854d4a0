using System;

namespace TorsaNor.FrameWork
{
    /// <summary>
    /// 宿主程序的回调
    /// </summary>
    public static class Host
    {
        /// <summary>
        /// 登录失败时调用，sender 为 IM。
        /// </summary>
        public static EventHandler<CommCallbackFallEventArgs> LoginFall { get; set; }
    }

    /// <summary>
    /// Code and description of a failed call.
    /// </summary>
    public class CommCallbackFallEventArgs : EventArgs
    {
        public CommCallbackFallEventArgs(int code, string desc)
        {
            Code = code;
            Description = desc;
        }

        public int Code { get; }
        public string Description { get; }
    }
}
