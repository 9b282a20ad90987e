/*
 * Adapts the Web control to the host's widget contract. The host must set SliderViewUIInterface
 * before Init, because the Web constructor immediately uses it for the title and the stored image.
 * Init rebuilds Settings from the saved XML and creates the Web control. Afterwards, show, hide
 * and refresh calls are forwarded to it. One Settings instance is shared by reference with Web and
 * WebOption, so their edits are what SaveXMLSettings serializes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using SliderView.API;
using System.Windows.Media.Imaging;

namespace WebWidgetNS
{
    public class WebWidget : WidgetInterface
    {
        Web widget;
        SliderViewUIInterface m_UIInterface; 
        Settings settings;

        public WebWidget()
            : base()
        {
        }

        public override string Name
        {
            get { return Translator.GetTranslation(this, "Name", "Web Clip", "Widget"); }
        }

        public override string Author
        {
            get { return "Alex Sample"; }
        }

        public override string Version
        {
            get { return "v 1.0"; }
        }

 
        public override BitmapImage Icon
        {
            get { return new BitmapImage(new Uri("pack://application:,,,/WebWidget;component/Images/icon.png", UriKind.Absolute)); }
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
            get { return new WebOption(this); }
        }

        public override bool CanBeParent
        {
            get { return false; }
        } 

        public override bool CanBeRefreshed
        {
            get { return true; }
        }

        /// <summary>
        /// Before Init this reports true. After Init it mirrors Web's flag, which is true only
        /// while an uncropped capture is shown for dragging.
        /// </summary>
        public override bool NeedGetMouseClick
        {
            get
            {
                if (widget == null) 
                    return true;
                else
                    return widget.NeedMouseClick();
            }
        } 

        /// <summary>
        /// Returns the live instance rather than a copy, so the option panel's changes apply
        /// directly to this widget.
        /// </summary>
        public Settings getSettings()
        {
            return settings;
        }

        public override SliderViewUIInterface SliderViewUIInterface 
        {
            set { m_UIInterface = value;  }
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
        /// An empty or null string, or XML that loads as null, falls back to a default Settings
        /// with an empty url and zero offsets.
        /// </summary>
        public override void Init(string xmlSettings)
        {
            if (xmlSettings != null && xmlSettings.Length > 0)
                settings = (Settings) XMLImportExport.Load(typeof(Settings), xmlSettings);
            if (xmlSettings == null || settings == null)
                settings = new Settings();
            widget = new Web(this.m_UIInterface, settings); 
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
        /// Recaptures the page from the url, skipping the stored clip.
        /// </summary>
        public override void Refresh()
        {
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
