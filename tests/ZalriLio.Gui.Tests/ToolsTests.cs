/*
 * Exercises main-window tools end to end: opening a stack frame's source line in an IDE, opening
 * help, locating a missing reference assembly, the analysis messages window and the options
 * dialog. Tests reach the window's handlers and fields by name and wait on conditions rather than
 * fixed delays. Programs the window starts are checked through what they leave behind. A
 * devenv.exe found through a registry install folder is detected by scanning /proc for children of
 * this process. An xdg-open script placed first on PATH writes down what it was asked to open.
 * WriteAssemblyWithMissingReference and OpenWhenAsked build the on-disk case and answer the file
 * dialog for the locator tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using DevExpress.XtraGrid.Views.Grid;
using Microsoft.Win32;
using Mono.Cecil;
using ZalriLio.Exceptions.Analysis;
using Xunit;
using ZalriLio.ExceptionHunter.Logic;
using ZalriLio.ExceptionHunter.UI;
using ZalriLio.ExceptionHunter.UI.Help;

namespace ZalriLio.Gui.Tests
{
    public class ToolsTests
    {
        /// <summary>
        /// The test output folder. The IDE test sets it as the install folder, so devenv.exe is
        /// looked for there.
        /// </summary>
        private static string TestFolder
        {
            get { return AppDomain.CurrentDomain.BaseDirectory; }
        }

        /// <summary>The command lines of the devenv.exe stand-ins this test process started; each is ended.</summary>
        private static List<string> DevenvCommandLines()
        {
            // Only processes whose parent is this test process count, so a devenv.exe started by
            // anything else is left alone.
            string self = System.Diagnostics.Process.GetCurrentProcess().Id.ToString();
            List<string> found = new List<string>();
            foreach (string dir in Directory.GetDirectories("/proc"))
            {
                // Entries that are not processes, or processes that exit while being read, throw
                // here and are skipped by the empty catch.
                try
                {
                    // cmdline holds the arguments separated by NUL bytes. Turning them into spaces
                    // lets a test search for a file name and an argument in one string.
                    string line = File.ReadAllText(Path.Combine(dir, "cmdline")).Replace('\0', ' ');
                    // The parent's id is the second field after the command name (in parentheses) in stat.
                    string stat = File.ReadAllText(Path.Combine(dir, "stat"));
                    // For a stat line "4321 (mono) S 1000 ...", the text after the last ") " is "S
                    // 1000 ...", and its second field, 1000, is the parent id. LastIndexOf is used
                    // because the command name itself may contain a parenthesis.
                    if (line.Contains("devenv.exe") && stat.Substring(stat.LastIndexOf(')') + 2).Split(' ')[1] == self)
                    {
                        found.Add(line);
                        // Each match is killed, so a later call only sees processes started after
                        // this one.
                        System.Diagnostics.Process.GetProcessById(int.Parse(Path.GetFileName(dir))).Kill();
                    }
                }
                catch (Exception)
                {
                }
            }
            return found;
        }

        /// <summary>
        /// Searches depth-first, checking a node before its children. Returns the first frame whose
        /// source file exists on this machine, or null when none does.
        /// </summary>
        private static ITraceNode FirstFrameWithSource(IList<ITraceNode> traces)
        {
            foreach (ITraceNode trace in traces)
            {
                if (trace.HasDebugInfo && trace.IsSourceFileValid && File.Exists(trace.SourceFilename))
                    return trace;
                // Leaf nodes may have null Children.
                ITraceNode child = trace.Children == null ? null : FirstFrameWithSource(trace.Children);
                if (child != null)
                    return child;
            }
            return null;
        }

        [Fact]
        public void AFrameWithASourceLineOpensItInTheIdeStandIn()
        {
            // The program finds devenv.exe under this key's InstallDir value. TestRun points
            // LocalMachine to a folder of the run's own, so this write stays out of the machine's
            // registry.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Microsoft\\VisualStudio\\9.0"))
            {
                key.SetValue("InstallDir", TestFolder);
            }
            // Called once up front to kill any devenv.exe left by an earlier test of this run, so
            // the wait below only sees the one this test starts.
            DevenvCommandLines();
            Gui.Run(delegate(Gui gui)
            {
                gui.ShowMethod("ZalriLio.Samples.CommandLine", "Orders", "Check", "System.ArgumentNullException");
                ExceptionInfoView view = gui.Explorer.GetMethodView();
                // The view's exception list is read from its private field. FindThrown walks the
                // whole subclass tree because a thrown class can sit at any depth under the roots.
                List<IUnhandledExceptionInfo> all = FindThrown(((IUnhandledExceptionInfoCollection)Gui.Field(view, "m_UnhandledExceptions")).Roots);
                Assert.NotEmpty(all);
                IUnhandledExceptionInfo thrown = all[0];
                // Selecting the exception loads its traces into the stack trace view; the Info
                // check below confirms this.
                Gui.Call(view, "OnUnhandledExceptionSelected", null, new ExceptionSelectedEventArgs(thrown));
                StackTraceView traces = (StackTraceView)Gui.Field(view, "m_StackTraceView");
                Assert.Same(thrown, traces.Info);

                ITraceNode frame = FirstFrameWithSource(thrown.Traces);
                Assert.NotNull(frame);
                traces.OpenSource(frame);
                string expected = "Edit.Goto " + frame.LineNumber;
                List<string> started = new List<string>();
                // Each poll kills what it finds, so started keeps the list from the poll that
                // succeeded.
                gui.WaitUntil(delegate { started = DevenvCommandLines(); return started.Count > 0; }, "devenv.exe is started");
                Assert.Contains(frame.SourceFilename, started[0]);
                Assert.Contains(expected, started[0]);
            });
        }

        /// <summary>
        /// Collects, in pre-order, every thrown info named System.ArgumentNullException at any
        /// depth of the subclass tree. So all[0] in the test is the first one met from the roots
        /// down.
        /// </summary>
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
            // Deleting the file first means the File.Exists wait below sees only this run's
            // request.
            File.Delete(opened);
            // The script appends its first argument to opened.txt. Putting its folder at the front
            // of PATH makes it found before any system xdg-open.
            File.WriteAllText(Path.Combine(bin, "xdg-open"), "#!/bin/sh\necho \"$1\" >> " + opened + "\n");
            // Without the execute bit the script could not be started.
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
                // Trim drops the newline that echo adds. Only the end of the recorded path or URL
                // is checked.
                Assert.EndsWith("/Help/licensing.html", File.ReadAllText(opened).Trim());
            }
            finally
            {
                // PATH is restored even when the test fails, so later tests start the system's
                // opener.
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }

        /// <summary>Writes an assembly that derives a type from one in a missing assembly, and the missing one elsewhere.</summary>
        private static string WriteAssemblyWithMissingReference(out string missingPath)
        {
            // Fixed folders under the temp path, rewritten on each call by both locator tests.
            string root = Path.Combine(Path.GetTempPath(), "gui-tests-locator");
            Directory.CreateDirectory(Path.Combine(root, "missing"));
            // The two assemblies go in separate folders so the missing one is not beside the user
            // one, since a user assembly's folder joins the session's search paths.
            Directory.CreateDirectory(Path.Combine(root, "user"));
            AssemblyNameDefinition missingName = new AssemblyNameDefinition("ZalriLio.Missing", new Version(1, 0, 0, 0));
            using (AssemblyDefinition missing = AssemblyDefinition.CreateAssembly(missingName, "ZalriLio.Missing", ModuleKind.Dll))
            {
                // Base only needs to exist; it derives from object.
                TypeDefinition baseType = new TypeDefinition("ZalriLio.Missing", "Base", TypeAttributes.Public | TypeAttributes.Class, missing.MainModule.TypeSystem.Object);
                missing.MainModule.Types.Add(baseType);
                missingPath = Path.Combine(Path.Combine(root, "missing"), "ZalriLio.Missing.dll");
                missing.Write(missingPath);
            }
            string userPath = Path.Combine(Path.Combine(root, "user"), "ZalriLio.User.dll");
            using (AssemblyDefinition user = AssemblyDefinition.CreateAssembly(new AssemblyNameDefinition("ZalriLio.User", new Version(1, 0, 0, 0)), "ZalriLio.User", ModuleKind.Dll))
            {
                // The reference's name and version match the definition written above, so the
                // located file satisfies it. With no public key, its full name ends in
                // PublicKeyToken=null, as the tests pass it.
                AssemblyNameReference reference = new AssemblyNameReference("ZalriLio.Missing", new Version(1, 0, 0, 0));
                user.MainModule.AssemblyReferences.Add(reference);
                TypeReference baseType = new TypeReference("ZalriLio.Missing", "Base", user.MainModule, reference);
                // Deriving Derived from the referenced Base makes the user assembly depend on the
                // missing one.
                user.MainModule.Types.Add(new TypeDefinition("ZalriLio.User", "Derived", TypeAttributes.Public | TypeAttributes.Class, baseType));
                user.Write(userPath);
            }
            return userPath;
        }

        /// <summary>Opens the file in the next file dialog of the given title once it shows.</summary>
        private static void OpenWhenAsked(string title, string path)
        {
            // Polls every 200 ms. Because it is started before the call that opens the dialog
            // modally, it then ticks inside that dialog's message loop.
            System.Windows.Forms.Timer files = new System.Windows.Forms.Timer();
            files.Interval = 200;
            files.Tick += delegate
            {
                foreach (Form open in Application.OpenForms)
                {
                    // The title must match exactly.
                    if (open.Text != title)
                        continue;
                    files.Stop();
                    foreach (Control control in open.Controls)
                    {
                        // The first empty combo box is taken as the file-name box and the path is
                        // typed there. Every button labelled Open is then clicked.
                        if (control is ComboBox && control.Text.Length == 0)
                        {
                            control.Text = path;
                            break;
                        }
                    }
                    foreach (Control control in open.Controls)
                    {
                        if (control is Button && control.Text == "Open")
                            ((Button)control).PerformClick();
                    }
                    // Only the first form with the title is handled.
                    return;
                }
            };
            files.Start();
        }

        [Fact]
        public void LocatingAMissingReferenceLoadsIt()
        {
            string missingPath;
            string userPath = WriteAssemblyWithMissingReference(out missingPath);
            Gui.Run(delegate(Gui gui)
            {
                // Adds only the user assembly; its reference to the missing assembly is left for
                // the locator to find.
                Gui.Call(gui.Form, "AddSessionAssembliesAndReferences", new string[] { userPath }, false);
                DevExpress.XtraBars.BarButtonItem locate = (DevExpress.XtraBars.BarButtonItem)Gui.Field(gui.Form, "m_LocateAssembliesMenuItem");
                // The test takes the locate menu item becoming enabled as the sign that the
                // missing reference has been found.
                gui.WaitUntil(delegate { return locate.Enabled; }, "the locator finds the missing reference");

                // The Locate dialog: locate the file (in the file dialog), then OK.
                Gui.WhenShown(delegate(LocatorForm form)
                {
                    // The file-dialog watcher must be running before LocateAssembly opens the
                    // dialog titled after the assembly's short name.
                    OpenWhenAsked("Locate ZalriLio.Missing", missingPath);
                    // The full name matches the reference written by
                    // WriteAssemblyWithMissingReference.
                    form.LocateAssembly("ZalriLio.Missing, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null");
                    gui.WaitUntil(delegate
                    {
                        // Any one entry marked Resolved ends the wait.
                        foreach (MissingAssembly missing in (AssemblyList)Gui.Field(form, "m_MissingAssemblies"))
                            if (missing.Resolved)
                                return true;
                        return false;
                    }, "the dialog shows the assembly located");
                    // OK is pressed only after the dialog shows the file as located.
                    Gui.Call(form, "m_OkButton_Click", null, EventArgs.Empty);
                });
                // Opening the locator from the menu runs the handler registered with WhenShown for
                // that dialog.
                Gui.Call(gui.Form, "m_LocateAssembliesMenuItem_Click", null, null);

                IExceptionHunterSession session = (IExceptionHunterSession)Gui.Field(gui.Form, "m_Session");
                // Loading follows the dialog's closing, so the test polls the engine until the
                // assembly is reported loaded.
                gui.WaitUntil(delegate { return session.EngineSession.IsAssemblyLoaded("ZalriLio.Missing, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null"); }, "the located assembly is loaded");
            });
        }

        [Fact]
        public void CancelInTheLocateDialogLeavesALocatedAssemblyUnloaded()
        {
            string missingPath;
            string userPath = WriteAssemblyWithMissingReference(out missingPath);
            string missingName = "ZalriLio.Missing, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";
            Gui.Run(delegate(Gui gui)
            {
                Gui.Call(gui.Form, "AddSessionAssembliesAndReferences", new string[] { userPath }, false);
                DevExpress.XtraBars.BarButtonItem locate = (DevExpress.XtraBars.BarButtonItem)Gui.Field(gui.Form, "m_LocateAssembliesMenuItem");
                gui.WaitUntil(delegate { return locate.Enabled; }, "the locator finds the missing reference");
                IExceptionHunterSession session = (IExceptionHunterSession)Gui.Field(gui.Form, "m_Session");
                AssemblyLocator locator = (AssemblyLocator)Gui.Field(gui.Form, "m_AssemblyLocator");

                // Locate the file, let the background search go over it, then Cancel.
                Gui.WhenShown(delegate(LocatorForm form)
                {
                    OpenWhenAsked("Locate ZalriLio.Missing", missingPath);
                    form.LocateAssembly(missingName);
                    // Both the locator's search and the engine's queued tasks are allowed to
                    // finish before Cancel, so the cancel is not racing a load still under way.
                    gui.WaitUntil(delegate { return !locator.LocatorIsBusy; }, "the search ends");
                    session.EngineSession.WaitForTasks();
                    ((Button)Gui.Field(form, "m_CancelButton")).PerformClick();
                });
                Gui.Call(gui.Form, "m_LocateAssembliesMenuItem_Click", null, null);

                // Waits again after the dialog closes, since the cancel may leave work running.
                gui.WaitUntil(delegate { return !locator.LocatorIsBusy; }, "the search ends");
                session.EngineSession.WaitForTasks();
                // Cancel keeps the located assembly out of the engine, while the locator still
                // lists it as available.
                Assert.False(session.EngineSession.IsAssemblyLoaded(missingName));
                Assert.Contains(missingName, locator.NamesOfAvailableAssemblies);
            });
        }

        [Fact]
        public void TheMessagesWindowShowsAnEngineWarningAndClears()
        {
            Gui.Run(delegate(Gui gui)
            {
                // Showing a method starts an analysis, and the messages window lists that
                // analysis's warnings.
                gui.ShowMethod("ZalriLio.Samples.Gui", "Meters", "ReadAll", null);
                Gui.Call(gui.Form, "LogView_Click", null, null);
                AnalysisMessagesForm messages = null;
                // The click does not return the messages window, so it is picked from the open
                // forms, keeping the last AnalysisMessagesForm found.
                foreach (Form open in Application.OpenForms)
                    messages = open as AnalysisMessagesForm ?? messages;
                // The grid view sits in a private field of the message view, which is itself a
                // private field of the window.
                GridView grid = (GridView)Gui.Field(Gui.Field(messages, "m_MessageView"), "m_MessagesGridView");
                gui.WaitUntil(delegate
                {
                    // The window may fill in after it opens, so each poll checks every row for a
                    // warning.
                    for (int i = 0; i < grid.RowCount; i++)
                        if (((IMessage)grid.GetRow(i)).Severity == Severity.Warning)
                            return true;
                    return false;
                }, "the window lists a warning");

                // Clearing is expected to empty the grid, which is again checked by polling.
                Gui.Call(messages, "OnClearClick", null, EventArgs.Empty);
                gui.WaitUntil(delegate { return grid.RowCount == 0; }, "the window is empty");
                messages.Close();
            });
        }

        [Fact]
        public void AnOptionChangedInTheDialogChangesTheNextAnalysis()
        {
            Gui.Run(delegate(Gui gui)
            {
                gui.ShowMethod("ZalriLio.Samples.CommandLine", "Orders", "Length", "System.NullReferenceException");

                Gui.WhenShown(delegate(OptionsDialog dialog)
                {
                    // Passing true makes Find search nested child controls as well.
                    Control[] box = dialog.Controls.Find("m_DetectNullReferenceExceptions", true);
                    ((CheckBox)box[0]).Checked = false;
                    Gui.Call(dialog, "OnOkButtonClick", null, EventArgs.Empty);
                });
                Gui.Call(gui.Form, "OptionsMenuItem_ItemClick", null, null);

                // Going back to the assembly and picking Length again shows the method anew under
                // the changed options.
                Gui.Call(gui.Form, "PreviousAssembly_Click");
                gui.Pick("m_MethodsList", "Length");
                // The wait needs an exception view to be shown with NullReferenceException absent
                // from its hierarchy.
                gui.WaitUntil(delegate { return gui.Shown is ExceptionInfoView && !gui.HierarchyNames().Contains("System.NullReferenceException"); }, "the analysis leaves NullReferenceException out");
            });
        }

        [Fact]
        public void AFrameworkVersionChosenInTheDialogStaysChosen()
        {
            Gui.Run(delegate(Gui gui)
            {
                Gui.WhenShown(delegate(OptionsDialog dialog)
                {
                    ((ComboBox)dialog.Controls.Find("m_FrameworkVersion", true)[0]).SelectedItem = ZalriLio.Exceptions.Engine.NetFrameworkVersion.Net35;
                    ((CheckBox)dialog.Controls.Find("m_DetectNullReferenceExceptions", true)[0]).Checked = false;
                    Gui.Call(dialog, "OnOkButtonClick", null, EventArgs.Empty);
                });
                Gui.Call(gui.Form, "OptionsMenuItem_ItemClick", null, null);
                // Kept so the test can check that the later Cancel leaves the session object in
                // place.
                object session = Gui.Field(gui.Form, "m_Session");

                // The dialog opens again with what was chosen, and Cancel starts no other session.
                object shown = null;
                bool detect = true;
                Gui.WhenShown(delegate(OptionsDialog dialog)
                {
                    // These values are read when the dialog opens the second time, before Cancel.
                    shown = ((ComboBox)dialog.Controls.Find("m_FrameworkVersion", true)[0]).SelectedItem;
                    detect = ((CheckBox)dialog.Controls.Find("m_DetectNullReferenceExceptions", true)[0]).Checked;
                    ((Button)Gui.Field(dialog, "m_CancelButton")).PerformClick();
                });
                Gui.Call(gui.Form, "OptionsMenuItem_ItemClick", null, null);
                // Both the version and the unchecked box carried over from the first OK.
                Assert.Equal(ZalriLio.Exceptions.Engine.NetFrameworkVersion.Net35, shown);
                Assert.False(detect);
                // The same instance means Cancel made no new session.
                Assert.Same(session, Gui.Field(gui.Form, "m_Session"));
            });
        }
    }
}
