/*
 * Wraps one launcher tile: a MyWidgetControl for display, plus the saved state (shortcut, icon,
 * background bitmap, id, parent, stacking order, plug-in library path and XML settings). The
 * constructor builds the control and places it, and geometry, opacity and background calls are
 * forwarded to that control. LoadWidgetDll then loads the plug-in through CMyWidgetManager and
 * runs its Init on the control's dispatcher. It then places the plug-in's control inside the tile,
 * and only that step clears the invalid flag. Set the library, settings and setCallUnload before
 * calling LoadWidgetDll, because loading reads them once; getXMLSettings asks the loaded plug-in
 * for its current settings rather than returning the stored text.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;


using SliderView.API;

namespace SliderViewWPF
{
    public class CMyWidget
    {

        /// <summary>
        /// GOBACK_WIDGET tiles skip plug-in loading entirely, and their control is built with false
        /// as its second constructor argument.
        /// </summary>
        public enum WidgetType
        {
            DEFAULT_WIDGET,
            GOBACK_WIDGET
        }
        public enum WidgetStickyState
        {
            SCROLLABLE_WIDGET,
            STICKY_WIDGET
        }

        private MyWidgetControl m_WidgetControl;
        private WidgetInterface m_widgetInterface;
        /// <summary>
        /// Starts at 2x2 and is replaced by the plug-in's own answer after a successful load, or
        /// reset to 2x2 if the plug-in throws.
        /// </summary>
        private System.Windows.Size m_DefaultSizeInSquare=new System.Windows.Size(2,2);
        /// <summary>
        /// Starts true and is cleared only inside LoadWidgetContent once the plug-in control is
        /// placed; this class never clears it for GOBACK tiles, which load nothing.
        /// </summary>
        private bool m_InvalidWidget = true;

        private Point activeMovingClickPosition;
        private SliderView.API.CMyBitmap m_Bitmap = null;
        private SliderView.API.CMyBitmap m_Icon = null;

        private int m_Parent = 0;
        private int m_ID=0;
        private int m_Order=0;
        private string m_Title="";
        private string m_Shortcut="";
        private string m_ShortcutParam="";
        private string m_ShortcutDir="";
        private string m_DLL;
        private string m_XMLSettings;
        private WidgetType m_Type;
        private WidgetStickyState m_StickyState;
        private bool m_IsSavable = true;
        /// <summary>
        /// When set before loading, the plug-in is initialised and then unloaded at once, and is
        /// never kept as m_widgetInterface.
        /// </summary>
        private bool m_callUnload=false;

        /// <summary>
        /// The control must exist before SetPosition and SetSize run, because both forward to it;
        /// parent is an integer id, not an object.
        /// </summary>
        public CMyWidget(MainWindow mainWindow,int parent, double x, double y, double width, double height, WidgetType type = WidgetType.DEFAULT_WIDGET)
        {
            m_Parent = parent;	
            setTitle("");
            setShortcut("");
            setShortcutParam("");
            setShortcutDir("");

            setType( type);

            setStickyState(WidgetStickyState.SCROLLABLE_WIDGET);
            setIsSavable(true);

            m_WidgetControl = new MyWidgetControl(mainWindow, (type != WidgetType.GOBACK_WIDGET));
            // Lets code that holds only the control find its owning tile.
            m_WidgetControl.Tag = this;
            SetPosition(x, y);
            SetSize(width, height);

            m_DLL = "";
            m_XMLSettings = "";
            m_callUnload = false;
            
        }
        /// <summary>
        /// Runs on the finalizer thread, so everything is caught: an exception escaping a finalizer
        /// would end the process.
        /// </summary>
        ~CMyWidget()
        {
            try
            {
                CMyLog.write(CMyLog.LogLevel.DEBUG, "~CMyWidget : id=" + getID() + " name=" + ((m_widgetInterface == null) ? "<noname>" : m_widgetInterface.Name));
                m_widgetInterface=null;
            }
            catch(Exception ex)
            {
                CMyLog.write(CMyLog.LogLevel.ERROR,"~CMyWidget ERROR:"+ex.Message);
            }

        }
        /// <summary>
        /// Has an effect only if called before LoadWidgetDll.
        /// </summary>
        public void setCallUnload()
        {
            m_callUnload = true;
        }

        public void setInvalidWidget(bool widgetIsInvalid=true)
        {
            m_InvalidWidget = widgetIsInvalid;
        }
        public bool IsWidgetInvalid()
        {
            return m_InvalidWidget;
        }
        /// <summary>
        /// A null xmlsettings means the text stored by SetXMLSettings is used. An empty library
        /// path is replaced by the shortcut plug-in and written back, so getDLL returns that path
        /// afterwards. Returns true for GOBACK tiles without loading anything.
        /// </summary>
        public bool LoadWidgetDll(string xmlsettings=null)
        {
            if (getType() == WidgetType.GOBACK_WIDGET)
            {
                return true;
            }
            if (string.IsNullOrEmpty(m_DLL))
                m_DLL = "ShortcutWidget\\ShortcutWidget.dll";

            return LoadWidgetContent(m_DLL, xmlsettings);
        }

        /// <summary>
        /// Returns false when the library does not load, when Init fails both with the settings and
        /// with null, when the plug-in has no control, or when the immediate unload fails; in every
        /// such case the tile stays invalid.
        /// </summary>
        private bool LoadWidgetContent(string dll, string xmlsettings = null)
        {
            WidgetInterface loadedDLL = null;
            // Only null falls back to the stored settings; an empty string is passed to Init as
            // is.
            if (xmlsettings == null)
            {
                xmlsettings = m_XMLSettings;
            }
            MySliderViewUIInterface svi = new MySliderViewUIInterface(m_WidgetControl);
            CMyLog.write(CMyLog.LogLevel.DEBUG, "Loading dll :" + dll);
            CMyLog.write(CMyLog.LogLevel.DEBUG, "Loading dll with settings :" + xmlsettings);
            loadedDLL = LoadWidget(dll);
            if (loadedDLL == null)
            {
                CMyLog.write(CMyLog.LogLevel.ERROR, "Error loading dll :" + dll);
                return false; 
            }
            CMyLog.write(CMyLog.LogLevel.DEBUG, "Loading OK");

            // The UI interface is attached before Init so the plug-in can use it while
            // initialising.
            loadedDLL.SliderViewUIInterface = svi;
            
            //Initialize the widget
            try
            {
                // Dispatcher.Invoke rethrows exceptions from the delegate, which is what lets the
                // catch below retry.
                m_WidgetControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.ContextIdle, (Action)delegate()
                {
                   loadedDLL.Init(xmlsettings);
                });
            }
            catch(Exception e)
            {
                CMyLog.write(CMyLog.LogLevel.ERROR, "Widget :" + dll + " Init settings Error :" + e.Message);
                //retry
                try
                {
                    // Second attempt with null settings, so unreadable saved settings do not lose
                    // the tile.
                    m_WidgetControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.ContextIdle, (Action)delegate()
                    {
                        loadedDLL.Init(null);
                    });
                }
                catch(Exception ex)
                {
                    CMyLog.write(CMyLog.LogLevel.ERROR, "Widget :" + dll + " Init with null settings Error :" + ex.Message);
                    return false;
                }
            }
            // A plug-in that produced no control is rejected before it is stored in
            // m_widgetInterface.
            if (loadedDLL.WidgetControl == null)
            {
                CMyLog.write(CMyLog.LogLevel.ERROR, "No widget control ! :" + dll);
                return false;
            }
            // This path returns true but leaves m_widgetInterface unset and the tile invalid, so
            // getXMLSettings will later return an empty string.
            if (m_callUnload == true)
            {
                CMyLog.write(CMyLog.LogLevel.DEBUG, "Unload widget just after loading  ! :" + dll);
                try
                {
                    m_WidgetControl.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, (Action)delegate()
                    {
                        loadedDLL.Unload();
                    });
                    return true;
                }
                catch(Exception e)
                {
                    CMyLog.write(CMyLog.LogLevel.ERROR, "Widget :" + dll + " Error during unloading just after loading :" + e.Message);
                    return false;
                }
            }

            // Must be assigned before the block below, which reads it.
            m_widgetInterface = loadedDLL;
           
            //Set the content of the widget (copy from dll to widget control)
            m_WidgetControl.Dispatcher.Invoke((Action)delegate()
            {
                try
                {
                    m_WidgetControl.setWidgetControl(m_widgetInterface.WidgetControl);
                    m_WidgetControl.setWidgetState(MyWidgetControl.WidgetState.READY);
                    SliderView.API.Translator.Translate(m_widgetInterface.WidgetControl,"Widget");
                    setInvalidWidget(false);
                }
                catch (Exception e)
                {
                    CMyLog.write(CMyLog.LogLevel.ERROR, "Error setting widget control in desktop :" + e.Message);
                }
            });
             try
             {
                m_DefaultSizeInSquare = m_widgetInterface.GetDefaultSizeInSquare();
             }
             catch(Exception)
             {
                 m_DefaultSizeInSquare = new Size(2, 2);
             }
            return true;
        }


        public System.Windows.Size GetDefaultSizeInSquare()
        {
            return m_DefaultSizeInSquare;
        }
        public void SetMainWindow(MainWindow mainWindow)
        {
            m_WidgetControl.setMainWindow(mainWindow);
        }
        public string getDLL()
        {
            return m_DLL;
        }
        /// <summary>
        /// Returns the plug-in's live settings, not m_XMLSettings, so a tile whose plug-in never
        /// loaded saves an empty string even if SetXMLSettings was given text.
        /// </summary>
        public string getXMLSettings()
        {
            if (getWidgetInterface() != null)
            {
                return getWidgetInterface().SaveXMLSettings();
            }
            return "";
        }
        /// <summary>
        /// Read only by the next load; it does not change a plug-in that is already loaded.
        /// </summary>
        public void SetXMLSettings(string xml)
        {
            m_XMLSettings = xml;
        }
        public void setDll(string dll)
        {
            m_DLL = dll;
        }
        /// <summary>
        /// Later geometry and background calls go to the new control; this method does not set its
        /// Tag.
        /// </summary>
        public void setWidgetControl(MyWidgetControl control)
        {
            m_WidgetControl = control;
        }
        public MyWidgetControl getWidgetControl()
        {
            return m_WidgetControl;
        }
        public WidgetInterface getWidgetInterface()
        {
            return m_widgetInterface;
        }
       public void setWidgetInterface(WidgetInterface widgetinterface)
        {
            m_widgetInterface = widgetinterface;
        }
        public Color getBackgroundColor1()
        {
            return m_WidgetControl.getBackgroundColor1();
        }
        public Color getBackgroundColor2()
        {
            return m_WidgetControl.getBackgroundColor2();
        }
        public void setType(WidgetType type)
        {
            m_Type = type;
        }
        public WidgetType getType()
        {
            return m_Type;
        }

        public bool IsSavable()
        {
            return m_IsSavable;
        }
        public void setIsSavable(bool savable)
        {
            m_IsSavable  = savable;
        }

        public void setStickyState( WidgetStickyState sticky)
        {
            m_StickyState = sticky;
        }
        public WidgetStickyState getStickyState()
        {
            return m_StickyState;
        }	
        public int getID()
        {
            return m_ID;
        }
        public void setID(int id)
        {
            m_ID = id;
        }

        public int getZOrder()
        {
            return m_Order;
        }
        public void setZOrder(int ord)
        {
            m_Order = ord;
        }
        public int getParent()
        {
            return m_Parent;
        }
        public void setParent(int p)
        {
            m_Parent = p;
        }
        public Point getActiveMovingClickPosition()
        {
            return activeMovingClickPosition;
        }
        public void setActiveMovingClickPosition(Point p)
        {
            activeMovingClickPosition = p;
        }

        /// <summary>
        /// Only y is limited: below -10 it becomes 0, and above the primary screen height it
        /// becomes 50 less than that height. On a 1080-high screen, y=1200 gives 1030, y=-5 stays
        /// -5 and y=-20 gives 0. The Point overload below applies no limit.
        /// </summary>
        public void SetPosition(double x, double y)
        {
            if (y < -10)
            {
                y = 0;
            }
            if(y > SystemParameters.PrimaryScreenHeight)
            {
                y = SystemParameters.PrimaryScreenHeight - 50;
            }
            m_WidgetControl.SetPosition(x, y);
        }

        public void SetPosition(Point pt)
        {
            m_WidgetControl.SetPosition(pt.X, pt.Y);
        }
        public Point getPosition()
		{
            return m_WidgetControl.getPosition();
        }
        public void SetBackgroundcolor(Color color)
        {
            m_WidgetControl.SetBackgroundcolor(color);
        }
        public void SetBackgroundcolor(Color color1, Color color2)
        {
            m_WidgetControl.SetBackgroundcolor(color1, color2);
        }
        public void SetBrush(Brush b)
        {
            m_WidgetControl.SetBrush(b);
        }
        public void SetBitmap(string filename)
        {
            m_WidgetControl.SetBitmap(filename);
        }
        /// <summary>
        /// A null buffer clears the stored bitmap, and the overload it calls then paints a
        /// transparent brush.
        /// </summary>
        public void SetBitmap(byte[] buffer)
        {
            m_Bitmap = null;
            if(buffer!=null)
            {
                m_Bitmap = new SliderView.API.CMyBitmap();
                m_Bitmap.loadBitmap(buffer);
             }
            SetBitmap(m_Bitmap);

        }
		/// <summary>
		/// Keeps the converted bitmap so getBitmapData can return it later.
		/// </summary>
		public void SetBitmap(System.Drawing.Bitmap bmp)
        {
            m_Bitmap = new SliderView.API.CMyBitmap();
            m_Bitmap.loadBitmap(bmp);

            var br=m_Bitmap.createBrush(100);
            SetBrush(br);
            
        }
        /// <summary>
        /// Null gives a fully transparent brush rather than leaving the previous picture in place.
        /// </summary>
        public void SetBitmap(SliderView.API.CMyBitmap bmp)
        {
            if (bmp != null)
            {
                var br = bmp.createBrush(100);
                SetBrush(br);
            }
            else
            {
                SetBrush(new SolidColorBrush(Color.FromArgb(0,0,0,0)));
            }
            m_Bitmap = bmp;
        }
        /// <summary>
        /// SetBitmap(string) never fills m_Bitmap, so a background set from a file name gives null
        /// here.
        /// </summary>
        public byte []  getBitmapData()
        {
            if (m_Bitmap == null)
            {
                return null;
            }
            return m_Bitmap.getByte(90);
        }
        public byte[] getIconData()
        {
            if (m_Icon == null)
            {
                return null;
            }
            return m_Icon.getByte(90);
        }

        public SliderView.API.CMyBitmap getBitmap()
        {
            return m_Bitmap;
        }
        public double getOpacity()
        {
            return m_WidgetControl.Opacity;
        }
        public void setOpacity(double op)
        {
            m_WidgetControl.Opacity = op;
        }
     
        public SliderView.API.CMyBitmap getIcon()
        {
            return m_Icon;
        }
        /// <summary>
        /// Unlike SetBitmap(byte[]), a null buffer keeps the current icon.
        /// </summary>
        public void SetIcon(byte[] buffer)
        {
            if(buffer!=null)
            {
                m_Icon = new SliderView.API.CMyBitmap();
                m_Icon.loadBitmap(buffer);
            }
        }

		public void SetIcon(System.Drawing.Bitmap bmp)
        {
            m_Icon = new SliderView.API.CMyBitmap();
            m_Icon.loadBitmap(bmp);
        }
        public void SetIcon(SliderView.API.CMyBitmap icon)
        {
            m_Icon = icon;
        }
        public string getTitle()
        {
            return m_Title;
        }
        public void setTitle(string title)
        {
            m_Title = title;
        }

      
		public void SetScale(ScaleTransform scale )
		{
            m_WidgetControl.SetScale(scale);
		}
        public void Scale(double scaleX, double scaleY)
		{
            m_WidgetControl.Scale(scaleX, scaleY);
		}
		public void SetSize(double width, double height)
		{
			m_WidgetControl.SetSize(width, height);
		}
        public double getWidth()
        {
            return m_WidgetControl.getWidth();
        }
        public double getHeight()
        {
            return m_WidgetControl.getHeight();
        }

		/// <summary>
		/// Relative gives the centre inside the tile; otherwise the position is added. With
		/// position (100,50) and size 200x80: relative (100,40), absolute (200,90).
		/// </summary>
		public Point getCenter(bool relativeposition=true)
		{
			if(relativeposition)
            {
                return new Point(getWidth() / 2, getHeight() / 2);
            }
            else
            {
                Point pt = getPosition();
                return new Point(pt.X + getWidth() / 2, getPosition().Y + getHeight() / 2);
            }
		}

        public void setShortcut(string filename)
		{
            m_Shortcut = filename;
		}
        public string getShortcut()
		{
			return m_Shortcut;
		}
		public void setShortcutParam(string param)
		{
            m_ShortcutParam = param;
		}
		
		  
        public string getShortcutParam()
		{
			return m_ShortcutParam;
		}


		public void setShortcutDir(string dir)
		{
            m_ShortcutDir=dir;
		}
		/// <summary>
		/// Keeps the text before the last backslash, without that backslash: a file name whose only
		/// backslash follows "C:" gives "C:", and a name with no backslash gives an empty string.
		/// </summary>
		public void setShortDirFromFilename(string filename )
		{
			int   index=filename.LastIndexOf('\\');
			if(index==-1)index=0;
            m_ShortcutDir = filename.Substring(0,index);
		}
		
        public string getShortcutDir()
		{
            return m_ShortcutDir;
		}


       
        /// <summary>
        /// A null result from the manager is what LoadWidgetContent treats as a failed load.
        /// </summary>
        private WidgetInterface LoadWidget(string Path)
        {
            return CMyWidgetManager.LoadWidgetDLL(Path);
        }
 
    }
}
