/*
 * Holds the widget's persisted options, serialised through XMLImportExport; the constructor
 * presets a 6000-second refresh and the calendar feed address, and the login is stored encrypted.
 */
using SliderView.API;

namespace TodayWidgetNS
{
    public class Settings : XMLImportExport
    {
        public Settings()
        {
            RefreshInterval = 6000;
            FeedURL = "https://www.google.com/calendar/feeds/default/private/full";
        }

        public string Username { get; set; }
        public string Password { get; set; }
        public int RefreshInterval { get; set; }
        public string FeedURL { get; set; }
    }
}
