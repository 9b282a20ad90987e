/*
 * Turns a web page into a fixed clip. It loads the url in an off-screen WinForms WebBrowser, draws
 * the page into a 1280 by 8000 pixel bitmap and shows it in a scroll viewer. The user drags the
 * bitmap to choose an offset. On hide or reload, the area at that offset, sized to the widget, is
 * cropped and saved in the host store under "webImage". m_siteImage decides the mode: while it is
 * set, drags move the view; once it is null, a click opens the url. Later sessions show the stored
 * clip without loading the page.
 */
using System;
using SliderView.API;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Resources;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;

namespace WebWidgetNS
{
    public partial class Web : System.Windows.Controls.UserControl
    {
        SliderViewUIInterface m_UIInterface; 

        private Settings m_settings;
        private System.Windows.Forms.WebBrowser browser = null;
        /// <summary>
        /// Pointer position and scroll offsets recorded at mouse-down. The drag handler measures
        /// every move against them.
        /// </summary>
        private Point  scrollStartPoint;
        private Point scrollStartOffset;
        /// <summary>
        /// The full uncropped capture. CropSiteBitmap clears it, which switches the control from
        /// drag mode to click-to-open mode.
        /// </summary>
        private BitmapImage m_siteImage = null;
        private bool m_NeedMouseClick;
        /// <summary>
        /// Set by OnShow so that a capture finishing after a reload is cropped immediately in
        /// showDocument.
        /// </summary>
        private bool m_justAfterReload; 

        public Web(SliderViewUIInterface _UIInterface, Settings settings)
        {
            InitializeComponent(); 
            m_UIInterface = _UIInterface;
            m_settings = settings;
            Logo.Visibility = System.Windows.Visibility.Visible;
            LogoNoConnection.Visibility = System.Windows.Visibility.Collapsed;
            LoadingTxt.Visibility = System.Windows.Visibility.Collapsed;
            applySetting();
        }
        public bool NeedMouseClick()
        {
            return m_NeedMouseClick;
        }

        /// <summary>
        /// A new browser is created for each load and disposed in showDocument, once the page has
        /// been drawn; one still loading is disposed here, when a new load replaces it, or at unload.
        /// </summary>
        private void LoadURL(string url)
        {
            LoadingTxt.Visibility = System.Windows.Visibility.Visible;
            Logo.Visibility = System.Windows.Visibility.Collapsed;
            LogoNoConnection.Visibility = System.Windows.Visibility.Collapsed;

            if (browser != null) browser.Dispose();
            browser = new System.Windows.Forms.WebBrowser();
            browser.NewWindow += new System.ComponentModel.CancelEventHandler(browser_NewWindow);
            browser.ScriptErrorsSuppressed = true; 
            // These fixed dimensions are also the size of the captured bitmap, so they bound the
            // offsets a user can drag to.
            browser.Width = 1280;
            browser.Height = 8000;
            browser.ScriptErrorsSuppressed = true;
            browser.FileDownload += new EventHandler(browser_FileDownload);  
            browser.Navigating += new WebBrowserNavigatingEventHandler(browser_Navigating); 
            browser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(browser_DocumentCompleted);
            browser.Navigate(url);
        }

        void browser_FileDownload(object sender, EventArgs e)
        {
        }

        private void browser_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        { 
            if (e.Url.ToString().StartsWith("res://ieframe.dll"))
            {
                Logo.Visibility = System.Windows.Visibility.Collapsed;
                LoadingTxt.Visibility = System.Windows.Visibility.Collapsed;
                LogoNoConnection.Visibility = System.Windows.Visibility.Visible;
                RenderImage.Source = null;
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Pop-up windows requested by the page are suppressed so nothing opens outside the widget.
        /// </summary>
        void browser_NewWindow(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = true;
        }


        private void browser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // It fires once per frame too; the page is drawn when the top document is complete.
            if (browser.ReadyState != WebBrowserReadyState.Complete)
                return;
            showDocument();
        }

        private void showDocument()
        {
            Logo.Visibility = System.Windows.Visibility.Collapsed;
            System.Drawing.Bitmap bm = new System.Drawing.Bitmap(browser.Width, browser.Height);
            browser.DrawToBitmap(bm, new System.Drawing.Rectangle(0, 0, browser.Width, browser.Height));
            m_siteImage = CMyBitmap.createBitmapImageFromBitmap(bm, new System.Drawing.Size(0,0), 100L);
            bm.Dispose();
            // Freezing makes the image immutable, so the crop can read it and the
            // Dispatcher.Invoke in CropSiteBitmap can use it across threads.
            m_siteImage.Freeze(); 
            LoadingTxt.Visibility = System.Windows.Visibility.Collapsed;
            RenderImage.Source = m_siteImage;
            if (browser != null && browser.Document != null)
                setTitle(browser.Document.Title);
            // Reapplies the offsets saved in a previous session, so the capture reopens at the
            // previously chosen area.
            ScrollBitmap.ScrollToHorizontalOffset(m_settings.xoffset);
            ScrollBitmap.ScrollToVerticalOffset(m_settings.yoffset);
            m_NeedMouseClick = true; 
            browser.Dispose();
            browser = null;
            // If the window is hidden, no one can drag, and after a reload the saved offsets are
            // final, so in both cases the capture is cropped at once.
            if (!m_UIInterface.isWindowVisible() || m_justAfterReload) 
            {
                   CropSiteBitmap();
                    m_justAfterReload = false;
            }
        }

        /// <summary>
        /// With refresh false, a stored clip takes priority and the page is not loaded. m_siteImage
        /// stays null, so the clip opens the url when clicked. With refresh true, the store is
        /// skipped and the page is captured again.
        /// </summary>
        private void applySetting(bool refresh=false)
        {
            setTitle(string.IsNullOrEmpty(m_settings.url) ? "Web Clip" : m_settings.url);
            System.Drawing.Bitmap image=null;
            if (!refresh)
                image = m_UIInterface.loadDrawingBitmapFromStore("webImage");
            if (image != null)
            {
                RenderImage.Source = CMyBitmap.createBitmapImageFromBitmap(image);
                Logo.Visibility = System.Windows.Visibility.Collapsed;
            }
            else if (m_settings.url.Trim().Length > 0)
            {
                LoadURL(m_settings.url);
            }
            else
            {
                RenderImage.Source = null;
                Logo.Visibility = System.Windows.Visibility.Visible;
                LogoNoConnection.Visibility = System.Windows.Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Callers pass null to get the default title.
        /// </summary>
        void setTitle(String title=null)
        {
            if (title == null) title = "Web clip";
            m_UIInterface.setTitle(title);
        }

        public void unload()
        {
            if (browser != null)
            {
                browser.Dispose();
                browser = null;
            }
        }

        public void RefreshSettings()
        {
            applySetting(true);
        }

        /// <summary>
        /// If the capture is still loading, m_siteImage is null and nothing is cropped here.
        /// showDocument crops instead when it finishes, using the stored flag.
        /// </summary>
        public void OnShow(bool justAfterReLoaded)
        {
            m_justAfterReload = justAfterReLoaded;
            if (justAfterReLoaded)
            {
                CropSiteBitmap();
            
            }
        }

        /// <summary>
        /// Hiding fixes the current drag position into the saved clip.
        /// </summary>
        public void OnHide()
        {
             CropSiteBitmap();
        }

        /// <summary>
        /// Offsets are truncated to whole pixels. For example, xoffset 120.6, yoffset 40.2 and a
        /// 400 by 200 widget give the rectangle (120, 40, 400, 200). The rectangle is kept inside
        /// the capture: it is at most the capture's size, and an offset too near the edge moves back.
        /// </summary>
        private void CropSiteBitmap()
        {
           m_NeedMouseClick=false;
           if (m_siteImage != null)
            {
                Size widgetSize = m_UIInterface.getSizeInPixel();
                int width = Math.Min((int)widgetSize.Width, m_siteImage.PixelWidth);
                int height = Math.Min((int)widgetSize.Height, m_siteImage.PixelHeight);
                CroppedBitmap cb = new CroppedBitmap(m_siteImage,
                    new Int32Rect(Math.Min((int)m_settings.xoffset, m_siteImage.PixelWidth - width),
                        Math.Min((int)m_settings.yoffset, m_siteImage.PixelHeight - height), width, height));
                cb.Freeze();
                // The cropped image begins at the chosen offset, so the viewer is scrolled back to
                // 0,0. The UI update goes through the control's dispatcher.
                this.Dispatcher.Invoke(new Action(() => { RenderImage.Source = cb; ScrollBitmap.ScrollToHorizontalOffset(0); ScrollBitmap.ScrollToVerticalOffset(0); }));
                m_UIInterface.saveDrawingBitmapToStore("webImage", CMyBitmap.createBitmapFromBitmapSource(cb));
                // Clearing the capture makes later calls skip the crop, and turns clicks into
                // opening the url.
                m_siteImage = null;
            }
        }

        private void browser_MouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = false; 
        }

        private void browser_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {

        }

        /// <summary>
        /// In clip mode, a click hides the window and runs the url as a shortcut. In drag mode, it
        /// records the start of the drag and captures the mouse so moves outside the image still
        /// arrive.
        /// </summary>
        private void RenderImage_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (m_siteImage == null)
            {
                m_UIInterface.hideWidnow();
                m_UIInterface.runShortcut(m_settings.url, "", "");
                e.Handled = true;
            }
            else
            {
                scrollStartPoint = e.GetPosition(ScrollBitmap);
                scrollStartOffset.X = ScrollBitmap.HorizontalOffset;
                scrollStartOffset.Y = ScrollBitmap.VerticalOffset;
                RenderImage.CaptureMouse(); 
            }
        }

        private void RenderImage_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (m_siteImage == null)
                return; 
            RenderImage.ReleaseMouseCapture(); 
        }

        private void RenderImage_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (m_siteImage == null)
                return; 
            if (RenderImage.IsMouseCaptured)
            {
                Point currentPoint = e.GetPosition(ScrollBitmap); 
                // The offset moves opposite to the pointer. For example, starting at (100, 50)
                // with offset (0, 0) and moving to (70, 20) gives a delta of (30, 30), so the view
                // scrolls to (30, 30).
                Vector delta = new Vector(scrollStartPoint.X - currentPoint.X,scrollStartPoint.Y - currentPoint.Y);
                Point scrollTarget = new Point();
                scrollTarget.X = scrollStartOffset.X + delta.X;
                scrollTarget.Y = scrollStartOffset.Y + delta.Y;
                ScrollBitmap.ScrollToHorizontalOffset(scrollTarget.X);
                ScrollBitmap.ScrollToVerticalOffset(scrollTarget.Y);
                // These offsets in the shared Settings are what CropSiteBitmap crops at and what
                // SaveXMLSettings persists.
                m_settings.xoffset = ScrollBitmap.HorizontalOffset;
                m_settings.yoffset = ScrollBitmap.VerticalOffset;
            }
        }
    }
}
