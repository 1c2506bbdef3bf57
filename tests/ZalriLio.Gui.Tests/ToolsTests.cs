using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;
using ZalriLio.ExceptionHunter.Logic;
using ZalriLio.ExceptionHunter.UI;
using ZalriLio.ExceptionHunter.UI.Help;

namespace ZalriLio.Gui.Tests
{
    public class ToolsTests
    {
        private static string TestFolder
        {
            get { return Path.GetDirectoryName(typeof(ToolsTests).Assembly.Location); }
        }

        /// <summary>The command lines of the running devenv.exe stand-ins.</summary>
        private static List<string> DevenvCommandLines()
        {
            List<string> found = new List<string>();
            foreach (string dir in Directory.GetDirectories("/proc"))
            {
                try
                {
                    string line = File.ReadAllText(Path.Combine(dir, "cmdline")).Replace('\0', ' ');
                    if (line.Contains("devenv.exe"))
                    {
                        found.Add(line);
                        if (Path.GetFileName(dir) != "self")
                            System.Diagnostics.Process.GetProcessById(int.Parse(Path.GetFileName(dir))).Kill();
                    }
                }
                catch (Exception)
                {
                }
            }
            return found;
        }

        private static ITraceNode FirstFrameWithSource(IList<ITraceNode> traces)
        {
            foreach (ITraceNode trace in traces)
            {
                if (trace.HasDebugInfo && trace.IsSourceFileValid && File.Exists(trace.SourceFilename))
                    return trace;
                ITraceNode child = trace.Children == null ? null : FirstFrameWithSource(trace.Children);
                if (child != null)
                    return child;
            }
            return null;
        }

        [Fact]
        public void AFrameWithASourceLineOpensItInTheIdeStandIn()
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Microsoft\\VisualStudio\\9.0"))
            {
                key.SetValue("InstallDir", TestFolder);
            }
            DevenvCommandLines();
            Gui.Run(delegate(Gui gui)
            {
                gui.ShowMethod("Orders", "Check", "System.ArgumentNullException");
                ExceptionInfoView view = gui.Explorer.GetMethodView();
                List<IUnhandledExceptionInfo> all = FindThrown(((IUnhandledExceptionInfoCollection)Gui.Field(view, "m_UnhandledExceptions")).Roots);
                Assert.NotEmpty(all);
                IUnhandledExceptionInfo thrown = all[0];
                Gui.Call(view, "OnUnhandledExceptionSelected", null, new ExceptionSelectedEventArgs(thrown));
                StackTraceView traces = (StackTraceView)Gui.Field(view, "m_StackTraceView");
                Assert.Same(thrown, traces.Info);

                ITraceNode frame = FirstFrameWithSource(thrown.Traces);
                Assert.NotNull(frame);
                traces.OpenSource(frame);
                string expected = "Edit.Goto " + frame.LineNumber;
                List<string> started = new List<string>();
                gui.WaitUntil(delegate { started = DevenvCommandLines(); return started.Count > 0; }, "devenv.exe is started");
                Assert.Contains(frame.SourceFilename, started[0]);
                Assert.Contains(expected, started[0]);
            });
        }

        private static List<IUnhandledExceptionInfo> FindThrown(IList<IUnhandledExceptionInfo> infos)
        {
            List<IUnhandledExceptionInfo> found = new List<IUnhandledExceptionInfo>();
            foreach (IUnhandledExceptionInfo info in infos)
            {
                if (info.IsThrown && info.QualifiedName == "System.ArgumentNullException")
                    found.Add(info);
                found.AddRange(FindThrown(info.SubclassInfos));
            }
            return found;
        }

        [Fact]
        public void HelpOpensTheTopicAskedFor()
        {
            // A stand-in for the desktop's opener that notes what it was asked to open.
            string bin = Path.Combine(Path.GetTempPath(), "gui-tests-bin");
            string opened = Path.Combine(bin, "opened.txt");
            Directory.CreateDirectory(bin);
            File.Delete(opened);
            File.WriteAllText(Path.Combine(bin, "xdg-open"), "#!/bin/sh\necho \"$1\" >> " + opened + "\n");
            System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(bin, "xdg-open")).WaitForExit();
            string path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
            try
            {
                Gui.Run(delegate(Gui gui)
                {
                    Gui.Call(gui.Form, "TrialExpired_HelpRequested", null, new HelpEventArgs(System.Drawing.Point.Empty));
                    gui.WaitUntil(delegate { return File.Exists(opened); }, "the help is opened");
                });
                Assert.EndsWith("/Help/licensing.html", File.ReadAllText(opened).Trim());
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }

        [Fact]
        public void AnOptionChangedInTheDialogChangesTheNextAnalysis()
        {
            Gui.Run(delegate(Gui gui)
            {
                gui.ShowMethod("Orders", "Length", null);
                Assert.DoesNotContain("System.NullReferenceException", gui.HierarchyNames());

                Gui.WhenShown(delegate(OptionsDialog dialog)
                {
                    Control[] box = dialog.Controls.Find("m_DetectNullReferenceExceptions", true);
                    ((CheckBox)box[0]).Checked = true;
                    Gui.Call(dialog, "OnOkButtonClick", null, EventArgs.Empty);
                });
                Gui.Call(gui.Form, "OptionsMenuItem_ItemClick", null, null);

                Gui.Call(gui.Form, "PreviousAssembly_Click");
                gui.Pick("m_MethodsList", "Length");
                gui.WaitUntil(delegate { return gui.HierarchyNames().Contains("System.NullReferenceException"); }, "the analysis reports NullReferenceException");
            });
        }
    }
}
