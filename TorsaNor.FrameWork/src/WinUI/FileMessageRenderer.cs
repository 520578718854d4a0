/*
 * Draws a file message as a 295 by 84 card with the file's icon, name and formatted size, plus a
 * divider that becomes a green progress line while downloading. A right-aligned link shows a label
 * that follows the download status. OnMouseMove turns the cursor into a hand over the link, and
 * OnMouseDown acts only while that hand cursor is shown: it either opens Explorer on the
 * downloaded file or asks for a save path and downloads the attachment with WebClient. Files maps
 * each running WebClient to its message, so the progress and completion handlers can update
 * Progress and DownloadStatus. A right click offers forwarding when the app supports forwarding
 * files.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using TorsaNor.Foundation;
using System.Net;
using System.IO;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using PaintedEventArgs = System.Windows.Forms.PaintEventArgs;
using Size = System.Drawing.Size;

namespace TorsaNor.FrameWork.WinUI
{
    public class FileMessageRenderer : MessageRenderer
    {
        private readonly Font file_font = new Font("微软雅黑", 9.0f);

        private readonly Font file_size_font = new Font("宋体", 9.0f);

        /// <summary>
        /// Running downloads keyed by their WebClient; an entry is added before its download starts
        /// and removed when the download completes.
        /// </summary>
        private Dictionary<WebClient, FileMsg> Files = new Dictionary<WebClient, FileMsg>();

        /// <summary>
        /// Binary unit sizes, each 1024 times the one before, used by GetAutoSizeString.
        /// </summary>
        private const double KBCount = 1024d;

        private const double MBCount = 1048576d;

        private const double GBCount = 1073741824d;

        private const double TBCount = 1099511627776d;

        public override Size GetItemBorderSize(IMsg msg)
        {
            return new Size(295, 84);
        }

        public override void OnPaint(ChatUIMessageRendererEventArgs e)
        {
            base.OnPaint(e);
            var fileMsg = e.Msg as FileMsg;
            var body = fileMsg.Source.Body[0].Content as IFileMessageBody;
            // offset starts one interval in, so the 40 by 40 icon sits 8 pixels from the left and
            // top edges.
            int interval = 8, offset = interval;
            var pen = new Pen(Color.FromArgb(207, 219, 226));

            e.Graphics.FillRectangle(Brushes.White, e.ClipRectangle);

            Rectangle rect = new Rectangle(e.ClipRectangle.X + offset, e.ClipRectangle.Top + interval, 40, 40);

            Bitmap icon = null;
            // A file already on disk shows its own associated icon; any other file gets the icon
            // for its extension from a placeholder file made by getTempIcon.
            if (!string.IsNullOrEmpty(body.FilePath) && File.Exists(body.FilePath))
            {
                using (var associated = System.Drawing.Icon.ExtractAssociatedIcon(body.FilePath))
                    icon = associated?.ToBitmap();
            }
            else
                icon = getTempIcon(Path.GetFileName(body.FileName));
            // Draws the whole icon bitmap scaled into the 40 x 40 box; the bitmap is made for this
            // paint and freed after it.
            using (icon)
                e.Graphics.DrawImage(icon,
                    rect,
                    new Rectangle(0, 0, icon.Width, icon.Height), GraphicsUnit.Pixel);

            // The name line starts 8 pixels right of the icon and ends 8 pixels short of the
            // card's right edge; long names are cut with an ellipsis.
            rect = new Rectangle(rect.Right + interval, rect.Top, e.ClipRectangle.Right - rect.Right - interval * 2, file_font.Height);

            FileInfo fileInfo = new FileInfo(body.FileName);
            TextRenderer.DrawText(e.Graphics, fileInfo.Name, file_font, rect, this.ChatUI.ForeColor, TextFormatFlags.EndEllipsis);

            offset = rect.Bottom + interval / 2;
            rect = new Rectangle(rect.Left, offset, rect.Width, file_size_font.Height);
            TextRenderer.DrawText(e.Graphics, GetAutoSizeString(body.FileSize), file_size_font, rect, Color.Gray, TextFormatFlags.EndEllipsis);

            // The divider sits at Top + 56, 8 pixels below the 40-pixel icon box; OnMouseMove uses
            // the same 56 to place the link's hit area.
            offset = e.ClipRectangle.Top + 40 + interval * 2;
            e.Graphics.DrawLine(pen, e.ClipRectangle.Left, offset, e.ClipRectangle.Right, offset);

            if (fileMsg.DownloadStatus == FileDownloadStatus.DuringDownload)
            {
                int progressWidth = e.ClipRectangle.Width;
                // Progress is a percentage of the card width; 50 on a 295-pixel card gives a
                // 147-pixel green line over the divider.
                progressWidth = (int)((fileMsg.Progress / 100f) * progressWidth);
                using (Pen progressPen = new Pen(Color.Green, 2f))
                {
                    e.Graphics.DrawLine(progressPen, e.ClipRectangle.Left, offset, e.ClipRectangle.Left + progressWidth, offset);
                }
            }

            offset += interval;
            rect = new Rectangle(e.ClipRectangle.Left + interval, offset, e.ClipRectangle.Width - interval * 2, file_font.Height);

            // A file not yet downloaded but already present at FilePath is promoted to Success
            // here, so it gets the open label and the open action on click.
            if (fileMsg.DownloadStatus == FileDownloadStatus.NoDownload && !string.IsNullOrEmpty(body.FilePath) && File.Exists(body.FilePath))
                fileMsg.DownloadStatus = FileDownloadStatus.Success;
            string info = string.Empty;
            switch (fileMsg.DownloadStatus)
            {
                case FileDownloadStatus.Failure:
                    info = "重新下载";
                    break;
                case FileDownloadStatus.Success:
                    info = "打开";
                    break;
                case FileDownloadStatus.DuringDownload:
                    e.Continuous = true;
                    info = "下载中";
                    break;
                case FileDownloadStatus.NoDownload:
                    info = "下载";
                    break;
                default:
                    break;
            }
            // The label is right-aligned in the strip below the divider; a status outside the four
            // cases draws an empty label.
            TextRenderer.DrawText(e.Graphics, info, file_size_font, rect, Color.FromArgb(31, 148, 214), TextFormatFlags.Right);

            e.Graphics.DrawRectangle(pen, e.ClipRectangle);
            pen.Dispose();
        }

        /// <summary>
        /// The hand cursor appears only over the link and never while a download runs. With a label
        /// 12 pixels high, the hit area's top is 56 + (84 - 56 - 12) / 2 = 64 and its left edge is
        /// 295 - labelWidth - 8, both in the same card-relative coordinates as e.Location.
        /// </summary>
        public override void OnMouseMove(object sender, MouseEventArgs e)
        {
            base.OnMouseMove(sender, e);
            var fileMsg = sender as FileMsg;
            var interval = 8;
            var offset = 40 + interval * 2;
            var size = GetItemBorderSize(fileMsg);
            // The hit area is sized to the label shown: the longer retry label after a failure, else
            // a two-character one.
            var textSize = TextRenderer.MeasureText(fileMsg.DownloadStatus == FileDownloadStatus.Failure ? "重新下载" : "下载", file_size_font);
            offset += (size.Height - offset - textSize.Height) / 2;
            Rectangle rect = new Rectangle(size.Width - textSize.Width - interval, offset, textSize.Width, file_font.Height);
            if (fileMsg.DownloadStatus != FileDownloadStatus.DuringDownload && rect.Contains(e.Location))
                Cursor = Cursors.Hand;
            else
                Cursor = Cursors.Default;
        }

        public override void OnMouseDown(object sender, MouseEventArgs e)
        {
            var msg = sender as FileMsg;
            var body = msg.Source.Body[0].Content as IFileMessageBody;
            // Relies on the cursor that OnMouseMove last set, so a click acts on the link only
            // after a move over it; this holds for right clicks too.
            if (this.ChatUI.Cursor == Cursors.Hand)
            {
                if (msg.DownloadStatus == FileDownloadStatus.Success)
                {
                    if (!string.IsNullOrEmpty(body.FilePath) && File.Exists(body.FilePath))
                    {
                        ProcessStartInfo startInfo = new ProcessStartInfo("Explorer.exe");
                        // Quotes inside the path are removed and the whole path is wrapped in
                        // quotes, so a path with spaces stays one argument for Explorer to select.
                        startInfo.Arguments = "/e,/select,\"" + body.FilePath.Replace("\"", string.Empty) + "\"";
                        Process.Start(startInfo);
                    }
                    else
                    {
                        // A downloaded file that has gone missing drops back to NoDownload, so the
                        // link offers the download again after the warning.
                        msg.DownloadStatus = FileDownloadStatus.NoDownload;
                        MessageBox.Show("此文件不存在，可能已被删除或被移动到其他位置", "提示", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
                else
                {
                    SaveFileDialog dialog = new SaveFileDialog();
                    dialog.FileName = body.FileName;
                    dialog.Filter = "文件|*" + Path.GetExtension(body.FileName);
                    dialog.RestoreDirectory = true;
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        string filePath = dialog.FileName;
                        // The status is set and the card repainted before the download starts, so
                        // the link shows the in-progress label at once.
                        msg.DownloadStatus = FileDownloadStatus.DuringDownload;
                        this.ChatUI.Invalidate();
                        using (var client = new WebClient())
                        {
                            client.DownloadProgressChanged += Client_DownloadProgressChanged;
                            client.DownloadFileCompleted += Client_DownloadFileCompleted;
                            try
                            {
                                // FilePath and the Files entry are set before DownloadFileAsync,
                                // because the completion handler reads both to finish the message.
                                body.FilePath = filePath;
                                Files.Add(client, msg);
                                client.DownloadFileAsync(new Uri(IMApp.Instance.GetAttachmentUri(body.Url)), filePath);
                            }
                            catch (Exception)
                            {
                                // A download that fails to start is undone at once: the path is
                                // cleared and the status set to Failure, so the link offers a
                                // retry.
                                body.FilePath = string.Empty;
                                msg.DownloadStatus = FileDownloadStatus.Failure;
                                this.ChatUI.Invalidate();
                            }
                        }
                    }
                }
            }

            if (e.Button == MouseButtons.Right)
            {
                var forward = IMApp.Instance as IMForward;
                if (forward != null && forward.IsAchieveFile)
                {
                    ContextMenu menu = new ContextMenu();
                    menu.MenuItems.Add(new MenuItem("转发", (_, args) =>
                    {
                        var userSelect = SystemCommand.GetService<IUserSelect>();
                        userSelect.Init(true, null);
                        if (userSelect.Open(out var users) == DialogResult.OK)
                        {
                            foreach (var item in users)
                            {
                                // Friends are forwarded as C2C and groups as Group; any other
                                // contact type is sent with ConversationType.None.
                                ConversationType type = ConversationType.None;
                                switch (item.Type)
                                {
                                    case ContactsType.Friend:
                                        type = ConversationType.C2C;
                                        break;
                                    case ContactsType.Group:
                                        type = ConversationType.Group;
                                        break;
                                }
                                forward.ExecuteForward(item.Id, type, msg.Source);
                            }
                        }
                    }));
                    ShowContextMenu(menu);
                }
            }
        }

        /// <summary>
        /// Removes the finished client's mapping, then records failure or success; on success it
        /// shows DownloadPromptForm for the saved path. The ChatUI is repainted in every case, even
        /// for a client not in Files.
        /// </summary>
        private void Client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            var webClient = sender as WebClient;
            if (Files.ContainsKey(webClient))
            {
                var msg = Files[webClient];
                Files.Remove(webClient);
                var body = msg.Source.Body[0].Content as IFileMessageBody;
                // An errored or cancelled download is marked failed, as a failed start is, so the
                // link offers it again instead of opening a missing or partial file.
                if (e.Error != null || e.Cancelled)
                {
                    body.FilePath = string.Empty;
                    msg.DownloadStatus = FileDownloadStatus.Failure;
                }
                else
                {
                    msg.DownloadStatus = FileDownloadStatus.Success;
                    DownloadPromptForm.ShowForm(body.FilePath);
                }
            }
            this.ChatUI.Invalidate();
        }

        /// <summary>
        /// Only stores the percentage on the message; the progress line changes on the next paint.
        /// </summary>
        private void Client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            var webClient = sender as WebClient;
            if (Files.ContainsKey(webClient))
            {
                var msg = Files[webClient];
                msg.Progress = e.ProgressPercentage;
            }
        }

        /// <summary>
        /// Picks the largest unit that is not above the size and keeps up to two decimals: 512
        /// gives "512 B", 1536 gives 1536 / 1024 = "1.5 KB", and exactly 1048576 gives "1 MB".
        /// </summary>
        public string GetAutoSizeString(long size)
        {
            if (size < KBCount)
            {
                return size.ToString("0.##") + " B";
            }
            else if (size < MBCount)
            {
                return (size / KBCount).ToString("0.##") + " KB";
            }
            else if (size < GBCount)
            {
                return (size / MBCount).ToString("0.##") + " MB";
            }
            else if (size < TBCount)
            {
                return (size / GBCount).ToString("0.##") + " GB";
            }
            else
            {
                return (size / TBCount).ToString("0.##") + " TB";
            }
        }

        /// <summary>
        /// Gets the shell icon for a file type without needing the real file. It creates, only
        /// once, an empty file named icon plus the extension in an icon folder under the temp path,
        /// so report.pdf uses icon.pdf, and then extracts that file's associated icon. A name with
        /// no extension uses a file called icon.
        /// </summary>
        private Bitmap getTempIcon(string fileName)
        {
            string tempFilePath = Path.GetTempPath();
            tempFilePath = Path.Combine(tempFilePath, "icon");
            if (!Directory.Exists(tempFilePath)) Directory.CreateDirectory(tempFilePath);
            string extension = Path.GetExtension(fileName);
            fileName = Path.Combine(tempFilePath, "icon" + extension);
            if (!File.Exists(fileName))
            {
                using (File.Create(fileName))
                {

                }
            }
            using (var icon = System.Drawing.Icon.ExtractAssociatedIcon(fileName))
                return icon?.ToBitmap();
        }
    }
}
