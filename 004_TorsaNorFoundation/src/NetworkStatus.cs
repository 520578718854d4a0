namespace TorsaNor.Foundation
{
    public enum NetworkStatus
    {
        /// <summary>
        /// Connection states.
        /// </summary>
        Connected,
        Disconnected,
        Connecting,
        ConnectFailed
    }
}
