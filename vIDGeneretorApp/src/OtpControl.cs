/*
 * Generates a one-time passcode when the control loads. It decrypts the seed stored for the
 * current ID, checks it, and computes the code from that seed and the parent form's Pin and
 * Challenge. On success the code is shown and copied to the clipboard. An empty result, from a
 * failed seed check or any exception, hides the labels and shows a warning through the parent
 * form. Reset sends the parent back to StartMode.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using prileno.vSAL.vOTPCoreWindows;
using prileno.vSAL.vOTPRegistry;

namespace vIDGeneretorApp
{
    public class OtpControl : UserControl
    {
        IContainer components = null;
        Button buttonReset;
        Label labelTitle;
        Label labelOtp;
        Label labelClipboard;
        MainForm m_parentForm;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        
        void InitializeComponent()
        {
            buttonReset = new System.Windows.Forms.Button();
            labelTitle = new System.Windows.Forms.Label();
            labelOtp = new System.Windows.Forms.Label();
            labelClipboard = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // buttonReset
            // 
            buttonReset.Location = new System.Drawing.Point(119, 92);
            buttonReset.Name = "buttonReset";
            buttonReset.Size = new System.Drawing.Size(88, 23);
            buttonReset.TabIndex = 3;
            buttonReset.Text = "Reset";
            buttonReset.UseVisualStyleBackColor = true;
            buttonReset.Click += new System.EventHandler(buttonReset_Click);
            // 
            // labelTitle
            // 
            labelTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            labelTitle.Location = new System.Drawing.Point(3, 13);
            labelTitle.Name = "labelTitle";
            labelTitle.Size = new System.Drawing.Size(199, 16);
            labelTitle.TabIndex = 9;
            labelTitle.Text = "Your OneTimePass:";
            // 
            // labelOtp
            // 
            labelOtp.Font = new System.Drawing.Font("Microsoft Sans Serif", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            labelOtp.Location = new System.Drawing.Point(2, 56);
            labelOtp.Name = "labelOtp";
            labelOtp.Size = new System.Drawing.Size(205, 25);
            labelOtp.TabIndex = 10;
            // 
            // labelClipboard
            // 
            labelClipboard.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            labelClipboard.Location = new System.Drawing.Point(3, 34);
            labelClipboard.Name = "labelClipboard";
            labelClipboard.Size = new System.Drawing.Size(204, 14);
            labelClipboard.TabIndex = 11;
            labelClipboard.Text = "(It was copied to the clipboard!)";
            // 
            // OtpControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(buttonReset);
            this.Controls.Add(labelClipboard);
            this.Controls.Add(labelOtp);
            this.Controls.Add(labelTitle);
            this.Name = "OtpControl";
            this.Size = new System.Drawing.Size(210, 118);
            this.Load += new System.EventHandler(this.OtpControl_Load);
            this.ResumeLayout(false);
        }

        #region Constructors
        public OtpControl(MainForm parentForm)
        {
            InitializeComponent();
            LoadResources();

            m_parentForm = parentForm;
            // Making Reset both the accept and cancel button means that Enter and Escape on the
            // parent form both trigger a reset.
            m_parentForm.AcceptButton = buttonReset;
            m_parentForm.CancelButton = buttonReset;
        }
        #endregion

        #region Private
        void LoadResources()
        {
            labelTitle.Text = Utils.GetResource("otpYourOtp_label");
            labelClipboard.Text = Utils.GetResource("otpInYourClipboard_label");
            buttonReset.Text = Utils.GetResource("reset_button");
        }

        void OtpControl_Load(object sender, EventArgs e)
        {
            string otp = GenerateOtp();
            // An empty string is the only failure signal from GenerateOtp.
            if (otp != string.Empty)
            {
                labelOtp.Text = otp;
                Clipboard.SetText(otp);
            }
            else
            {
                labelTitle.Visible = false;
                labelClipboard.Visible = false;
                labelOtp.Visible = false;

                m_parentForm.ShowMessage(Utils.GetResource("otpGenerationFailed_label"), MessageBoxIcon.Exclamation);
            }
        }

        string GenerateOtp()
        {
            string otp = string.Empty;

            try
            {
                vOTPCore core = new vOTPCore();
                string id = Settings.GetCurrentIdValue();
                string seed = core.DecryptSeedWindows(id);

                // If the seed check fails, otp stays empty and the caller treats that as a
                // failure.
                if (core.VerifySeed(seed))
                {
                    core.GeneratePasscode(seed, m_parentForm.Pin, m_parentForm.Challenge, ref otp);
                }
            }
            catch
            {
                otp = string.Empty;
            }

            return otp;
        }
        
        void buttonReset_Click(object sender, EventArgs e)
        {
            m_parentForm.StartMode();
        }
        #endregion
    }
}
