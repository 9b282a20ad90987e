/*
 * Describes one entry in the option panel's server list: its Key is stored in
 * Settings.ListServerKey. ToString returns Name, so the ComboBox shows the display name.
 */
namespace PopMailWidgetNS
{
    public class PopServerInfo
    {
        public PopServerInfo() { }
        public PopServerInfo(string key, string name, string host, int port, string url)
        {
            Key = key;
            Name = name;
            Host = host;
            Port = port;
            WebmailUrl = url;
        }
        public string Key { get; set; }
        public  string Name{get;set;}
        public string Host {get;set;}
        public int Port {get;set;}
        public string WebmailUrl { get; set; }
        /// <summary>
        /// The ComboBox displays items through ToString, since no template or display path is set.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
