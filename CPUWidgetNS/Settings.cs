/*
 * Holds the widget's persisted option, the graph timer period in milliseconds, defaulting to 2000.
 */
using System;
using SliderView.API;

namespace CPUWidgetNS
{
    public class Settings : XMLImportExport
    {
        
        public Settings()
        {
            RefreshInterval = 2000;
        }

        public Int32 RefreshInterval { get; set; }
    }
}
