/*
 * Stand-in for Google's GData .NET client (namespaces Google.GData.Client, .Extensions and
 * .Calendar), which is not served here, nor is Google's GData service. It holds only the members
 * that TodayWidget calls. CalendarService.Query really fetches the query's feed URL over HTTP,
 * with the user's credentials and the proxy, passing the time range and the order as the GData
 * query parameters start-min, start-max, orderby and sortorder, and reads the Atom entries with
 * their gd:where and gd:when elements.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Xml;
using System.Xml.Linq;
using Google.GData.Client;
using Google.GData.Extensions;

namespace Google.GData.Client
{
    public class GDataRequestFactory
    {
        public GDataRequestFactory(string userAgent)
        {
            UserAgent = userAgent;
        }

        public string UserAgent { get; set; }
        public IWebProxy Proxy { get; set; }
    }

    public class AtomTextConstruct
    {
        public string Text { get; set; }
    }

    public class AtomContent
    {
        public string Content { get; set; }
    }
}

namespace Google.GData.Extensions
{
    public class Where
    {
        public string ValueString { get; set; }
    }

    public class When
    {
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
    }
}

namespace Google.GData.Calendar
{
    public enum CalendarSortOrder { ascending, descending }

    public class EventQuery
    {
        public EventQuery(string feedUrl)
        {
            FeedUrl = feedUrl;
        }

        public string FeedUrl { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public CalendarSortOrder SortOrder { get; set; }

        public string Uri
        {
            get
            {
                string uri = FeedUrl + (FeedUrl.Contains("?") ? "&" : "?") + "orderby=starttime&sortorder=" + SortOrder;
                if (StartTime != DateTime.MinValue)
                    uri += "&start-min=" + System.Uri.EscapeDataString(XmlConvert.ToString(StartTime, XmlDateTimeSerializationMode.Local));
                if (EndTime != DateTime.MinValue)
                    uri += "&start-max=" + System.Uri.EscapeDataString(XmlConvert.ToString(EndTime, XmlDateTimeSerializationMode.Local));
                return uri;
            }
        }
    }

    public class EventEntry
    {
        public AtomTextConstruct Title = new AtomTextConstruct();
        public AtomContent Content;
        public List<Where> Locations = new List<Where>();
        public List<When> Times = new List<When>();
    }

    public class EventFeed
    {
        public List<EventEntry> Entries = new List<EventEntry>();
    }

    public class CalendarService
    {
        private static readonly XNamespace Atom = "http://www.w3.org/2005/Atom";
        private static readonly XNamespace GData = "http://schemas.google.com/g/2005";
        private NetworkCredential m_Credentials;

        public CalendarService(string applicationName)
        {
            RequestFactory = new GDataRequestFactory(applicationName);
        }

        public GDataRequestFactory RequestFactory { get; set; }

        public void setUserCredentials(string username, string password)
        {
            // The stub hands these credentials straight to the HTTP request, whereas Google's
            // client exchanges them for a ClientLogin authentication token before it queries.
            m_Credentials = new NetworkCredential(username, password);
        }

        public EventFeed Query(EventQuery query)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(query.Uri);
            request.UserAgent = RequestFactory.UserAgent;
            request.Credentials = m_Credentials;
            if (RequestFactory.Proxy != null)
                request.Proxy = RequestFactory.Proxy;

            XDocument document;
            // A failed request gives a WebException in this stub, whereas Google's client wraps
            // the failure in a GDataRequestException.
            using (WebResponse response = request.GetResponse())
            using (Stream stream = response.GetResponseStream())
            {
                document = XDocument.Load(stream);
            }

            EventFeed feed = new EventFeed();
            foreach (XElement item in document.Root.Elements(Atom + "entry"))
            {
                EventEntry entry = new EventEntry();
                entry.Title.Text = (string)item.Element(Atom + "title");
                if (item.Element(Atom + "content") != null)
                    entry.Content = new AtomContent { Content = (string)item.Element(Atom + "content") };
                foreach (XElement where in item.Elements(GData + "where"))
                    entry.Locations.Add(new Where { ValueString = (string)where.Attribute("valueString") });
                foreach (XElement when in item.Elements(GData + "when"))
                    entry.Times.Add(new When { StartTime = readTime(when, "startTime"), EndTime = readTime(when, "endTime") });
                feed.Entries.Add(entry);
            }
            return feed;
        }

        /// <summary>
        /// A missing time stays default(DateTime); xs:dateTime and xs:date values give local times.
        /// </summary>
        private static DateTime readTime(XElement when, string name)
        {
            string value = (string)when.Attribute(name);
            if (string.IsNullOrEmpty(value))
                return default(DateTime);
            return XmlConvert.ToDateTime(value, XmlDateTimeSerializationMode.Local);
        }
    }
}
