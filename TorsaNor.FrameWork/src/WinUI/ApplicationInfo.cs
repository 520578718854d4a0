using System;
using System.Drawing;
using System.Windows.Forms;

namespace TorsaNor.FrameWork.WinUI
{
    /// <summary>
    /// 工作台中的一个应用。
    /// </summary>
    public class ApplicationInfo
    {
        private readonly Func<Control> build;

        public ApplicationInfo(string caption, Image icon, Func<Control> build)
        {
            Caption = caption;
            Icon = icon;
            this.build = build;
        }

        public Image Icon { get; }
        public string Caption { get; }

        /// <summary>
        /// Builds the application's panel; may return null.
        /// </summary>
        public Control OnBuildApplicationPanel()
        {
            return build?.Invoke();
        }
    }

    /// <summary>
    /// Values of ActionCardTemplate.Orientation; 0, the template's default, stacks the buttons.
    /// </summary>
    public static class ActionCardOrientation
    {
        public const int Vertical = 0;
        public const int Horizontal = 1;
    }
}
