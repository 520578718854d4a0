/*
 * Delegate that hands a handler a batch of received messages as an array.
 */
namespace TorsaNor.Foundation
{
    public delegate void AddRecvNewMsgCallback(IMessage[] message);
}
