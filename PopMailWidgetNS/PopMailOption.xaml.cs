/*
 * Lets the user edit the widget's mail account. The constructor copies the Settings object shared
 * with the widget into the form, decrypting the user name and password. It then fills the server
 * list, selecting the entry whose key matches the stored ListServerKey. Selecting the custom entry
 * shows the manual server, port and webmail fields, and any other entry hides them. OK writes the
 * chosen values back into that same Settings instance, encrypting the credentials, before closing
 * the panel; Cancel closes it without writing anything.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System;
using System.Windows.Resources;
using SliderView.API;
using OpenPop.Pop3;

namespace PopMailWidgetNS
{
    /// <summary>
    /// Interaction logic for PopMailOption.xaml
    /// </summary>
    public partial class PopMailOption : UserControl
    {
        /// <summary>
        /// Host interface, used only to close this panel.
        /// </summary>
        private SliderViewUIInterface m_UIInterface;
        /// <summary>
        /// The same Settings instance the widget and its PopMail control read, so OK changes it in
        /// place rather than handing back a copy.
        /// </summary>
        private Settings m_Settings;
        private PopMailWidget m_widget;


        public PopMailOption(PopMailWidget widget)
        {
            // The XAML wires SelectionChanged during InitializeComponent, so the selection changes
            // made later in buildServerList already run showInfoByServerList.
            InitializeComponent();
            m_widget = widget;
            m_UIInterface=widget.getUIInterface();
            m_Settings = widget.getSettings();
            // Settings keeps the credentials encrypted; they are decrypted only to fill the form.
            TxtUser.Text = XMLImportExport.DecryptString(m_Settings.Username);
            TxtPassword.Password = XMLImportExport.DecryptString(m_Settings.Password); 
            TxtRefreshInterval.Text = "" + m_Settings.RefreshInterval;
            TxtServer.Text = m_Settings.Server;
            // The manual fields are filled even when a preset entry is stored; they stay hidden
            // until the custom entry is selected.
            TxtServerport.Text = "" + m_Settings.Port; 
            TxtwebMailUrl.Text = m_Settings.MailHttp;
            buildServerList();
            showInfoByServerList();
        }
        private void buildServerList()
        {
            
            // The custom entry is added first and preselected, so a stored key that matches no
            // preset (or is "CUSTOM") falls back to it.
            PopServerInfo pserver = new PopServerInfo("CUSTOM","Custom","",0,"");
            int p = ListServer.Items.Add(pserver);
            ListServer.SelectedIndex = p;

            pserver = new PopServerInfo("HOTMAIL","Hotmail", "pop3.live.com", 995, "www.hotmail.com");
            int id = ListServer.Items.Add(pserver);
            // The key comparison is exact and case-sensitive; a later match overrides the default
            // selection.
            if (m_Settings.ListServerKey == pserver.Key)
            {
                ListServer.SelectedIndex = id;
            }

            pserver = new PopServerInfo("YAHOO", "Yahoo", "pop.mail.yahoo.com", 995, "www.yahoo.com");
            id =ListServer.Items.Add(pserver);
            if (m_Settings.ListServerKey == pserver.Key)
            {
                ListServer.SelectedIndex = id;
            }

        }
        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            // SelectedItem is null only if nothing is selected; that case is treated like the
            // custom entry below.
            PopServerInfo serverInfo =(PopServerInfo)ListServer.SelectedItem;
            if (serverInfo != null)
            {
                m_Settings.ListServerKey = serverInfo.Key;
            }

            int port=0;
            // The custom entry takes the typed values, while a preset copies its fixed host, port
            // and webmail URL.
            if (serverInfo == null || serverInfo.Key == "CUSTOM" )
            {
                m_Settings.MailHttp = TxtwebMailUrl.Text;
                m_Settings.Server = TxtServer.Text;
                // If the port text does not parse, port stays 0, so "abc" is saved as port 0.
                Int32.TryParse(TxtServerport.Text, out port);
                m_Settings.Port = port;
                // For custom servers the widget title becomes the webmail URL, whereas a preset
                // uses its display name; PopMail.setTitle shows this value.
                m_Settings.Title = TxtwebMailUrl.Text;
             }
            else
            {
                m_Settings.MailHttp = serverInfo.WebmailUrl;
                m_Settings.Server = serverInfo.Host;
                m_Settings.Port = serverInfo.Port;
                m_Settings.Title = serverInfo.Name;
            }

            // The credentials are stored encrypted and are decrypted again by
            // PopMail.RefreshSettings.
            m_Settings.Username = XMLImportExport.EncryptString(TxtUser.Text);
            m_Settings.Password = XMLImportExport.EncryptString(TxtPassword.Password);
            // The port variable is reused as scratch space for the refresh interval, which is in
            // seconds; text such as "ten" is saved as 0.
            port = 0;
            Int32.TryParse(TxtRefreshInterval.Text, out port);
            m_Settings.RefreshInterval = port; 
            

            // Runs only after every field has been written, so the panel closes with the Settings
            // already updated.
            m_UIInterface.CloseOptionPanel(m_widget, true);
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Nothing has been written to Settings at this point, so the stored values stay as
            // they were.
            m_UIInterface.CloseOptionPanel(m_widget, false);
        }

        private void ListServer_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            showInfoByServerList();
        }


        /// <summary>
        /// Called from the constructor and on every selection change; it toggles the three manual
        /// fields together with their labels.
        /// </summary>
        private void showInfoByServerList()
        {
            PopServerInfo serverInfo = (PopServerInfo)ListServer.SelectedItem;
            if (serverInfo==null || serverInfo.Key == "CUSTOM" )
            {
                TxtServer.Visibility= Visibility.Visible;
                TxtServerport.Visibility=Visibility.Visible;
                TxtwebMailUrl.Visibility=Visibility.Visible;
                LblServer.Visibility= Visibility.Visible;
                LblServerport.Visibility=Visibility.Visible;
                LblwebMailUrl.Visibility=Visibility.Visible;
            }
            else
            {
                TxtServer.Visibility = Visibility.Collapsed;
                TxtServerport.Visibility = Visibility.Collapsed;
                TxtwebMailUrl.Visibility = Visibility.Collapsed;
                LblServer.Visibility = Visibility.Collapsed;
                LblServerport.Visibility = Visibility.Collapsed;
                LblwebMailUrl.Visibility = Visibility.Collapsed;
            }
        }



    }


}
