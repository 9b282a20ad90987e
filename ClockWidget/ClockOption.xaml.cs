/*
 * Option panel that reads the widget's shared Settings and preselects the 24-hour button when
 * TimeFormat is 24; otherwise the XAML default of 12 hours stays checked. OK writes 12 or 24 into
 * that same Settings object, so the clock sees the change on its next render without reloading.
 * Cancel closes the panel without writing anything.
 */
using System.Windows;
using System.Windows.Controls;

using SliderView.API;

namespace ClockWidget {
    /// <summary>
    /// Interaction logic for ClockOption.xaml
    /// </summary>
    public partial class ClockOption : UserControl {
        private SliderViewUIInterface m_UIInterface;
        private Settings m_Settings;
        private ClockWidget m_clockWidget;

        public ClockOption(ClockWidget clock) {
            this.InitializeComponent();

            m_clockWidget = clock;
            m_UIInterface = clock.getUIInterface();
            m_Settings = clock.getSettings();

            if (m_Settings.TimeFormat == 24)
            {
                Time24HRadioButton.IsChecked = true;
            }
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e) {
            // IsChecked is a nullable bool, so comparing with true treats a null state like
            // unchecked, and that falls through to 12.
            if (Time24HRadioButton.IsChecked == true) {
                m_Settings.TimeFormat = 24;
            }
            else {
                m_Settings.TimeFormat = 12;
            }

            m_UIInterface.CloseOptionPanel(m_clockWidget, true);
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e) {
            m_UIInterface.CloseOptionPanel(m_clockWidget, true);
        }
    }
}
