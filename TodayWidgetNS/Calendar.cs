/*
 * Queries the Google Calendar data feed for events from now through the next 30 days and reduces
 * the first returned entry to a CalendarData. It returns null when the range holds no events. On
 * any exception it logs the message and returns a CalendarData carrying only that message, so
 * callers get either null or something to display.
 */
using System;
using Google.GData.Calendar;
using Google.GData.Client;
using Google.GData.Extensions;
using SliderView.API;

namespace TodayWidgetNS
{
    public class Calendar
    {
        public CalendarData GetFeedOfToday(SliderViewUIInterface uiInterface, string feedUrl, string user, string pass)
        {
            CalendarData result = null;

            try
            {
                CalendarService service = new CalendarService("SliderViewTodayWidget");
                service.setUserCredentials(user, pass);
                // Routes the request through the host's proxy when one is configured.
                if (uiInterface.getProxy() != null)
                {
                    GDataRequestFactory rf = (GDataRequestFactory)service.RequestFactory;
                    rf.Proxy = uiInterface.getProxy();
                }

                EventQuery query = new EventQuery(feedUrl);
                query.StartTime = DateTime.Now;
                // The window ends at midnight 30 days ahead, e.g. a call at 15:00 on the 1st
                // covers until 00:00 on the 31st.
                query.EndTime = DateTime.Today.AddDays(1 * 30);
                query.SortOrder = CalendarSortOrder.ascending;

                EventFeed calendarFeed = service.Query(query);
                if (calendarFeed.Entries.Count > 0)
                {
                    // Only the first entry of the result sorted by ascending start time, the next
                    // event, is used.
                    EventEntry entry = (EventEntry)calendarFeed.Entries[0];

                    result = new CalendarData();
                    result.Title = entry.Title.Text;

                    // Location is set only when the first location has a non-empty value, so the
                    // tile can collapse that line otherwise.
                    if (entry.Locations.Count > 0 && !string.IsNullOrEmpty(entry.Locations[0].ValueString))
                    {
                        result.Location = entry.Locations[0].ValueString;
                    }

                    if (entry.Content != null)
                    {
                        result.Description = entry.Content.Content;
                    }

                    // Times[0] is the first occurrence; without one, both times keep
                    // default(DateTime).
                    if (entry.Times.Count > 0)
                    {
                        result.BeginTime = entry.Times[0].StartTime;
                        result.EndTime = entry.Times[0].EndTime;
                    }
                }
            }
            catch (Exception exp)
            {
                uiInterface.writeLog("Today widget : " + exp.Message);

                result = new CalendarData();
                result.Description = exp.Message;
            }

            return result;
        }
    }

    /// <summary>
    /// Plain holder passed from the worker thread to the UI; unset strings stay null.
    /// </summary>
    public class CalendarData
    {
        public string Title;
        public string Location;
        public string Description;
        public DateTime BeginTime;
        public DateTime EndTime;
    }
}
