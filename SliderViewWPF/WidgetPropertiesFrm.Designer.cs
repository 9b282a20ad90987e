/*
 * Declares, places and wires the dialog's controls. Every Click, Leave, SelectedIndexChanged and
 * Load handler named here is implemented in the other half of WidgetPropertiesFrm. The combo lists
 * "Original" first and then sizes in pixels. That order matches the index-to-size switches in the
 * handler code, so reordering the entries changes which size is applied.
 */
namespace SliderViewWPF
{
    partial class WidgetPropertiesFrm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // components holds only container-registered components; the controls in Controls are
            // disposed through the base Form call.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WidgetPropertiesFrm));
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.TitleCtrl = new System.Windows.Forms.TextBox();
            this.shortcutCtrl = new System.Windows.Forms.TextBox();
            this.ParameterCtrl = new System.Windows.Forms.TextBox();
            this.DirectoryCtrl = new System.Windows.Forms.TextBox();
            this.BtnBrowse = new System.Windows.Forms.Button();
            this.BtnChangePicture = new System.Windows.Forms.Button();
            this.pictureCtrl = new System.Windows.Forms.PictureBox();
            this.BtnOK = new System.Windows.Forms.Button();
            this.BtnCancel = new System.Windows.Forms.Button();
            this.btnGeticon = new System.Windows.Forms.Button();
            this.btnFromClipboard = new System.Windows.Forms.Button();
            this.btnColor1 = new System.Windows.Forms.Button();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.btnColor2 = new System.Windows.Forms.Button();
            this.btnLoadIcon = new System.Windows.Forms.Button();
            this.btnRemoveIcon = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.btnIconFromClipboard = new System.Windows.Forms.Button();
            this.label7 = new System.Windows.Forms.Label();
            this.cmbIconSize = new System.Windows.Forms.ComboBox();
            this.label8 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.pictureCtrl)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(73, 19);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(33, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Title :";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(55, 370);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(53, 13);
            this.label2.TabIndex = 0;
            this.label2.Text = "Shortcut :";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(42, 397);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(66, 13);
            this.label3.TabIndex = 0;
            this.label3.Text = "Parameters :";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(53, 424);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(55, 13);
            this.label4.TabIndex = 0;
            this.label4.Text = "Directory :";
            // 
            // TitleCtrl
            // 
            this.TitleCtrl.Location = new System.Drawing.Point(114, 14);
            this.TitleCtrl.Name = "TitleCtrl";
            this.TitleCtrl.Size = new System.Drawing.Size(394, 20);
            this.TitleCtrl.TabIndex = 1;
            // 
            // shortcutCtrl
            // 
            this.shortcutCtrl.Location = new System.Drawing.Point(114, 367);
            this.shortcutCtrl.Name = "shortcutCtrl";
            this.shortcutCtrl.Size = new System.Drawing.Size(394, 20);
            this.shortcutCtrl.TabIndex = 1;
            this.shortcutCtrl.Leave += new System.EventHandler(this.shortcutCtrl_Leave);
            // 
            // ParameterCtrl
            // 
            this.ParameterCtrl.Location = new System.Drawing.Point(114, 394);
            this.ParameterCtrl.Name = "ParameterCtrl";
            this.ParameterCtrl.Size = new System.Drawing.Size(394, 20);
            this.ParameterCtrl.TabIndex = 1;
            // 
            // DirectoryCtrl
            // 
            this.DirectoryCtrl.Location = new System.Drawing.Point(114, 421);
            this.DirectoryCtrl.Name = "DirectoryCtrl";
            this.DirectoryCtrl.Size = new System.Drawing.Size(394, 20);
            this.DirectoryCtrl.TabIndex = 1;
            // 
            // BtnBrowse
            // 
            this.BtnBrowse.Location = new System.Drawing.Point(511, 367);
            this.BtnBrowse.Name = "BtnBrowse";
            this.BtnBrowse.Size = new System.Drawing.Size(37, 20);
            this.BtnBrowse.TabIndex = 2;
            this.BtnBrowse.Text = "...";
            this.BtnBrowse.UseVisualStyleBackColor = true;
            this.BtnBrowse.Click += new System.EventHandler(this.BtnBrowse_Click);
            // 
            // BtnChangePicture
            // 
            this.BtnChangePicture.Location = new System.Drawing.Point(23, 68);
            this.BtnChangePicture.Name = "BtnChangePicture";
            this.BtnChangePicture.Size = new System.Drawing.Size(135, 31);
            this.BtnChangePicture.TabIndex = 3;
            this.BtnChangePicture.Text = "Load bitmap";
            this.BtnChangePicture.UseVisualStyleBackColor = true;
            this.BtnChangePicture.Click += new System.EventHandler(this.BtnChangePicture_Click);
            // 
            // pictureCtrl
            // 
            this.pictureCtrl.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureCtrl.Location = new System.Drawing.Point(167, 71);
            this.pictureCtrl.Name = "pictureCtrl";
            this.pictureCtrl.Size = new System.Drawing.Size(250, 204);
            this.pictureCtrl.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureCtrl.TabIndex = 4;
            this.pictureCtrl.TabStop = false;
            this.pictureCtrl.Click += new System.EventHandler(this.pictureCtrl_Click);
            // 
            // BtnOK
            // 
            this.BtnOK.Location = new System.Drawing.Point(185, 466);
            this.BtnOK.Name = "BtnOK";
            this.BtnOK.Size = new System.Drawing.Size(99, 31);
            this.BtnOK.TabIndex = 5;
            this.BtnOK.Text = "OK";
            this.BtnOK.UseVisualStyleBackColor = true;
            this.BtnOK.Click += new System.EventHandler(this.BtnOK_Click);
            // 
            // BtnCancel
            // 
            this.BtnCancel.Location = new System.Drawing.Point(302, 466);
            this.BtnCancel.Name = "BtnCancel";
            this.BtnCancel.Size = new System.Drawing.Size(99, 31);
            this.BtnCancel.TabIndex = 5;
            this.BtnCancel.Text = "Cancel";
            this.BtnCancel.UseVisualStyleBackColor = true;
            this.BtnCancel.Click += new System.EventHandler(this.BtnCancel_Click);
            // 
            // btnGeticon
            // 
            this.btnGeticon.Location = new System.Drawing.Point(428, 103);
            this.btnGeticon.Name = "btnGeticon";
            this.btnGeticon.Size = new System.Drawing.Size(135, 31);
            this.btnGeticon.TabIndex = 3;
            this.btnGeticon.Text = "Get icon from file";
            this.btnGeticon.UseVisualStyleBackColor = true;
            this.btnGeticon.Click += new System.EventHandler(this.btnGeticon_Click);
            // 
            // btnFromClipboard
            // 
            this.btnFromClipboard.Location = new System.Drawing.Point(23, 100);
            this.btnFromClipboard.Name = "btnFromClipboard";
            this.btnFromClipboard.Size = new System.Drawing.Size(135, 31);
            this.btnFromClipboard.TabIndex = 3;
            this.btnFromClipboard.Text = "Bitmap from clipboard";
            this.btnFromClipboard.UseVisualStyleBackColor = true;
            this.btnFromClipboard.Click += new System.EventHandler(this.btnFromClipboard_Click);
            // 
            // btnColor1
            // 
            this.btnColor1.BackColor = System.Drawing.Color.Silver;
            this.btnColor1.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnColor1.Location = new System.Drawing.Point(167, 281);
            this.btnColor1.Name = "btnColor1";
            this.btnColor1.Size = new System.Drawing.Size(91, 26);
            this.btnColor1.TabIndex = 6;
            this.btnColor1.UseVisualStyleBackColor = false;
            this.btnColor1.Click += new System.EventHandler(this.btnColor1_Click);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(115, 288);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(46, 13);
            this.label5.TabIndex = 0;
            this.label5.Text = "Color 1 :";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(274, 288);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(46, 13);
            this.label6.TabIndex = 0;
            this.label6.Text = "Color 2 :";
            this.label6.Click += new System.EventHandler(this.label6_Click);
            // 
            // btnColor2
            // 
            this.btnColor2.BackColor = System.Drawing.Color.Silver;
            this.btnColor2.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnColor2.Location = new System.Drawing.Point(326, 281);
            this.btnColor2.Name = "btnColor2";
            this.btnColor2.Size = new System.Drawing.Size(91, 26);
            this.btnColor2.TabIndex = 6;
            this.btnColor2.UseVisualStyleBackColor = false;
            this.btnColor2.Click += new System.EventHandler(this.btnColor2_Click);
            // 
            // btnLoadIcon
            // 
            this.btnLoadIcon.Location = new System.Drawing.Point(428, 71);
            this.btnLoadIcon.Name = "btnLoadIcon";
            this.btnLoadIcon.Size = new System.Drawing.Size(135, 31);
            this.btnLoadIcon.TabIndex = 3;
            this.btnLoadIcon.Text = "Load icon";
            this.btnLoadIcon.UseVisualStyleBackColor = true;
            this.btnLoadIcon.Click += new System.EventHandler(this.btnLoadIcon_Click);
            // 
            // btnRemoveIcon
            // 
            this.btnRemoveIcon.Location = new System.Drawing.Point(428, 244);
            this.btnRemoveIcon.Name = "btnRemoveIcon";
            this.btnRemoveIcon.Size = new System.Drawing.Size(135, 31);
            this.btnRemoveIcon.TabIndex = 3;
            this.btnRemoveIcon.Text = "Remove icon";
            this.btnRemoveIcon.UseVisualStyleBackColor = true;
            this.btnRemoveIcon.Click += new System.EventHandler(this.btnRemoveIcon_Click);
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(23, 244);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(135, 31);
            this.button1.TabIndex = 3;
            this.button1.Text = "Remove bitmap";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // btnIconFromClipboard
            // 
            this.btnIconFromClipboard.Location = new System.Drawing.Point(428, 135);
            this.btnIconFromClipboard.Name = "btnIconFromClipboard";
            this.btnIconFromClipboard.Size = new System.Drawing.Size(135, 31);
            this.btnIconFromClipboard.TabIndex = 3;
            this.btnIconFromClipboard.Text = "Icon from clipboard";
            this.btnIconFromClipboard.UseVisualStyleBackColor = true;
            this.btnIconFromClipboard.Click += new System.EventHandler(this.btnIconFromClipboard_Click);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(423, 189);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(33, 13);
            this.label7.TabIndex = 0;
            this.label7.Text = "Size :";
            // 
            // cmbIconSize
            // 
            this.cmbIconSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbIconSize.FormattingEnabled = true;
            this.cmbIconSize.Items.AddRange(new object[] {
            "Original",
            "16",
            "32",
            "48",
            "64",
            "72",
            "128",
            "256"});
            this.cmbIconSize.Location = new System.Drawing.Point(459, 186);
            this.cmbIconSize.Name = "cmbIconSize";
            this.cmbIconSize.Size = new System.Drawing.Size(83, 21);
            this.cmbIconSize.TabIndex = 7;
            this.cmbIconSize.SelectedIndexChanged += new System.EventHandler(this.cmbIconSize_SelectedIndexChanged);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(546, 190);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(19, 13);
            this.label8.TabIndex = 0;
            this.label8.Text = "Px";
            // 
            // WidgetPropertiesFrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(588, 510);
            this.Controls.Add(this.cmbIconSize);
            this.Controls.Add(this.btnColor2);
            this.Controls.Add(this.btnColor1);
            this.Controls.Add(this.BtnCancel);
            this.Controls.Add(this.BtnOK);
            this.Controls.Add(this.pictureCtrl);
            this.Controls.Add(this.btnIconFromClipboard);
            this.Controls.Add(this.btnFromClipboard);
            this.Controls.Add(this.btnLoadIcon);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.btnRemoveIcon);
            this.Controls.Add(this.btnGeticon);
            this.Controls.Add(this.BtnChangePicture);
            this.Controls.Add(this.BtnBrowse);
            this.Controls.Add(this.DirectoryCtrl);
            this.Controls.Add(this.ParameterCtrl);
            this.Controls.Add(this.shortcutCtrl);
            this.Controls.Add(this.TitleCtrl);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WidgetPropertiesFrm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Widget Properties";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.WidgetPropertiesFrm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureCtrl)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox TitleCtrl;
        private System.Windows.Forms.TextBox shortcutCtrl;
        private System.Windows.Forms.TextBox ParameterCtrl;
        private System.Windows.Forms.TextBox DirectoryCtrl;
        private System.Windows.Forms.Button BtnBrowse;
        private System.Windows.Forms.Button BtnChangePicture;
        private System.Windows.Forms.PictureBox pictureCtrl;
        private System.Windows.Forms.Button BtnOK;
        private System.Windows.Forms.Button BtnCancel;
        private System.Windows.Forms.Button btnGeticon;
        private System.Windows.Forms.Button btnFromClipboard;
        private System.Windows.Forms.Button btnColor1;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Button btnColor2;
        private System.Windows.Forms.Button btnLoadIcon;
        private System.Windows.Forms.Button btnRemoveIcon;
        /// <summary>
        /// The "Remove bitmap" button; button1_Click clears the pending background picture.
        /// </summary>
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button btnIconFromClipboard;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.ComboBox cmbIconSize;
        private System.Windows.Forms.Label label8;
    }
}
