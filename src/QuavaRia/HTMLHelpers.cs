using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Web;

namespace QuavaRia
{
    /// <summary>
    /// makes somewhat of a thumbnail for the HTML of a web page. strips HTML tags,
    /// and renders a page into an image file
    /// </summary>
    public static class HTMLHelpers
    {
        public static string ExtractTextOnly(string strHtml)
        {
            if (String.IsNullOrEmpty(strHtml))
                return String.Empty;
            // Only complete tags with no nested angle brackets are removed; a stray < or > stays
            // in the text, and entities are not decoded.
            return Regex.Replace(strHtml, "<[^<>]+>", String.Empty);
        }

        public static string ExtractTextAndEncode(string strHtml)
        {
            // Encoding after stripping keeps any remaining angle brackets from being read as
            // markup when the text is placed in HTML.
            return HttpUtility.HtmlEncode(ExtractTextOnly(strHtml));
        }

        /// <summary>
        /// Generates a thumbnail png file (with a white background) from the specified file URL.
        /// Useful for adding quick thumbnails of web pages to a system.
        /// </summary>
        /// <param name="url">the source URL (file path, or URL)</param>
        /// <param name="filePathPng">file path to the output thumbnail png file</param>
        /// <param name="virtualWidth">the width of the virtual screen onto which to draw the web
        /// page. Usually the screen width (1024 etc)</param>
        /// <param name="virtualHeight">the height of the virtual screen. Usually the screen height
        /// (768, 1024 etc)</param>
        /// <param name="thumbnailWidth">the width of the output thumbnail png file. 256 is a good
        /// size. The height is calculated so that the aspect ratio is maintained.</param>
        public static void MakeHtmlPreviewThumbnailPng(
            string url, string filePathPng,
            int virtualWidth, int virtualHeight, int thumbnailWidth)
        {
            //create the main bitmap
            if ((virtualHeight == 0) || (virtualWidth == 0))
                throw new ArgumentException("You must specify a valid image size");
            
            // A zero width or height is rejected above because the thumbnail height divides by the
            // virtual width and a zero-sized bitmap cannot be created.
            using(Bitmap mainbmp = MakeHtmlPreviewBitmap(url, virtualWidth, virtualHeight))
            {
                //create the thumbnail bitmap
                int thumbnailHeight = (int)(thumbnailWidth *
                                         ((double)virtualHeight / virtualWidth));
                using(Bitmap thumbbmp = ImageHelpers.Resize(mainbmp, thumbnailWidth, thumbnailHeight))
                {
                    thumbbmp.Save(filePathPng, ImageFormat.Png);
                }
            }
        }

        /// <summary>
        /// Generates a full-size screenshot of the web page at the specified URL and saves it as a
        /// PNG file. Useful for adding quick thumbnails of web pages to a system.
        /// </summary>
        /// <param name="url">the source URL (file path, or URL)</param>
        /// <param name="filePathPng">file path to the output png file</param>
        /// <param name="width">the width of the virtual screen onto which to draw the web page.
        /// Usually the screen width (1024 etc)</param>
        /// <param name="height">the height of the virtual screen. Usually the screen height (768,
        /// 1024 etc)</param>
        public static void MakeHtmlPreviewPng(string url, string filePathPng, 
          int width, int height)
        {
            MakeHtmlPreview(url, filePathPng, ImageFormat.Png, width, height);
        }

        /// <summary>
        /// Generates a full-size screenshot of the web page at the specified URL and saves it as a
        /// file. Useful for adding quick thumbnails of web pages to a system.
        /// </summary>
        /// <param name="url">the source URL (file path, or URL)</param>
        /// <param name="filePath">file path to the output file</param>
        /// <param name="imageFormat">the output file format</param>
        /// <param name="width">the width of the virtual screen onto which to draw the web page.
        /// Usually the screen width (1024 etc)</param>
        /// <param name="height">the height of the virtual screen. Usually the screen height (768,
        /// 1024 etc)</param>
        public static void MakeHtmlPreview(
            string url, string filePath, ImageFormat imageFormat, int width, int height)
        {
            using (Bitmap bmp = MakeHtmlPreviewBitmap(url, width, height))//generate the image
            {
                //Save the bitmap
                bmp.Save(filePath, imageFormat);
            }
        }

        /// <summary>
        /// Makes a bitmap of the specified HTML file and virtual screen size.
        /// Useful to make screen grabs of web pages, or to get thumbnails
        /// of web pages in your code.
        /// Note that this method is not very thread-safe, so don't
        /// expect this method to work if there are multiple threads
        /// in your application. It works well with a single-threaded scenario though.
        /// </summary>
        /// <param name="url">file path or url to the html file you need a thumbnail for</param>
        /// <param name="width">width of the virtual H-T-M-L screen (try 1024)</param>
        /// <param name="height">height of the virtual screen (try 600)</param>
        [STAThread]
        public static Bitmap MakeHtmlPreviewBitmap(string url, int width, int height)
        {
            // The WebBrowser control is an ActiveX control and can only be created on a
            // single-threaded apartment thread, so any other caller fails early with a clear
            // message.
            if (Thread.CurrentThread.GetApartmentState() != ApartmentState.STA)
            {
                throw new ThreadStateException(
                  "This method must be executed by a thread in an STA state");
            }

            using (WebBrowser browser = new WebBrowser())//create the browser to handle the rendering
            {
                //set size, and stop external real estate-munching activities
                browser.ScriptErrorsSuppressed = true;
                browser.ScrollBarsEnabled = false;

                browser.Size = new Size(width, height);
                // Cancelling new windows keeps pop-ups from opening outside the hidden control
                // during rendering.
                browser.NewWindow += delegate(object sender, System.ComponentModel.CancelEventArgs eargs)
                {
                    eargs.Cancel = true;
                };

                //attempt navigation
                try
                {
                    browser.Navigate(url);
                }
                catch (Exception exception)
                {
                    throw new InvalidOperationException(
                      String.Format("An error occurred when browsing to {0} : {1}", url, exception.Message),
                      exception);
                }

                //wait till we're done loading the page, and handle some events
                while (browser.ReadyState != WebBrowserReadyState.Complete)
                {
                    // Pumping messages lets the control process its load events; without it
                    // ReadyState would never reach Complete. The loop has no timeout, so a page
                    // that never completes blocks this thread.
                    Application.DoEvents();//this may cause some reentrancy, but is necessary
                }

                //create the bitmap for the specified viewport size
                Bitmap bmp = new Bitmap(width, height);

                //did we fail to create the bitmap because of insufficient memory?
                if (bmp == null)
                {
                    throw new OutOfMemoryException(
                      String.Format(
                        "Could not create bitmap of dimesions {0} x {1}.",
                        width, height));
                }

                //prepare the rectangle and draw the WebBrowser control to it.
                //This does not capture the parts that are outside of the viewport.
                Rectangle rect = new Rectangle(0, 0, width, height);
                // Only the viewport of width by height is drawn; content below or beyond it is not
                // captured.
                browser.DrawToBitmap(bmp, rect);

                //return the bitmap
                return bmp;
            }
        }
    }
}
