/*
 * Edits the widget's Settings in place: the constructor fills the fields with the decrypted login
 * and the current interval, OK encrypts them and writes them back into the shared Settings object,
 * and Cancel closes without writing anything.
 */
using System.Windows;
using System.Windows.Controls;
using SliderView.API;

namespace TodayWidgetNS
{
    /// <summary>
    /// Interaction logic for TodayOption.xaml
    /// </summary>
    public partial class TodayOption : UserControl
    {
        private SliderViewUIInterface m_UIInterface;
        private Settings m_Settings;
        private TodayWidget m_widget;

        public TodayOption(TodayWidget widget)
        {
            InitializeComponent();

            m_widget = widget;
            m_UIInterface = widget.getUIInterface();
            m_Settings = widget.getSettings();

            TxtUser.Text = XMLImportExport.DecryptString(m_Settings.Username);
            TxtPassword.Password = XMLImportExport.DecryptString(m_Settings.Password);
            TxtRefreshInterval.Text = m_Settings.RefreshInterval.ToString();
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            m_Settings.Username = XMLImportExport.EncryptString(TxtUser.Text);
            m_Settings.Password = XMLImportExport.EncryptString(TxtPassword.Password);
            int refresh = 0;
            // Non-numeric, zero or negative input, such as "abc" or "0", keeps the previous
            // interval.
            if (int.TryParse(TxtRefreshInterval.Text, out refresh) && refresh > 0)
            {
                m_Settings.RefreshInterval = refresh;
            }

            // The flag tells the host the panel was confirmed; Cancel passes false.
            m_UIInterface.CloseOptionPanel(m_widget, true);
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            m_UIInterface.CloseOptionPanel(m_widget, false);
        }
    }
}
