/*
 * Writes the results as indented XML to the writer the controller passes, using an
 * IXmlResultsExporter to build the document (XmlResultsBuilder unless one is given). A filename,
 * when set, is stored as a full path and used only to log the file being written and to name the
 * view in ToString.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using ZalriLio.ExceptionHunter.CommandLine.Strings;
using System;

internal class XmlOutputView : IResultsView
{
    private readonly IXmlResultsExporter view;
    private readonly string filename;

    public XmlOutputView()
    {
        view = new XmlResultsBuilder();
    }

    public XmlOutputView(IXmlResultsExporter xmlView)
    {
        if (xmlView == null)
        {
            // A null exporter is refused; the constructors that take none use XmlResultsBuilder.
            throw new ArgumentNullException("xmlView");
        }
        view = xmlView;
    }

    public XmlOutputView(string filename)
        : this()
    {
        // Resolved against the current directory at the time the view is made.
        this.filename = Path.GetFullPath(filename);
    }

    public XmlOutputView(string filename, IXmlResultsExporter xmlView)
        : this(xmlView)
    {
        this.filename = Path.GetFullPath(filename);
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
        if (null != filename)
        {
            controller.LogMessage(LogPriority.ImportantInformational, LogStrings.TransformingResults, filename);
        }
        XmlDocument document = view.XmlForResults(controller, results);
        XmlWriterSettings xmlSettings = new XmlWriterSettings();
        xmlSettings.Indent = true;
        // XmlWriterSettings leaves CloseOutput false, so disposing this writer flushes the XML but
        // leaves the TextWriter open for its owner to close.
        using (XmlWriter writer = XmlWriter.Create(outputStream, xmlSettings))
        {
            document.WriteTo(writer);
        }
    }

    public override string ToString()
    {
        if (filename == null)
        {
            return string.Format(global::System.Globalization.CultureInfo.InvariantCulture,
                                 LogStrings.UnnamedFileOutput);
        }
        else
        {
            return string.Format(global::System.Globalization.CultureInfo.InvariantCulture,
                                 LogStrings.NamedFileOutput,
                                 filename);
        }
    }

    #endregion
}
