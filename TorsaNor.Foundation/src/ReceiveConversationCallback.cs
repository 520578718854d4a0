/*
 * Handler that receives a batch of conversations as an array.
 */
namespace TorsaNor.Foundation
{
    public delegate void ReceiveConversationCallback(IConversation[] conversations);
}
