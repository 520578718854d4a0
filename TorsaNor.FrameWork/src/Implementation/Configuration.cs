namespace TorsaNor.FrameWork.Implementation
{
    /// <summary>
    /// Plain settings holder registered by Inject and Configuration.
    /// </summary>
    public class Configuration : IConfiguration
    {
        public string Host { get; set; }
        public string AccessKey { get; set; }
        public string AccessSecret { get; set; }
    }
}
