/*
 * What the host offers to one widget: click animation, navigation, shortcuts, the network proxy,
 * the log, the option panel, and a store of pictures and texts kept per tile. The host hands a
 * new instance to each widget before Init.
 */
using System.Drawing;
using System.Windows.Media;

namespace SliderView.API
{
    public abstract class SliderViewUIInterface
    {
        /// <summary>
        /// Runs once the host's click animation has ended.
        /// </summary>
        public delegate void d_clickWidgetAnimationCompleted();

        public abstract void clickWidgetAnimation(d_clickWidgetAnimationCompleted onCompleted = null);
        public abstract void enterToWidgetDesktop();
        public abstract bool runShortcut();
        public abstract bool runShortcut(string shortcut, string arg, string dir);
        public abstract void hideWidnow();

        public abstract System.Net.WebProxy getProxy();
        public abstract System.Net.WebClient getInternetConnection(bool useProxySetting = true);
        public abstract bool runCommand(string verb, string command);

        public abstract void CloseOptionPanel(WidgetInterface widget, bool saveSettings = true);
        public abstract bool isWindowVisible();
        public abstract void writeLog(string message);

        // store api
        public abstract ImageBrush loadImageBruhFromStore(string imageKey);
        public abstract Bitmap loadDrawingBitmapFromStore(string imageKey);
        public abstract bool saveDrawingBitmapToStore(string imageKey, Bitmap bitmap);
        public abstract bool saveTextToStore(string StringKey, string Text, int index = 0);
        public abstract string getTextFromStore(string StringKey, int index = 0);
        public abstract long getNbTextFromStore(string StringKey);
        public abstract bool deleteTextFromStore(string StringKey, int index = 0);

        public abstract void setTitle(string widgetTitle);
        public abstract System.Windows.Size getSizeInPixel();
        public abstract System.Windows.Size getSizeInSquare();
        public abstract int getNbChild();
    }
}
