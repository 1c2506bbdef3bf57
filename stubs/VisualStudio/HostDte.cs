/*
 * Stand-in for the IDE's automation model (part of the VisualStudioHost stand-in, not the real
 * IDE): the application object with its command bars, named commands, loaded add-in, active
 * document, active window and text selection. Each object is seen by the add-in through
 * Automation proxies as the EnvDTE / command-bar interface it plays, and carries only the members
 * the add-in calls. The active text document is a text box of the host's window.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using EnvDTE;
using Extensibility;
using Microsoft.VisualStudio.CommandBars;

namespace VisualStudioHost
{
	/// <summary>The application object (_DTE, DTE).</summary>
	public class HostDte
	{
		HostCommandBar m_menuBar = new HostCommandBar("MenuBar");
		HostCommands m_commands = new HostCommands();
		HostDocument m_document;
		object m_proxy;
		object m_commandBarsProxy;
		object m_windowProxy;

		public HostDte()
		{
			m_proxy = Automation.Wrap(this, typeof(DTE), typeof(_DTE));
			m_commandBarsProxy = Automation.Wrap(new HostCommandBars(m_menuBar), typeof(Microsoft.VisualStudio.CommandBars.CommandBars), typeof(_CommandBars));
			m_windowProxy = Automation.Wrap(new HostWindow(this), typeof(Window));
		}

		public object Proxy { get { return m_proxy; } }
		public HostCommandBar MenuBar { get { return m_menuBar; } }
		public HostCommands HostCommands { get { return m_commands; } }
		public HostDocument Document { get { return m_document; } }

		/// <summary>Makes editor the active text document, in the given language ("CSharp", "Basic"...); null closes it.</summary>
		public void OpenDocument(TextBoxBase editor, string language)
		{
			m_document = editor == null ? null : new HostDocument(editor, language);
		}

		/// <summary>Creates the add-in's Connect object by its ProgId and connects it, as the IDE does on startup.</summary>
		public HostAddIn LoadAddIn(string assemblyName, string progId)
		{
			IDTExtensibility2 connect = (IDTExtensibility2)Activator.CreateInstance(assemblyName, progId).Unwrap();
			HostAddIn addIn = new HostAddIn(progId, connect);
			Array custom = new object[0];
			connect.OnConnection(m_proxy, ext_ConnectMode.ext_cm_Startup, addIn.Proxy, ref custom);
			return addIn;
		}

		public void UnloadAddIn(HostAddIn addIn)
		{
			Array custom = new object[0];
			((IDTExtensibility2)addIn.Object).OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
		}

		/// <summary>Asks the command's add-in whether the command can run now.</summary>
		public bool QueryStatus(string commandName)
		{
			HostCommand command = m_commands.Find(commandName);
			if (command == null) {
				return false;
			}
			vsCommandStatus status = vsCommandStatus.vsCommandStatusUnsupported;
			object text = null;
			((IDTCommandTarget)command.AddIn.Object).QueryStatus(commandName, vsCommandStatusTextWanted.vsCommandStatusTextWantedNone, ref status, ref text);
			return (status & vsCommandStatus.vsCommandStatusEnabled) != 0;
		}

		/// <summary>Runs the command if its add-in reports it enabled; says whether the add-in handled it.</summary>
		public bool Execute(string commandName)
		{
			if (!QueryStatus(commandName)) {
				return false;
			}
			object varIn = null;
			object varOut = null;
			bool handled = false;
			((IDTCommandTarget)m_commands.Find(commandName).AddIn.Object).Exec(commandName, vsCommandExecOption.vsCommandExecOptionDoDefault, ref varIn, ref varOut, ref handled);
			return handled;
		}

		// Played members of _DTE.
		public object CommandBars { get { return m_commandBarsProxy; } }
		public object Commands { get { return m_commands.Proxy; } }
		public object ActiveDocument { get { return m_document == null ? null : m_document.Proxy; } }
		public object ActiveWindow { get { return m_windowProxy; } }
	}

	/// <summary>The IDE's command bars (CommandBars); the host has only the main menu bar.</summary>
	public class HostCommandBars
	{
		HostCommandBar m_menuBar;

		public HostCommandBars(HostCommandBar menuBar)
		{
			m_menuBar = menuBar;
		}

		public object get_Item(object index)
		{
			return "MenuBar".Equals(index) ? m_menuBar.Proxy : null;
		}
	}

	/// <summary>The loaded add-in (AddIn): its ProgId and its Connect object.</summary>
	public class HostAddIn
	{
		string m_progId;
		object m_object;
		object m_proxy;

		public HostAddIn(string progId, object connect)
		{
			m_progId = progId;
			m_object = connect;
			m_proxy = Automation.Wrap(this, typeof(AddIn));
		}

		public object Proxy { get { return m_proxy; } }
		public string ProgID { get { return m_progId; } }
		public object Object { get { return m_object; } set { m_object = value; } }
	}

	/// <summary>A command bar (CommandBar): the menu bar or a popup menu's bar, holding controls.</summary>
	public class HostCommandBar
	{
		string m_name;
		ArrayList m_controls = new ArrayList();
		object m_proxy;
		object m_controlsProxy;

		public HostCommandBar(string name)
		{
			m_name = name;
			m_proxy = Automation.Wrap(this, typeof(CommandBar));
			m_controlsProxy = Automation.Wrap(new HostControls(this), typeof(CommandBarControls));
		}

		public object Proxy { get { return m_proxy; } }
		public string Name { get { return m_name; } }
		public object Controls { get { return m_controlsProxy; } }

		/// <summary>The host's view of the controls, in menu order.</summary>
		public HostControl[] Items { get { return (HostControl[])m_controls.ToArray(typeof(HostControl)); } }

		/// <summary>Inserts at a 1-based position, or at the end when the bar is shorter.</summary>
		public void Insert(HostControl control, int position)
		{
			m_controls.Insert(Math.Max(0, Math.Min(position - 1, m_controls.Count)), control);
			control.Parent = this;
		}

		public void Remove(HostControl control)
		{
			m_controls.Remove(control);
		}
	}

	/// <summary>A command bar's controls (CommandBarControls).</summary>
	public class HostControls
	{
		HostCommandBar m_bar;

		public HostControls(HostCommandBar bar)
		{
			m_bar = bar;
		}

		public int Count { get { return m_bar.Items.Length; } }

		/// <summary>Enumerates a copy, so a control may be deleted while the caller walks the bar.</summary>
		public IEnumerator GetEnumerator()
		{
			ArrayList proxies = new ArrayList();
			foreach (HostControl c in m_bar.Items) {
				proxies.Add(c.Proxy);
			}
			return proxies.GetEnumerator();
		}
	}

	/// <summary>A menu entry: a popup (CommandBarPopup) holding a bar, or a button (CommandBarButton) for a command.</summary>
	public class HostControl
	{
		string m_caption;
		bool m_beginGroup;
		HostCommandBar m_bar;
		HostCommand m_command;
		object m_proxy;

		public HostControl(string caption, HostCommandBar bar, HostCommand command)
		{
			m_caption = caption;
			m_bar = bar;
			m_command = command;
			if (bar != null) {
				m_proxy = Automation.Wrap(this, typeof(CommandBarPopup));
			}
			else {
				m_proxy = Automation.Wrap(this, typeof(CommandBarButton));
			}
		}

		public object Proxy { get { return m_proxy; } }
		public HostCommandBar Parent;
		public HostCommandBar Bar { get { return m_bar; } }
		public HostCommand HostCommand { get { return m_command; } }
		public string Caption { get { return m_caption; } set { m_caption = value; } }
		public bool BeginGroup { get { return m_beginGroup; } set { m_beginGroup = value; } }

		public void Delete(object temporary)
		{
			if (Parent != null) {
				Parent.Remove(this);
			}
		}
	}

	/// <summary>The named commands (Commands).</summary>
	public class HostCommands
	{
		ArrayList m_commands = new ArrayList();
		object m_proxy;

		public HostCommands()
		{
			m_proxy = Automation.Wrap(this, typeof(Commands));
		}

		public object Proxy { get { return m_proxy; } }
		public HostCommand[] Items { get { return (HostCommand[])m_commands.ToArray(typeof(HostCommand)); } }
		public int Count { get { return m_commands.Count; } }

		public HostCommand Find(string name)
		{
			foreach (HostCommand c in m_commands) {
				if (c.Name == name) {
					return c;
				}
			}
			return null;
		}

		public IEnumerator GetEnumerator()
		{
			ArrayList proxies = new ArrayList();
			foreach (HostCommand c in m_commands) {
				proxies.Add(c.Proxy);
			}
			return proxies.GetEnumerator();
		}

		/// <summary>A menu bar as a popup at a 1-based position of the parent bar.</summary>
		public object AddCommandBar(string name, vsCommandBarType type, object commandBarParent, int position)
		{
			HostCommandBar bar = new HostCommandBar(name);
			((HostCommandBar)Automation.Unwrap(commandBarParent)).Insert(new HostControl(name, bar, null), position);
			return bar.Proxy;
		}

		/// <summary>Registers "ProgId.name"; like the IDE, a name already registered is an ArgumentException.</summary>
		public object AddNamedCommand(object addInInstance, string name, string buttonText, string tooltip, bool msoButton, int bitmap, ref object[] contextUIGUIDs, int vsCommandDisabledFlagsValue)
		{
			HostAddIn addIn = (HostAddIn)Automation.Unwrap(addInInstance);
			string fullName = addIn.ProgID + "." + name;
			if (Find(fullName) != null) {
				throw new ArgumentException("A command named " + fullName + " already exists.");
			}
			HostCommand command = new HostCommand(this, addIn, fullName, buttonText);
			m_commands.Add(command);
			return command.Proxy;
		}

		public void Remove(HostCommand command)
		{
			m_commands.Remove(command);
		}
	}

	/// <summary>A named command (Command) with the menu controls made for it.</summary>
	public class HostCommand
	{
		HostCommands m_owner;
		HostAddIn m_addIn;
		string m_name;
		string m_buttonText;
		ArrayList m_controls = new ArrayList();
		object m_proxy;

		public HostCommand(HostCommands owner, HostAddIn addIn, string name, string buttonText)
		{
			m_owner = owner;
			m_addIn = addIn;
			m_name = name;
			m_buttonText = buttonText;
			m_proxy = Automation.Wrap(this, typeof(Command));
		}

		public object Proxy { get { return m_proxy; } }
		public HostAddIn AddIn { get { return m_addIn; } }
		public string Name { get { return m_name; } }

		public object AddControl(object owner, int position)
		{
			HostControl control = new HostControl(m_buttonText, null, this);
			((HostCommandBar)Automation.Unwrap(owner)).Insert(control, position);
			m_controls.Add(control);
			return control.Proxy;
		}

		/// <summary>Unregisters the command and takes its controls off their menus.</summary>
		public void Delete()
		{
			m_owner.Remove(this);
			foreach (HostControl c in m_controls) {
				c.Delete(false);
			}
		}
	}

	/// <summary>The active document (Document) over the host's text box.</summary>
	public class HostDocument
	{
		TextBoxBase m_editor;
		string m_language;
		object m_proxy;
		object m_textDocumentProxy;
		object m_selectionProxy;

		public HostDocument(TextBoxBase editor, string language)
		{
			m_editor = editor;
			m_language = language;
			m_proxy = Automation.Wrap(this, typeof(Document));
			m_textDocumentProxy = Automation.Wrap(new HostTextDocument(this), typeof(TextDocument));
			m_selectionProxy = Automation.Wrap(new HostSelection(editor), typeof(TextSelection));
		}

		public object Proxy { get { return m_proxy; } }
		public string Language { get { return m_language; } }
		public object Selection { get { return m_selectionProxy; } }

		public object Object(string modelKind)
		{
			return modelKind == "TextDocument" ? m_textDocumentProxy : null;
		}
	}

	/// <summary>The active document's text model (TextDocument).</summary>
	public class HostTextDocument
	{
		HostDocument m_document;

		public HostTextDocument(HostDocument document)
		{
			m_document = document;
		}

		public string Language { get { return m_document.Language; } }
		public object Selection { get { return m_document.Selection; } }
	}

	/// <summary>The selection of the text box (TextSelection).</summary>
	public class HostSelection
	{
		TextBoxBase m_editor;

		public HostSelection(TextBoxBase editor)
		{
			m_editor = editor;
		}

		/// <summary>Replaces the selected text; the flags say where the selection ends up, as in the IDE.</summary>
		public void Insert(string text, int flags)
		{
			int start = m_editor.SelectionStart;
			string old = m_editor.Text;
			m_editor.Text = old.Substring(0, start) + text + old.Substring(start + m_editor.SelectionLength);
			if ((flags & (int)vsInsertFlags.vsInsertFlagsContainNewText) != 0) {
				m_editor.Select(start, text.Length);
			}
			else if ((flags & (int)vsInsertFlags.vsInsertFlagsCollapseToStart) != 0) {
				m_editor.Select(start, 0);
			}
			else {
				m_editor.Select(start + text.Length, 0);
			}
		}
	}

	/// <summary>The active window (Window): the document's window, with its selection while a document is open.</summary>
	public class HostWindow
	{
		HostDte m_dte;

		public HostWindow(HostDte dte)
		{
			m_dte = dte;
		}

		public object Selection { get { return m_dte.Document == null ? null : m_dte.Document.Selection; } }
	}
}
