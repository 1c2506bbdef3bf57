/*
 * An exception that carries a message and a category from PInvokeServiceExceptionType. It can be
 * built from, and written back to, an XML detail element with message and type children. The XML
 * constructor parses the type by enum name and falls back to Unknown; ToXmlDetail writes the same
 * two elements, so a round trip keeps both values.
 */
using System;

using System.Xml;

using FlexWiki.Web.Services;

internal sealed class PInvokeServiceException : Exception
{
    private string m_message;
    private PInvokeServiceExceptionType m_type;
    /// <summary>
    /// Calls the base constructor with no message, which works only because Message is overridden;
    /// a missing message child throws NullReferenceException here.
    /// </summary>
    public PInvokeServiceException(XmlNode exceptionDetail) 
    {
        m_message = exceptionDetail["message"].InnerText;
        try
        {
            // Enum.Parse is case-sensitive. A missing type child throws NullReferenceException and
            // an unrecognised name throws ArgumentException; both are caught and become Unknown.
            m_type = (PInvokeServiceExceptionType)Enum.Parse(typeof(PInvokeServiceExceptionType), 
                exceptionDetail["type"].InnerText);
        }
        catch(Exception)
        {
            m_type = PInvokeServiceExceptionType.Unknown;
        }
    }

    public PInvokeServiceException(string message) :
        this(message, PInvokeServiceExceptionType.Unknown)
    {
    }

    /// <summary>
    /// Message returns null for this instance, not the base class's default text.
    /// </summary>
    public PInvokeServiceException() :
        this(null, PInvokeServiceExceptionType.Unknown)
    {
    }

    public PInvokeServiceException(PInvokeServiceExceptionType type) :
        this(null, null, type)
    {
    }

    public PInvokeServiceException(string message, 
        PInvokeServiceExceptionType type) :
        this(message, null, type)
    {
    }

    public PInvokeServiceException(string message, 
        Exception innerException, PInvokeServiceExceptionType type) :
        base(message, innerException) 
    {
        m_message = message;
        m_type = type;
    }

    public override string Message
    {
        get
        {
            return m_message;
        }
    }

    public PInvokeServiceExceptionType ExceptionType
    {
        get
        {
            return m_type;
        }
    }
		
    /// <summary>
    /// Returns the whole XmlDocument as the node, with a detail root holding the message and the
    /// type name.
    /// </summary>
    internal XmlNode ToXmlDetail()
    {
        XmlDocument doc = new XmlDocument();
        doc.LoadXml("<detail><message></message><type></type></detail>");
        doc["detail"]["message"].InnerText = this.Message;
        doc["detail"]["type"].InnerText = this.ExceptionType.ToString();
        return doc;
    }
}
