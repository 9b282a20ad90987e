/*
 * Adapts the tile to the SliderView host: the host assigns the UI interface, calls Init with saved
 * XML, then shows the control and later asks for saved XML, refreshes and unloads. Init builds the
 * Settings and the Today control. Today's constructor already calls into the interface, so
 * SliderViewUIInterface must be set before Init. The same Settings instance goes to Today and to
 * every options panel, so edits there reach Today on the next Refresh and SaveXMLSettings.
 */
using System;
using System.Windows;
using SliderView.API;
using System.Windows.Media.Imaging;

namespace TodayWidgetNS
{
    public class TodayWidget : WidgetInterface
    {
        private Today widget;
        private SliderViewUIInterface m_UIInterface;

        private Settings settings;

        public override string Name
        {
            get { return Translator.GetTranslation(this, "Name", "Today", "Widget"); }
        }

        public override string Author
        {
            get { return "Example Author"; }
        }

        public override string Version
        {
            get { return "v 1.0"; }
        }

        public override BitmapImage Icon
        {
            get { return new BitmapImage(new Uri("pack://application:,,,/TodayWidget;component/Images/icon.png", UriKind.Absolute)); }
        }

        public override bool HasOptionDialog
        {
            get { return true; }
        }

        public override bool CanBeUnloadedOnHide
        {
            get { return false; }
        }

        public override UIElement OptionPanel
        {
            // A new panel is built on each access, reading the current settings.
            get { return new TodayOption(this); ; }
        }

        public override bool CanBeParent
        {
            get { return false; }
        }

        public override bool CanBeRefreshed
        {
            get { return true; }
        }

        public override bool NeedGetMouseClick
        {
            get { return false; }
        }

        public Settings getSettings()
        {
            return settings;
        }

        public override SliderViewUIInterface SliderViewUIInterface
        {
            set { m_UIInterface = value; }
        }

        public SliderViewUIInterface getUIInterface()
        {
            return m_UIInterface;
        }

        public override UIElement WidgetControl
        {
            get { return widget; }
        }

        public override Size GetDefaultSizeInSquare()
        {
            // Measured in host grid squares: four wide, two high.
            return new Size(4, 2);
        }

        public override void Init(string xmlSettings)
        {
            // Null, empty or unparsable XML all fall back to defaults: an empty string skips Load,
            // leaving settings null for the next check.
            if (xmlSettings != null && xmlSettings.Length != 0)
            {
                settings = (Settings)Settings.Load(typeof(Settings), xmlSettings);
            }
            if (xmlSettings == null || settings == null)
            {
                settings = new Settings();
            }

            widget = new Today(m_UIInterface, settings);
        }

        public override void Unload()
        {
            widget.unload();
        }

        public override String SaveXMLSettings()
        {
            // Serialises the current settings, including the encrypted login strings.
            return settings.getXML();
        }

        public override void Refresh()
        {
            // Re-reads the settings into Today, rebuilding its timers with the current interval.
            widget.RefreshSettings();
        }

        public override void OnResize(Size newSizeInPixel, Size newSizeInSquare)
        {
        }

        public override void OnShow(bool justAfterReLoaded)
        {
            widget.OnShow(justAfterReLoaded);
        }

        public override void OnHide()
        {
            widget.OnHide();
        }

        public override void OnNotifyClick()
        {
        }
    }
}
