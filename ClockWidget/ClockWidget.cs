/*
 * Connects the clock to the SliderView host. The host injects its UI interface, calls Init with
 * saved XML to build the Settings and the Clock control, forwards show, hide, refresh and unload
 * calls to that Clock, and asks for XML again when saving. One Settings instance is created here
 * and shared by reference with the Clock and with every option panel, so edits made in the panel
 * show up on the Clock's next render.
 */
using SliderView.API;

using System.Windows;
using System.Windows.Media.Imaging;

namespace ClockWidget
{
    public class ClockWidget : WidgetInterface
    {
        private Clock clock;
        private SliderViewUIInterface m_UIInterface;
        private Settings settings;

        public override string Name
        {
            get
            {
                return Translator.GetTranslation(this, "Name", "Clock", "Widget");
            }
        }

        public override string Author
        {
            get
            {
                return "Sam Example";
            }
        }

        public override string Version
        {
            get
            {
                return "v 1.0";
            }
        }

        public override BitmapImage Icon
        {
            get
            {
                return new BitmapImage(new System.Uri("pack://application:,,,/ClockWidget;component/Images/icon.png"));
            }
        }

        public override bool CanBeUnloadedOnHide
        {
            get
            {
                return true;
            }
        }

        public override bool HasOptionDialog
        {
            get
            {
                return true;
            }
        }

        public override UIElement OptionPanel
        {
            get
            {
                // A new ClockOption is built on every access and captures the current Settings and
                // UI interface, so Init and the interface setter must have run first.
                return new ClockOption(this);
            }
        }

        public override bool CanBeParent
        {
            get
            {
                return false;
            }
        }

        public override bool CanBeRefreshed
        {
            get
            {
                return false;
            }
        }

        public override bool NeedGetMouseClick
        {
            get
            {
                return false;
            }
        }

        public Settings getSettings()
        {
            return this.settings;
        }

        public override SliderViewUIInterface SliderViewUIInterface
        {
            set
            {
                this.m_UIInterface = value;
            }
        }

        public SliderViewUIInterface getUIInterface()
        {
            return this.m_UIInterface;
        }

        public override UIElement WidgetControl
        {
            get
            {
                return this.clock;
            }
        }

        public override Size GetDefaultSizeInSquare()
        {
            return new Size(4,2);
        }

        /// <summary>
        /// The UI interface setter must be called before Init, because the Clock constructor
        /// renders at once and pushes a title through that interface.
        /// </summary>
        public override void Init(string xmlSettings)
        {
            if (xmlSettings!=null && xmlSettings.Length > 0)
            {
                 this.settings = (Settings)Settings.Load(typeof(Settings), xmlSettings);
            }

            // This falls back to a 24-hour default when the input is null, when a load returns
            // null, or on a first call with an empty string, which skips loading and leaves the
            // field null.
            if (xmlSettings == null || this.settings == null)
            {
                this.settings = new Settings();
            }

            this.clock = new Clock(m_UIInterface, settings);
        }

        public override void Unload()
        {
            this.clock.unload();
        }

        public override string SaveXMLSettings()
        {
            return this.settings.getXML();
        }

        public override void Refresh()
        {
            // Re-renders at once from the shared Settings. The minute timer is not restarted, so
            // its tick schedule stays as it was.
            this.clock.RefreshSettings();
        }

        public override void OnResize(Size newSizeInPixel, Size newSizeInSquare)
        {
        }

        public override void OnShow(bool justAfterReLoaded)
        {
            this.clock.OnShow(justAfterReLoaded);
        }

        public override void OnHide()
        {
            this.clock.OnHide();
        }

        public override void OnNotifyClick()
        {
        }
    }
}
