/*
 * Host and key pair that Program fills from App.config and then copies onto the IM client.
 */
namespace TorsaNor.FrameWork
{
    /// <summary>
    /// IM服务器地址与访问凭据。
    /// </summary>
    public interface IConfiguration
    {
        string Host { get; set; }
        string AccessKey { get; set; }
        string AccessSecret { get; set; }
    }
}
