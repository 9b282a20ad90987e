using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using SliderView.API;
using System.Xml.Serialization;

namespace TodoWidgetNS
{
    public class TodoWidget : WidgetInterface
    {
        Todo todo;
        SliderViewUIInterface m_UIInterface;
        Settings settings;

        // INFORMATION DE BASE DU WIDGET
        public override string Name
        {
            get
            {
                return Translator.GetTranslation(this, "Name", "Todo", "Widget");
            }
        }

        public override string Author
        {
            get
            {
                return "ZalraTra";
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

                Uri _Uri = new Uri("pack://application:,,,/TodoWidget;component/Images/icon.png", UriKind.Absolute);
                return new BitmapImage(_Uri);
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
                return false;
            }
        }

        public override UIElement OptionPanel
        {
            get
            {
                return new TodoOption(this);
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
                return true;
            }
        }

        public override bool NeedGetMouseClick
        {
            get
            {
                return true;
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
                m_UIInterface = value;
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
                return todo;
            }
        }

        public override Size GetDefaultSizeInSquare()
        {
            return new Size(4,2);
        }

        /// <summary>
        /// For a null string, or a load that returns null, default Settings are used. An empty
        /// string skips loading and gets defaults when no settings were loaded before.
        /// </summary>
        public override void Init(string xmlSettings)
        {
            if (xmlSettings != null && xmlSettings.Length > 0)
            {
                this.settings = (Settings)XMLImportExport.Load(typeof(Settings), xmlSettings);
            }
            if (xmlSettings == null || this.settings == null)
            {
                this.settings = new Settings();
            }

            todo = new Todo(this.m_UIInterface, settings);
        }

        public override void Unload()
        {
            todo.unload();
        }

        public override string SaveXMLSettings()
        {
            // Settings are non-null after Init, which always assigns them.
            return this.settings.getXML();
        }

        public override void Refresh()
        {
            todo.RefreshSettings();
        }

        public override void OnResize(Size newSizeInPixel, Size newSizeInSquare)
        {
        }

        public override void OnShow(bool justAfterReLoaded)
        {
        }

        public override void OnHide()
        {
        }

        public override void OnNotifyClick()
        {

        }
    }
}
