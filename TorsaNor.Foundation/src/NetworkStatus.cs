/*
 * Names the states a network connection can be in.
 */
namespace TorsaNor.Foundation
{
    /// <summary>
    /// Connection states.
    /// </summary>
    public enum NetworkStatus
    {
        /// <summary>
        /// Members have no set values, so Connected is 0, the default for an unset NetworkStatus.
        /// </summary>
        Connected,
        Disconnected,
        Connecting,
        ConnectFailed
    }
}
