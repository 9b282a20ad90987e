/*
 * Option panel that edits the widget's shared Settings object in place and asks the host to close
 * it, reporting whether the change was accepted.
 */
using System.Windows;
using System.Windows.Controls;
using SliderView.API;


namespace CPUWidgetNS
{
    public partial class CPUOption : UserControl
    {
        private SliderViewUIInterface m_UIInterface;
        private Settings m_Settings;
        private CPUWidget m_widget;
        
        public CPUOption(CPUWidget widget)
        {
            InitializeComponent();
            m_widget = widget;
            m_UIInterface = widget.getUIInterface();
            m_Settings = widget.getSettings();

            TxtRefreshInterval.Text = "" + m_Settings.RefreshInterval;
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            int value = 0;
            // Text that does not parse as an integer leaves value at 0, which is then stored as
            // the interval.
            int.TryParse(TxtRefreshInterval.Text,out value);
            m_Settings.RefreshInterval = value;

            m_UIInterface.CloseOptionPanel(m_widget, true);
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancel leaves the Settings untouched, since only OK writes to it.
            m_UIInterface.CloseOptionPanel(m_widget, false);
        }
    }
}
