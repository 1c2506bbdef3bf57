/*
 * Drives the main window's serial-number and update-check commands and checks the message box each
 * one shows. Both tests start a WinForms timer before calling a handler that opens a modal window,
 * because the timer's ticks run inside that window's message loop. WhenMessageShown uses MessageOf
 * to read the text of the first message box, closes the box and hands the text back. Once the box
 * is closed the handler call can return, and the test checks the text afterwards.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace ZalriLio.Gui.Tests
{
    public class LicenceAndUpdateTests
    {
        /// <summary>The text of a message box shown (Mono's message box form), or null.</summary>
        private static string MessageOf(Form form)
        {
            // Only a visible form of Mono's message box class counts. Any other open form yields
            // null, so callers can test every form in Application.OpenForms.
            if (!form.Visible || form.GetType().Name != "MessageBoxForm")
                return null;
            // The shown text is kept in a non-public instance field, which is read here by
            // reflection.
            return (string)form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
        }

        /// <summary>Notes the next message box's text and closes it.</summary>
        private static void WhenMessageShown(Action<string> act)
        {
            // Polls every 100 ms on the UI thread. The first visible message box found stops and
            // disposes the timer, so a later box is not caught by this same call.
            Timer timer = new Timer();
            timer.Interval = 100;
            timer.Tick += delegate
            {
                foreach (Form open in Application.OpenForms)
                {
                    string text = MessageOf(open);
                    if (text != null)
                    {
                        timer.Stop();
                        timer.Dispose();
                        // The box is closed before act runs. The return right after keeps the loop
                        // from going on over the open-forms collection once a form in it has been
                        // closed.
                        open.Close();
                        act(text);
                        return;
                    }
                }
            };
            timer.Start();
        }

        [Fact]
        public void TheSerialNumberIsRefusedAndTheLicenceStaysNotActivated()
        {
            Gui.Run(delegate(Gui gui)
            {
                // The message-box watcher sets told. The next tick that sees it closes the serial
                // entry window, which ends the dialog the menu handler opened.
                string told = null;
                Form entry = null;
                Timer timer = new Timer();
                timer.Interval = 100;
                timer.Tick += delegate
                {
                    if (told != null)
                    {
                        timer.Stop();
                        entry.Close();
                        return;
                    }
                    foreach (Form open in Application.OpenForms)
                    {
                        // Testing entry == null means the entry window is filled in only once,
                        // even though the timer keeps ticking until the message arrives.
                        if (entry == null && open.Visible && open.Text.EndsWith("Enter Serial Number"))
                        {
                            entry = open;
                            Button activate = null;
                            foreach (Control control in open.Controls)
                            {
                                // Every TextBox on the window gets the same serial.
                                if (control is TextBox)
                                    control.Text = "0000-1111-2222-3333";
                                if (control is Button && control.Text == "Activate")
                                    activate = (Button)control;
                            }
                            WhenMessageShown(delegate(string text) { told = text; });
                            // The click is posted rather than made here, so this tick handler
                            // returns before Activate shows its message box.
                            open.BeginInvoke((MethodInvoker)activate.PerformClick);
                            return;
                        }
                    }
                };
                // The timer starts before the call because the call does not return until the
                // entry window closes, and the assertions below depend on told being set by then.
                timer.Start();
                Gui.Call(gui.Form, "m_EnterSerialNumberMenuItem_Click", null, null);
                timer.Dispose();

                Assert.NotNull(told);
                Assert.Contains("refused", told);
                Assert.False(gui.Form.Licence.Activated);
            });
        }

        [Fact]
        public void CheckForUpdatesTellsWhetherTheListedVersionIsNewer()
        {
            string list = Path.Combine(Path.GetTempPath(), "gui-tests-versions.txt");
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\ZalriLio\\Update"))
            {
                // The update check reads its list from this file URI instead of a web address. The
                // finally block removes the value again.
                key.SetValue("VersionListUrl", new Uri(list).AbsoluteUri);
            }
            try
            {
                Gui.Run(delegate(Gui gui)
                {
                    string told = null;
                    // Two products are listed. The check is expected to report the 1.2.0 from its
                    // own line, not the 9.0 from the other line.
                    File.WriteAllText(list, "Other Product=9.0\nException Hunter=1.2.0\n");
                    WhenMessageShown(delegate(string text) { told = text; });
                    Gui.Call(gui.Form, "m_CheckForUpdatesMenuItem_Click", null, null);
                    Assert.Contains("1.2.0 is available", told);

                    // Rewriting the same file means the second check, in the same window, finds
                    // only 1.1.0.
                    File.WriteAllText(list, "Exception Hunter=1.1.0\n");
                    WhenMessageShown(delegate(string text) { told = text; });
                    Gui.Call(gui.Form, "m_CheckForUpdatesMenuItem_Click", null, null);
                    Assert.Contains("newest version", told);
                });
            }
            finally
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey("Software\\ZalriLio\\Update"))
                {
                    // Passing false lets the delete pass quietly if the value is already gone.
                    key.DeleteValue("VersionListUrl", false);
                }
            }
        }
    }
}
