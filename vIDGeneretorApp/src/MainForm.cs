/*
 * Runs a three-step wizard: it asks for a PIN, then for a challenge, then shows an OtpControl in
 * place of the input panel. m_state records the step, and buttonContinue_Click advances it. The
 * constructor first makes sure the registry holds an IDs key and a current ID, then StartMode puts
 * the wizard at the PIN step; the Reset button also brings the wizard back to that step.
 * ImportKeyfile stores a parsed keyfile as a new named ID and makes it the current one. All user
 * feedback goes through the virtual ShowMessage.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using prileno.vSAL.vOTPRegistry;

namespace vIDGeneretorApp
{
    /// <summary>
    /// Asks for the PIN, then the challenge, then shows the OTP in an OtpControl; its menu imports
    /// a keyfile as a new ID and opens the help and the product website.
    /// </summary>
    public class MainForm : Form
    {
        IContainer components = null;
        MenuStrip menuStrip;
        ToolStripMenuItem fileMenuItem;
        ToolStripMenuItem importMenuItem;
        ToolStripMenuItem exitMenuItem;
        ToolStripMenuItem helpMenuItem;
        ToolStripMenuItem helpContentsMenuItem;
        ToolStripMenuItem aboutMenuItem;
        Panel panelEnter;
        Label labelEnter;
        TextBox textBoxEnter;
        Button buttonContinue;
        /// <summary>
        /// The current wizard step: pin, then input for the challenge, then vid while the OTP is
        /// shown.
        /// </summary>
        WizardState m_state;
        /// <summary>
        /// Holds a control only while an OTP is shown; StartMode disposes it and sets the field
        /// back to null.
        /// </summary>
        OtpControl m_otpControl;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout as designed; LoadResources later replaces the menu, button and window texts with
        /// resource strings.
        /// </summary>
        void InitializeComponent()
        {
            menuStrip = new System.Windows.Forms.MenuStrip();
            fileMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            importMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            exitMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            helpMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            helpContentsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            aboutMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            panelEnter = new System.Windows.Forms.Panel();
            labelEnter = new System.Windows.Forms.Label();
            textBoxEnter = new System.Windows.Forms.TextBox();
            buttonContinue = new System.Windows.Forms.Button();
            menuStrip.SuspendLayout();
            panelEnter.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip
            // 
            menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { fileMenuItem, helpMenuItem });
            menuStrip.Location = new System.Drawing.Point(0, 0);
            menuStrip.Name = "menuStrip";
            menuStrip.Size = new System.Drawing.Size(230, 24);
            menuStrip.TabIndex = 0;
            // 
            // fileMenuItem
            // 
            fileMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { importMenuItem, exitMenuItem });
            fileMenuItem.Name = "fileMenuItem";
            fileMenuItem.Text = "File";
            // 
            // importMenuItem
            // 
            importMenuItem.Name = "importMenuItem";
            importMenuItem.Text = "Import";
            importMenuItem.Click += new System.EventHandler(importMenuItem_Click);
            // 
            // exitMenuItem
            // 
            exitMenuItem.Name = "exitMenuItem";
            exitMenuItem.Text = "Exit";
            exitMenuItem.Click += new System.EventHandler(exitMenuItem_Click);
            // 
            // helpMenuItem
            // 
            helpMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { helpContentsMenuItem, aboutMenuItem });
            helpMenuItem.Name = "helpMenuItem";
            helpMenuItem.Text = "Help";
            // 
            // helpContentsMenuItem
            // 
            helpContentsMenuItem.Name = "helpContentsMenuItem";
            helpContentsMenuItem.Text = "Help";
            helpContentsMenuItem.Click += new System.EventHandler(helpContentsMenuItem_Click);
            // 
            // aboutMenuItem
            // 
            aboutMenuItem.Name = "aboutMenuItem";
            aboutMenuItem.Text = "About";
            aboutMenuItem.Click += new System.EventHandler(aboutMenuItem_Click);
            // 
            // panelEnter
            // 
            panelEnter.Controls.Add(labelEnter);
            panelEnter.Controls.Add(textBoxEnter);
            panelEnter.Controls.Add(buttonContinue);
            panelEnter.Location = new System.Drawing.Point(10, 28);
            panelEnter.Name = "panelEnter";
            panelEnter.Size = new System.Drawing.Size(210, 118);
            panelEnter.TabIndex = 1;
            // 
            // labelEnter
            // 
            labelEnter.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            labelEnter.Location = new System.Drawing.Point(3, 13);
            labelEnter.Name = "labelEnter";
            labelEnter.Size = new System.Drawing.Size(204, 16);
            labelEnter.TabIndex = 0;
            labelEnter.Text = "Enter your PIN:";
            // 
            // textBoxEnter
            // 
            textBoxEnter.Location = new System.Drawing.Point(3, 56);
            textBoxEnter.Name = "textBoxEnter";
            textBoxEnter.Size = new System.Drawing.Size(204, 20);
            textBoxEnter.TabIndex = 1;
            // 
            // buttonContinue
            // 
            buttonContinue.Location = new System.Drawing.Point(119, 92);
            buttonContinue.Name = "buttonContinue";
            buttonContinue.Size = new System.Drawing.Size(88, 23);
            buttonContinue.TabIndex = 2;
            buttonContinue.Text = "Continue";
            buttonContinue.UseVisualStyleBackColor = true;
            buttonContinue.Click += new System.EventHandler(buttonContinue_Click);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(230, 150);
            this.Controls.Add(panelEnter);
            this.Controls.Add(menuStrip);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MainMenuStrip = menuStrip;
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "NorriTor MobilePASS";
            menuStrip.ResumeLayout(false);
            menuStrip.PerformLayout();
            panelEnter.ResumeLayout(false);
            panelEnter.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #region Properties
        /// <summary>
        /// Set from the text box at the PIN step; the form is handed to OtpControl when the OTP is
        /// made.
        /// </summary>
        public string Pin
        {
            set;
            get;
        }

        public string Challenge
        {
            set;
            get;
        }
        #endregion

        #region Constructors
        /// <summary>
        /// The order matters: resources and the ID settings must be ready before StartMode reads
        /// the PIN label and shows the prompt.
        /// </summary>
        public MainForm()
        {
            InitializeComponent();
            LoadResources();

            // Creating the IDs key moves a legacy value into it; then a current ID is chosen.
            Settings.DoesIdsKeyExist(true);
            Settings.DoesCurrentIdStillExist(true);
            StartMode();
        }
        #endregion

        #region Public
        /// <summary>
        /// Removes the OTP, if one is shown, and asks for the PIN again.
        /// </summary>
        public void StartMode()
        {
            m_state = WizardState.pin;
            if (m_otpControl != null)
            {
                this.Controls.Remove(m_otpControl);
                m_otpControl.Dispose();
                m_otpControl = null;
            }

            labelEnter.Text = Utils.GetResource("pinEnter_label");
            textBoxEnter.UseSystemPasswordChar = true;
            textBoxEnter.Text = string.Empty;
            panelEnter.Visible = true;
            // Enter in the text box presses Continue at every step, because AcceptButton is set
            // here.
            this.AcceptButton = buttonContinue;
            this.CancelButton = null;
            textBoxEnter.Focus();
        }

        /// <summary>
        /// Exclamation has the same enum value as Warning, so the Exclamation messages used in this
        /// form get the warning title.
        /// </summary>
        public virtual void ShowMessage(string text, MessageBoxIcon icon)
        {
            string title;
            switch (icon)
            {
                case MessageBoxIcon.Error:
                    title = Utils.GetResource("error_msgBoxTitle");
                    break;
                case MessageBoxIcon.Warning:
                    title = Utils.GetResource("warning_msgBoxTitle");
                    break;
                default:
                    title = Utils.GetResource("info_msgBoxTitle");
                    break;
            }

            MessageBox.Show(this, text, title, MessageBoxButtons.OK, icon);
        }
        #endregion

        #region Private
        void LoadResources()
        {
            this.Text = Utils.GetResource("productName");
            fileMenuItem.Text = Utils.GetResource("file_menu");
            importMenuItem.Text = Utils.GetResource("import_button");
            exitMenuItem.Text = Utils.GetResource("exit_menu");
            helpMenuItem.Text = Utils.GetResource("help_menu");
            helpContentsMenuItem.Text = Utils.GetResource("help_menu");
            aboutMenuItem.Text = Utils.GetResource("about_menu");
            buttonContinue.Text = Utils.GetResource("continue_button");
        }

        /// <summary>
        /// A keyfile becomes a new ID, and the current one, when it is for this client and its ID
        /// is not taken.
        /// </summary>
        internal void ImportKeyfile(string data)
        {
            ActivationInfo info;
            try
            {
                // Any exception from parsing, whether broken XML or too few pipe fields, is
                // reported as an invalid keyfile.
                info = ActivationInfo.FromAnyData(data);
            }
            catch
            {
                ShowMessage(Utils.GetResource("keyfileInvalid_label"), MessageBoxIcon.Error);
                return;
            }

            // The client check comes first, so a keyfile for another client reports a format error
            // even if its ID is also taken.
            if (!info.ContainsClient())
            {
                ShowMessage(Utils.GetResource("keyfileFormatBad_label"), MessageBoxIcon.Exclamation);
            }
            else if (Settings.DoesIdExist(info.ID))
            {
                ShowMessage(Utils.GetResource("idAlreadyExists_msgBoxLabel"), MessageBoxIcon.Exclamation);
            }
            else
            {
                // The new ID is saved before it is made current, so the current ID always names a
                // stored value.
                Settings.SaveId(info.ID, info.EncryptedSeed);
                Settings.SetCurrentId(info.ID);
                ShowMessage(Utils.GetResource("activationSuccessful_label") + " " + info.ID, MessageBoxIcon.Information);
            }
        }

        void buttonContinue_Click(object sender, EventArgs e)
        {
            if (m_state == WizardState.pin)
            {
                // With no IDs the wizard stays at the PIN step and keeps the typed text.
                if (Settings.IdsEmpty())
                {
                    ShowMessage(Utils.GetResource("pleaseCreateId_msgBoxLabel"), MessageBoxIcon.Exclamation);
                    return;
                }

                // The PIN is not checked here; a bad PIN only shows up when the OTP control fails
                // to make a passcode.
                Pin = textBoxEnter.Text;
                m_state = WizardState.input;
                labelEnter.Text = Utils.GetResource("challengeEnter_label");
                textBoxEnter.UseSystemPasswordChar = false;
                textBoxEnter.Text = string.Empty;
                textBoxEnter.Focus();
            }
            else if (m_state == WizardState.input)
            {
                Challenge = textBoxEnter.Text;
                m_state = WizardState.vid;
                panelEnter.Visible = false;

                // The OTP is made when the control loads.
                m_otpControl = new OtpControl(this);
                // The OTP control takes the place of the hidden input panel.
                m_otpControl.Location = panelEnter.Location;
                this.Controls.Add(m_otpControl);
            }
        }

        void importMenuItem_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog openFileDialog = new OpenFileDialog())
            {
                if (openFileDialog.ShowDialog(this) == DialogResult.OK)
                {
                    ImportKeyfile(File.ReadAllText(openFileDialog.FileName));
                }
            }
        }

        void exitMenuItem_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        void helpContentsMenuItem_Click(object sender, EventArgs e)
        {
            using (HelpForm helpForm = new HelpForm())
            {
                helpForm.ShowDialog(this);
            }
        }

        void aboutMenuItem_Click(object sender, EventArgs e)
        {
            Utils.OpenWebsite(this);
        }
        #endregion
    }
}
