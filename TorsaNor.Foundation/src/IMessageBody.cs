namespace TorsaNor.Foundation
{
    /// <summary>
    /// 消息体。
    /// </summary>
    public interface IMessageBody
    {
    }
}
