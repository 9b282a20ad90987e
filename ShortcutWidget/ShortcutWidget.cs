/*
 * Plugin entry point that the SliderView host drives through WidgetInterface. The host must set
 * the SliderViewUIInterface property before Init, because Init builds the Shortcut control from
 * that interface and the loaded Settings. WidgetControl returns that control, and Unload, Refresh
 * and SaveXMLSettings act on it and on the same Settings object. OptionPanel hands out a
 * ShortcutOption that edits this Settings object directly through getSettings and getUIInterface.
 */
using System;
using System.Windows;

using SliderView.API;

using System.Windows.Media.Imaging;

namespace ShortcutWidget
{
    public class ShortcutWidget : WidgetInterface
    {
        private Shortcut shortcut;
        private SliderViewUIInterface m_UIInterface;
        private Settings settings;

       public override string Name { get
           {
               return Translator.GetTranslation(this, "Name", "Shortcut", "Widget");
           }
            }

        public override string Author
        {
            get { return "Sample Author"; }
        }
         public override string Version
        {
            get { return "v 1.0"; }
        }
        public override BitmapImage Icon
        {
            // Each read builds a new BitmapImage from the Images/icon.png resource of this
            // assembly.
            get {  return new BitmapImage(new Uri("pack://application:,,,/ShortcutWidget;component/Images/icon.png", UriKind.Absolute)); }
        }
        public override bool HasOptionDialog
        {
            get { return true;  }
        }
        public override bool CanBeUnloadedOnHide
        {
            get { return true; }
        }
        public override UIElement OptionPanel
        {
            // Each read creates a new panel, which reads the current settings and stored images.
            get {  return new ShortcutOption(this); }
        }
        public override bool CanBeParent
        {
            get { return true; }
        }
        public override bool CanBeRefreshed
        {
            get { return false; }
        }
        public override bool NeedGetMouseClick
        {
            get { return false; }
        }
        /// <summary>
        /// public get access to settings
        /// </summary>
        /// <returns></returns>
        public Settings getSettings()
        {
            return settings;
        }
        public override SliderView.API.SliderViewUIInterface SliderViewUIInterface
        {
            set { m_UIInterface = value; }
        }

        public SliderViewUIInterface getUIInterface()
        {
            return m_UIInterface;
        }


        public override UIElement WidgetControl
        {
            get {
                return shortcut;
            }
        }

        public override System.Windows.Size GetDefaultSizeInSquare()
        {
            return new System.Windows.Size(2,2);
        }
        public override void Init(string xmlSettings)
        {
            // Null or empty XML skips parsing. When the XML is null, or Load returns null,
            // defaults are used; an empty string on the first Init also ends up with defaults,
            // because settings is still null at that point.
            if (xmlSettings != null && xmlSettings.Length != 0)
            {
                this.settings = (Settings)Settings.Load(typeof(Settings), xmlSettings);
            }
            if (xmlSettings == null || this.settings == null)
            {
                        this.settings = new Settings();
            }
            // Built last, so the control receives the final settings object and the interface set
            // beforehand.
            this.shortcut = new Shortcut(m_UIInterface, this.settings);
        }
        public override void Unload()
        {
                // Requires a prior Init, since the control exists only after Init has run.
                this.shortcut.unload();

        }
        public override string SaveXMLSettings()
        {
            return this.settings.getXML();
        }
        public override void Refresh()
        {
             // Reapplies the title, background and icon from the current settings and store.
             this.shortcut.RefreshSettings();
        }
        public override void OnResize(System.Windows.Size newSizeInPixel, System.Windows.Size newSizeInSquare)
        {

        }
        public override void OnShow(bool justAfterReLoaded)
        {

        }
        public override void OnHide() {


        }

        public override void OnNotifyClick()
        {

        }
    }
}
