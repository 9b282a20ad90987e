/*
 * Options panel for the widget, built from the widget's host interface and settings; its OK and
 * Cancel buttons both close the panel through the host.
 */
using System.Windows;
using System.Windows.Controls;
using SliderView.API;

namespace TodoWidgetNS
{
    /// <summary>
    /// Interaction logic for TodoOption.xaml
    /// </summary>
    public partial class TodoOption : System.Windows.Controls.UserControl
    {
        SliderViewUIInterface m_UIInterface;
        Settings m_Settings;
        TodoWidget m_widget;

        public TodoOption(TodoWidget widget)
        {
            InitializeComponent();
            m_widget = widget;
            m_UIInterface = widget.getUIInterface();
            m_Settings = widget.getSettings();
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            // OK passes true here, while Cancel passes false; the host receives the widget so it
            // knows which panel to close.
            m_UIInterface.CloseOptionPanel(m_widget, true);
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            m_UIInterface.CloseOptionPanel(m_widget, false);
        }
    }
}
