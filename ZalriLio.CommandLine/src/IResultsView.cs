/*
 * Views notified on attach or detach from a controller that write results to a TextWriter.
 */
using System.Collections.Generic;
using System.IO;

interface IResultsView
{
    void AddedToController(IAnalysisController controller);
    void RemovedFromController(IAnalysisController controller);
    void ShowResults(IAnalysisController controller, IEnumerable<AnalysisResult> results, TextWriter outputStream);
}
