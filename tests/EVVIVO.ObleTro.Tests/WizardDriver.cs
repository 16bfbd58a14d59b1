using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using EVVIVO.ObleTro.Gui;
using EVVIVO.ObleTro.Gui.Certificates;
using Xunit;

namespace EVVIVO.ObleTro.Tests
{
    /// <summary>Drives the wizard window as a user does: choices, fields and the Next button.</summary>
    internal static class WizardDriver
    {
        /// <summary>Opens the wizard and goes from its first step through the given choices.</summary>
        public static WizardForm Open(params string[] choices)
        {
            ProgramState.Init();
            // What Application.Run installs: the steps' workers report back on this thread.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            var form = new WizardForm("", "");
            form.Show();
            foreach (var choice in choices)
            {
                ProgramState.Find<RadioButton>(form.CurrentStep, choice).Checked = true;
                Next(form);
            }
            return form;
        }

        public static void Set(Control parent, string textBox, string text)
        {
            ProgramState.Find<TextBox>(parent, textBox).Text = text;
        }

        /// <summary>
        /// On the connect step, enters vCenter's address and an account and presses Next. Returns how
        /// many certificate prompts came up.
        /// </summary>
        public static int Connect(WizardForm form, string address = "127.0.0.10", string user = StandInVCenter.Admin,
            string password = StandInVCenter.AdminPassword, DialogResult answer = DialogResult.OK)
        {
            Set(form, "_addrInput", address);
            Set(form, "_usernameInput", user);
            Set(form, "_passwordInput", password);
            return Next(form, answer);
        }

        /// <summary>
        /// Presses Next and waits until the step's work ends; a certificate prompt is answered with
        /// the given result. Returns how many prompts came up.
        /// </summary>
        public static int Next(WizardForm form, DialogResult answer = DialogResult.OK, int seconds = 60)
        {
            int prompts = 0;
            using (var answering = new System.Windows.Forms.Timer { Interval = 100 })
            {
                answering.Tick += delegate
                {
                    foreach (var open in Application.OpenForms.Cast<Form>().ToArray())
                    {
                        if (open is CertificateAlertForm && open.Visible)
                        {
                            prompts++;
                            open.DialogResult = answer;
                        }
                    }
                };
                answering.Start();

                var loader = ProgramState.Find<PictureBox>(form, "_loader");
                ProgramState.Find<Button>(form, "_nextButton").PerformClick();
                var deadline = DateTime.Now.AddSeconds(seconds);
                do
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
                while (loader.Visible && DateTime.Now < deadline);
                Assert.False(loader.Visible, "The step did not finish.");
            }
            return prompts;
        }
    }
}
