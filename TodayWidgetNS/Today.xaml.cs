/*
 * Drives the tile: it shows today's day and month, then fetches the upcoming event on a background
 * thread and writes its fields back on the UI thread. The constructor and RefreshSettings both go
 * through applySetting, which decrypts the stored login and calls Load. Load tears down any
 * earlier timers and builds new ones. Only when both user and password are non-empty does it fetch
 * once and start the refresh timer; otherwise it shows the tip. Clicking the tile plays the host's
 * click animation and then opens the web calendar.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using SliderView.API;
using System.Threading;
using System.Net;
using System.Net.NetworkInformation;
using System.Windows.Interop;
using System.Windows.Threading;

namespace TodayWidgetNS
{
    /// <summary>
    /// Interaction logic for Today.xaml
    /// </summary>
    public partial class Today : UserControl
    {
        /// <summary>
        /// Decrypted copies of the stored login, refreshed by applySetting; empty means no account
        /// is set.
        /// </summary>
        private string user = "";
        private string password = "";

        private SliderViewUIInterface m_UIInterface;
        private Settings m_settings;

        private System.Net.WebClient webClient;
        /// <summary>
        /// Fires every RefreshInterval seconds to redraw the date and fetch again; recreated on
        /// each Load.
        /// </summary>
        DispatcherTimer timer;
        DispatcherTimer tileAnimTimer;

        public Today(SliderViewUIInterface _UIInterface, Settings settings)
        {
            InitializeComponent();
            m_UIInterface = _UIInterface;
            m_settings = settings;

            applySetting();
        }

        private void applySetting()
        {
            setTitle();

            // Settings keep these encrypted, so they are decrypted here before Load checks them
            // and GetFeed sends them.
            user = XMLImportExport.DecryptString(m_settings.Username);
            password = XMLImportExport.DecryptString(m_settings.Password);

            Load();
        }

        private void setTitle()
        {
            string title = "GMail Today";
            m_UIInterface.setTitle(title);
        }

        public void Load()
        {
            Title.Text = string.Empty;
            Description.Text = string.Empty;
            Location.Text = string.Empty;
            Time.Text = string.Empty;

            Day.Text = DateTime.Now.Day.ToString();
            Month.Text = DateTime.Now.ToString("MMMM");

            // Detaching the old Tick handlers first keeps a reload from leaving earlier timers
            // firing alongside the new ones; both timers are always created together, so checking
            // both covers the first Load.
            if (timer != null && tileAnimTimer != null)
            {
                unload();
            }

            tileAnimTimer = new DispatcherTimer();
            tileAnimTimer.Interval = TimeSpan.FromSeconds(6.0);
            tileAnimTimer.Tick += new EventHandler(TileAnimTimerTick);

            timer = new DispatcherTimer();
            // The setting is in seconds: the default 6000 gives a refresh every 100 minutes.
            timer.Interval = TimeSpan.FromSeconds(m_settings.RefreshInterval);
            timer.Tick += new EventHandler(TimerTick);

            webClient = new WebClient();

            // If either part is missing, the tip stays visible and the code neither fetches nor
            // starts the timer.
            if (string.IsNullOrEmpty(user) || (string.IsNullOrEmpty(password)))
            {
                Tip.Visibility = Visibility.Visible;
            }
            else
            {
                Tip.Visibility = Visibility.Collapsed;

                NetworkCredential credentials = new NetworkCredential();
                credentials.UserName = user;
                credentials.Password = password;
                webClient.Credentials = credentials;
                webClient.Encoding = Encoding.UTF8;

                // Fetch immediately so the tile is filled before the first tick.
                GetFeed();

                timer.Start();
            }
        }

        void TileAnimTimerTick(object sender, EventArgs e)
        {
            Storyboard storyboard = (Storyboard)this.Resources["TileAnim"];
            storyboard.Begin();
        }

        /// <summary>
        /// Redraws the date too, so the day and month roll over while the tile stays open.
        /// </summary>
        void TimerTick(object sender, EventArgs e)
        {
            Day.Text = DateTime.Now.Day.ToString();
            Month.Text = DateTime.Now.ToString("MMMM");

            GetFeed();
        }

        private void GetFeed()
        {
            // The network query runs on a new thread per call so the UI stays responsive; controls
            // may only be touched on the UI thread, hence Dispatcher.Invoke.
            ThreadStart starter = () =>
            {
                Calendar calendar = new Calendar();
                CalendarData data = calendar.GetFeedOfToday(m_UIInterface, m_settings.FeedURL, user, password);

                Dispatcher.Invoke((Action)(() =>
                {
                    // Null means the feed had no event in range; a failed query still returns data
                    // with the error message in Description.
                    if (data != null)
                    {
                        Title.Text = data.Title;

                        if (!string.IsNullOrEmpty(data.Location))
                        {
                            Location.Visibility = Visibility.Visible;
                            Location.Text = data.Location;
                        }
                        else
                        {
                            Location.Visibility = Visibility.Collapsed;
                        }

                        if (!string.IsNullOrEmpty(data.Description))
                        {
                            Description.Visibility = Visibility.Visible;
                            Description.Text = data.Description;
                        }
                        else
                        {
                            Description.Visibility = Visibility.Collapsed;
                        }

                        // Times show only the clock for today and prepend the short date
                        // otherwise, e.g. an event from 9:00 today to 10:00 tomorrow reads as
                        // 9:00, a dash, then tomorrow's short date and 10:00, all formatted by the
                        // current culture.
                        string time = data.BeginTime.ToShortTimeString();
                        if (!IsToday(data.BeginTime))
                        {
                            time = data.BeginTime.ToShortDateString() + " " + time;
                        }

                        string endTime = data.EndTime.ToShortTimeString();
                        if (!IsToday(data.EndTime))
                        {
                            endTime = data.EndTime.ToShortDateString() + " " + endTime;
                        }

                        // A failed query or an entry without times has no time to show.
                        Time.Text = data.BeginTime == default(DateTime) ? "" : time + " - " + endTime;
                    }
                    else
                    {
                        Title.Text = "";
                        Location.Text = "";
                        Description.Text = "";
                        Time.Text = "";
                    }
                }));
            };
            Thread thread = new Thread(starter);
            thread.Start();
        }

        /// <summary>
        /// Compares the calendar day only, against the local clock at call time.
        /// </summary>
        private bool IsToday(DateTime date)
        {
            return (date.Year == DateTime.Now.Year) && (date.Month == DateTime.Now.Month) && (date.Day == DateTime.Now.Day);
        }

        /// <summary>
        /// Detaches and stops both timers; called by Load before rebuilding them and by the host
        /// through TodayWidget.Unload.
        /// </summary>
        public void unload()
        {
            timer.Tick -= TimerTick;
            timer.Stop();

            tileAnimTimer.Tick -= TileAnimTimerTick;
            tileAnimTimer.Stop();
        }

        public void RefreshSettings()
        {
            applySetting();
        }

        public void OnShow(bool justAfterReLoaded)
        {
        }

        public void OnHide()
        {
        }

        /// <summary>
        /// The host plays its click animation and calls openGMailURL when it finishes.
        /// </summary>
        private void ForegroundGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            m_UIInterface.clickWidgetAnimation(new SliderViewUIInterface.d_clickWidgetAnimationCompleted(openGMailURL));
        }

        /// <summary>
        /// Stops the tile animation timer, hides the host window and asks the host to open the web
        /// calendar address.
        /// </summary>
        private void openGMailURL()
        {
            if (tileAnimTimer != null)
            {
                tileAnimTimer.Stop();
            }
            m_UIInterface.hideWidnow();

            m_UIInterface.runCommand("open", "https://www.google.com/calendar/");
        }
    }
}
