/*
 * Draws image chat messages and loads their thumbnails. GetItemBorderSize fits the thumbnail's
 * reported size into at most 300 pixels. OnPaint then shows the decoded picture, or a loading or
 * failure placeholder while the thumbnail is fetched. Three collections held by the renderer track
 * state: messages waiting for a download, waiting messages grouped by ThumbId so each id is
 * fetched once, and messages whose load failed, which are not tried again. A finished download
 * repaints the chat, and the next OnPaint reads the file from the temp thumbnail folder. A left
 * click opens the picture in a viewer form.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Windows.Forms;
using TorsaNor.FrameWork.Properties;
using TorsaNor.Foundation;

namespace TorsaNor.FrameWork.WinUI
{ 
    public class ImageMessageRenderer : MessageRenderer
    {
        private readonly Bitmap loading;
        private readonly Bitmap failure;
        /// <summary>
        /// Messages whose thumbnail download is in progress; entries leave when the download for
        /// their ThumbId completes.
        /// </summary>
        private readonly List<ImageMsg> download_msg = new List<ImageMsg>();
        /// <summary>
        /// Messages waiting per ThumbId; the first entry for an id starts the download, and later
        /// ones only join its list.
        /// </summary>
        private readonly Dictionary<string,List<ImageMsg>> download_list = new Dictionary<string, List<ImageMsg>>();
        /// <summary>
        /// Messages whose load failed; OnPaint shows the failure image for them and never tries
        /// them again.
        /// </summary>
        private readonly List<ImageMsg> download_failure = new List<ImageMsg>();
        public ImageMessageRenderer()
        {
            loading = Resources.loading;
            failure = Resources.image_load_failure;
            // Starts frame timing for the loading image so that UpdateFrames in OnPaint can
            // advance it.
            ImageAnimator.Animate(loading, null);
        }

        public override Size GetItemBorderSize(IMsg msg)
        {
            if (msg is ImageMsg value)
            {
                var body = value.Source.Body[0].Content as IImageMessageBody;
                var maxWidth = ChatUI.GetBorderMaxWidth();
                maxWidth = Math.Min(300, maxWidth);
                // Scale factor from the larger thumbnail side to the width cap, never below 1, so
                // small images keep their size. Example: 600x400 with a cap of 300 gives zoom 2
                // and a 300x200 item; 120x80 gives 0.4, which is raised to 1, so the item stays
                // 120x80.
                var zoom = Convert.ToDecimal(Math.Max(body.ThumbPicWidth, body.ThumbPicHeight)) / Convert.ToDecimal(maxWidth);
                if (zoom < 1) zoom = 1;
                return new Size(Convert.ToInt32(body.ThumbPicWidth / zoom), Convert.ToInt32(body.ThumbPicHeight / zoom));
            }
            // Only ImageMsg items carry an image body that this method can size.
            throw new InvalidCastException();
        }

        public override void OnPaint(ChatUIMessageRendererEventArgs e)
        {
            base.OnPaint(e);


            var msg = e.Msg as ImageMsg;
            var image = msg.Image;
            // True only once a decoded picture exists; placeholders take the centered, scaled path
            // below.
            var drawImage = image != null; 

            var body = e.Msg.Source.Body[0].Content as IImageMessageBody;
            if (image == null)
            {
                // Downloads are saved in a thumbnail folder under the temp path and named by
                // ThumbId.
                var thumbnail_path = Path.Combine(Path.GetTempPath(), "thumbnail");
                var temp_img_path = GetThumbnailFilePath(thumbnail_path, body.ThumbId);

                // Loads from disk only when these conditions hold: no download is pending, no
                // earlier load failed, and either the cached file exists or the message has no Id.
                // In the no-Id case, ThumbUrl is opened as a local path.
                if (!download_msg.Contains(msg) && !download_failure.Contains(msg) && ((temp_img_path != null && File.Exists(temp_img_path)) || msg.Source.Id == null))
                {
                    if (msg.Source.Id == null) temp_img_path = body.ThumbUrl;
                    FileStream fsRead = null;
                    try
                    {
                       fsRead = new FileStream(temp_img_path, FileMode.Open, FileAccess.Read, FileShare.Read);
                        BinaryReader reader = new BinaryReader(fsRead);
                        reader.BaseStream.Seek(0, SeekOrigin.Begin); 
                        // The whole file is copied into memory so the file stream can be closed in
                        // finally while the image keeps reading from the MemoryStream.
                        byte[] data = reader.ReadBytes((int)reader.BaseStream.Length); //当成byte类型读取
                        MemoryStream stream = new MemoryStream(data);
                        msg.Image = Image.FromStream(stream);
                        if (ImageAnimator.CanAnimate(msg.Image))
                            ImageAnimator.Animate(msg.Image, null);
                        image = msg.Image;
                        drawImage = true;
                    }
                    catch (Exception)
                    {
                        image = failure;
                        // A bad or unreadable file is recorded here, so later paints show the
                        // failure image without reopening the file.
                        download_failure.Add(msg);
                    }
                    finally
                    {
                       fsRead?.Close();
                    }
                }
                else if (download_failure.Contains(msg))
                {
                    image = failure;
                }
                else if (!download_msg.Contains(msg))
                {
                    image = loading;
                    // First paint for this message: this starts the fetch, and its completion
                    // repaints the chat.
                    DownloadAsync(msg); 
                }
                else if (download_msg.Contains(msg))
                {
                    image = loading;
                }
            }
 

            if (drawImage)
            {
               e.Graphics.DrawImage(image, e.ClipRectangle,new Rectangle(0,0,image.Width,image.Height), GraphicsUnit.Pixel);
            }
            else
            {
                // Placeholder scale: take the smaller of thumbnail and placeholder on each side,
                // then divide the larger of those by the larger clip side, never going below 1.
                // Example: a 64x64 loading image in a 300x200 clip gives 64/300, raised to 1, so
                // it is drawn at 64x64 and centered 118 and 68 pixels in.
                var zoomImage = Convert.ToDecimal(Math.Max(Math.Min(body.ThumbPicWidth,image.Width),Math.Min(body.ThumbPicHeight,image.Height))) / Convert.ToDecimal(Math.Max(e.ClipRectangle.Width,e.ClipRectangle.Height));
                if (zoomImage < 1) zoomImage = 1;
                var scaledSize = new Size(Convert.ToInt32(image.Width / zoomImage), Convert.ToInt32(image.Height / zoomImage));
                var x = e.ClipRectangle.X + (e.ClipRectangle.Width - scaledSize.Width) / 2;
                var y = e.ClipRectangle.Y + (e.ClipRectangle.Height - scaledSize.Height) / 2;
                e.Graphics.DrawImage(image, new Rectangle(x, y, scaledSize.Width, scaledSize.Height), new Rectangle(0, 0, image.Width, image.Height), GraphicsUnit.Pixel);
            }

            //画动画，这一句是重点
            if (ImageAnimator.CanAnimate(image))
            {
                // IsGif is set only for a real picture, not for an animated placeholder.
                if (drawImage) msg.IsGif = true;
                // Set whenever the drawn image animates, placeholders included.
                e.Continuous = true;
                //更新当前帧图片，只要更新了当前帧图片，目标DC绘图就会变化  
                ImageAnimator.UpdateFrames(image);
            } 
            
        }

        public override void OnMouseEnter(object sender, EventArgs e)
        {
            base.OnMouseEnter(sender, e);
            // Every image item shows the hand cursor because a left click opens it.
            Cursor = Cursors.Hand;
        }

        public override void OnMouseDown(object sender, MouseEventArgs e)
        {
            base.OnMouseDown(sender, e);
            // The message itself arrives as the sender.
            var msg = sender as ImageMsg;
            if (e.Button == MouseButtons.Left)
            {
                var body = msg.Source.Body[0].Content as IImageMessageBody;
                var form = new PicturesShowForm();
                // The viewer's minimum size is the thumbnail size plus 80 pixels of height.
                var size = new Size(body.ThumbPicWidth, body.ThumbPicHeight+ 80);
                form.MinimumSize = size;
                // Messages with an Id are shown from their image body and those without one from
                // ThumbUrl, which matches how OnPaint reads them.
                if (!string.IsNullOrEmpty(msg.Source.Id))
                    form.ShowImage(body);
                else form.ShowImage(body.ThumbUrl);
            }
        }

        private void DownloadAsync(ImageMsg msg)
        {
            var body = msg.Source.Body[0].Content as IImageMessageBody;
            // Added before the checks so the message counts as pending; each early return below
            // removes it again.
            download_msg.Add(msg);
            // With no ThumbId there is no file name to use, so the message leaves the pending list
            // without being marked failed.
            if (string.IsNullOrEmpty(body.ThumbId))
            {
                download_msg.Remove(msg);
                return;
            }
            var thumbnail_path = Path.Combine(Path.GetTempPath(),"thumbnail");
            var temp_img_path = GetThumbnailFilePath(thumbnail_path, body.ThumbId);
            // A ThumbId that does not resolve inside the thumbnail folder fails the message at
            // once.
            if (temp_img_path == null)
            {
                download_msg.Remove(msg);
                download_failure.Add(msg);
                return;
            }
            // Read before the insert below, so it tells whether a download for this id is already
            // running; if one is, the message only joins the waiting list.
            var containsKey = download_list.ContainsKey(body.ThumbId);
            if (!download_list.ContainsKey(body.ThumbId))
            {
                download_list[body.ThumbId] = new List<ImageMsg>();  
            }
            var imageMsgs = download_list[body.ThumbId];
            imageMsgs.Add(msg);
            if (containsKey) return;

            if (!Directory.Exists(thumbnail_path)) Directory.CreateDirectory(thumbnail_path);
            // Proxy is cleared, so the request is made without a proxy.
            var wc = new WebClient {Proxy = null};


            // IMApp turns ThumbUrl into the download address, and the file is written to the
            // resolved thumbnail path.
            var uri = new Uri(IMApp.Instance.GetAttachmentUri(body.ThumbUrl));
            wc.DownloadFileCompleted += (sender, e) =>
            { 
                wc.Dispose();
                // A failed download fails every message waiting on this id, not only the first.
                if (e.Error != null)
                {
                    download_failure.AddRange(download_list[body.ThumbId]);
                }


                // Every waiting message leaves the pending list whether or not the download
                // succeeded. The id is then freed so a later request can download again, and the
                // repaint lets OnPaint find the file.
                download_list[body.ThumbId].ForEach(x=> download_msg.Remove(x));
                download_list.Remove(body.ThumbId);
                ChatUI.Invalidate();
            };
            wc.DownloadFileAsync(uri, temp_img_path);
        } 

        /// <summary>
        /// Resolves thumbId under thumbnailDir. It returns null for an empty id, for an id that
        /// throws while resolving, and for a path that lands outside the folder or on the folder
        /// itself. Example: with base T\thumbnail\, the id abc gives T\thumbnail\abc, while ..\abc
        /// resolves to T\abc and is rejected.
        /// </summary>
        private static string GetThumbnailFilePath(string thumbnailDir, string thumbId)
        {
            if (string.IsNullOrEmpty(thumbId)) return null;
            try
            {
                // The trailing separator makes the prefix test match whole folder names, so a
                // sibling folder such as thumbnail2 is not accepted.
                var baseDir = Path.GetFullPath(thumbnailDir).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
                var fullPath = Path.GetFullPath(Path.Combine(baseDir, thumbId));
                if (fullPath.Length > baseDir.Length && fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
                    return fullPath;
            }
            catch (Exception)
            {
            }
            return null;
        }
    }
}
