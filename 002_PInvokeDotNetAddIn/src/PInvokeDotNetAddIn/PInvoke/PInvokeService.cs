/*
 * The SOAP client of the signature web service. SearchController creates it, sets Url from the
 * registry (or the default address) and calls SearchFunction and GetResultsForFunction on worker
 * threads. Both calls are document/literal in the namespace of the data types beside it; a fault
 * comes back as a SoapException whose Detail holds the message and type that
 * PInvokeServiceException reads.
 */
using System;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;

namespace PInvokeDotNetAddIn.PInvoke
{
	[System.Web.Services.WebServiceBindingAttribute(Name="PInvokeServiceSoap", Namespace="http://www.pinvoke.net/webservices/")]
	public class PInvokeService : SoapHttpClientProtocol {

		public PInvokeService() {
			this.Url = "http://www.pinvoke.net/pinvokeservice.asmx";
		}

		[SoapDocumentMethodAttribute("http://www.pinvoke.net/webservices/SearchFunction", RequestNamespace="http://www.pinvoke.net/webservices/", ResponseNamespace="http://www.pinvoke.net/webservices/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		public FunctionInfo[] SearchFunction(string functionName, WikiVersion clientVersion) {
			object[] results = this.Invoke("SearchFunction", new object[] {functionName, clientVersion});
			return (FunctionInfo[])results[0];
		}

		[SoapDocumentMethodAttribute("http://www.pinvoke.net/webservices/GetResultsForFunction", RequestNamespace="http://www.pinvoke.net/webservices/", ResponseNamespace="http://www.pinvoke.net/webservices/", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
		public SignatureInfo[] GetResultsForFunction(string functionName, string moduleName) {
			object[] results = this.Invoke("GetResultsForFunction", new object[] {functionName, moduleName});
			return (SignatureInfo[])results[0];
		}
	}
}
