/*
 * Builds the XML document of results. Each analysed method gets a Result holding a Method element
 * (name, class, assembly and parameter types) and an Exceptions list with one Exception per
 * distinct formatted class name, exact classes first. When the controller's StackDepth is above
 * zero, each Exception also holds, for every path found, the chain of calls that throws it, with
 * IL offset and a source location where debug information has one, cut off after StackDepth calls.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using ZalriLio.ExceptionHunter.CommandLine.Strings;
using ZalriLio.Exceptions;
using ZalriLio.Exceptions.Engine;

internal sealed class XmlResultsBuilder : IXmlResultsExporter
{
    /// <summary>
    /// Every element is created in this namespace; the attributes have none.
    /// </summary>
    private const string ResultsNamespace = "http://schemas.example/CommandLine/ExceptionHunter/ExceptionHunterResults.xsd";

    /// <summary>
    /// Returns a new Method element, not yet attached, with the method's name, class and assembly
    /// as attributes and one Parameter child per parameter type, in order; the caller appends it.
    /// </summary>
    static private XmlElement AddExceptionsXmlForMethod(IClassMethod method, XmlDocument document)
    {
        XmlElement methodElement = document.CreateElement("Method", ResultsNamespace);
        XmlAttribute methodNameAttribute = document.CreateAttribute("name");
        XmlAttribute methodClassAttribute = document.CreateAttribute("class");
        XmlAttribute methodAssemblyAttribute = document.CreateAttribute("assembly");

        methodNameAttribute.Value = method.Name;
        methodClassAttribute.Value = method.Class.FullName;
        methodAssemblyAttribute.Value = method.Class.AssemblyName;

        methodElement.SetAttributeNode(methodNameAttribute);
        methodElement.SetAttributeNode(methodClassAttribute);
        methodElement.SetAttributeNode(methodAssemblyAttribute);

        foreach (IClass parameter in method.Parameters)
        {
            XmlElement parameterElement = document.CreateElement("Parameter", ResultsNamespace);
            XmlAttribute parameterClassAttribute = document.CreateAttribute("class");

            parameterClassAttribute.Value = parameter.FullName;

            parameterElement.SetAttributeNode(parameterClassAttribute);
            methodElement.AppendChild(parameterElement);
        }
        return methodElement;
    }

    #region IXmlResultsExporter Members

    public XmlDocument XmlForResults(IAnalysisController controller, IEnumerable<AnalysisResult> results)
    {
        XmlDocument document = new XmlDocument();

        XmlElement topLevelElement = document.CreateElement("ExceptionHunter", ResultsNamespace);
        document.AppendChild(topLevelElement);

        // One Result per analysed method, in the order the results are enumerated.
        foreach (AnalysisResult result in results)
        {
            XmlElement resultElement = document.CreateElement("Result", ResultsNamespace);
            topLevelElement.AppendChild(resultElement);

            resultElement.AppendChild(AddExceptionsXmlForMethod(result.Method, document));

            // Groups the paths by their formatted display name, so each group becomes one
            // Exception element; the first path of each group supplies its class and exactness
            // below.
            Dictionary<string, List<IExceptionPath>> exceptionDictionary = new Dictionary<string, List<IExceptionPath>>();
            foreach (IExceptionPath path in result.Path.Exceptions)
            {
                string name;
                if (path.ExactClass)
                {
                    name = string.Format(CultureInfo.InvariantCulture, ResultStrings.ExceptionName, path.ExceptionClass);
                }
                else
                {
                    name = string.Format(CultureInfo.InvariantCulture, ResultStrings.InexactExceptionName, path.ExceptionClass);
                }
                List<IExceptionPath> paths;
                if (!exceptionDictionary.TryGetValue(name, out paths))
                {
                    paths = exceptionDictionary[name] = new List<IExceptionPath>();
                }
                paths.Add(path);
            }

            List<string> exceptionNames = new List<string>(exceptionDictionary.Keys);
            // Exact classes come before inexact ones, and names of the same kind sort
            // case-insensitively, so an exact class sorts ahead of an inexact one even when its
            // name comes later in the alphabet.
            exceptionNames.Sort(delegate(string a, string b)
            {
                if (exceptionDictionary[a][0].ExactClass && !exceptionDictionary[b][0].ExactClass)
                {
                    return -1;
                }
                else if (!exceptionDictionary[a][0].ExactClass && exceptionDictionary[b][0].ExactClass)
                {
                    return 1;
                }
                else
                {
                    return string.Compare(a, b, true, CultureInfo.InvariantCulture);
                }
            });

            XmlElement exceptionsElement = document.CreateElement("Exceptions", ResultsNamespace);
            resultElement.AppendChild(exceptionsElement);

            foreach (string exceptionName in exceptionNames)
            {
                XmlElement exceptionElement = document.CreateElement("Exception", ResultsNamespace);
                XmlAttribute exceptionAttribute = document.CreateAttribute("class");
                exceptionAttribute.Value = exceptionDictionary[exceptionName][0].ExceptionClass.FullName;
                exceptionElement.SetAttributeNode(exceptionAttribute);
                // Only inexact classes get alsoSubclasses="true"; an exact class carries no such
                // attribute.
                if (!exceptionDictionary[exceptionName][0].ExactClass)
                {
                    XmlAttribute subclassAttribute = document.CreateAttribute("alsoSubclasses");
                    subclassAttribute.Value = "true";
                    exceptionElement.SetAttributeNode(subclassAttribute);
                }
                exceptionsElement.AppendChild(exceptionElement);

                // Call stacks are written only when /stackDepth is above zero; each path of the
                // group starts at depth 0 inside the Exception element.
                if (controller.StackDepth > 0)
                {
                    foreach (IExceptionPath path in exceptionDictionary[exceptionName])
                    {
                        AddExceptionsXmlFromPath(document, exceptionElement, controller.EngineSession, path, controller.StackDepth, 0);
                    }
                }
            }
        }

        return document;
    }

    /// <summary>
    /// Writes one call of a path as sibling Method, IlOffset and, where debug information maps the
    /// offset, Location elements in parentElement. It then recurses into each next call inside its
    /// own Stack element; a path may branch into several next calls.
    /// </summary>
    static private void AddExceptionsXmlFromPath(XmlDocument document, XmlElement parentElement, IEngineSession session, IExceptionPath path, int maximumDepth, int depth)
    {
        // A null next call writes nothing, leaving its Stack element empty.
        if (path == null)
        {
            return;
        }

        if (depth >= maximumDepth)
        {
            XmlElement stackContinuesElement = document.CreateElement("StackContinues", ResultsNamespace);
            parentElement.AppendChild(stackContinuesElement);
            return;
        }

        var methodElement = AddExceptionsXmlForMethod(path.Method, document);
        parentElement.AppendChild(methodElement);
        try
        {
            XmlElement offsetElement = document.CreateElement("IlOffset", ResultsNamespace);
            // Lowercase hex padded to four digits: an offset of 26 is written 0x001a.
            offsetElement.SetAttribute("offset", string.Format(CultureInfo.InvariantCulture, "0x{0:x04}", path.Offset));
            parentElement.AppendChild(offsetElement);

            // A CouldNotLocateMethodException from the debug lookup drops only the Location; the
            // IlOffset already appended stays, and the next calls are still written.
            IDebugInformation info = session.GetDebugInformationForClass(path.Method.Class);
            if (info != null)
            {
                IDebugLocation location = info.LocationForOffset(path.Method, path.Offset);
                if ((location != null) &&
                    (location.LineNumber < 16000000))
                {
                    XmlElement locationElement = document.CreateElement("Location", ResultsNamespace);
                    locationElement.SetAttribute("filename",
                                                 location.Filename);
                    locationElement.SetAttribute("line",
                                                 location.LineNumber.ToString(
                                                     CultureInfo.InvariantCulture));
                    locationElement.SetAttribute("column",
                                                 location.CharacterNumber.ToString(
                                                     CultureInfo.InvariantCulture));
                    parentElement.AppendChild(locationElement);
                }
            }
        }
        catch (CouldNotLocateMethodException)
        {
        }
        if (path.NextCall != null)
        {
            // depth counts calls already written. With StackDepth 2, depth 0 writes the path's top
            // method and its next call is written at depth 1; a further call there gives one
            // StackContinues instead of a Stack. With StackDepth 1, the StackContinues follows the
            // top method directly.
            if (depth + 1 >= maximumDepth)
            {
                XmlElement children = document.CreateElement("StackContinues", ResultsNamespace);
                parentElement.AppendChild(children);
                return;
            }
            foreach (IExceptionPath nextPath in path.NextCall)
            {
                XmlElement children = document.CreateElement("Stack", ResultsNamespace);
                parentElement.AppendChild(children);
                AddExceptionsXmlFromPath(document, children, session, nextPath, maximumDepth, depth + 1);
            }
        }
    }

    #endregion
}
