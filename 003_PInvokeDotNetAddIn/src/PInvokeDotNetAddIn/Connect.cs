using System;
using System.Collections.Generic;
using Extensibility;
using EnvDTE;
using EnvDTE80;
using System.Diagnostics;
using System.Windows.Forms;


namespace PInvokeDotNetAddIn
{	
	
	/// <summary>The object for implementing an Add-in.</summary>
	/// <seealso class='IDTExtensibility2' />
	public sealed class Connect : IDTExtensibility2, IDTCommandTarget
	{	
		
		private Microsoft.VisualStudio.CommandBars.CommandBarButton _commandButton = null;
		private Microsoft.VisualStudio.CommandBars.CommandBar _contextToolsMenu = null;
		private DTE2 _dte;
		private AddIn _addInInstance;
		private List<Microsoft.VisualStudio.CommandBars.CommandBarButton> _controls = new List<Microsoft.VisualStudio.CommandBars.CommandBarButton>();
		
		public Connect()
		{
		}
		

		#region Event handlers
		/// <summary>Implements the OnClick method of the _dispCommandBarControlEvents interface.  This is called when the command is invoked.</summary>
		/// <param term='control'>The command bar control that was clicked.</param>
		/// <param term='handled'>true if the event was handled, otherwise false.</param>
		/// <param term='cancelDefault'>true if the default event action (getting extra tasks) should be canceled, otherwise false.</param>
		internal static _dispCommandBarControlEvents_ClickEventHandler buttonClickHandler;
		private void CommandBarButtonEventHandler(object control, ref bool handled, ref bool cancelDefault) {
			System.Diagnostics.Process.Start("http://www.pinvoke.net");	
		}

		/// <summary>Implements the OnClick method of the _dispCommandBarControlEvents interface.  This is called when the command is invoked.</summary>
		/// <param term='control'>The command bar control that was clicked.</param>
		/// <param term='handled'>true if the event was handled, otherwise false.</param>
		/// <param term='cancelDefault'>true if the default event action (getting extra tasks) should be canceled, otherwise false.</param>
		internal static CommandBarEvents commandBarEvents;
		private void CommandBarButton_Click(object control, ref bool handled, ref bool cancelDefault) {
			InsertForm form = new InsertForm();
			form.Show();
		}
		#endregion
		
		#region Implementation of IDTExtensibility2 interface
		
		/// <summary>Implements the OnAddInsUpdate method of the IDTExtensibility2 interface.  Receives notification that the collection of Add-ins has changed.</summary>
		/// <param term='custom'>Array of parameters that are host application specific.</param>
		/// <seealso class='IDTExtensibility2' />		
		public void OnAddInsUpdate(ref System.Array custom) 
		{	
		}

		/// <summary>Implements the OnStartupComplete method of the IDTExtensibility2 interface.  Receives notification that the host application has completed loading.</summary>
		/// <param term='custom'>Array of parameters that are host application specific.</param>
		/// <seealso class='IDTExtensibility2' />		
		public void OnStartupComplete(ref System.Array custom) 
		{
		}

		/// <summary>Implements the OnBeginShutdown method of the IDTExtensibility2 interface.  Receives notification that the host application is being unloaded.</summary>
		/// <param term='custom'>Array of parameters that are host application specific.</param>
		/// <seealso class='IDTExtensibility2' />		
		public void OnBeginShutdown(ref System.Array custom) 
		{
			
		}
		#endregion
		
		#region Implementation of IDTCommandTarget interface		
		
		/// <summary>Implements the QueryStatus method of the IDTCommandTarget interface.  This is called when the command's availability is updated</summary>
		/// <param term='commandName'>The name of the command to determine state for.</param>
		/// <param term='neededText'>Text that is needed for the command.</param>
		/// <param term='status'>The state of the command in the user interface.</param>
		/// <param term='commandText'>Text requested by the neededText parameter.</param>
		/// <seealso class='Exec' />		
		public void QueryStatus(string commandName, vsCommandStatusTextWanted neededText, ref vsCommandStatus status, ref object commandText)
		{			
			bool activeDocumentIsTextDocument = false;
			commandName = commandName.Substring("PInvokeDotNetAddIn.Connect.".Length);
			switch (commandName) {
				case "InsertSignatures":
         			if (_dte.ActiveWindow.Selection != null &&
         			    _dte.ActiveDocument != null &&
         			    _dte.ActiveDocument.Object("TextDocument") is TextDocument &&
         			    (InsertForm.Singleton == null || !InsertForm.Singleton.Visible))
         				activeDocumentIsTextDocument = true;
         			break;
				case "GoToPinvokeSite":
         			activeDocumentIsTextDocument = true;
         			break;
         	}

			if (activeDocumentIsTextDocument) {
				status = (vsCommandStatus)vsCommandStatus.vsCommandStatusEnabled | vsCommandStatus.vsCommandStatusSupported;
			}
			else {
				status = vsCommandStatus.vsCommandStatusSupported;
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
			if (!commandName.StartsWith("PInvokeDotNetAddIn.Connect")) {
				handled = false;
				return;
			}
			
			commandName = commandName.Substring("PInvokeDotNetAddIn.Connect.".Length);
			handled = true; 
			
			switch (commandName) {
				case "InsertSignatures":
			        (new InsertForm()).Show();
			        break;
			    case "GoToPinvokeSite":
					System.Diagnostics.Process.Start("http://www.pinvoke.net");
			        break;
			    default:
			        handled = false;
			        break;
			}
							
		}
		#endregion

	}
}
