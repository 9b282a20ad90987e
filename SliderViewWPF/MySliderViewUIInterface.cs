//Custom SliderView interface

using System;
using System.Drawing;
using System.Windows.Media;
using System.Windows;
using System.Diagnostics;
using System.Net;
using System.Windows.Threading;
using System.Windows.Controls;
using SliderView.API;

namespace SliderViewWPF
{
    /// <summary>
    /// Adapts the SliderViewUIInterface calls to the WPF host. Most members just forward to the
    /// MyWidgetControl given at construction and return its result unchanged. Proxy lookup, web
    /// client creation, process launch and logging are handled here instead.
    /// </summary>
    internal class MySliderViewUIInterface : SliderViewUIInterface
    {
        /// <summary>
        /// Set once in the constructor and never checked for null. Every forwarding member
        /// dereferences it, so building this class with a null control makes those calls throw.
        /// </summary>
        MyWidgetControl m_widgetControl;

        public MySliderViewUIInterface(MyWidgetControl widgetControl)
            : base()
        {
            m_widgetControl = widgetControl;
        }

        public override void clickWidgetAnimation(d_clickWidgetAnimationCompleted onCompleted = null)
        {
            m_widgetControl.clickWidgetAnimation(onCompleted);
        }
        public override void enterToWidgetDesktop()
        {
            m_widgetControl.enterToWidgetDesktop();
        }
        public override bool runShortcut()
        {
            return m_widgetControl.runShortcut();
        }
        public override bool runShortcut(string shortcut, string arg, string dir)
        {
            return m_widgetControl.runShortcut(shortcut, arg, dir);
        }
        /// <summary>
        /// The override keeps the base class spelling and forwards to the control's correctly
        /// spelled hideWindow.
        /// </summary>
        public override void hideWidnow()
        {
            m_widgetControl.hideWindow();
        }

        /// <summary>
        /// Builds a proxy only when the proxyIP setting is non-empty. It uses that host with
        /// proxyPort and attaches credentials from the user, password and domain settings. When
        /// proxyIP is null or empty the result is null, meaning no proxy is configured.
        /// </summary>
        public override System.Net.WebProxy getProxy()
        {
            System.Net.WebProxy P = null;
            if (!String.IsNullOrEmpty(Properties.Settings.Default.proxyIP))
            {
                P = new System.Net.WebProxy(Properties.Settings.Default.proxyIP, Properties.Settings.Default.proxyPort);
                P.Credentials = new NetworkCredential(Properties.Settings.Default.proxyUser, Properties.Settings.Default.proxyPass, Properties.Settings.Default.proxyDomain);
            }
            return P;
        }

        public override System.Net.WebClient getInternetConnection(bool useProxySetting = true)
        {
            try
            {
                System.Net.WebClient client = new System.Net.WebClient();
                // getProxy may return null here. A WebClient whose Proxy is null connects
                // directly. When useProxySetting is false the client keeps its default proxy
                // instead.
                if (useProxySetting) client.Proxy = getProxy();
                return client;
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// The verb is passed straight to the shell launch, for example "open". Any exception from
        /// Process.Start, such as a missing file, is turned into false. True only means the start
        /// call did not throw, not that the program succeeded.
        /// </summary>
        public override bool runCommand(string verb, string command)
        {
            try
            {
                ProcessStartInfo processStart = new ProcessStartInfo();
                processStart.Verb = verb;
                processStart.FileName = command;
                Process.Start(processStart);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        public override void CloseOptionPanel(WidgetInterface widget, bool saveSettings = true)
        {
            m_widgetControl.CloseOptionPanel(widget, saveSettings);
        }
        public override bool isWindowVisible()
        {
            return m_widgetControl.isWindowVisible();
        }
        public override void writeLog(string message)
        {
            // Every widget message goes in at DEBUG level, whatever the widget's intent.
            CMyLog.write(CMyLog.LogLevel.DEBUG, message);
        }
        public override ImageBrush loadImageBruhFromStore(string imageKey)
        {
            return m_widgetControl.loadImageBruhFromStore(imageKey);
        }
        public override Bitmap loadDrawingBitmapFromStore(string imageKey)
        {
            return m_widgetControl.loadDrawingBitmapFromStore(imageKey);
        }
        public override bool saveDrawingBitmapToStore(string imageKey, Bitmap bitmap)
        {
            return m_widgetControl.saveDrawingBitmapToStore(imageKey, bitmap);
        }
        public override bool saveTextToStore(string StringKey, string Text, int index = 0)
        {
            return m_widgetControl.saveTextToStore(StringKey, Text, index);
        }
        public override string getTextFromStore(string StringKey, int index = 0)
        {
            return m_widgetControl.getTextFromStore(StringKey, index);
        }
        public override long getNbTextFromStore(string StringKey)
        {
            return m_widgetControl.getNbTextFromStore(StringKey);
        }
        public override bool deleteTextFromStore(string StringKey, int index = 0)
        {
            return m_widgetControl.deleteTextFromStore(StringKey, index);
        }

        public override void setTitle(string widgetTitle)
        {
            // Invoke runs the update on the control's UI thread, so widgets may call setTitle from
            // any thread. It is synchronous, so the caller waits until the dispatcher reaches this
            // Background-priority item.
            m_widgetControl.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
                {
                    m_widgetControl.setWidgetTitle(widgetTitle);
                }));
        }

        public override System.Windows.Size getSizeInPixel()
        {
            return m_widgetControl.getSizeInPixel();
        }

        public override System.Windows.Size getSizeInSquare()
        {
            return m_widgetControl.getSizeInSquare();
        }

        public override int getNbChild()
        {
            return m_widgetControl.getNbChild();
        }
    }

}
