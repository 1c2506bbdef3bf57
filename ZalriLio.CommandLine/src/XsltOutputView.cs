/*
 * Renders results through an XSL stylesheet. The constructor compiles the stylesheet once from the
 * given stream, and each ShowResults call gets an XML document from the exporter and transforms it
 * into the caller's writer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Xsl;
using System.Globalization;
using ZalriLio.ExceptionHunter.CommandLine.Strings;

internal sealed class XsltOutputView : IResultsView
{
    /// <summary>
    /// May be null; it only changes the name that ToString reports.
    /// </summary>
    readonly string filename;
    readonly private IXmlResultsExporter view;
    readonly XslCompiledTransform transform;

    /// <summary>
    /// Both the exporter and the stylesheet stream are required, and a stylesheet that fails to
    /// load makes the constructor throw.
    /// </summary>
    public XsltOutputView(string filename, IXmlResultsExporter xmlView, Stream xsltStream)
    {
        if (xmlView == null)
        {
            throw new ArgumentNullException("xmlView");
        }
        if (xsltStream == null)
        {
            throw new ArgumentNullException("xsltStream");
        }
        this.view = xmlView;
        this.filename = filename;
        this.transform = new XslCompiledTransform();
        using (XmlReader reader = XmlReader.Create(xsltStream))
        {
            this.transform.Load(reader);
        }
    }

    #region IResultsView Members

    public void AddedToController(IAnalysisController controller)
    {
    }

    public void RemovedFromController(IAnalysisController controller)
    {
    }

    public void ShowResults(IAnalysisController controller, IEnumerable<AnalysisResult> results, TextWriter outputStream)
    {
        XmlDocument document = view.XmlForResults(controller, results);
        // No stylesheet parameters are passed, so the stylesheet sees only the exported document.
        transform.Transform(document, new XsltArgumentList(), outputStream);
    }

    public override string ToString()
    {
        if (this.filename == null)
        {
            return string.Format(CultureInfo.InvariantCulture, 
                                 LogStrings.UnnamedXsltOutput);
        }
        return string.Format(CultureInfo.InvariantCulture, 
                             LogStrings.NamedXsltOutput, 
                             this.filename);
    }

    #endregion
}
