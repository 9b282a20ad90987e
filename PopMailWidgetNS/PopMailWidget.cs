/*
 * Adapts the host's widget contract to the PopMail tile control. The host assigns the
 * SliderViewUIInterface and then calls Init with the saved XML. Init builds a Settings object,
 * falling back to defaults, and creates the PopMail control from it. Later lifecycle calls
 * (refresh, resize, show, hide, unload) are forwarded to that control, and saving returns the
 * settings as XML. The option panel is built anew on each access and edits the same Settings
 * instance the control reads.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using SliderView.API;
using OpenPop.Pop3;



namespace PopMailWidgetNS
{
    /// <summary>
    /// Holds the only reference to the Settings object, which is shared by the PopMail control and
    /// every option panel.
    /// </summary>
    public class PopMailWidget : WidgetInterface
    {

        //member
        PopMail widget;
        SliderViewUIInterface m_UIInterface;
        Settings settings;

        public override string Name { get { return Translator.GetTranslation(this, "Name", "PopMail", "Widget"); } }
        public override string Author { get { return "Sam Sample"; } }
        public override string Version { get { return "v 1.0"; } }
        /// <summary>
        /// A pack URI pointing to an image resource embedded in this assembly.
        /// </summary>
        public override BitmapImage Icon { get { return new BitmapImage(new Uri("pack://application:,,,/PopMailWidget;component/Images/icon.png", UriKind.Absolute)); } }
        public override bool HasOptionDialog { get { return true; } }
        public override bool CanBeUnloadedOnHide { get { return false; } }
        public override UIElement OptionPanel
        {
            get
            {
                // A new option panel is built on each access, so its form always starts from the
                // current settings.
                return new PopMailOption(this);
            }
        }

		public override bool CanBeParent{get{return false;}}

		public override bool CanBeRefreshed{get{return true;}}

		public override bool NeedGetMouseClick{get{return false;}}
		public Settings getSettings()
		{
			return settings;
		}	
		
		public override SliderViewUIInterface SliderViewUIInterface{set{m_UIInterface = value;}}
		public SliderViewUIInterface getUIInterface()
		{
		return m_UIInterface;
		}
		
		public override UIElement WidgetControl {get{return widget;}}
		
		/// <summary>
		/// The size is measured in grid squares: 4 wide and 2 high.
		/// </summary>
		public override Size GetDefaultSizeInSquare(){return new Size(4,2);}

		public override void Init(string xmlSettings)
		{
			// An empty string is treated the same as null and does not reach the loader.
			if(xmlSettings!=null && xmlSettings.Length!=0)
			{
				settings = (Settings)XMLImportExport.Load(typeof(Settings), xmlSettings);
			}
			// This also catches the case where xmlSettings was empty, or Load returned null, so
			// settings is never null after Init.
			if (xmlSettings == null || settings==null)
			{
				settings = new Settings();
			}
			// The UI interface must already be set, because the PopMail constructor calls setTitle
			// through it straight away.
			widget = new PopMail(m_UIInterface, settings);
		}

		public override void Unload()
		{
			// Stops and detaches both PopMail timers, so no polling or bouncing continues after
			// unload.
			widget.unload();
		}

		public override string SaveXMLSettings()
		{
			return settings.getXML();
		}


	    public override void Refresh()//override refresh
		{
			// Re-reads the shared Settings, so edits made through the option panel take effect:
			// new credentials, title and poll interval.
			widget.RefreshSettings();
		}


        public override void OnResize(Size newSizeInPixel, Size newSizeInSquare)
        {  
            widget.OnResize(newSizeInPixel, newSizeInSquare);
        }
        public override void OnShow(bool justAfterReLoaded) { widget.OnShow(justAfterReLoaded); }
        public override void OnHide() { widget.OnHide(); }
        public override void OnNotifyClick() { }
    }
}
