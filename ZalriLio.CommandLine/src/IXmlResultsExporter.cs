/*
 * Contract for building an XmlDocument from analysis results and their controller.
 */
using System.Collections.Generic;
using System.Xml;

interface IXmlResultsExporter
{
    XmlDocument XmlForResults(IAnalysisController controller, IEnumerable<AnalysisResult> results);
}
