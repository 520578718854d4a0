/*
 * Handler that receives a network status together with a numeric code and a description.
 */
namespace TorsaNor.Foundation
{
    public delegate void NetworkStatusListenerCallback(NetworkStatus status,int code ,string desc);
}
