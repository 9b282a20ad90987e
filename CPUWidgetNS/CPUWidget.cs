/*
 * Adapts the CPU graph control to the SliderView host's widget contract. The host hands over its
 * UI interface through the setter, then calls Init with the saved XML. Init builds a Settings
 * object and the CPU control, and both share that same Settings instance with any option panel.
 * Later lifecycle calls (resize, show, hide, refresh, unload) are forwarded to the control, and
 * SaveXMLSettings serialises the shared settings back to the host.
 */
using System;
using SliderView.API;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace CPUWidgetNS
{
    public class CPUWidget : WidgetInterface
    {
        /// <summary>
        /// Created only in Init, so the forwarding members below require Init to have run first.
        /// </summary>
        private CPU widget;
        /// <summary>
        /// Must be set before Init, because Init passes it into the CPU constructor, which
        /// immediately calls setTitle on it.
        /// </summary>
        private SliderViewUIInterface m_UIInterface;

        private Settings settings;

        public override string Name
        {
            get { return SliderView.API.Translator.GetTranslation(this,"Name", "CPU", "Widget"); }
        }

        public override string Author
        {
            get { return "Alex Morgan"; }
        }

        public override string Version
        {
            get { return "v 1.0"; }
        }

        public override BitmapImage Icon
        {
            // Builds a new BitmapImage from the assembly's embedded resource on every read.
            get { return new BitmapImage(new Uri("pack://application:,,,/CPUWidget;component/Images/icon.png", UriKind.Absolute)); }
        }

        public override bool CanBeUnloadedOnHide
        {
            get { return false; }
        }

        public override bool HasOptionDialog
        {
            get { return true; }
        }
        public override UIElement OptionPanel
        {
            // Each read creates a fresh panel that edits the same Settings instance the graph
            // control holds.
            get { return new CPUOption(this); }
        }
        public override bool CanBeParent
        {
            get { return false; }
        }
        public override bool CanBeRefreshed
        {
            get { return false; }
        }
        public override bool NeedGetMouseClick
        {
            get { return false; }
        }
        public Settings getSettings()
        {
            return settings;
        }
        public override SliderViewUIInterface SliderViewUIInterface { 
            set { m_UIInterface = value; 
            } 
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
            return new Size(4, 2);
        }

        /// <summary>
        /// Null or empty XML, or a null result from Settings.Load, falls back to a default Settings
        /// with a 2000 ms interval.
        /// </summary>
        public override void Init(string xmlSettings)
        {
            if (xmlSettings != null && xmlSettings.Length > 0)
            {
                settings = (Settings)Settings.Load(typeof(Settings), xmlSettings);
            }
            if (xmlSettings == null || settings == null)
            {
                settings = new Settings();
            }
            widget = new CPU(m_UIInterface, settings);
        }
        public override void Unload()
        {
            widget.unload();
        }
        public override string SaveXMLSettings()
        {
            return settings.getXML();
        }
        /// <summary>
        /// Re-reads the shared Settings, so an interval typed in the option panel takes effect here
        /// by restarting the timer.
        /// </summary>
        public override void Refresh()
        {
            widget.RefreshSettings();
        }

        public override void OnResize(Size newSizeInPixel, Size newSizeInSquare)
        {
            widget.OnResize(newSizeInPixel, newSizeInSquare);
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
