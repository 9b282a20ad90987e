/*
 * Shows the newest message of a POP3 mailbox in a tile and polls it on a timer. RefreshSettings is
 * the entry point: it decrypts the credentials and sets the title. If either credential is empty
 * it shows the tip and stops polling; otherwise it prepares two DispatcherTimers, fetches once
 * immediately and starts the poll timer. Each fetch runs on a new STA thread that connects over
 * SSL and authenticates, then marshals onto the dispatcher to read the count and newest message
 * and update the labels. While the count is nonzero a second timer bounces the tile, and a click
 * opens the webmail URL.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Input;
using System.Timers;
using SliderView.API;
using System.Windows.Threading;
using System;
using OpenPop.Pop3;
using System.Net.Mail;
using System.Threading;

namespace PopMailWidgetNS
{
    /// <summary>
    /// Interaction logic for PopMail.xaml
    /// </summary>
    public partial class PopMail : UserControl
    {
        //member
        SliderViewUIInterface m_UIInterface;
        Settings m_settings;
        /// <summary>
        /// The poll timer, which calls GetMail every RefreshInterval seconds.
        /// </summary>
        private DispatcherTimer timer;
        /// <summary>
        /// Replays the bounce animation every 10 seconds while the mailbox is not empty.
        /// </summary>
        private DispatcherTimer tileAnimTimer;
        /// <summary>
        /// Loaded from the resources on the first bounce and reused after that.
        /// </summary>
        private Storyboard timerNewMailAnimation;
       

        public PopMail(SliderViewUIInterface _UIInterface, Settings settings)
        {
            InitializeComponent();
            m_UIInterface = _UIInterface;
            m_settings = settings;  
            RefreshSettings();
        }
        private void setTitle()
        {
            // A null or empty Title falls back to the fixed name "PopMail".
            if (!string.IsNullOrEmpty( m_settings.Title))
            {
                m_UIInterface.setTitle(m_settings.Title);
            }
            else
            {
                m_UIInterface.setTitle("PopMail");
            }
        }
        private void ForegroundGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // openMailURL is passed as a callback and runs after the host's click animation
            // finishes.
            m_UIInterface.clickWidgetAnimation(new SliderViewUIInterface.d_clickWidgetAnimationCompleted(openMailURL));
        }
        private void openMailURL()
        {
            // Without a webmail URL the click does nothing, and the tile keeps bouncing.
            if (string.IsNullOrEmpty(m_settings.MailHttp))
            { return; }
            if (tileAnimTimer != null)
            {
                // Bouncing stops once the mail page is opened; the next fetch restarts it if
                // messages remain.
                tileAnimTimer.Stop();
            }
            m_UIInterface.hideWidnow();
            m_UIInterface.runCommand("open", m_settings.MailHttp);
            
        }




        /// <summary>
        /// Each timer is created and hooked only once, so repeated RefreshSettings calls update
        /// intervals without adding duplicate Tick handlers.
        /// </summary>
        public void setTimer()
        {       
            if (tileAnimTimer == null)
            {
                tileAnimTimer =new DispatcherTimer();  
                tileAnimTimer.Tick += new EventHandler(TileAnimTimerTick);
            }
            tileAnimTimer.Interval = TimeSpan.FromSeconds(10);

            if (timer == null)
            {
                timer = new DispatcherTimer();  
                timer.Tick += new EventHandler(TimerTick);

            }
            // The interval is in seconds, so the default of 1000 polls about every 16.7 minutes.
            timer.Interval = TimeSpan.FromSeconds( m_settings.RefreshInterval );

            
        }
        public void unload()
        {
            if (timer != null)
            {
                timer.Stop();
                // Removing a new delegate instance works because delegates compare equal by target
                // and method. Nulling the field makes the next setTimer create a fresh timer.
                timer.Tick-= new EventHandler(TimerTick);
                timer = null;
            }
            if (tileAnimTimer != null)
            {
                tileAnimTimer.Stop();
                tileAnimTimer.Tick -= new EventHandler(TileAnimTimerTick);
                tileAnimTimer = null;
            }

        }
        public void RefreshSettings()
        {
            // These decrypted values are kept in fields because the fetch thread reads them.
            user = XMLImportExport.DecryptString(m_settings.Username);
            password = XMLImportExport.DecryptString(m_settings.Password);
            setTitle();
            if (string.IsNullOrEmpty(user) || string.IsNullOrEmpty(password))
            {
                Tip.Visibility = Visibility.Visible;
                if (timer != null)
                {
                    timer.Stop();
                }
                // Without credentials there is no new mail to bounce for.
                if (tileAnimTimer != null)
                {
                    tileAnimTimer.Stop();
                }
                return;
            }
            Tip.Visibility = Visibility.Hidden;
            // setTimer must run before GetMail, because the fetch's dispatcher callback starts or
            // stops tileAnimTimer.
            setTimer();
            GetMail();
            // The timer starts after an immediate fetch, so mail shows without waiting a full
            // interval.
            timer.Start();
        }

        string user="";
        string password="";
        /// <summary>
        /// May be called from the fetch thread, so it updates the labels through Dispatcher.Invoke;
        /// any exception from Invoke is swallowed.
        /// </summary>
        private void showError(string title, string msg="")
        {
           
                
            try
                {
                    this.Dispatcher.Invoke(new Action(() =>
                {                      
                    From.Text = title;
                    Body.Text = msg;
                    Header.Text = "";
                           
                }));
                }
                catch (Exception ){}
          
        }




        private void TileAnimTimerTick(object sender, EventArgs e)
        {
            if (timerNewMailAnimation == null)
            {
                timerNewMailAnimation = (Storyboard)Resources["TileAnim"];
              

            }
            // The tile animates only while the host window is visible; a hidden window skips the
            // bounce.
            if (timerNewMailAnimation != null && m_UIInterface.isWindowVisible())
            {
                timerNewMailAnimation.Begin();               
            }  
           
        }

        private void TimerTick(object sender, EventArgs e)
        {
           
            GetMail();


        }
        private void GetMail()
        {
            // A new client is created for every fetch, so overlapping fetches never share a
            // connection.
            Pop3Client pop3Client = new Pop3Client();
                       
            System.Threading.ThreadStart tr = new System.Threading.ThreadStart(() =>
                {
                    try
                    {
                        // The third argument asks OpenPop to use SSL; the connect and authenticate
                        // steps block only this worker thread.
                        pop3Client.Connect(m_settings.Server, m_settings.Port, true);
                        pop3Client.Authenticate(user, password);
                        // The message-count and message downloads run on this worker too; only the
                        // label and timer updates go to the UI thread through Invoke.
                        int count=0;
                        try
                        {
                            count = pop3Client.GetMessageCount();
                            if (count != 0)
                            {
                                this.Dispatcher.Invoke(new Action(() => tileAnimTimer.Start()));
                                // POP3 numbers messages from 1 to count, so this reads the
                                // last one; with 3 messages it fetches message 3.
                                OpenPop.Mime.Message message = pop3Client.GetMessage(count);
                                if (message != null)
                                {
                                    MailMessage mssg = message.ToMailMessage();
                                    this.Dispatcher.Invoke(new Action(() =>
                                    {
                                        Header.Text = mssg.Subject;
                                        // This shows the user part of the sender's address
                                        // followed by the full address in parentheses.
                                        From.Text = mssg.From.User + "(" + mssg.From.Address + ")";
                                        Body.Text = "";
                                    }));
                                }
                            }
                            else
                            {
                                this.Dispatcher.Invoke(new Action(() => tileAnimTimer.Stop()));
                            }
                            pop3Client.Disconnect();
                        }
                        catch (Exception ex)
                        {
                            // Errors after login go into the subject line; the count below
                            // stays 0 if GetMessageCount itself failed.
                            this.Dispatcher.Invoke(new Action(() => Header.Text = ex.Message));
                        }
                        // Runs on both the success and the error path, so the count label
                        // always reflects this fetch.
                        this.Dispatcher.Invoke(new Action(() => UnreadCount.Text = count.ToString()));
                    }
                    catch (Exception ex)
                    {  
                        // A connection or login failure shows the message in From, writes it to
                        // the host log and resets the count to 0.
                        showError(ex.Message, "");
                         m_UIInterface.writeLog("PopMail :" + ex.Message);
                         this.Dispatcher.Invoke(new Action(() =>
                         {
                             UnreadCount.Text = "0";
                        }));
                    }
                    finally
                    {
                        // Closes the connection whether the fetch failed or not.
                        pop3Client.Dispose();
                    }
                
                }
            );

            Thread testThread2 = new Thread(tr);
            // The fetch runs on its own STA thread, one new thread per fetch.
            testThread2.SetApartmentState(ApartmentState.STA);
            testThread2.Start();
   
        }

        public void OnShow(bool justAfterReLoaded)
        { }

        public void OnHide()
        { }

        public void OnResize(Size newSizeInPixel, Size newSizeInSquare)
        {
        }

	
    }
}
