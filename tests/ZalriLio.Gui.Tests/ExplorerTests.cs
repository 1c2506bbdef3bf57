/*
 * Drives the program's main window as a user would and checks what it shows. Each test runs
 * through Gui.Run on a thread of its own with a new window, acts through the form's private
 * handlers and key presses, and waits on the window title or the panel shown, since assemblies
 * load and the search index is built in the background. The last test runs twice to check that
 * added assemblies are kept for the next start.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using ZalriLio.ExceptionHunter.UI;
using ZalriLio.Licensing.Client;

namespace ZalriLio.Gui.Tests
{
    public class ExplorerTests
    {
        [Fact]
        public void TheTrialDialogClosesTheProgram()
        {
            bool closed = false;
            // The form is built here directly rather than through Gui, so the trial dialog shows;
            // closing it must close the program, which ends Application.Run and lets the thread
            // finish.
            Thread thread = new Thread(delegate()
            {
                MainForm form = new MainForm();
                form.FormClosed += delegate { closed = true; };
                // Registered before Application.Run so its timer starts ticking once the message
                // loop runs.
                Gui.WhenShown(delegate(TrialDialog trial) { trial.Close(); });
                Application.Run(form);
            });
            // Windows Forms needs a single-threaded apartment for the thread that runs the window.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            Assert.True(thread.Join(TimeSpan.FromMinutes(2)));
            Assert.True(closed);
        }

        [Fact]
        public void AddingAnAssemblyListsItInTheExplorer()
        {
            Gui.Run(delegate(Gui gui)
            {
                // With no assembly added yet, the explorer shows the empty message panel.
                Assert.IsType<EmptyMessagePanel>(gui.Shown);
                gui.AddSamples();
                gui.WaitUntil(delegate { return gui.Form.Text == "Assemblies List - Exception Hunter 1.0"; }, "the title names the list");
            });
        }

        [Fact]
        public void DrillingDownToAMethodShowsTheExceptionsItThrows()
        {
            Gui.Run(delegate(Gui gui)
            {
                gui.AddSamples();
                // Each Pick waits for its row to show, then focuses it and presses Enter, moving
                // one level down: assembly, namespace, type, method.
                gui.Pick("m_AssembliesList", "ZalriLio.Samples");
                gui.Pick("m_NamespacesList", "ZalriLio.Samples.CommandLine");
                gui.Pick("m_TypesList", "Orders");
                gui.Pick("m_MethodsList", "Submit");
                gui.WaitUntil(delegate { return gui.Shown is ExceptionInfoView && gui.HierarchyNames().Contains("System.ArgumentNullException"); }, "the hierarchy shows ArgumentNullException");
                // The hierarchy must hold exactly what Submit throws, so FormatException must be
                // absent.
                Assert.DoesNotContain("System.FormatException", gui.HierarchyNames());
                Assert.Contains("Submit", gui.Form.Text);
            });
        }

        [Fact]
        public void BackAndForwardReturnToThePlacesVisited()
        {
            Gui.Run(delegate(Gui gui)
            {
                gui.AddSamples();
                gui.Pick("m_AssembliesList", "ZalriLio.Samples");
                gui.Pick("m_NamespacesList", "ZalriLio.Samples.CommandLine");
                gui.Pick("m_TypesList", "Orders");
                gui.WaitForRow("m_MethodsList", "Submit");
                gui.WaitUntil(delegate { return gui.Form.Text.StartsWith("ZalriLio.Samples.CommandLine.Orders"); }, "the title names the type");

                // Going back from the type returns to the namespace with its types list; going
                // forward reaches the type and its methods again.
                Gui.Call(gui.Form, "PreviousAssembly_Click");
                gui.WaitForRow("m_TypesList", "Orders");
                gui.WaitUntil(delegate { return gui.Form.Text.StartsWith("ZalriLio.Samples.CommandLine [Namespace]"); }, "the title names the namespace");

                Gui.Call(gui.Form, "NextAssembly_Click");
                gui.WaitForRow("m_MethodsList", "Submit");
                gui.WaitUntil(delegate { return gui.Form.Text.StartsWith("ZalriLio.Samples.CommandLine.Orders"); }, "the title names the type again");
            });
        }

        [Fact]
        public void ASearchResultTakesTheExplorerToTheTypeFound()
        {
            Gui.Run(delegate(Gui gui)
            {
                gui.AddSamples();
                SearchControl search = ((SearchBar)Gui.Field(gui.Form, "m_SearchBar")).GetSearchControl();
                search.Controls["m_QueryBox"].Text = "QuokkaLedger";
                ListView results = (ListView)((SearchResultsPanel)Gui.Field(gui.Form, "m_SearchResultsPanel")).GetResultsList().Controls["m_List"];

                // The search index is written in the background; search again until it is there.
                ListViewItem found = null;
                // Starting at MinValue makes the first pass search at once; after that the search
                // reruns at most every 2 seconds until a result appears.
                System.DateTime next = System.DateTime.MinValue;
                gui.WaitUntil(delegate
                {
                    foreach (ListViewItem item in results.Items)
                    {
                        if (item.Text == "ZalriLio.Samples.Search.QuokkaLedger")
                            found = item;
                    }
                    if (found == null && System.DateTime.Now > next)
                    {
                        search.CompleteSearch();
                        next = System.DateTime.Now.AddSeconds(2);
                    }
                    return found != null;
                }, "the search finds QuokkaLedger");

                // Selecting the result takes the explorer to the type, whose methods list shows
                // ReconcileQuokkas.
                found.Selected = true;
                gui.WaitForRow("m_MethodsList", "ReconcileQuokkas");
                gui.WaitUntil(delegate { return gui.Form.Text.StartsWith("ZalriLio.Samples.Search.QuokkaLedger"); }, "the title names the type found");
            });
        }

        [Fact]
        public void RemoveAllLeavesNoSearchResultOfTheRemovedAssemblies()
        {
            Gui.Run(delegate(Gui gui)
            {
                gui.AddSamples();
                SearchControl search = ((SearchBar)Gui.Field(gui.Form, "m_SearchBar")).GetSearchControl();
                search.Controls["m_QueryBox"].Text = "QuokkaLedger";
                ListView results = (ListView)((SearchResultsPanel)Gui.Field(gui.Form, "m_SearchResultsPanel")).GetResultsList().Controls["m_List"];
                System.DateTime next = System.DateTime.MinValue;
                gui.WaitUntil(delegate
                {
                    if (results.Items.Count == 0 && System.DateTime.Now > next)
                    {
                        search.CompleteSearch();
                        next = System.DateTime.Now.AddSeconds(2);
                    }
                    return results.Items.Count > 0;
                }, "the search finds QuokkaLedger");

                // The click handler takes a sender and event arguments, both passed as null here.
                Gui.Call(gui.Form, "RemoveAllAssembliesMenuItem_Click", null, null);
                // The results must empty once the assemblies are removed, not keep classes of the
                // removed samples.
                gui.WaitUntil(delegate { return results.Items.Count == 0; }, "the results list no class of the removed assembly");
            });
        }

        [Fact]
        public void RemoveAllEmptiesTheExplorer()
        {
            Gui.Run(delegate(Gui gui)
            {
                gui.AddSamples();
                Gui.Call(gui.Form, "RemoveAllAssembliesMenuItem_Click", null, null);
                gui.WaitUntil(delegate { return gui.Shown is EmptyMessagePanel; }, "the explorer is empty");
                Assert.Equal("Add one or more .NET assemblies to begin.", ((EmptyMessagePanel)gui.Shown).Message);
            });
        }

        [Fact]
        public void TheRecentAssembliesComeBackOnTheNextStart()
        {
            // The first run clears the stored recent assemblies and adds the samples; the second
            // keeps them, so the samples must reappear without being added.
            Gui.Run(delegate(Gui gui) { gui.AddSamples(); });
            Gui.Run(true, delegate(Gui gui) { gui.WaitForRow("m_AssembliesList", "ZalriLio.Samples"); });
        }
    }
}
