namespace TorsaNor.Foundation.UI
{
    /// <summary>
    /// 插件的工作台面板；实现类是一个控件，注册后在主窗体的工作台中显示。
    /// </summary>
    public interface IApplicationPanel
    {
    }
}
