/*
 * Edits a widget's settings in an option panel. The constructor copies the current Settings and
 * the stored background and icon bitmaps into controls and fields, and every edit changes only
 * these working copies and redraws the preview through UpdatePictureBox. OK writes both images to
 * the store, shrinking the icon to the size picked in the combo, copies the texts and swatch
 * colours into the Settings object and closes the panel with true. Cancel closes it with false and
 * writes nothing. Every action that loads a background clears the working icon, and every action
 * that loads an icon clears the working background.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using SliderView.API;

namespace ShortcutWidget
{
    /// <summary>
    /// Logique d'interaction pour ShortcutOption.xaml
    /// </summary>
    public partial class ShortcutOption : UserControl
    {
        private SliderViewUIInterface m_UIInterface;
        private Settings m_Settings;
        /// <summary>
        /// Widget that owns the edited settings; passed back to CloseOptionPanel to say whose panel
        /// is closing.
        /// </summary>
        private ShortcutWidget m_shortcutWidget;

        private bool m_BitmapChanged;
        /// <summary>
        /// Working background image; null means the preview shows the gradient of the two swatches,
        /// and OK saves a null under "bitmap".
        /// </summary>
        private System.Drawing.Bitmap m_Bitmap;
        /// <summary>
        /// Working icon; null means no icon is previewed or saved.
        /// </summary>
        private System.Drawing.Bitmap m_Icon;

        public ShortcutOption(ShortcutWidget shortcut)
        {
            InitializeComponent();

            m_shortcutWidget =shortcut;
            m_UIInterface = shortcut.getUIInterface();
            m_Settings = shortcut.getSettings();

            //init size combo
            cmbIconSize.Items.Add("Original");
            // The order of these entries must match the index switches in getIconSizeFromCombo and
            // initComboIconSize; index 0, "Original", keeps the icon's own size.
            cmbIconSize.Items.Add("16");
            cmbIconSize.Items.Add("32");
            cmbIconSize.Items.Add("48");
            cmbIconSize.Items.Add("64");
            cmbIconSize.Items.Add("72");
            cmbIconSize.Items.Add("128");

            //init widgetcontrol
            shortcutCtrl.Text  = m_Settings.Shortcut;
            DirectoryCtrl.Text = m_Settings.ShortcutDir;
            ParameterCtrl.Text = m_Settings.ShortcutParam;

            TitleCtrl.Text = m_Settings.Title;

            // Stored colours are parsed with ColorTranslator.FromHtml and copied channel by
            // channel into WPF colours. This class sets the swatch fills only as SolidColorBrush,
            // and the casts in BtnOk_Click, UpdatePictureBox and the colour handlers depend on
            // that.
            System.Drawing.Color color1 = System.Drawing.ColorTranslator.FromHtml(m_Settings.Color1);
            var mColor1 = new System.Windows.Media.Color();
            mColor1.A = color1.A;
            mColor1.R = color1.R;
            mColor1.G = color1.G;
            mColor1.B = color1.B;
            Color1.Fill = new SolidColorBrush(mColor1);

            System.Drawing.Color color2 = System.Drawing.ColorTranslator.FromHtml(m_Settings.Color2);
            var mColor2 = new System.Windows.Media.Color();
            mColor2.A = color2.A;
            mColor2.R = color2.R;
            mColor2.G = color2.G;
            mColor2.B = color2.B;
            Color2.Fill = new SolidColorBrush(mColor2);

            // Both stored images are read at start, so OK saves them again even when only text or
            // colours were edited.
            m_Bitmap = m_UIInterface.loadDrawingBitmapFromStore("bitmap");
            m_Icon = m_UIInterface.loadDrawingBitmapFromStore("icon");

            UpdatePictureBox();
        }

        private void BtnOk_Click(object sender, RoutedEventArgs e)
        {
            // The background is saved whatever its state, including null after ClearBitmap_Click
            // or an icon load.
            m_UIInterface.saveDrawingBitmapToStore("bitmap", m_Bitmap);
            int size = getIconSizeFromCombo();
            // Resizing happens only at OK. For example, a 128-pixel icon with "32" chosen is saved
            // as a 32×32 thumbnail, while "Original" (-1) saves it unchanged. m_Icon itself is
            // replaced by the thumbnail.
            if (m_Icon != null && size != -1)
            {
                m_Icon = CMyBitmap.getThumbnail(m_Icon, size, size, 0, 0, -1, -1);
            }
            m_UIInterface.saveDrawingBitmapToStore("icon", m_Icon);

            m_Settings.Shortcut = shortcutCtrl.Text;
            m_Settings.ShortcutDir = DirectoryCtrl.Text;
            m_Settings.ShortcutParam = ParameterCtrl.Text;
            m_Settings.Title = TitleCtrl.Text;
            // The fill is cast back to SolidColorBrush; GetHexColor turns it into the eight-digit
            // text that FromHtml parses on the next load.
            var cc1 = Color1.Fill;
            SolidColorBrush whatColor1 = (SolidColorBrush)cc1;
            m_Settings.Color1 = GetHexColor(whatColor1.Color);
            var cc2 = Color2.Fill;
            SolidColorBrush whatColor2 = (SolidColorBrush)cc2;
            m_Settings.Color2 = GetHexColor(whatColor2.Color);

            // true tells the host the edits were accepted.
            m_UIInterface.CloseOptionPanel(m_shortcutWidget, true);
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Settings and store stay untouched; the working copies are dropped with the panel.
            m_UIInterface.CloseOptionPanel(m_shortcutWidget, false);
        }

        public string GetHexColor(System.Windows.Media.Color mcolor)
        {
            var color = System.Drawing.Color.FromArgb(mcolor.A, mcolor.R, mcolor.G, mcolor.B);

            // ToArgb packs A, R, G and B into one int, and "x8" prints it as eight lowercase hex
            // digits with leading zeros. For example, A=255, R=0, G=128, B=255 gives ff0080ff,
            // returned as #ff0080ff.
            string colStr = color.ToArgb().ToString("x8");
            colStr = "#" + colStr;

            return colStr;
        }

        private void LoadBitmap_Click(object sender, RoutedEventArgs e)
        {
            ChangePicture();
        }

        private void ChangePicture()
        {

            System.Windows.Forms.OpenFileDialog openFile = new System.Windows.Forms.OpenFileDialog();

            // The dialog opens in the shortcut's directory; RestoreDirectory puts the process's
            // current directory back after the dialog closes.
            openFile.InitialDirectory = m_Settings.ShortcutDir;
            openFile.Filter = "Image Files|*.jpg;*.gif;*.bmp;*.png;*.jpeg|All Files|*.*";
            openFile.FilterIndex = 0;
            openFile.CheckFileExists = true;
            openFile.CheckPathExists = true;
            openFile.Multiselect = false;
            openFile.Title = "Change picture";
            openFile.RestoreDirectory = true;

            if (openFile.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                try
                {

                    // A copy is kept, so the file is closed at once.
                    System.Drawing.Bitmap bmp;
                    using (System.Drawing.Image image = System.Drawing.Image.FromFile(openFile.FileName))
                        bmp = new System.Drawing.Bitmap(image);
                    // A zero-sized image is turned into an exception, so it reaches the same
                    // "Invalid picture" message as an unreadable file.
                    if (bmp.Width == 0 || bmp.Height == 0)
                    {
                        throw new System.Exception("bad size");
                    }

                    string nameLower = openFile.FileName.ToLower();
                    if (nameLower.EndsWith(".bmp") || nameLower.EndsWith(".jpg") || nameLower.EndsWith(".jpeg"))
                    {
                        m_alphaBitmap = false;
                    }
                    else {
                        m_alphaBitmap = true;
                    }

                    // The previous working background is disposed before it is replaced, then the
                    // icon is dropped and the preview is redrawn.
                    if (m_Bitmap != null) m_Bitmap.Dispose();
                    m_Bitmap = bmp;
                    m_Icon = null;
                    UpdatePictureBox();
                    m_BitmapChanged = true;
                }
                catch (System.Exception exep)
                {
                    System.Windows.Forms.MessageBox.Show("Invalid picture", "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }


            }

        }
        /// <summary>
        /// Redraws the preview from the working state: the background bitmap if one is set,
        /// otherwise a horizontal gradient of the two swatches; the icon at its own size when the
        /// combo gives -1, otherwise as a square of the chosen size. Only the preview changes,
        /// never m_Icon.
        /// </summary>
        private void UpdatePictureBox()
        {
            if (m_Bitmap != null)
            {
                Widgetbackground.Fill = CMyBitmap.createBrushFromBitmap(m_Bitmap, 100);
            }
            else
            {
                SolidColorBrush cc1 = (SolidColorBrush)Color1.Fill;
                SolidColorBrush cc2 = (SolidColorBrush)Color2.Fill;
                Widgetbackground.Fill = new LinearGradientBrush(cc1.Color, cc2.Color, 0.0);
            }
            int size = getIconSizeFromCombo();
            if (m_Icon != null)
            {
                if(size == -1)
                    Widgeticon.Source = CMyBitmap.createBitmapImageFromBitmap(m_Icon, new System.Drawing.Size(m_Icon.Width, m_Icon.Height), 100);
                else
                    Widgeticon.Source = CMyBitmap.createBitmapImageFromBitmap(m_Icon, new System.Drawing.Size(size, size), 100);
            }
            else
            {
                Widgeticon.Source = null;
            }
        }

        /// <summary>
        /// Maps the combo index to a pixel size. -1 stands for "Original", and also for no
        /// selection (index -1) or any index above 6.
        /// </summary>
        private int getIconSizeFromCombo()
        {
            switch (cmbIconSize.SelectedIndex)
            {
                case 0: return -1;
                case 1: return 16;
                case 2: return 32;
                case 3: return 48;
                case 4: return 64;
                case 5: return 72;
                case 6: return 128;
            
            }
            return -1;
        }

        /// <summary>
        /// Selects the entry whose size equals the icon's width; for example, a 48-pixel-wide icon
        /// selects index 3. Any other width, or a null icon, selects "Original". The
        /// SelectionChanged handler is detached while the index changes so that no redraw fires,
        /// and it is reattached on both return paths; callers redraw afterwards.
        /// </summary>
        private void initComboIconSize(System.Drawing.Bitmap icon)
        {
            cmbIconSize.SelectionChanged -= cmbIconSize_SelectionChanged;
            cmbIconSize.SelectedIndex = 0;
            if (icon == null)
            {
                cmbIconSize.SelectionChanged += cmbIconSize_SelectionChanged;
                return;
            }
            switch (icon.Width)
            {
                case 16: cmbIconSize.SelectedIndex = 1; break;
                case 32: cmbIconSize.SelectedIndex = 2; break;
                case 48: cmbIconSize.SelectedIndex = 3; break;
                case 64: cmbIconSize.SelectedIndex = 4; break;
                case 72: cmbIconSize.SelectedIndex = 5; break;
                case 128: cmbIconSize.SelectedIndex = 6; break;
                default: cmbIconSize.SelectedIndex = 0; break;
            }
            cmbIconSize.SelectionChanged += cmbIconSize_SelectionChanged;
        }
       
        /// <summary>
        /// Sets the shortcut target from a file dialog and fills the directory field with the part
        /// of the path before the last backslash.
        /// </summary>
        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog openFile = new System.Windows.Forms.OpenFileDialog();

            openFile.InitialDirectory = m_Settings.ShortcutDir;
            openFile.Filter = "All Files|*.*";
            openFile.FilterIndex = 0;
            openFile.CheckFileExists = true;
            openFile.CheckPathExists = true;
            openFile.Multiselect = false;
            openFile.Title = "Widget shortcut";
            openFile.RestoreDirectory = true;

            if (openFile.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {

                shortcutCtrl.Text = openFile.FileName;
                // For example, C:\Tools\app.exe has its last backslash at index 8, so the
                // directory becomes C:\Tools. With no backslash the index is forced to 0 and the
                // directory becomes empty.
                int lastBackslashIndex = openFile.FileName.LastIndexOf('\\');
                if (lastBackslashIndex == -1) lastBackslashIndex = 0;
                DirectoryCtrl.Text = openFile.FileName.Substring(0, lastBackslashIndex);

            }
        }

        /// <summary>
        /// Takes the icon of the file named in the shortcut field. Three sources are tried in turn,
        /// each only if the previous one threw: CMyGetIcon.icon_of_path_large with true, then with
        /// false as the second argument, then Icon.ExtractAssociatedIcon. An exception from the
        /// last source, or from the conversion below, shows "Invalid icon".
        /// </summary>
        private void extractIcon_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Drawing.Icon ic = null;
                try
                {
                    ic = CMyGetIcon.icon_of_path_large(shortcutCtrl.Text, true, false);
                }
                catch (System.Exception exep)
                {
                    try
                    {
                        ic = CMyGetIcon.icon_of_path_large(shortcutCtrl.Text, false, false);
                    }
                    catch (System.Exception exep2)
                    {
                        ic = System.Drawing.Icon.ExtractAssociatedIcon(shortcutCtrl.Text);
                    }
                }

                // A null result from a source that did not throw leaves the working images
                // unchanged.
                if (ic != null)
                {
                    m_alphaBitmap = true;

                    this.m_Icon = ic.ToBitmap();
                    // Icons 128 pixels wide or wider go through getThumbnail with a 128×128
                    // target; the combo is then set from the resulting width.
                    if (m_Icon.Width >= 128)
                    {
                        m_Icon = CMyBitmap.getThumbnail(m_Icon, 128, 128, 0, 0, -1, -1);
                    }
                    initComboIconSize(m_Icon);
                    // The background is cleared here, as in the other icon load paths.
                    m_Bitmap = null;
                    UpdatePictureBox();
                    m_BitmapChanged = true;
                }
            }
            catch (System.Exception exep)
            {
                System.Windows.Forms.MessageBox.Show("Invalid icon", "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
            }

        }

        /// <summary>
        /// Only the working copy is cleared; the store changes at OK, where the null is saved.
        /// </summary>
        private void ClearIcon_Click(object sender, RoutedEventArgs e)
        {
            this.m_Icon = null;
            this.m_BitmapChanged = true;
            UpdatePictureBox();

        }

        private void ClearBitmap_Click(object sender, RoutedEventArgs e)
        {
            this.m_Bitmap = null;
            this.m_BitmapChanged = true;
            UpdatePictureBox();

        }

        /// <summary>
        /// Loads the icon from an image file the same way ChangePicture loads the background,
        /// disposes the previous working icon, and selects the combo entry that matches the new
        /// icon's width.
        /// </summary>
        private void LoadIcon_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog openFile = new System.Windows.Forms.OpenFileDialog();

            openFile.InitialDirectory = m_Settings.ShortcutDir;
            openFile.Filter = "Image Files|*.jpg;*.gif;*.bmp;*.png;*.jpeg|All Files|*.*";
            openFile.FilterIndex = 0;
            openFile.CheckFileExists = true;
            openFile.CheckPathExists = true;
            openFile.Multiselect = false;
            openFile.Title = "Load icon";
            openFile.RestoreDirectory = true;

            if (openFile.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    // A copy is kept, so the file is closed at once.
                    System.Drawing.Bitmap icon;
                    using (System.Drawing.Image image = System.Drawing.Image.FromFile(openFile.FileName))
                        icon = new System.Drawing.Bitmap(image);
                    if (icon.Width == 0 || icon.Height == 0)
                    {
                        throw new System.Exception("bad size");
                    }
                    string nameLower = openFile.FileName.ToLower();
                    if (nameLower.EndsWith(".bmp") || nameLower.EndsWith(".jpg") || nameLower.EndsWith(".jpeg"))
                    {
                        m_alphaBitmap = false;
                    }
                    else
                    {
                        m_alphaBitmap = true;
                    }

                    if (m_Icon != null) m_Icon.Dispose();
                    this.m_Icon = icon;
                    initComboIconSize(m_Icon);
                    m_Bitmap = null;
                    UpdatePictureBox();
                    m_BitmapChanged = true;
                }
                catch (System.Exception exep)
                {
                    System.Windows.Forms.MessageBox.Show("Invalid picture", "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }


            }
        }

        /// <summary>
        /// Takes the icon from a bitmap on the clipboard, letting GetData convert other formats. A
        /// failed read or cast reports the exception message. If the clipboard holds no data object
        /// at all, nothing happens and no message appears.
        /// </summary>
        private void iconFromClipboard_Click(object sender, RoutedEventArgs e)
        {
            if (System.Windows.Forms.Clipboard.GetDataObject() != null)
            {
                var data = System.Windows.Forms.Clipboard.GetDataObject();
                if (data.GetDataPresent(System.Windows.Forms.DataFormats.Bitmap))
                {
                    try
                    {
                        this.m_Icon = (System.Drawing.Bitmap)System.Windows.Forms.Clipboard.GetDataObject().GetData(System.Windows.Forms.DataFormats.Bitmap, true);
                        initComboIconSize(m_Icon);
                        m_Bitmap = null;
                        UpdatePictureBox();
                        m_BitmapChanged = true;
                    }
                    catch (System.Exception exep)
                    {
                        System.Windows.Forms.MessageBox.Show("loading clipboard icon error :" + exep.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    }

                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("No bitmap found in clipboard", "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Redraws so the preview shows the newly chosen icon size; the icon itself is resized only
        /// at OK.
        /// </summary>
        private void cmbIconSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            UpdatePictureBox();

        }

        /// <summary>
        /// Opens a colour picker seeded with the first swatch's colour at full alpha. On OK the
        /// swatch takes the chosen colour and the preview is redrawn; the gradient is visible only
        /// while no background bitmap is set.
        /// </summary>
        private void Color1_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            System.Windows.Forms.ColorDialog colorDialog = new System.Windows.Forms.ColorDialog();
            var cc1 = Color1.Fill;
            SolidColorBrush whatColor1 = (SolidColorBrush)cc1;

            colorDialog.Color = System.Drawing.Color.FromArgb(255, whatColor1.Color.R, whatColor1.Color.G, whatColor1.Color.B);

            System.Windows.Forms.DialogResult res = colorDialog.ShowDialog();
            if (res == System.Windows.Forms.DialogResult.OK)
            {


                var mc = System.Windows.Media.Color.FromArgb(colorDialog.Color.A, colorDialog.Color.R , colorDialog.Color.G, colorDialog.Color.B);
                Color1.Fill = new SolidColorBrush(mc);

                UpdatePictureBox();
            }

        }

        /// <summary>
        /// Works like iconFromClipboard_Click but for the background; it clears the icon and leaves
        /// the size combo as it was.
        /// </summary>
        private void BitmapFromClipboard_Click(object sender, RoutedEventArgs e)
        {
            if (System.Windows.Forms.Clipboard.GetDataObject() != null)
            {
                var data = System.Windows.Forms.Clipboard.GetDataObject();
                if (data.GetDataPresent(System.Windows.Forms.DataFormats.Bitmap))
                {
                    try
                    {
                        this.m_Bitmap = (System.Drawing.Bitmap)System.Windows.Forms.Clipboard.GetDataObject().GetData(System.Windows.Forms.DataFormats.Bitmap, true);
                        m_Icon = null;
                        UpdatePictureBox();
                        m_BitmapChanged = true;
                    }
                    catch (System.Exception exep)
                    {
                        System.Windows.Forms.MessageBox.Show("loading clipboard bitmap error :" + exep.Message, "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    }

                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("No bitmap found in clipboard", "Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Works like Color1_MouseLeftButtonUp, for the second gradient colour.
        /// </summary>
        private void Color2_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            System.Windows.Forms.ColorDialog colorDialog = new System.Windows.Forms.ColorDialog();
            var color = Color2.Fill;
            SolidColorBrush whatColor = (SolidColorBrush)color;

            colorDialog.Color = System.Drawing.Color.FromArgb(255, whatColor.Color.R, whatColor.Color.G, whatColor.Color.B);

            System.Windows.Forms.DialogResult res = colorDialog.ShowDialog();
            if (res == System.Windows.Forms.DialogResult.OK)
            {
                var mc = System.Windows.Media.Color.FromArgb(colorDialog.Color.A, colorDialog.Color.R, colorDialog.Color.G, colorDialog.Color.B);
                Color2.Fill = new SolidColorBrush(mc);

                UpdatePictureBox();
            }

        }

        private bool m_alphaBitmap = true;

        /// <summary>
        /// Leaving the shortcut field derives the directory the same way btnBrowse_Click does,
        /// overwriting anything typed in the directory field; an empty shortcut leaves the
        /// directory alone.
        /// </summary>
        private void shortcutCtrl_LostFocus(object sender, RoutedEventArgs e)
        {
            if (shortcutCtrl.Text.Length != 0)
            {
                int lastBackslashIndex = shortcutCtrl.Text.LastIndexOf('\\');
                if (lastBackslashIndex == -1) lastBackslashIndex = 0;
                DirectoryCtrl.Text = shortcutCtrl.Text.Substring(0, lastBackslashIndex);
            }
        }
    }



}
