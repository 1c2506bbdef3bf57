/*
 * Data shapes exchanged with the signature web service, each tagged with XmlType so the XML
 * serializer matches the service's namespace. WikiVersion carries the add-in's own version with
 * each search, FunctionInfo holds one search hit as a module and function pair, and SignatureInfo
 * holds one signature with its metadata.
 */
using System;
using System.Xml.Serialization;
namespace PInvokeDotNetAddIn.PInvoke
{
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pinvoke.net/webservices/")]
	public class WikiVersion {
		
		public int Major;
        
		public int Minor;
        
		public int Build;
        
		public int Revision;
	}

	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pinvoke.net/webservices/")]
	public class SignatureInfo {
        
		public string Signature;
        
		public string Language;
        
		public string LastAuthor;
        
		public System.DateTime LastModified;
        
		public string Module;
        
		public string Url;

		public string AlternativeManagedAPI;

		public string Summary;

		public string SignatureComments;
	}

	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.pinvoke.net/webservices/")]
	public class FunctionInfo {
        
		public string Module;
        
		public string Function;
    }
}
