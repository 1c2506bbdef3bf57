/*
 * Stand-in for the signature web service the add-in calls (not the real service): a small SOAP
 * server on 127.0.0.1 (HttpListener) that answers SearchFunction and GetResultsForFunction from
 * the functions and signatures in signatures.xml. Requests and answers are document/literal SOAP
 * 1.1 in the service's namespace; a request it cannot answer gets an HTTP 500 SOAP fault whose
 * detail holds a message and a type (the names of PInvokeServiceExceptionType).
 *
 * Run: mono PInvokeService.exe [port] [data file]   (port 8731 by default)
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;

namespace PInvokeService
{
	/// <summary>
	/// The data file is read once, in the constructor, and requests are answered one at a time on a
	/// single background thread, so edits to the file need a restart and a slow request holds up
	/// the rest.
	/// </summary>
	public class SignatureServer
	{
		const string c_Namespace = "http://www.pinvoke.net/webservices/";
		const string c_Soap = "http://schemas.xmlsoap.org/soap/envelope/";

		XmlDocument m_data = new XmlDocument();
		HttpListener m_listener;
		string m_url;

		public SignatureServer(string dataFile)
		{
			m_data.Load(dataFile);
		}

		/// <summary>The address the add-in's WebServiceURL setting points at.</summary>
		public string Url { get { return m_url; } }

		public void Start(int port)
		{
			m_url = "http://127.0.0.1:" + port + "/pinvokeservice.asmx";
			m_listener = new HttpListener();
			m_listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			m_listener.Start();
			Thread t = new Thread(new ThreadStart(Serve));
			t.IsBackground = true;
			t.Start();
		}

		public void Stop()
		{
			m_listener.Close();
		}

		void Serve()
		{
			while (m_listener.IsListening) {
				HttpListenerContext context;
				try {
					context = m_listener.GetContext();
				}
				catch (Exception) {
					return;
				}
				Answer(context);
			}
		}

		void Answer(HttpListenerContext context)
		{
			StringWriter body = new StringWriter();
			XmlTextWriter w = new XmlTextWriter(body);
			int status = 200;
			w.WriteStartElement("soap", "Envelope", c_Soap);
			w.WriteStartElement("soap", "Body", c_Soap);
			try {
				XmlDocument request = new XmlDocument();
				request.Load(context.Request.InputStream);
				XmlNamespaceManager ns = new XmlNamespaceManager(request.NameTable);
				ns.AddNamespace("soap", c_Soap);
				XmlElement call = request.SelectSingleNode("/soap:Envelope/soap:Body/*", ns) as XmlElement;
				if (call == null || call.NamespaceURI != c_Namespace) {
					throw new ServiceFault("The request holds no call of this service.", "Unknown");
				}
				w.WriteStartElement(call.LocalName + "Response", c_Namespace);
				w.WriteStartElement(call.LocalName + "Result", c_Namespace);
				if (call.LocalName == "SearchFunction") {
					SearchFunction(w, Parameter(call, "functionName"));
				}
				else if (call.LocalName == "GetResultsForFunction") {
					GetResultsForFunction(w, Parameter(call, "functionName"), Parameter(call, "moduleName"));
				}
				else {
					throw new ServiceFault("The service has no method " + call.LocalName + ".", "Unknown");
				}
				w.WriteEndElement();
				w.WriteEndElement();
			}
			catch (Exception ex) {
				ServiceFault fault = ex as ServiceFault;
				status = 500;
				body = new StringWriter();
				w = new XmlTextWriter(body);
				w.WriteStartElement("soap", "Envelope", c_Soap);
				w.WriteStartElement("soap", "Body", c_Soap);
				w.WriteStartElement("soap", "Fault", c_Soap);
				w.WriteElementString("faultcode", fault != null ? "soap:Client" : "soap:Server");
				w.WriteElementString("faultstring", ex.Message);
				w.WriteStartElement("detail");
				w.WriteElementString("message", ex.Message);
				w.WriteElementString("type", fault != null ? fault.Type : "Unknown");
				w.WriteEndElement();
				w.WriteEndElement();
			}
			w.WriteEndElement();
			w.WriteEndElement();
			w.Flush();
			byte[] bytes = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?>" + body.ToString());
			context.Response.StatusCode = status;
			context.Response.ContentType = "text/xml; charset=utf-8";
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.OutputStream.Close();
		}

		static string Parameter(XmlElement call, string name)
		{
			XmlElement e = call[name, c_Namespace];
			return e == null ? "" : e.InnerText.Trim();
		}

		/// <summary>Functions whose name contains the term, or all functions of the module the term names (".dll" may follow).</summary>
		void SearchFunction(XmlWriter w, string term)
		{
			if (term.Length == 0) {
				throw new ServiceFault("No function name was given.", "NoFunctionSpecified");
			}
			string lower = term.ToLower();
			if (lower.EndsWith(".dll")) {
				lower = lower.Substring(0, lower.Length - 4);
			}
			foreach (XmlElement f in m_data.DocumentElement.SelectNodes("function")) {
				if (f.GetAttribute("name").ToLower().IndexOf(lower) >= 0 || f.GetAttribute("module").ToLower() == lower) {
					w.WriteStartElement("FunctionInfo", c_Namespace);
					w.WriteElementString("Module", c_Namespace, f.GetAttribute("module"));
					w.WriteElementString("Function", c_Namespace, f.GetAttribute("name"));
					w.WriteEndElement();
				}
			}
		}

		/// <summary>Every signature of the function in the module (in any module when none is named).</summary>
		void GetResultsForFunction(XmlWriter w, string function, string module)
		{
			if (function.Length == 0) {
				throw new ServiceFault("No function name was given.", "NoFunctionSpecified");
			}
			ArrayList found = new ArrayList();
			bool moduleKnown = module.Length == 0;
			foreach (XmlElement f in m_data.DocumentElement.SelectNodes("function")) {
				bool inModule = module.Length == 0 || String.Compare(f.GetAttribute("module"), module, true) == 0;
				moduleKnown |= inModule;
				if (inModule && String.Compare(f.GetAttribute("name"), function, true) == 0) {
					found.Add(f);
				}
			}
			if (!moduleKnown) {
				throw new ServiceFault("There is no module " + module + ".", "ModuleNotFound");
			}
			if (found.Count == 0) {
				throw new ServiceFault("There is no function " + function + (module.Length > 0 ? " in " + module : "") + ".", "FunctionNotFound");
			}
			int signatures = 0;
			foreach (XmlElement f in found) {
				foreach (XmlElement s in f.SelectNodes("signature")) {
					w.WriteStartElement("SignatureInfo", c_Namespace);
					w.WriteElementString("Signature", c_Namespace, s.InnerText);
					w.WriteElementString("Language", c_Namespace, s.GetAttribute("language"));
					w.WriteElementString("LastAuthor", c_Namespace, s.GetAttribute("author"));
					w.WriteElementString("LastModified", c_Namespace, s.GetAttribute("modified"));
					w.WriteElementString("Module", c_Namespace, f.GetAttribute("module"));
					w.WriteElementString("Url", c_Namespace, m_data.DocumentElement.GetAttribute("url") + f.GetAttribute("module") + "." + f.GetAttribute("name"));
					if (f["alternative"] != null) {
						w.WriteElementString("AlternativeManagedAPI", c_Namespace, f["alternative"].InnerText);
					}
					if (f["summary"] != null) {
						w.WriteElementString("Summary", c_Namespace, f["summary"].InnerText);
					}
					w.WriteEndElement();
					signatures++;
				}
			}
			if (signatures == 0) {
				throw new ServiceFault("The function " + function + " has no signatures yet.", "FunctionFoundButNoSignatures");
			}
		}

		class ServiceFault : Exception
		{
			public string Type;

			public ServiceFault(string message, string type) : base(message)
			{
				Type = type;
			}
		}

		static void Main(string[] args)
		{
			string data = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "signatures.xml");
			SignatureServer server = new SignatureServer(data);
			server.Start(args.Length > 0 ? Int32.Parse(args[0]) : 8731);
			Console.WriteLine("Signature service stand-in at " + server.Url + " (Ctrl+C stops it)");
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
