/*
 * Keeps the main window's widget tiles in one ordered list whose order sets their z-order, lays
 * the tiles out in columns, and finds widget plugins on disk. Adding, removing or focusing a tile
 * renumbers every tile's z-order from its list index, so the last tile in the list is on top.
 * Removing or clearing asks a loaded widget to unload, or flags a widget that is still loading to
 * unload once loading ends. Plugin discovery scans the subfolders of the widgets folder beside the
 * executing assembly, loads each matching DLL by reflection and keeps its name, path and icon.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;
using System.Windows;

namespace SliderViewWPF
{
    public class CMyWidgetManager
    {
        private MainWindow m_MainWindow;
        private int currentParent;
        private List<CMyWidget> m_ListWidget;
        private double HORIZONTAL_OFFSET;
        private List<CMyWidgetDllInfo> m_WidgetDllList;

        public CMyWidgetManager(MainWindow mainwindow , double horizontalOffset = 0)
        {
            m_ListWidget = new List<CMyWidget>();
            m_WidgetDllList = new List<CMyWidgetDllInfo>();

            HORIZONTAL_OFFSET = horizontalOffset;
            currentParent = 0;

            SetHorizontalScrollOffset(horizontalOffset);
            m_MainWindow = mainwindow;
        }

        /// <summary>
        /// When the manager is garbage collected, this unloads or flags each remaining tile through
        /// clearWidget.
        /// </summary>
        ~CMyWidgetManager()
        {
            clearWidget();
        }

        public MainWindow getMainWindow()
        {
            return m_MainWindow;
        }

        public void SetHorizontalScrollOffset(double offset)
        {
            HORIZONTAL_OFFSET = offset;
        }

        private void setWidgetZOrder()
        {
            // Z-order equals list index, so three tiles get 0, 1 and 2, and the tile added or
            // focused last sits on top.
            int z = 0;
            foreach (CMyWidget w in m_ListWidget)
            {
                w.setZOrder(z++);
            }
        }

        public void addWidget(CMyWidget widget)
        {
            // A tile already in the list is ignored, so adding it twice neither duplicates it nor
            // renumbers the z-orders.
            if (!this.m_ListWidget.Contains(widget))
            {
                this.m_ListWidget.Add(widget);
                setWidgetZOrder();
            }
        }

        public void removeWidget(CMyWidget widget)
        {
            // A null interface means the widget's DLL has not finished loading, so setCallUnload
            // marks it to unload once loading ends.
            if (widget.getWidgetInterface() != null)
            {
                CMyLog.write(CMyLog.LogLevel.DEBUG, "removeWidget : call unload " + widget.getDLL());
                widget.getWidgetInterface().Unload();
            }
            else
            {
                widget.setCallUnload();
                CMyLog.write(CMyLog.LogLevel.DEBUG, "removeWidget : widget not loaded , unload after loading set " + widget.getDLL());
            }

            // Renumbering afterwards keeps the z-orders contiguous. A tile not in the list is left
            // out of the list, but it is still unloaded or flagged.
            this.m_ListWidget.Remove(widget);
            setWidgetZOrder();
        }


        public void clearWidget()
        {
            foreach (CMyWidget widget in m_ListWidget)
            {
                if (widget.getWidgetInterface() != null)
                {
                    CMyLog.write(CMyLog.LogLevel.DEBUG, "clearWidget : call unload " + widget.getDLL());
                    widget.getWidgetInterface().Unload();
                }
                else
                {
                    widget.setCallUnload();
                    CMyLog.write(CMyLog.LogLevel.DEBUG, "ClearWidget : widget not loaded , unload after loading set :" + widget.getDLL());
                }         
            }

            // The list is emptied only after the loop, because changing a List during foreach
            // throws.
            this.m_ListWidget.Clear();
        }

        public int getCurrentParent()
        {
            return this.currentParent;
        }

        public void setCurrentParent(int p)
        {
            this.currentParent = p;
        }

        
        /// <summary>
        /// Gives the horizontal span covered by all tiles except GOBACK. For example, a tile at
        /// X=10 with width 100 and one at X=200 with width 50 give xLeft 10 and xRight 250.
        /// </summary>
        public void getWidgetRangeHorizontalPosition( out double xLeft, out double xRight)
        {
            if (m_ListWidget.Count == 0)
            {
                xLeft = 0;
                xRight = 0;
                return;
            }

            // The Int32 extremes make the first counted tile set both bounds.
            xLeft = Int32.MaxValue;
            xRight = Int32.MinValue;

            foreach (CMyWidget widget in m_ListWidget)
            {
                if (widget.getType() == CMyWidget.WidgetType.GOBACK_WIDGET)
                    continue;

                Point position = widget.getPosition();
                if (position.X < xLeft)
                {
                    xLeft = position.X;
                }

                if (position.X + widget.getWidth() > xRight)
                {
                    xRight = position.X + widget.getWidth();
                }
            }
            // Only the GOBACK tile: the range is empty, as with no tile at all
            if (xLeft > xRight)
            {
                xLeft = 0;
                xRight = 0;
            }
        }

        public void setFocusWidget(CMyWidget widget)
        {
            // Remove then Add moves the tile to the end, which is the top of the z-order. A tile
            // not yet in the list is simply appended.
            this.m_ListWidget.Remove(widget);
            this.m_ListWidget.Add(widget);

            setWidgetZOrder();
        }

        public List<CMyWidget> getWidgets(bool includeGoBackButton = false)
        {
            if (includeGoBackButton)
            {
                // This returns the live list itself, so a caller's changes alter the manager's
                // tiles. The other branch returns a new filtered copy.
                return m_ListWidget;
            }
            else
            {
                List<CMyWidget> widgets = new List<CMyWidget>(m_ListWidget.Count);
                foreach (CMyWidget widget in m_ListWidget)
                {
                    if (widget.getType() != CMyWidget.WidgetType.GOBACK_WIDGET)
                    {
                        widgets.Add(widget);
                    }
                }

                return widgets;
            }
        }

        /// <summary>
        /// Fills columns from top to bottom, in list order, GOBACK tile included. For example, with
        /// top 0, bottom 100 and tiles of height 40, the tiles land at y=0 and y=44. The third
        /// would end at 128, past 100, so it starts a new column at left plus the widest tile so
        /// far plus 4.
        /// </summary>
        public void ArrangeOnRect(Rect rect)
        {
            double left = rect.Left;
            double top = rect.Top;
            double right = rect.Right;
            double bottom = rect.Bottom;
            double x = left;
            double y = top;
            double maxWidth = 0;

            const double VERTICAL_GAP = 4.0;
            const double HORIZONTAL_GAP = VERTICAL_GAP ;

            foreach (CMyWidget widget in m_ListWidget)
            {
                if ((y + widget.getHeight()) > bottom)
                {
                    x += maxWidth + HORIZONTAL_GAP;
                    y = top;
                    maxWidth = 0;
                }

                // maxWidth tracks only the current column, so the next column's x clears that
                // column's widest tile.
                if (widget.getWidth() > maxWidth)
                {
                    maxWidth = widget.getWidth();
                }

                widget.SetPosition(x, y);
                
                y += widget.getHeight() + VERTICAL_GAP;
            }
        }

        public List<CMyWidgetDllInfo> getWidgetdllList()
        {
            // Each call rescans the disk and loads every plugin DLL again.
            LoadWidgetDllList();
            return m_WidgetDllList;
        }

        private void LoadWidgetDllList()
        {
            m_WidgetDllList.Clear();

            string dirpath = getWidgetDllPath();

            if (!Directory.Exists(dirpath))
            {
                return;
            }

            // For each subfolder N, this builds the path "N\N.dll" relative to the widgets folder.
            // LoadWidgetDLL adds that folder. A folder named ClockWidget gives
            // ClockWidget\ClockWidget.dll.
            IEnumerable<string> widgetPaths = from x in Directory.GetDirectories(dirpath)
                                              select Path.GetFileNameWithoutExtension(x) + "\\" + Path.GetFileNameWithoutExtension(x) + ".dll";
                                                

            foreach (string widgetPath in widgetPaths)
            {
                // The check ignores case. Since the path is N\N.dll, only folders whose name ends
                // in "widget" pass.
                if (widgetPath.ToLower().IndexOf("widget.dll") != -1)
                {

                    SliderView.API.WidgetInterface widgetComponent = LoadWidgetDLL(widgetPath);
                    if (widgetComponent != null)
                    {
                        // Exceptions from the plugin's Name or Icon getters are shown to the user,
                        // and that plugin is left out of the list.
                        try
                        {
                            CMyWidgetDllInfo widgetDllInfo = new CMyWidgetDllInfo();
                            widgetDllInfo.name = widgetComponent.Name;
                            widgetDllInfo.path = widgetPath;
                            widgetDllInfo.icon = widgetComponent.Icon;
                            widgetDllInfo.description = widgetDllInfo.name;

                            m_WidgetDllList.Add(widgetDllInfo);
                        }
                        catch (Exception ex)
                        {
                            CMyLog.write(CMyLog.LogLevel.DEBUG_AND_MSGBOX, ex.Message);
                        }
                    }
                    
                    // Only the metadata is kept. The plugin instance is dropped.
                    widgetComponent = null;
                }
            }
        }



        /// <summary>
        /// With rootFolder set, this returns the assembly's own folder. Otherwise it returns that
        /// folder's widgets subfolder.
        /// </summary>
        public static string getWidgetDllPath(bool rootFolder = false)
        {
            string executingDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            if (!rootFolder)
            {
                executingDir = executingDir + "\\widgets";
            }
            return executingDir;
        }

        /// <summary>
        /// Inside this method, Path names the string parameter, not System.IO.Path. Every failure
        /// is logged and returns null, so callers only need a null check.
        /// </summary>
        public static SliderView.API.WidgetInterface LoadWidgetDLL(string Path)
        {
            string errorMsg = "";

            SliderView.API.WidgetInterface widgetComponent = null;
            try
            {
                // Turns the relative N\N.dll path into a full path under the widgets folder.
                Path = getWidgetDllPath() + "\\" + Path;

                Assembly ExternalAssembly = null;
                Type WidgetComponentType = null;

                try
                {
                    ExternalAssembly = Assembly.LoadFrom(Path);

                    // If several types implement WidgetInterface, only the first that GetTypes
                    // returns is used.
                    WidgetComponentType = ExternalAssembly.GetTypes().FirstOrDefault(type => typeof(SliderView.API.WidgetInterface).IsAssignableFrom(type));
                }
                catch (ReflectionTypeLoadException ex)
                {
                    errorMsg = "Failed to load widget from " + Path + "\n" + ex;
                    CMyLog.write(CMyLog.LogLevel.ERROR, errorMsg);
                    return null;
                }

                if (WidgetComponentType == null)
                {
                    errorMsg = "Failed to find widget in " + Path;
                    CMyLog.write(CMyLog.LogLevel.ERROR, errorMsg);
                    return null;
                }

                // Activator needs a public parameterless constructor. Without one it throws, and
                // the outer catch logs it.
                widgetComponent = Activator.CreateInstance(WidgetComponentType) as SliderView.API.WidgetInterface;

                if (widgetComponent == null)
                {
                    CMyLog.write(CMyLog.LogLevel.ERROR, "LoadWidgetDLL :WidgetComponent null");
                    return null;
                }

            }
            catch (Exception ex)
            {
                CMyLog.write(CMyLog.LogLevel.ERROR, "LoadWidgetDLL :Error loading DLL :" + ex.Message);
                return null;
            }

            return widgetComponent;
        }
    }
}
