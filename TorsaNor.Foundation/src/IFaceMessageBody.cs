/*
 * Message body for a face element, identified by an integer index.
 */
namespace TorsaNor.Foundation
{
    /// <summary>
    /// 表情接口。
    /// </summary>
    public interface IFaceMessageBody : IMessageBody
    {
        int ElemIndex { get; set; }
    }
}
