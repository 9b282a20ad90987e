/*
 * Displays one shortcut widget and launches its target. The constructor stores the host interface
 * and the settings, sets up a timer and calls applySetting, which paints the background from a
 * stored bitmap or a two-colour gradient and shows the stored icon. A single left click starts the
 * timer, and a second click within the double-click time stops it and opens the widget desktop; if
 * the timer expires first, the shortcut runs. RefreshSettings repaints after the settings change,
 * and unload stops and detaches the timer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using SliderView.API;


namespace ShortcutWidget
{
    /// <summary>
    /// Logique d'interaction pour Shortcut.xaml
    /// </summary>
    public partial class Shortcut : UserControl
    {

        private SliderViewUIInterface m_UIInterface;
        private Settings m_settings;
        private System.Windows.Threading.DispatcherTimer myDoubleclickInvokerTimer = new System.Windows.Threading.DispatcherTimer();

        public Shortcut(SliderViewUIInterface _UIInterface, Settings settings)
        {
            InitializeComponent();


            m_UIInterface = _UIInterface;
            this.m_settings = settings;

            // Init timer   
            myDoubleclickInvokerTimer.Interval = new TimeSpan(0, 0, 0, 0, System.Windows.Forms.SystemInformation.DoubleClickTime);
            // unload detaches this handler again; removing a new delegate for the same method
            // works because delegates compare equal by target and method.
            myDoubleclickInvokerTimer.Tick += new EventHandler(myDoubleclickInvokerTimer_Tick);


            applySetting();

        }

        private void applySetting()
        {

            m_UIInterface.setTitle(m_settings.Title);

            // A stored "bitmap" image takes precedence over the colours; Color1 and Color2 are
            // parsed only when no image is stored.
            ImageBrush bgBitmap = m_UIInterface.loadImageBruhFromStore("bitmap");
            
            if (bgBitmap != null)
            {
                MyControlContent.Background = bgBitmap;
            }
            else
            {
                System.Drawing.Color color1 = System.Drawing.ColorTranslator.FromHtml(m_settings.Color1);
                var mColor1 = new System.Windows.Media.Color();
                mColor1.A = color1.A;
                mColor1.R = color1.R;
                mColor1.G = color1.G;
                mColor1.B = color1.B;

                System.Drawing.Color color2 = System.Drawing.ColorTranslator.FromHtml(m_settings.Color2);
                var mColor2 = new System.Windows.Media.Color();
                mColor2.A = color2.A;
                mColor2.R = color2.R;
                mColor2.G = color2.G;
                mColor2.B = color2.B;

                // Angle 0.0 makes the gradient run horizontally, with Color1 at the left edge and
                // Color2 at the right.
                MyControlContent.Background = new LinearGradientBrush(mColor1, mColor2, 0.0);

            }

            System.Drawing.Bitmap iconBitmap = m_UIInterface.loadDrawingBitmapFromStore("icon");
            if (iconBitmap != null)
            {
                CMyBitmap bitmap = new CMyBitmap();
                bitmap.loadBitmap(iconBitmap);

                IconElement.Source = bitmap.createBitmapImage(100);

                IconElement.Visibility = Visibility.Visible;
            }
            else
            {
                // With no stored icon the element is collapsed, so it takes no layout space.
                IconElement.Visibility = Visibility.Collapsed;
            }
        }

        

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // ClickCount is 1 on a first press and 2 on a second press within the system
            // double-click time, so one double click passes through here twice: the first press
            // starts the timer and the second stops it.
            if (e.ClickCount == 1) //simple click
            {
                m_UIInterface.clickWidgetAnimation(null);
                myDoubleclickInvokerTimer.Start();

                e.Handled = true;
            }
            else if (e.ClickCount == 2) { //double click
                myDoubleclickInvokerTimer.Stop();
                m_UIInterface.enterToWidgetDesktop();
            }

        }


        private void myDoubleclickInvokerTimer_Tick(object sender, EventArgs e)
        {

                // Stopped first so the shortcut runs once per single click instead of on every
                // interval.
                myDoubleclickInvokerTimer.Stop();
                // When runShortcut reports failure, the widget desktop is opened instead; on
                // success the window is hidden.
                if (!m_UIInterface.runShortcut(m_settings.Shortcut, m_settings.ShortcutParam, m_settings.ShortcutDir))
                {
                    m_UIInterface.enterToWidgetDesktop();
                }
                else
                {
                    m_UIInterface.hideWidnow();
            }
        }

        public void unload()
        {
            myDoubleclickInvokerTimer.Stop();
            myDoubleclickInvokerTimer.Tick -= new EventHandler(myDoubleclickInvokerTimer_Tick);

        }
        
        public void RefreshSettings()
        {
            applySetting();

        }
    }
}
