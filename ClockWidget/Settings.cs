/*
 * Holds the saved time format, which is 24-hour unless loaded XML replaces it.
 */
using System.Xml.Serialization;

using SliderView.API;

namespace ClockWidget
{
    public class Settings : XMLImportExport
    {
        public int TimeFormat { get; set; }

        public Settings()
        {
            TimeFormat = 24;
        }
    }
}
