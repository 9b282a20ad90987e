/*
 * Edits one CMyWidget through a modal form. The constructor decodes the widget's stored background
 * and icon bytes, and initFormFromWidget copies the title, shortcut fields and gradient colours
 * into the controls. UpdatePictureBox redraws a preview whenever a picture, colour or icon size
 * changes. Image edits touch only the form's own fields (m_Bitmap, m_Icon, m_alphaBitmap) and set
 * m_BitmapChanged; nothing reaches the widget until updateWidgetFromForm runs, either from OK or
 * before browsing for the shortcut. Cancel closes without writing back.
 */
using SliderView.API;
using System;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Drawing.Imaging;
using System.Linq.Expressions;

namespace SliderViewWPF
{
    public partial class WidgetPropertiesFrm : Form
    {
        /// <summary>
        /// The widget being edited; every read at open time and every write on OK goes through it.
        /// </summary>
        private CMyWidget m_widget;
        /// <summary>
        /// Preview image last composed by UpdatePictureBox and shown in pictureCtrl; it is rebuilt
        /// from scratch on each call.
        /// </summary>
        private System.Drawing.Bitmap m_Picture = null;
        /// <summary>
        /// Pending background picture; null means no background, and the preview then falls back to
        /// the gradient colours.
        /// </summary>
        private System.Drawing.Bitmap m_Bitmap = null;
        private System.Drawing.Bitmap m_Icon = null;
        /// <summary>
        /// Set by any picture, icon or icon-size change. updateWidgetFromForm writes the background
        /// and icon only when it is true, so text and colour edits alone leave the stored images
        /// untouched.
        /// </summary>
        private bool m_BitmapChanged = false;

        /// <summary>
        /// Chooses ALPHABITMAP or BITMAP for the background when it is written on OK. Clipboard
        /// bitmaps and .bmp/.jpg/.jpeg files clear it; other files and extracted icons set it.
        /// </summary>
        private bool m_alphaBitmap = true;

        public WidgetPropertiesFrm(CMyWidget widget)
        {
            InitializeComponent();

            m_BitmapChanged = false;
            m_widget = widget;

            //Load Bitmap
            byte[] buffer = m_widget.getBitmapData();
            m_Bitmap = null;
            if (buffer != null)
            {
                // Stored bytes are decoded through CMyBitmap; a null buffer leaves m_Bitmap null,
                // meaning no background.
                m_Bitmap = (new CMyBitmap()).loadBitmap(buffer).getBitmap();
            }

            //Load Icon
            buffer = m_widget.getIconData();
            m_Icon = null;
            if (buffer != null)
            {
                // Same decoding for the icon; a null buffer leaves m_Icon null.
                m_Icon = (new CMyBitmap()).loadBitmap(buffer).getBitmap();
            }

            // Setting the index raises SelectedIndexChanged, whose handler redraws and sets
            // m_BitmapChanged. initFormFromWidget runs afterwards and clears that flag, so opening
            // the form counts as no change.
            cmbIconSize.SelectedIndex = 0;

            initFormFromWidget();
        }


        /// <summary>
        /// Copies the controls back to the widget. Text fields and colours are always written; the
        /// background and icon only when m_BitmapChanged is set.
        /// </summary>
        private void updateWidgetFromForm()
        {
            //Update shortcut        
            m_widget.setShortcut(shortcutCtrl.Text);
            m_widget.setShortcutDir(DirectoryCtrl.Text);
            m_widget.setShortcutParam(ParameterCtrl.Text);

            //Update title
            m_widget.setTitle(TitleCtrl.Text);

            //Update bitmap
            if (m_BitmapChanged)
            {
                if (m_Bitmap != null)
                {
                    m_widget.SetBitmap(m_Bitmap);
                    // The alpha type is set on the CMyBitmap the widget now holds, so this must
                    // follow SetBitmap.
                    if (m_alphaBitmap) m_widget.getBitmap().setAlphaType(CMyBitmap.MyBitmapType.ALPHABITMAP);
                    else m_widget.getBitmap().setAlphaType(CMyBitmap.MyBitmapType.BITMAP);
                    // With a background, the widget takes the picture's pixel size; for example, a
                    // 300x150 file gives a 300x150 widget.
                    m_widget.SetSize(m_Bitmap.Width, m_Bitmap.Height);
                }
                else
                {
                    m_widget.SetBitmap((CMyBitmap)null);
                }

                if (m_Icon != null)
                {
                    int w = getIconSizeFromCombo();
                    if (w != -1)
                    {
                        // The icon is resampled to a square of the chosen size before being
                        // stored, for example 48x48 for index 3. m_Icon itself is replaced, so the
                        // form keeps the resized copy; "Original" (-1) keeps the icon's own size.
                        m_Icon = CMyBitmap.getThumbnail(m_Icon, w, w);
                    }
                    if (m_Bitmap == null)
                    {
                        // With no background, the widget is sized to the icon only if it had no
                        // icon before. getIcon is read before SetIcon, so it still reflects the
                        // old icon.
                        if (m_widget.getIcon() == null)
                        {
                            m_widget.SetSize(m_Icon.Width, m_Icon.Height);
                        }
                    }
                    m_widget.SetIcon(m_Icon);
                    // Re-selects the combo entry matching the stored icon's width, for example
                    // index 3 for a 48-wide icon.
                    initComboIconSize(m_Icon);
                }
                else
                {
                    m_widget.SetIcon((CMyBitmap)null);
                }
            }

            //Update Background
            System.Drawing.Color c1 = btnColor1.BackColor;
            System.Drawing.Color c2 = btnColor2.BackColor;
            // Alpha is forced to 255 in both directions of the conversion, so the stored gradient
            // colours are always opaque.
            m_widget.SetBackgroundcolor(System.Windows.Media.Color.FromArgb(255, c1.R, c1.G, c1.B),
                                        System.Windows.Media.Color.FromArgb(255, c2.R, c2.G, c2.B));
        }

        /// <summary>
        /// Maps the combo index to an icon edge in pixels; for example, index 6 gives 128. Index 0
        /// ("Original") and any unlisted index, including -1 for no selection, give -1, meaning
        /// keep the icon's own size.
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
                case 7: return 256;
            }
            return -1;
        }

        /// <summary>
        /// Inverse of getIconSizeFromCombo, keyed on width only. A 48-wide icon selects index 3,
        /// while a null icon or an unlisted width such as 40 leaves "Original" selected.
        /// </summary>
        private void initComboIconSize(System.Drawing.Bitmap icon)
        {
            cmbIconSize.SelectedIndex = 0;
            if (icon == null) return;
            switch (icon.Width)
            {
                case 16: cmbIconSize.SelectedIndex = 1; break;
                case 32: cmbIconSize.SelectedIndex = 2; break;
                case 48: cmbIconSize.SelectedIndex = 3; break;
                case 64: cmbIconSize.SelectedIndex = 4; break;
                case 72: cmbIconSize.SelectedIndex = 5; break;
                case 128:  cmbIconSize.SelectedIndex = 6; break;
                case 256: cmbIconSize.SelectedIndex = 7; break;
            }
        }

        /// <summary>
        /// Fills the controls from the widget, clears m_BitmapChanged and redraws. The images come
        /// from m_Bitmap and m_Icon, which the constructor filled before calling this.
        /// </summary>
        private void initFormFromWidget(bool initBitmap = false)
        {
            //Widget Title
            TitleCtrl.Text = m_widget.getTitle();

            //Widgets shortcut
            shortcutCtrl.Text = (m_widget.getShortcut());
            ParameterCtrl.Text = m_widget.getShortcutParam();
            DirectoryCtrl.Text = m_widget.getShortcutDir();

            //Color
            System.Windows.Media.Color color = m_widget.getBackgroundColor1();
            // The widget's WPF colours become opaque System.Drawing colours on the buttons. Their
            // BackColor is the form's colour state, read by UpdatePictureBox and
            // updateWidgetFromForm.
            btnColor1.BackColor = (System.Drawing.Color.FromArgb(255, color.R, color.G, color.B));
            color = m_widget.getBackgroundColor2();
            btnColor2.BackColor = (System.Drawing.Color.FromArgb(255, color.R, color.G, color.B));

            //Icon
            initComboIconSize(m_Icon);

            //Bitmap: cleared after the combo, whose SelectedIndexChanged sets it
            m_BitmapChanged = false;

            UpdatePictureBox();
        }

        /// <summary>
        /// Composes the preview at the widget's current width and height. A background picture is
        /// stretched to that size. Otherwise the icon or a blank 32-bit surface is used, and a
        /// horizontal gradient runs over the whole surface from colour 1 on the left to colour 2 on
        /// the right. The icon is then drawn centred on top.
        /// </summary>
        private void UpdatePictureBox()
        {
            //Display new picture
            pictureCtrl.Image = null;
            if (m_Picture != null) m_Picture.Dispose();
            m_Picture = null;

            System.Drawing.Size size = new System.Drawing.Size((int)m_widget.getWidth(),
                (int)m_widget.getHeight());
            //If there is a bitmap to display
            if (m_Bitmap != null)
            {
                m_Picture = new System.Drawing.Bitmap(m_Bitmap, size);
            }
            else
            {
                //se base sur la taille de l'icon s'il existe, sinon sur le backrgound color 
                if (m_Icon != null)
                {
                    m_Picture = new System.Drawing.Bitmap(m_Icon, size);
                }
                else
                {
                    m_Picture = new System.Drawing.Bitmap(size.Width, size.Height, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                }

                //Background
                System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(m_Picture);
                System.Drawing.Rectangle rect = new System.Drawing.Rectangle(0, 0, m_Picture.Width, m_Picture.Height);
                System.Drawing.Drawing2D.LinearGradientBrush back
                    = new System.Drawing.Drawing2D.LinearGradientBrush(rect, btnColor1.BackColor,
                                     btnColor2.BackColor,
                                                    System.Drawing.Drawing2D.LinearGradientMode.Horizontal);
                g.FillRectangle(back, rect);
                back.Dispose();
                g.Dispose();
            }

            //Icons
            if (m_Icon != null)
            {
                System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(m_Picture);
                int sz = getIconSizeFromCombo();
                if (sz == -1)
                {
                    // At original size the icon is centred by its own dimensions; for example, a
                    // 48x48 icon on a 200x100 preview lands at (76, 26).
                    g.DrawImage(m_Icon, m_Picture.Width / 2 - m_Icon.Width / 2, m_Picture.Height / 2 - m_Icon.Height / 2);
                }
                else
                {
                    // At a fixed size the icon is scaled to sz x sz and centred; for example, sz
                    // 32 on a 200x100 preview lands at (84, 34).
                    g.DrawImage(m_Icon, m_Picture.Width / 2 - sz / 2, m_Picture.Height / 2 - sz / 2, sz, sz);
                }
                g.Dispose();
            }

            //Update isplay
            pictureCtrl.Image = m_Picture;
        }


        private void WidgetPropertiesFrm_Load(object sender, EventArgs e)
        {
 
        }
        
        private void BtnBrowse_Click(object sender, EventArgs e)
        {
            // Writes the form into the widget first, so getShortcutDir returns the folder
            // currently typed and the dialog opens there. This applies the form's values to the
            // widget at once, before OK.
            updateWidgetFromForm();

            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.InitialDirectory = m_widget.getShortcutDir();
            openFileDialog.Filter = "All Files|*.*";
            openFileDialog.FilterIndex = 0;
            openFileDialog.CheckFileExists = true;
            openFileDialog.CheckPathExists = true;
            openFileDialog.Multiselect = false;
            openFileDialog.Title = "Widget shortcut";
            openFileDialog.RestoreDirectory = true;

            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                shortcutCtrl.Text = (openFileDialog.FileName);
                // The folder is everything before the last backslash; for example,
                // C:\Tools\app.exe gives C:\Tools. A name with no backslash gives an empty folder.
                int i = openFileDialog.FileName.LastIndexOf('\\');
                if (i == -1)
                    i = 0;
                DirectoryCtrl.Text = (openFileDialog.FileName.Substring(0, i));
            }
        }

        private void BtnChangePicture_Click(object sender, EventArgs e)
        {
            ChangePicture();
        }

        /// <summary>
        /// Shared by the Load bitmap button and a click on the preview.
        /// </summary>
        private void ChangePicture()
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.InitialDirectory = m_widget.getShortcutDir();
            openFileDialog.Filter = "Image Files|*.jpg;*.gif;*.bmp;*.png;*.jpeg|All Files|*.*";
            openFileDialog.FilterIndex = 0;
            openFileDialog.CheckFileExists = true;
            openFileDialog.CheckPathExists = true;
            openFileDialog.Multiselect = false;
            openFileDialog.Title = "Change picture";
            openFileDialog.RestoreDirectory = true;

            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    // A copy is kept, so the file is closed at once.
                    System.Drawing.Bitmap newBitmap;
                    using (System.Drawing.Image image = System.Drawing.Image.FromFile(openFileDialog.FileName))
                        newBitmap = new System.Drawing.Bitmap(image);
                    // An empty image goes to the same catch as an unreadable file, so both show
                    // "Invalid picture".
                    if ((newBitmap.Width == 0) || (newBitmap.Height == 0))
                        throw new Exception("bad size");
                    string fname = openFileDialog.FileName.ToLower();
                    // The extension decides transparency, ignoring case: .bmp, .jpg and .jpeg are
                    // stored as opaque BITMAP, and anything else, such as .png or .gif, as
                    // ALPHABITMAP.
                    if (fname.EndsWith(".bmp") || fname.EndsWith(".jpg") || fname.EndsWith(".jpeg"))
                        m_alphaBitmap = false;
                    else m_alphaBitmap = true;

                    m_Bitmap = newBitmap;

                    //Display new picture
                    UpdatePictureBox();
                    m_BitmapChanged = true;
                }
                catch (Exception ee)
                {
                    System.Windows.Forms.MessageBox.Show("Invalid picture", "Error",
                     MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
        }

        private void BtnOK_Click(object sender, EventArgs e)
        {
            // The widget is updated before the result is set, so the caller sees the new values
            // once the dialog returns OK.
            this.updateWidgetFromForm();

            this.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Close();
        }

        private void BtnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Close();
        }

        private void pictureCtrl_Click(object sender, EventArgs e)
        {
            ChangePicture();
        }

        private void btnGeticon_Click(object sender, EventArgs e)
        {
            try
            {
                //Extract 256x256, or 48x48 or 32x32
                System.Drawing.Icon ico = null;
                try
                {
                    // Three sources are tried in turn, each only if the previous one threw:
                    // icon_of_path_large with true, then with false, then the file's associated
                    // icon. If the last also throws, the outer catch shows "Invalid icon".
                    ico = CMyGetIcon.icon_of_path_large(this.shortcutCtrl.Text, true);
                }
                catch (Exception exc)
                {
                    try
                    {
                        ico = CMyGetIcon.icon_of_path_large(this.shortcutCtrl.Text, false);
                    }
                    catch (Exception exc2)
                    {
                        ico = System.Drawing.Icon.ExtractAssociatedIcon(this.shortcutCtrl.Text);
                    }
                }
                if (ico != null)
                {
                    // Extracted icons are flagged as having alpha. The combo is set from the
                    // icon's width before the redraw, so the preview uses the matching size.
                    m_alphaBitmap = true;
                    m_Icon = ico.ToBitmap();
                    this.initComboIconSize(m_Icon);
                    this.UpdatePictureBox();
                    m_BitmapChanged = true;
                }
            }
            catch (Exception ee)
            {
                System.Windows.Forms.MessageBox.Show("Invalid icon", "Error",
                 MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        private void btnFromClipboard_Click(object sender, EventArgs e)
        {
             //From clipboard
            if (System.Windows.Forms.Clipboard.GetDataObject() != null)
            {
                System.Windows.Forms.IDataObject data = System.Windows.Forms.Clipboard.GetDataObject();

                if (data.GetDataPresent(System.Windows.Forms.DataFormats.Bitmap))
                {
                    try
                    {
                        m_alphaBitmap = false;
                        // autoConvert true lets the clipboard supply other image formats as a
                        // Bitmap. The flag was cleared just before, so a clipboard background is
                        // stored as opaque BITMAP.
                        m_Bitmap = (System.Drawing.Bitmap)System.Windows.Forms.Clipboard.GetDataObject().GetData(
                            System.Windows.Forms.DataFormats.Bitmap, true);

                        //Display new picture
                        UpdatePictureBox();
                        m_BitmapChanged = true;
                    }
                    catch (Exception ee)
                    {
                        System.Windows.Forms.MessageBox.Show("No bitmap found in clipboard", "Error",
                            MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }

                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("No bitmap found in clipboard", "Error",
                        MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }

        }

        /// <summary>
        /// Recomputes the folder whenever focus leaves the shortcut box, overwriting any folder
        /// typed by hand; it uses the same rule as BtnBrowse_Click.
        /// </summary>
        private void shortcutCtrl_Leave(object sender, EventArgs e)
        {
            //Calcul du directory
            int i = shortcutCtrl.Text.LastIndexOf('\\');
            if (i == -1)
                i = 0;
            DirectoryCtrl.Text = (shortcutCtrl.Text.Substring(0, i));   
        }

        private void btnColor1_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.ColorDialog dlg = new System.Windows.Forms.ColorDialog();
            dlg.Color = btnColor1.BackColor;
            System.Windows.Forms.DialogResult dialogResult = dlg.ShowDialog();   
            if (dialogResult == System.Windows.Forms.DialogResult.OK)
            {
                // BackColor holds the chosen colour; the immediate redraw shows the new gradient,
                // which is visible only when there is no background picture.
                btnColor1.BackColor = dlg.Color;

                //Display
                this.UpdatePictureBox();
            }
          
        }

        private void btnColor2_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.ColorDialog dlg = new System.Windows.Forms.ColorDialog();
            dlg.Color = btnColor2.BackColor;
            System.Windows.Forms.DialogResult dialogResult = dlg.ShowDialog();
            if (dialogResult == System.Windows.Forms.DialogResult.OK)
            {
                btnColor2.BackColor = dlg.Color;

                //Display
                this.UpdatePictureBox();
            }
        }

        /// <summary>
        /// Uses the same loading rules as ChangePicture, but the result becomes the icon.
        /// initComboIconSize runs before the redraw, so a 32-wide file selects 32 and is drawn at
        /// that size.
        /// </summary>
        private void btnLoadIcon_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.InitialDirectory = m_widget.getShortcutDir();
            openFileDialog.Filter = "Image Files|*.jpg;*.gif;*.bmp;*.png;*.jpeg|All Files|*.*";
            openFileDialog.FilterIndex = 0;
            openFileDialog.CheckFileExists = true;
            openFileDialog.CheckPathExists = true;
            openFileDialog.Multiselect = false;
            openFileDialog.Title = "Load icon";
            openFileDialog.RestoreDirectory = true;

            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    // A copy is kept, so the file is closed at once.
                    System.Drawing.Bitmap newBitmap;
                    using (System.Drawing.Image image = System.Drawing.Image.FromFile(openFileDialog.FileName))
                        newBitmap = new System.Drawing.Bitmap(image);
                    if ((newBitmap.Width == 0) || (newBitmap.Height == 0))
                        throw new Exception("bad size");
                    string fname = openFileDialog.FileName.ToLower();
                    if (fname.EndsWith(".bmp") || fname.EndsWith(".jpg") || fname.EndsWith(".jpeg"))
                        m_alphaBitmap = false;
                    else m_alphaBitmap = true;

                    m_Icon = newBitmap;

                    //Init combo
                    this.initComboIconSize(this.m_Icon);

                    //Display new picture
                    UpdatePictureBox();
                    m_BitmapChanged = true;
                }
                catch (Exception ee)
                {
                    System.Windows.Forms.MessageBox.Show("Invalid picture", "Error",
                     MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
       
        }

        /// <summary>
        /// Clearing the field and setting the flag makes OK call SetIcon(null) on the widget.
        /// </summary>
        private void btnRemoveIcon_Click(object sender, EventArgs e)
        {
            m_Icon = null;
            this.m_BitmapChanged = true;
            this.UpdatePictureBox();
        }

        /// <summary>
        /// With the flag set, OK calls SetBitmap(null); meanwhile the preview falls back to the
        /// gradient.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            m_Bitmap = null;
            this.m_BitmapChanged = true;
            this.UpdatePictureBox();
        }

        private void label6_Click(object sender, EventArgs e)
        {

        }

        private void btnIconFromClipboard_Click(object sender, EventArgs e)
        {
                 //From clipboard
            if (System.Windows.Forms.Clipboard.GetDataObject() != null)
            {
                System.Windows.Forms.IDataObject data = System.Windows.Forms.Clipboard.GetDataObject();

                if (data.GetDataPresent(System.Windows.Forms.DataFormats.Bitmap))
                {
                    try
                    {

                        // Leaves m_alphaBitmap unchanged; only the background write reads that
                        // flag.
                        m_Icon = (System.Drawing.Bitmap)System.Windows.Forms.Clipboard.GetDataObject().GetData(
                            System.Windows.Forms.DataFormats.Bitmap, true);

                        //Init combo
                        this.initComboIconSize(this.m_Icon);

                        //Display new picture
                        UpdatePictureBox();
                        m_BitmapChanged = true;
                    }
                    catch (Exception ee)
                    {
                        System.Windows.Forms.MessageBox.Show("No bitmap found in clipboard", "Error",
                         MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("No bitmap found in clipboard", "Error",
                     MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
        }

        /// <summary>
        /// Any size choice marks the images changed, so OK resizes and stores the icon at the
        /// selected size.
        /// </summary>
        private void cmbIconSize_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdatePictureBox();
            m_BitmapChanged = true;
        }
    }


    /// <summary>
    /// Plain property bag holding a path, name, description and a WPF BitmapImage icon, with no
    /// logic of its own.
    /// </summary>
    public class CMyWidgetDllInfo
    {
        public string path { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public System.Windows.Media.Imaging.BitmapImage icon { get; set; }
    }
}
