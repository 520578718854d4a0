/*
 * Custom-draws a window's frame: title text, a close button with a hover state, and a one-pixel
 * outline, with extra painting passed to DrawSkinForm subscribers. WndProc intercepts nonclient
 * paint, activation, cursor and button messages only while that event has a subscriber, and it
 * repaints the frame through DrawCaption. DrawCaption also recomputes close_rect, which WndProc
 * hit-tests in window coordinates; a button release over it becomes a close command.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using TorsaNor.FrameWork.Properties;

namespace TorsaNor.FrameWork.WinUI
{
    internal class ChatForm : Form
    {
        #region 窗体重载
        private const int WM_NCPAINT = 0x0085;		// (NC) Nonclient
        private const int WM_NCACTIVATE = 0x0086;// Non-Client Activate
        private const int WM_NCLBUTTONDOWN = 0xA1;// 按钮按下
        private const int WM_SETCURSOR = 0x0020;
        private const int WM_NCLBUTTONUP = 0xA2;
        private const int WM_SYSCOMMAND = 0x0112;
        private const int SC_CLOSE = 0xF060;

        /// <summary>
        /// Close-button bounds in window coordinates, set by DrawCaption only when ControlBox is
        /// true; until the first draw it is empty, so every Contains test on it fails.
        /// </summary>
        private Rectangle close_rect;

        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr GetWindowDC(
        IntPtr hwnd                 // handle to window
        );


        [DllImport("User32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr ReleaseDC(
            IntPtr hwnd,    // handle to window
            IntPtr hdc   // handle to device context
        );

        /// <summary>
        /// Last hover state; WM_SETCURSOR compares against it so the caption is redrawn only when
        /// the pointer crosses the close button's edge, not on every cursor message.
        /// </summary>
        StatusEnum form_status = StatusEnum.Default;
        public event EventHandler<PaintEventArgs> DrawSkinForm;
        #endregion

        public ChatForm()
        {
            this.SetStyle(ControlStyles.ResizeRedraw, true);
            this.SetStyle(ControlStyles.Opaque, false);
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);

            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ChatForm
            // 
            this.ClientSize = new System.Drawing.Size(287, 267);
            this.Name = "ChatForm";
            this.ResumeLayout(false);
        }

        protected override void WndProc(ref Message m)
        {
            if (DrawSkinForm != null)
            {
                // Converts the pointer from client to window coordinates, assuming an 8-pixel
                // border: with a caption height of 23, client point (0,0) becomes (8,31), the
                // space close_rect is stored in.
                var border = new Size(8, 8);
                var mousePosition = PointToClient(MousePosition);
                mousePosition.X += border.Width;
                mousePosition.Y += SystemInformation.CaptionHeight + border.Height;

                switch (m.Msg)
                {
                    case WM_SETCURSOR:
                        {
                            var model = StatusEnum.Default;
                            if (close_rect.Contains(mousePosition))
                                model = StatusEnum.CloseButtonRect;

                            if (form_status != model)
                            {
                                form_status = model;
                                DrawCaption(m.HWnd, ActiveForm == this);
                            }
                            break;
                        }
                    case WM_NCPAINT:
                    case WM_NCACTIVATE:
                        {
                            // Replies 0 when wParam is 1 and 1 otherwise, then returns without
                            // calling the base handler so default frame painting does not draw
                            // over the custom caption.
                            if (m.WParam.ToInt32() == 1)
                                m.Result = new System.IntPtr(0);
                            else
                                m.Result = new System.IntPtr(1);

                            DrawCaption(m.HWnd, ActiveForm == this);
                            return;
                        }
                    case WM_NCLBUTTONDOWN:
                        {
                            if (!DesignMode && ControlBox)
                            {
                                DrawCaption(m.HWnd, ActiveForm == this);
                                // A press on the close button is swallowed here and never reaches
                                // the base handler; presses elsewhere fall through to base.
                                if (close_rect.Contains(mousePosition))
                                {
                                    return;
                                }
                            }
                            break;
                        }
                    case WM_NCLBUTTONUP:
                        {
                            if (!DesignMode && ControlBox)
                            {
                                if (close_rect.Contains(mousePosition))
                                {
                                    // The button-up message is rewritten into a system command
                                    // carrying SC_CLOSE before it goes to the base handler.
                                    m.Msg = WM_SYSCOMMAND;
                                    m.WParam = (System.IntPtr)SC_CLOSE;
                                }
                            }
                            break;
                        }
                }
            }

            base.WndProc(ref m);
        }

        public void DrawCaption(IntPtr hwnd, bool active)
        {
            // The window DC covers the frame as well as the client area; it is released only after
            // the using block has disposed the Graphics built on it.
            IntPtr hdc = GetWindowDC(hwnd);
            using (Graphics g = Graphics.FromHdc(hdc))
            {
                var border = new Size(8, 8);
                int top = SystemInformation.CaptionHeight + border.Height;
                int left = border.Width;
                // The client area, assuming an 8-pixel border; excluding it keeps all drawing
                // below on the frame.
                Rectangle formcliprect = new Rectangle(left, top, this.Width - 2 * border.Width, this.Height - SystemInformation.CaptionHeight - 2 * border.Height);
                g.ExcludeClip(formcliprect);

                var skinArgs = new PaintEventArgs(g, new Rectangle(0, 0, this.Width, this.Height));
                DrawSkinForm?.Invoke(this, skinArgs);

                if (this.ControlBox)
                {
                    Size caption_button_size = SystemInformation.CaptionButtonSize;
                    Point mouse_position = this.PointToClient(MousePosition);
                    mouse_position.X += left;
                    mouse_position.Y += top;

                    // Sits at the right edge of the client rectangle, 8 pixels down: a
                    // 300-pixel-wide window gives Right = 292, so a 36-pixel button starts at x =
                    // 256.
                    close_rect = new Rectangle(
                        formcliprect.Right - caption_button_size.Width,
                        border.Height, caption_button_size.Width,
                        caption_button_size.Height
                        );
                    Image image;

                    if (close_rect.Contains(mouse_position))
                    {
                        image = Resources.form_close_fous;
                        g.FillRectangle(System.Drawing.Brushes.Red, close_rect);
                    }
                    else image = Resources.form_close_default;

                    // Centres the image in the button: a 36-pixel-wide rectangle and a 16-pixel
                    // image give an offset of 10.
                    g.DrawImage(image, close_rect.Left + (close_rect.Width - image.Width) / 2, close_rect.Top + (close_rect.Height - image.Height) / 2);
                }

                using (Brush b = new SolidBrush(this.ForeColor))
                {
                    // Title starts at x = 8 and is centred in caption height plus 8 with integer
                    // division: caption 23 and font height 12 give y = 9.
                    g.DrawString(this.Text, this.Font, b, 8f, (SystemInformation.CaptionHeight + 8 - this.Font.Height) / 2);
                }

                using (var p = new Pen(Color.FromArgb(54, 108, 179)))
                {
                    // Width - 1 and Height - 1 keep the outline's right and bottom edges inside
                    // the window.
                    g.DrawRectangle(p, new Rectangle(0, 0, this.Width - 1, this.Height - 1));
                }

            }
            ReleaseDC(hwnd, hdc);
        }

        private enum StatusEnum
        {
            Default = 0,
            CloseButtonRect = 1,
            CloseButtonFocus = 2
        }
    }
}
