/*
 * Holds the widget's saved configuration, which is written and read as XML through the
 * XMLImportExport base. The constructor sets the defaults: a 1000-second refresh interval, port
 * 995 and the custom server entry. Username and Password hold encrypted strings; the option panel
 * encrypts them and PopMail decrypts them. Title becomes the widget title, and MailHttp is the
 * page opened on click.
 */
using System.Xml.Serialization;
using SliderView.API;

namespace PopMailWidgetNS
{
    public class Settings : XMLImportExport
    {
        public Settings()
        {
            // The interval is in seconds; PopMail passes it to TimeSpan.FromSeconds.
            RefreshInterval = 1000;
            Title = "";
            Username = "";
            Password = "";
            Server = "";
            Port = 995;
            MailHttp = "";
            ListServerKey = "CUSTOM";
        }
        /// <summary>
        /// Matches a PopServerInfo.Key; "CUSTOM" means Server, Port and MailHttp were typed in by
        /// hand.
        /// </summary>
        public string ListServerKey
        {
            get;
            set;
        }

        public string Title
        {
            get;
            set;
        }
        public string MailHttp
        {
            get;
            set;
        }

        public string Server
        {
            get;
            set;
        }

        public int Port
        {
            get;
            set;
        }
        public string Username
        {
            get;
            set;

         }
         public string Password
        {
            get;
            set;

         }
         public int RefreshInterval
        {
            get;
            set;
         }
            
    }

}
