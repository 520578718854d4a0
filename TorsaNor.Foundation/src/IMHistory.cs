/*
 * Obsolete history provider with an Enabled flag and a paged, keyword-filtered load whose result
 * arrives through a callback carrying LoadHistoryingEventArgs.
 */
using System;

namespace TorsaNor.Foundation
{
    /// <summary>
    /// 历史记录
    /// </summary>
    [Obsolete("待移除，每个IM的实现都应该包含历史记录。")]
    public interface IMHistory
    {
        bool Enabled { get; }
        void OnLoadHistory(string conv_id, ConversationType conversationType, string keyword, int page, 
            CommCallback<LoadHistoryingEventArgs> callback);
    }
}
