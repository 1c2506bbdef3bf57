/*
 * Hooks the add-in into the host IDE: on load it builds a P&Invoke.net menu on the main menu bar
 * holding two named commands, then answers the IDE's status and execute calls for them.
 * OnConnection must run first, because it stores the automation root that QueryStatus, Exec and
 * OnDisconnection read, and passes it to SearchController for later document access. Exec opens the
 * insert form or the wiki site. QueryStatus keeps the insert command disabled while no text
 * document is active or the form is already showing. OnDisconnection deletes the commands so they
 * are registered again on the next load.
 */
using System;
using Extensibility;
using System.Runtime.InteropServices;
using EnvDTE;
using System.Windows.Forms;
using PInvokeDotNetAddIn.PInvoke;
using Microsoft.VisualStudio.CommandBars;
using PInvokeDotNetAddIn;
using System.Security.Principal;
using System.Web.Services.Protocols;

namespace PInvokeDotNetAddIn
{
	[GuidAttribute("3D4C1FBF-FEAF-460D-ADD0-40A65A0FA3BE"), ProgId("PInvokeDotNetAddIn.Connect")]
	public sealed class Connect : IDTExtensibility2, IDTCommandTarget
	{
		/// <summary>
		/// Created in OnConnection, and created again if a later call removes the earlier menu.
		/// </summary>
		CommandBar _commandBar;
		_DTE _applicationObject;

		/// <summary>Implements the constructor for the Add-in object. Place your initialization code within this method.</summary>
		public Connect() { }
		/// <summary>Implements the OnConnection method of the IDTExtensibility2 interface. Receives notification that the Add-in is being loaded.</summary>
		/// <param term='application'>Root object of the host application.</param>
		/// <param term='connectMode'>Describes how the Add-in is being loaded.</param>
		/// <param term='addInInst'>Object representing this Add-in.</param>
		/// <seealso class='IDTExtensibility2' />
		public void OnConnection(object application, ext_ConnectMode connectMode, object addInInst, ref Array custom)
		{
			_applicationObject = (_DTE)application;
			SearchController.Dte = _applicationObject as DTE;
			CommandBar m = ((_CommandBars)_applicationObject.CommandBars)["MenuBar"];
			// Any popup left with the same caption from an earlier load is deleted first, so a
			// reload does not produce a second menu.
			foreach (CommandBarControl c in m.Controls)
			{
				if (c.Caption == "P&Invoke.net")
				{
					((CommandBarPopup)c).Delete(true);
					this._commandBar = null;
				}
			}

			if (this._commandBar == null)
			{
				this._commandBar = _applicationObject.Commands.AddCommandBar("P&Invoke.net", vsCommandBarType.vsCommandBarTypeMenu, m, 9) as CommandBar;
			}

			object[] contextGUIDS = null;

			Command command = null;
			try
			{
				// AddNamedCommand throws ArgumentException when a command with this name is
				// already registered, and the catch then reuses that command instead of failing.
				command = _applicationObject.Commands.AddNamedCommand(addInInst as AddIn, "InsertSignatures", "&Insert PInvoke signatures...", "Insert PInvoke Signatures", false, 1, ref contextGUIDS, 0);
			} catch (ArgumentException) {
				//If the command already exists with this name, just use that command
				foreach (Command cmd in _applicationObject.Commands)
				{
					// Registered names carry the add-in's ProgId as a prefix, so matching is by
					// suffix. If several commands match, the last one found wins.
					if (cmd.Name != null && cmd.Name.EndsWith("InsertSignatures")) {
						command = cmd;
					}
				}
			}

			// Insert takes the first position in the menu, and BeginGroup draws a separator above
			// it.
			CommandBarControl control = (CommandBarControl)command.AddControl(this._commandBar, 1);
			control.BeginGroup = true;

			try {
				command = _applicationObject.Commands.AddNamedCommand(addInInst as AddIn, "GoToPinvokeSite", "&Go to PInvoke.net...", "Go To PInvoke.net", false, 1, ref contextGUIDS, 0);
			} catch (ArgumentException) {
				//If the command already exists with this name, just use that command
				foreach (Command cmd in _applicationObject.Commands)
				{
					if (cmd.Name != null && cmd.Name.EndsWith("GoToPinvokeSite")) {
						command = cmd;
					}
				}
			}
			control = (CommandBarControl)command.AddControl(this._commandBar, 2);

		}
		/// <summary>Implements the OnDisconnection method of the IDTExtensibility2 interface. Receives notification that the Add-in is being unloaded.</summary>
		/// <param term='disconnectMode'>Describes how the Add-in is being unloaded.</param>
		/// <param term='custom'>Array of parameters that are host application specific.</param>
		/// <seealso class='IDTExtensibility2' />
		public void OnDisconnection(Extensibility.ext_DisconnectMode disconnectMode, ref Array custom)
		{
			// Every command whose full name begins with the ProgId is removed, which covers both
			// commands added in OnConnection.
			foreach (Command command in _applicationObject.Commands)
			{
				if (command.Name != null && command.Name.StartsWith("PInvokeDotNetAddIn")) {
					command.Delete();
				}
			}
		}

		/// <summary>Implements the OnAddInsUpdate method of the IDTExtensibility2 interface. Receives notification when the collection of Add-ins has changed.</summary>
		/// <param term='custom'>Array of parameters that are host application specific.</param>
		/// <seealso class='IDTExtensibility2' />
		public void OnAddInsUpdate(ref Array custom)
		{
		}

		/// <summary>Implements the OnStartupComplete method of the IDTExtensibility2 interface. Receives notification that the host application has completed loading.</summary>
		/// <param term='custom'>Array of parameters that are host application specific.</param>
		/// <seealso class='IDTExtensibility2' />
		public void OnStartupComplete(ref Array custom)
		{	
		}

		/// <summary>Implements the OnBeginShutdown method of the IDTExtensibility2 interface. Receives notification that the host application is being unloaded.</summary>
		/// <param term='custom'>Array of parameters that are host application specific.</param>
		/// <seealso class='IDTExtensibility2' />
		public void OnBeginShutdown(ref Array custom)
		{
		}
		
		/// <summary>Implements the QueryStatus method of the IDTCommandTarget interface. This is called when the command's availability is updated</summary>
		/// <param term='commandName'>The name of the command to determine state for.</param>
		/// <param term='neededText'>Text that is needed for the command.</param>
		/// <param term='status'>The state of the command in the user interface.</param>
		/// <param term='commandText'>Text requested by the neededText parameter.</param>
		/// <seealso class='Exec' />
		public void QueryStatus(string commandName, vsCommandStatusTextWanted neededText, ref vsCommandStatus status, ref object commandText)
		{
			bool enabled = false;
			// The full name is the ProgId, a dot, then the short name, and the name must start
			// with that prefix. For example, the remainder InsertSignatures selects the first
			// case.
			commandName = commandName.Substring("PInvokeDotNetAddIn.Connect.".Length);
			switch (commandName)
			{
				case "InsertSignatures":
					// Insert is enabled only when the active document is a text document, the
					// active window has a selection to insert into, and no insert form is visible,
					// so only one form is shown at a time.
					if (_applicationObject.ActiveDocument != null &&
						_applicationObject.ActiveDocument.Object("TextDocument") is EnvDTE.TextDocument &&
						_applicationObject.ActiveWindow.Selection != null
						&& (InsertForm.Singleton == null || !InsertForm.Singleton.Visible)
					)
					{
						enabled = true;
					}
					break;
				case "GoToPinvokeSite":
					enabled = true;
					break;
			}
			if(enabled) {
				// Enabled and Supported are flag values, so adding them sets both. A disabled
				// command still reports Supported, so it stays in the menu but cannot be chosen.
				status = (vsCommandStatus)vsCommandStatus.vsCommandStatusEnabled + (int)vsCommandStatus.vsCommandStatusSupported;
			}else{
				status = (vsCommandStatus)vsCommandStatus.vsCommandStatusSupported;
			}
		}

		/// <summary>Implements the Exec method of the IDTCommandTarget interface. This is called when the command is invoked.</summary>
		/// <param term='commandName'>The name of the command to execute.</param>
		/// <param term='executeOption'>Describes how the command should be run.</param>
		/// <param term='varIn'>Parameters passed from the caller to the command handler.</param>
		/// <param term='varOut'>Parameters passed from the command handler to the caller.</param>
		/// <param term='handled'>Informs the caller if the command was handled or not.</param>
		/// <seealso class='Exec' />
		public void Exec(string commandName, vsCommandExecOption executeOption, ref object varIn, ref object varOut, ref bool handled)
		{
			// Commands that belong to other add-ins are reported as unhandled before any prefix is
			// stripped.
			if (!commandName.StartsWith("PInvokeDotNetAddIn.Connect"))
			{
				handled = false;
				return;
			}
			commandName = commandName.Substring("PInvokeDotNetAddIn.Connect.".Length);
			// The command is assumed handled, and only the default case reverses this for unknown
			// short names.
			handled = true;
			switch (commandName)
			{
				case "InsertSignatures":
					// Every invocation constructs a new form, and QueryStatus prevents a second
					// one while the first is visible.
					new InsertForm().Show();
					break;
				case "GoToPinvokeSite":
					// Opens the site through the shell's default handler for the address.
					SearchController.OpenUrl("http://www.pinvoke.net");
					break;
				default:
					handled = false;
					break;
			}
		}
	}

}
