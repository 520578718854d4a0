// Stands in for the maker's service gateway, which cannot be reached: it always answers the
// lowest edition.
namespace TorsaNor.FrameWork.Api
{
    /// <summary>
    /// 产品版本
    /// </summary>
    public enum Edition
    {
        /// <summary>
        /// 免费版（最低版本）
        /// </summary>
        Free = 0,
    }

    /// <summary>
    /// Configuration the gateway answers for this application.
    /// </summary>
    public class ApplicationConfiguration
    {
        public Edition Edition { get; set; }
    }

    /// <summary>
    /// 服务网关
    /// </summary>
    public interface IServiceDelivery
    {
        ApplicationConfiguration GetApplicationConfiguration();
    }

    /// <summary>
    /// Registered by AddWinUI.
    /// </summary>
    public class ServiceDelivery : IServiceDelivery
    {
        public ApplicationConfiguration GetApplicationConfiguration()
        {
            return new ApplicationConfiguration { Edition = Edition.Free };
        }
    }
}
