/*
 * Sits between the insert form and the signature web service, running each request on a
 * thread-pool thread through delegate BeginInvoke and delivering results to the form on its UI
 * thread. The static constructor starts creating the service proxy in the background, and every
 * service call goes through the Service property, which waits until that proxy exists. A search
 * runs SearchFunctions, and FunctionSearchCallback then writes the grouped hits to
 * InsertForm.Singleton. Choosing a hit runs GetSignatures, whose callback filters the results by
 * language and displays them. Service faults that carry detail appear as plain messages, while
 * other errors are written to the event log, with a message box as the fallback when logging
 * fails.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using EnvDTE;
using PInvokeDotNetAddIn;
using PInvokeDotNetAddIn.PInvoke;
using System.Reflection;
using System.Web.Services.Protocols;
using Microsoft.Win32;
using System.Diagnostics;
using System.Threading;
using System.CodeDom.Compiler;
using System.Security.Policy;
using System.Runtime.Remoting.Messaging;

sealed class SearchService {
	/// <summary>
	/// Registry location under the local machine hive whose value can override the default service
	/// address. ServiceURL reads it once.
	/// </summary>
	private const String WEB_SERVICE_URL_REG_KEY = @"Software\ZalriLio\pInvoke.net";
	private const String WEB_SERVICE_URL_REG_VALUE = "WebServiceURL";
	private const String WEB_SERVICE_URL_DEFAULT_VALUE = "http://www.pinvoke.net/pinvokeservice.asmx";

	/// <summary>
	/// Starts unsignalled and is set after the proxy is created, which releases every caller
	/// waiting in the Service property.
	/// </summary>
	private static ManualResetEvent serviceFinishedLoading = new ManualResetEvent(false);
	private static PInvokeService _service;
	private static DTE _dte = null;
	/// <summary>
	/// Filled from this assembly's version and sent with every function search.
	/// </summary>
	private static WikiVersion wikiVersion;
	private static string _serviceUrl = null;

	static SearchService() {
		// Proxy creation is queued before the version is filled in, so it may run alongside the
		// rest of this constructor. InitializeService does not read wikiVersion.
		InitializeDelegate initialize = new InitializeDelegate(InitializeService);
		initialize.BeginInvoke(new AsyncCallback(InitializationCallback), null);

		wikiVersion = new WikiVersion();
		Version version = Assembly.GetExecutingAssembly().GetName().Version;
		wikiVersion.Major = version.Major;
		wikiVersion.Minor = version.Minor;
		wikiVersion.Revision = version.Revision;
		wikiVersion.Build = version.Build;
	}

	public static DTE Automation {
		get { return _dte; }
		set { _dte = value; }
	}

	public static InsertForm InsertForm {
		get { return InsertForm.Singleton; }
	}

	private static void InitializeService() {
		_service = new PInvokeService();
		// The URL is assigned before the event is set, so callers released by the event always get
		// the configured address.
		_service.Url = ServiceURL;
		serviceFinishedLoading.Set();
	}

	private static void InitializationCallback(IAsyncResult result) {
		try {
			// EndInvoke rethrows any exception raised inside InitializeService, which is why it
			// sits inside the try.
			InitializeDelegate del = (InitializeDelegate)((AsyncResult)result).AsyncDelegate;
			del.EndInvoke(result);
		} catch (Exception ex) {
			try {
				EventLog.WriteEntry("PInvoke.net", "Exception getting search results: " + ex.Message + ex.StackTrace, EventLogEntryType.Error);
			} catch {
				MessageBox.Show("Exception initializing service: " + ex.Message + "\n\n" + ex.StackTrace, 
				                "PInvoke.net",
                                MessageBoxButtons.OK,
		                        MessageBoxIcon.Warning);
			}
			serviceFinishedLoading.Set();
		}
	}

	public static void BeginFunctionSearch(string search) {
		// A null or empty query clears the list without contacting the service.
		if (search == null || search == String.Empty) {
			InsertForm.Singleton.SearchResultsClear();
			return;
		}
		InsertForm.Singleton.StatusOn(State.Working);
		SearchFunctionsDelegate handler = new SearchFunctionsDelegate(SearchFunctions);
		handler.BeginInvoke(search, new AsyncCallback(FunctionSearchCallback), null);
	}

	private static ModuleGroup[] SearchFunctions(string search) {
		try {
			FunctionInfo[] results = Service.SearchFunction(search, wikiVersion);
			return ModuleGroup.GroupByModule(results);
		} catch (SoapException ex) {
			// A SOAP fault with a detail element becomes a PInvokeServiceException, which the
			// callback shows as a plain message. Faults without detail are rethrown unchanged and
			// take the generic error path.
			if (ex.Detail != null)
				throw new PInvokeServiceException(ex.Detail);
			throw;
		}
	}

	private static void FunctionSearchCallback(IAsyncResult result) {
		// The callback arrives on a pool thread, so it calls itself again through Invoke on the
		// form's thread. FunctionGroup serves only as a delegate type with the matching signature.
		if (InsertForm.Singleton.InvokeRequired) {
			InsertForm.Singleton.Invoke(new FunctionGroup(FunctionSearchCallback), new Object[] { result });
			return;
		}
		AsyncResult aResult = (AsyncResult)result;
		try {
			// EndInvoke either returns the grouped hits or rethrows whatever SearchFunctions threw
			// on the worker thread.
			ModuleGroup[] entries = ((SearchFunctionsDelegate)aResult.AsyncDelegate).EndInvoke(result);
			InsertForm.Singleton.SearchResultsWrite(entries);
			InsertForm.Singleton.StatusOn(State.WorkComplete);
			// With zero hits the list is still rewritten, but no selection
			// follows.
			if (entries.Length > 0) {
				InsertForm.Singleton.SelectModuleFunction();
			}
		} catch (PInvokeServiceException ex) {
			InsertForm.Singleton.ShowMessageBox(ex.Message);
		} catch (Exception ex) {
			try {
				EventLog.WriteEntry("PInvoke.net", "Exception getting search results: " + ex.Message + ex.StackTrace, EventLogEntryType.Error);
				// The error is logged first. If writing to the event log throws, the inner catch
				// shows a fuller message that includes the stack trace.
				MessageBox.Show(
                    String.Format("There was a problem retrieving search results:  {0}", ex.Message),
                    "PInvoke.net",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
			} catch {
				MessageBox.Show("Exception getting search results: " + ex.Message + "\n\n" + ex.StackTrace,
                                 "PInvoke.net",
                                 MessageBoxButtons.OK,
		                         MessageBoxIcon.Warning);
			}
			InsertForm.Singleton.StatusOn(State.Error);
		}
	}

	public static void BeginSignatureSearch(string function, string module, Language language) {
		InsertForm.Singleton.StatusOn(State.InProgress);
		GetSignaturesDelegate search = new GetSignaturesDelegate(GetSignatures);
		search.BeginInvoke(function, module, language, new AsyncCallback(FunctionAndModuleCallback), null);
	}

	private static SignatureBundle GetSignatures(string function, string module, Language language) {
		SignatureInfo[] results = null;
		try {
			results = Service.GetResultsForFunction(function, module);
		} catch (SoapException ex) {
			if (ex.Detail != null)
				throw new PInvokeServiceException(ex.Detail);
			throw;
		}
		// Signatures are bucketed by module name. For example, results from modules A, B, A give
		// two ModuleSignatures, with A holding two entries. Because they come from a Hashtable,
		// the modules are returned in no fixed order.
		Hashtable signatureList = new Hashtable();
		foreach (SignatureInfo info in results) {
			if (!signatureList.ContainsKey(info.Module)) {
				signatureList.Add(info.Module, new ModuleSignatures(info.Module));
			}
			ModuleSignatures tList = (ModuleSignatures)signatureList[info.Module];
			tList.AddSignature(info);
		}
		return new SignatureBundle((ModuleSignatures[])new ArrayList(signatureList.Values).ToArray(typeof(ModuleSignatures)), language);
	}

	private static void FunctionAndModuleCallback(IAsyncResult result) {
		// Uses the same thread marshalling as the function search. ServiceFaultException is only a
		// delegate type with this callback's signature.
		if (InsertForm.Singleton.InvokeRequired) {
			InsertForm.Singleton.Invoke(new ServiceFaultException(FunctionAndModuleCallback), new Object[] { result });
			return;
		}
		AsyncResult aResult = (AsyncResult)result;
		GetSignaturesDelegate del = (GetSignaturesDelegate)aResult.AsyncDelegate;
		try {
			SignatureBundle resultsAndLanguage = del.EndInvoke(result);
			string sum = null;
			string made = null;
			string url = null;
			foreach (ModuleSignatures module in resultsAndLanguage.Modules) {
				// The summary and the alternative API are each taken from the first signature that
				// supplies them, scanning modules in order. Once both are found, the remaining
				// modules are skipped.
				if (sum == null || made == null) {
					foreach (SignatureInfo info in module.GetSignatureInfoCollection()) {
						if (sum == null && info.Summary != null) {
							sum = info.Summary;
						}
						if (made == null && info.AlternativeManagedAPI != null) {
							// The service uses '|' as a line separator here and in signatures. The
							// URL comes from the same entry as the alternative API text.
							made = info.AlternativeManagedAPI.Replace('|', '\n');
							url = info.Url;
						}
					}
				}
			}
			// The VB column is requested only when all languages or an unrecognised language was
			// asked for.
			DisplayResults(CreateModuleArray(resultsAndLanguage.Modules, resultsAndLanguage.Language), sum, made, url, resultsAndLanguage.Language == Language.All || resultsAndLanguage.Language == Language.Other);
			InsertForm.Singleton.StatusOn(State.WorkComplete);
		} catch (PInvokeServiceException ex) {
			InsertForm.Singleton.ShowMessageBox(ex.Message);
			InsertForm.Singleton.StatusOn(State.Error);
		} catch (Exception ex) {
			try {
				EventLog.WriteEntry("PInvoke.net", "Exception getting signatures: " + ex.Message + "\n\n" + ex.StackTrace, EventLogEntryType.Error);
				MessageBox.Show(
                    String.Format("There was a problem retrieving signatures:  {0}", ex.Message),
                    "PInvoke.net",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
			} catch {
				MessageBox.Show("Exception getting signatures: " + ex.Message + "\n\n" + ex.StackTrace, 
                                "PInvoke.net",
								MessageBoxButtons.OK,
		                        MessageBoxIcon.Warning);
			}
			InsertForm.Singleton.StatusOn(State.Error);
		}
	}
	public static void HandleLanguageChanged(Language language) {}

	public static void BeginInsertSignature(string function, string content, Language language) {
		InsertSignatureDelegate search = new InsertSignatureDelegate(InsertSignatureText);
		search.BeginInvoke(function, content, language, new AsyncCallback(BorrowCodeCallback), null);
	}

	private static void InsertSignatureText(string function, string content, Language language) {}

	private static void BorrowCodeCallback(IAsyncResult result) {
		AsyncResult aResult = (AsyncResult)result;
		InsertSignatureDelegate del = (InsertSignatureDelegate)aResult.AsyncDelegate;
		del.EndInvoke(result);
	}

	public static Language ParseLanguage(string value) {
		// Matching ignores case. For example, "VB.NET" lowercases to vb.net and yields VB, and any
		// unmatched value gives Other.
		switch (value.ToLower()) {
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

	public static Language GetActiveLanguage() {
		// Each missing piece (no automation root, no active document, or a document that is not a
		// text document) yields Other.
		if (_dte == null) return Language.Other;
		if (_dte.ActiveDocument == null) return Language.Other;
		TextDocument document = _dte.ActiveDocument.Object("TextDocument") as TextDocument;
		if (document == null) return Language.Other;
		// Each language is recognised by either of two identifiers that the text document may
		// report.
		switch (document.Language) {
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

	public static void OpenUrl(string url) {
		Process.Start(url);
	}

	public static void InsertSignature(SignatureInfo signatureInfo) {
		// Without an automation root, the signature is only shown in a message box, with '|'
		// turned into line breaks.
		if (Automation == null) {
			MessageBox.Show("Insert signature:\n\n" + signatureInfo.Signature.Replace('|', '\n'));
			return;
		}
		TextDocument document = null;
		// The document is fetched only when the active window, its selection and the active
		// document all exist, which matches the check in the insert command's status.
		if (_dte.ActiveWindow != null && _dte.ActiveWindow.Selection != null && _dte.ActiveDocument != null) {
			document = _dte.ActiveDocument.Object("TextDocument") as TextDocument;
		}
		if (document == null || document.Selection == null) {
			MessageBox.Show("Cannot insert signature - no active text document",
                             "PInvoke.net",
                             MessageBoxButtons.OK,
		                     MessageBoxIcon.Warning);
			return;
		}
		// CollapseToEnd leaves the caret after the inserted text, so a second insert follows the
		// first instead of replacing it.
		document.Selection.Insert(signatureInfo.Signature.Replace('|', '\n'), (int)vsInsertFlags.vsInsertFlagsCollapseToEnd);
	}

	private static string ServiceURL {
		get {
			// Read on first use and cached for the rest of the session. A registry value, when
			// present, replaces the default address.
			if (_serviceUrl == null) {
				try {
					RegistryKey key = Registry.LocalMachine.OpenSubKey(WEB_SERVICE_URL_REG_KEY, false);
					if (key != null) {
						_serviceUrl = key.GetValue(WEB_SERVICE_URL_REG_VALUE, WEB_SERVICE_URL_DEFAULT_VALUE).ToString();
						key.Close();
					}
					else
						_serviceUrl = key.GetValue(WEB_SERVICE_URL_REG_VALUE, WEB_SERVICE_URL_DEFAULT_VALUE).ToString();
				} catch {
					// Any failure while reading falls back to the default address.
					_serviceUrl = "http://www.pinvoke.net/pinvokeservice.asmx";
				}
			}
			return _serviceUrl;
		}
	}
	
	private static PInvokeService Service {
		get {
			// Blocks until InitializeService sets the event. It is called only from the worker
			// methods run through BeginInvoke, so the UI thread never waits here.
			serviceFinishedLoading.WaitOne();
			return _service;
		}
	}

	private static void DisplayResults(ModuleSignatures[] signatureModules, string summary, string managedAPI, string infoURL, bool showVBColumn) {
		InsertForm.Singleton.DisplayModuleResults(signatureModules, summary, managedAPI, infoURL, showVBColumn);
	}

	/// <summary>
	/// Each module is narrowed to the requested language, and modules left with no columns are
	/// dropped, so a module without signatures in that language disappears from the display.
	/// </summary>
	private static ModuleSignatures[] CreateModuleArray(ModuleSignatures[] input, Language language) {
		ArrayList outcome = new ArrayList();
		foreach (ModuleSignatures module in input) {
			ModuleSignatures result = module.FilterByLanguage(language);
			if (result.ColumnCount() > 0) {
				outcome.Add(result);
			}
		}
		return (ModuleSignatures[])outcome.ToArray(typeof(ModuleSignatures));
	}

	/// <summary>
	/// These delegates exist for BeginInvoke and EndInvoke on pool threads, and for Invoke back
	/// onto the form.
	/// </summary>
	private delegate SignatureBundle GetSignaturesDelegate(string function, string module, Language language);
	private delegate void InsertSignatureDelegate(string function, string content, Language language);
	private delegate ModuleGroup[] SearchFunctionsDelegate(string search);
	private delegate void InitializeDelegate();
	private delegate void FunctionGroup(IAsyncResult result);
	private delegate void ServiceFaultException(IAsyncResult result);
}

/// <summary>
/// Lets GetSignatures return both the modules and the requested language as one value, since
/// EndInvoke yields a single result.
/// </summary>
struct SignatureBundle {
	public ModuleSignatures[] Modules;
	public Language Language;

	public SignatureBundle(ModuleSignatures[] modules, Language language) {
		Modules = modules;
		Language = language;
	}
}
