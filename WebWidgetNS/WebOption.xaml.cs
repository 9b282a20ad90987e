/*
 * Edits the url in the Settings instance that the widget shares. OK writes the new url into it and
 * asks the host to close the panel with true. Cancel closes with false and leaves the settings
 * unchanged.
 */
using SliderView.API;
using System.Windows;
using System.Windows.Controls;

namespace WebWidgetNS
{
    /// <summary>
    /// Logique d'interaction pour WebOption.xaml
    /// </summary>
    public partial class WebOption : UserControl
    {
        SliderViewUIInterface m_UIInterface;
        private Settings m_Settings;
        WebWidget m_widget;


        public WebOption(WebWidget widget)
        {
            InitializeComponent();
            m_widget = widget;
            m_UIInterface = widget.getUIInterface();
            m_Settings = widget.getSettings();

            WebClipUrl.Text = m_Settings.url;
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            // A changed address resets the offsets, so the crop of the new page starts at its
            // top-left corner. Resubmitting the same address keeps the current crop.
            if (WebClipUrl.Text != m_Settings.url)
            {
                m_Settings.xoffset = 0.0;
                m_Settings.yoffset = 0.0;
            }
            m_Settings.url = WebClipUrl.Text;
            m_UIInterface.CloseOptionPanel(m_widget, true);
        }

         private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            m_UIInterface.CloseOptionPanel(m_widget, false); 
        }
    }
}
