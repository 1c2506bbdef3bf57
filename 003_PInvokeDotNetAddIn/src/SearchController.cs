/*
 * Looks up native function signatures from a web service and shows them in the InsertForm
 * singleton, which must exist before any search or lookup starts. Each query runs on a thread-pool
 * thread through a delegate's BeginInvoke, and its completion callback moves back to the form's UI
 * thread before touching the form. The service proxy is created in the background when the class
 * is first used, and every access to it waits on a ManualResetEvent until that creation finishes
 * or fails. A chosen signature is pasted at the selection of the active text document.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using EnvDTE;
using PInvokeDotNetAddIn;
using PInvoke = PInvokeDotNetAddIn.PInvoke;
using Language = PInvokeDotNetAddIn.Language;

internal sealed class SearchController 
{
	/// <summary>
	/// Starts unsignaled. It is set once the proxy is created or its creation fails, which releases
	/// every thread blocked in PInvokePinvokeService.
	/// </summary>
	static readonly ManualResetEvent _pinvokeServiceIsReady;
	static PInvoke.PInvokeService _pinvokeService;
	static DTE _dte;
	
	public static DTE Dte {
		get { return _dte; }
		set { _dte = value; }
	}
	
	public static InsertForm Form {
		get { return InsertForm.Singleton; }
	}
	
	/// <summary>
	/// Sent with every search and filled from this assembly's version in the static constructor.
	/// </summary>
	static PInvoke.WikiVersion _wikiVersion;
	
	/// <summary>
	/// Runs once, before the class is first used. Creating the proxy and reading the registry
	/// happen on a pool thread, so the first caller does not wait for them.
	/// </summary>
	static SearchController() 
	{
		_pinvokeServiceIsReady = new ManualResetEvent(false);
		ServiceInitializer s = new ServiceInitializer(InitializePInvokeService);
		s.BeginInvoke(new AsyncCallback(DoneInitializingPInvokeService), null);
		_wikiVersion = new PInvoke.WikiVersion();
		Version v = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
		_wikiVersion.Major = v.Major;
		_wikiVersion.Minor = v.Minor;
		_wikiVersion.Revision = v.Revision;
		_wikiVersion.Build = v.Build;
	}

	static void InitializePInvokeService () 
	{
		_pinvokeService = new PInvoke.PInvokeService();
		_pinvokeService.Url = WebServiceUrl;
		_pinvokeServiceIsReady.Set();
	}
	
	/// <summary>
	/// EndInvoke rethrows any exception from InitializePInvokeService, so a failed creation is
	/// logged here or shown in a dialog.
	/// </summary>
	static void DoneInitializingPInvokeService(IAsyncResult asyncResult) 
	{
		try {
			AsyncResult ar = (AsyncResult)asyncResult;
			ServiceInitializer s = (ServiceInitializer)ar.AsyncDelegate;
			s.EndInvoke(asyncResult);
		}
		catch (Exception ex) {
			try {
				EventLog.WriteEntry("PInvoke.net", 
					"Exception getting search results: " + ex.Message + 
					ex.StackTrace, EventLogEntryType.Error);
			}
			catch {
				// The application that's embedding me may not have adequate permission to write
				// to the EventLog, so revert to MessageBox instead.
				MessageBox.Show("Exception initializing service: " + ex.Message + "\n\n" + 
				             	ex.StackTrace, "PInvoke.net",
				                MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			// Without this Set, a failed initialization would leave the event unsignaled, and
			// every later service call would block forever in WaitOne.
			_pinvokeServiceIsReady.Set();
		}
	}
	
	/// <summary>
	/// A null or empty search resets the form and sends no request. Otherwise the status is changed
	/// before the async query, so the form shows the work in progress.
	/// </summary>
	public static void SearchFunction2(String search) 
	{
		if (search == null || search == String.Empty) {
			Form.ResetSearch();
			return;
		}
		
		Form.ChangeStatus(PInvoke.WorkerStatus.LookingUpSearchResults);
		FunctionSearchQuery w = new FunctionSearchQuery(SearchFunction);
		w.BeginInvoke(search, new AsyncCallback(FinishSearchFunctionAsync), null);
	}

	/// <summary>
	/// Runs on a pool thread. A SOAP fault that carries a Detail is rewrapped as
	/// PInvokeServiceException, so the callback shows its message as status text instead of an
	/// error dialog. A fault without a Detail is rethrown unchanged.
	/// </summary>
	private static ModuleGroup[] SearchFunction(String search) 
	{
		try {
			PInvoke.FunctionInfo[] f = PInvokePinvokeService.SearchFunction(search, _wikiVersion);
			return ModuleGroup.GroupByModule(f);
		}
		catch (System.Web.Services.Protocols.SoapException se) {
			if (se.Detail != null) {
				throw new PInvokeServiceException(se.Detail);
			}
			else {
				throw;
			}
		}
	}

	/// <summary>
	/// Called on a pool thread. If marshaling is needed, it calls itself again through Form.Invoke
	/// on the UI thread, and that second call takes the else branch.
	/// </summary>
	private static void FinishSearchFunctionAsync(IAsyncResult asyncResult) 
	{
		if (Form.InvokeRequired) {
			SearchCompletedHandler d = new SearchCompletedHandler(FinishSearchFunctionAsync);
			Form.Invoke(d, new object[]{ asyncResult });
		}
		else {
			AsyncResult ar = (AsyncResult)asyncResult;
			FunctionSearchQuery w = (FunctionSearchQuery)ar.AsyncDelegate;
			try {
				// EndInvoke rethrows any exception from SearchFunction, so it reaches the catches
				// below.
				ModuleGroup[] result = w.EndInvoke(asyncResult);
				Form.ShowResults(result);
				// The status becomes NoWorkToDo, and the first row is selected, only when at least
				// one group came back.
				if (result.Length > 0) {
					Form.ChangeStatus(PInvoke.WorkerStatus.NoWorkToDo);
					Form.SelectFirstResult();
				}
			}
			catch (PInvokeServiceException ex) {
				Form.ShowStatus(ex.Message);
			}
			catch (Exception ex) {
				try {
					EventLog.WriteEntry("PInvoke.net", 
					                    "Exception getting search results: " + ex.Message + 
					                    ex.StackTrace, EventLogEntryType.Error);
					MessageBox.Show(String.Format("There was a problem retrieving search results:  {0}", ex.Message),
					                "PInvoke.net", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				catch {
					// The application that's embedding me may not have adequate permission to write
					// to the EventLog, so revert to MessageBox instead.
					MessageBox.Show("Exception getting search results: " + ex.Message + "\n\n" + 
					             	ex.StackTrace, "PInvoke.net",
					                MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				Form.ChangeStatus(PInvoke.WorkerStatus.Error);
			}
		}
	}

	/// <summary>
	/// Same pattern as SearchFunction2: set the status, run GetSignature on a pool thread, then
	/// finish in FinishGetSignaturesAsync.
	/// </summary>
	public static void LoadSignatures(String function, String module, Language language) 
	{
		Form.ChangeStatus(PInvoke.WorkerStatus.LookingUpSignatures);
		SignatureQuery w = new SignatureQuery(GetSignature);
		w.BeginInvoke(function, module, language, new AsyncCallback(FinishGetSignaturesAsync), null);	
	}
	
	private static SignatureResult GetSignature(String function, String module, Language language) 
	{
		PInvoke.SignatureInfo[] info = null;
		try {
			info = PInvokePinvokeService.GetResultsForFunction(function, module);
		}
		catch (System.Web.Services.Protocols.SoapException se) {
			if (se.Detail != null) {
				throw new PInvokeServiceException(se.Detail);
			}
			else {
				throw;
			}
		}
		// Groups signatures by module name. For example, signatures from modules A, B, A give two
		// entries: A with two signatures and B with one. Hashtable order is unspecified, so module
		// order may differ from the service's order.
		Hashtable modules = new Hashtable();
		foreach (PInvoke.SignatureInfo s in info) {
			if (!modules.ContainsKey(s.Module)) {
				modules.Add(s.Module, new ModuleSignatures(s.Module));
			}
			ModuleSignatures m = (ModuleSignatures)modules[s.Module];
			m.AddSignature(s);
		}
		ModuleSignatures[] mNames = (ModuleSignatures[])(new System.Collections.ArrayList(modules.Values)).ToArray(typeof(ModuleSignatures));
		
		return new SignatureResult(mNames, language);
	}
	
	private static void FinishGetSignaturesAsync(IAsyncResult asyncResult) 
	{
		// Same UI-thread marshaling as FinishSearchFunctionAsync.
		if (Form.InvokeRequired) {
			FunctionResult d = new FunctionResult(FinishGetSignaturesAsync);
			Form.Invoke(d, new object[]{ asyncResult });
		}
		else {
			AsyncResult ar = (AsyncResult)asyncResult;
			SignatureQuery w = (SignatureQuery)ar.AsyncDelegate;
			try {
				SignatureResult sigs = w.EndInvoke(asyncResult);
				string summary = null;
				string alternateManagedClass = null;
				string alternateManagedClassURL = null;
				// Takes the first non-null summary and the first non-null alternative managed API,
				// scanning modules in order. The URL comes from the same signature as the
				// alternative. Once both are found, later modules are skipped. Pipe characters in
				// the alternative become line breaks.
				foreach (ModuleSignatures m in sigs.Modules) {
					if (summary == null || alternateManagedClass == null) {
						foreach (PInvoke.SignatureInfo s in m.Signatures) {
							if (summary == null && s.Summary != null) {
								summary = s.Summary;
							}
							if (alternateManagedClass == null && s.AlternativeManagedAPI != null) {
								alternateManagedClass = s.AlternativeManagedAPI.Replace('|', '\n');
								alternateManagedClassURL = s.Url;
							}
						}
					}
				}
				// Modules are filtered to the requested language before display. includeOther is
				// true only when the language is All or Other.
				InsertSignatures(FilterModuleNamesByLanguage(sigs.Modules, sigs.Language), summary, alternateManagedClass, alternateManagedClassURL, sigs.Language == Language.All || sigs.Language == Language.Other);
				Form.ChangeStatus(PInvoke.WorkerStatus.NoWorkToDo);
			}
			catch (PInvokeServiceException ex) {
				Form.ShowStatus(ex.Message);
				Form.ChangeStatus(PInvoke.WorkerStatus.Error);
			}
			catch (Exception ex) {
				try {
					EventLog.WriteEntry("PInvoke.net", 
					                    "Exception getting signatures: " + ex.Message + 
					                    "\n\n" + ex.StackTrace, EventLogEntryType.Error);
					MessageBox.Show(String.Format("There was a problem retrieving signatures:  {0}", ex.Message),
					                "PInvoke.net", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				catch {
					// The application that's embedding me may not have adequate permission to write
					// to the EventLog, so revert to MessageBox instead.
					MessageBox.Show("Exception getting signatures: " + ex.Message + "\n\n" + 
					             	ex.StackTrace, "PInvoke.net",
					                MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
				Form.ChangeStatus(PInvoke.WorkerStatus.Error);
			}
		}
	}
	
	public static void SetLanguage(Language language) 
	{
	}

	private static void InsertSignatures(ModuleSignatures[] modules, string summary, string alternateManagedClass, string url, Boolean includeOther) 
	{
		Form.ShowSignatures(modules, summary, alternateManagedClass, url, includeOther);
	}
	
	/// <summary>
	/// A module is kept only if its filtered copy still has signatures. For example, a module with
	/// only VB signatures drops out of a C# lookup.
	/// </summary>
	private static ModuleSignatures[] FilterModuleNamesByLanguage(ModuleSignatures[] modules, Language language) 
	{
		ArrayList a = new ArrayList();
		foreach (ModuleSignatures mn in modules) {
			ModuleSignatures filtered = mn.FilterByLanguage(language);
			if (filtered.SignatureCount > 0) {
				a.Add(filtered);
			}
		}
		return (ModuleSignatures[])a.ToArray(typeof(ModuleSignatures));
	}

	/// <summary>
	/// Runs SaveWorkspace on a pool thread. FinishSaveWorkspaceAsync ends the call.
	/// </summary>
	public static void SubmitContent(string function, string content, Language language) 
	{
		// We currently don't save workspaces with this add-in.
		ContentSaver w = new ContentSaver(SaveWorkspace);
		w.BeginInvoke(function, content, language, new AsyncCallback(FinishSaveWorkspaceAsync), null);
	}

	/// <summary>
	/// Matches case-insensitively through ToLower, so language must not be null. Both "vb" and
	/// "vb.net" map to VB, and any text not listed maps to Other.
	/// </summary>
	public static Language ParseLanguage(string language) 
	{
		switch (language.ToLower()) {
			case "all languages":
				return Language.All;
			case "c#":
				return Language.CSharp;
			case "vb":
			case "vb.net":
				return Language.VB;
			default:
				return Language.Other;
		}
	}

    /// <summary>
    /// Discovers the active programming language for the current Text Editor within Visual Studio.
    /// </summary>
	public static Language DetectLanguage() 
	{
		// With no DTE or no active document, the result is Other. Each language is matched both by
		// its GUID string and by its short name.
		if (Dte == null || Dte.ActiveDocument == null) {
			return Language.Other;
		}
		else {
			TextDocument textDocument = Dte.ActiveDocument.Object("TextDocument") as TextDocument;
			if (textDocument != null) {
				switch (textDocument.Language) {
					case "{B5E9BD34-6D3E-4B5D-925E-8A43B79820B4}":
					case "CSharp":
						return Language.CSharp;
					case "{B5E9BD33-6D3E-4B5D-925E-8A43B79820B4}":
					case "Basic":
						return Language.VB;
					default:
						return Language.Other;
				}
					
			}
			else {
				return Language.Other;
			}
		}
	}

	/// <summary>
	/// EndInvoke completes the async call, and any exception from SaveWorkspace is rethrown here on
	/// the pool thread.
	/// </summary>
	private static void FinishSaveWorkspaceAsync(IAsyncResult asyncResult) 
	{
		AsyncResult ar = (AsyncResult)asyncResult;
		ContentSaver w = (ContentSaver)ar.AsyncDelegate;
		w.EndInvoke(asyncResult);
	}

	private static void SaveWorkspace(string function, string content, Language language) 
	{
	}
	
	public static void OpenUrl(string url) 
	{
		// Mono cannot start a URL as a process, so on Unix the desktop's opener is asked instead.
		if (Environment.OSVersion.Platform == PlatformID.Unix) {
			System.Diagnostics.Process.Start("xdg-open", url);
		}
		else {
			System.Diagnostics.Process.Start(url);
		}
	}
	
	/// <summary>
	/// Without a DTE, the signature is only shown in a message box. Pipe characters are turned into
	/// line breaks, and CollapseToEnd leaves the caret after the inserted text.
	/// </summary>
	public static void InsertSignature(PInvoke.SignatureInfo sig)
	{
		if (SearchController.Dte == null) {
			MessageBox.Show("Insert signature:\n\n" + sig.Signature.Replace('|', '\n'));
			return;
		}
		EnvDTE.TextDocument doc = null;
		// Each link is checked before the next is dereferenced, so a missing window, selection or
		// document leaves doc null, and the warning below is shown instead.
		if (SearchController.Dte.ActiveWindow != null &&
		    SearchController.Dte.ActiveWindow.Selection != null &&
		    SearchController.Dte.ActiveDocument != null) {
			doc = SearchController.Dte.ActiveDocument.Object("TextDocument") as EnvDTE.TextDocument;
		}
		if (doc == null || doc.Selection == null) {
			MessageBox.Show("Cannot insert signature - no active text document", 
			                "PInvoke.net", MessageBoxButtons.OK, MessageBoxIcon.Warning);
			return;
		}
		doc.Selection.Insert(sig.Signature.Replace('|', '\n'), (int)vsInsertFlags.vsInsertFlagsCollapseToEnd);
	}
	
	/// <summary>
	/// Cache for WebServiceUrl, filled on its first read.
	/// </summary>
	static string _url;
	
	/// <summary>
	/// Reads a value from an HKLM registry key. It falls back to the default URL when the key or
	/// the value is missing, or when the read throws, for example on denied access. The result is
	/// cached, so later registry changes are not seen.
	/// </summary>
	static string WebServiceUrl {
		get {
			if (_url == null) {
				try {
					// Examine first, in HKLM, if you're using a newer version of this add-in,
					// explicitly instructing your add-in to point at a web service URL.
					RegistryKey zalrilioHklmKey = Registry.LocalMachine.OpenSubKey(@"Software\ZalriLio\pInvoke.net", false);
					if (zalrilioHklmKey != null) {
						_url = zalrilioHklmKey.GetValue("WebServiceURL", "http://www.pinvoke.net/pinvokeservice.asmx").ToString();
						zalrilioHklmKey.Close();
					}
					else {
						_url = "http://www.pinvoke.net/pinvokeservice.asmx";
					}
				}
				catch { 
					_url = "http://www.pinvoke.net/pinvokeservice.asmx";
				}
			}
			return _url;
		}
	}
	
	/// <summary>
	/// Blocks until initialization has finished or failed. Both shown callers run on pool threads,
	/// so the UI thread does not wait here.
	/// </summary>
	static PInvoke.PInvokeService PInvokePinvokeService {
		get {
			_pinvokeServiceIsReady.WaitOne();
			return _pinvokeService;
		}
	}

	/// <summary>
	/// These delegates exist for BeginInvoke and EndInvoke. Each completion callback casts
	/// AsyncResult.AsyncDelegate back to its type.
	/// </summary>
	private delegate SignatureResult SignatureQuery(string function, string module, Language language);
	private delegate void ContentSaver(string function, string content, Language language);
	private delegate ModuleGroup[] FunctionSearchQuery(string search);
	private delegate void ServiceInitializer();
	private delegate void SearchCompletedHandler(IAsyncResult result);
	private delegate void FunctionResult(IAsyncResult result);
}
