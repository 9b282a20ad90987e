/*
 * Draws the clock face: hours, minutes, an AM/PM marker, a battery icon and the long date, and
 * sends the same time to the host as its title. Rendering runs once at construction, again on each
 * OnShow, and then on a DispatcherTimer tick every minute; hiding or unloading stops the timer.
 * TimeFormat is read again on every render, so a changed setting takes effect without rebuilding
 * the control.
 */
using SliderView.API;

using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Globalization;
using System.Windows.Forms;

namespace ClockWidget
{
    /// <summary>
    /// Interaction logic for Clock.xaml
    /// </summary>
    public partial class Clock : System.Windows.Controls.UserControl
    {
        private SliderViewUIInterface m_UIInterface;
        private Settings m_settings;
        /// <summary>
        /// Null until the first StartTimer call. StopTimer leaves the stopped instance in place, so
        /// stopping again does no harm.
        /// </summary>
        private DispatcherTimer timer;

        public Clock(SliderViewUIInterface _UIInterface, Settings settings)
        {
            this.InitializeComponent();

            this.m_UIInterface = _UIInterface;
            this.m_settings = settings;

            this.timer = null;

            applySetting(); 
        }

        private void applySetting()
        {
            this.RenderTime();
        }

        private void setTitle()
        {
            string title = "";

            if (m_settings.TimeFormat == 24)
            {
                title = DateTime.Now.ToString("HH") + ":" + DateTime.Now.ToString("mm");
            }
            else
            {
                // A single-character format string like "h" would be parsed as a standard .NET
                // format specifier and throw, so the leading space is needed; it also puts a space
                // before the hour, for example " 9".
                title = DateTime.Now.ToString(" h") + ":" + DateTime.Now.ToString("mm") + " " + DateTime.Now.ToString("tt");
            }

            m_UIInterface.setTitle(title);
        }

        private void RenderTime()
        {
            // Invoke runs these updates synchronously on the control's UI thread, and setTitle
            // runs after they finish.
            this.Dispatcher.Invoke(new Action(() =>
            {
                if (m_settings.TimeFormat == 24)
                {
                    Hours.Text = DateTime.Now.ToString("HH");
                    Minutes.Text = DateTime.Now.ToString("mm");
                    AmPm.Text = "";
                }
                else
                {
                    Hours.Text = DateTime.Now.ToString(" h");
                    Minutes.Text = DateTime.Now.ToString("mm");
                    // The invariant culture always gives AM or PM whatever the user's locale,
                    // while the title uses the current culture's designator.
                    AmPm.Text = DateTime.Now.ToString("tt", CultureInfo.InvariantCulture);
                }

                PowerStatus status = SystemInformation.PowerStatus;
                if (status.BatteryChargeStatus == BatteryChargeStatus.NoSystemBattery)
                {
                    BatteryIcon.Visibility = Visibility.Hidden;
                }
                else
                {
                    BatteryIcon.Visibility = Visibility.Visible;
                    // BatteryLifePercent is a fraction from 0 to 1. For example, 0.45 gives
                    // (int)4.5 + 1 = 5, which loads batt5.png; a full 1.0 gives 11, which the
                    // branch below clamps to batt10.png; an empty battery gives batt1.png.
                    int batteryLevel = (int)(status.BatteryLifePercent * 10) + 1;
                    if (batteryLevel >= 10)
                    {
                        BatteryIcon.Source = new BitmapImage(new Uri("Resources/batt10.png", UriKind.Relative));
                    }
                    else
                    {
                        BatteryIcon.Source = new BitmapImage(new Uri(string.Format("Resources/batt{0}.png", batteryLevel), UriKind.Relative));
                    }
                }

                LongDate.Text = DateTime.Now.ToLongDateString();
                // Some cultures format the long date starting in lowercase, so only the first
                // character is uppercased.
                LongDate.Text = char.ToUpper(LongDate.Text[0]) + LongDate.Text.Substring(1);

            }));

            setTitle();
        }

        private void TimerTick(object sender, EventArgs e)
        {
            this.timer.Interval = TimeSpan.FromMilliseconds(60000 - DateTime.Now.TimeOfDay.TotalMilliseconds % 60000);
            RenderTime();
        }

        public void unload()
        {
            this.StopTimer();
        }

        public void StartTimer()
        {
            // Stopping first prevents repeated OnShow calls from leaving an older timer ticking
            // alongside the new one.
            this.StopTimer();

            this.timer = new DispatcherTimer();
            // The first tick comes at the start of the next minute, so the shown minute keeps up.
            this.timer.Interval = TimeSpan.FromMilliseconds(60000 - DateTime.Now.TimeOfDay.TotalMilliseconds % 60000);
            this.timer.Tick += TimerTick;
            this.timer.Start();
        }

        public void StopTimer()
        {
            if (this.timer != null)
            {
                this.timer.Tick -= TimerTick;
                this.timer.Stop();
            }
        }

        public void RefreshSettings()
        {
            this.applySetting();
        }

        public void OnShow(bool justAfterReLoaded)
        {
            RenderTime();
            this.StartTimer();
        }

        public void OnHide()
        {
            this.StopTimer();
        }
    }
}
