/*
 * Options panel that loads the application settings into its controls when it is built. The
 * controls cover proxy fields, the background picture path, two hotkey lists, edge activation and
 * right-click checkboxes, an animation slider and unload-on-hide options. OK first checks that the
 * background picture can be loaded, then writes every control back to the settings, saves them,
 * and asks the main window to close the panel with true. Cancel closes it with false and writes
 * nothing. Browse only fills the path box, so a chosen picture takes effect after OK.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;

namespace SliderViewWPF
{
    /// <summary>
    /// Interaction logic for SliderViewOptionPanel.xaml
    /// </summary>
    public partial class SliderViewOptionPanel : System.Windows.Controls.UserControl
    {

        //Main Panel

        private MainWindow m_MainWindow;


        public SliderViewOptionPanel(MainWindow mainWindow)
        {
            // Must come before loadSettings, because loadSettings writes into the named controls
            // that this call creates.
            InitializeComponent();

            m_MainWindow = mainWindow;

            loadSettings();

        }

     

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            // An invalid background picture keeps the panel open, with nothing saved.
            if (saveSettings())
                m_MainWindow.CloseSliderViewOptionView(true);
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            m_MainWindow.CloseSliderViewOptionView(false);
        }

        private void loadSettings()
        {
            TxtProxyDomain.Text = Properties.Settings.Default.proxyDomain;
            TxtProxyPassword.Password = Properties.Settings.Default.proxyPass;
            TxtProxyPort.Text = "" + Properties.Settings.Default.proxyPort;
            TxtProxyServer.Text = Properties.Settings.Default.proxyIP;
            TxtProxyUser.Text = Properties.Settings.Default.proxyUser;

            TxtBackgroundFile.Text = Properties.Settings.Default.BackgroundFile;





            // Fills both hotkey lists with the same entries.
            foreach (Shortcut SHK in Enum.GetValues(typeof(Shortcut)))
            {
                int id;
                // Shortcut values carry Keys modifier bits, so only combinations with Ctrl, Alt or
                // Shift are kept. For example, Shortcut.CtrlA contains Keys.Control and is listed,
                // while Shortcut.F1 and Shortcut.None have no modifier bit and are skipped.
                if ((((SHK & (Shortcut)Keys.Control) != 0) || ((SHK & (Shortcut)Keys.Alt) != 0)) || ((SHK & (Shortcut)Keys.Shift) != 0))
                {
                    id = cmbHotkeyOpen.Items.Add(SHK);
                    // A list's selection is set only when the stored hotkey matches one of its
                    // entries; otherwise SelectedIndex stays at -1.
                    if (Properties.Settings.Default.openShortcutHotKey == SHK) cmbHotkeyOpen.SelectedIndex = id;

                    id = cmbHotkeyCreate.Items.Add(SHK);
                    if (Properties.Settings.Default.newWidgetHotKey == SHK) cmbHotkeyCreate.SelectedIndex = id;
                }
            }






            chkBottomActivation.IsChecked = Properties.Settings.Default.mouseActivateBottom;
            chkLeftActivation.IsChecked = Properties.Settings.Default.mouseActivateLeft;
            chkRightActivation.IsChecked = Properties.Settings.Default.mouseActivateRight;
            chkTopActivation.IsChecked = Properties.Settings.Default.mouseActivateTop;
            chkRightClick.IsChecked = Properties.Settings.Default.mouseActivationHookRightClick;

            sldOpenAnimationDuration.Value = Properties.Settings.Default.openAnimation;

            chkUnloadBackgroundPictureOnHide.IsChecked = Properties.Settings.Default.unloadBackgroundOnHide;
            chkUnloadWidgetOnHide.IsChecked = Properties.Settings.Default.unloadWidgetOnHide;


        }

        private bool saveSettings()
        {
            try
            {
                // A blank or whitespace-only path skips the check, so an empty background is
                // accepted. Otherwise the picture is test-loaded and the brush discarded; any
                // exception counts as an invalid picture.
                if (TxtBackgroundFile.Text.Trim().Length > 0)
                {
                    SliderView.API.CMyBitmap.createBrushFromBitmap(TxtBackgroundFile.Text, 100);
                }
            }
            catch (Exception)
            {
                System.Windows.MessageBox.Show("Invalid picture", "Error", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                // Returns before any setting is assigned, so a bad picture leaves every stored
                // value unchanged.
                return false;
            }

            Properties.Settings.Default.proxyDomain = TxtProxyDomain.Text;
            Properties.Settings.Default.proxyPass = TxtProxyPassword.Password;
            int port = 0;
            // Non-numeric or empty text leaves port at 0, and 0 is saved without any warning.
            int.TryParse(TxtProxyPort.Text, out port);
            Properties.Settings.Default.proxyPort = port;
            Properties.Settings.Default.proxyIP = TxtProxyServer.Text;
            Properties.Settings.Default.proxyUser = TxtProxyUser.Text;

            Properties.Settings.Default.BackgroundFile = TxtBackgroundFile.Text;

            Properties.Settings.Default.openShortcutHotKey = (Shortcut)this.cmbHotkeyOpen.SelectedItem;
            Properties.Settings.Default.newWidgetHotKey = (Shortcut)this.cmbHotkeyCreate.SelectedItem;

            Properties.Settings.Default.mouseActivateBottom = chkBottomActivation.IsChecked.Value;
            Properties.Settings.Default.mouseActivateLeft = chkLeftActivation.IsChecked.Value;
            Properties.Settings.Default.mouseActivateRight = chkRightActivation.IsChecked.Value;
            Properties.Settings.Default.mouseActivateTop = chkTopActivation.IsChecked.Value;
            Properties.Settings.Default.mouseActivationHookRightClick = chkRightClick.IsChecked.Value;

            // The slider value is truncated to an int, so 250.7 becomes 250. The same value is
            // stored as both the open and the close animation duration.
            Properties.Settings.Default.openAnimation = (int)sldOpenAnimationDuration.Value;
            Properties.Settings.Default.closeAnimation = (int)sldOpenAnimationDuration.Value;

            Properties.Settings.Default.unloadBackgroundOnHide = chkUnloadBackgroundPictureOnHide.IsChecked.Value;
            Properties.Settings.Default.unloadWidgetOnHide = chkUnloadWidgetOnHide.IsChecked.Value;

            // Until this call the assignments above exist only in memory.
            Properties.Settings.Default.Save();
            return true;
        }

        private void btnBrowseBackground_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog d = new System.Windows.Forms.OpenFileDialog();

            string file = Properties.Settings.Default.BackgroundFile;
            // The start folder comes from the saved setting, not the text box, so an unsaved pick
            // does not change it. An empty setting leaves the start folder empty, and the dialog
            // uses its own default.
            d.InitialDirectory = file.Length > 0 ? System.IO.Path.GetDirectoryName(file) : file;
            d.Filter = "All Files|*.*";
            d.FilterIndex = 0;
            d.CheckFileExists = true;
            d.CheckPathExists = true;
            d.Multiselect = false;
            d.Title = "Background picture";
            d.RestoreDirectory = true;

            if (d.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                TxtBackgroundFile.Text = d.FileName;
            }
        }



    }
}
