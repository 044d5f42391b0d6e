/*
 * Drives MainForm through a subclass that records each message instead of opening a dialog, so no
 * modal box blocks a test. The CleanRegistry base gives every test an emptied settings key, and
 * the tests do not run in parallel. Keyfiles are built from one fixed seed. This lets the full
 * PIN, challenge and OTP flow be checked against a passcode the engine computes again for the same
 * inputs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using prileno.vSAL.vOTPCoreWindows;
using prileno.vSAL.vOTPRegistry;
using Xunit;

namespace vIDGeneretorApp.Tests
{
    /// <summary>
    /// Drives the main window on the display that xvfb-run gives.
    /// </summary>
    public class MainFormTests : CleanRegistry
    {
        /// <summary>
        /// A fixed seed lets the test compute the expected OTP with the engine for the same PIN and
        /// challenge.
        /// </summary>
        const string SEED = "00112233445566778899AABBCCDDEEFF";

        /// <summary>
        /// Keeps the messages instead of showing message boxes.
        /// </summary>
        class RecordingMainForm : MainForm
        {
            public List<string> Messages = new List<string>();

            /// <summary>
            /// Messages keep their order, so tests can check them by index, for example Messages[1]
            /// after one earlier message.
            /// </summary>
            public override void ShowMessage(string text, MessageBoxIcon icon)
            {
                Messages.Add(text);
            }
        }

        /// <summary>
        /// Searching all children reaches controls inside panelEnter; indexing [0] throws if no
        /// control of that name exists.
        /// </summary>
        static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true)[0];
        }

        /// <summary>
        /// The seed goes in encrypted, in the form an imported keyfile carries and that
        /// ImportKeyfile stores as the ID's value.
        /// </summary>
        static string Keyfile(string id, string clients)
        {
            using (vOTPCore core = new vOTPCore())
            {
                return "<Keyfile><ID>" + id + "</ID><Clients>" + clients + "</Clients><Seed>" + core.EncryptSeedWindows(SEED) + "</Seed></Keyfile>";
            }
        }

        /// <summary>
        /// PerformClick runs buttonContinue_Click at once, so the form's state has changed when
        /// this returns.
        /// </summary>
        static void Enter(MainForm form, string text)
        {
            Find<TextBox>(form, "textBoxEnter").Text = text;
            Find<Button>(form, "buttonContinue").PerformClick();
        }

        [Fact]
        public void AnImportedIdGivesTheOtpOnScreenAndClipboardAndResetAsksForThePinAgain()
        {
            using (RecordingMainForm form = new RecordingMainForm())
            {
                form.Show();
                // No ID has been imported yet, so the PIN step refuses with the create-an-ID
                // message and stays on the PIN prompt.
                Enter(form, "1234");
                Assert.Equal(new[] { Utils.GetResource("pleaseCreateId_msgBoxLabel") }, form.Messages);

                // The success message is Messages[1] because Messages[0] is the earlier refusal.
                form.ImportKeyfile(Keyfile("Work", "Mac; Win"));
                Assert.Equal("ID activated successfully: Work", form.Messages[1]);
                Assert.Equal("Work", Settings.GetCurrentId());

                Enter(form, "1234");
                Assert.Equal("Challenge response:", Find<Label>(form, "labelEnter").Text);
                Enter(form, "5678");

                string expected = null;
                using (vOTPCore core = new vOTPCore())
                {
                    // The expected OTP comes from the same seed, PIN "1234" and challenge "5678"
                    // that were typed into the form.
                    core.GeneratePasscode(SEED, "1234", "5678", ref expected);
                }
                Assert.Equal(expected, Find<Label>(form, "labelOtp").Text);
                Assert.Equal(expected, Clipboard.GetText());
                Assert.False(Find<Panel>(form, "panelEnter").Visible);

                Find<Button>(form, "buttonReset").PerformClick();
                Assert.True(Find<Panel>(form, "panelEnter").Visible);
                // Reset runs StartMode, which removes and disposes the OTP control, so no labelOtp
                // is left to find.
                Assert.Empty(form.Controls.Find("labelOtp", true));
                Assert.Equal("Enter your PIN:", Find<Label>(form, "labelEnter").Text);
                // Still two messages: a successful OTP and the reset add none.
                Assert.Equal(2, form.Messages.Count);
            }
        }

        [Fact]
        public void ABadPinShowsThatOtpGenerationFailed()
        {
            using (RecordingMainForm form = new RecordingMainForm())
            {
                // The import comes first, so Messages[0] is the activation message and the failure
                // is Messages[1].
                form.ImportKeyfile(Keyfile("Work", "Win"));
                form.Show();
                // A PIN with letters is accepted at the PIN step; it only fails when the OTP is
                // made after the challenge.
                Enter(form, "abcd");
                Enter(form, "5678");
                Assert.Equal("OTP generation failed.", form.Messages[1]);
            }
        }

        [Fact]
        public void ImportRefusesOtherClientsTakenIdsAndText()
        {
            using (RecordingMainForm form = new RecordingMainForm())
            {
                // Four imports in turn: a client list without the exact "Win" is refused, the
                // first matching keyfile is saved, the same ID again is refused as taken, and
                // plain text fails to parse.
                form.ImportKeyfile(Keyfile("Work", "Mac; win"));
                form.ImportKeyfile(Keyfile("Work", "Win"));
                form.ImportKeyfile(Keyfile("Work", "Win"));
                form.ImportKeyfile("no keyfile");

                Assert.Equal(new[] { Utils.GetResource("keyfileFormatBad_label"), "ID activated successfully: Work",
                    Utils.GetResource("idAlreadyExists_msgBoxLabel"), Utils.GetResource("keyfileInvalid_label") }, form.Messages);
                // Only the one successful import reaches the registry.
                Assert.Single(Settings.GetIds());
            }
        }

        [Fact]
        public void TheStartMovesALegacyValueIntoDefaultAsTheCurrentId()
        {
            // A value named "vOTP" written directly under the settings key, outside the IDs key,
            // is the legacy layout the start-up moves.
            Registry.CurrentUser.OpenSubKey(Settings.VOTP_KEY, true).SetValue("vOTP", "AB12");

            // The constructor creates the IDs key, which moves the legacy value into "Default",
            // and then picks a current ID.
            using (new MainForm())
            {
                Assert.Equal("Default", Settings.GetCurrentId());
                Assert.Equal("AB12", Settings.GetCurrentIdValue());
                // After the move the legacy value is empty, so it is not moved a second time.
                Assert.Equal(string.Empty, Settings.GetOldId());
            }
        }

        [Fact]
        public void HelpHasATitleAndAPageForEachLanguage()
        {
            using (HelpForm helpForm = new HelpForm())
            {
                Assert.Equal("One Time Password Help", helpForm.Text);
            }
            // Each language has its own help resource, help_en, help_de and help_cs, and each must
            // hold an HTML page.
            foreach (string lang in new[] { "en", "de", "cs" })
            {
                Assert.Contains("<html>", Utils.GetResourceManager().GetString("help_" + lang));
            }
        }

        [Fact]
        public void AboutOpensTheProductWebsite()
        {
            // A unique temporary folder keeps the script and its output apart from other runs.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            string viewer = Path.Combine(folder, "viewer.sh"), opened = Path.Combine(folder, "opened.txt");
            // The script writes its first argument to a .tmp file and then renames it, so the
            // polling below never reads a half-written file.
            File.WriteAllText(viewer, "#!/bin/sh\necho \"$1\" > \"" + opened + ".tmp\" && mv \"" + opened + ".tmp\" \"" + opened + "\"\n");
            Process.Start("chmod", "+x " + viewer).WaitForExit();
            // MONO_HELP_VIEWER makes Mono open URLs with the script instead of a browser.
            Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", viewer);

            // Items[1] is the Help menu and its DropDownItems[1] is About, as InitializeComponent
            // adds them.
            using (MainForm form = new MainForm())
            {
                ((ToolStripMenuItem)form.MainMenuStrip.Items[1]).DropDownItems[1].PerformClick();
            }
            // The viewer runs as a separate process, so the test polls for up to 100 × 100 ms,
            // about ten seconds.
            for (int i = 0; i < 100 && !File.Exists(opened); i++)
            {
                Thread.Sleep(100);
            }
            Assert.Equal("http://www.norritor.example/", File.ReadAllText(opened).Trim());
            Directory.Delete(folder, true);
        }
    }
}
