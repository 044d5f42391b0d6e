/*
 * Shows the help text in an embedded browser that cannot navigate, accept dropped content or use
 * browser shortcuts. The constructor sets the window title from resources and then loads the HTML
 * page for the current UI language.
 */
using System.ComponentModel;
using System.Windows.Forms;
using prileno.vSAL.vOTPRegistry;

namespace vIDGeneretorApp
{
    public class HelpForm : Form
    {
        IContainer components = null;
        WebBrowser webBrowserHelp;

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
            webBrowserHelp = new System.Windows.Forms.WebBrowser();
            this.SuspendLayout();
            // 
            // webBrowserHelp
            // 
            webBrowserHelp.AllowNavigation = false;
            webBrowserHelp.AllowWebBrowserDrop = false;
            webBrowserHelp.Dock = System.Windows.Forms.DockStyle.Fill;
            webBrowserHelp.Location = new System.Drawing.Point(0, 0);
            webBrowserHelp.MinimumSize = new System.Drawing.Size(20, 20);
            webBrowserHelp.Name = "webBrowserHelp";
            webBrowserHelp.Size = new System.Drawing.Size(404, 320);
            webBrowserHelp.TabIndex = 0;
            webBrowserHelp.WebBrowserShortcutsEnabled = false;
            // 
            // HelpForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(404, 320);
            this.Controls.Add(this.webBrowserHelp);
            this.MinimizeBox = false;
            this.Name = "HelpForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "OneTimePass Help";
            this.ResumeLayout(false);

        }

        #region Constructors
        public HelpForm()
        {
            InitializeComponent();
            LoadResources();

            // Show correct help
            string lang = System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
            // Only en, de and cs are accepted. Any other two-letter code falls back to en before
            // the resource key help_<lang> is built.
            if (!((lang == "en") || (lang == "de") || (lang == "cs")))
            {
                lang = "en";
            }
            webBrowserHelp.DocumentText = Utils.GetResourceManager().GetString("help_" + lang);
        }
        #endregion

        #region Private
        void LoadResources()
        {
            this.Text = Utils.GetResource("onetimepassHelp_windowTitle");
        }
        #endregion
    }
}
