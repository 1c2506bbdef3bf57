// The add-in as the IDE stand-in drives it: Connect loads into VisualStudioHost, and InsertForm
// talks to the signature service stand-in on a free loopback port (set through the registry value
// the add-in reads, kept by Mono under MONO_REGISTRY_PATH).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using PInvokeDotNetAddIn;
using VisualStudioHost;
using Xunit;

namespace PInvokeDotNetAddIn.Tests
{
	/// <summary>
	/// Each test gets a fresh instance, so a new host, editor and add-in load. The signature server
	/// and its registry setting are made once and kept in statics for all instances.
	/// </summary>
	public class AddInTests : IDisposable
	{
		/// <summary>
		/// The tests pass these full command names to Execute and QueryStatus and compare them with
		/// the names of the menu's commands.
		/// </summary>
		const string Insert = "PInvokeDotNetAddIn.Connect.InsertSignatures";
		const string GoTo = "PInvokeDotNetAddIn.Connect.GoToPinvokeSite";
		/// <summary>
		/// A folder unique to this run holds the registry files and the opener script written by
		/// ExecGoToOpensTheSite.
		/// </summary>
		static readonly string s_Dir = Path.Combine(Path.GetTempPath(), "addin-tests-" + Guid.NewGuid().ToString("N"));
		static PInvokeService.SignatureServer s_Server;

		HostDte m_Dte = new HostDte();
		TextBox m_Editor = new TextBox();
		HostAddIn m_AddIn;

		public AddInTests()
		{
			// s_Dir also serves as the lock object; the null check under it starts the server only
			// once, however many instances are built.
			lock (s_Dir) {
				if (s_Server == null) {
					Directory.CreateDirectory(s_Dir);
					Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", s_Dir);
					// Listening on port 0 lets the system pick a free loopback port; the port is
					// read back and the listener stopped so the server can take it.
					TcpListener free = new TcpListener(IPAddress.Loopback, 0);
					free.Start();
					int port = ((IPEndPoint)free.LocalEndpoint).Port;
					free.Stop();
					// signatures.xml is read from the test output folder, so the searches below
					// find only what that file holds.
					s_Server = new PInvokeService.SignatureServer(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "signatures.xml"));
					s_Server.Start(port);
					// Under Mono this LocalMachine key lands in s_Dir, set just above; it is
					// written before any add-in is loaded in this constructor.
					Registry.LocalMachine.CreateSubKey(@"Software\ZalriLio\pInvoke.net").SetValue("WebServiceURL", s_Server.Url);
				}
			}
			m_Editor.Multiline = true;
			// Worked: "class A {  }" has 12 characters; Select(10, 0) leaves an empty selection
			// between the two spaces, where InsertPutsTheSignatureAtTheSelection expects the
			// signature.
			m_Editor.Text = "class A {  }";
			m_Editor.Select(10, 0);
			// The document is opened as "CSharp", which ExecOpensTheFormInTheDocumentsLanguage
			// expects the combo to show as "C#".
			m_Dte.OpenDocument(m_Editor, "CSharp");
			m_AddIn = m_Dte.LoadAddIn("PInvokeDotNetAddIn", "PInvokeDotNetAddIn.Connect");
		}

		/// <summary>
		/// Singleton is static and outlives this instance, so the form a test opened is disposed
		/// here to keep it out of the next test.
		/// </summary>
		public void Dispose()
		{
			if (InsertForm.Singleton != null) {
				InsertForm.Singleton.Dispose();
			}
		}

		/// <summary>
		/// Searches all descendants by name; [0] throws when no control has the name, and the cast
		/// throws when the control has another type.
		/// </summary>
		static T Find<T>(Control parent, string name) where T : Control
		{
			return (T)parent.Controls.Find(name, true)[0];
		}

		/// <summary>
		/// Polls for up to 30 seconds, running Application.DoEvents so queued UI work on this
		/// thread runs between checks; the final assert fails the test on timeout.
		/// </summary>
		static void Pump(Func<bool> done)
		{
			DateTime end = DateTime.Now.AddSeconds(30);
			while (!done() && DateTime.Now < end) {
				Application.DoEvents();
				Thread.Sleep(10);
			}
			Assert.True(done());
		}

		/// <summary>
		/// Relies on Execute returning true and on the command leaving the form in the static
		/// Singleton.
		/// </summary>
		InsertForm OpenForm()
		{
			Assert.True(m_Dte.Execute(Insert));
			return InsertForm.Singleton;
		}

		static TreeView Search(InsertForm form, string term)
		{
			TreeView tree = Find<TreeView>(form, "m_ResultsTree");
			// Clearing first makes the wait below see only this search's results; the status text
			// becoming visible also ends the wait, as it does on no matches.
			tree.Nodes.Clear();
			Find<TextBox>(form, "m_SearchBox").Text = term;
			Find<Button>(form, "m_SearchButton").PerformClick();
			Pump(delegate { return tree.Nodes.Count > 0 || Find<Control>(form, "m_StatusText").Visible; });
			return tree;
		}

		static TabControl Choose(InsertForm form, string module, string function)
		{
			TreeView tree = Search(form, function);
			TabControl tabs = Find<TabControl>(form, "m_SignatureTabs");
			tabs.TabPages.Clear();
			// Keeps the last top node whose text is the module; if none matches, moduleNode stays
			// null and the selection below throws.
			TreeNode moduleNode = null;
			foreach (TreeNode n in tree.Nodes) {
				if (n.Text == module) {
					moduleNode = n;
				}
			}
			// Selects the first function under the module; the pages were cleared above, so the
			// wait sees only this selection's signatures.
			tree.SelectedNode = moduleNode.Nodes[0];
			Pump(delegate { return tabs.TabPages.Count > 0 || Find<Control>(form, "m_StatusText").Visible; });
			return tabs;
		}

		[Fact]
		public void LoadBuildsMenuAndCommandsAndASecondLoadReusesThem()
		{
			// The constructor already loaded the add-in once; this second load must still leave
			// one popup with two items and two commands in all.
			m_Dte.LoadAddIn("PInvokeDotNetAddIn", "PInvokeDotNetAddIn.Connect");

			Assert.Single(m_Dte.MenuBar.Items);
			HostControl popup = m_Dte.MenuBar.Items[0];
			Assert.Equal("P&Invoke.net", popup.Caption);
			Assert.Equal(2, popup.Bar.Items.Length);
			Assert.Equal(Insert, popup.Bar.Items[0].HostCommand.Name);
			Assert.True(popup.Bar.Items[0].BeginGroup);
			Assert.Equal(GoTo, popup.Bar.Items[1].HostCommand.Name);
			Assert.Equal(2, m_Dte.HostCommands.Count);
		}

		[Fact]
		public void ASecondConnectionOfTheSameAddInBuildsTheMenuAgain()
		{
			// OnConnection takes the custom array by ref, so it needs a variable; calling it on
			// the loaded object connects the add-in a second time.
			Array custom = new object[0];
			((Extensibility.IDTExtensibility2)m_AddIn.Object).OnConnection(m_Dte.Proxy, Extensibility.ext_ConnectMode.ext_cm_AfterStartup, m_AddIn.Proxy, ref custom);

			Assert.Single(m_Dte.MenuBar.Items);
			Assert.Equal(2, m_Dte.MenuBar.Items[0].Bar.Items.Length);
		}

		[Fact]
		public void UnloadDeletesTheCommands()
		{
			m_Dte.UnloadAddIn(m_AddIn);

			Assert.Equal(0, m_Dte.HostCommands.Count);
		}

		[Fact]
		public void InsertIsEnabledOnlyWithATextDocumentAndNoFormShowing()
		{
			// Enabled with the constructor's text document and disabled while the form shows.
			// After the form is hidden and the document removed it is still disabled, while GoTo
			// needs no document.
			Assert.True(m_Dte.QueryStatus(Insert));
			OpenForm();
			Assert.False(m_Dte.QueryStatus(Insert));
			InsertForm.Singleton.Hide();
			m_Dte.OpenDocument(null, null);
			Assert.False(m_Dte.QueryStatus(Insert));
			Assert.True(m_Dte.QueryStatus(GoTo));
		}

		[Fact]
		public void ExecOpensTheFormInTheDocumentsLanguage()
		{
			InsertForm form = OpenForm();

			Assert.True(form.Visible);
			Assert.Equal("C#", Find<ComboBox>(form, "m_LanguageCombo").Text);
		}

		[Fact]
		public void ExecGoToOpensTheSite()
		{
			// The script writes its first argument to opened.txt. Putting s_Dir first on PATH
			// makes it the xdg-open that the non-Windows branch of WebPage.Open starts.
			string opener = Path.Combine(s_Dir, "xdg-open");
			string opened = Path.Combine(s_Dir, "opened.txt");
			File.WriteAllText(opener, "#!/bin/sh\necho \"$1\" > " + opened + "\n");
			System.Diagnostics.Process.Start("chmod", "+x " + opener).WaitForExit();
			Environment.SetEnvironmentVariable("PATH", s_Dir + ":" + Environment.GetEnvironmentVariable("PATH"));

			Assert.True(m_Dte.Execute(GoTo));

			// The opener runs as a separate process, so the file is polled until it has content.
			Pump(delegate { return File.Exists(opened) && File.ReadAllText(opened).Length > 0; });
			Assert.Equal("http://www.pinvoke.net", File.ReadAllText(opened).Trim());
		}

		[Fact]
		public void SearchGroupsTheFunctionsFoundByModule()
		{
			TreeView tree = Search(OpenForm(), "beep");

			// Two modules with one function each, as signatures.xml holds them: kernel32 has Beep
			// and the other has MessageBeep.
			Assert.Equal(2, tree.Nodes.Count);
			foreach (TreeNode module in tree.Nodes) {
				Assert.Single(module.Nodes);
				Assert.Equal(module.Text == "kernel32" ? "Beep" : "MessageBeep", module.Nodes[0].Text);
			}
		}

		[Fact]
		public void SearchWithoutMatchesSaysSoUntilASearchFindsSome()
		{
			InsertForm form = OpenForm();
			TreeView tree = Search(form, "NoSuchFunction");

			Assert.Empty(tree.Nodes);
			Assert.StartsWith("No matches", Find<RichTextBox>(form, "m_StatusText").Text);

			// A later search that finds functions must hide the status text again.
			Search(form, "beep");
			Pump(delegate { return tree.Nodes.Count > 0; });
			Assert.False(Find<RichTextBox>(form, "m_StatusText").Visible);
		}

		[Fact]
		public void ChoosingAFunctionShowsItsSignaturesInTheChosenLanguage()
		{
			InsertForm form = OpenForm();
			TabControl tabs = Choose(form, "kernel32", "GetTickCount");

			Assert.Equal(2, tabs.TabPages.Count);
			Assert.Equal("Signature 1", tabs.TabPages[0].Text);
			Assert.Equal("Alternate Managed API", tabs.TabPages[1].Text);
			// Controls[0].Controls[0] of a page is the control that holds the signature text.
			Assert.Contains("static extern uint GetTickCount();", tabs.TabPages[0].Controls[0].Controls[0].Text);
			Assert.StartsWith("Returns the number of milliseconds", Find<TextBox>(form, "m_Summary").Text);

			tabs.TabPages.Clear();
			// Choosing All refills the pages while the signature panel stays visible; each page
			// title then names the signature's language.
			Find<ComboBox>(form, "m_LanguageCombo").SelectedIndex = (int)Language.All;
			Assert.True(Find<Control>(form, "m_SignaturePanel").Visible);
			Pump(delegate { return tabs.TabPages.Count > 0; });
			Assert.Equal("Signature 1 (C#)", tabs.TabPages[0].Text);
			Assert.Equal("Signature 2 (VB)", tabs.TabPages[1].Text);
		}

		[Fact]
		public void InsertPutsTheSignatureAtTheSelection()
		{
			InsertForm form = OpenForm();
			TabControl tabs = Choose(form, "kernel32", "GetTickCount");
			Button insert = null;
			// Takes the last Button among the controls at this depth of the first page.
			foreach (Control c in tabs.TabPages[0].Controls[0].Controls[1].Controls[0].Controls) {
				if (c is Button) {
					insert = (Button)c;
				}
			}

			insert.PerformClick();

			// Worked: the first 10 characters "class A { " stay before the inserted text and " }"
			// after it, with "\n" between the attribute and the declaration.
			Assert.Equal("class A { [DllImport(\"kernel32.dll\")]\nstatic extern uint GetTickCount(); }", m_Editor.Text);
		}

		[Fact]
		public void AServiceFaultShowsItsMessage()
		{
			// Choose returns as soon as the status text shows; for LockWorkStation it must hold
			// the service's message.
			InsertForm form = OpenForm();
			Choose(form, "user32", "LockWorkStation");

			RichTextBox status = Find<RichTextBox>(form, "m_StatusText");
			Assert.True(status.Visible);
			Assert.Equal("The function LockWorkStation has no signatures yet.", status.Text);
		}
	}
}
