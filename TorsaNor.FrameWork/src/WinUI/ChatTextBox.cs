/*
 * Adds a cue-banner hint to a text box by sending EM_SETCUEBANNER to the native control.
 * WatermarkText keeps the hint in a field and sends it at once, and OnHandleCreated sends it again
 * whenever a new native handle is created.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace TorsaNor.FrameWork.WinUI
{
    internal class ChatTextBox : TextBox
    {
        #region const
        private const uint EM_SETCUEBANNER = 0x1501;
        #endregion const

        #region private
        private string watermarkText;
        #endregion private

        #region properties
        public string WatermarkText
        {
            get { return watermarkText; }
            set
            {
                // The field is set before sending, so OnHandleCreated can resend it if reading
                // Handle in SetWatermark creates the handle.
                watermarkText = value;
                SetWatermark(watermarkText);
            }
        }
        #endregion properties

        #region 方法
        private void SetWatermark(string watermarkText)
        {
            // A wParam of 0 hides the hint while the box has focus. If the native handle is
            // recreated, OnHandleCreated sends the hint again.
            SendMessage(Handle, EM_SETCUEBANNER, 0, watermarkText);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // A null hint is skipped, so a box whose WatermarkText was never set sends nothing.
            if (watermarkText != null)
                SetWatermark(watermarkText);
        }
        #endregion 方法

        #region dllimport
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(
            IntPtr hWnd, uint Msg, uint wParam,
            [MarshalAs(UnmanagedType.LPWStr)] string lParam);

        private const uint ECM_FIRST
          = 0x00001500;
        #endregion dllimport
    }
}
